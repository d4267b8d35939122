using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.TreeListView;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// Summary description for EditableTreeListView.
	/// </summary>
    [DesignerCategory("Form")]
	public class EditableTreeListView : TreeListView.TreeListView, ICommandableControl, IEmptyableControl
    {
        #region Felder

        private TreeListViewItem neuItem;

        /// <summary>
        /// Kontextmenü-Eintrag zum Bearbeiten.
        /// </summary>
        public MenuItem menuBearbeiten;
        /// <summary>
        /// Kontextmenü-Eintrag zum Löschen.
        /// </summary>
        public MenuItem menuLöschen;
        /// <summary>
        /// Kontextmenü-Eintrag zum Neu.
        /// </summary>
        public MenuItem menuNeu;

        private bool neuItemActivated;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList;

        #region EventHandler

        /// <summary>
        /// Feuert bezüglich Item bearbeiten.
        /// </summary>
        public event ListViewEditEventHandler ItemBearbeiten;

        /// <summary>
        /// Feuert bezüglich Item hinzufügen.
        /// </summary>
        public event ListViewEditEventHandler ItemHinzufügen;

        /// <summary>
        /// Feuert bezüglich Item löschen.
        /// </summary>
        public event ListViewEditEventHandler ItemLöschen;

        /// <summary>
        /// Feuert bezüglich StateChanged.
        /// </summary>
        public event System.EventHandler StateChanged;
        #endregion //EventHandler

        #endregion //Felder

        #region Konstruktoren & Initialisierung. (EditableTreeListView, InitializeComponent)

        /// <summary>
        /// Creates an Instance of an object of the type EditableTreeListView.
        /// </summary>
        public EditableTreeListView()
		{
			//
			// Required for ZK Designer
			//
			InitializeComponent();
			// Without a current user no context menu entries are built and the NeuItem stays null.
			if(User.Current == null)
				return;

			// Kontextmenü aufbauen:
			menuNeu = new MenuItem(Sprachtools.Translate("Neu\tF7"), new EventHandler(OnNeu));
			menuLöschen = new MenuItem(Sprachtools.Translate("Löschen\tEntf"), new EventHandler(OnLöschen));
			menuBearbeiten = new MenuItem(Sprachtools.Translate("Bearbeiten\tF4"), new EventHandler(OnBearbeiten));

			contextMenu.MenuItems.Add(menuNeu);
			contextMenu.MenuItems.Add(menuBearbeiten);
			contextMenu.MenuItems.Add(menuLöschen);

            // Das NeuItem vorbereiten.
            neuItem = new TreeListViewItem("Neu");
            neuItem.ForeColor = Color.Blue;
		}
		#endregion

		#region Properties (ContextMenu, NeuItem, NeuItemActivated)

		/// <summary>
		/// Hier wird das ContextMenu ausgelesen.
		/// </summary>
		public System.Windows.Forms.ContextMenu ContextMenu
		{
			get
			{
				return this.contextMenu;
			}
		}

        /// <summary>
        /// Gibt das Item zum Anlegen neuer Einträge zurück.
        /// </summary>
        public TreeListViewItem NeuItem
        { 
            get
            {
                return neuItem;
            }
        }

        /// <summary>
        /// Wenn gesetzt, können über das Listview Daten hinzugefügt werden.
        /// </summary>
        public bool NeuItemActivated
        {
            get
            {
                return neuItemActivated;
            }
            set
            {
                this.AllowNeuItem(value);
            }
        }
        #endregion
		#region Funktionale Methoden (AllowNeuItem)
		private void AllowNeuItem(bool Allow)
		{
			neuItemActivated = Allow;
			// Removing the NeuItem needs a current user, since the NeuItem only exists then.
			if(!Allow && User.Current != null)
				this.Items.Remove(NeuItem);
		}
		#endregion

        #region Interface-Member

        /// <summary>
        /// Löst einen Bearbeiten-Aufruf aus.
        /// </summary>
        public void Bearbeiten()
        {
            this.OnBearbeiten(this, new EventArgs());
        }

        /// <summary>
        /// Überprüft, ob ein angegebenes Kommando vom Control ausgeführt werden kann.
        /// </summary>
        /// <param name="CMD">Der ControlCommand.</param>
        /// <returns>True, wenn das Control das Kommando ausführen kann.</returns>
        public bool CanExecuteCommand(ControlCommand CMD)
        {
            if (this.Protected)
                return false;
            
            switch(CMD)
            {
                case ControlCommand.Neu:
                    return (ItemHinzufügen != null);
                case ControlCommand.Bearbeiten:
                    // Edit and delete need exactly one selected row that is not the NeuItem and
                    // carries a Tag.
                    return (ItemBearbeiten != null && SelectedItems.Count == 1 && SelectedItems[0] != NeuItem && SelectedItems[0].Tag != null);
                case ControlCommand.Löschen:
                    return (ItemLöschen != null && SelectedItems.Count == 1 && SelectedItems[0] != NeuItem && SelectedItems[0].Tag != null);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Löscht alle Items in einem Control.
        /// </summary>
        public override void Empty()
        {
            this.Items.Clear();
            // Clearing keeps the NeuItem as the only row while it is activated.
            if(NeuItemActivated)
                this.Items.Add(NeuItem);
        }

        /// <summary>
        /// Führt ein Command für das Control aus
        /// </summary>
        /// <param name="CMD">Der CommandCode.</param>
        public void ExecuteCommand(ControlCommand CMD)
        {
            switch(CMD)
            {
                case ControlCommand.Neu:
                    this.Neu();
                    break;
                case ControlCommand.Bearbeiten:
                    this.Bearbeiten();
                    break;
                case ControlCommand.Löschen:
                    this.Löschen();
                    break;
            }         
        }

        /// <summary>
        /// Löst einen Löschen-Aufruf aus.
        /// </summary>
        public void Löschen()
        {
            this.OnLöschen(this, new EventArgs());
        }


        /// <summary>
        /// Löst einen Neu-Aufruf aus.
        /// </summary>
        public void Neu()
        {
            this.OnNeu(this, new EventArgs());
        }
        #endregion // ICommandableControl

		#region Funktionale Methoden

        #region Feuern von Events

        /// <summary>
        /// Feuert bei Veränderung ein StateChanged.
        /// </summary>
        protected virtual void OnStateChanged()
        {
            if (this.StateChanged != null)
            {
                this.StateChanged(this, EventArgs.Empty);
            }
        }
        #endregion

		#endregion

		#region Hilfsmethoden		

		#region Für + Rückgängig machen von ImageSizeChanges
        /// <summary>
        /// Resettet die ImageList.
        /// </summary>
        protected void ResetImageList()
        {
            this.SmallImageList = this.imageList;
        }
		#endregion

        #region Sortieren überschrieben.

        /// <summary>
        /// Sortiert die Items nach der angegebenen Spalte.
        /// </summary>
        /// <param name="Column">Die Spaltenummer der Spalte.</param>
        /// <param name="Ascend">Die Sortierrichtung.</param>
        public override void SortBy(int Column, bool Ascend)
        {
            // Die StandardSortierroutine aufrufen:
            if (this.NeuItemActivated && this.NeuItem != null)
            {
                // The NeuItem is taken out before sorting so it does not get sorted among the data
                // rows.
                this.Items.Remove(this.NeuItem);
            }

            base.SortBy(Column, Ascend);

            // Das NeuItem bleibt als erstes in der Liste.
            if (this.NeuItemActivated)
            {
                if (this.NeuItem != null && (this.Items.Count) > 0)
                {
                    // After sorting the NeuItem is put back at the top, or added as the only row
                    // if the list is empty.
                    this.Items.InsertBefore(this.Items[0], this.NeuItem);
                }
                if (this.NeuItem != null && (this.Items.Count) <= 0)
                {
                    this.Items.Add(this.NeuItem);
                }
            }
        }
        #endregion

		#region Verarbeitung der ContextMenuEreignisse
		private void OnBearbeiten(object sender, EventArgs e)
		{
            if (this.Protected)
                return;

			if(this.ItemBearbeiten != null)
			{
                if (this.SelectedItems.Count == 0)
                {
                    return;
                }
				ListViewEditEventArgs ev = new ListViewEditEventArgs(this.SelectedItems[0], false);
				this.ItemBearbeiten(this, ev);
			}
		}

        /// <summary>
        /// Überschreibt die OnItemDoubleClick des ListView.
        /// </summary>
        /// <param name="e">Event-Argumente.</param>
        protected override void OnDoubleClick(EventArgs e)
        {
            if (this.SelectedItems.Count > 0)
            {
                // Double-clicking the NeuItem goes through OnItemActivate and so starts a new
                // entry; other rows get the normal double-click handling.
                if (this.SelectedItems[0] == this.NeuItem)
                {
                    this.OnItemActivate(new EventArgs());
                    return;
                }
                else
                {
                    base.OnDoubleClick(e);
                }
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn irgendwo im Listview ein Item angewählt wird.
        /// </summary>
        protected override void OnItemActivate(EventArgs e)
        {
            if (!this.Protected && this.SelectedItems.Count != 0)
            {
                if (this.SelectedItems[0] == this.NeuItem)
                {
                    this.OnNeu(this, new EventArgs());
                }
                else
                {
                    this.OnBearbeiten(this, new EventArgs());
                }
            }
            base.OnItemActivate(e);
        }

		private void OnLöschen(object sender, EventArgs e)
		{
            if (this.Protected)
                return;

			if(this.ItemLöschen != null)
			{
				// Only the first selected row is passed; this assumes at least one row is
				// selected.
				ListViewEditEventArgs ev = new ListViewEditEventArgs(this.SelectedItems[0],false);
				this.ItemLöschen(this, ev);
			}
		}
		#endregion

        #region OnMouseUp

        /// <summary>
        /// Der Mausklick der Maustaste wird abgefangen.
        /// Über die Daten der Maus-Event-Argumente kann auf die geklickte Eigenschaft geschlossen werden.
        /// </summary>
        /// <param name="e">Um auf die Maus-Event-Argumente zugreifen zu können.</param>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && !this.Protected && menuNeu != null)
            {
                TreeListViewItem item = GetItemAt(e.X, e.Y);
                // A right click on empty space or on the NeuItem disables edit and delete; other
                // rows become selected first.
                if (item == null || item == this.NeuItem)
                {
                    menuLöschen.Enabled = false;
                    menuBearbeiten.Enabled = false;
                }
                else
                {
                    item.Selected = true;
                    menuLöschen.Enabled = !this.Protected;
                    menuBearbeiten.Enabled = !this.Protected;
                }

                // Entries without a handler are removed from the menu before it is shown.
                if (ItemHinzufügen == null)
                    contextMenu.MenuItems.Remove(menuNeu);
                if (ItemLöschen == null)
                    contextMenu.MenuItems.Remove(menuLöschen);
                if (ItemBearbeiten == null)
                    contextMenu.MenuItems.Remove(menuBearbeiten);
                contextMenu.Show(this, new Point(e.X, e.Y));
            }
        }
        #endregion

		#region Ausführung der Aktionen des Menüs Neu,Bearbeiten,Löschen

		private void OnNeu(object sender, EventArgs e)
		{
            if (this.Protected)
                return;

			if(this.ItemHinzufügen != null)
			{
				ListViewEditEventArgs ev = new ListViewEditEventArgs();
				this.ItemHinzufügen(this, ev);
			}
		}

        /// <summary>
        /// Wird von OnSelectedIndexChanged aufgerufen. Triggert ein StateChanged.
        /// </summary>
        /// <param name="e">Eventparameter.</param>
        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            OnStateChanged();
        }
		#endregion

        #region Reaktionen auf Hotkeys überschrieben

        /// <summary>
        /// Verarbeitet Befehlstastenmeldungen.
        /// </summary>
        /// <param name="msg">Die Message.</param>
        /// <param name="keyData">Die Keys zur Message.</param>
        /// <returns>true, wenn der Character verarbeitet wurde; andernfalls false.</returns>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            if (!this.Protected)
            {
                // Delete needs a selected row that is not the NeuItem; the NeuesDokument key is
                // handled by the new branch first, so it never reaches edit.
                if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Löschen) &&
                    SelectedItems.Count > 0 && SelectedItems[0] != NeuItem)
                {
                    this.Löschen();
                    return true;
                }
                else if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.NeuesDokument) ||
                         keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.NeuesObjekt))
                {
                    this.Neu();
                    return true;
                }
                else if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.NeuesDokument) ||
                         keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Ändern))
                {
                    this.Bearbeiten();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #endregion

        #region IDisposable-Member

        /// <summary>Bereinigt alle verwendeten Ressourcen.</summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                components?.Dispose();
            }
			base.Dispose( disposing );
		}
		#endregion

		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imageList.ImageSize = new System.Drawing.Size(10, 8);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // EditableTreeListView
            // 
            this.SmallImageList = this.imageList;
            this.Sorting = System.Windows.Forms.SortOrder.None;
        }
        #endregion

	}
}
