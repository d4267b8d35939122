/*
 * A Windows Forms user control that lists the full paths of a category list and a structure list
 * together in one single-column list view, with a placeholder item kept at the top while editing
 * is allowed. Assigning either list or the protection flag first adds or removes that placeholder
 * according to CanExecuteCommand, then rebuilds or clears the view. Editing starts from item
 * activation, one of three mapped keys or ExecuteCommand, raises the cancelable OnBearbeiten event
 * and opens KategorieStrukturEditor on both lists. Unless the dialog returns OK, both lists are
 * refilled from item snapshots taken before it opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Strukturen;

namespace WindowsControlLibrary.KategorienControls
{
    public class KategorieStrukturListView : UserControl, IProtectableControl, ICommandableControl, IEmptyableControl
    {
        #region Private Felder

        /// <summary>
        /// zusätzliches ListViewItem zum Hinzufügen neuer Einträge
        /// (wird in dieser Klasse nur verschoben)
        /// </summary>
        private ListViewItem neuItem;

        /// <summary>
        /// speichert die Kategorienliste
        /// </summary>
        private KategorieListe kategorienListe;

        /// <summary>
        /// speichert die Struuktrliste
        /// </summary>
        private StrukturListe strukturListe;

        /// <summary>
        /// steuert, dass im Äditor nur Artikelkategorien (keine Strukturen) angezeigt werden
        /// </summary>
        public bool artikelkategorien = false;

        /// <summary>
        /// speichert, ob Control geschützt ist
        /// </summary>
        private bool isProtected;

        #endregion

        #region Designer

        private IContainer components;
        private System.Windows.Forms.ColumnHeader chKategorie;
        private BaseControls.ListViewControl.BaseListView lvKategorien;

        #endregion

        #region Events

        /// <summary>
        /// tritt auf, wenn der Status der Klasse geändert wird
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// tritt auf, bevor Bearbeiter-Fenster geöffnet wird
        /// </summary>
        public event CancelEventHandler OnBearbeiten;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Initialisiert die Komponente
        /// </summary>
        public KategorieStrukturListView()
        {
            InitializeComponent();

            // Without a current user the constructor ends here, so neuItem stays unassigned and
            // Empty is not called.
            if (User.Current == null) return;

            lvKategorien.AutoSaveUserSettings = false;
            neuItem = lvKategorien.NeuItem;

            // Both lists become null, so CanExecuteCommand is false, the placeholder is removed
            // and Leeren leaves an empty view.
            Empty();
        }

        #endregion

        #region Properties

        /// <summary>
        /// setzt bzw. liefert die Kategorien
        /// </summary>
        public KategorieListe KategorieListe
        {
            get { return kategorienListe; }
            set
            {
                kategorienListe = value;

                // The check runs after the assignment, so the placeholder follows the new value:
                // with protection off and a non-null list it is inserted at index 0 unless it is
                // already present.
                if (!CanExecuteCommand(ControlCommand.Bearbeiten))
                    lvKategorien.Items.Remove(neuItem);
                else
                {
                    if (neuItem.Index == -1)
                        lvKategorien.Items.Insert(0, neuItem);
                }
                // A null value clears the whole view through Leeren, including rows that came from
                // the structure list.
                if (value == null)
                    Leeren();
                else
                    KategorienLaden();
            }
        }

        /// <summary>
        /// setzt bzw. liefert die Struktur
        /// </summary>
        public StrukturListe StrukturListe
        {
            get { return strukturListe; }
            set
            {
                strukturListe = value;

                // Same placeholder handling as the category setter, here driven by the new
                // structure list.
                if (!CanExecuteCommand(ControlCommand.Bearbeiten))
                    lvKategorien.Items.Remove(neuItem);
                else
                {
                    if (neuItem.Index == -1)
                        lvKategorien.Items.Insert(0, neuItem);
                }
                if (value == null)
                    Leeren();
                else
                    KategorienLaden();
            }
        }

        /// <summary>
        /// gibt an, ob das Control geschützt ist
        /// </summary>
        public bool Protected
        {
            get { return isProtected; }
            set
            {
                isProtected = value;
                if (!CanExecuteCommand(ControlCommand.Bearbeiten))
                    lvKategorien.Items.Remove(neuItem);
                else
                {
                    if (neuItem.Index == -1)
                        lvKategorien.Items.Insert(0, neuItem);
                }
                // The list view gets the flag only after the placeholder has been placed or
                // removed.
                lvKategorien.Protected = value;
            }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// zeigt die dazugehörigen Daten in der Bearbeitenmaske an
        /// </summary>
        private void Bearbeiten()
        {
            // The placeholder being in the list means editing was allowed at the last update;
            // protection is checked again because key presses reach here directly.
            if (!isProtected && neuItem.Index != -1)
            {
                if (this.OnBearbeiten != null)
                {
                    CancelEventArgs e = new CancelEventArgs();
                    // A handler that sets Cancel stops the edit before any snapshot is taken or
                    // the dialog opens.
                    this.OnBearbeiten(this, e);
                    if (e.Cancel == true)
                        return;
                }

                // The snapshots copy only item references, so the later rollback can rebuild the
                // list contents from them.
                ArrayList ks = new ArrayList();
                if (kategorienListe != null) ks.AddRange(kategorienListe.Items);

                ArrayList strukts = new ArrayList();
                if(strukturListe != null)
                strukts.AddRange(strukturListe.Items);


                // The editor receives the lists themselves, which is why a non-OK result needs the
                // rollback below.
                using (KategorieStrukturEditor frm = new KategorieStrukturEditor(kategorienListe,strukturListe, artikelkategorien))
                {
                    frm.ShowDialog(this);
                    if (frm.DialogResult == DialogResult.OK)
                        KategorienLaden();
                    else
                    {
                        if (kategorienListe != null)
                        {
                            // Items are removed from the last index down to 0, so each removal
                            // leaves the indices still to be visited unchanged.
                            for (int i = KategorieListe.Items.Count; i > 0; i--)
                                kategorienListe.Remove(kategorienListe.Items[i - 1], artikelkategorien);

                            for (int i = 0; i < ks.Count; i++)
                                kategorienListe.Add(((Kategorie)ks[i]).ID, ((Kategorie)ks[i]).FullPath);
                        }
                        if(strukturListe != null)
                        {
                            for (int i = strukturListe.Items.Count; i > 0; i--)
                                strukturListe.Remove(strukturListe.Items[i - 1], artikelkategorien);

                            for (int i = 0; i < strukts.Count; i++)
                                strukturListe.Add((Struktur)strukts[i], false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// gibt an, ob der Befehl ausgeführt werden kann
        /// </summary>
        /// <param name="CMD">Befehl</param>
        public bool CanExecuteCommand(ControlCommand CMD)
        {
            // True only for the Bearbeiten command, with protection off and at least one of the
            // two lists assigned.
            if (!isProtected && CMD == ControlCommand.Bearbeiten && ((kategorienListe != null)||(strukturListe != null)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// leert das Steuerelement
        /// </summary>
        public void Empty()
        {
            KategorieListe = null;
            StrukturListe = null;
        }

        /// <summary>
        /// führt bestimmten Befehl aus
        /// </summary>
        /// <param name="CMD">Befehl</param>
        public void ExecuteCommand(ControlCommand CMD)
        {
            if (CMD == ControlCommand.Bearbeiten)
                this.Bearbeiten();
        }

        /// <summary>
        /// lädt die Anzeige entsprechend der vorhandenen Daten
        /// </summary>
        private void KategorienLaden()
        {
            if (kategorienListe != null)
                Text = KategorieTools.GetKategorienBezeichnung(kategorienListe.KategorienTyp);

            // Clearing also takes out the placeholder; it is put back at the end once the rows are
            // sorted.
            lvKategorien.Items.Clear();
            lvKategorien.BeginUpdate();

            if(kategorienListe != null)
            foreach (Kategorie k in kategorienListe.Items)
            {
                ListViewItem l = new ListViewItem(k.FullPath);

                lvKategorien.Items.Add(l);
            }
            if(strukturListe != null)
            foreach (Struktur k in strukturListe.Items)
            {
                ListViewItem l = new ListViewItem(k.FullPath);

                lvKategorien.Items.Add(l);
            }

            lvKategorien.EndUpdate();

            // A width of -1 sizes the column to its longest text; a narrower result is widened to
            // the view, e.g. text needing 150 pixels in a 304-pixel view becomes 299.
            chKategorie.Width = -1;
            if (chKategorie.Width < lvKategorien.Width - 5)
                chKategorie.Width = lvKategorien.Width - 5;
            // Sorting comes before the placeholder is inserted so that it stays in the first row.
            lvKategorien.SortBy(0, true);

            if (CanExecuteCommand(ControlCommand.Bearbeiten))
                lvKategorien.Items.Insert(0, neuItem);
        }

        /// <summary>
        /// leert die Liste
        /// </summary>
        private void Leeren()
        {
            lvKategorien.Items.Clear();
            if (CanExecuteCommand(ControlCommand.Bearbeiten))
                lvKategorien.Items.Add(neuItem);
            // The empty view only stretches the column to the control width less 4 pixels, with no
            // text-based sizing.
            chKategorie.Width = lvKategorien.Width - 4;
        }

        #endregion

        #region Event - Methoden

        /// <summary>
        /// bearbeitet den Eintrag bei Doppelklick
        /// </summary>
        private void lvKategorien_ItemActivate(object sender, EventArgs e)
        {
            // Activating any row, not only the placeholder, opens the editor.
            Bearbeiten();
        }

        /// <summary>
        /// erzeugt StateChanged-Ereignis
        /// </summary>
        protected void OnStateChanged()
        {
            // Raised only when at least one handler is attached.
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Any of the three configured key actions opens the editor; returning true marks the
            // key as handled so the base class does not process it further.
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.EintragBearbeiten)
                || keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Bearbeiten)
                || keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Editieren))
            {
                this.Bearbeiten();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not from a finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvKategorien = new BaseControls.ListViewControl.BaseListView();
            this.chKategorie = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            //
            // chKategorie
            //
            this.chKategorie.Text = "Kategorie";
            this.chKategorie.Width = 200;
            //
            // lvKategorien
            //
            this.lvKategorien.AllowColumnReorder = true;
            this.lvKategorien.AutoSaveUserSettings = false;
            this.lvKategorien.BackColor = System.Drawing.SystemColors.Window;
            this.lvKategorien.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chKategorie});
            this.lvKategorien.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvKategorien.EnableColorListView = true;
            this.lvKategorien.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvKategorien.FullRowSelect = true;
            this.lvKategorien.GridLines = true;
            this.lvKategorien.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvKategorien.HideSelection = false;
            this.lvKategorien.Location = new System.Drawing.Point(0, 0);
            this.lvKategorien.MultiSelect = true;
            this.lvKategorien.Name = "lvKategorien";
            this.lvKategorien.Protected = false;
            this.lvKategorien.Size = new System.Drawing.Size(304, 184);
            this.lvKategorien.TabIndex = 23;
            this.lvKategorien.UseCompatibleStateImageBehavior = false;
            this.lvKategorien.View = System.Windows.Forms.View.Details;
            this.lvKategorien.ItemActivate += new System.EventHandler(this.lvKategorien_ItemActivate);
            //
            // KategorienListenAnzeige
            //
            this.Controls.Add(this.lvKategorien);
            this.Name = "KategorienListenAnzeige";
            this.Size = new System.Drawing.Size(304, 184);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
