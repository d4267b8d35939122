/*
 * Dialog for editing which categories, and for article categories also which structures, are
 * assigned to a list. The left tree (lvKundengruppen) shows the type or structure picked in
 * cobKategorienTyp, and the right list (lvKategorien) shows the current assignments, each item's
 * Tag holding its Kategorie or Struktur. Adding and removing change kategorienListe or
 * strukturListe first and then mirror the change into lvKategorien. The constructor calls
 * PrepareUndo on the lists, and OnClosing calls Undo when the dialog ends with Cancel, so edits
 * are reverted on a cancelled close.
 */
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Strukturen;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.KategorienControls
{
    public class KategorieStrukturEditor : ZephirDialog
    {
        public KategorieListe kategorienListe;
        /// <summary>
        /// Used only when artikelkategorien is true; otherwise it is never read or changed.
        /// </summary>
        public Strukturen.StrukturListe strukturListe;
        private KategorieTyp kategorienTyp;
        /// <summary>
        /// Gates all structure handling: which entries fill the combo, whether structures are
        /// listed, added, removed and undone.
        /// </summary>
        private bool artikelkategorien;

        #region Windows-Steuerelement-Generiertercode

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private KategorieStrukturControl lvKundengruppen;
        private KategorieStrukturComboBox cobKategorienTyp;
        private Button buAdd;
        private Button buRemove;
        private ZephirSplitter splKategorienBaumUndKategorienListe;
        private Panel panel2;
        private BaseListView lvKategorien;
        private ZephirTextBox zephirTextBox3;
        private ColumnHeader chKategorie;
        private ContextMenu contextMenu1;
        private MenuItem menuItem1;
        private ZephirLabel laAktuelleAuswahl;
        private ZephirTextBox tbAktuelleAuswahl;

        #endregion

        public KategorieStrukturEditor(KategorieListe KategorieListe, StrukturListe StrukturListe, bool Artikelkategorien)
        {
            InitializeComponent();

            // Without a current user the fields stay unset, so kategorienListe is null; OnClosing
            // checks for that, and artikelkategorien stays false, so strukturListe is never
            // touched.
            if (User.Current == null) { return; }

            kategorienListe = KategorieListe;
            kategorienTyp = kategorienListe.KategorienTyp;

            artikelkategorien = Artikelkategorien;
            strukturListe = StrukturListe;

            if (artikelkategorien)
            { cobKategorienTyp.FillmitStrukturtypenFürArtikel(); }
            else
            { cobKategorienTyp.Fill(); }

            // Changing the selection runs cobKategorienTyp_SelectedIndexChanged, which initializes
            // the tree. That handler reads kategorienListe.LieferantID, so kategorienListe must be
            // assigned before this line.
            cobKategorienTyp.SelectedValue = kategorienTyp;

            kategorienListe = KategorieListe;

            Text = KategorieTools.GetKategorienBezeichnung(kategorienTyp);

            // A valid supplier ID marks the list as supplier-specific, and the title is prefixed
            // to say so.
            if (DatensatzToolkit.IsValidID(kategorienListe.LieferantID))
            { Text = Sprachtools.Translate("Lieferantenspezifische {0}", Text); }

            zephirTextBox3.Text = Sprachtools.Translate("Zugeordnete Kategorien");

            // Double-clicking a tree node runs the same path as the add button.
            lvKundengruppen.DoubleClick += new EventHandler(this.buAdd_Click);
            lvKategorien.KeyDown += new KeyEventHandler(this.KeyWasPressed);

            lvKundengruppen.tvGrouptree.KategorienEditor = this;

            Laden();

            // The undo snapshot is taken before the user can edit anything, so Undo in OnClosing
            // restores the state passed in.
            kategorienListe.PrepareUndo();

            if (artikelkategorien)
            { strukturListe.PrepareUndo(); }

            ActiveControl = lvKundengruppen;

            toolTip.SetToolTip(buAdd, Sprachtools.Translate("Fügt diese Kategorie zur Liste hinzu - {0}", ZephirTastenBelegung.GetKey(ZephirKeyActions.HinzufügenButton)));
            toolTip.SetToolTip(buRemove, Sprachtools.Translate("Entfernt diese Kategorie aus der Liste - {0}", ZephirTastenBelegung.GetKey(ZephirKeyActions.EntfernenButton)));

            lvKategorien.SortBy();
        }

        #region Events

        /// <summary>
        /// The Tag is what buRemove_Click later inspects to decide which list to remove the item
        /// from.
        /// </summary>
        private void Add(Kategorie K)
        {
            ListViewItem LVI = new ListViewItem(K.FullPath);
            LVI.Tag = K;
            lvKategorien.Items.Add(LVI);
        }
        private void Add(Strukturen.Struktur S)
        {
            ListViewItem LVI = new ListViewItem(S.FullPath);
            LVI.Tag = S;
            lvKategorien.Items.Add(LVI);
        }
        /// <summary>
        /// With a node selected, this creates a new node under the selection through New; with
        /// none, it inserts a new root node of the current category type.
        /// </summary>
        private void AddTreeNode(TreeNode SelectedNode)
        {
            if (SelectedNode != null)
            {
                lvKundengruppen.SelectedNode = SelectedNode;
                lvKundengruppen.New();

                return;
            }

            lvKundengruppen.InsertNode(Kategorie.NeuerStamm, (int)(EnumWrapper)kategorienTyp);
        }

        /// <summary>
        /// Rebuilds lvKategorien from the lists without changing them. Categories come first, then
        /// structures if artikelkategorien is set.
        /// </summary>
        public void Laden()
        {
            lvKategorien.Items.Clear();

            foreach (Kategorie Kat in kategorienListe.Items)
            { Add(Kat); }

            if (artikelkategorien == true)
            {
                foreach (Strukturen.Struktur Str in strukturListe.Items)
                { Add(Str); }
            }

            // A width of -1 sizes the column to its content. The next step widens it to the list
            // width minus 5 when the content is narrower: for a 281-pixel list and 120 pixels of
            // content, the result is 276.
            chKategorie.Width = -1;

            if (chKategorie.Width < lvKategorien.Width - 5)
            { chKategorie.Width = lvKategorien.Width - 5; }
        }

        private void buAdd_Click(object sender, EventArgs e)
        {
            // The combo's selected value decides the target list: a Struktur means structures,
            // anything else means categories.
            bool IstStruktur = (cobKategorienTyp.SelectedValue is Strukturen.Struktur);

            if (lvKundengruppen.SelectedNode != null)
            {
                // The node Tag must be a boxed int; any other Tag type throws here.
                int TagID = (int)lvKundengruppen.SelectedNode.Tag;
                string FullPath = lvKundengruppen.SelectedNode.FullPath;

                if (IstStruktur == false)
                {
                    // Add returns null when nothing was added, and then the view is left
                    // unchanged.
                    Kategorie K = kategorienListe.Add(TagID, FullPath);
                    if (K != null) { Add(K); }
                }
                else
                {
                    if (artikelkategorien == true)
                    {
                        // Structures are created and added only for article categories.
                        // strukturListe.Add reports with a bool whether the view should show the
                        // new item.
                        Struktur S = new Struktur(User.Current, TagID, FullPath);
                        if (strukturListe.Add(S, true)) { Add(S); }
                    }
                }
            }
        }
        private void buRemove_Click(object sender, EventArgs e)
        {
            if (lvKategorien.SelectedItems.Count == 0)
            { return; }

            // Only the first selected item is removed, even though the list allows multiple
            // selection.
            ListViewItem LVI = lvKategorien.SelectedItems[0];
            if (LVI.Tag is Struktur)
            {
                if (artikelkategorien == true)
                {
                    strukturListe.Remove((Struktur)LVI.Tag, artikelkategorien);
                    lvKategorien.DeleteItemByTag(LVI.Tag, true);
                }
            }
            else
            {
                kategorienListe.Remove((Kategorie)LVI.Tag, artikelkategorien);
                lvKategorien.DeleteItemByTag(LVI.Tag, true);
            }
        }

        /// <summary>
        /// The combo value can be a KategorieEntry, a Struktur, or a plain KategorieTyp; each is
        /// turned into the matching tree Init call.
        /// </summary>
        private void cobKategorienTyp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cobKategorienTyp.SelectedValue is KategorieEntry)
            {
                KategorieTyp Typ = ((KategorieEntry)cobKategorienTyp.SelectedValue).KatTyp;
                lvKundengruppen.Init(Typ, kategorienListe.LieferantID, "");
            }
            else if (cobKategorienTyp.SelectedValue is Strukturen.Struktur)
            {
                Strukturen.Struktur Struktur = (Strukturen.Struktur)cobKategorienTyp.SelectedValue;
                lvKundengruppen.Init(Struktur);
            }
            else
            {
                KategorieTyp Typ = (KategorieTyp)cobKategorienTyp.SelectedValue;
                lvKundengruppen.Init(Typ, kategorienListe.LieferantID, "");
            }
        }

        /// <summary>
        /// Keys pressed in lvKategorien: the edit key renames the selected tree node, the new key
        /// inserts a root node, and Delete removes the selected assignment.
        /// </summary>
        private void KeyWasPressed(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == ZephirTastenBelegung.GetKey(ZephirKeyActions.BearbeiteButton))
            {
                if (lvKundengruppen.SelectedNode != null)
                {
                    e.Handled = true;
                    lvKundengruppen.RenameSelected();
                }
            }
            else
            {
                if (e.KeyCode == ZephirTastenBelegung.GetKey(ZephirKeyActions.NeuButton))
                {
                    e.Handled = true;
                    lvKundengruppen.InsertNode(Kategorie.NeuerStamm, (int)(EnumWrapper)kategorienTyp);
                }
                else
                {
                    if (e.KeyCode == Keys.Delete)
                    {
                        e.Handled = true;
                        buRemove_Click(this, EventArgs.Empty);
                    }
                }
            }
        }
        private void lvKategorien_ItemActivate(object sender, EventArgs e)
        {
            if (lvKategorien.SelectedItems.Count == 0)
            { return; }

            buRemove_Click(this, EventArgs.Empty);
        }
        /// <summary>
        /// Keeps the single column 25 pixels narrower than the list whenever the list is resized.
        /// </summary>
        private void lvKategorien_Resize(object sender, EventArgs e)
        {
            chKategorie.Width = lvKategorien.Width - 25;
        }
        private void lvKategorien_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shows the first column text of the first selected item, or clears the box when
            // nothing is selected.
            tbAktuelleAuswahl.Text = (lvKategorien.SelectedItems.Count == 0 ? "" : lvKategorien.SelectedItems[0].SubItems[0].Text);
        }
        private void lvKundengruppen_ItemActivate(object sender, EventArgs e)
        {
            buAdd_Click(this, EventArgs.Empty);
        }
        private void menuItem1_Click(object sender, EventArgs e)
        {
            buRemove_Click(this, EventArgs.Empty);
        }
        /// <summary>
        /// A Cancel result reverts both lists to their PrepareUndo state. Any other result keeps
        /// the edits.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (DialogResult == DialogResult.Cancel)
            {
                if (kategorienListe != null)
                { kategorienListe.Undo(); }

                if (artikelkategorien == true)
                { strukturListe.Undo(); }
            }
        }
        /// <summary>
        /// Runs at form level before the focused control, so the add key works from any control.
        /// The drop-down key moves focus via GuiTools.Next.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.HinzufügenButton))
            {
                buAdd_Click(this, EventArgs.Empty);
                return true;
            }

            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.DropDownButton))
            {
                GuiTools.Next(this);
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion
        #region Vom Windows Form Designer generierter Code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            { if (components != null) { components.Dispose(); } }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: panel1 is docked left with the combo, tree and the add/remove buttons,
        /// a splitter sits in the middle, and panel2 fills the rest with the assignment list. The
        /// SetChildIndex calls set the docking order of these parts.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KategorieStrukturEditor));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lvKundengruppen = new WindowsControlLibrary.KategorienControls.KategorieStrukturControl();
            this.cobKategorienTyp = new WindowsControlLibrary.KategorienControls.KategorieStrukturComboBox();
            this.buAdd = new System.Windows.Forms.Button();
            this.buRemove = new System.Windows.Forms.Button();
            this.splKategorienBaumUndKategorienListe = new WindowsControlLibrary.BaseControls.ZephirSplitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.laAktuelleAuswahl = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbAktuelleAuswahl = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.lvKategorien = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
            this.chKategorie = new System.Windows.Forms.ColumnHeader();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.zephirTextBox3 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.buttonPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            //
            // buAbbrechen
            //
            this.buAbbrechen.Location = new System.Drawing.Point(534, 8);
            this.toolTip.SetToolTip(this.buAbbrechen, "Escape");
            //
            // buOK
            //
            this.buOK.Location = new System.Drawing.Point(446, 8);
            this.toolTip.SetToolTip(this.buOK, "F2 oder StrgEnter");
            //
            // buttonPanel
            //
            this.buttonPanel.Location = new System.Drawing.Point(2, 309);
            this.buttonPanel.Size = new System.Drawing.Size(620, 40);
            //
            // panel1
            //
            this.panel1.Controls.Add(this.lvKundengruppen);
            this.panel1.Controls.Add(this.cobKategorienTyp);
            this.panel1.Controls.Add(this.buAdd);
            this.panel1.Controls.Add(this.buRemove);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(2, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(324, 307);
            this.panel1.TabIndex = 1012;
            //
            // lvKundengruppen
            //
            this.lvKundengruppen.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvKundengruppen.Location = new System.Drawing.Point(0, 32);
            this.lvKundengruppen.Name = "lvKundengruppen";
            this.lvKundengruppen.SelectedNode = null;
            this.lvKundengruppen.Size = new System.Drawing.Size(294, 275);
            this.lvKundengruppen.TabIndex = 1;
            this.lvKundengruppen.ItemActivate += new System.EventHandler(this.lvKundengruppen_ItemActivate);
            //
            // cobKategorienTyp
            //
            this.cobKategorienTyp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cobKategorienTyp.BackColor = System.Drawing.SystemColors.Window;
            this.cobKategorienTyp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobKategorienTyp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cobKategorienTyp.Location = new System.Drawing.Point(0, 2);
            this.cobKategorienTyp.Name = "cobKategorienTyp";
            this.cobKategorienTyp.SelectedID = 0;
            this.cobKategorienTyp.Size = new System.Drawing.Size(324, 23);
            this.cobKategorienTyp.TabIndex = 0;
            this.cobKategorienTyp.TabStop = false;
            this.cobKategorienTyp.SelectedIndexChanged += new System.EventHandler(this.cobKategorienTyp_SelectedIndexChanged);
            //
            // buAdd
            //
            this.buAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buAdd.Image = ((System.Drawing.Image)(resources.GetObject("buAdd.Image")));
            this.buAdd.Location = new System.Drawing.Point(300, 94);
            this.buAdd.Name = "buAdd";
            this.buAdd.Size = new System.Drawing.Size(24, 80);
            this.buAdd.TabIndex = 2;
            this.buAdd.TabStop = false;
            this.buAdd.Click += new System.EventHandler(this.buAdd_Click);
            //
            // buRemove
            //
            this.buRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buRemove.Image = ((System.Drawing.Image)(resources.GetObject("buRemove.Image")));
            this.buRemove.Location = new System.Drawing.Point(300, 197);
            this.buRemove.Name = "buRemove";
            this.buRemove.Size = new System.Drawing.Size(24, 80);
            this.buRemove.TabIndex = 3;
            this.buRemove.TabStop = false;
            this.buRemove.Click += new System.EventHandler(this.buRemove_Click);
            //
            // splKategorienBaumUndKategorienListe
            //
            this.splKategorienBaumUndKategorienListe.Location = new System.Drawing.Point(326, 2);
            this.splKategorienBaumUndKategorienListe.MinExtra = 230;
            this.splKategorienBaumUndKategorienListe.MinSize = 230;
            this.splKategorienBaumUndKategorienListe.Name = "splKategorienBaumUndKategorienListe";
            this.splKategorienBaumUndKategorienListe.Size = new System.Drawing.Size(15, 307);
            this.splKategorienBaumUndKategorienListe.TabIndex = 0;
            this.splKategorienBaumUndKategorienListe.TabStop = false;
            //
            // panel2
            //
            this.panel2.Controls.Add(this.laAktuelleAuswahl);
            this.panel2.Controls.Add(this.tbAktuelleAuswahl);
            this.panel2.Controls.Add(this.lvKategorien);
            this.panel2.Controls.Add(this.zephirTextBox3);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(341, 2);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(281, 307);
            this.panel2.TabIndex = 1014;
            //
            // laAktuelleAuswahl
            //
            this.laAktuelleAuswahl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.laAktuelleAuswahl.AutoSize = true;
            this.laAktuelleAuswahl.Location = new System.Drawing.Point(4, 286);
            this.laAktuelleAuswahl.Name = "laAktuelleAuswahl";
            this.laAktuelleAuswahl.Size = new System.Drawing.Size(99, 15);
            this.laAktuelleAuswahl.TabIndex = 3;
            this.laAktuelleAuswahl.Text = "aktuelle Auswahl";
            this.laAktuelleAuswahl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // tbAktuelleAuswahl
            //
            this.tbAktuelleAuswahl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAktuelleAuswahl.ContextMenuReadOnly = false;
            this.tbAktuelleAuswahl.EnableProcessCmdKey = true;
            this.tbAktuelleAuswahl.FireDirtyOn = true;
            this.tbAktuelleAuswahl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbAktuelleAuswahl.Location = new System.Drawing.Point(112, 284);
            this.tbAktuelleAuswahl.MaxLength = 32767;
            this.tbAktuelleAuswahl.Name = "tbAktuelleAuswahl";
            this.tbAktuelleAuswahl.Protected = true;
            this.tbAktuelleAuswahl.ReadOnly = true;
            this.tbAktuelleAuswahl.Size = new System.Drawing.Size(169, 21);
            this.tbAktuelleAuswahl.TabIndex = 2;
            this.tbAktuelleAuswahl.TabStop = false;
            //
            // lvKategorien
            //
            this.lvKategorien.AllowColumnReorder = true;
            this.lvKategorien.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvKategorien.BackColor = System.Drawing.SystemColors.Window;
            this.lvKategorien.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                        this.chKategorie});
            this.lvKategorien.ContextMenu = this.contextMenu1;
            this.lvKategorien.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvKategorien.FullRowSelect = true;
            this.lvKategorien.GridLines = true;
            this.lvKategorien.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvKategorien.HideSelection = false;
            this.lvKategorien.Location = new System.Drawing.Point(0, 32);
            this.lvKategorien.MultiSelect = true;
            this.lvKategorien.Name = "lvKategorien";
            this.lvKategorien.Protected = false;
            this.lvKategorien.Size = new System.Drawing.Size(281, 244);
            this.lvKategorien.SpalteAnpassen = true;
            this.lvKategorien.TabIndex = 1;
            this.lvKategorien.UseCompatibleStateImageBehavior = false;
            this.lvKategorien.View = System.Windows.Forms.View.Details;
            this.lvKategorien.ItemActivate += new System.EventHandler(this.lvKategorien_ItemActivate);
            this.lvKategorien.SelectedIndexChanged += new System.EventHandler(this.lvKategorien_SelectedIndexChanged);
            this.lvKategorien.Resize += new System.EventHandler(this.lvKategorien_Resize);
            //
            // chKategorie
            //
            this.chKategorie.Text = "";
            this.chKategorie.Width = 250;
            //
            // contextMenu1
            //
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                        this.menuItem1});
            //
            // menuItem1
            //
            this.menuItem1.Index = 0;
            this.menuItem1.Text = "Zuordnung löschen";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            //
            // zephirTextBox3
            //
            this.zephirTextBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.zephirTextBox3.ContextMenuReadOnly = false;
            this.zephirTextBox3.EnableProcessCmdKey = true;
            this.zephirTextBox3.FireDirtyOn = true;
            this.zephirTextBox3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.zephirTextBox3.Location = new System.Drawing.Point(0, 0);
            this.zephirTextBox3.MaxLength = 32767;
            this.zephirTextBox3.Name = "zephirTextBox3";
            this.zephirTextBox3.Protected = true;
            this.zephirTextBox3.ReadOnly = true;
            this.zephirTextBox3.Size = new System.Drawing.Size(281, 21);
            this.zephirTextBox3.TabIndex = 0;
            this.zephirTextBox3.TabStop = false;
            //
            // KategorieStrukturEditor
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(624, 349);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.splKategorienBaumUndKategorienListe);
            this.Controls.Add(this.panel1);
            this.EnableDocking = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.FormSize = new System.Drawing.Size(640, 388);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimumSize = new System.Drawing.Size(632, 376);
            this.Name = "KategorieStrukturEditor";
            this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 0);
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.splKategorienBaumUndKategorienListe, 0);
            this.Controls.SetChildIndex(this.panel2, 0);
            this.buttonPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
