/*
 * A two-pane category editor: the left tree is the source and the right tree is the target, and
 * each pane shows the category type chosen in its own combo box. Whether the left or right side is
 * active is stored only as a panel color, and it decides which tree the toolbar items and function
 * keys act on. Nodes go from left to right one at a time or as whole root branches, by button or
 * by drag and drop. After such a copy both trees are reloaded and their flat node lists rebuilt
 * for searching. CSV import checks the whole file into kategorien before Einlesen inserts it under
 * the left selection, and export writes the left tree in the same name;depth format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Daten;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.KategorienControls
{
    /// <summary>
    /// The base record workflow is switched off here. Datensatz returns null, UpdateButtons is
    /// empty, and Init removes the save, discard and new controls, so every change goes through the
    /// KategorieTreeView calls.
    /// </summary>
    public class KategorieFormular : MdiToolbarForm
    {
        #region Variablen

        /// <summary>
        /// Rows from ReadCsv, each a split line of name and depth text. The list is only filled
        /// between ReadCsv and the end of Importieren, and is null otherwise.
        /// </summary>
        private List<string[]> kategorien;
        /// <summary>
        /// Flat pre-order copy of the left tree's nodes. It is rebuilt by InitNodeList1 after each
        /// change, read by Suchen1 for searching and by Exportieren for writing.
        /// </summary>
        private List<TreeNode> nodeList1;
        /// <summary>
        /// Flat pre-order copy of the right tree's nodes, rebuilt by InitNodeList2 and searched by
        /// Suchen2.
        /// </summary>
        private List<TreeNode> nodeList2;
        /// <summary>
        /// Receives the branch root from PfadZusammenbauen when a right-button drag starts.
        /// </summary>
        private TreeNode DragNDropOberKnoten;
        /// <summary>
        /// The source node being dragged. tvGrouptree2_DragDrop takes its text for a left-button
        /// drop and sets it back to null afterwards.
        /// </summary>
        private TreeNode PerDragNDropGewählterKnoten;
        /// <summary>
        /// Set when a right-button drag starts. While it is true, a drop on the right tree opens
        /// menuDragDrop instead of inserting a single node.
        /// </summary>
        private bool DragNDropAllesKopieren;
        /// <summary>
        /// Holds the return value of the last Suchen1 call, which tbSuchen1_TextChanged and
        /// buNext1_Click store here.
        /// </summary>
        private bool ende1;
        private bool ende2;
        /// <summary>
        /// Stop tag filled by PfadZusammenbauen during a right-button drag, including its special
        /// values -1 and -2.
        /// </summary>
        private int DragNDropTaglinks;
        /// <summary>
        /// Separator-joined text and level pairs of the dragged branch.
        /// MarkieteKnotenstrukturKopieren reads them once the menu item is chosen.
        /// </summary>
        private string DragNDroppfadlinks = "";
        private IContainer components = null;
        /// <summary>
        /// Built in Init rather than in InitializeComponent, so it only exists once Init has run.
        /// </summary>
        private ToolStripSplitButton tsNeuItems;
        private ToolStripButton tsImport;
        private ToolStripButton tsExport;
        private ToolStripMenuItem miNeueGruppe;
        private ToolStripMenuItem miNeuerStamm;
        private KategorieTreeView tvKategorie1;
        private KategorieComboBox cobKategorienTyp1;
        private ZephirTextBox tbSuchen1;
        private ZephirButton buNext1;
        private Label label1;
        /// <summary>
        /// Trimmed lower-case search text for the left pane. When it is empty, Suchen1 returns
        /// false without searching.
        /// </summary>
        private string suchText1 = "";
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Label label2;
        private ZephirButton buNext2;
        private KategorieComboBox cobKategorienTyp2;
        private ZephirTextBox tbSuchen2;
        private string suchText2 = "";
        private KategorieTreeView tvKategorie2;
        private Panel panel;
        private Panel panel1;
        private Panel panel2;
        private ZephirButton buKategorieAllesKopieren;
        private ZephirButton buKategorienEinzelkopieren;
        /// <summary>
        /// Shown at the drop point after a right-button drag. Its single item, miAllesKopieren, is
        /// added in Init.
        /// </summary>
        private ContextMenu menuDragDrop;
        private MenuItem miAllesKopieren;
        private Panel panel3;

        #endregion Variablen

        #region Konstruktor

        /// <summary>
        /// The base constructor receives the System_Admin role. The check below reads the static
        /// User.Current, which is also the value the combo box handlers give to both trees.
        /// </summary>
        public KategorieFormular(User User)
            : base(0, Rolle.System_Admin)
        {
            // InitializeComponent has to run first because Init works with the controls and menus
            // it creates.
            this.InitializeComponent();

            // Without a logged-in user the form stays empty and gets no toolbar entries.
            if (User.Current == null)
                return;

            // Init creates tsNeuItems, so it must come before that item is inserted at the front
            // of the base toolbar.
            this.Init();
            this.toolStripBase.Items.Insert(0, this.tsNeuItems);
            this.HandBuchTyp = HandBuchTyp.Stammdatenverwaltung_Kategorie;
        }

        #endregion Konstruktor

        #region Methoden

        /// <summary>
        /// Reloads the left tree for the type in its combo box and rebuilds nodeList1, so the
        /// search sees the nodes that are now shown.
        /// </summary>
        private void Aktualisiere1()
        {
            this.tvKategorie1.Init((KategorieTyp)this.cobKategorienTyp1.SelectedValue, null);
            this.InitNodeList1(false);
        }

        private void Aktualisiere2()
        {
            this.tvKategorie2.Init((KategorieTyp)this.cobKategorienTyp2.SelectedValue, null);
            this.InitNodeList2();
        }

        /// <summary>
        /// Called with the tree that has just changed, and reloads the opposite pane. A tree other
        /// than these two is ignored.
        /// </summary>
        internal void AktualisiereAnderesTreeView(KategorieTreeView Ktv)
        {
            if (Ktv == this.tvKategorie1)
                this.Aktualisiere2();
            else if (Ktv == this.tvKategorie2)
                this.Aktualisiere1();
        }

        /// <summary>
        /// Builds the tree from the rows that ReadCsv put into kategorien, where each row holds a
        /// name and a depth of 1 or more. FinalKategorienebenentiefe is a stack of the nodes on the
        /// current path, and each entry keeps the name, the depth and the new node's tag. Example
        /// with depths 1,2,3,2: the row at depth 3 goes under the depth-2 row, and the last row
        /// pops back to the depth-1 row and is attached beneath it.
        /// </summary>
        private void Einlesen()
        {
            // tiefe holds the depth of the previous row, and 0 means no row has been read yet.
            // tiefeFinal is the tag of the node selected on the left, and 0 means the import goes
            // at type level.
            var tiefe = 0;
            var tiefeFinal = 0;
            // The tag returned for the row inserted last. The next row, if it is one level deeper,
            // uses it as its parent.
            var finalTag = 0;
            if (this.tvKategorie1.SelectedNode != null)
                tiefeFinal = (int)this.tvKategorie1.SelectedNode.Tag;

            // Each entry is a 1x3 array: the name, the depth text, and the tag text that
            // InsertNodeImport returned for that row.
            var FinalKategorienebenentiefe = new List<string[,]>();

            for (var i = 0; i < this.kategorien.Count; i++)
            {
                var insert = new string[1, 3];
                insert[0, 0] = this.kategorien[i][0];
                insert[0, 1] = this.kategorien[i][1];

                // This conversion cannot fail here, because ReadCsv already accepted every depth
                // through int.TryParse.
                var currentTiefe = Convert.ToInt32(this.kategorien[i][1]);

                if (tiefe != 0)
                {
                    // A deeper row always hangs under the row just inserted, because ReadCsv lets
                    // the depth grow by at most 1 per row.
                    if (currentTiefe > tiefe)
                    {
                        insert[0, 2] = this.tvKategorie1.InsertNodeImport(insert[0, 0], finalTag);
                        finalTag = Convert.ToInt32(insert[0, 2]);
                        // The new entry becomes the deepest open ancestor for the rows that
                        // follow.
                        FinalKategorienebenentiefe.Add(insert);
                    }
                    else
                    {
                        // Walks the chain of open ancestors from the deepest one back to the root.
                        // Each entry at the same or a deeper level than the current row is
                        // dropped, so the first shallower entry becomes the parent. Index -1 means
                        // no ancestor remains, and the row is attached to the import root.
                        for (int a = (FinalKategorienebenentiefe.Count - 1); a >= -1; a--)
                        {
                            if (a == -1)
                            {
                                if (tiefeFinal == 0)
                                {
                                    insert[0, 2] = this.tvKategorie1.InsertNodeImport(insert[0, 0], ((KategorieTyp)this.cobKategorienTyp1.SelectedValue).ID);
                                }
                                else
                                {
                                    insert[0, 2] = this.tvKategorie1.InsertNodeImport(insert[0, 0], tiefeFinal);
                                }
                                finalTag = Convert.ToInt32(insert[0, 2]);
                                FinalKategorienebenentiefe.Add(insert);
                                break;
                            }
                            else
                            {
                                if (currentTiefe <= Convert.ToInt32(FinalKategorienebenentiefe[a][0, 1]))
                                {
                                    // The loop counts down, so removing entry a leaves the indices
                                    // of the shallower entries below it unchanged.
                                    FinalKategorienebenentiefe.RemoveAt(a);
                                }
                                else
                                {
                                    // Example: the stack holds depths 1, 2 and 3, and the row has
                                    // depth 2. The entries at depth 3 and 2 are removed, and the
                                    // row is inserted under the tag of the depth-1 entry.
                                    insert[0, 2] = this.tvKategorie1.InsertNodeImport(insert[0, 0], Convert.ToInt32(FinalKategorienebenentiefe[a][0, 2]));
                                    finalTag = Convert.ToInt32(insert[0, 2]);
                                    FinalKategorienebenentiefe.Add(insert);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The first row has no predecessor, so it goes under the selected node or,
                    // when nothing is selected, directly under the category type ID.
                    if (tiefeFinal == 0)
                        insert[0, 2] = this.tvKategorie1.InsertNodeImport(insert[0, 0], ((KategorieTyp)this.cobKategorienTyp1.SelectedValue).ID);
                    else
                        insert[0, 2] = this.tvKategorie1.InsertNodeImport(insert[0, 0], tiefeFinal);
                    finalTag = Convert.ToInt32(insert[0, 2]);
                    FinalKategorienebenentiefe.Add(insert);
                }
                // Only the depth of the previous row is kept here; the stack holds the full chain
                // of ancestors.
                tiefe = currentTiefe;
            }
        }

        /// <summary>
        /// Writes a header line plus one name;depth line per node, in pre-order and starting at
        /// depth 1, which is the layout ReadCsv checks.
        /// </summary>
        private void Exportieren()
        {
            var Daten = new List<string>
            {
                "Bezeichnung;Tiefe"
            };

            if (this.tvKategorie1.SelectedNode != null)
            {
                // With a selection, only the selected node and its subtree are listed, with the
                // selected node first.
                this.InitNodeList1(true);
                var firstNode = this.nodeList1[0];
                // diff shifts every level so that the selected node is written at depth 1.
                // Example: a selected node at Level 2 gives diff -1, so it is written as 1 and its
                // children as 2.
                var diff = 1 - firstNode.Level;

                foreach (var node in this.nodeList1)
                    Daten.Add(node.Text + ";" + (node.Level + diff));
            }
            else
            {
                // Without a selection the whole source tree is exported. TreeNode.Level starts at
                // 0, and 1 is added to it.
                this.InitNodeList1(false);

                // An empty tree adds nothing, and the count check below then skips the dialog.
                if ((this.nodeList1 != null) && (this.nodeList1.Count > 0))
                    foreach (var node in this.nodeList1)
                        Daten.Add(node.Text + ";" + (node.Level + 1));
            }

            // Only the header line means there is nothing to export, so no dialog is shown.
            if (Daten.Count > 1)
            {
                using (var sfd = new SaveFileDialog())
                {
                    sfd.Filter = "CSV Dateien (*.csv)|*.csv";
                    sfd.DefaultExt = "csv";
                    // The suggested file name is the ToString value of the selected category type.
                    sfd.FileName = this.cobKategorienTyp1.SelectedValue.ToString();

                    if (sfd.ShowDialog(this) == DialogResult.OK)
                    {
                        var Dateiname = sfd.FileName;

                        // The extension check ignores case, so a name ending in .CSV is kept
                        // unchanged.
                        if (!Dateiname.ToLower().EndsWith(".csv"))
                            Dateiname += ".csv";

                        // Written in the system ANSI code page, the same encoding
                        // ReadCsv uses when there is no byte order mark.
                        File.WriteAllLines(Dateiname, Daten.ToArray(), Encoding.Default);
                        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Kategorienexport erfolgreich abgeschlossen."), Sprachtools.Translate("Datei"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the dialog, then the file check, then the insertion and reload, in that order.
        /// Nothing is inserted unless ReadCsv accepts the whole file, and any exception goes to
        /// VerweisManager.SendeAusnahme.
        /// </summary>
        private void Importieren()
        {
            try
            {
                using (var ofd = new OpenFileDialog())
                {
                    ofd.Title = "FENVITO Avenue-Kategorien importieren";
                    ofd.Filter = "CSV Dateien (*.csv)|*.csv";
                    if (ofd.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    // When MouseUp has cleared SelectedNode, the stored selectednode is reset too,
                    // so the import lands at type level rather than under an old node.
                    if (this.tvKategorie1.SelectedNode == null)
                    {
                        this.tvKategorie1.selectednode = null;
                    }
                    // ReadCsv fills kategorien as a side effect. The returned string is only the
                    // error text, and it is empty on success.
                    var Fehler = this.ReadCsv(ofd.FileName);
                    if (Fehler != "")
                    {
                        VerweisManager.SendeNachricht_OBSOLETE(Fehler, Sprachtools.S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // Einlesen relies on kategorien having just been filled by ReadCsv, and the
                    // finally block sets it back to null after the import.
                    this.Einlesen();
                    // Both panes are reloaded so that their trees and node lists include the
                    // imported nodes.
                    this.Aktualisiere1();
                    this.Aktualisiere2();
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Kategorienimport erfolgreich abgeschlossen."), Sprachtools.Translate("Datei"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex);
            }
            finally
            {
                // Runs on every path, including cancel and errors, so no list of rows stays behind
                // between imports.
                kategorien = null;
            }
        }

        /// <summary>
        /// Runs once from the constructor after the user check. It trims the base form down to this
        /// editor, builds the Neu split button, fills both type combos, sets the tooltips and
        /// context menus, and gives both trees a reference to this form.
        /// </summary>
        private void Init()
        {
            this.ActiveControl = this.tbSuchen1;

            this.InitForm();

            // With HideSelection off, the source and target selections stay highlighted while
            // focus is in the other pane.
            this.tvKategorie1.HideSelection = false;
            this.tvKategorie2.HideSelection = false;
            // The base form's OK and cancel buttons and its save, discard and new toolbar items
            // are removed. tsNeuItems takes the place of tsNeu.
            this.Controls.Remove(this.buAbbrechen);
            this.Controls.Remove(this.buOK);
            this.toolStripBase.Items.Remove(this.tsVerwerfen);
            this.toolStripBase.Items.Remove(this.tsSpeichern);
            this.toolStripBase.Items.Remove(this.tsNeu);

            // Neu
            this.tsNeuItems = new ToolStripSplitButton(Sprachtools.Translate("Neu"))
            {
                AutoSize = false,
                Image = global::Forms.Properties.Resources.neu2,
                ImageAlign = ContentAlignment.TopCenter,
                ImageScaling = ToolStripItemImageScaling.None,
                ImageTransparentColor = Color.Magenta,
                Size = new Size(70, 36),
                TextAlign = ContentAlignment.BottomCenter,
                TextImageRelation = TextImageRelation.Overlay,
                ToolTipText = Sprachtools.Translate("Erstellt eine neue Gruppe oder neuen Stamm.")
            };

            this.miNeueGruppe = new ToolStripMenuItem();
            this.miNeuerStamm = new ToolStripMenuItem();

            this.tsNeuItems.DropDownItems.AddRange(new ToolStripItem[] { this.miNeueGruppe, this.miNeuerStamm });
            this.tsNeuItems.ToolTipText = Sprachtools.Translate("Erstellt einen neuen Datensatz");

            // menuDragDrop gets its only item here. tvGrouptree2_DragDrop is what shows it.
            this.menuDragDrop.MenuItems.AddRange(new MenuItem[] { this.miAllesKopieren });

            this.miNeueGruppe.MergeIndex = 0;
            this.miNeueGruppe.Text = Sprachtools.Translate("Neu");
            this.miNeuerStamm.MergeIndex = 1;
            this.miNeuerStamm.Text = Kategorie.NeuerStamm;
            this.miNeueGruppe.Click += this.miNeueGruppe_Click;
            this.miNeuerStamm.Click += this.miNeuerStamm_Click;

            // ComboBox
            this.cobKategorienTyp1.Fill();
            this.cobKategorienTyp2.Fill();

            #region ToolTip-Text setzen

            //buKategoriEinzelKopierer_ToolTip
            ToolTip gdfgd = new ToolTip();
            gdfgd.SetToolTip(this.buKategorienEinzelkopieren
                , Sprachtools.Translate("Kopiert den markierten Knoten von der Quelle zum markiertem Ziel.\r\nFunktioniert auch per Drag & Drop in Verbindung mit der linken Maustaste."));
            //buKategorieAllesKopieren_ToolTip
            ToolTip errt = new ToolTip();
            errt.SetToolTip(this.buKategorieAllesKopieren
                , Sprachtools.Translate(
                    "Kopiert die gesamte markierte Baumstruktur von der Quelle zum Ziel.\r\nSollten verschiedene Knoten zugeklappt sein, so werden sie beim kopieren auch nicht berücksichtigt.\r\nFunktioniert auch über das Kontextmenü(Drag & Drop in Verbindung mit der rechten Maustaste)."));

            #endregion ToolTip-Text setzen

            // Removes the ninth item of the context menu that KategorieTreeView builds. The index
            // depends on that menu's order.
            this.tvKategorie1.ContextMenu.MenuItems.RemoveAt(8);
            this.tvKategorie2.ContextMenu.MenuItems.RemoveAt(8);
            // The tree is focused first and the search box last, so focus ends on tbSuchen1, whose
            // Enter and GotFocus handlers also mark the left side active.
            this.tvKategorie1.Focus();
            this.tbSuchen1.Focus();
            // Set explicitly so that the left pane starts as the active, highlighted side.
            this.LinksAusgewählt = true;

            this.tvKategorie1.KategorienEditDialog = this;
            this.tvKategorie2.KategorienEditDialog = this;

            // Import and Export are placed right after Delete. The second insert uses +2 because
            // Import now stands at +1.
            this.toolStripBase.Items.Insert(this.toolStripBase.Items.IndexOf(this.tsLöschen) + 1, this.tsImport);
            this.toolStripBase.Items.Insert(this.toolStripBase.Items.IndexOf(this.tsLöschen) + 2, this.tsExport);
        }

        /// <summary>
        /// The list holds the nodes in depth-first order, parent before children. Search and export
        /// depend on this order.
        /// </summary>
        private void InitNodeList1(bool SelectetNodes)
        {
            // The same list object is reused. With SelectetNodes true the walk starts at the
            // selected node, so SelectedNode must not be null; Exportieren checks this before
            // calling.
            if (this.nodeList1 != null)
                this.nodeList1.Clear();
            else
                this.nodeList1 = new List<TreeNode>();

            if (SelectetNodes) this.NodeListErstellen(this.tvKategorie1.SelectedNode, this.nodeList1);
            else this.NodeListErstellen(this.tvKategorie1.Nodes, this.nodeList1);
        }

        /// <summary>
        /// The right-side counterpart of InitNodeList1, and it always covers the whole tree.
        /// </summary>
        private void InitNodeList2()
        {
            if (this.nodeList2 != null)
                this.nodeList2.Clear();
            else
                this.nodeList2 = new List<TreeNode>();

            this.NodeListErstellen(this.tvKategorie2.Nodes, this.nodeList2);
        }

        /// <summary>
        /// Used for F7 on the left side. With a selection, the tree's New creates the node;
        /// otherwise a root named Kategorie.NeuerStamm goes directly under the type ID. The right
        /// pane is reloaded afterwards.
        /// </summary>
        private void KnotenEinfuegen1()
        {
            if (this.tvKategorie1.SelectedNode != null)
            {
                this.tvKategorie1.New();
            }
            else
            {
                this.tvKategorie1.InsertNode(Kategorie.NeuerStamm, ((KategorieTyp)this.cobKategorienTyp1.SelectedValue).ID);
            }
            this.Aktualisiere2();
        }

        /// <summary>
        /// Used for F7 on the right side. It mirrors KnotenEinfuegen1 and then reloads the left
        /// pane.
        /// </summary>
        private void KnotenEinfuegen2()
        {
            if (this.tvKategorie2.SelectedNode != null)
            {
                this.tvKategorie2.New();
            }
            else
            {
                this.tvKategorie2.InsertNode(Kategorie.NeuerStamm, ((KategorieTyp)this.cobKategorienTyp2.SelectedValue).ID);
            }
            this.Aktualisiere1();
        }

        /// <summary>
        /// Rebuilds the path that PfadZusammenbauen collected during a right-button drag, under
        /// cobKategorienTyp2 in the target tree. The entries come in pairs of name and level, which
        /// is why i is moved on by one more after each insert. The first pair becomes a new root.
        /// For each later pair the target selection steps back through visible nodes until it
        /// stands one level above the new node.
        /// </summary>
        private void MarkieteKnotenstrukturKopieren()
        {
            // RemoveEmptyEntries drops the empty piece after the trailing separator, so names sit
            // at even indices and their levels at the odd index after them.
            var splitContent = this.DragNDroppfadlinks.Split(this.tvKategorie1.PathSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // Placeholder that each InsertNode call replaces, through ref, with the node it
            // creates.
            var tmpNode = new TreeNode();

            // Example with the pairs A,0 B,1 C,1: A becomes a root. B is deeper than A and goes
            // under it. For C, the selection at B (level 1) steps back to A (level 0), so C also
            // goes under A.
            for (var i = 0; i < splitContent.Length; i++)
            {
                if (i != 0)
                {
                    // A deeper level means the new node is a child of the node inserted just
                    // before it.
                    if (this.tvKategorie2.SelectedNode.Level < Convert.ToInt32(splitContent[i + 1]))
                    {
                        this.tvKategorie2.InsertNode(splitContent[i], Convert.ToInt32(this.tvKategorie2.SelectedNode.Tag), ref tmpNode);
                        this.tvKategorie2.SelectedNode = tmpNode;
                        i++;
                    }
                    else if (this.tvKategorie2.SelectedNode.Level == Convert.ToInt32(splitContent[i + 1]))
                    {
                        // The same or a shallower level moves the selection up to the parent level
                        // first, so the new node becomes a sibling or goes under an earlier
                        // ancestor.
                        while (this.tvKategorie2.SelectedNode.Level > (Convert.ToInt32(splitContent[i + 1]) - 1))
                        {
                            // Steps back through visible nodes and stops at the first one whose
                            // level is one less than the new node's level.
                            this.tvKategorie2.SelectedNode = this.tvKategorie2.SelectedNode.PrevVisibleNode;
                        }
                        this.tvKategorie2.InsertNode(splitContent[i], Convert.ToInt32(this.tvKategorie2.SelectedNode.Tag), ref tmpNode);
                        this.tvKategorie2.SelectedNode = tmpNode;
                        i++;
                    }
                    else if (this.tvKategorie2.SelectedNode.Level > Convert.ToInt32(splitContent[i + 1]))
                    {
                        while (this.tvKategorie2.SelectedNode.Level > (Convert.ToInt32(splitContent[i + 1]) - 1))
                        {
                            this.tvKategorie2.SelectedNode = this.tvKategorie2.SelectedNode.PrevVisibleNode;
                        }
                        this.tvKategorie2.InsertNode(splitContent[i], Convert.ToInt32(this.tvKategorie2.SelectedNode.Tag), ref tmpNode);
                        this.tvKategorie2.SelectedNode = tmpNode;
                        i++;
                    }
                }
                else
                {
                    // The first pair always becomes a root under the ID of the target pane's
                    // category type.
                    this.tvKategorie2.InsertNode(splitContent[i], this.cobKategorienTyp2.SelectedKategorieTyp.ID, ref tmpNode);
                    this.tvKategorie2.SelectedNode = tmpNode;
                    // This increment plus the loop's own increment skip over the level entry of
                    // the pair.
                    i++;
                }
            }
        }

        /// <summary>
        /// Pre-order traversal: each node is added, then its subtree.
        /// </summary>
        private void NodeListErstellen(TreeNodeCollection Tnc, IList NodeList)
        {
            foreach (TreeNode t in Tnc)
            {
                NodeList.Add(t);
                this.NodeListErstellen(t.Nodes, NodeList);
            }
        }

        /// <summary>
        /// Starts the same traversal at a single node, and the node itself is added first.
        /// </summary>
        private void NodeListErstellen(TreeNode Tn, IList NodeList)
        {
            NodeList.Add(Tn);
            this.NodeListErstellen(Tn.Nodes, NodeList);
        }

        /// <summary>
        /// Collects the whole root branch that holds the left selection as one string of pairs,
        /// "text", separator, "level", separator, in visible order. Collapsed children are not
        /// visible, so they are skipped. Oberknoten receives the root of that branch. TagLinks is
        /// the tag of the next root sibling, where the walk stops. -1 means there is no next
        /// sibling, so the walk runs to the end; -2 means the root is the last visible node.
        /// </summary>
        private void PfadZusammenbauen(ref string PfadLinks, ref int TagLinks, ref TreeNode Oberknoten)
        {
            var Pathseperator = this.tvKategorie1.PathSeparator;

            // MouseUp has already moved the selection into selectednode, so it is put back here
            // before the walk.
            if ((this.tvKategorie1.SelectedNode == null) && (this.tvKategorie1.selectednode != null))
            {
                this.tvKategorie1.SelectedNode = this.tvKategorie1.selectednode;
                this.tvKategorie1.selectednode = null;
            }

            // Climbs through the visible predecessors until a top-level node is reached, so the
            // copy always starts at the root of the branch.
            while (this.tvKategorie1.SelectedNode.Parent != null)
                this.tvKategorie1.SelectedNode = this.tvKategorie1.SelectedNode.PrevVisibleNode;

            Oberknoten = this.tvKategorie1.SelectedNode;
            // The root is written with its Level, which is 0 for a top-level node.
            PfadLinks = PfadLinks + this.tvKategorie1.SelectedNode.Text + Pathseperator + this.tvKategorie1.SelectedNode.Level + Pathseperator;

            // Finds the top-level node that is now selected and keeps the tag of the root that
            // follows it.
            foreach (TreeNode tn in this.tvKategorie1.Nodes)
            {
                if (tn.IsSelected)
                {
                    if (tn.NextNode != null)
                    {
                        TagLinks = Convert.ToInt32(tn.NextNode.Tag);
                        break;
                    }
                    else
                    {
                        TagLinks = -1;
                        break;
                    }
                }
            }

            // If the root is the last visible node, TagLinks becomes -2 and the selection stays on
            // the root. The loop below is then skipped, so the path holds only the root.
            if (this.tvKategorie1.SelectedNode.NextVisibleNode != null)
                this.tvKategorie1.SelectedNode = this.tvKategorie1.SelectedNode.NextVisibleNode;
            else
                TagLinks = -2;

            // The node that has the sibling's tag is not added, so the path ends just before the
            // next branch. With -1 the condition stays true, and the loop only ends through the
            // break on the last visible node.
            while (((this.tvKategorie1.SelectedNode.NextVisibleNode != null) && (Convert.ToInt32(this.tvKategorie1.SelectedNode.Tag) != TagLinks)) || TagLinks == -1)
            {
                PfadLinks = PfadLinks + this.tvKategorie1.SelectedNode.Text + Pathseperator + this.tvKategorie1.SelectedNode.Level + Pathseperator;

                if (this.tvKategorie1.SelectedNode.NextVisibleNode != null)
                    this.tvKategorie1.SelectedNode = this.tvKategorie1.SelectedNode.NextVisibleNode;
                else
                    break;
            }
        }

        /// <summary>
        /// Checks the whole file before anything is inserted, so a file with an error leaves the
        /// tree untouched. The first line is the header and is skipped. Each data line must be
        /// "name;depth" with exactly one semicolon. The first data row must have depth 1, and the
        /// depth may grow by at most 1 from one row to the next but may drop by any amount. On
        /// success kategorien is filled and an empty string is returned; on failure the message
        /// names the line as it appears in the file, which is the index plus 1.
        /// </summary>
        private string ReadCsv(string FileName)
        {
            // Errors while reading the file, such as a missing file, are thrown and reach the
            // catch in Importieren.
            var tmp = File.ReadAllLines(FileName, Encoding.Default);

            // A file that holds only the header, or is empty, is rejected.
            if ((tmp.Length - 1) < 1)
                return Sprachtools.Translate("Die Datei muss mindestens 2 Zeilen besitzen, wovon die erste Zeile die Spaltenüberschriften abbildet.");

            this.kategorien = new List<string[]>();
            var LastTiefe = 0;
            // Stops at the first error, so kategorien may then hold only some of the rows.
            // Importieren clears it again in finally.
            for (var i = 1; i < tmp.Length; i++)
            {
                var Row = tmp[i].Split(';');

                // The line is split on every semicolon, so a name that contains a semicolon counts
                // as more than 2 columns.
                if (Row.Length != 2)
                    return Sprachtools.Translate("Die Zeile {0} besitzt nicht 2 Spalten.", i + 1);
                else if (String.IsNullOrEmpty(Row[0].Trim()))
                    return Sprachtools.Translate("Die Zeile {0} besitzt keine Bezeichnung.", i + 1);
                else if (String.IsNullOrEmpty(Row[0].Trim()) || !int.TryParse(Row[1], out int Tiefe))
                    return Sprachtools.Translate("Die Zeile {0} besitzt keine Tiefe.", i + 1);
                else if (Tiefe <= 0)
                    return Sprachtools.Translate("Die Zeile {0} muss mindestens Tiefe 1 besitzen.", i + 1);
                else if (i == 1 && Tiefe != 1)
                    return Sprachtools.Translate("Die Zeile 2 muss die Tiefe 1 besitzen.");
                else if (Row[0].IndexOf('/') != -1)
                    return Sprachtools.Translate("Die Zeile {0} darf kein \\ enthalten.", i + 1);
                else if (LastTiefe != 0 && LastTiefe < Tiefe && (Tiefe - LastTiefe) > 1)
                    return Sprachtools.Translate("Der Abstand zwischen Zeile {0} und {1} darf maximal 1 betragen.", i + 1, i);

                // The raw split row is stored, so the depth stays as text and the name keeps any
                // surrounding spaces.
                this.kategorien.Add(Row);
                // This parses the same text that TryParse just accepted, so it succeeds.
                LastTiefe = int.Parse(Row[1]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the next node after position Startindex in nodeList1 whose lower-case text
        /// contains the search text. -1 searches from the start. It returns true on a hit and does
        /// not wrap around.
        /// </summary>
        private bool Suchen1(int Startindex)
        {
            // The search runs only with a non-empty search text, and it does not start again from
            // the top; buNext1_Click handles that.
            if (this.suchText1 != "")
            {
                var index = 0;

                foreach (var Knoten in this.nodeList1)
                {
                    // index counts positions from 0. Example: Startindex 3 skips positions 0 to 3,
                    // so the search begins at the fifth node; -1 skips none.
                    if (index++ <= Startindex)
                        continue;

                    if (Knoten.Text.ToLower().IndexOf(this.suchText1) != -1)
                    {
                        var temp = Knoten;

                        // Öffnen alle Vater dass der Knoten sichtbar ist
                        while ((temp = temp.Parent) != null)
                            temp.Expand();

                        Knoten.EnsureVisible();
                        this.tvKategorie1.SelectedNode = Knoten;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The same search as Suchen1, over nodeList2 and the right tree with suchText2.
        /// </summary>
        private bool Suchen2(int Startindex)
        {
            if (this.suchText2 != "")
            {
                var index = 0;

                foreach (var Knoten in this.nodeList2)
                {
                    if (index++ <= Startindex)
                        continue;

                    if (Knoten.Text.ToLower().IndexOf(this.suchText2) != -1)
                    {
                        var temp = Knoten;

                        // Öffnen alle Vater dass der Knoten sichtbar ist
                        while ((temp = temp.Parent) != null)
                            temp.Expand();

                        Knoten.EnsureVisible();
                        this.tvKategorie2.SelectedNode = Knoten;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An empty override that does not call the base method.
        /// </summary>
        protected override void UpdateButtons() { }

        /// <summary>
        /// Copies the whole branch of the left selection. It acts only while the source side is
        /// active.
        /// </summary>
        private void buKategorienAllesKopieren_Click(object sender, EventArgs e)
        {
            // The copy proceeds only while the left side is active and at least one of the two
            // trees has a selection. Otherwise focus goes back to the source tree.
            if ((this.tvKategorie1.SelectedNode == null && this.tvKategorie2.SelectedNode == null) || !this.LinksAusgewählt)
            {
                this.tvKategorie1.Focus();
                return;
            }

            if (this.LinksAusgewählt)
            {
                try
                {
                    var pfad = "";
                    var tag = 0;
                    // tmp receives the branch root from PfadZusammenbauen.
                    var tmp = new TreeNode();
                    this.PfadZusammenbauen(ref pfad, ref tag, ref tmp);
                    // PfadZusammenbauen leaves the left selection wherever its walk ended, so it
                    // is put back on the branch root.
                    this.tvKategorie1.SelectedNode = tmp;
                    // The same pair layout as DragNDroppfadlinks: name, then level, with
                    // separators in between.
                    var splitContent = pfad.Split(this.tvKategorie1.PathSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    var tmpNode = new TreeNode();
                    // The same pair-wise path rebuild as in MarkieteKnotenstrukturKopieren, here
                    // using the path collected from the current left selection.
                    for (var i = 0; i < splitContent.Length; i++)
                    {
                        if (i != 0)
                        {
                            if (this.tvKategorie2.SelectedNode.Level < Convert.ToInt32(splitContent[i + 1]))
                            {
                                this.tvKategorie2.InsertNode(splitContent[i], Convert.ToInt32(this.tvKategorie2.SelectedNode.Tag), ref tmpNode);
                                this.tvKategorie2.SelectedNode = tmpNode;
                                i++;
                            }
                            else if (this.tvKategorie2.SelectedNode.Level == Convert.ToInt32(splitContent[i + 1]))
                            {
                                while (this.tvKategorie2.SelectedNode.Level > (Convert.ToInt32(splitContent[i + 1]) - 1))
                                {
                                    this.tvKategorie2.SelectedNode = this.tvKategorie2.SelectedNode.PrevVisibleNode;
                                }
                                this.tvKategorie2.InsertNode(splitContent[i], Convert.ToInt32(this.tvKategorie2.SelectedNode.Tag), ref tmpNode);
                                this.tvKategorie2.SelectedNode = tmpNode;
                                i++;
                            }
                            else if (this.tvKategorie2.SelectedNode.Level > Convert.ToInt32(splitContent[i + 1]))
                            {
                                while (this.tvKategorie2.SelectedNode.Level > (Convert.ToInt32(splitContent[i + 1]) - 1))
                                {
                                    this.tvKategorie2.SelectedNode = this.tvKategorie2.SelectedNode.PrevVisibleNode;
                                }
                                this.tvKategorie2.InsertNode(splitContent[i], Convert.ToInt32(this.tvKategorie2.SelectedNode.Tag), ref tmpNode);
                                this.tvKategorie2.SelectedNode = tmpNode;
                                i++;
                            }
                        }
                        else
                        {
                            this.tvKategorie2.InsertNode(splitContent[i], this.cobKategorienTyp2.SelectedKategorieTyp.ID, ref tmpNode);
                            this.tvKategorie2.SelectedNode = tmpNode;
                            i++;
                        }
                    }

                    this.tvKategorie1.SelectedNode = tmpNode;
                    this.tvKategorie1.Focus();

                    // Both trees are cleared and loaded again, so the node lists and the view
                    // match the stored state after the inserts.
                    this.tvKategorie1.Nodes.Clear();
                    this.tvKategorie1.Init((KategorieTyp)this.cobKategorienTyp1.SelectedValue, null);
                    this.InitNodeList1(false);

                    this.tvKategorie2.Nodes.Clear();
                    this.tvKategorie2.Init((KategorieTyp)this.cobKategorienTyp2.SelectedValue, null);
                    this.InitNodeList2();
                }
                catch (Exception ex)
                {
                    // Errors here are shown as a plain message through SendeNachricht, not through
                    // SendeAusnahme as in Importieren.
                    VerweisManager.SendeNachricht(ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies only the text of the selected source node as a child of the target selection.
        /// Without a target selection nothing is inserted, but both trees are still reloaded.
        /// </summary>
        private void buKategorienEinzelKopieren_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.tvKategorie1.SelectedNode == null || !this.LinksAusgewählt)
                {
                    this.tvKategorie1.Focus();
                    return;
                }

                if (this.tvKategorie2.SelectedNode != null)
                {
                    // Only the node text is copied, not its children. The tag of the target
                    // selection is used as the parent ID.
                    this.tvKategorie2.InsertNode(this.tvKategorie1.SelectedNode.Text, Convert.ToInt32(this.tvKategorie2.SelectedNode.Tag));
                }
                this.tvKategorie1.Focus();

                this.tvKategorie1.Nodes.Clear();
                this.tvKategorie1.Init((KategorieTyp)this.cobKategorienTyp1.SelectedValue, null);
                this.InitNodeList1(false);

                this.tvKategorie2.Nodes.Clear();
                this.tvKategorie2.Init((KategorieTyp)this.cobKategorienTyp2.SelectedValue, null);
                this.InitNodeList2();
            }
            catch (Exception ex)
            {
                VerweisManager.SendeNachricht(ex.Message);
            }
        }

        private void buNext1_Click(object sender, EventArgs e)
        {
            this.LinksAusgewählt = true;

            // The list is rebuilt first, because nodes may have been added or renamed since the
            // last search. If nothing is found after the current node, the search starts again
            // from the top.
            this.InitNodeList1(false);

            // ende1 records whether the last search found a hit. Only then does the search go on
            // after the current node.
            if (this.tvKategorie1.SelectedNode != null && this.ende1)
                this.ende1 = this.Suchen1(this.nodeList1.IndexOf(this.tvKategorie1.SelectedNode));

            // A failed continuation sets ende1 to false, so this second call starts again from the
            // top in the same click. Example: with hits at positions 2 and 7 and node 7 selected,
            // nothing is found after 7, and node 2 is selected. Without any selection the button
            // does nothing.
            if (this.tvKategorie1.SelectedNode != null && !this.ende1)
                this.ende1 = this.Suchen1(-1);
        }

        /// <summary>
        /// Mirrors buNext1_Click for the right pane and marks the right side active.
        /// </summary>
        private void buNext2_Click(object sender, EventArgs e)
        {
            this.LinksAusgewählt = false;
            this.InitNodeList2();

            if (this.tvKategorie2.SelectedNode != null && this.ende2)
                this.ende2 = this.Suchen2(this.nodeList2.IndexOf(this.tvKategorie2.SelectedNode));

            if (this.tvKategorie2.SelectedNode != null && !this.ende2)
                this.ende2 = this.Suchen2(-1);
        }

        /// <summary>
        /// Gives the current user to the tree before it loads, then reloads the tree and its node
        /// list for the new type.
        /// </summary>
        private void cobKategorienTyp1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.tvKategorie1.User = User.Current;
            this.tvKategorie1.Init((KategorieTyp)this.cobKategorienTyp1.SelectedValue, null);
            this.InitNodeList1(false);
        }

        /// <summary>
        /// Mirrors the left handler for the target pane.
        /// </summary>
        private void cobKategorienTyp2_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.tvKategorie2.User = User.Current;
            this.tvKategorie2.Init((KategorieTyp)this.cobKategorienTyp2.SelectedValue, null);
            this.InitNodeList2();
        }

        /// <summary>
        /// Wired to Enter on the left tree, combo box and search box, and to GotFocus on the search
        /// box.
        /// </summary>
        private void enterSelectLeft(object sender, EventArgs e)
        {
            this.LinksAusgewählt = true;
        }

        /// <summary>
        /// Uses the path that was saved when the drag started and then clears the drag flag. Only
        /// the right tree is reloaded, so the left tree keeps the selection that the path walk left
        /// behind.
        /// </summary>
        private void miAllesKopieren_Click(object sender, EventArgs e)
        {
            this.MarkieteKnotenstrukturKopieren();
            this.DragNDropAllesKopieren = false;
            this.tvKategorie2.Init((KategorieTyp)this.cobKategorienTyp2.SelectedValue, null);
            this.InitNodeList2();
        }

        /// <summary>
        /// Wired to the same events on the right-side controls.
        /// </summary>
        private void enterSelectRight(object sender, EventArgs e)
        {
            this.LinksAusgewählt = false;
        }

        /// <summary>
        /// Unlike F7, this calls New on the active tree even when nothing is selected there.
        /// </summary>
        private void miNeueGruppe_Click(object sender, EventArgs e)
        {
            if (this.LinksAusgewählt)
                this.tvKategorie1.New();
            else
                this.tvKategorie2.New();
        }

        /// <summary>
        /// Adds a root named Kategorie.NeuerStamm to the active tree. Unlike KnotenEinfuegen1 and
        /// 2, it does not reload the other pane.
        /// </summary>
        private void miNeuerStamm_Click(object sender, EventArgs e)
        {
            if (this.LinksAusgewählt)
            {
                this.tvKategorie1.InsertNode(Kategorie.NeuerStamm, ((KategorieTyp)this.cobKategorienTyp1.SelectedValue).ID);
            }
            else
            {
                this.tvKategorie2.InsertNode(Kategorie.NeuerStamm, ((KategorieTyp)this.cobKategorienTyp2.SelectedValue).ID);
            }
        }

        /// <summary>
        /// Handles this form's own toolbar items for whichever side is active; any other item goes
        /// to the base form.
        /// </summary>
        protected override void OnToolstripItemClick(ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == this.tsBearbeiten)
            {
                if (this.LinksAusgewählt)
                    this.tvKategorie1.RenameSelected();
                else
                    this.tvKategorie2.RenameSelected();
            }
            else if (e.ClickedItem == this.tsNeuItems)
            {
                // A click on the main part of the split button only opens its drop-down.
                this.tsNeuItems.ShowDropDown();
            }
            else if (e.ClickedItem == this.tsLöschen)
            {
                if (this.LinksAusgewählt)
                {
                    this.tvKategorie1.DeleteSelected();
                    // After a delete, only the node list of the same tree is rebuilt; the other
                    // pane is not reloaded.
                    this.InitNodeList1(false);
                }
                else
                {
                    this.tvKategorie2.DeleteSelected();
                    this.InitNodeList2();
                }
            }
            else if (e.ClickedItem == this.tsImport)
            {
                this.Importieren();
            }
            else if (e.ClickedItem == this.tsExport)
            {
                this.Exportieren();
            }
            else
                base.OnToolstripItemClick(e);
        }

        /// <summary>
        /// Returning true marks the key as handled, so it does not reach the focused control.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.F4: //Umbenennen Knoten
                    if (this.LinksAusgewählt)
                    {
                        if (this.tvKategorie1.SelectedNode != null)
                            this.tvKategorie1.RenameSelected();
                    }
                    else
                    {
                        if (this.tvKategorie2.SelectedNode != null)
                            this.tvKategorie2.RenameSelected();
                    }
                    // F4 is consumed even when nothing is selected.
                    return true;
                case Keys.F3: //Focus Suchfenster
                    if (this.LinksAusgewählt)
                    {
                        this.tbSuchen1.Focus();
                        this.tbSuchen1.SelectAll();
                    }
                    else
                    {
                        this.tbSuchen2.Focus();
                        this.tbSuchen2.SelectAll();
                    }
                    return true;
                case Keys.F7: //Neuen Knoten anlegen
                    if (this.LinksAusgewählt)
                        this.KnotenEinfuegen1();
                    else
                        this.KnotenEinfuegen2();
                    return true;
                // F2 in the search box is passed on. In a tree it ends editing without cancelling
                // it, and in a child node it moves the selection to the parent.
                case Keys.F2:
                    if ((this.LinksAusgewählt && this.tbSuchen1.Focused) || (!this.LinksAusgewählt && this.tbSuchen2.Focused))
                        return false;

                    KategorieTreeView ktv = null;

                    if (this.LinksAusgewählt)
                        ktv = this.tvKategorie1;
                    else
                        ktv = this.tvKategorie2;

                    if (ktv.SelectedNode != null)
                    {
                        if (ktv.SelectedNode.IsEditing && ktv.SelectedNode.Parent != null)
                        {
                            ktv.SelectedNode.EndEdit(false);
                            ktv.SelectedNode = ktv.SelectedNode.Parent;
                        }
                        else
                            ktv.SelectedNode.EndEdit(false);
                    }

                    return true;
                // F8 moves focus between the search box and the tree of the same pane. From any
                // other control it does nothing, but the key is still consumed.
                case Keys.F8:
                    if (this.tbSuchen1.Focused)
                        this.tvKategorie1.Focus();
                    else if (this.tvKategorie1.Focused)
                        this.tbSuchen1.Focus();
                    else if (this.tbSuchen2.Focused)
                        this.tvKategorie2.Focus();
                    else if (this.tvKategorie2.Focused)
                        this.tbSuchen2.Focus();
                    return true;
                case Keys.Escape:
                    // Escape is swallowed in the trees so it does not close the form.
                    if (this.tvKategorie2.Focused || this.tvKategorie1.Focused)
                        return true;
                    return base.ProcessCmdKey(ref msg, keyData);
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        private void tbSuchen1_TextChanged(object sender, EventArgs e)
        {
            // Protected is set while the search box is empty, which is also when Suchen1 finds
            // nothing.
            this.buNext1.Protected = string.IsNullOrEmpty(this.tbSuchen1.Text);
            // The search text is compared in lower case, and the node text is lowered as well, so
            // the match ignores case.
            this.suchText1 = this.tbSuchen1.Text.Trim().ToLower();
            // Each change in the text searches again from the top, so typing jumps to the first
            // match.
            this.ende1 = this.Suchen1(-1);
        }

        private void tbSuchen2_TextChanged(object sender, EventArgs e)
        {
            this.buNext2.Protected = string.IsNullOrEmpty(this.tbSuchen2.Text);
            this.suchText2 = this.tbSuchen2.Text.Trim().ToLower();
            this.ende2 = this.Suchen2(-1);
        }

        /// <summary>
        /// The list is rebuilt after a rename because the tree is sorted and the renamed node may
        /// move.
        /// </summary>
        private void tvGrouptree1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            this.InitNodeList1(false);
        }

        /// <summary>
        /// Giving the source tree focus raises its Enter handler, which marks the left side active.
        /// </summary>
        private void tvGrouptree1_DragOver(object sender, DragEventArgs e)
        {
            this.tvKategorie1.Focus();
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// A right-button drag collects the branch path now, before the drop, while the source
        /// selection is still the dragged node's.
        /// </summary>
        private void tvGrouptree1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // A left-button drag carries only the node, and the drop inserts its text.
            if (e.Button == MouseButtons.Left)
            {
                this.PerDragNDropGewählterKnoten = (TreeNode)e.Item;
                if (this.PerDragNDropGewählterKnoten != null)
                    this.tvKategorie1.DoDragDrop(this.PerDragNDropGewählterKnoten, DragDropEffects.Copy);
            }
            else if (e.Button == MouseButtons.Right)
            {
                // These fields are reset first, because PfadZusammenbauen appends to the path
                // string it is given.
                this.DragNDropAllesKopieren = true;
                this.DragNDroppfadlinks = "";
                this.DragNDropTaglinks = 0;
                this.DragNDropOberKnoten = new TreeNode();
                this.PerDragNDropGewählterKnoten = (TreeNode)e.Item;
                if (this.PerDragNDropGewählterKnoten != null)
                {
                    // The dragged node is selected so that PfadZusammenbauen starts its walk from
                    // it.
                    this.tvKategorie1.SelectedNode = this.PerDragNDropGewählterKnoten;
                    this.PfadZusammenbauen(ref this.DragNDroppfadlinks, ref this.DragNDropTaglinks, ref this.DragNDropOberKnoten);
                    this.tvKategorie1.DoDragDrop(this.PerDragNDropGewählterKnoten, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Moves the selection into selectednode and clears SelectedNode. PfadZusammenbauen and
        /// Importieren read selectednode back later.
        /// </summary>
        private void tvGrouptree1_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.tvKategorie1.SelectedNode != null)
            {
                this.tvKategorie1.selectednode = this.tvKategorie1.SelectedNode;
            }
            this.tvKategorie1.SelectedNode = null;
        }

        private void tvGrouptree2_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            this.InitNodeList2();
        }

        /// <summary>
        /// A left-button drop inserts the dragged node's text under the target node. Outside any
        /// node, or into an empty tree, it goes at type level. A right-button drop only opens the
        /// menu, and miAllesKopieren does the copy.
        /// </summary>
        private void tvGrouptree2_DragDrop(object sender, DragEventArgs e)
        {
            if (!this.DragNDropAllesKopieren)
            {
                if (this.PerDragNDropGewählterKnoten == null)
                    return;

                if (this.tvKategorie2.Nodes.Count == 0)
                {
                    this.tvKategorie2.InsertNode(this.PerDragNDropGewählterKnoten.Text, this.cobKategorienTyp2.SelectedKategorieTyp.ID);
                }
                else if (this.tvKategorie2.Nodes.Count > 0)
                {
                    // e.X and e.Y are screen coordinates, so they are converted to the tree's
                    // client space before GetNodeAt.
                    var point = this.tvKategorie2.PointToClient(new Point(e.X, e.Y));
                    this.tvKategorie2.SelectedNode = this.tvKategorie2.GetNodeAt(point);

                    if (this.tvKategorie2.SelectedNode != null)
                    {
                        // A node under the cursor that has no visible predecessor and is not the
                        // first root gets the new node at type level. Any other node under the
                        // cursor becomes the parent.
                        if (this.tvKategorie2.SelectedNode.PrevVisibleNode == null && this.tvKategorie2.Nodes[0] != this.tvKategorie2.SelectedNode)
                        {
                            this.tvKategorie2.InsertNode(this.PerDragNDropGewählterKnoten.Text, this.cobKategorienTyp2.SelectedKategorieTyp.ID);
                        }
                        else if (this.tvKategorie2.SelectedNode.PrevVisibleNode != null || this.tvKategorie2.Nodes[0] == this.tvKategorie2.SelectedNode)
                        {
                            this.tvKategorie2.InsertNode(this.PerDragNDropGewählterKnoten.Text, (int)this.tvKategorie2.SelectedNode.Tag);
                        }
                    }
                    else
                    {
                        this.tvKategorie2.InsertNode(this.PerDragNDropGewählterKnoten.Text, this.cobKategorienTyp2.SelectedKategorieTyp.ID);
                    }
                }

                // After a left-button drop, the drag fields are cleared and both trees are
                // reloaded together with their node lists.
                this.PerDragNDropGewählterKnoten = null;
                this.DragNDropAllesKopieren = false;
                this.tvKategorie1.Nodes.Clear();
                this.tvKategorie1.Init((KategorieTyp)this.cobKategorienTyp1.SelectedValue, null);
                this.InitNodeList1(false);
                this.tvKategorie2.Nodes.Clear();
                this.tvKategorie2.Init((KategorieTyp)this.cobKategorienTyp2.SelectedValue, null);
                this.InitNodeList2();
            }
            else if (this.DragNDropAllesKopieren)
            {
                // A right-button drop only shows the menu at the drop point. The flag is cleared
                // here and again by miAllesKopieren.
                this.menuDragDrop.Show(this.tvKategorie2, this.tvKategorie2.PointToClient(new Point(e.X, e.Y)));
                this.DragNDropAllesKopieren = false;
            }
        }

        /// <summary>
        /// Giving the target tree focus raises its Enter handler, which marks the right side
        /// active.
        /// </summary>
        private void tvGrouptree2_DragEnter(object sender, DragEventArgs e)
        {
            this.tvKategorie2.Focus();
        }

        /// <summary>
        /// Without a Copy effect the drop would be refused and DragDrop would not be raised.
        /// </summary>
        private void tvGrouptree2_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// The target-tree counterpart of tvGrouptree1_MouseUp.
        /// </summary>
        private void tvGrouptree2_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.tvKategorie2.SelectedNode != null)
            {
                this.tvKategorie2.selectednode = this.tvKategorie2.SelectedNode;
            }
            this.tvKategorie2.SelectedNode = null;
        }

        /// <summary>
        /// Returns null, so the base form has no record to work with.
        /// </summary>
        protected override DatabaseLibrary.Base.IDatensatz Datensatz => null;

        /// <summary>
        /// The active side is kept in the panel's highlight color and nowhere else. Changing the
        /// colors also switches which tree the toolbar and keys act on.
        /// </summary>
        private bool LinksAusgewählt
        {
            // Compares against SystemColors.Highlight, so any other color on panel1 reads as the
            // right side being active.
            get { return this.panel1.BackColor == SystemColors.Highlight; }
            set
            {
                if (value)
                {
                    this.panel1.BackColor = SystemColors.Highlight;
                    this.panel2.BackColor = SystemColors.Control;
                }
                else
                {
                    this.panel1.BackColor = SystemColors.Control;
                    this.panel2.BackColor = SystemColors.Highlight;
                }
            }
        }

        #endregion Methoden

        #region WinFormDesigner

        /// <summary>
        /// Disposes the designer container, then lets the base form dispose the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The source group docks left and the target group fills the rest. panel1 starts in the
        /// highlight color, which is what makes the left side active at first. Both trees are
        /// Sorted, so inserted nodes are placed in alphabetical order, and only the target tree
        /// handles DragDrop and DragEnter.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KategorieFormular));
            this.tvKategorie1 = new WindowsControlLibrary.KategorienControls.KategorieTreeView();
            this.cobKategorienTyp1 = new WindowsControlLibrary.KategorienControls.KategorieComboBox();
            this.tbSuchen1 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.buNext1 = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tvKategorie2 = new WindowsControlLibrary.KategorienControls.KategorieTreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.buNext2 = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.cobKategorienTyp2 = new WindowsControlLibrary.KategorienControls.KategorieComboBox();
            this.tbSuchen2 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tsImport = new System.Windows.Forms.ToolStripButton();
            this.tsExport = new System.Windows.Forms.ToolStripButton();
            this.panel = new System.Windows.Forms.Panel();
            this.buKategorieAllesKopieren = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buKategorienEinzelkopieren = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.menuDragDrop = new System.Windows.Forms.ContextMenu();
            this.miAllesKopieren = new System.Windows.Forms.MenuItem();
            this.panel3 = new System.Windows.Forms.Panel();
            this.buttonpanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "");
            this.imageList.Images.SetKeyName(11, "");
            this.imageList.Images.SetKeyName(12, "");
            this.imageList.Images.SetKeyName(13, "");
            this.imageList.Images.SetKeyName(14, "");
            this.imageList.Images.SetKeyName(15, "Info2.gif");
            this.imageList.Images.SetKeyName(16, "");
            this.imageList.Images.SetKeyName(17, "");
            this.imageList.Images.SetKeyName(18, "Historie.gif");
            this.imageList.Images.SetKeyName(19, "reload.gif");
            this.imageList.Images.SetKeyName(20, "lkw2.gif");
            // 
            // buttonpanel
            // 
            this.buttonpanel.Location = new System.Drawing.Point(0, 474);
            this.buttonpanel.Size = new System.Drawing.Size(802, 36);
            // 
            // tvKategorie1
            // 
            this.tvKategorie1.AllowDrop = true;
            this.tvKategorie1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvKategorie1.ImageIndex = 0;
            this.tvKategorie1.LabelEdit = true;
            this.tvKategorie1.Location = new System.Drawing.Point(4, 4);
            this.tvKategorie1.Name = "tvKategorie1";
            this.tvKategorie1.SelectedImageIndex = 0;
            this.tvKategorie1.Size = new System.Drawing.Size(395, 298);
            this.tvKategorie1.Sorted = true;
            this.tvKategorie1.TabIndex = 52;
            this.tvKategorie1.User = null;
            this.tvKategorie1.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvGrouptree1_AfterLabelEdit);
            this.tvKategorie1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvGrouptree1_ItemDrag);
            this.tvKategorie1.DragOver += new System.Windows.Forms.DragEventHandler(this.tvGrouptree1_DragOver);
            this.tvKategorie1.Enter += new System.EventHandler(this.enterSelectLeft);
            this.tvKategorie1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvGrouptree1_MouseUp);
            // 
            // cobKategorienTyp1
            // 
            this.cobKategorienTyp1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cobKategorienTyp1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobKategorienTyp1.FormattingEnabled = true;
            this.cobKategorienTyp1.Location = new System.Drawing.Point(8, 44);
            this.cobKategorienTyp1.Name = "cobKategorienTyp1";
            this.cobKategorienTyp1.SelectedID = 0;
            this.cobKategorienTyp1.Size = new System.Drawing.Size(395, 23);
            this.cobKategorienTyp1.Tabelle = null;
            this.cobKategorienTyp1.TabIndex = 51;
            this.cobKategorienTyp1.SelectedIndexChanged += new System.EventHandler(this.cobKategorienTyp1_SelectedIndexChanged);
            this.cobKategorienTyp1.Enter += new System.EventHandler(this.enterSelectLeft);
            // 
            // tbSuchen1
            // 
            this.tbSuchen1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSuchen1.ContextMenuReadOnly = false;
            this.tbSuchen1.EnableProcessCmdKey = true;
            this.tbSuchen1.FireDirtyOn = true;
            this.tbSuchen1.Location = new System.Drawing.Point(34, 16);
            this.tbSuchen1.MaxLength = 32767;
            this.tbSuchen1.Name = "tbSuchen1";
            this.tbSuchen1.Size = new System.Drawing.Size(289, 21);
            this.tbSuchen1.TabIndex = 49;
            this.tbSuchen1.TextChanged += new System.EventHandler(this.tbSuchen1_TextChanged);
            this.tbSuchen1.Enter += new System.EventHandler(this.enterSelectLeft);
            this.tbSuchen1.GotFocus += new System.EventHandler(this.enterSelectLeft);
            // 
            // buNext1
            // 
            this.buNext1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buNext1.Enabled = false;
            this.buNext1.Image = ((System.Drawing.Image)(resources.GetObject("buNext1.Image")));
            this.buNext1.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buNext1.Location = new System.Drawing.Point(327, 16);
            this.buNext1.Name = "buNext1";
            this.buNext1.Size = new System.Drawing.Size(76, 23);
            this.buNext1.TabIndex = 50;
            this.buNext1.Text = "Nächste";
            this.buNext1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolTip.SetToolTip(this.buNext1, "Klicken Sie hier, um zur nächsten zum Suchbegriff passenden Kategorie zu springen." +
        "");
            this.buNext1.UseVisualStyleBackColor = true;
            this.buNext1.Click += new System.EventHandler(this.buNext1_Click);
            // 
            // label1
            // 
            this.label1.Image = global::Forms.Properties.Resources.Lupe;
            this.label1.Location = new System.Drawing.Point(4, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(24, 21);
            this.label1.TabIndex = 51;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.buNext1);
            this.groupBox1.Controls.Add(this.cobKategorienTyp1);
            this.groupBox1.Controls.Add(this.tbSuchen1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(411, 378);
            this.groupBox1.TabIndex = 57;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Quelle";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.Highlight;
            this.panel1.Controls.Add(this.tvKategorie1);
            this.panel1.Location = new System.Drawing.Point(4, 68);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(403, 306);
            this.panel1.TabIndex = 53;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.panel2);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.buNext2);
            this.groupBox2.Controls.Add(this.cobKategorienTyp2);
            this.groupBox2.Controls.Add(this.tbSuchen2);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(411, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(391, 378);
            this.groupBox2.TabIndex = 58;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Ziel";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this.tvKategorie2);
            this.panel2.Location = new System.Drawing.Point(4, 68);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(383, 306);
            this.panel2.TabIndex = 54;
            // 
            // tvKategorie2
            // 
            this.tvKategorie2.AllowDrop = true;
            this.tvKategorie2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvKategorie2.ImageIndex = 0;
            this.tvKategorie2.LabelEdit = true;
            this.tvKategorie2.Location = new System.Drawing.Point(4, 4);
            this.tvKategorie2.Name = "tvKategorie2";
            this.tvKategorie2.SelectedImageIndex = 0;
            this.tvKategorie2.Size = new System.Drawing.Size(375, 298);
            this.tvKategorie2.Sorted = true;
            this.tvKategorie2.TabIndex = 52;
            this.tvKategorie2.User = null;
            this.tvKategorie2.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvGrouptree2_AfterLabelEdit);
            this.tvKategorie2.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvGrouptree2_DragDrop);
            this.tvKategorie2.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvGrouptree2_DragEnter);
            this.tvKategorie2.DragOver += new System.Windows.Forms.DragEventHandler(this.tvGrouptree2_DragOver);
            this.tvKategorie2.Enter += new System.EventHandler(this.enterSelectRight);
            this.tvKategorie2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvGrouptree2_MouseUp);
            // 
            // label2
            // 
            this.label2.Image = global::Forms.Properties.Resources.Lupe;
            this.label2.Location = new System.Drawing.Point(4, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(24, 21);
            this.label2.TabIndex = 51;
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buNext2
            // 
            this.buNext2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buNext2.Enabled = false;
            this.buNext2.Image = ((System.Drawing.Image)(resources.GetObject("buNext2.Image")));
            this.buNext2.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buNext2.Location = new System.Drawing.Point(307, 16);
            this.buNext2.Name = "buNext2";
            this.buNext2.Size = new System.Drawing.Size(76, 23);
            this.buNext2.TabIndex = 50;
            this.buNext2.Text = "Nächste";
            this.buNext2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolTip.SetToolTip(this.buNext2, "Klicken Sie hier, um zur nächsten zum Suchbegriff passenden Kategorie zu springen." +
        "");
            this.buNext2.UseVisualStyleBackColor = true;
            this.buNext2.Click += new System.EventHandler(this.buNext2_Click);
            // 
            // cobKategorienTyp2
            // 
            this.cobKategorienTyp2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cobKategorienTyp2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobKategorienTyp2.FormattingEnabled = true;
            this.cobKategorienTyp2.Location = new System.Drawing.Point(8, 44);
            this.cobKategorienTyp2.Name = "cobKategorienTyp2";
            this.cobKategorienTyp2.SelectedID = 0;
            this.cobKategorienTyp2.Size = new System.Drawing.Size(375, 23);
            this.cobKategorienTyp2.Tabelle = null;
            this.cobKategorienTyp2.TabIndex = 51;
            this.cobKategorienTyp2.SelectedIndexChanged += new System.EventHandler(this.cobKategorienTyp2_SelectedIndexChanged);
            this.cobKategorienTyp2.Enter += new System.EventHandler(this.enterSelectRight);
            // 
            // tbSuchen2
            // 
            this.tbSuchen2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSuchen2.ContextMenuReadOnly = false;
            this.tbSuchen2.EnableProcessCmdKey = true;
            this.tbSuchen2.FireDirtyOn = true;
            this.tbSuchen2.Location = new System.Drawing.Point(34, 16);
            this.tbSuchen2.MaxLength = 32767;
            this.tbSuchen2.Name = "tbSuchen2";
            this.tbSuchen2.Size = new System.Drawing.Size(269, 21);
            this.tbSuchen2.TabIndex = 49;
            this.tbSuchen2.TextChanged += new System.EventHandler(this.tbSuchen2_TextChanged);
            this.tbSuchen2.Enter += new System.EventHandler(this.enterSelectRight);
            this.tbSuchen2.GotFocus += new System.EventHandler(this.enterSelectRight);
            // 
            // tsImport
            // 
            this.tsImport.AutoSize = false;
            this.tsImport.Image = global::Forms.Properties.Resources.export;
            this.tsImport.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.tsImport.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsImport.Name = "tsImport";
            this.tsImport.Size = new System.Drawing.Size(70, 36);
            this.tsImport.Text = "Import";
            this.tsImport.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsImport.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.tsImport.ToolTipText = "Lädt Kategorien aus einer CSV-Datei";
            // 
            // tsExport
            // 
            this.tsExport.AutoSize = false;
            this.tsExport.Image = global::Forms.Properties.Resources.import;
            this.tsExport.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.tsExport.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsExport.Name = "tsExport";
            this.tsExport.Size = new System.Drawing.Size(70, 36);
            this.tsExport.Text = "Export";
            this.tsExport.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsExport.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.tsExport.ToolTipText = "Lagert Kategorien in eine CSV-Datei aus";
            // 
            // panel
            // 
            this.panel.Controls.Add(this.groupBox2);
            this.panel.Controls.Add(this.groupBox1);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 45);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(802, 378);
            this.panel.TabIndex = 59;
            // 
            // buKategorieAllesKopieren
            // 
            this.buKategorieAllesKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buKategorieAllesKopieren.Location = new System.Drawing.Point(524, 5);
            this.buKategorieAllesKopieren.MaximumSize = new System.Drawing.Size(124, 40);
            this.buKategorieAllesKopieren.MinimumSize = new System.Drawing.Size(124, 40);
            this.buKategorieAllesKopieren.Name = "buKategorieAllesKopieren";
            this.buKategorieAllesKopieren.Size = new System.Drawing.Size(124, 40);
            this.buKategorieAllesKopieren.TabIndex = 60;
            this.buKategorieAllesKopieren.Text = "Alles Kopieren";
            this.buKategorieAllesKopieren.UseVisualStyleBackColor = true;
            this.buKategorieAllesKopieren.Click += new System.EventHandler(this.buKategorienAllesKopieren_Click);
            // 
            // buKategorienEinzelkopieren
            // 
            this.buKategorienEinzelkopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buKategorienEinzelkopieren.Location = new System.Drawing.Point(654, 5);
            this.buKategorienEinzelkopieren.MaximumSize = new System.Drawing.Size(124, 40);
            this.buKategorienEinzelkopieren.MinimumSize = new System.Drawing.Size(124, 40);
            this.buKategorienEinzelkopieren.Name = "buKategorienEinzelkopieren";
            this.buKategorienEinzelkopieren.Size = new System.Drawing.Size(124, 40);
            this.buKategorienEinzelkopieren.TabIndex = 61;
            this.buKategorienEinzelkopieren.Text = "Einzelnes Kopieren";
            this.buKategorienEinzelkopieren.UseVisualStyleBackColor = true;
            this.buKategorienEinzelkopieren.Click += new System.EventHandler(this.buKategorienEinzelKopieren_Click);
            // 
            // miAllesKopieren
            // 
            this.miAllesKopieren.Index = -1;
            this.miAllesKopieren.Text = "Komplette gewählte Baumstruktur Kopieren";
            this.miAllesKopieren.Click += new System.EventHandler(this.miAllesKopieren_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.buKategorieAllesKopieren);
            this.panel3.Controls.Add(this.buKategorienEinzelkopieren);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 423);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(802, 51);
            this.panel3.TabIndex = 62;
            // 
            // KategorieFormular
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(802, 510);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.panel3);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(717, 444);
            this.Name = "KategorieFormular";
            this.Text = "Kategorien";
            this.Controls.SetChildIndex(this.buttonpanel, 0);
            this.Controls.SetChildIndex(this.panel3, 0);
            this.Controls.SetChildIndex(this.panel, 0);
            this.buttonpanel.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion WinFormDesigner
    }
}
