/*
 * Shows the cards of one Kreditkarten group through the embedded search panel and lets the user
 * create, edit and delete entries, either from the toolbar or from the list view's edit events.
 * The constructor wires those events and loads the list by the group's KreditkartenID. Each
 * selection change rebuilds the current kreditkarte from the selected row's Tag and refreshes the
 * button states. Neu adds a temporary row before the entry form opens and raises inserting, so
 * that the selection handler ignores the row while it exists. Closing always reports
 * DialogResult.OK, and callers read the chosen row's id from the public KreditkartenID field.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using CallaTia.Basis;

namespace WindowsControlLibrary.BankenControls.KreditkartenControls
{
    public class KreditkartenSuchDialog : MdiToolbarForm
    {
        private IContainer components;
        private KreditkartenSuchPanel kreditkartenSuchPanel1;
        private ToolStripButton tsÜbernehmen;
        private Kreditkarte kreditkarte;
        private Kreditkarten kreditkarten;
        /// <summary>
        /// True only while Neu adds and selects its temporary row, so that
        /// KreditkartenListView_SelectedIndexChanged leaves kreditkarte alone during that time.
        /// </summary>
        private bool inserting = false;
        /// <summary>
        /// Holds the KredID of the last selected row and stays 0 if nothing was selected; clearing
        /// the selection does not reset it.
        /// </summary>
        public int KreditkartenID = 0;

        public KreditkartenSuchDialog(Kreditkarten Kreditkarten)
            : base(LizenzTyp.Keine, Benutzerverwaltung.Rolle.Null)
        {
            kreditkarten = Kreditkarten;
            InitializeComponent();
            // With no current user the constructor stops here: no toolbar buttons are loaded, no
            // connection is passed to the panel and no events are wired, so the list stays empty.
            if (Benutzerverwaltung.User.Current == null)
            { return; }
            InitForm(null, null, false);
            LoadDefaultButtons();
            // Must come before LadenListView, because the panel returns without loading anything
            // while it has no connection.
            kreditkartenSuchPanel1.Datenbankverbindung = this.DbConn;
            kreditkartenSuchPanel1.KreditkartenListView.SelectedIndexChanged += new EventHandler(KreditkartenListView_SelectedIndexChanged);
            kreditkartenSuchPanel1.KreditkartenListView.ItemBearbeiten += new SpecialControls.ListViewEditEventHandler(KreditkartenListView_ItemBearbeiten);
            kreditkartenSuchPanel1.KreditkartenListView.ItemLöschen += new SpecialControls.ListViewEditEventHandler(KreditkartenListView_ItemLöschen);
            kreditkartenSuchPanel1.KreditkartenListView.ItemHinzufügen += new SpecialControls.ListViewEditEventHandler(KreditkartenListView_ItemHinzufügen);
            kreditkartenSuchPanel1.LadenListView(Kreditkarten.KreditkartenID);
        }

        public Kreditkarten Kreditkarten
        {
            get { return this.kreditkarten; }
        }

        #region MdiToolbarForm-Member

        protected override IDatensatz Datensatz
        {
            get { return null; }
        }

        protected override void Bearbeiten()
        {
            // The guard matters because the list view's edit event calls this directly, without
            // going through the toolbar button's enabled state.
            if (!tsBearbeiten.Enabled)
            { return; }
            if (kreditkarte != null)
            {
                using (KreditkartenEintragFormular sf = new KreditkartenEintragFormular(kreditkarte))
                {
                    sf.ShowDialog(this);
                    if (sf.DialogResult == DialogResult.OK)
                    {
                        kreditkarte = sf.Kreditkarte;
                    }
                }
                // The list is reloaded whether the form returned OK or was cancelled, so it always
                // shows the stored state.
                kreditkartenSuchPanel1.LadenListView(kreditkarten.KreditkartenID);
                this.UpdateButtons();
            }
        }

        protected override void Löschen()
        {
            if (!tsLöschen.Enabled || kreditkarte == null)
            { return; }
            // Only OK confirms; any other answer leaves the card untouched.
            if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Wollen Sie diese Kreditkartendaten wirklich löschen?"),"",MessageBoxButtons.OKCancel)==DialogResult.OK)
            {
                kreditkarte.Delete();
                kreditkartenSuchPanel1.LadenListView(kreditkarten.KreditkartenID);
                this.UpdateButtons();
            }
        }

        private void LoadDefaultButtons()
        {
            // Replaces the base toolbar items with this fixed set in this order; tsÜbernehmen
            // appears only through this call.
            this.toolStripBase.Items.Clear();
            this.toolStripBase.Items.AddRange(new ToolStripItem[] {
                this.tsNeu,
                this.tsBearbeiten,
                this.tsLöschen,
                this.tsÜbernehmen,
                this.tsHilfe,
                this.tsBeenden});
        }

        protected override void Neu()
        {
            if (!tsNeu.Enabled)
            { return; }
            // The new card is bound to the current group, and its KreditkarteID becomes the
            // temporary row's tag below.
            kreditkarte = new Kreditkarte(kreditkarten);
            using (KreditkartenEintragFormular sf = new KreditkartenEintragFormular(kreditkarte))
            {
                // The temporary row is tagged with the new card's id so that UpdateListView can
                // find it with FindByTag and fill its columns. inserting is set before the row is
                // selected and added, so the resulting selection event does not reload the card
                // from the database.
                ListViewItem lvi = new ListViewItem();
                lvi.Tag = kreditkarte.KreditkarteID;
                inserting = true;
                lvi.Selected = true;
                kreditkartenSuchPanel1.KreditkartenListView.Items.Add(lvi);
                kreditkartenSuchPanel1.UpdateListView(kreditkarte);
                if (sf.ShowDialog(this) == DialogResult.OK)
                {
                    kreditkarte = sf.Kreditkarte;
                    // After a save the group is reloaded from the saved card's group id, and the
                    // list is rebuilt from that id.
                    kreditkarten = new Kreditkarten(kreditkarte.Kreditkarten.KreditkartenID);
                    kreditkartenSuchPanel1.LadenListView(kreditkarte.Kreditkarten.KreditkartenID);
                }
                else
                {
                    // On cancel the temporary row is removed by its tag and no card stays current,
                    // so UpdateButtons disables edit and delete.
                    kreditkartenSuchPanel1.KreditkartenListView.DeleteItemByTag(kreditkarte.KreditkarteID, true);
                    kreditkarte = null;
                }
            }
            this.UpdateButtons();
            inserting = false;
        }

        protected override void UpdateButtons()
        {
            // Editing is blocked in Editiermodus, while deleting needs only a current card.
            this.tsBearbeiten.Enabled = kreditkarte != null && !IsEditiermodus;
            this.tsLöschen.Enabled = kreditkarte != null;
            this.tsNeu.Enabled = true;
        }


        #endregion

        #region Listview-Events

        private void KreditkartenListView_ItemBearbeiten(object sender, global::WindowsControlLibrary.SpecialControls.ListViewEditEventArgs e)
        {
            this.Bearbeiten();
        }

        private void KreditkartenListView_ItemHinzufügen(object sender, global::WindowsControlLibrary.SpecialControls.ListViewEditEventArgs e)
        {
            this.Neu();
        }

        private void KreditkartenListView_ItemLöschen(object sender, global::WindowsControlLibrary.SpecialControls.ListViewEditEventArgs e)
        {
            this.Löschen();
        }

        private void KreditkartenListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inserting)
            { return; }
            // A selected NeuItem row is treated like no selection, so kreditkarte becomes null.
            if (kreditkartenSuchPanel1.KreditkartenListView.SelectedIndices.Count > 0 && !ReferenceEquals(kreditkartenSuchPanel1.KreditkartenListView.SelectedItems[0], kreditkartenSuchPanel1.KreditkartenListView.NeuItem))
            {
                // The Tag is cast to int; rows loaded by LadenListView carry KredID as an int.
                KreditkartenID = (int)kreditkartenSuchPanel1.KreditkartenListView.SelectedItems[0].Tag;
                kreditkarte = new Kreditkarte(this.kreditkarten, KreditkartenID);
            }
            else
            { kreditkarte = null; }
            this.UpdateButtons();
        }

        #endregion

        #region Überschreibungen

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Set after base.OnClosing, so the dialog reports OK however it was closed.
            DialogResult = DialogResult.OK;
        }

        protected override void OnToolstripItemClick(ToolStripItemClickedEventArgs e)
        {
            base.OnToolstripItemClick(e);
            // The Übernehmen button closes the dialog, which then reports OK with KreditkartenID
            // holding the last selected row.
            if (ReferenceEquals(e.ClickedItem, this.tsÜbernehmen))
            { this.Close(); }
        }

        #region InitializeComponent

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.kreditkartenSuchPanel1 = new WindowsControlLibrary.BankenControls.KreditkartenControls.KreditkartenSuchPanel();
            this.tsÜbernehmen = new System.Windows.Forms.ToolStripButton();
            this.buttonpanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(221, 379);
            this.buAbbrechen.Size = new System.Drawing.Size(86, 25);
            // 
            // buOK
            // 
            this.buOK.Location = new System.Drawing.Point(125, 379);
            this.buOK.Size = new System.Drawing.Size(86, 25);
            // 
            // buttonpanel
            // 
            this.buttonpanel.Location = new System.Drawing.Point(0, 433);
            this.buttonpanel.Size = new System.Drawing.Size(656, 36);
            // 
            // kreditkartenSuchPanel1
            // 
            this.kreditkartenSuchPanel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.kreditkartenSuchPanel1.Location = new System.Drawing.Point(0, 48);
            this.kreditkartenSuchPanel1.Name = "kreditkartenSuchPanel1";
            this.kreditkartenSuchPanel1.Size = new System.Drawing.Size(656, 379);
            this.kreditkartenSuchPanel1.TabIndex = 0;
            // 
            // tsÜbernehmen
            // 
            this.tsÜbernehmen.AutoSize = false;
            this.tsÜbernehmen.Image = global::Forms.Properties.Resources.Haken;
            this.tsÜbernehmen.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.tsÜbernehmen.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsÜbernehmen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsÜbernehmen.Name = "tsÜbernehmen";
            this.tsÜbernehmen.Size = new System.Drawing.Size(70, 36);
            this.tsÜbernehmen.Text = "Einfügen";
            this.tsÜbernehmen.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsÜbernehmen.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            // 
            // KreditkartenSuchDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(656, 469);
            this.Controls.Add(this.kreditkartenSuchPanel1);
            this.Name = "KreditkartenSuchDialog";
            this.Text = "Kreditkarten";
            this.Controls.SetChildIndex(this.buttonpanel, 0);
            this.Controls.SetChildIndex(this.kreditkartenSuchPanel1, 0);
            this.buttonpanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
