/*
 * Lists the credit cards of one group in an editable list view, with columns for card company
 * name, holder name, number, valid-until date and standard flag. The host must set
 * Datenbankverbindung before calling LadenListView, which clears the list and refills it from a
 * join of kreditkarte and kreditkartenfirma. Each row is tagged with its KredID, and rows flagged
 * as standard are selected. UpdateListView writes a card's fields into the row that carries the
 * same tag, which is how the dialog fills its temporary new-card row.
 */
using DatabaseLibrary;
using Daten;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;

namespace WindowsControlLibrary.BankenControls.KreditkartenControls
{
    public class KreditkartenSuchPanel : UserControl
    {
        private DbConnection dbConn;
        private String customFormat;
        private IContainer components;
        private GroupBox groupBox1;
        private ColumnHeader chStandard;
        private BaseEditableListView lvKreditkarten;
        private ColumnHeader chIName;
        private ColumnHeader chOrg;
        private ColumnHeader chBis;
        private ColumnHeader chNummer;

        public KreditkartenSuchPanel()
        {
            InitializeComponent();
            if (User.Current == null)
            { return; }
            // Only the valid-until column is typed as DATE; the other array entries keep the
            // enum's default value.
            ZephirColumnTypes[] zct = new ZephirColumnTypes[lvKreditkarten.Columns.Count];
            zct[chBis.Index] = ZephirColumnTypes.DATE;
            lvKreditkarten.SetColumnTypes(zct);
            // Drops the day from the culture's short date pattern. For example, "dd.MM.yyyy"
            // becomes "MM.yyyy" and "MM/dd/yyyy" becomes "MM/yyyy", while "yyyy-MM-dd" matches
            // none of the replacements and is kept whole.
            customFormat = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("dd/", "").Replace("/dd", "").Replace("dd-", "").Replace("dd.", "");
        }

        #region Zugriffsmethoden

        public BaseEditableListView KreditkartenListView
        {
            get { return this.lvKreditkarten; }
        }

        public DbConnection Datenbankverbindung
        {
            set { dbConn = value; }
        }

        #endregion

        #region Kreditkartenliste

        /// <summary>
        /// Kreditkarten per KreditkartenID laden
        /// </summary>
        /// <param name="KreditkartenID"></param>
        public void LadenListView(int KreditkartenID)
        {
            // With no connection the call does nothing, and the list keeps its previous rows.
            if (dbConn == null)
            { return; }
            lvKreditkarten.Empty();
            // Joins each card to its card company and keeps only the cards of the given group id.
            using (DataReaderEx dr3 = dbConn.getResultReaderEx("select kk.KredID, kk.aNummer, kkf.aKredName, kk.aInhaberName, kk.dateGueltigBis, kk.bStandard from kreditkarte kk, kreditkartenfirma kkf where kkf.KredFirmID=kk.KredFirmID and KreditkartenID=" + KreditkartenID.ToString()))
            {
                while (dr3.Read())
                {
                    // Creates one empty subitem per column up front, so every column's Index can
                    // be used directly as a subitem index.
                    ListViewItem lvi = new ListViewItem(new string[lvKreditkarten.Columns.Count]);
                    lvi.SubItems[chBis.Index].Text = dr3.GetDateTime("dateGueltigBis").Date.ToString(customFormat);
                    lvi.SubItems[chIName.Index].Text = dr3.GetString("aInhaberName");
                    lvi.SubItems[chNummer.Index].Text = dr3.GetString("aNummer");
                    lvi.SubItems[chOrg.Index].Text = dr3.GetString("aKredName");
                    lvi.SubItems[chStandard.Index].Text = dr3.GetBoolean("bStandard") ? Sprachtools.S_Ja : "";
                    lvi.Tag = dr3.GetInt32("KredID");
                    lvKreditkarten.Items.Add(lvi);
                    // Standard rows get focus and selection. When several rows carry the flag,
                    // each is selected in turn.
                    if (lvi.SubItems[chStandard.Index].Text == Sprachtools.S_Ja)
                    {
                        lvKreditkarten.Focus();
                        lvi.Focused = true;
                        lvi.Selected = true;
                    }
                }
            }
        }

        public void UpdateListView(Kreditkarte Kreditkarte)
        {
            // If no row carries the card's id, the call leaves the list unchanged.
            ListViewItem lvi = this.KreditkartenListView.FindByTag(Kreditkarte.KreditkarteID);
            if (lvi != null)
            {
                // Rows added without subitems, like the dialog's temporary row, are padded to one
                // subitem per column before indexed writes.
                while (lvi.SubItems.Count < this.KreditkartenListView.Columns.Count)
                { lvi.SubItems.Add(""); }
                // Writes the full short date rather than customFormat and marks standard with "X"
                // rather than S_Ja; the number column is not written here.
                lvi.SubItems[chBis.Index].Text = Kreditkarte.GültigBis.Date.ToShortDateString();
                lvi.SubItems[chIName.Index].Text = Kreditkarte.InhaberName;
                lvi.SubItems[chOrg.Index].Text = Kreditkarte.Kartenname;
                lvi.SubItems[chStandard.Index].Text = Kreditkarte.Standard ? "X" : "";
            }
        }

        #endregion

        #region InitializeComponent

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lvKreditkarten = new WindowsControlLibrary.SpecialControls.BaseEditableListView();
            this.chOrg = new System.Windows.Forms.ColumnHeader();
            this.chIName = new System.Windows.Forms.ColumnHeader();
            this.chNummer = new System.Windows.Forms.ColumnHeader();
            this.chBis = new System.Windows.Forms.ColumnHeader();
            this.chStandard = new System.Windows.Forms.ColumnHeader();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lvKreditkarten);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(587, 488);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Kreditkarten";
            // 
            // lvKreditkarten
            // 
            this.lvKreditkarten.AllowColumnReorder = true;
            this.lvKreditkarten.BackColor = System.Drawing.SystemColors.Window;
            this.lvKreditkarten.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chOrg,
            this.chIName,
            this.chNummer,
            this.chBis,
            this.chStandard});
            this.lvKreditkarten.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvKreditkarten.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvKreditkarten.FullRowSelect = true;
            this.lvKreditkarten.GridLines = true;
            this.lvKreditkarten.HideSelection = false;
            this.lvKreditkarten.ItemBearbeitenAktion = WindowsControlLibrary.SpecialControls.ItemBearbeitenAktion.Doppelklick;
            this.lvKreditkarten.Location = new System.Drawing.Point(3, 17);
            this.lvKreditkarten.Name = "lvKreditkarten";
            this.lvKreditkarten.Protected = false;
            this.lvKreditkarten.Size = new System.Drawing.Size(581, 468);
            this.lvKreditkarten.TabIndex = 0;
            this.lvKreditkarten.UseCompatibleStateImageBehavior = false;
            this.lvKreditkarten.View = System.Windows.Forms.View.Details;
            // 
            // chOrg
            // 
            this.chOrg.Text = "Kreditkartenname";
            this.chOrg.Width = 112;
            // 
            // chIName
            // 
            this.chIName.Text = "Inhaber Name";
            this.chIName.Width = 200;
            // 
            // chNummer
            // 
            this.chNummer.Text = "Nummer";
            this.chNummer.Width = 120;
            // 
            // chBis
            // 
            this.chBis.Text = "Gültig bis";
            this.chBis.Width = 70;
            // 
            // chStandard
            // 
            this.chStandard.Text = "Standard";
            this.chStandard.Width = 62;
            // 
            // KreditkartenSuchPanel
            // 
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "KreditkartenSuchPanel";
            this.Size = new System.Drawing.Size(587, 488);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
