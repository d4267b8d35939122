namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    using System.Windows.Forms;

    partial class DimensionEinstellungenDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.zephirLabel5 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel7 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel11 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel10 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel9 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel15 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.nudKollisionVersatz = new WindowsControlLibrary.BaseControls.ZephirNumericUpDown();
            this.zephirLabel12 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel13 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.nudLevelVersatz = new WindowsControlLibrary.BaseControls.ZephirNumericUpDown();
            this.zephirLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.nudZeilenHöhe = new WindowsControlLibrary.BaseControls.ZephirNumericUpDown();
            this.cobColorDimension = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobLevelDimension = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobZeilenDimension = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobZeilenDimensionMain = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungGruppe1 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.zephirLabel2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cobLevelSortierung = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobZeilenSortierung = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.zephirLabel8 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cbAnsichtmodusVerfügbar = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbShowLeereZeilen = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbShowAusgeblendeteZeilen = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cobBeschreibungGruppe2 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungGruppe3 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungOben3 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungOben2 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungOben1 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.zephirLabel4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cobBeschreibungUnten3 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungUnten2 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungUnten1 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.zephirLabel6 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cbZeilenSortierungAbwärts = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbLevelSortierungAbwärts = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.zephirLabel14 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cobBeschreibungZeile1 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungZeile2 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBeschreibungZeile3 = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBalkenBezeichnungA = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBalkenBezeichnungB = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.cobBalkenBezeichnungC = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.zephirLabel19 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel20 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel21 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel22 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel23 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel24 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel25 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel26 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel27 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel28 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel33 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel17 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.buttonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudKollisionVersatz)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLevelVersatz)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudZeilenHöhe)).BeginInit();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(689, 8);
            this.buAbbrechen.Visible = false;
            // 
            // buOK
            // 
            this.buOK.Location = new System.Drawing.Point(601, 8);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Location = new System.Drawing.Point(0, 548);
            this.buttonPanel.Size = new System.Drawing.Size(775, 40);
            // 
            // zephirLabel5
            // 
            this.zephirLabel5.Location = new System.Drawing.Point(129, 504);
            this.zephirLabel5.Name = "zephirLabel5";
            this.zephirLabel5.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel5.TabIndex = 71;
            this.zephirLabel5.Text = "Kollisionsversatz";
            this.zephirLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel7
            // 
            this.zephirLabel7.Location = new System.Drawing.Point(129, 394);
            this.zephirLabel7.Name = "zephirLabel7";
            this.zephirLabel7.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel7.TabIndex = 70;
            this.zephirLabel7.Text = "Zoom (Strg+Alt+Scroll)";
            this.zephirLabel7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel11
            // 
            this.zephirLabel11.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.zephirLabel11.Location = new System.Drawing.Point(17, 447);
            this.zephirLabel11.Name = "zephirLabel11";
            this.zephirLabel11.Size = new System.Drawing.Size(106, 23);
            this.zephirLabel11.TabIndex = 74;
            this.zephirLabel11.Text = "Balken";
            this.zephirLabel11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel10
            // 
            this.zephirLabel10.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.zephirLabel10.Location = new System.Drawing.Point(17, 335);
            this.zephirLabel10.Name = "zephirLabel10";
            this.zephirLabel10.Size = new System.Drawing.Size(106, 23);
            this.zephirLabel10.TabIndex = 73;
            this.zephirLabel10.Text = "Level";
            this.zephirLabel10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel9
            // 
            this.zephirLabel9.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.zephirLabel9.Location = new System.Drawing.Point(17, 84);
            this.zephirLabel9.Name = "zephirLabel9";
            this.zephirLabel9.Size = new System.Drawing.Size(106, 23);
            this.zephirLabel9.TabIndex = 72;
            this.zephirLabel9.Text = "Zeile";
            this.zephirLabel9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel15
            // 
            this.zephirLabel15.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.zephirLabel15.Location = new System.Drawing.Point(14, 17);
            this.zephirLabel15.Name = "zephirLabel15";
            this.zephirLabel15.Size = new System.Drawing.Size(153, 23);
            this.zephirLabel15.TabIndex = 76;
            this.zephirLabel15.Text = "Ansicht-Modus";
            this.zephirLabel15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nudKollisionVersatz
            // 
            this.nudKollisionVersatz.Location = new System.Drawing.Point(305, 505);
            this.nudKollisionVersatz.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.nudKollisionVersatz.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudKollisionVersatz.Name = "nudKollisionVersatz";
            this.nudKollisionVersatz.Size = new System.Drawing.Size(134, 21);
            this.nudKollisionVersatz.TabIndex = 65;
            this.nudKollisionVersatz.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudKollisionVersatz.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // zephirLabel12
            // 
            this.zephirLabel12.Location = new System.Drawing.Point(129, 84);
            this.zephirLabel12.Name = "zephirLabel12";
            this.zephirLabel12.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel12.TabIndex = 67;
            this.zephirLabel12.Text = "Dimension";
            this.zephirLabel12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel13
            // 
            this.zephirLabel13.Location = new System.Drawing.Point(129, 336);
            this.zephirLabel13.Name = "zephirLabel13";
            this.zephirLabel13.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel13.TabIndex = 68;
            this.zephirLabel13.Text = "Dimension";
            this.zephirLabel13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nudLevelVersatz
            // 
            this.nudLevelVersatz.Location = new System.Drawing.Point(305, 395);
            this.nudLevelVersatz.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.nudLevelVersatz.Name = "nudLevelVersatz";
            this.nudLevelVersatz.Size = new System.Drawing.Size(134, 21);
            this.nudLevelVersatz.TabIndex = 64;
            this.nudLevelVersatz.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // zephirLabel1
            // 
            this.zephirLabel1.Location = new System.Drawing.Point(129, 365);
            this.zephirLabel1.Name = "zephirLabel1";
            this.zephirLabel1.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel1.TabIndex = 62;
            this.zephirLabel1.Text = "Sortierung";
            this.zephirLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel3
            // 
            this.zephirLabel3.Location = new System.Drawing.Point(129, 142);
            this.zephirLabel3.Name = "zephirLabel3";
            this.zephirLabel3.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel3.TabIndex = 63;
            this.zephirLabel3.Text = "Sortierung";
            this.zephirLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nudZeilenHöhe
            // 
            this.nudZeilenHöhe.Location = new System.Drawing.Point(305, 258);
            this.nudZeilenHöhe.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.nudZeilenHöhe.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.nudZeilenHöhe.Name = "nudZeilenHöhe";
            this.nudZeilenHöhe.Size = new System.Drawing.Size(134, 21);
            this.nudZeilenHöhe.TabIndex = 53;
            this.nudZeilenHöhe.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudZeilenHöhe.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobColorDimension
            // 
            this.cobColorDimension.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cobColorDimension.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobColorDimension.DropDownWidth = 250;
            this.cobColorDimension.FormattingEnabled = true;
            this.cobColorDimension.Location = new System.Drawing.Point(305, 447);
            this.cobColorDimension.Name = "cobColorDimension";
            this.cobColorDimension.SelectedID = 0;
            this.cobColorDimension.Size = new System.Drawing.Size(436, 23);
            this.cobColorDimension.Tabelle = null;
            this.cobColorDimension.TabIndex = 60;
            this.cobColorDimension.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobLevelDimension
            // 
            this.cobLevelDimension.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cobLevelDimension.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobLevelDimension.DropDownWidth = 250;
            this.cobLevelDimension.FormattingEnabled = true;
            this.cobLevelDimension.Location = new System.Drawing.Point(305, 336);
            this.cobLevelDimension.Name = "cobLevelDimension";
            this.cobLevelDimension.SelectedID = 0;
            this.cobLevelDimension.Size = new System.Drawing.Size(436, 23);
            this.cobLevelDimension.Tabelle = null;
            this.cobLevelDimension.TabIndex = 59;
            this.cobLevelDimension.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobZeilenDimension
            // 
            this.cobZeilenDimension.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cobZeilenDimension.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobZeilenDimension.DropDownWidth = 250;
            this.cobZeilenDimension.Enabled = false;
            this.cobZeilenDimension.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cobZeilenDimension.FormattingEnabled = true;
            this.cobZeilenDimension.Location = new System.Drawing.Point(305, 84);
            this.cobZeilenDimension.Name = "cobZeilenDimension";
            this.cobZeilenDimension.Protected = true;
            this.cobZeilenDimension.SelectedID = 0;
            this.cobZeilenDimension.Size = new System.Drawing.Size(436, 23);
            this.cobZeilenDimension.Tabelle = null;
            this.cobZeilenDimension.TabIndex = 58;
            this.cobZeilenDimension.TabStop = false;
            this.cobZeilenDimension.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobZeilenDimensionMain
            // 
            this.cobZeilenDimensionMain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobZeilenDimensionMain.FormattingEnabled = true;
            this.cobZeilenDimensionMain.Location = new System.Drawing.Point(173, 17);
            this.cobZeilenDimensionMain.Name = "cobZeilenDimensionMain";
            this.cobZeilenDimensionMain.SelectedID = 0;
            this.cobZeilenDimensionMain.Size = new System.Drawing.Size(237, 23);
            this.cobZeilenDimensionMain.Tabelle = null;
            this.cobZeilenDimensionMain.TabIndex = 57;
            this.cobZeilenDimensionMain.SelectedIndexChanged += new System.EventHandler(this.cobZeilenDimensionMain_SelectedIndexChanged);
            // 
            // cobBeschreibungGruppe1
            // 
            this.cobBeschreibungGruppe1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungGruppe1.DropDownWidth = 250;
            this.cobBeschreibungGruppe1.FormattingEnabled = true;
            this.cobBeschreibungGruppe1.Location = new System.Drawing.Point(305, 113);
            this.cobBeschreibungGruppe1.Name = "cobBeschreibungGruppe1";
            this.cobBeschreibungGruppe1.SelectedID = 0;
            this.cobBeschreibungGruppe1.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungGruppe1.Tabelle = null;
            this.cobBeschreibungGruppe1.TabIndex = 56;
            this.cobBeschreibungGruppe1.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // zephirLabel2
            // 
            this.zephirLabel2.Location = new System.Drawing.Point(129, 114);
            this.zephirLabel2.Name = "zephirLabel2";
            this.zephirLabel2.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel2.TabIndex = 61;
            this.zephirLabel2.Text = "Gruppierung";
            this.zephirLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cobLevelSortierung
            // 
            this.cobLevelSortierung.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobLevelSortierung.DropDownWidth = 250;
            this.cobLevelSortierung.FormattingEnabled = true;
            this.cobLevelSortierung.Location = new System.Drawing.Point(305, 365);
            this.cobLevelSortierung.Name = "cobLevelSortierung";
            this.cobLevelSortierung.SelectedID = 0;
            this.cobLevelSortierung.Size = new System.Drawing.Size(134, 23);
            this.cobLevelSortierung.Tabelle = null;
            this.cobLevelSortierung.TabIndex = 54;
            this.cobLevelSortierung.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobZeilenSortierung
            // 
            this.cobZeilenSortierung.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobZeilenSortierung.DropDownWidth = 250;
            this.cobZeilenSortierung.FormattingEnabled = true;
            this.cobZeilenSortierung.Location = new System.Drawing.Point(305, 142);
            this.cobZeilenSortierung.Name = "cobZeilenSortierung";
            this.cobZeilenSortierung.SelectedID = 0;
            this.cobZeilenSortierung.Size = new System.Drawing.Size(134, 23);
            this.cobZeilenSortierung.Tabelle = null;
            this.cobZeilenSortierung.TabIndex = 55;
            this.cobZeilenSortierung.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // zephirLabel8
            // 
            this.zephirLabel8.Location = new System.Drawing.Point(129, 257);
            this.zephirLabel8.Name = "zephirLabel8";
            this.zephirLabel8.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel8.TabIndex = 69;
            this.zephirLabel8.Text = "Zoom (Strg+Shift+Scroll)";
            this.zephirLabel8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.Location = new System.Drawing.Point(17, 60);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(724, 1);
            this.panel1.TabIndex = 78;
            // 
            // cbAnsichtmodusVerfügbar
            // 
            this.cbAnsichtmodusVerfügbar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbAnsichtmodusVerfügbar.AutoSize = true;
            this.cbAnsichtmodusVerfügbar.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.cbAnsichtmodusVerfügbar.Location = new System.Drawing.Point(664, 21);
            this.cbAnsichtmodusVerfügbar.Name = "cbAnsichtmodusVerfügbar";
            this.cbAnsichtmodusVerfügbar.ProtectedHelperMessage = null;
            this.cbAnsichtmodusVerfügbar.Size = new System.Drawing.Size(77, 19);
            this.cbAnsichtmodusVerfügbar.TabIndex = 79;
            this.cbAnsichtmodusVerfügbar.Text = "verfügbar";
            this.kp.SetToolTip(this.cbAnsichtmodusVerfügbar, "Wenn aktiv, wird der Ansicht-Modus beim Wechseln berücksichtigt.");
            this.cbAnsichtmodusVerfügbar.UseVisualStyleBackColor = false;
            this.cbAnsichtmodusVerfügbar.CheckedChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cbShowLeereZeilen
            // 
            this.cbShowLeereZeilen.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.cbShowLeereZeilen.Location = new System.Drawing.Point(132, 287);
            this.cbShowLeereZeilen.Name = "cbShowLeereZeilen";
            this.cbShowLeereZeilen.ProtectedHelperMessage = null;
            this.cbShowLeereZeilen.Size = new System.Drawing.Size(167, 20);
            this.cbShowLeereZeilen.TabIndex = 79;
            this.cbShowLeereZeilen.Text = "Leere Zeilen anzeigen";
            this.cbShowLeereZeilen.UseVisualStyleBackColor = true;
            this.cbShowLeereZeilen.CheckedChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cbShowAusgeblendeteZeilen
            // 
            this.cbShowAusgeblendeteZeilen.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.cbShowAusgeblendeteZeilen.Location = new System.Drawing.Point(305, 287);
            this.cbShowAusgeblendeteZeilen.Name = "cbShowAusgeblendeteZeilen";
            this.cbShowAusgeblendeteZeilen.ProtectedHelperMessage = null;
            this.cbShowAusgeblendeteZeilen.Size = new System.Drawing.Size(254, 20);
            this.cbShowAusgeblendeteZeilen.TabIndex = 79;
            this.cbShowAusgeblendeteZeilen.Text = "Ausgeblendete Zeilen anzeigen";
            this.kp.SetToolTip(this.cbShowAusgeblendeteZeilen, "Wenn aktiv, wird die Ausblendung von Elementen aufgehoben. Die Ausblendung erfolgt" +
        " per Rechtsklick auf einen Zeilen-Kopf.");
            this.cbShowAusgeblendeteZeilen.UseVisualStyleBackColor = true;
            this.cbShowAusgeblendeteZeilen.CheckedChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungGruppe2
            // 
            this.cobBeschreibungGruppe2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungGruppe2.DropDownWidth = 250;
            this.cobBeschreibungGruppe2.FormattingEnabled = true;
            this.cobBeschreibungGruppe2.Location = new System.Drawing.Point(456, 113);
            this.cobBeschreibungGruppe2.Name = "cobBeschreibungGruppe2";
            this.cobBeschreibungGruppe2.SelectedID = 0;
            this.cobBeschreibungGruppe2.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungGruppe2.Tabelle = null;
            this.cobBeschreibungGruppe2.TabIndex = 56;
            this.cobBeschreibungGruppe2.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungGruppe3
            // 
            this.cobBeschreibungGruppe3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungGruppe3.DropDownWidth = 250;
            this.cobBeschreibungGruppe3.FormattingEnabled = true;
            this.cobBeschreibungGruppe3.Location = new System.Drawing.Point(607, 113);
            this.cobBeschreibungGruppe3.Name = "cobBeschreibungGruppe3";
            this.cobBeschreibungGruppe3.SelectedID = 0;
            this.cobBeschreibungGruppe3.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungGruppe3.Tabelle = null;
            this.cobBeschreibungGruppe3.TabIndex = 56;
            this.cobBeschreibungGruppe3.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungOben3
            // 
            this.cobBeschreibungOben3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungOben3.DropDownWidth = 250;
            this.cobBeschreibungOben3.FormattingEnabled = true;
            this.cobBeschreibungOben3.Location = new System.Drawing.Point(607, 200);
            this.cobBeschreibungOben3.Name = "cobBeschreibungOben3";
            this.cobBeschreibungOben3.SelectedID = 0;
            this.cobBeschreibungOben3.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungOben3.Tabelle = null;
            this.cobBeschreibungOben3.TabIndex = 501;
            this.cobBeschreibungOben3.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungOben2
            // 
            this.cobBeschreibungOben2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungOben2.DropDownWidth = 250;
            this.cobBeschreibungOben2.FormattingEnabled = true;
            this.cobBeschreibungOben2.Location = new System.Drawing.Point(456, 200);
            this.cobBeschreibungOben2.Name = "cobBeschreibungOben2";
            this.cobBeschreibungOben2.SelectedID = 0;
            this.cobBeschreibungOben2.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungOben2.Tabelle = null;
            this.cobBeschreibungOben2.TabIndex = 502;
            this.cobBeschreibungOben2.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungOben1
            // 
            this.cobBeschreibungOben1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungOben1.DropDownWidth = 250;
            this.cobBeschreibungOben1.FormattingEnabled = true;
            this.cobBeschreibungOben1.Location = new System.Drawing.Point(305, 200);
            this.cobBeschreibungOben1.Name = "cobBeschreibungOben1";
            this.cobBeschreibungOben1.SelectedID = 0;
            this.cobBeschreibungOben1.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungOben1.Tabelle = null;
            this.cobBeschreibungOben1.TabIndex = 503;
            this.cobBeschreibungOben1.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // zephirLabel4
            // 
            this.zephirLabel4.Location = new System.Drawing.Point(129, 200);
            this.zephirLabel4.Name = "zephirLabel4";
            this.zephirLabel4.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel4.TabIndex = 504;
            this.zephirLabel4.Text = "Bezeichnung 2";
            this.zephirLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cobBeschreibungUnten3
            // 
            this.cobBeschreibungUnten3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungUnten3.DropDownWidth = 250;
            this.cobBeschreibungUnten3.FormattingEnabled = true;
            this.cobBeschreibungUnten3.Location = new System.Drawing.Point(607, 229);
            this.cobBeschreibungUnten3.Name = "cobBeschreibungUnten3";
            this.cobBeschreibungUnten3.SelectedID = 0;
            this.cobBeschreibungUnten3.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungUnten3.Tabelle = null;
            this.cobBeschreibungUnten3.TabIndex = 505;
            this.cobBeschreibungUnten3.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungUnten2
            // 
            this.cobBeschreibungUnten2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungUnten2.DropDownWidth = 250;
            this.cobBeschreibungUnten2.FormattingEnabled = true;
            this.cobBeschreibungUnten2.Location = new System.Drawing.Point(456, 229);
            this.cobBeschreibungUnten2.Name = "cobBeschreibungUnten2";
            this.cobBeschreibungUnten2.SelectedID = 0;
            this.cobBeschreibungUnten2.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungUnten2.Tabelle = null;
            this.cobBeschreibungUnten2.TabIndex = 506;
            this.cobBeschreibungUnten2.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungUnten1
            // 
            this.cobBeschreibungUnten1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungUnten1.DropDownWidth = 250;
            this.cobBeschreibungUnten1.FormattingEnabled = true;
            this.cobBeschreibungUnten1.Location = new System.Drawing.Point(305, 229);
            this.cobBeschreibungUnten1.Name = "cobBeschreibungUnten1";
            this.cobBeschreibungUnten1.SelectedID = 0;
            this.cobBeschreibungUnten1.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungUnten1.Tabelle = null;
            this.cobBeschreibungUnten1.TabIndex = 507;
            this.cobBeschreibungUnten1.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // zephirLabel6
            // 
            this.zephirLabel6.Location = new System.Drawing.Point(129, 229);
            this.zephirLabel6.Name = "zephirLabel6";
            this.zephirLabel6.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel6.TabIndex = 508;
            this.zephirLabel6.Text = "Bezeichnung 3";
            this.zephirLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbZeilenSortierungAbwärts
            // 
            this.cbZeilenSortierungAbwärts.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.cbZeilenSortierungAbwärts.Location = new System.Drawing.Point(456, 144);
            this.cbZeilenSortierungAbwärts.Name = "cbZeilenSortierungAbwärts";
            this.cbZeilenSortierungAbwärts.ProtectedHelperMessage = null;
            this.cbZeilenSortierungAbwärts.Size = new System.Drawing.Size(103, 20);
            this.cbZeilenSortierungAbwärts.TabIndex = 79;
            this.cbZeilenSortierungAbwärts.Text = "abwärts";
            this.cbZeilenSortierungAbwärts.UseVisualStyleBackColor = true;
            this.cbZeilenSortierungAbwärts.CheckedChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cbLevelSortierungAbwärts
            // 
            this.cbLevelSortierungAbwärts.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.cbLevelSortierungAbwärts.Location = new System.Drawing.Point(456, 367);
            this.cbLevelSortierungAbwärts.Name = "cbLevelSortierungAbwärts";
            this.cbLevelSortierungAbwärts.ProtectedHelperMessage = null;
            this.cbLevelSortierungAbwärts.Size = new System.Drawing.Size(103, 20);
            this.cbLevelSortierungAbwärts.TabIndex = 79;
            this.cbLevelSortierungAbwärts.Text = "abwärts";
            this.cbLevelSortierungAbwärts.UseVisualStyleBackColor = true;
            this.cbLevelSortierungAbwärts.CheckedChanged += new System.EventHandler(this.ValueChanged);

            // 
            // zephirLabel14
            // 
            this.zephirLabel14.Location = new System.Drawing.Point(129, 171);
            this.zephirLabel14.Name = "zephirLabel14";
            this.zephirLabel14.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel14.TabIndex = 504;
            this.zephirLabel14.Text = "Bezeichnung 1";
            this.zephirLabel14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cobBeschreibungZeile1
            // 
            this.cobBeschreibungZeile1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungZeile1.DropDownWidth = 250;
            this.cobBeschreibungZeile1.FormattingEnabled = true;
            this.cobBeschreibungZeile1.Location = new System.Drawing.Point(305, 171);
            this.cobBeschreibungZeile1.Name = "cobBeschreibungZeile1";
            this.cobBeschreibungZeile1.SelectedID = 0;
            this.cobBeschreibungZeile1.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungZeile1.Tabelle = null;
            this.cobBeschreibungZeile1.TabIndex = 503;
            this.cobBeschreibungZeile1.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungZeile2
            // 
            this.cobBeschreibungZeile2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungZeile2.DropDownWidth = 250;
            this.cobBeschreibungZeile2.FormattingEnabled = true;
            this.cobBeschreibungZeile2.Location = new System.Drawing.Point(456, 171);
            this.cobBeschreibungZeile2.Name = "cobBeschreibungZeile2";
            this.cobBeschreibungZeile2.SelectedID = 0;
            this.cobBeschreibungZeile2.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungZeile2.Tabelle = null;
            this.cobBeschreibungZeile2.TabIndex = 502;
            this.cobBeschreibungZeile2.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBeschreibungZeile3
            // 
            this.cobBeschreibungZeile3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBeschreibungZeile3.DropDownWidth = 250;
            this.cobBeschreibungZeile3.FormattingEnabled = true;
            this.cobBeschreibungZeile3.Location = new System.Drawing.Point(607, 171);
            this.cobBeschreibungZeile3.Name = "cobBeschreibungZeile3";
            this.cobBeschreibungZeile3.SelectedID = 0;
            this.cobBeschreibungZeile3.Size = new System.Drawing.Size(134, 23);
            this.cobBeschreibungZeile3.Tabelle = null;
            this.cobBeschreibungZeile3.TabIndex = 501;
            this.cobBeschreibungZeile3.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBalkenBezeichnungA
            // 
            this.cobBalkenBezeichnungA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBalkenBezeichnungA.DropDownWidth = 250;
            this.cobBalkenBezeichnungA.FormattingEnabled = true;
            this.cobBalkenBezeichnungA.Location = new System.Drawing.Point(305, 476);
            this.cobBalkenBezeichnungA.Name = "cobBalkenBezeichnungA";
            this.cobBalkenBezeichnungA.SelectedID = 0;
            this.cobBalkenBezeichnungA.Size = new System.Drawing.Size(134, 23);
            this.cobBalkenBezeichnungA.Tabelle = null;
            this.cobBalkenBezeichnungA.TabIndex = 503;
            this.cobBalkenBezeichnungA.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBalkenBezeichnungB
            // 
            this.cobBalkenBezeichnungB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBalkenBezeichnungB.DropDownWidth = 250;
            this.cobBalkenBezeichnungB.FormattingEnabled = true;
            this.cobBalkenBezeichnungB.Location = new System.Drawing.Point(456, 476);
            this.cobBalkenBezeichnungB.Name = "cobBalkenBezeichnungB";
            this.cobBalkenBezeichnungB.SelectedID = 0;
            this.cobBalkenBezeichnungB.Size = new System.Drawing.Size(134, 23);
            this.cobBalkenBezeichnungB.Tabelle = null;
            this.cobBalkenBezeichnungB.TabIndex = 502;
            this.cobBalkenBezeichnungB.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cobBalkenBezeichnungC
            // 
            this.cobBalkenBezeichnungC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobBalkenBezeichnungC.DropDownWidth = 250;
            this.cobBalkenBezeichnungC.FormattingEnabled = true;
            this.cobBalkenBezeichnungC.Location = new System.Drawing.Point(607, 476);
            this.cobBalkenBezeichnungC.Name = "cobBalkenBezeichnungC";
            this.cobBalkenBezeichnungC.SelectedID = 0;
            this.cobBalkenBezeichnungC.Size = new System.Drawing.Size(134, 23);
            this.cobBalkenBezeichnungC.Tabelle = null;
            this.cobBalkenBezeichnungC.TabIndex = 501;
            this.cobBalkenBezeichnungC.SelectedIndexChanged += new System.EventHandler(this.ValueChanged);
            // 
            // zephirLabel19
            // 
            this.zephirLabel19.AutoSize = true;
            this.zephirLabel19.Location = new System.Drawing.Point(442, 174);
            this.zephirLabel19.Name = "zephirLabel19";
            this.zephirLabel19.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel19.TabIndex = 504;
            this.zephirLabel19.Text = "•";
            this.zephirLabel19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel20
            // 
            this.zephirLabel20.AutoSize = true;
            this.zephirLabel20.Location = new System.Drawing.Point(442, 203);
            this.zephirLabel20.Name = "zephirLabel20";
            this.zephirLabel20.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel20.TabIndex = 509;
            this.zephirLabel20.Text = "•";
            this.zephirLabel20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel21
            // 
            this.zephirLabel21.AutoSize = true;
            this.zephirLabel21.Location = new System.Drawing.Point(442, 232);
            this.zephirLabel21.Name = "zephirLabel21";
            this.zephirLabel21.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel21.TabIndex = 510;
            this.zephirLabel21.Text = "•";
            this.zephirLabel21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel22
            // 
            this.zephirLabel22.AutoSize = true;
            this.zephirLabel22.Location = new System.Drawing.Point(593, 232);
            this.zephirLabel22.Name = "zephirLabel22";
            this.zephirLabel22.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel22.TabIndex = 513;
            this.zephirLabel22.Text = "•";
            this.zephirLabel22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel23
            // 
            this.zephirLabel23.AutoSize = true;
            this.zephirLabel23.Location = new System.Drawing.Point(593, 203);
            this.zephirLabel23.Name = "zephirLabel23";
            this.zephirLabel23.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel23.TabIndex = 512;
            this.zephirLabel23.Text = "•";
            this.zephirLabel23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel24
            // 
            this.zephirLabel24.AutoSize = true;
            this.zephirLabel24.Location = new System.Drawing.Point(593, 174);
            this.zephirLabel24.Name = "zephirLabel24";
            this.zephirLabel24.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel24.TabIndex = 511;
            this.zephirLabel24.Text = "•";
            this.zephirLabel24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel25
            // 
            this.zephirLabel25.AutoSize = true;
            this.zephirLabel25.Location = new System.Drawing.Point(593, 479);
            this.zephirLabel25.Name = "zephirLabel25";
            this.zephirLabel25.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel25.TabIndex = 515;
            this.zephirLabel25.Text = "•";
            this.zephirLabel25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel26
            // 
            this.zephirLabel26.AutoSize = true;
            this.zephirLabel26.Location = new System.Drawing.Point(442, 479);
            this.zephirLabel26.Name = "zephirLabel26";
            this.zephirLabel26.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel26.TabIndex = 514;
            this.zephirLabel26.Text = "•";
            this.zephirLabel26.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel27
            // 
            this.zephirLabel27.AutoSize = true;
            this.zephirLabel27.Location = new System.Drawing.Point(593, 116);
            this.zephirLabel27.Name = "zephirLabel27";
            this.zephirLabel27.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel27.TabIndex = 517;
            this.zephirLabel27.Text = "•";
            this.zephirLabel27.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel28
            // 
            this.zephirLabel28.AutoSize = true;
            this.zephirLabel28.Location = new System.Drawing.Point(442, 116);
            this.zephirLabel28.Name = "zephirLabel28";
            this.zephirLabel28.Size = new System.Drawing.Size(11, 15);
            this.zephirLabel28.TabIndex = 516;
            this.zephirLabel28.Text = "•";
            this.zephirLabel28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel33
            // 
            this.zephirLabel33.Location = new System.Drawing.Point(129, 447);
            this.zephirLabel33.Name = "zephirLabel33";
            this.zephirLabel33.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel33.TabIndex = 525;
            this.zephirLabel33.Text = "Farbe";
            this.zephirLabel33.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zephirLabel17
            // 
            this.zephirLabel17.Location = new System.Drawing.Point(129, 476);
            this.zephirLabel17.Name = "zephirLabel17";
            this.zephirLabel17.Size = new System.Drawing.Size(170, 23);
            this.zephirLabel17.TabIndex = 527;
            this.zephirLabel17.Text = "Bezeichnung";
            this.zephirLabel17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DimensionEinstellungenDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(775, 588);
            this.Controls.Add(this.zephirLabel17);
            this.Controls.Add(this.zephirLabel33);
            this.Controls.Add(this.zephirLabel27);
            this.Controls.Add(this.zephirLabel28);
            this.Controls.Add(this.zephirLabel25);
            this.Controls.Add(this.zephirLabel26);
            this.Controls.Add(this.zephirLabel22);
            this.Controls.Add(this.zephirLabel23);
            this.Controls.Add(this.zephirLabel24);
            this.Controls.Add(this.zephirLabel21);
            this.Controls.Add(this.zephirLabel20);
            this.Controls.Add(this.cobBeschreibungUnten3);
            this.Controls.Add(this.cobBeschreibungUnten2);
            this.Controls.Add(this.cobBeschreibungUnten1);
            this.Controls.Add(this.zephirLabel6);
            this.Controls.Add(this.cobBalkenBezeichnungC);
            this.Controls.Add(this.cobBeschreibungZeile3);
            this.Controls.Add(this.cobBeschreibungOben3);
            this.Controls.Add(this.cobBalkenBezeichnungB);
            this.Controls.Add(this.cobBeschreibungZeile2);
            this.Controls.Add(this.cobBeschreibungOben2);
            this.Controls.Add(this.cobBalkenBezeichnungA);
            this.Controls.Add(this.cobBeschreibungZeile1);
            this.Controls.Add(this.cobBeschreibungOben1);
            this.Controls.Add(this.zephirLabel19);
            this.Controls.Add(this.zephirLabel14);
            this.Controls.Add(this.zephirLabel4);
            this.Controls.Add(this.cbLevelSortierungAbwärts);
            this.Controls.Add(this.cbZeilenSortierungAbwärts);
            this.Controls.Add(this.cbShowAusgeblendeteZeilen);
            this.Controls.Add(this.cbShowLeereZeilen);
            this.Controls.Add(this.cbAnsichtmodusVerfügbar);
            this.Controls.Add(this.zephirLabel5);
            this.Controls.Add(this.zephirLabel7);
            this.Controls.Add(this.zephirLabel11);
            this.Controls.Add(this.zephirLabel10);
            this.Controls.Add(this.zephirLabel9);
            this.Controls.Add(this.zephirLabel15);
            this.Controls.Add(this.nudKollisionVersatz);
            this.Controls.Add(this.zephirLabel12);
            this.Controls.Add(this.zephirLabel13);
            this.Controls.Add(this.nudLevelVersatz);
            this.Controls.Add(this.zephirLabel1);
            this.Controls.Add(this.zephirLabel3);
            this.Controls.Add(this.nudZeilenHöhe);
            this.Controls.Add(this.cobColorDimension);
            this.Controls.Add(this.cobLevelDimension);
            this.Controls.Add(this.cobZeilenDimension);
            this.Controls.Add(this.cobZeilenDimensionMain);
            this.Controls.Add(this.cobBeschreibungGruppe3);
            this.Controls.Add(this.cobBeschreibungGruppe2);
            this.Controls.Add(this.cobBeschreibungGruppe1);
            this.Controls.Add(this.zephirLabel2);
            this.Controls.Add(this.cobLevelSortierung);
            this.Controls.Add(this.cobZeilenSortierung);
            this.Controls.Add(this.zephirLabel8);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.FormSize = new System.Drawing.Size(791, 627);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "DimensionEinstellungenDialog";
            this.Text = "FLEX-Ansicht";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.zephirLabel8, 0);
            this.Controls.SetChildIndex(this.cobZeilenSortierung, 0);
            this.Controls.SetChildIndex(this.cobLevelSortierung, 0);
            this.Controls.SetChildIndex(this.zephirLabel2, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungGruppe1, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungGruppe2, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungGruppe3, 0);
            this.Controls.SetChildIndex(this.cobZeilenDimensionMain, 0);
            this.Controls.SetChildIndex(this.cobZeilenDimension, 0);
            this.Controls.SetChildIndex(this.cobLevelDimension, 0);
            this.Controls.SetChildIndex(this.cobColorDimension, 0);
            this.Controls.SetChildIndex(this.nudZeilenHöhe, 0);
            this.Controls.SetChildIndex(this.zephirLabel3, 0);
            this.Controls.SetChildIndex(this.zephirLabel1, 0);
            this.Controls.SetChildIndex(this.nudLevelVersatz, 0);
            this.Controls.SetChildIndex(this.zephirLabel13, 0);
            this.Controls.SetChildIndex(this.zephirLabel12, 0);
            this.Controls.SetChildIndex(this.nudKollisionVersatz, 0);
            this.Controls.SetChildIndex(this.zephirLabel15, 0);
            this.Controls.SetChildIndex(this.zephirLabel9, 0);
            this.Controls.SetChildIndex(this.zephirLabel10, 0);
            this.Controls.SetChildIndex(this.zephirLabel11, 0);
            this.Controls.SetChildIndex(this.zephirLabel7, 0);
            this.Controls.SetChildIndex(this.zephirLabel5, 0);
            this.Controls.SetChildIndex(this.cbAnsichtmodusVerfügbar, 0);
            this.Controls.SetChildIndex(this.cbShowLeereZeilen, 0);
            this.Controls.SetChildIndex(this.cbShowAusgeblendeteZeilen, 0);
            this.Controls.SetChildIndex(this.cbZeilenSortierungAbwärts, 0);
            this.Controls.SetChildIndex(this.cbLevelSortierungAbwärts, 0);
            this.Controls.SetChildIndex(this.zephirLabel4, 0);
            this.Controls.SetChildIndex(this.zephirLabel14, 0);
            this.Controls.SetChildIndex(this.zephirLabel19, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungOben1, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungZeile1, 0);
            this.Controls.SetChildIndex(this.cobBalkenBezeichnungA, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungOben2, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungZeile2, 0);
            this.Controls.SetChildIndex(this.cobBalkenBezeichnungB, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungOben3, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungZeile3, 0);
            this.Controls.SetChildIndex(this.cobBalkenBezeichnungC, 0);
            this.Controls.SetChildIndex(this.zephirLabel6, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungUnten1, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungUnten2, 0);
            this.Controls.SetChildIndex(this.cobBeschreibungUnten3, 0);
            this.Controls.SetChildIndex(this.zephirLabel20, 0);
            this.Controls.SetChildIndex(this.zephirLabel21, 0);
            this.Controls.SetChildIndex(this.zephirLabel24, 0);
            this.Controls.SetChildIndex(this.zephirLabel23, 0);
            this.Controls.SetChildIndex(this.zephirLabel22, 0);
            this.Controls.SetChildIndex(this.zephirLabel26, 0);
            this.Controls.SetChildIndex(this.zephirLabel25, 0);
            this.Controls.SetChildIndex(this.zephirLabel28, 0);
            this.Controls.SetChildIndex(this.zephirLabel27, 0);
            this.Controls.SetChildIndex(this.zephirLabel33, 0);
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.Controls.SetChildIndex(this.zephirLabel17, 0);
            this.buttonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudKollisionVersatz)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLevelVersatz)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudZeilenHöhe)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ZephirLabel zephirLabel5;
        private ZephirLabel zephirLabel7;
        private ZephirLabel zephirLabel11;
        private ZephirLabel zephirLabel10;
        private ZephirLabel zephirLabel9;
        private ZephirLabel zephirLabel15;
        private ZephirNumericUpDown nudKollisionVersatz;
        private ZephirLabel zephirLabel12;
        private ZephirLabel zephirLabel13;
        private ZephirNumericUpDown nudLevelVersatz;
        private ZephirLabel zephirLabel1;
        private ZephirLabel zephirLabel3;
        private ZephirNumericUpDown nudZeilenHöhe;
        private ZephirComboBox cobColorDimension;
        private ZephirComboBox cobLevelDimension;
        private ZephirComboBox cobZeilenDimension;
        private ZephirComboBox cobZeilenDimensionMain;
        private ZephirComboBox cobBeschreibungGruppe1;
        private ZephirLabel zephirLabel2;
        private ZephirComboBox cobLevelSortierung;
        private ZephirComboBox cobZeilenSortierung;
        private ZephirLabel zephirLabel8;
        private Panel panel1;
        private ZephirCheckBox cbAnsichtmodusVerfügbar;
        private ZephirCheckBox cbShowLeereZeilen;
        private ZephirCheckBox cbShowAusgeblendeteZeilen;
        private ZephirComboBox cobBeschreibungGruppe2;
        private ZephirComboBox cobBeschreibungGruppe3;
        private ZephirComboBox cobBeschreibungOben3;
        private ZephirComboBox cobBeschreibungOben2;
        private ZephirComboBox cobBeschreibungOben1;
        private ZephirLabel zephirLabel4;
        private ZephirComboBox cobBeschreibungUnten3;
        private ZephirComboBox cobBeschreibungUnten2;
        private ZephirComboBox cobBeschreibungUnten1;
        private ZephirLabel zephirLabel6;
        private ZephirCheckBox cbZeilenSortierungAbwärts;
        private ZephirCheckBox cbLevelSortierungAbwärts;
        private ZephirLabel zephirLabel14;
        private ZephirComboBox cobBeschreibungZeile1;
        private ZephirComboBox cobBeschreibungZeile2;
        private ZephirComboBox cobBeschreibungZeile3;
        private ZephirComboBox cobBalkenBezeichnungA;
        private ZephirComboBox cobBalkenBezeichnungB;
        private ZephirComboBox cobBalkenBezeichnungC;
        private ZephirLabel zephirLabel19;
        private ZephirLabel zephirLabel20;
        private ZephirLabel zephirLabel21;
        private ZephirLabel zephirLabel22;
        private ZephirLabel zephirLabel23;
        private ZephirLabel zephirLabel24;
        private ZephirLabel zephirLabel25;
        private ZephirLabel zephirLabel26;
        private ZephirLabel zephirLabel27;
        private ZephirLabel zephirLabel28;
        private ZephirLabel zephirLabel33;
        private ZephirLabel zephirLabel17;
    }
}
