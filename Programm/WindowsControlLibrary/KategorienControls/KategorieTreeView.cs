/*
 * Shows the categories of one category type as a tree and lets the user create, rename and delete
 * them, applying each change to a Kategorie object before adjusting the nodes. Init loads the
 * categories and builds the nodes recursively with Füllen. Each node's Tag holds its category ID
 * as an int, and nodes with 0 cannot be deleted. Keys, the context menu and double-clicks lead to
 * the same New, RenameSelected and DeleteSelected methods, and after a change UpdateDialog
 * refreshes whichever attached dialog is set. Label edits end in AfterEdit, which renames the
 * category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.KategorienControls
{
    public class KategorieTreeView : TreeView
    {
        #region Felder

        /// <summary>
        /// Fallback node set from outside. DeleteSelected, New, RenameSelected and OnDoubleClick
        /// move it into SelectedNode when nothing is selected, then clear it.
        /// </summary>
        public TreeNode selectednode;

        private readonly ContextMenu contextMenu1;

        private readonly MenuItem menuAktivieren;

        private readonly MenuItem menuAllesAufklappen;

        private readonly MenuItem menuAllesZuklappen;

        private readonly MenuItem menuLöschen;

        private readonly MenuItem menuNeu;

        private readonly MenuItem menuNeuerStamm;

        private readonly MenuItem menuUmbenennen;
        
        /// <summary>
        /// Taken from the user's connection in the User setter; a null user keeps the previous
        /// connection.
        /// </summary>
        private DbConnection dbConn;
        private KategorieTyp kategorieTyp;

        private KategorieFormular editDlg;

        private KategorieMultiSuchDialog editorDlg;

        private User user;

        private int? lieferantID;

        private const int WM_LBUTTONDBLCLK = 515;

        private IContainer components;

        private ImageList imageList1;

        #endregion

        public event EventHandler ItemActivate;

        #region Konstruktor

        /// <summary>
        /// Without a current user, the constructor returns before the context menu, the event
        /// handlers and sorting are set up, leaving the menu fields null.
        /// </summary>
        public KategorieTreeView()
        {
            InitializeComponent();

            if (User.Current == null)
            {
                return;//User hat nichtsichtbaren Tab eine Zuordnung geändert
            }
            // Create a context menu
            menuNeuerStamm = new MenuItem(Kategorie.NeuerStamm,
                new EventHandler(TreeItemContext_NewRoot));
            menuNeu = new MenuItem(Sprachtools.Translate("Neu"),
                new EventHandler(TreeItemContext_New));
            menuLöschen = new MenuItem(Sprachtools.Translate("Löschen"),
                new EventHandler(TreeItemContext_Löschen));
            menuUmbenennen = new MenuItem(Sprachtools.Translate("Umbenennen"),
                new EventHandler(TreeItemContext_Umbenennen));
            menuAllesAufklappen = new MenuItem(Sprachtools.Translate("Alles aufklappen"),
                new EventHandler(Expand));
            menuAllesZuklappen = new MenuItem(Sprachtools.Translate("Alles zuklappen"),
                new EventHandler(Collapse));
            menuAktivieren = new MenuItem(Sprachtools.Translate("Zuordnen"),
                new EventHandler(OnItemActivate));
            contextMenu1 = new ContextMenu();
            contextMenu1.MenuItems.Add(menuNeuerStamm);
            contextMenu1.MenuItems.Add(menuNeu);
            contextMenu1.MenuItems.Add(menuLöschen);
            contextMenu1.MenuItems.Add(menuUmbenennen);
            contextMenu1.MenuItems.Add(new MenuItem("-"));
            contextMenu1.MenuItems.Add(menuAllesAufklappen);
            contextMenu1.MenuItems.Add(menuAllesZuklappen);
            contextMenu1.MenuItems.Add("-");
            contextMenu1.MenuItems.Add(menuAktivieren);

            ContextMenu = contextMenu1;
            ContextMenu.Popup += WillPopUp;

            AfterLabelEdit += AfterEdit;
            KeyDown += KeyWasPressed;

            // Keeps sibling nodes ordered by text, including nodes added later by the insert
            // methods.
            Sorted = true;
        }
        #endregion

        #region Öffentliche Member

        public User User
        {
            get { return user; }
            set
            {
                user = value;
                if (value != null)
                {
                    dbConn = user.Datenbankverbindung;
                }
            }
        }

        public KategorieFormular KategorienEditDialog
        {
            set { editDlg = value; }
        }

        public KategorieMultiSuchDialog KategorienEditor
        {
            set { editorDlg = value; }
        }

        /// <summary>
        ///     Gibt die PK der selektierten Node zurück
        /// </summary>
        public int NodePK
        {
            // Without a selection, returns the value of (int)kategorieTyp, the same value the
            // insert methods treat as the root-level parent.
            get { return SelectedNode == null ? (int)kategorieTyp : (int)SelectedNode.Tag; }
        }

        /// <summary>
        ///     Gibt den Pfad der selektierten Node zurück
        /// </summary>
        public string Path
        {
            get
            {
                return SelectedNode == null ? "" : SelectedNode.FullPath;
            }
        }

        #endregion

        #region Event Handler

        private void Collapse(object sender, EventArgs e)
        {
            CollapseAll();
        }

        #endregion

        #region Öffentliche Methoden

        /// <summary>
        /// Returns the selected node, falling back to the first root node, and to null for an empty
        /// tree.
        /// </summary>
        private TreeNode Current()
        {
            var retval = SelectedNode;

            if (retval == null)
                if (Nodes.Count > 0)
                    return Nodes[0];
                else
                    retval = null;

            return retval;
        }

        public void DeleteSelected()
        {
            if (SelectedNode == null && selectednode != null)
            {
                SelectedNode = selectednode;
                selectednode = null;
            }
            // Wurzel- Kategorien nicht löschen
            if (SelectedNode == null || (int)SelectedNode.Tag == 0) 
                return;
            
            // Nothing changes unless the user confirms with OK, and the node is removed from the
            // tree only when Delete reports success.
            if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie diese Kategorie wirklich löschen?"),
                    Sprachtools.Translate("Kategorie löschen"),
                    MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                try
                {
                    var newKat = new Kategorie((int)Current().Tag);//Vorhandene KategorieID setzen

                    if (newKat.Delete())
                    {
                        // Entries of the editor dialog's list whose IDs no longer appear among the
                        // category IDs with root equal to this type's ID are removed from that
                        // list.
                        if (editorDlg?.kategorieListe != null)
                        {
                            // Bereits ausgewählte Kategorien, welche im Baum gelöscht werden sollen, aus der Auflistung rausnehmen.
                            var loescheInDerListe = editorDlg.kategorieListe.Items.Select(s => s.ID)
                                .Except(DbConnection.Current.getSingleColumn_Int32("SELECT KategorienID FROM kategorien WHERE root = " +
                                                                newKat.KategorieTyp.ID)).ToList();
                            foreach (Int32 ID in loescheInDerListe)
                            {
                                if (editorDlg.kategorieListe.TryGetValue(ID, out Kategorie kat))
                                    editorDlg.kategorieListe.Remove(kat);
                            }
                        }
                        // Current() is still the selected node here, because SelectedNode was
                        // checked for null above.
                        Current().Remove();
                        UpdateDialog();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including in the query or the list update, is reported instead
                    // of thrown.
                    VerweisManager.SendeAusnahme(ex);
                }
            }
        }

        /// <summary>
        /// Builds nodes from a flat list ordered depth-first by Level and returns the index at
        /// which the caller continues. A deeper item recurses into the children of the last node
        /// added here, and a shallower item above level 1 hands its index back. Any other item
        /// becomes a node unless its ID equals (int)kategorieTyp. Example from Level 2 with levels
        /// 1 (type's entry), 2 A, 3 B, 3 C, 2 D: the type's entry is skipped and A is added. B
        /// starts a recursion that adds B and C under A and returns 4 at D. D is then added beside
        /// A, and the result is 5.
        /// </summary>
        private int Füllen(IList Kategorien, TreeNodeCollection Tnc, int ID, int Level)
        {
            var currentTnc = Tnc;

            for (var i = ID; i < Kategorien.Count; i++)
            {
                var current = (Kategorie)Kategorien[i];
                if (current.Level > Level)
                {
                    // The minus one offsets the loop increment, so the item that ended the
                    // recursion is examined next at this level.
                    i = Füllen(Kategorien, currentTnc, i, Level + 1) - 1;
                }
                else if (current.Level < Level && current.Level > 1)
                {
                    return i;
                }
                else
                {
                    if (current.ID != (int)kategorieTyp)
                    {
                        var tr = new TreeNode(current.Bezeichnung) { Tag = current.ID };
                        // Later deeper items attach to this node until another node at this level
                        // replaces it.
                        currentTnc = tr.Nodes;
                        Tnc.Add(tr);
                    }
                }
            }
            return Kategorien.Count;
        }

        public void Init(KategorieTyp KategorienTyp, int? LieferantID = null)
        {
            lieferantID = LieferantID;
            kategorieTyp = KategorienTyp;
            Nodes.Clear();
            // Starting at level 2 makes level-2 items the root nodes. The whole tree is rebuilt,
            // so earlier nodes and expansion states are lost.
            Füllen(Kategorie.Load(kategorieTyp, lieferantID), Nodes, 0, 2);

            // Expand the tree
            ExpandAll();

            // Select the first node
            if (SelectedNode == null && Nodes.Count > 0)
                SelectedNode = Nodes[0];
        }

        /// <summary>
        /// Creates the child category with AddChild before touching the tree, so a failure there
        /// adds no node and only shows a message. A ParentID equal to (int)kategorieTyp puts the
        /// node at root level; any other ID puts it under Current(), not under a node looked up by
        /// ParentID. Opening the label editor hands the final name to AfterEdit.
        /// </summary>
        public void InsertNode(string Bez, int ParentID)
        {
            try
            {
                var Parent = new Kategorie(ParentID);
                var NewNode = new TreeNode(Bez);

                var newKat = Parent.AddChild(NewNode.Text, lieferantID);

                // Insert the new node directly below the selected node (TreeNode)
                if (ParentID == (int)kategorieTyp)
                    Nodes.Add(NewNode);
                else
                {
                    Current().Nodes.Add(NewNode);
                    Current().Expand();
                }

                // Link the new node to the PK in the parent table
                NewNode.Tag = newKat.ID;
                // Start editing the node's label
                NewNode.BeginEdit();

                UpdateDialog();
            }
            catch
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Die Kategorie konnte nicht erstellt werden."));
            }
        }

        /// <summary>
        /// Works like the overload above, but also hands the new node back through Tr, which stays
        /// unchanged when creation fails.
        /// </summary>
        public void InsertNode(string Bez, int ParentID, ref TreeNode Tr)
        {
            try
            {
                var Parent = new Kategorie(ParentID);
                var NewNode = new TreeNode(Bez);

                var newKat = Parent.AddChild(NewNode.Text, lieferantID);

                // Insert the new node directly below the selected node (TreeNode)
                if (ParentID == (int)kategorieTyp)
                    Nodes.Add(NewNode);
                else
                {
                    Current().Nodes.Add(NewNode);
                    Current().Expand();
                }
                // Link the new node to the PK in the parent table
                NewNode.Tag = newKat.ID;

                Tr = NewNode;

                // Start editing the node's label
                NewNode.BeginEdit();
                UpdateDialog();
            }
            catch
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Die Kategorie konnte nicht erstellt werden."));
            }
        }

        /// <summary>
        /// Opens no label editor and refreshes no dialog. Returns the new ID as a string, or an
        /// empty string after a failure.
        /// </summary>
        public string InsertNodeImport(string Bez, int ParentID)
        {
            try
            {
                var Parent = new Kategorie(ParentID);//Vorhandene KategorieID setzen
                var NewNode = new TreeNode(Bez);

                var newKat = Parent.AddChild(NewNode.Text, lieferantID);

                // Insert the new node directly below the selected node (TreeNode)
                if (ParentID == (int)kategorieTyp)
                    Nodes.Add(NewNode);
                else
                {
                    Current().Nodes.Add(NewNode);
                    Current().Expand();
                }

                // Link the new node to the PK in the parent table
                NewNode.Tag = newKat.ID;
                return newKat.ID.ToString();
            }
            catch
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Die Kategorie konnte nicht erstellt werden."));
                return ""; //Fehler, da KategorieGruppe nicht in Datenbank übernommen wurde
            }
        }

        /// <summary>
        /// Needs a selected or fallback node; otherwise nothing happens. The child gets the name
        /// Kategorie.NeueGruppe until the user edits its label.
        /// </summary>
        public void New()
        {
            if (SelectedNode == null && selectednode != null)
            {
                SelectedNode = selectednode;
                selectednode = null;
            }
            if (SelectedNode == null) return;
            InsertNode(Kategorie.NeueGruppe, (int)Current().Tag);
        }

        public void RenameSelected()
        {
            if (SelectedNode == null && selectednode != null)
            {
                SelectedNode = selectednode;
                selectednode = null;
            }
            if (SelectedNode == null) return;
            Current().BeginEdit();
        }

        #endregion


        /// <summary>
        /// The form dialog takes precedence, and the editor dialog is reloaded only when no form
        /// dialog is set.
        /// </summary>
        private void UpdateDialog()
        {
            if (editDlg != null)
                editDlg.AktualisiereAnderesTreeView(this);
            else
                editorDlg?.Laden();
        }

        // Event handlers

        private void AfterEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Label is null when the edit was cancelled, so nothing is renamed in that case.
            if (e.CancelEdit || e.Label == null) return;
            var UpdateItem = new Kategorie((int)e.Node.Tag);
            try
            {
                UpdateItem.Rename(e.Label ?? e.Node.Text);
                if (editorDlg != null)
                {
                    // Items of the editor dialog's list with the renamed ID get the new name and
                    // sub path, so the list matches the tree.
                    if (editorDlg.kategorieListe is not null)
                    {
                        var al = editorDlg.kategorieListe.Items;
                        foreach (var kat in al)
                        {
                            if (kat.ID == UpdateItem.ID)
                            {
                                kat.Bezeichnung = UpdateItem.Bezeichnung;
                                kat.SubPath = UpdateItem.SubPath;
                            }
                        }
                    }
                }
                UpdateDialog();
            }
            catch (ApplicationException aex)
            {
                // A rejected name is reported, the node text is reset to the category's current
                // name and editing restarts, so the user must enter an acceptable name or cancel.
                VerweisManager.SendeAusnahme(aex);
                e.CancelEdit = true;
                e.Node.Text = UpdateItem.Bezeichnung;
                e.Node.BeginEdit();
            }
        }

        /// <summary>
        /// Every other message goes to the default window procedure unchanged.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            // Hide the double click messages from the TreeView base class.
            if (m.Msg != WM_LBUTTONDBLCLK)
                base.DefWndProc(ref m);
        }

        private void Expand(object sender, EventArgs e)
        {
            ExpandAll();
        }

        /// <summary>
        /// The handled keys reach the same methods as the context menu, and other keys pass
        /// through.
        /// </summary>
        private void KeyWasPressed(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F2:
                case Keys.F4:
                    e.Handled = true;
                    RenameSelected();
                    break;
                case Keys.Delete:
                    e.Handled = true;
                    DeleteSelected();
                    break;
                case Keys.Insert:
                case Keys.F7:
                    e.Handled = true;
                    New();
                    break;
            }
        }

        /// <summary>
        /// Raises DoubleClick through the base class first, then opens the selected node's label
        /// for editing and raises ItemActivate while the editor is open.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            if (SelectedNode == null && selectednode != null)
            {
                SelectedNode = selectednode;
                selectednode = null;
            }
            base.OnDoubleClick(e);

            if (SelectedNode != null)
            {
                SelectedNode.BeginEdit();
                OnItemActivate(this, EventArgs.Empty);
            }
        }

        private void OnItemActivate(object sender, EventArgs e)
        {
            ItemActivate?.Invoke(sender, e);
        }

        private void TreeItemContext_Löschen(object sender, EventArgs e)
        {
            DeleteSelected();
        }

        private void TreeItemContext_New(object sender, EventArgs e)
        {
            New();
        }

        /// <summary>
        /// Passing (int)kategorieTyp as the parent makes InsertNode add the node at root level.
        /// </summary>
        private void TreeItemContext_NewRoot(object sender, EventArgs e)
        {
            InsertNode(Kategorie.NeuerStamm, (int)kategorieTyp);
        }

        private void TreeItemContext_Umbenennen(object sender, EventArgs e)
        {
            RenameSelected();
        }

        /// <summary>
        /// Selects the node under the mouse before the menu shows, so the commands act on the
        /// clicked node. Clicking empty space clears the selection.
        /// </summary>
        private void WillPopUp(object sender, EventArgs e)
        {
            SelectedNode = GetNodeAt(this.PointToClient(System.Windows.Forms.Control.MousePosition));
            if (SelectedNode == null)
            {
                menuNeu.Enabled = false;
                menuLöschen.Enabled = false;
                menuUmbenennen.Enabled = false;
            }
            else
            {
                menuNeu.Enabled = true;
                // Nodes with Tag 0 cannot be deleted, matching the check in DeleteSelected.
                menuLöschen.Enabled = (int)SelectedNode.Tag != 0;
                menuUmbenennen.Enabled = true;
            }
            // Expanding and collapsing all is offered only when there are at least two root nodes.
            if (Nodes.Count < 2)
            {
                menuAllesAufklappen.Enabled = false;
                menuAllesZuklappen.Enabled = false;
            }
            else
            {
                menuAllesAufklappen.Enabled = true;
                menuAllesZuklappen.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// LabelEdit must stay true, or BeginEdit in the insert, rename and double-click paths
        /// opens no label editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ResourceManager(typeof(KategorieTreeView));
            imageList1 = new ImageList(components);
            // 
            // imageList1
            // 
            imageList1.ColorDepth = ColorDepth.Depth8Bit;
            imageList1.ImageSize = new Size(16, 16);
            imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = Color.Transparent;
            // 
            // KategorieTreeView
            // 
            ImageIndex = 0;
            ImageList = imageList1;
            LabelEdit = true;
            SelectedImageIndex = 0;
        }
    }
}
