/*
 * Extends a virtual list view with New, Edit, Delete and Copy commands, reached through context
 * menu entries, key presses and item activation. The list does no editing itself: it raises
 * ItemHinzufügen, ItemBearbeiten or ItemLöschen with a VirtualListViewEditEventArgs, and the
 * subscribers do the work. CanExecuteCommand is the single gate, and it decides both whether a
 * command runs and whether its menu entry is shown when the menu pops up. A placeholder row,
 * NeuItem, can sit at the top of the list to start a new entry. It is inserted or removed as
 * AllowNew, Protected and the ItemHinzufügen subscribers change, and a small panel covers its
 * checkbox. changedByUser records that at least one handler was invoked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.SpecialControls
{
	[ToolboxItem(false)]
    [Obsolete]
	public class EditableVirtualListView_OBSOLETE : FenvitoVirtualListView_OBSOLETE, ICommandableControl
	{
		/// <summary>
		/// Backing delegate for the custom ItemHinzufügen event. A null value means no handler is
		/// attached, and then the New command is unavailable.
		/// </summary>
		private VirtualListViewEditEventHandler newItem;

		/// <summary>
		/// Created lazily by UpdateCheckBoxVerdecker and reused afterwards. It is shown only while
		/// the placeholder row is in the list and checkboxes are on.
		/// </summary>
		private Panel checkBoxVerdecker;

		private System.Windows.Forms.MenuItem menuBearbeiten;

        private System.Windows.Forms.MenuItem menuDuplizieren;

		private System.Windows.Forms.MenuItem menuLöschen;

		private System.Windows.Forms.MenuItem menuNeu;

		private System.Windows.Forms.MenuItem miSeparator;

		private bool changedByUser;

		private bool menuDuplizierenVisible = false;

		/// <summary>
		/// Gates every insertion of the placeholder row. Its initial value is false, and no code in
		/// this class assigns another value.
		/// </summary>
		private bool neuItemmöglich=false;

		private System.ComponentModel.Container components = null;

        private bool allowNew = true;

        public EditableVirtualListView_OBSOLETE()
			: base()
		{
            // Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();

			if(User.Current == null) return;

			// The text after the tab is the shortcut hint that WinForms menus draw right-aligned.
			// The keys named there are handled in ProcessCmdKey.
			this.menuNeu = new System.Windows.Forms.MenuItem(Sprachtools.Translate("Neu\tF7"), new System.EventHandler(this.OnNeu));
			this.menuLöschen = new System.Windows.Forms.MenuItem(Sprachtools.Translate("Löschen\tEntf"), new System.EventHandler(this.OnLöschen));
			this.menuBearbeiten = new System.Windows.Forms.MenuItem(Sprachtools.Translate("Bearbeiten\tF4"), new System.EventHandler(this.OnBearbeiten));
			this.menuDuplizieren = new System.Windows.Forms.MenuItem(Sprachtools.Translate("Kopieren\tUmschalttaste+F5"), new System.EventHandler(this.OnDuplizieren));			
			miSeparator = new System.Windows.Forms.MenuItem("-");

			// Inserting at indexes 0 to 4 places these entries and the separator ahead of any
			// items the menu already holds.
			this.contextMenu.MenuItems.Add(0, menuNeu);
			this.contextMenu.MenuItems.Add(1, menuBearbeiten);
			this.contextMenu.MenuItems.Add(2, menuLöschen);
			this.contextMenu.MenuItems.Add(3, menuDuplizieren);
			this.contextMenu.MenuItems.Add(4, miSeparator);
			// With no menu set, the own menu is used; a different menu gets these entries merged
			// into it. The Popup handler is attached to whichever menu ends up in ContextMenu.
			if (this.ContextMenu == null)
			{
				this.ContextMenu = this.contextMenu;
			}
			else if (!this.ContextMenu.Equals(this.contextMenu))
			{
				this.ContextMenu.MergeMenu(this.contextMenu);
			}
			this.ContextMenu.Popup += new EventHandler(this.contextMenu_Popup);

			VirtualItemActivateAktion = VirtualItemActivateAktion.Beabeiten;
		
			changedByUser = false;
		}

		#region public properties
		public VirtualItemActivateAktion VirtualItemActivateAktion
		{
			get;
			set;
		}

		public MenuItem MiBearbeiten
		{
			get { return this.menuBearbeiten; }
		}

		public MenuItem MiLöschen
		{
			get { return this.menuLöschen; }
		}

		public MenuItem MiNeu
		{
			get { return this.menuNeu; }
		}

        [DefaultValue(true)]
        public bool AllowNew
        {
            get { return allowNew; }
            set
            {
                allowNew = value;
                if (allowNew)
                {
                    // The placeholder is added only when it is not already in a list (ListView is
                    // null) and the control is unprotected, so repeated true assignments do not
                    // insert it twice.
                    if (NeuItem.ListView == null && !Protected)
                    {
                        if (neuItemmöglich) Items.Insert(0, NeuItem);
                        UpdateCheckBoxVerdecker();
                    }
                }
                else
                {
                    RemoveNeuItem();
                }
            }
        }

        /// <summary>
        /// Hides the base property so that every change also refreshes the checkbox cover panel.
        /// </summary>
        public new bool CheckBoxes
        {
            get { return base.CheckBoxes; }
            set
            {
                base.CheckBoxes = value;
                UpdateCheckBoxVerdecker();
            }
        }

        public override bool Protected
        {
            get
            {
                return base.Protected;
            }
            set
            {
                base.Protected = value;
                // CanExecuteCommand returns false while protected, so protecting removes the
                // placeholder. Unprotecting puts it back only if AllowNew is true and an
                // ItemHinzufügen handler exists.
                if (CanExecuteCommand(ControlCommand.Neu))
                {
                    if (NeuItem.ListView == null)
                    {
                        if (neuItemmöglich) Items.Insert(0, NeuItem);
                        UpdateCheckBoxVerdecker();
                    }
                }
                else
                {
                    RemoveNeuItem();
                }
            }
        }
		#endregion

		#region public methods
		public void AddDuplizieren(bool Visible)
		{
			menuDuplizierenVisible = Visible;
		}

		public void Bearbeiten()
		{
			this.OnBearbeiten(this, new EventArgs());
		}

		public bool CanExecuteCommand(ControlCommand Cmd)
		{
			// A protected list refuses all four commands, which also hides all four menu entries
			// on popup.
			if (Protected)
			{
				return false;
			}
			switch (Cmd)
			{
				case ControlCommand.Neu:
					return AllowNew && newItem != null;
                case ControlCommand.Bearbeiten:
                    // Edit needs exactly one selected row that is not the placeholder and has a
                    // non-null Tag. OnItemActivate treats rows without a Tag as requests for a new
                    // entry.
                    return ItemBearbeiten != null && SelectedItems.Count == 1 && (SelectedItems[0] != NeuItem) && SelectedItems[0].Tag != null;

                case ControlCommand.Löschen:
                    // SelectedItems is copied into an ArrayList to test whether the placeholder is
                    // among the selected rows. Only the first selected row's Tag is checked.
                    return ItemLöschen != null && SelectedItems.Count != 0 && !(new ArrayList(SelectedItems)).Contains(NeuItem) && SelectedItems[0].Tag != null;

                case ControlCommand.Duplizieren:
                    return ItemBearbeiten != null && menuDuplizierenVisible && SelectedItems.Count == 1 && (SelectedItems[0] != NeuItem) && SelectedItems[0].Tag != null;
			}
			// Unknown commands fall through to false.
			return false;
		}

		public override void Empty()
		{
			base.Empty();
			// After the base clears the list, SQL is reset to an empty string and the placeholder,
			// if allowed, is appended, which puts it first in the now empty list.
			SQL = "";
			if (neuItemmöglich && this.CanExecuteCommand(ControlCommand.Neu))
			{
				Items.Add(NeuItem);
			}
		}

		public void ExecuteCommand(ControlCommand Cmd)
		{
			// Only New, Edit and Delete are dispatched; any other command is ignored. Each called
			// handler checks CanExecuteCommand again.
			switch (Cmd)
			{
				case ControlCommand.Neu:
				{
					this.Neu();
					break;
				}
				case ControlCommand.Bearbeiten:
				{
					this.Bearbeiten();
					break;
				}
				case ControlCommand.Löschen:
				{
					this.Löschen();
					break;
				}
			}
		}

		public bool IsChangedByUser()
		{
			return changedByUser;
		}

		public void Löschen()
		{
			OnLöschen(this, new EventArgs());
		}

		public void Neu()
		{
			OnNeu(this, new EventArgs());
		}

		protected override void OnColumnOrderChanged()
		{
			//evebtuel subitems nachführen
			while (NeuItem.SubItems.Count < Columns.Count)
			{
				// Pads the placeholder with empty subitems until it has one per column, so that
				// the index accesses below stay in range.
				NeuItem.SubItems.Add("");
			}
			int[] Order = GetColumnOrder();
			if (NeuItem != null)
			{
				foreach (System.Windows.Forms.ListViewItem.ListViewSubItem SubItem in NeuItem.SubItems)
				{
					if (SubItem.Text != "")
					{
						// Takes the first non-empty subitem and moves its text into the first
						// column, in the order given by GetColumnOrder, whose visibility flag is
						// set. Example: with Order {2,0,1}, column 2 visible and the text in
						// subitem 0, the text moves to subitem 2 and subitem 0 is cleared. The
						// method returns after that first move.
						for (int i = 0; i < Columns.Count; i++)
						{
							if (GetColumnVisibilities()[Order[i]])
							{
								if (NeuItem.SubItems[Order[i]] != SubItem)
								{
									NeuItem.SubItems[Order[i]].Text = SubItem.Text;
									SubItem.Text = "";
								}
								return;
							}
						}
					}
				}
			}
		}

		protected virtual void OnStateChanged()
		{
			// Raised after every selection change, so subscribers can query CanExecuteCommand
			// again.
			if (StateChanged != null)
			{
				StateChanged(this, EventArgs.Empty);
			}
		}

		private void RemoveNeuItem()
		{
			// Index -1 means the placeholder is not in the list, so there is nothing to remove.
			if (neuItemmöglich && (NeuItem.Index != -1))
			{
				bool oldstate = CheckBoxes;
				// CheckBoxes is set to true for the removal and then restored. Both assignments go
				// through the property and refresh the cover panel, and the final update hides it
				// because the row is gone.
				CheckBoxes = true;
				NeuItem.Remove();
				CheckBoxes = oldstate;
				UpdateCheckBoxVerdecker();
			}
		}

		public override void SortBy(int Column, sbyte Direction, bool Neuladen)
		{
			if (neuItemmöglich && CanExecuteCommand(ControlCommand.Neu) && NeuItem!=null)
			{
				// The placeholder is taken out before the base sort and put back at index 0
				// afterwards, so it stays on top instead of being sorted among the data rows.
				Items.Remove(NeuItem);
			}
			base.SortBy(Column, Direction, Neuladen);
			if (neuItemmöglich && CanExecuteCommand(ControlCommand.Neu) && NeuItem != null)
			{
				Items.Insert(0, NeuItem);
			}		
		}

		protected void UpdateCheckBoxVerdecker()
		{
			if (NeuItem.ListView == null || !CheckBoxes)
			{
				if (checkBoxVerdecker != null) checkBoxVerdecker.Hide();
			}
			else
			{
				if (checkBoxVerdecker == null)
				{
					checkBoxVerdecker = new Panel();
					// A square of ItemHeight pixels at x 0 and y ItemHeight+2, painted in the
					// list's BackColor.
					checkBoxVerdecker.Location = new System.Drawing.Point(0, ItemHeight+2);
					checkBoxVerdecker.Size = new System.Drawing.Size(ItemHeight, ItemHeight);
					checkBoxVerdecker.BackColor = BackColor;
					Controls.Add(checkBoxVerdecker);
				}
				checkBoxVerdecker.Show();
			}
		}
		#endregion

		#region private methods
		private void contextMenu_Popup(object sender, EventArgs e)
		{
			// Visibility is recomputed each time the menu opens, so the entries always match the
			// current selection and protection state. The separator stays visible.
			menuNeu.Visible = CanExecuteCommand(ControlCommand.Neu);
			menuLöschen.Visible = CanExecuteCommand(ControlCommand.Löschen);
			menuBearbeiten.Visible = CanExecuteCommand(ControlCommand.Bearbeiten);
			menuDuplizieren.Visible = CanExecuteCommand(ControlCommand.Duplizieren);
		}
		#endregion

		#region events
		#region events nach vorne..
		public event VirtualListViewEditEventHandler ItemLöschen;

		public event VirtualListViewEditEventHandler ItemBearbeiten;

		public event VirtualListViewEditEventHandler ItemHinzufügen
		{
			// Attaching a handler inserts the placeholder when it is absent and the list is
			// unprotected; AllowNew is not checked here.
			add
			{
				newItem += value;
				if (NeuItem.ListView == null && !Protected)
				{
					if (neuItemmöglich) Items.Insert(0, NeuItem);
					UpdateCheckBoxVerdecker();
				}
			}
			remove
			{
				// Detaching any handler removes the placeholder, even if other handlers are still
				// attached.
				newItem -= value;
				RemoveNeuItem();		
			}
		}

		public event EventHandler StateChanged;
		#endregion

		#region events abfangen
		private void OnBearbeiten(object sender, EventArgs e)
		{
			if (ItemBearbeiten != null)
			{
				if (SelectedItems.Count != 0)
				{
					// If Edit is not allowed, for example because the placeholder, a row without a
					// Tag or several rows are selected, the method falls back to Neu, which
					// applies its own check.
					if (CanExecuteCommand(ControlCommand.Bearbeiten))
					{
						VirtualListViewEditEventArgs args = new VirtualListViewEditEventArgs(SelectedItems[0]);
						ItemBearbeiten(this, args);
						// Set after the handler returns, whatever the handler did.
						changedByUser = true;
					}
					else
					{
						Neu();
					}
				}
			}
		}

		private void OnDuplizieren(object sender, EventArgs e)
		{
			if (!CanExecuteCommand(ControlCommand.Duplizieren)) return;
			ListViewItem Item = SelectedItems[0];
			// The copy starts with one null text per column, carries the text "<Copy>", and is
			// appended at the end of the list.
			ListViewItem newItem = new ListViewItem(new string[this.Columns.Count]);
			newItem.Text = "<Copy>";
			this.Items.Add(newItem);
			// Selection moves from the source to the copy, and the handler receives the new row
			// together with the source's Tag to fill it in. changedByUser is not set on this path.
			Item.Selected = false;
			newItem.Selected = true;
			VirtualListViewEditEventArgs ea = new VirtualListViewEditEventArgs(newItem, Item.Tag);
			ItemBearbeiten(this, ea);
		}

		protected override void OnItemActivate(EventArgs e)
		{
			if (!Protected && SelectedItems.Count != 0)
			{
                // The placeholder or a row without a Tag starts a new entry; other rows are edited
                // only when the activation action is Beabeiten. The base runs in every case.
                if (SelectedItems[0] == NeuItem || SelectedItems[0].Tag == null)
				{
					Neu();
				}
				else if (this.VirtualItemActivateAktion == VirtualItemActivateAktion.Beabeiten)
				{
					Bearbeiten();
				}
			}
			base.OnItemActivate(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The base runs first, and a key it already marked as handled is not processed again
			// here.
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			if (!Protected)
			{
				if (e.KeyData == Keys.Delete && CanExecuteCommand(ControlCommand.Löschen))
				{
					this.Löschen();
					e.Handled = true;
					return;
				}
                // Both the Insert and the Neu key assignments from ZephirTastenBelegung start a
                // new entry.
                if (e.KeyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Insert) || e.KeyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Neu))
				{
					this.Neu();
					e.Handled = true;
					return;
				}
                if (e.KeyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Bearbeiten))
				{
					this.Bearbeiten();
					e.Handled = true;
				}
			}
		}

		private void OnLöschen(object sender, EventArgs e)
		{
			if (CanExecuteCommand(ControlCommand.Löschen))
			{
				// Iterates over a copy because the ItemLöschen handler may remove rows, which
				// would change the live SelectedItems collection during the loop.
				foreach (ListViewItem SelectedItem in new ArrayList(this.SelectedItems))
				{
					if (SelectedItem == NeuItem) 
						continue;

					VirtualListViewEditEventArgs args = new VirtualListViewEditEventArgs(SelectedItem);
					ItemLöschen(this, args);
					changedByUser = true;
					// A handler sets Fertig to stop the loop, so the remaining selected rows
					// receive no event.
					if (args.Fertig)
					{
						break; //aktuellen Durchlauf nicht mehr bearbeiten
					}
				}
			}
		}

		private void OnNeu(object sender, EventArgs e)
		{
			if (CanExecuteCommand(ControlCommand.Neu))
			{
				// The arguments carry no row. The subscriber creates the new entry itself.
				VirtualListViewEditEventArgs args = new VirtualListViewEditEventArgs();
				newItem(this, args);
				changedByUser = true;
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			OnStateChanged();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			//evebtuel subitems nachführen
			if (!neuItemLoaded && Visible)
			{
				// Padding happens only the first time the control becomes visible; neuItemLoaded
				// then keeps it from running again.
				while (NeuItem.SubItems.Count < Columns.Count)
				{
					NeuItem.SubItems.Add("");
				}
				neuItemLoaded = true;
			}
			base.OnVisibleChanged(e);
		}
		#endregion
		#endregion
        /// <summary>
        /// Verarbeitet ein WM_KEYDOWN-Meldung und löst Ereignisse aus.
        /// </summary>
        /// <param name="msg">Eine Systemmeldung, die verarbeitet wird. Dieses Argument wird von der Methode unverändert behandelt und an die Basisimplementierung übergeben.</param>
        /// <param name="keyData">Einer der Werte der Enumeration System.Windows.Forms.Keys, die die zu verarbeitende Taste darstellt. Dieses Argument wird von der Methode unverändert behandelt und an die Basisimplementierung übergeben.</param>
        /// <returns>true, wenn die Tastenbetätigung von der Methode verarbeitet wurde; false, wenn die Tastenbetätigung zur Verarbeitung an die Basis der System.Windows.Forms.Control-Klasse übergeben werden soll.</returns>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // These keys are consumed before the key events fire, even when the command is not
            // allowed. In a protected list, pressing Delete therefore does nothing and never
            // reaches the base.
            switch (keyData)
            {
                case Keys.F4:
                    OnBearbeiten(this, EventArgs.Empty);
                    return true;
                case Keys.F5 | Keys.Shift:
                    OnDuplizieren(this, EventArgs.Empty);
                    return true;
                case Keys.F7:
                    OnNeu(this, EventArgs.Empty);
                    return true;
                case Keys.Delete:
                    OnLöschen(this, EventArgs.Empty);
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// VirtualListView
			// 
			this.ResumeLayout(false);

		}
		#endregion
    }

    /// <summary>
    /// Carries the row to edit, an optional source Tag for copies, and Fertig, which the handler
    /// sets to stop a multi-row delete.
    /// </summary>
    public class VirtualListViewEditEventArgs : EventArgs
    {
        public ListViewItem Item = null;
        public bool Fertig = false;
        public object Tag;

        public VirtualListViewEditEventArgs()
            : this(null, null)
        {
            if (User.Current == null) return;
        }

        public VirtualListViewEditEventArgs(ListViewItem Item)
            : this(Item, null)
        {
            if (User.Current == null) return;
        }

        public VirtualListViewEditEventArgs(ListViewItem Item, Object Tag)
            : base()
        {
            // Without a current user, Item and Tag keep their null defaults, so the handler
            // receives no row.
            if (User.Current == null) return;
            this.Item = Item;
            this.Tag = Tag;
            this.Fertig = false;
        }
    }
}
