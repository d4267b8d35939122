/*
 * Searches tax offices and lists the matches in vlvFinanzamt. The constructor fills the
 * search-kind combo box and binds the six list columns to result indexes 0 to 5. On each search,
 * SucheBeginnen builds a SQL query limited to the current client's Land. It appends a match
 * condition for the columns the chosen kind selects and loads the rows keyed by finanzamtID. The
 * result count goes to laResultlabel. Searches start on text changes in tbSuchbegriff once a user
 * is set, and whenever SuchfeldFokussieren is called.
 */
using System;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.FinanzamtControls
{
    public class FinanzamtSuchPanel : SuchPanel
    {
        #region Attribute

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// These translated strings are both the combo items and the values SucheBeginnen compares
        /// the selection against, so both sides must keep using these fields.
        /// </summary>
        private static readonly string AlleFelder = Translate("Alle Felder");
        private static readonly string Bezeichnung = Translate("Bezeichnung");
        private static readonly string Ergaenzung = Translate("Ergänzung");
        private static readonly string Nummer = Translate("Nummer");

        private System.Windows.Forms.GroupBox gbSuche;
        private System.Windows.Forms.GroupBox gbFinanzamt;

        private ZephirSqlListView vlvFinanzamt;
        private System.Windows.Forms.ColumnHeader chNummer;
        private System.Windows.Forms.ColumnHeader chBezeichung;
        private System.Windows.Forms.ColumnHeader chErgaenzung;
        private System.Windows.Forms.ColumnHeader chStrasse;
        private System.Windows.Forms.ColumnHeader chOrt;
        private System.Windows.Forms.ColumnHeader chTel;
        private ZephirLabel laSuchbegriff;
        private ZephirComboBox cobSuchart;
        private ZephirTextBox tbSuchbegriff;
        private ZephirLabel laResultlabel;

        #endregion

        #region Konstruktoren

        public FinanzamtSuchPanel()
        {
            this.InitializeComponent();

            // Without a current user the combo stays empty and the columns stay unbound.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current is null) return;

            cobSuchart.Items.Add(AlleFelder);
            cobSuchart.Items.Add(Nummer);
            cobSuchart.Items.Add(Bezeichnung);
            cobSuchart.Items.Add(Ergaenzung);
            cobSuchart.SelectedItem = AlleFelder;

            // The index arguments follow the order of the SELECT list in SucheBeginnen. For
            // example, Nummer reads index 0 (Bufa_Nr) as a nullable int, and Telefon reads index
            // 5.
            vlvFinanzamt.InitSpalte<int, int?>(chNummer, ColumnType.Int, 0);
            vlvFinanzamt.InitSpalte<int, string>(chBezeichung, ColumnType.String, 1);
            vlvFinanzamt.InitSpalte<int, string>(chErgaenzung, ColumnType.String, 2);
            vlvFinanzamt.InitSpalte<int, string>(chStrasse, ColumnType.String, 3);
            vlvFinanzamt.InitSpalte<int, string>(chOrt, ColumnType.String, 4);
            vlvFinanzamt.InitSpalte<int, string>(chTel, ColumnType.String, 5);
        }

        #endregion

        #region Eigenschaften

        public ZephirSqlListView FinanzamtListview
        {
            get { return vlvFinanzamt; }
        }

        public override BaseListView AktivesListView
        {
            get { return FinanzamtListview; }
        }

        #endregion

        public override void SucheBeginnen()
        {
            // isLoading comes from the base class; while it is set, no query runs and the list
            // keeps its current items.
            if (isLoading) return;
            vlvFinanzamt.Items.Clear();
            String suchtext = tbSuchbegriff.Text;
            // The WHERE clause ends in AND, so exactly one condition must follow; each branch
            // below appends one.
            String command = "SELECT f.Bufa_Nr, f.Finanzamtsname, f.Ergaenzung_FAName, f.strasse, f.Ort, f.Telefon, f.finanzamtID FROM finanzaemter f Join Land l ON l.landid=f.landid WHERE l.landid=" + WindowsControlLibrary.Mandanten.Mandant.Current.LandID + " AND ";
            String selectedSuche = (String)cobSuchart.SelectedItem;
            // With the kind Nummer, only f.Bufa_Nr is matched against the text. With AlleFelder,
            // three columns are passed. A selection matching none of the four strings appends
            // (1=1), which lists every office of the Land.
            if (selectedSuche == AlleFelder)
                command += SucheToolkit.GetSuchString(new string[] { "f.Bufa_Nr", "f.Finanzamtsname", "f.Ergaenzung_FAName" }, suchtext);
            else if (selectedSuche == Nummer)
                command += SucheToolkit.GetSuchString(new string[] { "f.Bufa_Nr" }, suchtext);
            else if (selectedSuche == Bezeichnung)
                command += SucheToolkit.GetSuchString(new string[] { "f.Finanzamtsname" }, suchtext);
            else if (selectedSuche == Ergaenzung)
                command += SucheToolkit.GetSuchString(new string[] { "f.Ergaenzung_FAName" }, suchtext);
            else
                command += "(1=1)";
            // Each row's key is read from the finanzamtid column. The loaded count is passed to
            // DisplayResultStatus for laResultlabel.
            vlvFinanzamt.InitDatensätze(command, dr => dr.GetInt32("finanzamtid"), count => DisplayResultStatus(laResultlabel, count), set: 0);
        }

        public override void SuchfeldFokussieren()
        {
            tbSuchbegriff.Focus();
            // Searching right after focusing makes the list match the current text and search kind
            // at once.
            SucheBeginnen();
        }

        /// <summary>
        /// Only text changes trigger this handler. A new cobSuchart selection takes effect at the
        /// next text change or SuchfeldFokussieren call.
        /// </summary>
        private void tbSuchbegriff_TextChanged(object sender, EventArgs e)
        {
            if (user is not null)
                SucheBeginnen();
        }

        #region WindowsForm-Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components is not null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// gbFinanzamt (Fill) is added before gbSuche (Top). This way the 100-pixel search strip is
        /// laid out first and the list fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbSuche = new System.Windows.Forms.GroupBox();
            this.laResultlabel = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cobSuchart = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.tbSuchbegriff = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.laSuchbegriff = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.gbFinanzamt = new System.Windows.Forms.GroupBox();
            this.vlvFinanzamt = new WindowsControlLibrary.BaseControls.ListViewControl.ZephirSqlListView();
            this.chNummer = new System.Windows.Forms.ColumnHeader();
            this.chBezeichung = new System.Windows.Forms.ColumnHeader();
            this.chErgaenzung = new System.Windows.Forms.ColumnHeader();
            this.chStrasse = new System.Windows.Forms.ColumnHeader();
            this.chOrt = new System.Windows.Forms.ColumnHeader();
            this.chTel = new System.Windows.Forms.ColumnHeader();
            this.gbSuche.SuspendLayout();
            this.gbFinanzamt.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSuche
            // 
            this.gbSuche.Controls.Add(this.laResultlabel);
            this.gbSuche.Controls.Add(this.cobSuchart);
            this.gbSuche.Controls.Add(this.tbSuchbegriff);
            this.gbSuche.Controls.Add(this.laSuchbegriff);
            this.gbSuche.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbSuche.Location = new System.Drawing.Point(0, 0);
            this.gbSuche.Name = "gbSuche";
            this.gbSuche.Size = new System.Drawing.Size(736, 100);
            this.gbSuche.TabIndex = 0;
            this.gbSuche.TabStop = false;
            this.gbSuche.Text = "Suche";
            // 
            // laResultlabel
            // 
            this.laResultlabel.AutoSize = true;
            this.laResultlabel.Location = new System.Drawing.Point(7, 72);
            this.laResultlabel.Name = "laResultlabel";
            this.laResultlabel.Size = new System.Drawing.Size(0, 15);
            this.laResultlabel.TabIndex = 3;
            this.laResultlabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cobSuchart
            // 
            this.cobSuchart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobSuchart.FormattingEnabled = true;
            this.cobSuchart.Location = new System.Drawing.Point(182, 35);
            this.cobSuchart.Name = "cobSuchart";
            this.cobSuchart.SelectedID = 0;
            this.cobSuchart.Size = new System.Drawing.Size(126, 23);
            this.cobSuchart.TabIndex = 2;
            // 
            // tbSuchbegriff
            // 
            this.tbSuchbegriff.Location = new System.Drawing.Point(39, 35);
            this.tbSuchbegriff.MaxLength = 32767;
            this.tbSuchbegriff.Name = "tbSuchbegriff";
            this.tbSuchbegriff.Size = new System.Drawing.Size(141, 21);
            this.tbSuchbegriff.TabIndex = 1;
            this.tbSuchbegriff.TextChanged += new System.EventHandler(this.tbSuchbegriff_TextChanged);
            // 
            // laSuchbegriff
            // 
            this.laSuchbegriff.Image = global::Forms.Properties.Resources.Lupe;
            this.laSuchbegriff.Location = new System.Drawing.Point(8, 31);
            this.laSuchbegriff.Name = "laSuchbegriff";
            this.laSuchbegriff.Size = new System.Drawing.Size(24, 21);
            this.laSuchbegriff.TabIndex = 0;
            this.laSuchbegriff.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbFinanzamt
            // 
            this.gbFinanzamt.Controls.Add(this.vlvFinanzamt);
            this.gbFinanzamt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbFinanzamt.Location = new System.Drawing.Point(0, 100);
            this.gbFinanzamt.Name = "gbFinanzamt";
            this.gbFinanzamt.Size = new System.Drawing.Size(736, 484);
            this.gbFinanzamt.TabIndex = 1;
            this.gbFinanzamt.TabStop = false;
            this.gbFinanzamt.Text = "Finanzämter";
            // 
            // vlvFinanzamt
            // 
            this.vlvFinanzamt.AllowColumnReorder = true;
            this.vlvFinanzamt.BackColor = System.Drawing.SystemColors.Window;
            this.vlvFinanzamt.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chNummer,
            this.chBezeichung,
            this.chErgaenzung,
            this.chStrasse,
            this.chOrt,
            this.chTel});
            this.vlvFinanzamt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vlvFinanzamt.ForeColor = System.Drawing.SystemColors.ControlText;
            this.vlvFinanzamt.FullRowSelect = true;
            this.vlvFinanzamt.GridLines = true;
            this.vlvFinanzamt.HideSelection = false;
            this.vlvFinanzamt.Location = new System.Drawing.Point(3, 17);
            this.vlvFinanzamt.Name = "vlvFinanzamt";
            this.vlvFinanzamt.Protected = false;
            this.vlvFinanzamt.RecoverBackgroundColor = System.Drawing.Color.Empty;
            this.vlvFinanzamt.RecoverConditions = new bool[5];
            this.vlvFinanzamt.RecoverIndexes = new int[] {
        -1,
        -1};
            this.vlvFinanzamt.RecoverText = "";
            this.vlvFinanzamt.Size = new System.Drawing.Size(730, 464);
            this.vlvFinanzamt.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.vlvFinanzamt.SpalteAnpassen = true;
            this.vlvFinanzamt.SpaltenGeschützt = new int[] {
        0,
        0,
        0,
        0,
        0,
        0};
            this.vlvFinanzamt.TabIndex = 0;
            this.vlvFinanzamt.UseCompatibleStateImageBehavior = false;
            this.vlvFinanzamt.View = System.Windows.Forms.View.Details;
            // 
            // chNummer
            // 
            this.chNummer.Text = "Nummer";
            this.chNummer.Width = 64;
            // 
            // chBezeichung
            // 
            this.chBezeichung.Text = "Bezeichnung";
            this.chBezeichung.Width = 139;
            // 
            // chErgaenzung
            // 
            this.chErgaenzung.Text = "Ergänzung";
            this.chErgaenzung.Width = 125;
            // 
            // chStrasse
            // 
            this.chStrasse.Text = "Straße";
            // 
            // chOrt
            // 
            this.chOrt.Text = "Ort";
            // 
            // chTel
            // 
            this.chTel.Text = "Telefon";
            // 
            // FinanzamtSuchPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbFinanzamt);
            this.Controls.Add(this.gbSuche);
            this.MinimumSize = new System.Drawing.Size(386, 584);
            this.Name = "FinanzamtSuchPanel";
            this.Size = new System.Drawing.Size(736, 584);
            this.gbSuche.ResumeLayout(false);
            this.gbSuche.PerformLayout();
            this.gbFinanzamt.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
