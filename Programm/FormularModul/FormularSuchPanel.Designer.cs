using System.Windows.Forms;
using System.Drawing;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;
namespace FormularModul {
    partial class FormularSuchPanel {

        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private GroupBox groupBox1;
        private WindowsControlLibrary.SpecialControls.SuchergebnisLabel tbSearchResult;
        private ZephirLabel label16;
        /// <summary>Die Textbox für den Suchbegriff</summary>
        protected internal WindowsControlLibrary.BaseControls.ZephirTextBox tbSuchText;
        private ZephirLabel label1;
        private System.Windows.Forms.Timer suchVerzögerungsTimer;
        private ZephirComboBox cbSuchFelder;
        private GroupBox GroupBox;
        private ColumnHeader chName;
        private ColumnHeader chVariante;
        private ColumnHeader chModul;
        private ColumnHeader chMaske;
        private ColumnHeader chSubmaske;
        private ColumnHeader chDatum;
        private ColumnHeader chVersion;
        private ColumnHeader chGesperrt;
        /// <summary>Das Listview für die Ergebnisanzeige</summary>
        protected internal BaseListView lvPrimary;
        private TextBox tbQuery;
        private WindowsControlLibrary.KategorienControls.KategoriePicker ucFormulargruppe;
        private Timer SelectionTimer;
        private ColumnHeader chSprache;
        private Label label2;
        private ZephirComboBox comboBox;
        private ColumnHeader chValidFrom;
        private ColumnHeader chValidTo;
        private ColumnHeader chMehrsprachig;

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormularSuchPanel));
            this.panel1 = new System.Windows.Forms.Panel();
            this.GroupBox = new System.Windows.Forms.GroupBox();
            this.tbQuery = new System.Windows.Forms.TextBox();
            this.lvPrimary = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chVariante = new System.Windows.Forms.ColumnHeader();
            this.chModul = new System.Windows.Forms.ColumnHeader();
            this.chMaske = new System.Windows.Forms.ColumnHeader();
            this.chSubmaske = new System.Windows.Forms.ColumnHeader();
            this.chDatum = new System.Windows.Forms.ColumnHeader();
            this.chVersion = new System.Windows.Forms.ColumnHeader();
            this.chGesperrt = new System.Windows.Forms.ColumnHeader();
            this.chSprache = new System.Windows.Forms.ColumnHeader();
            this.chValidFrom = new System.Windows.Forms.ColumnHeader();
            this.chValidTo = new System.Windows.Forms.ColumnHeader();
            this.chMehrsprachig = new System.Windows.Forms.ColumnHeader();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbSuchText = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbSearchResult = new WindowsControlLibrary.SpecialControls.SuchergebnisLabel();
            this.ucFormulargruppe = new WindowsControlLibrary.KategorienControls.KategoriePicker();
            this.label16 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cbSuchFelder = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.suchVerzögerungsTimer = new System.Windows.Forms.Timer(this.components);
            this.SelectionTimer = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.GroupBox.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.GroupBox);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(394, 416);
            this.panel1.TabIndex = 0;
            // 
            // GroupBox
            // 
            this.GroupBox.Controls.Add(this.tbQuery);
            this.GroupBox.Controls.Add(this.lvPrimary);
            this.GroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GroupBox.ForeColor = System.Drawing.Color.Black;
            this.GroupBox.Location = new System.Drawing.Point(0, 127);
            this.GroupBox.Name = "GroupBox";
            this.GroupBox.Size = new System.Drawing.Size(394, 289);
            this.GroupBox.TabIndex = 2;
            this.GroupBox.TabStop = false;
            this.GroupBox.Text = " Formulare";
            // 
            // tbQuery
            // 
            this.tbQuery.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.tbQuery.BackColor = System.Drawing.Color.Aqua;
            this.tbQuery.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.tbQuery.Location = new System.Drawing.Point(8, 161);
            this.tbQuery.Multiline = true;
            this.tbQuery.Name = "tbQuery";
            this.tbQuery.ReadOnly = true;
            this.tbQuery.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbQuery.Size = new System.Drawing.Size(378, 96);
            this.tbQuery.TabIndex = 1;
            this.tbQuery.Text = "Query";
            this.tbQuery.Visible = false;
            // 
            // lvPrimary
            // 
            this.lvPrimary.AllowColumnReorder = true;
            this.lvPrimary.BackColor = System.Drawing.SystemColors.Window;
            this.lvPrimary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chVariante,
            this.chModul,
            this.chMaske,
            this.chSubmaske,
            this.chDatum,
            this.chVersion,
            this.chGesperrt,
            this.chSprache,
            this.chValidFrom,
            this.chValidTo,
            this.chMehrsprachig});
            this.lvPrimary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvPrimary.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvPrimary.FullRowSelect = true;
            this.lvPrimary.GridLines = true;
            this.lvPrimary.HideSelection = false;
            this.lvPrimary.Location = new System.Drawing.Point(3, 17);
            this.lvPrimary.MultiSelect = true;
            this.lvPrimary.Name = "lvPrimary";
            this.lvPrimary.Protected = false;
            this.lvPrimary.RecoverBackgroundColor = System.Drawing.Color.Empty;
            this.lvPrimary.RecoverConditions = new bool[5];
            this.lvPrimary.RecoverIndexes = new int[] {
        -1,
        -1};
            this.lvPrimary.RecoverText = "";
            this.lvPrimary.Size = new System.Drawing.Size(388, 269);
            this.lvPrimary.SpalteAnpassen = true;
            this.lvPrimary.SpaltenGeschützt = new int[12];

            this.lvPrimary.TabIndex = 0;
            this.lvPrimary.UseCompatibleStateImageBehavior = false;
            this.lvPrimary.View = System.Windows.Forms.View.Details;
            this.lvPrimary.ItemActivate += new System.EventHandler(this.lvPrimary_ItemActivate);
            this.lvPrimary.SelectedIndexChanged += new System.EventHandler(this.lvPrimary_SelectedIndexChanged);
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 100;
            // 
            // chVariante
            // 
            this.chVariante.Text = "Var";
            this.chVariante.Width = 45;
            // 
            // chModul
            // 
            this.chModul.Text = "Modul";
            this.chModul.Width = 100;
            // 
            // chMaske
            // 
            this.chMaske.Text = "Maske";
            this.chMaske.Width = 50;
            // 
            // chSubmaske
            // 
            this.chSubmaske.Text = "SubM";
            this.chSubmaske.Width = 45;
            // 
            // chDatum
            // 
            this.chDatum.Text = "Datum";
            this.chDatum.Width = 125;
            // 
            // chVersion
            // 
            this.chVersion.Text = "Version";
            this.chVersion.Width = 54;
            // 
            // chGesperrt
            // 
            this.chGesperrt.Text = "Gesperrt";
            this.chGesperrt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // chSprache
            // 
            this.chSprache.Text = "Sprache";
            // 
            // chValidFrom
            // 
            this.chValidFrom.Text = "Gültig ab";
            // 
            // chValidTo
            // 
            this.chValidTo.Text = "Gültig Bis";
            // 
            // chMehrsprachig
            // 
            this.chMehrsprachig.Text = "Mehrsprachig";
            this.chMehrsprachig.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBox);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbSuchText);
            this.groupBox1.Controls.Add(this.tbSearchResult);
            this.groupBox1.Controls.Add(this.ucFormulargruppe);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cbSuchFelder);

            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(394, 127);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Suche";
            // 
            // comboBox
            // 
            this.comboBox.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox.Location = new System.Drawing.Point(84, 74);
            this.comboBox.Name = "comboBox";
            this.comboBox.SelectedID = 0;
            this.comboBox.Size = new System.Drawing.Size(180, 23);
            this.comboBox.Sorted = true;
            this.comboBox.TabIndex = 10;
            this.comboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 77);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 15);
            this.label2.TabIndex = 9;
            this.label2.Text = "Modul";
            // 
            // tbSuchText
            // 
            this.tbSuchText.BackColor = System.Drawing.SystemColors.Window;
            this.tbSuchText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbSuchText.Location = new System.Drawing.Point(39, 20);
            this.tbSuchText.MaxLength = 32767;
            this.tbSuchText.Name = "tbSuchText";
            this.tbSuchText.Size = new System.Drawing.Size(232, 21);
            this.tbSuchText.TabForwardHandling = false;
            this.tbSuchText.TabIndex = 0;
            this.tbSuchText.Text = "*";
            this.tbSuchText.TextChanged += new System.EventHandler(this.tbSuchText_TextChanged);
            this.tbSuchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbSuchText_KeyDown);
            // 
            // tbSearchResult
            // 
            this.tbSearchResult.Location = new System.Drawing.Point(6, 102);
            this.tbSearchResult.Name = "tbSearchResult";
            this.tbSearchResult.Size = new System.Drawing.Size(376, 17);
            this.tbSearchResult.TabIndex = 8;
            this.tbSearchResult.TabStop = true;
            // 
            // ucFormulargruppe
            // 
            this.ucFormulargruppe.Location = new System.Drawing.Point(84, 47);
            this.ucFormulargruppe.Name = "ucFormulargruppe";
            this.ucFormulargruppe.Size = new System.Drawing.Size(301, 21);
            this.ucFormulargruppe.TabIndex = 2;
            this.ucFormulargruppe.ContentChanged += new System.EventHandler(this.ucFormulargruppe_AuswahlGeändert);
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(8, 47);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(56, 20);
            this.label16.TabIndex = 0;
            this.label16.Text = "Gruppe";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Image = (System.Drawing.Image)resources.GetObject("label1.Image");
            this.label1.Location = new System.Drawing.Point(8, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(24, 21);
            this.label1.TabIndex = 3;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbSuchFelder
            // 
            this.cbSuchFelder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSuchFelder.Location = new System.Drawing.Point(272, 20);
            this.cbSuchFelder.Name = "cbSuchFelder";
            this.cbSuchFelder.SelectedID = 0;
            this.cbSuchFelder.Size = new System.Drawing.Size(112, 23);
            this.cbSuchFelder.TabIndex = 1;
            this.cbSuchFelder.SelectedIndexChanged += new System.EventHandler(this.cbSuchFelder_SelectedIndexChanged);
            // 
            // suchVerzögerungsTimer
            // 
            this.suchVerzögerungsTimer.Interval = 750;
            this.suchVerzögerungsTimer.Tick += new System.EventHandler(this.suchVerzögerungsTimer_Tick);
            // 
            // SelectionTimer
            // 
            this.SelectionTimer.Tick += new System.EventHandler(this.SelectionTimer_Tick);
            // 
            // FormularSuchPanel
            // 
            this.Controls.Add(this.panel1);
            this.Name = "FormularSuchPanel";
            this.Size = new System.Drawing.Size(394, 416);
            this.panel1.ResumeLayout(false);
            this.GroupBox.ResumeLayout(false);
            this.GroupBox.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
