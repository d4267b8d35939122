using WindowsControlLibrary.BaseControls;

namespace WindowsControlLibrary.SpecialControls.Einheiten {
	partial class EinheitenEditDialog {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (EinheitenEditDialog));
			lbZurStandardEinheit = new ZephirLabel();
			cbStandardeinheit = new ZephirCheckBox();
			cobKategorie = new ZephirComboBox();
			label9 = new ZephirLabel();
			tbFaktor = new SpecialControls.DecimalTextBox();
			textFaktor = new ZephirLabel();
			ucEinheiten = new EinheitenSuchPanel();
			gb2 = new System.Windows.Forms.GroupBox();
			gbAlternativZeichen = new BaseControls.FocusableGroupBox();
			lvAlternativeinheitenzeichen = new SpecialControls.BaseEditableListView();
			chEinheitenzeichen = new System.Windows.Forms.ColumnHeader();
			tbCodeElektrRechnung = new ZephirTextBox();
			fenvitoLabel2 = new ZephirLabel();
			groupBox1 = new System.Windows.Forms.GroupBox();
			cbGesperrt = new ZephirCheckBox();
			cbSystemeinheit = new ZephirCheckBox();
			fenvitoLabel1 = new ZephirLabel();
			ucEinheitPanel = new EinheitPanel();
			lbUmrechnung = new ZephirLabel();
			tabControl = new FenvitoTabControl();
			tabPageEinheit = new System.Windows.Forms.TabPage();
			panelDetails.SuspendLayout();
			buttonpanel.SuspendLayout();
			gb2.SuspendLayout();
			gbAlternativZeichen.SuspendLayout();
			groupBox1.SuspendLayout();
			tabControl.SuspendLayout();
			tabPageEinheit.SuspendLayout();
			SuspendLayout();
			// 
			// panelDetails
			// 
			panelDetails.Controls.Add(tabControl);
			panelDetails.Location = new System.Drawing.Point(416, 45);
			panelDetails.Size = new System.Drawing.Size(592, 684);
			// 
			// splitterDetails
			// 
			splitterDetails.Location = new System.Drawing.Point(395, 45);
			splitterDetails.MinExtra = 395;
			splitterDetails.MinSize = 578;
			splitterDetails.Size = new System.Drawing.Size(21, 684);
			// 
			// imageList
			// 
			imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("imageList.ImageStream")));
			imageList.Images.SetKeyName(0, "");
			imageList.Images.SetKeyName(1, "");
			imageList.Images.SetKeyName(2, "");
			imageList.Images.SetKeyName(3, "");
			imageList.Images.SetKeyName(4, "");
			imageList.Images.SetKeyName(5, "");
			imageList.Images.SetKeyName(6, "");
			imageList.Images.SetKeyName(7, "");
			imageList.Images.SetKeyName(8, "");
			imageList.Images.SetKeyName(9, "");
			imageList.Images.SetKeyName(10, "");
			imageList.Images.SetKeyName(11, "");
			imageList.Images.SetKeyName(12, "");
			imageList.Images.SetKeyName(13, "");
			imageList.Images.SetKeyName(14, "");
			imageList.Images.SetKeyName(15, "Info2.gif");
			imageList.Images.SetKeyName(16, "");
			imageList.Images.SetKeyName(17, "");
			imageList.Images.SetKeyName(18, "Historie.gif");
			imageList.Images.SetKeyName(19, "reload.gif");
			imageList.Images.SetKeyName(20, "lkw2.gif");
			// 
			// buOK
			// 
			buOK.Location = new System.Drawing.Point(171, 6);
			buOK.TabIndex = 1;
			// 
			// buttonpanel
			// 
			buttonpanel.Location = new System.Drawing.Point(0, 692);
			buttonpanel.Size = new System.Drawing.Size(395, 37);
			// 
			// lbZurStandardEinheit
			// 
			lbZurStandardEinheit.Location = new System.Drawing.Point(388, 126);
			lbZurStandardEinheit.Name = "lbZurStandardEinheit";
			lbZurStandardEinheit.Size = new System.Drawing.Size(150, 21);
			lbZurStandardEinheit.TabIndex = 97;
			lbZurStandardEinheit.Text = "zur Standardeinheit";
			lbZurStandardEinheit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbStandardeinheit
			// 
			cbStandardeinheit.Location = new System.Drawing.Point(16, 22);
			cbStandardeinheit.Name = "cbStandardeinheit";
			cbStandardeinheit.Protected = true;
			cbStandardeinheit.ProtectedHelperMessage = null;
			cbStandardeinheit.ProtectedSperre = true;
			cbStandardeinheit.Size = new System.Drawing.Size(152, 18);
			cbStandardeinheit.TabIndex = 94;
			cbStandardeinheit.TabStop = false;
			cbStandardeinheit.Text = "Standardeinheit";
			cbStandardeinheit.CheckedChanged += cbStandardeinheit_CheckedChanged;
			// 
			// cobKategorie
			// 
			cobKategorie.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cobKategorie.ForeColor = System.Drawing.SystemColors.ControlText;
			cobKategorie.Location = new System.Drawing.Point(170, 190);
			cobKategorie.Name = "cobKategorie";
			cobKategorie.Protected = true;
			cobKategorie.ProtectedSperre = true;
			cobKategorie.SelectedID = 0;
			cobKategorie.Size = new System.Drawing.Size(212, 23);
			cobKategorie.Tabelle = null;
			cobKategorie.TabIndex = 93;
			cobKategorie.TabStop = false;
			cobKategorie.SelectedIndexChanged += cobKategorie_SelectedIndexChanged;
			// 
			// label9
			// 
			label9.Location = new System.Drawing.Point(11, 190);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(114, 21);
			label9.TabIndex = 92;
			label9.Text = "Kategorie";
			label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbFaktor
			// 
			tbFaktor.ContextMenuReadOnly = false;
			tbFaktor.EnableProcessCmdKey = true;
			tbFaktor.FireDirtyOn = true;
			tbFaktor.ForeColor = System.Drawing.SystemColors.ControlText;
			tbFaktor.Format = "N28";
			tbFaktor.Location = new System.Drawing.Point(170, 126);
			tbFaktor.MaxValue = new decimal(new int[] {-1, -1, -1, 0});
			tbFaktor.MinValue = new decimal(new int[] {1, 0, 0, 1835008});
			tbFaktor.Name = "tbFaktor";
			tbFaktor.Protected = true;
			tbFaktor.ProtectedSperre = true;
			tbFaktor.ReadOnly = true;
			tbFaktor.Size = new System.Drawing.Size(212, 21);
			tbFaktor.TabIndex = 13;
			tbFaktor.TabStop = false;
			tbFaktor.Value = new decimal(new int[] {1000000000, 0, 0, 589824});
			tbFaktor.TextChanged += tbFaktor_TextChanged;
			// 
			// textFaktor
			// 
			textFaktor.Location = new System.Drawing.Point(11, 126);
			textFaktor.Name = "textFaktor";
			textFaktor.Size = new System.Drawing.Size(123, 21);
			textFaktor.TabIndex = 12;
			textFaktor.Text = "Umrechnungsfaktor";
			textFaktor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ucEinheiten
			// 
			ucEinheiten.AutomatischeSuche = true;
			ucEinheiten.Dock = System.Windows.Forms.DockStyle.Fill;
			ucEinheiten.Location = new System.Drawing.Point(0, 45);
			ucEinheiten.Name = "ucEinheiten";
			ucEinheiten.ProtectedSperre = true;
			ucEinheiten.Size = new System.Drawing.Size(395, 647);
			ucEinheiten.SucheBeimStart = true;
			ucEinheiten.TabIndex = 0;
			// 
			// gb2
			// 
			gb2.Controls.Add(gbAlternativZeichen);
			gb2.Controls.Add(tbCodeElektrRechnung);
			gb2.Controls.Add(fenvitoLabel2);
			gb2.Controls.Add(groupBox1);
			gb2.Controls.Add(fenvitoLabel1);
			gb2.Controls.Add(ucEinheitPanel);
			gb2.Controls.Add(lbUmrechnung);
			gb2.Controls.Add(lbZurStandardEinheit);
			gb2.Controls.Add(textFaktor);
			gb2.Controls.Add(tbFaktor);
			gb2.Controls.Add(cobKategorie);
			gb2.Controls.Add(label9);
			gb2.Dock = System.Windows.Forms.DockStyle.Fill;
			gb2.Location = new System.Drawing.Point(3, 3);
			gb2.Name = "gb2";
			gb2.Size = new System.Drawing.Size(578, 650);
			gb2.TabIndex = 48;
			gb2.TabStop = false;
			// 
			// gbAlternativZeichen
			// 
			gbAlternativZeichen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			gbAlternativZeichen.Controls.Add(lvAlternativeinheitenzeichen);
			gbAlternativZeichen.Location = new System.Drawing.Point(14, 348);
			gbAlternativZeichen.Name = "gbAlternativZeichen";
			gbAlternativZeichen.Size = new System.Drawing.Size(460, 296);
			gbAlternativZeichen.TabIndex = 107;
			gbAlternativZeichen.TabStop = false;
			gbAlternativZeichen.Text = "Alternativeinheitenzeichen";
			// 
			// lvAlternativeinheitenzeichen
			// 
			lvAlternativeinheitenzeichen.AllowColumnReorder = true;
			lvAlternativeinheitenzeichen.BackColor = System.Drawing.SystemColors.Window;
			lvAlternativeinheitenzeichen.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {chEinheitenzeichen});
			lvAlternativeinheitenzeichen.Dock = System.Windows.Forms.DockStyle.Fill;
			lvAlternativeinheitenzeichen.ForeColor = System.Drawing.SystemColors.ControlText;
			lvAlternativeinheitenzeichen.FullRowSelect = true;
			lvAlternativeinheitenzeichen.GridLines = true;
			lvAlternativeinheitenzeichen.HideSelection = false;
			lvAlternativeinheitenzeichen.Location = new System.Drawing.Point(3, 17);
			lvAlternativeinheitenzeichen.MultiSelect = true;
			lvAlternativeinheitenzeichen.Name = "lvAlternativeinheitenzeichen";
			lvAlternativeinheitenzeichen.Size = new System.Drawing.Size(454, 276);
			lvAlternativeinheitenzeichen.SpalteAnpassen = true;
			lvAlternativeinheitenzeichen.TabIndex = 1;
			lvAlternativeinheitenzeichen.UseCompatibleStateImageBehavior = false;
			lvAlternativeinheitenzeichen.View = System.Windows.Forms.View.Details;
			lvAlternativeinheitenzeichen.ItemLöschen += lvAlternativeinheitenzeichen_ItemLöschen;
			lvAlternativeinheitenzeichen.ItemBearbeiten += lvAlternativeinheitenzeichen_ItemBearbeiten;
			lvAlternativeinheitenzeichen.ItemHinzufügen += lvAlternativeinheitenzeichen_ItemHinzufügen;
			// 
			// chEinheitenzeichen
			// 
			chEinheitenzeichen.Text = "Einheitenzeichen";
			chEinheitenzeichen.Width = 447;
			// 
			// tbCodeElektrRechnung
			// 
			tbCodeElektrRechnung.ContextMenuReadOnly = false;
			tbCodeElektrRechnung.EnableProcessCmdKey = true;
			tbCodeElektrRechnung.FireDirtyOn = true;
			tbCodeElektrRechnung.ForeColor = System.Drawing.SystemColors.ControlText;
			tbCodeElektrRechnung.Location = new System.Drawing.Point(170, 99);
			tbCodeElektrRechnung.MaxLength = 32767;
			tbCodeElektrRechnung.Name = "tbCodeElektrRechnung";
			tbCodeElektrRechnung.Protected = true;
			tbCodeElektrRechnung.ReadOnly = true;
			tbCodeElektrRechnung.Size = new System.Drawing.Size(120, 21);
			tbCodeElektrRechnung.TabIndex = 106;
			tbCodeElektrRechnung.TabStop = false;
			tbCodeElektrRechnung.TextChanged += tbCodeElektrRechnung_TextChanged;
			// 
			// fenvitoLabel2
			// 
			fenvitoLabel2.Location = new System.Drawing.Point(10, 99);
			fenvitoLabel2.Name = "fenvitoLabel2";
			fenvitoLabel2.Size = new System.Drawing.Size(154, 21);
			fenvitoLabel2.TabIndex = 104;
			fenvitoLabel2.Text = "Code elektr. Rechnung";
			fenvitoLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			groupBox1.Controls.Add(cbGesperrt);
			groupBox1.Controls.Add(cbStandardeinheit);
			groupBox1.Controls.Add(cbSystemeinheit);
			groupBox1.Location = new System.Drawing.Point(6, 228);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(468, 102);
			groupBox1.TabIndex = 103;
			groupBox1.TabStop = false;
			// 
			// cbGesperrt
			// 
			cbGesperrt.Location = new System.Drawing.Point(16, 70);
			cbGesperrt.Name = "cbGesperrt";
			cbGesperrt.Protected = true;
			cbGesperrt.ProtectedHelperMessage = null;
			cbGesperrt.ProtectedSperre = true;
			cbGesperrt.Size = new System.Drawing.Size(152, 18);
			cbGesperrt.TabIndex = 100;
			cbGesperrt.TabStop = false;
			cbGesperrt.Text = "Gesperrt";
			cbGesperrt.CheckedChanged += cbGesperrt_CheckedChanged;
			// 
			// cbSystemeinheit
			// 
			cbSystemeinheit.Location = new System.Drawing.Point(16, 46);
			cbSystemeinheit.Name = "cbSystemeinheit";
			cbSystemeinheit.Protected = true;
			cbSystemeinheit.ProtectedHelperMessage = null;
			cbSystemeinheit.ProtectedSperre = true;
			cbSystemeinheit.Size = new System.Drawing.Size(152, 18);
			cbSystemeinheit.TabIndex = 99;
			cbSystemeinheit.TabStop = false;
			cbSystemeinheit.Text = "Systemeinheit";
			cbSystemeinheit.CheckedChanged += cbSystemeinheit_CheckedChanged;
			// 
			// fenvitoLabel1
			// 
			fenvitoLabel1.Location = new System.Drawing.Point(11, 158);
			fenvitoLabel1.Name = "fenvitoLabel1";
			fenvitoLabel1.Size = new System.Drawing.Size(123, 21);
			fenvitoLabel1.TabIndex = 102;
			fenvitoLabel1.Text = "Umrechnung";
			fenvitoLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ucEinheitPanel
			// 
			ucEinheitPanel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			ucEinheitPanel.Location = new System.Drawing.Point(4, 11);
			ucEinheitPanel.Name = "ucEinheitPanel";
			ucEinheitPanel.Size = new System.Drawing.Size(531, 88);
			ucEinheitPanel.TabIndex = 101;
			// 
			// lbUmrechnung
			// 
			lbUmrechnung.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			lbUmrechnung.Location = new System.Drawing.Point(169, 160);
			lbUmrechnung.Name = "lbUmrechnung";
			lbUmrechnung.Size = new System.Drawing.Size(369, 17);
			lbUmrechnung.TabIndex = 98;
			lbUmrechnung.Text = "1 <Einheit> = 1 <Standardeinheit>";
			lbUmrechnung.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabControl
			// 
			tabControl.ControlGuid = new System.Guid("c653c7c4-5fb9-4f24-b1f3-db90bd3f783e");
			tabControl.Controls.Add(tabPageEinheit);
			tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			tabControl.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			tabControl.Location = new System.Drawing.Point(0, 0);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.Size = new System.Drawing.Size(592, 684);
			tabControl.TabIndex = 49;
			// 
			// tabPageEinheit
			// 
			tabPageEinheit.BackColor = System.Drawing.SystemColors.Control;
			tabPageEinheit.Controls.Add(gb2);
			tabPageEinheit.Location = new System.Drawing.Point(4, 24);
			tabPageEinheit.Name = "tabPageEinheit";
			tabPageEinheit.Padding = new System.Windows.Forms.Padding(3);
			tabPageEinheit.Size = new System.Drawing.Size(584, 656);
			tabPageEinheit.TabIndex = 0;
			tabPageEinheit.Text = "Einheit";
			// 
			// EinheitenEditDialog
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			ClientSize = new System.Drawing.Size(1008, 729);
			Controls.Add(ucEinheiten);
			Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			Name = "EinheitenEditDialog";
			Text = "Einheiten";
			Controls.SetChildIndex(panelDetails, 0);
			Controls.SetChildIndex(splitterDetails, 0);
			Controls.SetChildIndex(buttonpanel, 0);
			Controls.SetChildIndex(ucEinheiten, 0);
			panelDetails.ResumeLayout(false);
			buttonpanel.ResumeLayout(false);
			gb2.ResumeLayout(false);
			gb2.PerformLayout();
			gbAlternativZeichen.ResumeLayout(false);
			groupBox1.ResumeLayout(false);
			tabControl.ResumeLayout(false);
			tabPageEinheit.ResumeLayout(false);
			ResumeLayout(false);
		}

		private ZephirLabel label9;
		private ZephirLabel textFaktor;
		private SpecialControls.DecimalTextBox tbFaktor;
		private WindowsControlLibrary.BaseControls.ZephirCheckBox cbStandardeinheit;
		private ZephirLabel lbZurStandardEinheit;
		private EinheitenSuchPanel ucEinheiten;
		private WindowsControlLibrary.BaseControls.ZephirComboBox cobKategorie;
		private System.Windows.Forms.GroupBox gb2;
		private ZephirLabel lbUmrechnung;
		private WindowsControlLibrary.BaseControls.ZephirCheckBox cbSystemeinheit;
		private WindowsControlLibrary.BaseControls.FenvitoTabControl tabControl;
		private System.Windows.Forms.TabPage tabPageEinheit;
		private WindowsControlLibrary.BaseControls.ZephirCheckBox cbGesperrt;
		private ZephirLabel fenvitoLabel1;
		private WindowsControlLibrary.SpecialControls.Einheiten.EinheitPanel ucEinheitPanel;
		private System.Windows.Forms.GroupBox groupBox1;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbCodeElektrRechnung;
		private WindowsControlLibrary.BaseControls.ZephirLabel fenvitoLabel2;
		private WindowsControlLibrary.BaseControls.FocusableGroupBox gbAlternativZeichen;
		private SpecialControls.BaseEditableListView lvAlternativeinheitenzeichen;
		private System.Windows.Forms.ColumnHeader chEinheitenzeichen;
	}
}
