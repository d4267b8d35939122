namespace FormularModul
{
	partial class SchnelldruckEinrichtung
	{
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SchnelldruckEinrichtung));
			this.gbMain = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.itbKopien = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
			this.ckbSortieren = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
			this.label9 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.zcbDuplex = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label7 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.cbPrinters = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.cbCustomFormat = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
			this.lbCustomFormat = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.gbCustomFormat = new System.Windows.Forms.GroupBox();
			this.gbAusrichtung = new System.Windows.Forms.GroupBox();
			this.label5 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.rbQuerfmt = new System.Windows.Forms.RadioButton();
			this.rbHochfmt = new System.Windows.Forms.RadioButton();
			this.gbRänder = new System.Windows.Forms.GroupBox();
			this.dtbUnten = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.dtbRechts = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.dtbOben = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.dtbLinks = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.label16 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label17 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label18 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label19 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.gbPaper = new System.Windows.Forms.GroupBox();
			this.label10 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label15 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.comboPaperSize = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.comboPaperSource = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.cbFormTyp = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.label8 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.userPicker = new WindowsControlLibrary.Benutzerverwaltung.UserPicker();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.ucSchnellDruck = new SchnelldruckSuchPanel();
			this.formularPicker = new Forms.Basis.Formulare.FormularPicker();
			this.panelDetails.SuspendLayout();
			this.splitterDetails.SuspendLayout();
			this.buttonpanel.SuspendLayout();
			this.gbMain.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.gbCustomFormat.SuspendLayout();
			this.gbAusrichtung.SuspendLayout();
			this.gbRänder.SuspendLayout();
			this.gbPaper.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// panelDetails
			// 
			this.panelDetails.Controls.Add(this.gbMain);
			this.panelDetails.Location = new System.Drawing.Point(376, 45);
			this.panelDetails.Size = new System.Drawing.Size(632, 684);
			// 
			// splitterDetails
			// 
			this.splitterDetails.Location = new System.Drawing.Point(355, 45);
			this.splitterDetails.MinExtra = 355;
			this.splitterDetails.MinSize = 632;
			this.splitterDetails.Size = new System.Drawing.Size(21, 684);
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
			this.imageList.Images.SetKeyName(15, "");
			this.imageList.Images.SetKeyName(16, "");
			this.imageList.Images.SetKeyName(17, "");
			this.imageList.Images.SetKeyName(18, "");
			this.imageList.Images.SetKeyName(19, "");
			this.imageList.Images.SetKeyName(20, "");
			// 
			// buttonpanel
			// 
			this.buttonpanel.Location = new System.Drawing.Point(0, 692);
			this.buttonpanel.Size = new System.Drawing.Size(355, 37);
			// 
			// gbMain
			// 
			this.gbMain.Controls.Add(this.groupBox4);
			this.gbMain.Controls.Add(this.cbCustomFormat);
			this.gbMain.Controls.Add(this.lbCustomFormat);
			this.gbMain.Controls.Add(this.gbCustomFormat);
			this.gbMain.Controls.Add(this.gbPaper);
			this.gbMain.Controls.Add(this.cbFormTyp);
			this.gbMain.Controls.Add(this.label8);
			this.gbMain.Controls.Add(this.label2);
			this.gbMain.Controls.Add(this.label1);
			this.gbMain.Controls.Add(this.userPicker);
			this.gbMain.Controls.Add(this.formularPicker);
			this.gbMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbMain.Location = new System.Drawing.Point(0, 0);
			this.gbMain.Name = "gbMain";
			this.gbMain.Size = new System.Drawing.Size(632, 684);
			this.gbMain.TabIndex = 47;
			this.gbMain.TabStop = false;
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.itbKopien);
			this.groupBox4.Controls.Add(this.ckbSortieren);
			this.groupBox4.Controls.Add(this.label9);
			this.groupBox4.Controls.Add(this.zcbDuplex);
			this.groupBox4.Controls.Add(this.label3);
			this.groupBox4.Controls.Add(this.label7);
			this.groupBox4.Controls.Add(this.cbPrinters);
			this.groupBox4.Location = new System.Drawing.Point(16, 104);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(428, 120);
			this.groupBox4.TabIndex = 54;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = " Drucker";
			// 
			// itbKopien
			// 
			this.itbKopien.ForeColor = System.Drawing.SystemColors.ControlText;
			this.itbKopien.Location = new System.Drawing.Point(88, 88);
			this.itbKopien.MaxLength = 3;
			this.itbKopien.MaxValue = 999;
			this.itbKopien.MinValue = 1;
			this.itbKopien.Name = "itbKopien";
			this.itbKopien.Protected = true;
			this.itbKopien.ReadOnly = true;
			this.itbKopien.Size = new System.Drawing.Size(40, 21);
			this.itbKopien.TabIndex = 17;
			this.itbKopien.TabStop = false;
			// 
			// ckbSortieren
			// 
			this.ckbSortieren.Location = new System.Drawing.Point(184, 89);
			this.ckbSortieren.Name = "ckbSortieren";
			this.ckbSortieren.Protected = true;
			this.ckbSortieren.ProtectedHelperMessage = null;
			this.ckbSortieren.Size = new System.Drawing.Size(232, 20);
			this.ckbSortieren.TabIndex = 16;
			this.ckbSortieren.TabStop = false;
			this.ckbSortieren.Text = "Sortieren";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 88);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(74, 20);
			this.label9.TabIndex = 14;
			this.label9.Text = "Kopien";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// zcbDuplex
			// 
			this.zcbDuplex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.zcbDuplex.ForeColor = System.Drawing.SystemColors.ControlText;
			this.zcbDuplex.Location = new System.Drawing.Point(88, 56);
			this.zcbDuplex.Name = "zcbDuplex";
			this.zcbDuplex.Protected = true;
			this.zcbDuplex.SelectedID = 0;
			this.zcbDuplex.Size = new System.Drawing.Size(109, 23);
			this.zcbDuplex.TabIndex = 13;
			this.zcbDuplex.TabStop = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(74, 21);
			this.label3.TabIndex = 12;
			this.label3.Text = "Duplex";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(74, 21);
			this.label7.TabIndex = 5;
			this.label7.Text = "Name";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbPrinters
			// 
			this.cbPrinters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPrinters.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbPrinters.Location = new System.Drawing.Point(88, 24);
			this.cbPrinters.Name = "cbPrinters";
			this.cbPrinters.Protected = true;
			this.cbPrinters.SelectedID = 0;
			this.cbPrinters.Size = new System.Drawing.Size(329, 23);
			this.cbPrinters.Sorted = true;
			this.cbPrinters.TabIndex = 4;
			this.cbPrinters.TabStop = false;
			this.cbPrinters.SelectedIndexChanged += new System.EventHandler(this.cbPrinters_SelectedIndexChanged);
			// 
			// cbCustomFormat
			// 
			this.cbCustomFormat.Location = new System.Drawing.Point(34, 364);
			this.cbCustomFormat.Name = "cbCustomFormat";
			this.cbCustomFormat.Protected = true;
			this.cbCustomFormat.ProtectedHelperMessage = null;
			this.cbCustomFormat.Size = new System.Drawing.Size(398, 24);
			this.cbCustomFormat.TabIndex = 51;
			this.cbCustomFormat.TabStop = false;
			this.cbCustomFormat.Text = "Benutzerformat";
			this.cbCustomFormat.CheckedChanged += new System.EventHandler(this.cbCustomFormat_CheckedChanged);
			// 
			// lbCustomFormat
			// 
			this.lbCustomFormat.AutoSize = true;
			this.lbCustomFormat.Location = new System.Drawing.Point(32, 336);
			this.lbCustomFormat.Name = "lbCustomFormat";
			this.lbCustomFormat.Size = new System.Drawing.Size(90, 15);
			this.lbCustomFormat.TabIndex = 53;
			this.lbCustomFormat.Text = "Benutzerformat";
			this.lbCustomFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gbCustomFormat
			// 
			this.gbCustomFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.gbCustomFormat.Controls.Add(this.gbAusrichtung);
			this.gbCustomFormat.Controls.Add(this.gbRänder);
			this.gbCustomFormat.Location = new System.Drawing.Point(16, 336);
			this.gbCustomFormat.Name = "gbCustomFormat";
			this.gbCustomFormat.Size = new System.Drawing.Size(428, 166);
			this.gbCustomFormat.TabIndex = 52;
			this.gbCustomFormat.TabStop = false;
			// 
			// gbAusrichtung
			// 
			this.gbAusrichtung.Controls.Add(this.label5);
			this.gbAusrichtung.Controls.Add(this.label4);
			this.gbAusrichtung.Controls.Add(this.rbQuerfmt);
			this.gbAusrichtung.Controls.Add(this.rbHochfmt);
			this.gbAusrichtung.Location = new System.Drawing.Point(8, 57);
			this.gbAusrichtung.Name = "gbAusrichtung";
			this.gbAusrichtung.Size = new System.Drawing.Size(121, 88);
			this.gbAusrichtung.TabIndex = 5;
			this.gbAusrichtung.TabStop = false;
			this.gbAusrichtung.Text = " Ausrichtung";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(30, 56);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(85, 20);
			this.label5.TabIndex = 3;
			this.label5.Text = "Querformat";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(30, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(85, 20);
			this.label4.TabIndex = 2;
			this.label4.Text = "Hochformat";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rbQuerfmt
			// 
			this.rbQuerfmt.Enabled = false;
			this.rbQuerfmt.Location = new System.Drawing.Point(12, 56);
			this.rbQuerfmt.Name = "rbQuerfmt";
			this.rbQuerfmt.Size = new System.Drawing.Size(16, 22);
			this.rbQuerfmt.TabIndex = 1;
			this.rbQuerfmt.CheckedChanged += new System.EventHandler(this.rbHochfmt_CheckedChanged);
			// 
			// rbHochfmt
			// 
			this.rbHochfmt.Checked = true;
			this.rbHochfmt.Enabled = false;
			this.rbHochfmt.Location = new System.Drawing.Point(12, 24);
			this.rbHochfmt.Name = "rbHochfmt";
			this.rbHochfmt.Size = new System.Drawing.Size(16, 22);
			this.rbHochfmt.TabIndex = 0;
			this.rbHochfmt.TabStop = true;
			this.rbHochfmt.CheckedChanged += new System.EventHandler(this.rbHochfmt_CheckedChanged);
			// 
			// gbRänder
			// 
			this.gbRänder.AutoSize = true;
			this.gbRänder.Controls.Add(this.dtbUnten);
			this.gbRänder.Controls.Add(this.dtbRechts);
			this.gbRänder.Controls.Add(this.dtbOben);
			this.gbRänder.Controls.Add(this.dtbLinks);
			this.gbRänder.Controls.Add(this.label16);
			this.gbRänder.Controls.Add(this.label17);
			this.gbRänder.Controls.Add(this.label18);
			this.gbRänder.Controls.Add(this.label19);
			this.gbRänder.Location = new System.Drawing.Point(135, 57);
			this.gbRänder.Name = "gbRänder";
			this.gbRänder.Size = new System.Drawing.Size(287, 97);
			this.gbRänder.TabIndex = 6;
			this.gbRänder.TabStop = false;
			this.gbRänder.Text = " Ränder (mm)";
			// 
			// dtbUnten
			// 
			this.dtbUnten.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbUnten.Format = "F1";
			this.dtbUnten.Location = new System.Drawing.Point(217, 56);
			this.dtbUnten.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            65536});
			this.dtbUnten.MinValue = new decimal(new int[] {
            9999,
            0,
            0,
            -2147418112});
			this.dtbUnten.Name = "dtbUnten";
			this.dtbUnten.Protected = true;
			this.dtbUnten.ReadOnly = true;
			this.dtbUnten.Size = new System.Drawing.Size(64, 21);
			this.dtbUnten.TabIndex = 3;
			this.dtbUnten.TabStop = false;
			this.dtbUnten.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
			// 
			// dtbRechts
			// 
			this.dtbRechts.BackColor = System.Drawing.Color.Beige;
			this.dtbRechts.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbRechts.Format = "F1";
			this.dtbRechts.Location = new System.Drawing.Point(217, 24);
			this.dtbRechts.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            65536});
			this.dtbRechts.MinValue = new decimal(new int[] {
            9999,
            0,
            0,
            -2147418112});
			this.dtbRechts.Name = "dtbRechts";
			this.dtbRechts.Protected = true;
			this.dtbRechts.ReadOnly = true;
			this.dtbRechts.Size = new System.Drawing.Size(64, 21);
			this.dtbRechts.TabIndex = 1;
			this.dtbRechts.TabStop = false;
			this.dtbRechts.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
			// 
			// dtbOben
			// 
			this.dtbOben.BackColor = System.Drawing.Color.Beige;
			this.dtbOben.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbOben.Format = "F1";
			this.dtbOben.Location = new System.Drawing.Point(68, 56);
			this.dtbOben.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            65536});
			this.dtbOben.MinValue = new decimal(new int[] {
            9999,
            0,
            0,
            -2147418112});
			this.dtbOben.Name = "dtbOben";
			this.dtbOben.Protected = true;
			this.dtbOben.ReadOnly = true;
			this.dtbOben.Size = new System.Drawing.Size(64, 21);
			this.dtbOben.TabIndex = 2;
			this.dtbOben.TabStop = false;
			this.dtbOben.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
			// 
			// dtbLinks
			// 
			this.dtbLinks.BackColor = System.Drawing.Color.Beige;
			this.dtbLinks.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbLinks.Format = "F1";
			this.dtbLinks.Location = new System.Drawing.Point(68, 24);
			this.dtbLinks.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            65536});
			this.dtbLinks.MinValue = new decimal(new int[] {
            9999,
            0,
            0,
            -2147418112});
			this.dtbLinks.Name = "dtbLinks";
			this.dtbLinks.Protected = true;
			this.dtbLinks.ReadOnly = true;
			this.dtbLinks.Size = new System.Drawing.Size(64, 21);
			this.dtbLinks.TabIndex = 0;
			this.dtbLinks.TabStop = false;
			this.dtbLinks.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(152, 56);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(62, 20);
			this.label16.TabIndex = 6;
			this.label16.Text = "Unten";
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(152, 24);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(62, 20);
			this.label17.TabIndex = 4;
			this.label17.Text = "Rechts";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(9, 56);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(53, 20);
			this.label18.TabIndex = 2;
			this.label18.Text = "Oben";
			this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(6, 24);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(56, 20);
			this.label19.TabIndex = 0;
			this.label19.Text = "Links";
			this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// gbPaper
			// 
			this.gbPaper.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.gbPaper.Controls.Add(this.label10);
			this.gbPaper.Controls.Add(this.label15);
			this.gbPaper.Controls.Add(this.comboPaperSize);
			this.gbPaper.Controls.Add(this.comboPaperSource);
			this.gbPaper.Location = new System.Drawing.Point(16, 232);
			this.gbPaper.Name = "gbPaper";
			this.gbPaper.Size = new System.Drawing.Size(428, 96);
			this.gbPaper.TabIndex = 50;
			this.gbPaper.TabStop = false;
			this.gbPaper.Text = " Papier";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 56);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(74, 21);
			this.label10.TabIndex = 4;
			this.label10.Text = "Quelle";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(8, 24);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(74, 21);
			this.label15.TabIndex = 3;
			this.label15.Text = "Größe";
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboPaperSize
			// 
			this.comboPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboPaperSize.ForeColor = System.Drawing.SystemColors.ControlText;
			this.comboPaperSize.Location = new System.Drawing.Point(88, 24);
			this.comboPaperSize.Name = "comboPaperSize";
			this.comboPaperSize.Protected = true;
			this.comboPaperSize.SelectedID = 0;
			this.comboPaperSize.Size = new System.Drawing.Size(329, 23);
			this.comboPaperSize.Sorted = true;
			this.comboPaperSize.TabIndex = 0;
			this.comboPaperSize.TabStop = false;
			// 
			// comboPaperSource
			// 
			this.comboPaperSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboPaperSource.ForeColor = System.Drawing.SystemColors.ControlText;
			this.comboPaperSource.Location = new System.Drawing.Point(88, 56);
			this.comboPaperSource.Name = "comboPaperSource";
			this.comboPaperSource.Protected = true;
			this.comboPaperSource.SelectedID = 0;
			this.comboPaperSource.Size = new System.Drawing.Size(329, 23);
			this.comboPaperSource.Sorted = true;
			this.comboPaperSource.TabIndex = 1;
			this.comboPaperSource.TabStop = false;
			// 
			// cbFormTyp
			// 
			this.cbFormTyp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFormTyp.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbFormTyp.Location = new System.Drawing.Point(104, 41);
			this.cbFormTyp.Name = "cbFormTyp";
			this.cbFormTyp.Protected = true;
			this.cbFormTyp.SelectedID = 0;
			this.cbFormTyp.Size = new System.Drawing.Size(329, 23);
			this.cbFormTyp.TabIndex = 49;
			this.cbFormTyp.TabStop = false;
			this.cbFormTyp.SelectedIndexChanged += new System.EventHandler(this.cbFormTyp_SelectedIndexChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(24, 42);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(74, 21);
			this.label8.TabIndex = 48;
			this.label8.Text = "Typ";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 67);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(74, 21);
			this.label2.TabIndex = 22;
			this.label2.Text = "Benutzer";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(74, 21);
			this.label1.TabIndex = 21;
			this.label1.Text = "Formular";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// userPicker
			// 
			this.userPicker.Location = new System.Drawing.Point(104, 67);
			this.userPicker.Name = "userPicker";
			this.userPicker.PersonalKompatibilität = false;
			this.userPicker.Protected = true;
			this.userPicker.Size = new System.Drawing.Size(329, 21);
			this.userPicker.TabIndex = 20;
			this.userPicker.TabStop = false;
			this.userPicker.ContentChanged += new System.EventHandler(this.userPicker_ContentChanged);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// ucSchnellDruck
			// 
			this.ucSchnellDruck.AutomatischeSuche = true;
			this.ucSchnellDruck.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucSchnellDruck.Location = new System.Drawing.Point(0, 45);
			this.ucSchnellDruck.Name = "ucSchnellDruck";
			this.ucSchnellDruck.ProtectedSperre = true;
			this.ucSchnellDruck.Size = new System.Drawing.Size(355, 647);
			this.ucSchnellDruck.SucheBeimStart = true;
			this.ucSchnellDruck.TabIndex = 48;
			// 
			// formularPicker
			// 
			this.formularPicker.FormularFilter = Daten.Basis.Formulare.SqlWhere.None;
			this.formularPicker.FormularID = 0;
			this.formularPicker.Location = new System.Drawing.Point(104, 17);
			this.formularPicker.Name = "formularPicker";
			this.formularPicker.Protected = true;
			this.formularPicker.Size = new System.Drawing.Size(329, 21);
			this.formularPicker.TabIndex = 19;
			this.formularPicker.TabStop = false;
			this.formularPicker.ContentChanged += new System.EventHandler(this.formularPicker_ContentChanged);
			// 
			// SchnelldruckEinrichtung
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.ClientSize = new System.Drawing.Size(1008, 729);
			this.Controls.Add(this.ucSchnellDruck);
			this.Name = "SchnelldruckEinrichtung";
			this.Text = "Schnelldruck Einrichtung";
			this.Controls.SetChildIndex(this.panelDetails, 0);
			this.Controls.SetChildIndex(this.splitterDetails, 0);
			this.Controls.SetChildIndex(this.buttonpanel, 0);
			this.Controls.SetChildIndex(this.ucSchnellDruck, 0);
			this.panelDetails.ResumeLayout(false);
			this.splitterDetails.ResumeLayout(false);
			this.buttonpanel.ResumeLayout(false);
			this.gbMain.ResumeLayout(false);
			this.gbMain.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.gbCustomFormat.ResumeLayout(false);
			this.gbCustomFormat.PerformLayout();
			this.gbAusrichtung.ResumeLayout(false);
			this.gbRänder.ResumeLayout(false);
			this.gbRänder.PerformLayout();
			this.gbPaper.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private Forms.Basis.Formulare.FormularPicker formularPicker;
		private WindowsControlLibrary.Benutzerverwaltung.UserPicker userPicker;
		private WindowsControlLibrary.BaseControls.ZephirLabel label1;
		private WindowsControlLibrary.BaseControls.ZephirLabel label2;
		private SchnelldruckSuchPanel ucSchnellDruck;
		private WindowsControlLibrary.BaseControls.ZephirLabel label8;
		private WindowsControlLibrary.BaseControls.ZephirComboBox cbFormTyp;
		private WindowsControlLibrary.BaseControls.ZephirLabel label10;
		private WindowsControlLibrary.BaseControls.ZephirLabel label15;
		private WindowsControlLibrary.BaseControls.ZephirComboBox comboPaperSize;
		private WindowsControlLibrary.BaseControls.ZephirComboBox comboPaperSource;
		internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbCustomFormat;
		private WindowsControlLibrary.BaseControls.ZephirLabel lbCustomFormat;
		private System.Windows.Forms.GroupBox gbCustomFormat;
		internal WindowsControlLibrary.SpecialControls.DecimalTextBox dtbUnten;
		internal WindowsControlLibrary.SpecialControls.DecimalTextBox dtbRechts;
		internal WindowsControlLibrary.SpecialControls.DecimalTextBox dtbOben;
		internal WindowsControlLibrary.SpecialControls.DecimalTextBox dtbLinks;
		private WindowsControlLibrary.BaseControls.ZephirLabel label16;
		private WindowsControlLibrary.BaseControls.ZephirLabel label17;
		private WindowsControlLibrary.BaseControls.ZephirLabel label18;
		private WindowsControlLibrary.BaseControls.ZephirLabel label19;
		private System.Windows.Forms.RadioButton rbQuerfmt;
		private System.Windows.Forms.RadioButton rbHochfmt;
		private System.Windows.Forms.GroupBox groupBox4;
		internal WindowsControlLibrary.BaseControls.ZephirCheckBox ckbSortieren;
		private WindowsControlLibrary.BaseControls.ZephirLabel label9;
		private WindowsControlLibrary.BaseControls.ZephirComboBox zcbDuplex;
		private WindowsControlLibrary.BaseControls.ZephirLabel label3;
		private WindowsControlLibrary.BaseControls.ZephirLabel label7;
		private WindowsControlLibrary.BaseControls.ZephirComboBox cbPrinters;
		private WindowsControlLibrary.SpecialControls.IntegerTextBox itbKopien;
		private System.Windows.Forms.GroupBox gbPaper;
		private System.Windows.Forms.GroupBox gbAusrichtung;
		private System.Windows.Forms.GroupBox gbRänder;
		private System.Windows.Forms.GroupBox gbMain;
		private WindowsControlLibrary.BaseControls.ZephirLabel label4;
		private WindowsControlLibrary.BaseControls.ZephirLabel label5;
		private System.Windows.Forms.ErrorProvider errorProvider1;
	}
}
