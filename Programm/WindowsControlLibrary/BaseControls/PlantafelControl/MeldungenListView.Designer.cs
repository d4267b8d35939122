namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    partial class MeldungenListView
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ColumnHeader chPriorität;
        private System.Windows.Forms.ColumnHeader chBeschreibung;
        private System.Windows.Forms.ColumnHeader chTyp;
        private System.Windows.Forms.ColumnHeader chFokusElement;
        public System.Windows.Forms.ImageList imageListPriorität;
        public ListViewControl.ZephirFastListView lvMeldungen;
        private System.Windows.Forms.PictureBox pictureBoxÜberschrift;
        private ZephirLabel labelÜberschrift;
        private System.Windows.Forms.Panel panelMeldungenScroll;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelInfoOfMeldungen;
        private System.Windows.Forms.Panel panelWarnungOfMeldungen;
        private System.Windows.Forms.Panel panelKritischOfMeldungen;
        private System.Windows.Forms.Label label5;

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelÜberschrift;
        private System.Windows.Forms.Panel panelMeldungen;
        private System.Windows.Forms.ColumnHeader chDimensionElement;
        private ZephirCheckedListBox clbMeldungTypFilterung;
        private System.Windows.Forms.CheckBox cbInformationOfMeldungen;
        private System.Windows.Forms.CheckBox cbWarnungOfMeldungen;
        private System.Windows.Forms.CheckBox cbKritischOfMeldungen;


        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeldungenListView));
            this.imageListPriorität = new System.Windows.Forms.ImageList(this.components);
            this.flowLayoutPanelÜberschrift = new System.Windows.Forms.FlowLayoutPanel();
            this.pictureBoxÜberschrift = new System.Windows.Forms.PictureBox();
            this.labelÜberschrift = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.panelMeldungen = new System.Windows.Forms.Panel();
            this.lvMeldungen = new WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView();
            this.chPriorität = new System.Windows.Forms.ColumnHeader();
            this.chTyp = new System.Windows.Forms.ColumnHeader();
            this.chBeschreibung = new System.Windows.Forms.ColumnHeader();
            this.chDimensionElement = new System.Windows.Forms.ColumnHeader();
            this.chFokusElement = new System.Windows.Forms.ColumnHeader();
            this.panelMeldungenScroll = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.clbMeldungTypFilterung = new WindowsControlLibrary.BaseControls.ZephirCheckedListBox();
            this.panelInfoOfMeldungen = new System.Windows.Forms.Panel();
            this.panelWarnungOfMeldungen = new System.Windows.Forms.Panel();
            this.panelKritischOfMeldungen = new System.Windows.Forms.Panel();
            this.cbInformationOfMeldungen = new System.Windows.Forms.CheckBox();
            this.cbWarnungOfMeldungen = new System.Windows.Forms.CheckBox();
            this.cbKritischOfMeldungen = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.flowLayoutPanelÜberschrift.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxÜberschrift)).BeginInit();
            this.panelMeldungen.SuspendLayout();
            this.panelMeldungenScroll.SuspendLayout();
            this.panel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListPriorität
            // 
            this.imageListPriorität.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPriorität.ImageStream")));
            this.imageListPriorität.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListPriorität.Images.SetKeyName(0, "");
            this.imageListPriorität.Images.SetKeyName(1, "");
            this.imageListPriorität.Images.SetKeyName(2, "");
            // 
            // flowLayoutPanelÜberschrift
            // 
            this.flowLayoutPanelÜberschrift.Controls.Add(this.pictureBoxÜberschrift);
            this.flowLayoutPanelÜberschrift.Controls.Add(this.labelÜberschrift);
            this.flowLayoutPanelÜberschrift.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanelÜberschrift.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanelÜberschrift.Name = "flowLayoutPanelÜberschrift";
            this.flowLayoutPanelÜberschrift.Size = new System.Drawing.Size(910, 23);
            this.flowLayoutPanelÜberschrift.TabIndex = 2;
            // 
            // pictureBoxÜberschrift
            // 
            this.pictureBoxÜberschrift.Image = global::Forms.Properties.Resources.gruenerpfeil;
            this.pictureBoxÜberschrift.Location = new System.Drawing.Point(3, 3);
            this.pictureBoxÜberschrift.Name = "pictureBoxÜberschrift";
            this.pictureBoxÜberschrift.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxÜberschrift.TabIndex = 41;
            this.pictureBoxÜberschrift.TabStop = false;
            this.pictureBoxÜberschrift.Visible = false;
            // 
            // labelÜberschrift
            // 
            this.labelÜberschrift.Font = new System.Drawing.Font("Arial", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Pixel);
            this.labelÜberschrift.Location = new System.Drawing.Point(25, 0);
            this.labelÜberschrift.Name = "labelÜberschrift";
            this.labelÜberschrift.Size = new System.Drawing.Size(100, 23);
            this.labelÜberschrift.TabIndex = 42;
            this.labelÜberschrift.Text = "Meldungen";
            this.labelÜberschrift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelMeldungen
            // 
            this.panelMeldungen.Controls.Add(this.lvMeldungen);
            this.panelMeldungen.Controls.Add(this.panelMeldungenScroll);
            this.panelMeldungen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMeldungen.Location = new System.Drawing.Point(0, 23);
            this.panelMeldungen.Name = "panelMeldungen";
            this.panelMeldungen.Size = new System.Drawing.Size(910, 225);
            this.panelMeldungen.TabIndex = 3;
            // 
            // lvMeldungen
            // 
            this.lvMeldungen.AllowColumnReorder = true;
            this.lvMeldungen.BackColor = System.Drawing.SystemColors.Window;
            this.lvMeldungen.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chPriorität,
            this.chTyp,
            this.chBeschreibung,
            this.chDimensionElement,
            this.chFokusElement});
            this.lvMeldungen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvMeldungen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvMeldungen.FullRowSelect = true;
            this.lvMeldungen.GridLines = true;
            this.lvMeldungen.HideSelection = false;
            this.lvMeldungen.Location = new System.Drawing.Point(225, 0);
            this.lvMeldungen.MultiSelect = true;
            this.lvMeldungen.Name = "lvMeldungen";
            this.lvMeldungen.Protected = false;
            this.lvMeldungen.Size = new System.Drawing.Size(685, 225);
            this.lvMeldungen.SmallImageList = this.imageListPriorität;
            this.lvMeldungen.SpalteAnpassen = true;
            this.lvMeldungen.TabIndex = 0;
            this.lvMeldungen.UseCompatibleStateImageBehavior = false;
            this.lvMeldungen.View = System.Windows.Forms.View.Details;
            // 
            // chPriorität
            // 
            this.chPriorität.Text = "";
            // 
            // chTyp
            // 
            this.chTyp.Text = "Typ";
            this.chTyp.Width = 180;
            // 
            // chBeschreibung
            // 
            this.chBeschreibung.Text = "Beschreibung";
            this.chBeschreibung.Width = 500;
            // 
            // chDimensionElement
            // 
            this.chDimensionElement.Text = "Zugehörigkeit";
            this.chDimensionElement.Width = 200;
            // 
            // chFokusElement
            // 
            this.chFokusElement.Text = "Betroffene Position";
            this.chFokusElement.Width = 200;
            // 
            // panelMeldungenScroll
            // 
            this.panelMeldungenScroll.AutoScroll = true;
            this.panelMeldungenScroll.Controls.Add(this.panel5);
            this.panelMeldungenScroll.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelMeldungenScroll.Location = new System.Drawing.Point(0, 0);
            this.panelMeldungenScroll.Name = "panelMeldungenScroll";
            this.panelMeldungenScroll.Size = new System.Drawing.Size(225, 225);
            this.panelMeldungenScroll.TabIndex = 1;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.label1);
            this.panel5.Controls.Add(this.clbMeldungTypFilterung);
            this.panel5.Controls.Add(this.panelInfoOfMeldungen);
            this.panel5.Controls.Add(this.panelWarnungOfMeldungen);
            this.panel5.Controls.Add(this.panelKritischOfMeldungen);
            this.panel5.Controls.Add(this.cbInformationOfMeldungen);
            this.panel5.Controls.Add(this.cbWarnungOfMeldungen);
            this.panel5.Controls.Add(this.cbKritischOfMeldungen);
            this.panel5.Controls.Add(this.label5);
            this.panel5.Location = new System.Drawing.Point(3, 4);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(196, 224);
            this.panel5.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 107);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 15);
            this.label1.TabIndex = 16;
            this.label1.Text = "Typen";
            // 
            // clbMeldungTypFilterung
            // 
            this.clbMeldungTypFilterung.BackColor = System.Drawing.SystemColors.Control;
            this.clbMeldungTypFilterung.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.clbMeldungTypFilterung.CheckOnClick = true;
            this.clbMeldungTypFilterung.FormattingEnabled = true;
            this.clbMeldungTypFilterung.Location = new System.Drawing.Point(22, 132);
            this.clbMeldungTypFilterung.Name = "clbMeldungTypFilterung";
            this.clbMeldungTypFilterung.Protected = false;
            this.clbMeldungTypFilterung.Size = new System.Drawing.Size(166, 80);
            this.clbMeldungTypFilterung.TabIndex = 15;
            this.clbMeldungTypFilterung.ContentChanged += new System.EventHandler(this.cbMeldungen_Changed);
            // 
            // panelInfoOfMeldungen
            // 
            this.panelInfoOfMeldungen.Location = new System.Drawing.Point(22, 33);
            this.panelInfoOfMeldungen.Name = "panelInfoOfMeldungen";
            this.panelInfoOfMeldungen.Size = new System.Drawing.Size(16, 16);
            this.panelInfoOfMeldungen.TabIndex = 9;
            // 
            // panelWarnungOfMeldungen
            // 
            this.panelWarnungOfMeldungen.Location = new System.Drawing.Point(22, 56);
            this.panelWarnungOfMeldungen.Name = "panelWarnungOfMeldungen";
            this.panelWarnungOfMeldungen.Size = new System.Drawing.Size(16, 16);
            this.panelWarnungOfMeldungen.TabIndex = 8;
            // 
            // panelKritischOfMeldungen
            // 
            this.panelKritischOfMeldungen.Location = new System.Drawing.Point(22, 78);
            this.panelKritischOfMeldungen.Name = "panelKritischOfMeldungen";
            this.panelKritischOfMeldungen.Size = new System.Drawing.Size(16, 16);
            this.panelKritischOfMeldungen.TabIndex = 7;
            // 
            // cbInformationOfMeldungen
            // 
            this.cbInformationOfMeldungen.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbInformationOfMeldungen.Checked = true;
            this.cbInformationOfMeldungen.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbInformationOfMeldungen.Location = new System.Drawing.Point(44, 32);
            this.cbInformationOfMeldungen.Name = "cbInformationOfMeldungen";
            this.cbInformationOfMeldungen.Size = new System.Drawing.Size(144, 18);
            this.cbInformationOfMeldungen.TabIndex = 6;
            this.cbInformationOfMeldungen.Text = "Information";
            this.cbInformationOfMeldungen.UseVisualStyleBackColor = true;
            this.cbInformationOfMeldungen.CheckedChanged += new System.EventHandler(this.cbMeldungen_Changed);
            // 
            // cbWarnungOfMeldungen
            // 
            this.cbWarnungOfMeldungen.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbWarnungOfMeldungen.Checked = true;
            this.cbWarnungOfMeldungen.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbWarnungOfMeldungen.Location = new System.Drawing.Point(44, 55);
            this.cbWarnungOfMeldungen.Name = "cbWarnungOfMeldungen";
            this.cbWarnungOfMeldungen.Size = new System.Drawing.Size(144, 18);
            this.cbWarnungOfMeldungen.TabIndex = 5;
            this.cbWarnungOfMeldungen.Text = "Warnung";
            this.cbWarnungOfMeldungen.UseVisualStyleBackColor = true;
            this.cbWarnungOfMeldungen.CheckedChanged += new System.EventHandler(this.cbMeldungen_Changed);
            // 
            // cbKritischOfMeldungen
            // 
            this.cbKritischOfMeldungen.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbKritischOfMeldungen.Checked = true;
            this.cbKritischOfMeldungen.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbKritischOfMeldungen.Location = new System.Drawing.Point(44, 78);
            this.cbKritischOfMeldungen.Name = "cbKritischOfMeldungen";
            this.cbKritischOfMeldungen.Size = new System.Drawing.Size(144, 18);
            this.cbKritischOfMeldungen.TabIndex = 4;
            this.cbKritischOfMeldungen.Text = "Kritisches Problem";
            this.cbKritischOfMeldungen.UseVisualStyleBackColor = true;
            this.cbKritischOfMeldungen.CheckedChanged += new System.EventHandler(this.cbMeldungen_Changed);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(4, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(107, 16);
            this.label5.TabIndex = 0;
            this.label5.Text = "Prioritäten";
            // 
            // MeldungenListView
            // 
            this.Controls.Add(this.panelMeldungen);
            this.Controls.Add(this.flowLayoutPanelÜberschrift);
            this.Name = "MeldungenListView";
            this.Size = new System.Drawing.Size(910, 248);
            this.flowLayoutPanelÜberschrift.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxÜberschrift)).EndInit();
            this.panelMeldungen.ResumeLayout(false);
            this.panelMeldungenScroll.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
