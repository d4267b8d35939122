/*
 * Pairs a KategorieControl tree with a list of the categories assigned to a KategorieListe. Adding
 * and removing change the list at once, and Laden then rebuilds the view from
 * kategorieListe.Items, so OK and Cancel undo nothing. Activating an item in the tree also adds
 * it. The tree gets a back reference to this dialog through KategorienEditor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.KategorienControls
{
    /// <summary>
    /// Auswahl mehrerer Kategorien einer <see cref="KategorieListe"/>: links der Kategorienbaum, rechts die zugeordneten
    /// Kategorien. Hinzufügen und Entfernen schreiben gleich in die Zuordnungstabelle der Liste. Der Baum meldet Löschen und
    /// Umbenennen über <see cref="KategorieTreeView.KategorienEditor"/> zurück (kategorieListe, Laden).
    /// </summary>
    public class KategorieMultiSuchDialog : ZephirDialog
    {
        /// <summary>
        /// The list being edited. It stays null when the dialog is built without a current user.
        /// </summary>
        public KategorieListe kategorieListe;

        private IContainer components;
        private KategorieControl ucKategorieControl;
        private BaseListView lvKategorien;
        private ColumnHeader chKategorie;
        private Panel panelRechts;
        private Button buAdd;
        private Button buRemove;

        public KategorieMultiSuchDialog(KategorieListe KategorieListe, int? LieferantID = null)
        {
            InitializeComponent();

            // Ohne angemeldeten Benutzer bleibt der Dialog leer (Designer).
            if (User.Current == null)
                return;

            kategorieListe = KategorieListe;
            // The "{0}" key turns the category type's name into the window title.
            Text = Sprachtools.Translate("{0}", KategorieListe.StandardKategorieTyp.Bezeichnung);
            buAdd.Text = Sprachtools.Translate("Hinzufügen");
            buRemove.Text = Sprachtools.Translate("Entfernen");
            chKategorie.Text = Sprachtools.Translate("Zugeordnete Kategorien");

            // The tree is set up for the list's standard category type, optionally limited by
            // LieferantID.
            ucKategorieControl.Init(KategorieListe.StandardKategorieTyp, LieferantID);
            ucKategorieControl.tvKategorien.KategorienEditor = this;
            Laden();
        }

        /// <summary>Die gewählte Kategorie des Baums (kein Knoten gewählt: nichts).</summary>
        public void Hinzufügen()
        {
            if (ucKategorieControl.SelectedNode == null)
                return;
            // When Add returns null, the view is not reloaded.
            if (kategorieListe.Add(ucKategorieControl.KategorieID) != null)
                Laden();
        }

        /// <summary>Die markierten Kategorien der Liste.</summary>
        public void Entfernen()
        {
            // The view is rebuilt only once, after the loop. Calling Laden inside the loop would
            // clear the items being enumerated.
            foreach (ListViewItem LVI in lvKategorien.SelectedItems)
                kategorieListe.Remove((Kategorie)LVI.Tag);
            Laden();
        }

        /// <summary>Baut die Liste aus den zugeordneten Kategorien neu auf.</summary>
        public void Laden()
        {
            // BeginUpdate/EndUpdate avoid repainting during the rebuild. Each item shows SubPath
            // and keeps its Kategorie in Tag, which Entfernen relies on.
            lvKategorien.BeginUpdate();
            lvKategorien.Items.Clear();
            foreach (Kategorie K in kategorieListe.Items)
                lvKategorien.Items.Add(new ListViewItem(K.SubPath) { Tag = K });
            lvKategorien.EndUpdate();
        }

        private void buAdd_Click(object sender, EventArgs e) => Hinzufügen();

        private void buRemove_Click(object sender, EventArgs e) => Entfernen();

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the tree fills the left side and panelRechts is docked right. The
        /// tree's ItemActivate is wired to the same handler as the Add button.
        /// </summary>
        private void InitializeComponent()
        {
            ucKategorieControl = new KategorieControl();
            panelRechts = new Panel();
            lvKategorien = new BaseListView();
            chKategorie = new ColumnHeader();
            buAdd = new Button();
            buRemove = new Button();
            buttonPanel.SuspendLayout();
            panelRechts.SuspendLayout();
            SuspendLayout();
            buAbbrechen.Location = new Point(671, 8);
            buOK.Location = new Point(583, 8);
            buttonPanel.Location = new Point(0, 423);
            buttonPanel.Size = new Size(757, 40);
            ucKategorieControl.Dock = DockStyle.Fill;
            ucKategorieControl.Name = "ucKategorieControl";
            ucKategorieControl.Size = new Size(400, 423);
            ucKategorieControl.TabIndex = 0;
            ucKategorieControl.ItemActivate += buAdd_Click;
            buAdd.Location = new Point(4, 4);
            buAdd.Name = "buAdd";
            buAdd.Size = new Size(100, 24);
            buAdd.TabIndex = 0;
            buAdd.Click += buAdd_Click;
            buRemove.Location = new Point(110, 4);
            buRemove.Name = "buRemove";
            buRemove.Size = new Size(100, 24);
            buRemove.TabIndex = 1;
            buRemove.Click += buRemove_Click;
            chKategorie.Width = 340;
            lvKategorien.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvKategorien.Columns.AddRange(new[] { chKategorie });
            lvKategorien.FullRowSelect = true;
            lvKategorien.Location = new Point(4, 32);
            lvKategorien.Name = "lvKategorien";
            lvKategorien.Size = new Size(349, 387);
            lvKategorien.TabIndex = 2;
            lvKategorien.View = View.Details;
            panelRechts.Controls.Add(buAdd);
            panelRechts.Controls.Add(buRemove);
            panelRechts.Controls.Add(lvKategorien);
            panelRechts.Dock = DockStyle.Right;
            panelRechts.Name = "panelRechts";
            panelRechts.Size = new Size(357, 423);
            panelRechts.TabIndex = 1;
            ClientSize = new Size(757, 463);
            Controls.Add(ucKategorieControl);
            Controls.Add(panelRechts);
            FormSize = new Size(773, 502);
            Name = "KategorieMultiSuchDialog";
            Text = "Kategorien";
            Controls.SetChildIndex(buttonPanel, 0);
            Controls.SetChildIndex(panelRechts, 0);
            Controls.SetChildIndex(ucKategorieControl, 0);
            buttonPanel.ResumeLayout(false);
            panelRechts.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
