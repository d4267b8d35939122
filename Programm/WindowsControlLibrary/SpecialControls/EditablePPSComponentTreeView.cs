using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using WindowsControlLibrary.SpecialControls.TreeListView;

using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Stellt die GUI zu einer editierbaren Bauteil-TreeView bereit
    /// </summary>
    [DesignerCategory("Form")]
    public class EditablePPSComponentTreeView : TreeListView.TreeListView
    {
        #region Attribute
        private MenuItem menuBearbeiten;
        private MenuItem menuLöschen;
        private MenuItem menuNeu;
        private MenuItem miSeparator;
        private ArrayList notEditableNodes;

        /// <summary>
        /// Der Eintrag für das Neu-Item
        /// </summary>
        public TreeListViewItem NeuItem;

        private bool changedByUser;
        private bool neuItemActivated;
        /// <summary>
        /// Der Tag der dem NeuItem zugewiesen wird
        /// </summary>
        public Object NeuItemTag;

        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Funktionsbereich Events

        /// <summary>
        /// Stellt einen Eveent dar der bei Bearbeiten auftritt
        /// </summary>
        public event ListViewEditEventHandler ItemBearbeiten;
        /// <summary>
        /// Stellt einen Event dar der beim Hinzufügen auftritt
        /// </summary>
        public event ListViewEditEventHandler ItemHinzufügen;
        /// <summary>
        /// Stellt einen Event dar der beim Löschen auftritt
        /// </summary>
        public event ListViewEditEventHandler ItemLöschen;
        #endregion
        #region Funktionsbereich Konstruktor

        /// <summary>
        /// Erstellt eine neue Instanz der EditablePPSComponentTreeView - Klasse.
        /// </summary>
        public EditablePPSComponentTreeView()
            : base()
        {
            //Initialisiert die Oberfläche
            InitializeComponent();

            //In Designmode
            if (Benutzerverwaltung.User.Current == null)
                return;
            
            // In the designer Initialize is skipped, so NeuItem, notEditableNodes and the menu
            // items stay null.
            Initialize();
            changedByUser = false;

        }

        #endregion

        #region Funktionsbereich Eigenschaften

        /// <summary>
        /// Gibt an ob das NeuItem visible ist
        /// </summary>
        public bool NeuItemActivated
        {
            get
            {
                return neuItemActivated;
            }
            set
            {
                // Setting true only records the flag. The row comes back on the next Empty or
                // SortBy. Setting false removes it at once.
                AllowNeuItem(value);
            }
        }
        #endregion

        #region Funktionsbereich Methoden

        /// <summary>
        /// Fügt dem Pfad für die nichteditierbaren Nodes einen Eintrag hinzu
        /// </summary>
        /// <param name="Path">Zu vergleichender Pfad</param>
        public void AddNotEditableNodes(String Path)
        {
            // Path uses the IsInPath syntax: indices separated by "/", with "?" for one level and
            // "*" for the rest.
            notEditableNodes.Add(Path);
        }
        private void AllowNeuItem(bool Allow)
        {
            neuItemActivated = Allow;

            if (!Allow)
            {
                Items.Remove(NeuItem);
            }
        }

        /// <summary>
        /// Löscht den nicht editierbaren Pfad
        /// </summary>
        public void ClearNotEditableNodes()
        {
            notEditableNodes.Clear();
        }

        /// <summary>
        /// Leeren des Controls
        /// </summary>
        public override void Empty()
        {
            Items.Clear();
            if (NeuItemActivated)
            {
                Items.Add(NeuItem);
            }

        }
        private void Initialize()
        {
            NeuItem = new TreeListViewItem(Sprachtools.Translate("Neu"));
            notEditableNodes = new ArrayList();

            menuNeu = new MenuItem(Sprachtools.Translate("Neu\tF7"), OnNeu);
            menuLöschen = new MenuItem(Sprachtools.Translate("Löschen\tEntf"), OnLöschen);
            menuBearbeiten = new MenuItem(Sprachtools.Translate("Bearbeiten\tF4"), OnBearbeiten);
            miSeparator = new MenuItem("-");

            HeaderStyle = ColumnHeaderStyle.Nonclickable;
            neuItemActivated = true;

            NeuItem.ForeColor = Color.Blue;
            // The Tag is copied when Initialize runs, before any caller can set NeuItemTag. Later
            // assignments to NeuItemTag do not change NeuItem.Tag. The menu, key and double-click
            // checks compare with the current NeuItemTag by reference.
            NeuItem.Tag = NeuItemTag;

            // The items are inserted at positions 0 to 3, so they sit above entries already in the
            // base ContextMenu.
            ContextMenu.MenuItems.Add(0, menuNeu);
            ContextMenu.MenuItems.Add(1, menuLöschen);
            ContextMenu.MenuItems.Add(2, menuBearbeiten);
            ContextMenu.MenuItems.Add(3, miSeparator);

            ContextMenu.Popup += new EventHandler(ContextMenu_Popup);
        }

        /// <summary>
        /// Prüft ob Änderungen durch den Benutzer gemacht wurden
        /// </summary>
        /// <returns>true Änderungen bestehen, false Keine Änderungen durch den Benutzer gemacht worden</returns>
        public bool IsChangedByUser()
        {
            return changedByUser;
        }

        /// <summary>
        /// Überprüft ob ein TreeListViewItem in den nicht editierbaren Elementen ist
        /// </summary>
        /// <param name="T">Das zu überprüfende TreeListitem</param>
        /// <returns>true ist in nicht editierbaren Nodes enthalten, false nicht enthalten</returns>
        protected bool IsInNotEditableNodes(TreeListViewItem T)
        {
            // Patterns that fail validation throw inside IsInPath. The exception is swallowed, and
            // such a pattern counts as no match.
            foreach (String s in notEditableNodes)
                try
                {
                    if (IsInPath(GetPath(T), s))
                        return true;
                }
                catch (Exception) { }

            return false;
        }

        #region "Sortieren"

        /// <summary>
        /// Sortiert die Einträge nach der Spalte Column in der Richtung Direction. Wird true übergeben wird neu sortiert. Sonst ändert sich die Sortierrichtung
        /// =1 aufsteigend, =0 keine Veränderung, =-1 absteigend
        /// </summary>
        /// <param name="Column">Die Spalte nach der sortiert werden soll</param>
        /// <param name="Direction">Der Sortierungsmodus. 1:aufsteigend, -1: absteigend, 0: keine Veränderung</param>
        /// <param name="Neuladen">Gibt an ob Neu geladen werden soll</param>
        public override void SortBy(Int32 Column, SByte Direction, Boolean Neuladen)
        {
            // The new row is taken out before sorting and put back first afterwards, so it always
            // stays at the top.
            if (NeuItemActivated)
                if (NeuItem != null)
                    Items.Remove(NeuItem);

            base.SortBy(Column, Direction, Neuladen);

            if (NeuItemActivated)
            {
                // InsertBefore needs an existing first item, so an empty list uses Add instead.
                if (NeuItem != null && Items.Count > 0) Items.InsertBefore(Items[0], NeuItem);
                if (NeuItem != null && Items.Count <= 0) Items.Add(NeuItem);
            }
        }

        #endregion

        #endregion

        #region Funktionsbereich Events des ContextMenus

        private void ContextMenu_Popup(Object sender, EventArgs e)
        {
            if (SelectedItems.Count != 0)
            {
                // A selection under a locked path disables all three commands, even when the list
                // is not protected.
                if (IsInNotEditableNodes(SelectedItems[0]))
                {
                    menuNeu.Enabled = false;
                    menuLöschen.Enabled = false;
                    menuBearbeiten.Enabled = false;
                    return;
                }
            }
            if (Protected)
            {
                menuNeu.Enabled = false;
                menuLöschen.Enabled = false;
                menuBearbeiten.Enabled = false;
                return;
            }

            menuNeu.Enabled = ItemHinzufügen != null;
            // Delete and edit are blocked when the selected entry's Tag is the same reference as
            // NeuItemTag.
            menuLöschen.Enabled = (ItemLöschen != null) && (SelectedItems.Count != 0) && !(SelectedItems[0].Tag == NeuItemTag);
            menuBearbeiten.Enabled = (ItemBearbeiten != null) && (SelectedItems.Count != 0) && !(SelectedItems[0].Tag == NeuItemTag);
        }
        private void OnBearbeiten(Object sender, EventArgs e)
        {
            if (ItemBearbeiten != null)
            {
                if (SelectedItems.Count != 0)
                {
                    if (!(SelectedItems[0] == NeuItem))
                    {
                        ListViewEditEventArgs EvArgs = new ListViewEditEventArgs(SelectedItems[0], false);
                        ItemBearbeiten(this, EvArgs);
                        changedByUser = true;
                    }
                }
            }
        }

        /// <summary>
        /// Stellt einen Event dar der beim Doppelclicken ausgelößt wird
        /// </summary>
        /// <param name="e">Die Eventparameter</param>
        protected override void OnDoubleClick(EventArgs e)
        {
            if (SelectedIndices.Count > 0)
            {
                if (SelectedItems[0].Tag == NeuItemTag)
                    OnNeu(this, new EventArgs());
                else
                    base.OnDoubleClick(e);

            }
            else
                base.OnDoubleClick(e);
        }

        /// <summary>
        /// Stellt einen Event dar der aufgerufen wird wenn ein Eintrag aktiviert wird.
        /// </summary>
        /// <param name="e">Die Parameter</param>
        protected override void OnItemActivate(EventArgs e)
        {
            // Activation on a protected list falls through to the base class, so no command runs.
            if (!Protected && SelectedItems.Count != 0)
            {
                if (SelectedItems[0] == NeuItem)
                    OnNeu(this, new EventArgs());
                else
                    OnBearbeiten(this, new EventArgs());
                // The base class is not called when a command was handled.
                return;
            }

            base.OnItemActivate(e);
        }
        private void OnLöschen(Object sender, EventArgs e)
        {
            if (ItemLöschen != null)
            {
                if (SelectedItems[0] == NeuItem)
                {
                }
                else
                {
                    ListViewEditEventArgs EvArgs = new ListViewEditEventArgs(SelectedItems[0], false);
                    ItemLöschen(this, EvArgs);
                    changedByUser = true;
                }
            }
        }
        private void OnNeu(Object sender, EventArgs e)
        {
            if (ItemHinzufügen != null)
            {
                ListViewEditEventArgs EvArgs = new ListViewEditEventArgs();
                ItemHinzufügen(this, EvArgs);
                changedByUser = true;
            }
        }
        #endregion



        #region Funktionsbereich Überschreibung

        #region KeyboardEvents

        /// <summary>
        /// Verarbeitet Windows-Nachrichten und behandelt TastenEingaben
        /// </summary>
        /// <param name="msg">Die Nachricht</param>
        /// <param name="keyData">Die Message</param>
        /// <returns>True bei verarbeiteter Taste, False bei nicht verarbeiteter Eingabetaste.</returns>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!Protected)
            {
                // Delete is never sent for the entry whose Tag matches NeuItemTag.
                if ((keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Löschen)) && SelectedItems.Count > 0 && SelectedItems[0].Tag != NeuItemTag)
                {
                    OnLöschen(this, new EventArgs());
                    return true;
                }

                if (keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Neu) || keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Hinzufügen))
                {
                    OnNeu(this, new EventArgs());
                    return true;
                }

                // The Neu key is caught by the branch above first, so in practice this branch runs
                // only for the Bearbeiten key.
                if (keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Neu) || keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Bearbeiten))
                {
                    OnBearbeiten(this, new EventArgs());
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion
        #endregion

        #region Funktionsbereich statische Methoden

        #region ItemPath-Stuff

        #region Public-Methoden

        /// <summary>
        /// Liefert den Pfad des übergebenen TreeListViewItems zurück; null wenn kein TreeListViewItem übergeben wird 
        /// </summary>
        /// <param name="T"> Das TreeListViewItem dessen Pfad man haben will</param>
        /// <returns>Ein string efiner darstellt</returns>
        public static String GetPath(TreeListViewItem T)
        {
            // The path is the chain of indices from the root, separated by "/". Example: child 0
            // of root item 2 gives "2/0". A root item never yields an empty string.
            if (T == null) return null;

            String s = "";
            if (T.Parent != null)
            {
                String parentsPath = GetPath(T.Parent);
                if (!parentsPath.Equals(""))
                {
                    s = parentsPath + "/" + T.Index.ToString();
                }
            }
            else
                s = T.Index.ToString();

            return s;
        }
        #endregion

        #region Private-Methoden

        private static String[] GetVerifiedPathEntryArray(String Path)
        {
            // A null or empty path gives an empty array. An empty ToTest then matches only an
            // empty Path.
            if (Path == null || Path.Equals(""))
                return new String[0];

            // Every segment is checked, so "1//2" throws because of its empty segment.
            String[] Cells = Path.Split('/');

            foreach (String cell in Cells)
                VerifyPathEntry(cell);

            return Cells;
        }
        /// <summary>
        /// Prüft, ob ein bestimmter Pfad im zulässigen Pfadraum des TreeLIstViews liegt (und somit vom Punkt zuschneiden von darfaktiv = true ausgeht)
        /// </summary>
        /// <param name="ToTest"> Der zu Testende Pfad </param>
        /// <param name="Path"> Der "Gültigkeitsraum" </param>
        /// <returns> true=Zu testender Pfad ist im Gültigkeitsraum </returns>
        public static Boolean IsInPath(String ToTest, String Path)
        {
            String[] strToTest = GetVerifiedPathEntryArray(ToTest);
            String[] strPath = GetVerifiedPathEntryArray(Path);

            Int32 I = 0;
            foreach (String PathItem in strPath)
            {
                if (PathItem.Equals(""))
                    throw new IndexOutOfRangeException(Sprachtools.Translate("Der angegebene Pfad enthält ungültige Einträge (Leereinträge)."));

                if (strToTest.Length <= I)
                    return false;

                // "*" matches the current level and everything below it.
                if (PathItem.Equals("*"))
                    return true;

                // "?" matches exactly one level. "1/3/4" is not in "1/?" because the lengths must
                // match at the end.
                if (!PathItem.Equals(strToTest[I]) && !PathItem.Equals("?")) 
                    return false;

                I++;
            }

            return (strToTest.Length == strPath.Length);
        }

        private static void VerifyPathEntry(String Entry)
        {
            // A segment must be a decimal index, "*" or "?". Anything else throws
            // IndexOutOfRangeException with the bad entry in the message.
            Regex rPE = new Regex(@"^([0-9]+|\*|\?)$");
            if (!rPE.Match(Entry).Success)
            {
                throw new IndexOutOfRangeException(Sprachtools.Translate("Der übergebene Index ist nicht zulässig ({0})", Entry));
            }
        }
        #endregion
        #endregion
        #endregion

        #region Funktionsbereich IDisposable
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
