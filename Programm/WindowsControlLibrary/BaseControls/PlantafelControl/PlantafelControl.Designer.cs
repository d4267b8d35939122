namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    partial class PlantafelControl
    {
        /// <summary> 
        /// Die erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlantafelControl));
            this.panelEcke = new System.Windows.Forms.Panel();
            this.buVor = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buAnsichtModusWechseln = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buDimensionEinstellungen = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buZurück = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buEnde = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buAnfang = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buGrößer = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buKleiner = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buJetzt = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.panelTafel = new WindowsControlLibrary.Base.DoubleBufferingPanel();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.panelZeit = new WindowsControlLibrary.Base.DoubleBufferingPanel();
            this.panelKopf = new WindowsControlLibrary.Base.DoubleBufferingPanel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.flowLayoutPanelÜberschrift = new System.Windows.Forms.FlowLayoutPanel();
            this.pictureBoxÜberschrift = new System.Windows.Forms.PictureBox();
            this.labelÜberschrift = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.timerSprungzeitpunkt = new System.Windows.Forms.Timer(this.components);
            this.timerPfeil = new System.Windows.Forms.Timer(this.components);
            this.timerAutoScroll = new System.Windows.Forms.Timer(this.components);
            this.laUnloaded = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.panelEcke.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.flowLayoutPanelÜberschrift.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxÜberschrift)).BeginInit();
            this.SuspendLayout();
            // 
            // panelEcke
            // 
            this.panelEcke.Controls.Add(this.buVor);
            this.panelEcke.Controls.Add(this.buAnsichtModusWechseln);
            this.panelEcke.Controls.Add(this.buDimensionEinstellungen);
            this.panelEcke.Controls.Add(this.buZurück);
            this.panelEcke.Controls.Add(this.buEnde);
            this.panelEcke.Controls.Add(this.buAnfang);
            this.panelEcke.Controls.Add(this.buGrößer);
            this.panelEcke.Controls.Add(this.buJetzt);
            this.panelEcke.Controls.Add(this.buKleiner);
            this.panelEcke.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelEcke.Location = new System.Drawing.Point(0, 0);
            this.panelEcke.Margin = new System.Windows.Forms.Padding(0);
            this.panelEcke.Name = "panelEcke";
            this.panelEcke.Size = new System.Drawing.Size(230, 40);
            this.panelEcke.TabIndex = 0;
            // 
            // buVor
            // 
            this.buVor.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buVor.Image = ((System.Drawing.Image)(resources.GetObject("buVor.Image")));
            this.buVor.Location = new System.Drawing.Point(144, 3);
            this.buVor.Name = "buVor";
            this.buVor.ProtectedSperre = true;
            this.buVor.Size = new System.Drawing.Size(20, 32);
            this.buVor.TabIndex = 9;
            this.toolTip.SetToolTip(this.buVor, "Nach rechts scrollen");
            this.buVor.UseVisualStyleBackColor = true;
            // 
            // buAnsichtModusWechseln
            // 
            this.buAnsichtModusWechseln.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buAnsichtModusWechseln.BackgroundImage")));
            this.buAnsichtModusWechseln.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buAnsichtModusWechseln.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buAnsichtModusWechseln.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.buAnsichtModusWechseln.Location = new System.Drawing.Point(3, 3);
            this.buAnsichtModusWechseln.Name = "buAnsichtModusWechseln";
            this.buAnsichtModusWechseln.ProtectedSperre = true;
            this.buAnsichtModusWechseln.Size = new System.Drawing.Size(32, 32);
            this.buAnsichtModusWechseln.TabIndex = 55;
            this.toolTip.SetToolTip(this.buAnsichtModusWechseln, "Ansicht-Modus wechseln\r\n(mit Rechtsklick zurück)");
            // 
            // buDimensionEinstellungen
            // 
            this.buDimensionEinstellungen.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buDimensionEinstellungen.BackgroundImage")));
            this.buDimensionEinstellungen.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buDimensionEinstellungen.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buDimensionEinstellungen.Location = new System.Drawing.Point(37, 3);
            this.buDimensionEinstellungen.Name = "buDimensionEinstellungen";
            this.buDimensionEinstellungen.ProtectedSperre = true;
            this.buDimensionEinstellungen.Size = new System.Drawing.Size(32, 32);
            this.buDimensionEinstellungen.TabIndex = 10;
            this.toolTip.SetToolTip(this.buDimensionEinstellungen, "Ansicht-Modi konfigurieren");
            this.buDimensionEinstellungen.UseVisualStyleBackColor = true;
            // 
            // buZurück
            // 
            this.buZurück.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buZurück.Image = ((System.Drawing.Image)(resources.GetObject("buZurück.Image")));
            this.buZurück.Location = new System.Drawing.Point(100, 3);
            this.buZurück.Name = "buZurück";
            this.buZurück.ProtectedSperre = true;
            this.buZurück.Size = new System.Drawing.Size(20, 32);
            this.buZurück.TabIndex = 10;
            this.toolTip.SetToolTip(this.buZurück, "Nach links scrollen");
            this.buZurück.UseVisualStyleBackColor = true;
            // 
            // buEnde
            // 
            this.buEnde.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buEnde.Image = ((System.Drawing.Image)(resources.GetObject("buEnde.Image")));
            this.buEnde.Location = new System.Drawing.Point(166, 3);
            this.buEnde.Name = "buEnde";
            this.buEnde.ProtectedSperre = true;
            this.buEnde.Size = new System.Drawing.Size(20, 32);
            this.buEnde.TabIndex = 8;
            this.toolTip.SetToolTip(this.buEnde, "Zum Ende scrollen");
            this.buEnde.UseVisualStyleBackColor = true;
            // 
            // buAnfang
            // 
            this.buAnfang.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buAnfang.Image = ((System.Drawing.Image)(resources.GetObject("buAnfang.Image")));
            this.buAnfang.Location = new System.Drawing.Point(78, 3);
            this.buAnfang.Name = "buAnfang";
            this.buAnfang.ProtectedSperre = true;
            this.buAnfang.Size = new System.Drawing.Size(20, 32);
            this.buAnfang.TabIndex = 11;
            this.toolTip.SetToolTip(this.buAnfang, "Zum Anfang scrollen");
            this.buAnfang.UseVisualStyleBackColor = true;
            // 
            // buGrößer
            // 
            this.buGrößer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buGrößer.Image = ((System.Drawing.Image)(resources.GetObject("buGrößer.Image")));
            this.buGrößer.Location = new System.Drawing.Point(195, 3);
            this.buGrößer.Name = "buGrößer";
            this.buGrößer.ProtectedSperre = true;
            this.buGrößer.Size = new System.Drawing.Size(32, 15);
            this.buGrößer.TabIndex = 54;
            this.toolTip.SetToolTip(this.buGrößer, "Zeitleiste vergrößern\r\n(Strg + Scroll)");
            // 
            // buKleiner
            // 
            this.buKleiner.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buKleiner.Image = ((System.Drawing.Image)(resources.GetObject("buKleiner.Image")));
            this.buKleiner.Location = new System.Drawing.Point(195, 20);
            this.buKleiner.Name = "buKleiner";
            this.buKleiner.ProtectedSperre = true;
            this.buKleiner.Size = new System.Drawing.Size(32, 15);
            this.buKleiner.TabIndex = 54;
            this.toolTip.SetToolTip(this.buKleiner, "Zeitleiste verkleinern\r\n(Strg + Scroll)");
            // 
            // buJetzt
            // 
            this.buJetzt.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buJetzt.Image = ((System.Drawing.Image)(resources.GetObject("buJetzt.Image")));
            this.buJetzt.Location = new System.Drawing.Point(122, 3);
            this.buJetzt.Name = "buJetzt";
            this.buJetzt.ProtectedSperre = true;
            this.buJetzt.Size = new System.Drawing.Size(20, 32);
            this.buJetzt.TabIndex = 54;
            this.toolTip.SetToolTip(this.buJetzt, "Aktuellen Zeitpunkt anzeigen");
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 3;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 230F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanelMain.Controls.Add(this.hScrollBar, 1, 2);
            this.tableLayoutPanelMain.Controls.Add(this.panelEcke, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.panelTafel, 1, 1);
            this.tableLayoutPanelMain.Controls.Add(this.vScrollBar, 2, 1);
            this.tableLayoutPanelMain.Controls.Add(this.panelZeit, 1, 0);
            this.tableLayoutPanelMain.Controls.Add(this.panelKopf, 0, 1);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 23);
            this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(900, 577);
            this.tableLayoutPanelMain.TabIndex = 6;
            // 
            // hScrollBar
            // 
            this.hScrollBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hScrollBar.LargeChange = 2;
            this.hScrollBar.Location = new System.Drawing.Point(230, 561);
            this.hScrollBar.Maximum = 1;
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(654, 16);
            this.hScrollBar.SmallChange = 2;
            this.hScrollBar.TabIndex = 5;
            // 
            // panelTafel
            // 
            this.panelTafel.BackColor = System.Drawing.SystemColors.Window;
            this.panelTafel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTafel.Location = new System.Drawing.Point(230, 40);
            this.panelTafel.Margin = new System.Windows.Forms.Padding(0);
            this.panelTafel.Name = "panelTafel";
            this.panelTafel.Size = new System.Drawing.Size(654, 521);
            this.panelTafel.TabIndex = 3;
            // 
            // vScrollBar
            // 
            this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vScrollBar.Location = new System.Drawing.Point(884, 40);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(16, 521);
            this.vScrollBar.TabIndex = 4;
            // 
            // panelZeit
            // 
            this.panelZeit.BackColor = System.Drawing.SystemColors.Window;
            this.panelZeit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelZeit.Location = new System.Drawing.Point(230, 0);
            this.panelZeit.Margin = new System.Windows.Forms.Padding(0);
            this.panelZeit.Name = "panelZeit";
            this.panelZeit.Size = new System.Drawing.Size(654, 40);
            this.panelZeit.TabIndex = 2;
            // 
            // panelKopf
            // 
            this.panelKopf.BackColor = System.Drawing.SystemColors.Window;
            this.panelKopf.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelKopf.Location = new System.Drawing.Point(0, 40);
            this.panelKopf.Margin = new System.Windows.Forms.Padding(0);
            this.panelKopf.Name = "panelKopf";
            this.panelKopf.Size = new System.Drawing.Size(230, 521);
            this.panelKopf.TabIndex = 1;
            // 
            // toolTip
            // 
            this.toolTip.ShowAlways = true;
            // 
            // flowLayoutPanelÜberschrift
            // 
            this.flowLayoutPanelÜberschrift.Controls.Add(this.pictureBoxÜberschrift);
            this.flowLayoutPanelÜberschrift.Controls.Add(this.labelÜberschrift);
            this.flowLayoutPanelÜberschrift.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanelÜberschrift.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanelÜberschrift.Name = "flowLayoutPanelÜberschrift";
            this.flowLayoutPanelÜberschrift.Size = new System.Drawing.Size(900, 23);
            this.flowLayoutPanelÜberschrift.TabIndex = 7;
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
            this.labelÜberschrift.Text = "Plantafel";
            this.labelÜberschrift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timerSprungzeitpunkt
            // 
            this.timerSprungzeitpunkt.Interval = 3500;
            this.timerSprungzeitpunkt.Tick += new System.EventHandler(this.timerSprungzeitpunkt_Tick);
            // 
            // timerPfeil
            // 
            this.timerPfeil.Interval = 3000;
            this.timerPfeil.Tick += new System.EventHandler(this.timerPfeil_Tick);
            // 
            // timerAutoScroll
            // 
            this.timerAutoScroll.Interval = 50;
            this.timerAutoScroll.Tick += new System.EventHandler(this.timerAutoScroll_Tick);
            // 
            // laUnloaded
            // 
            this.laUnloaded.Dock = System.Windows.Forms.DockStyle.Fill;
            this.laUnloaded.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.laUnloaded.Location = new System.Drawing.Point(0, 23);
            this.laUnloaded.Name = "laUnloaded";
            this.laUnloaded.Size = new System.Drawing.Size(900, 577);
            this.laUnloaded.TabIndex = 8;
            this.laUnloaded.Text = "Plantafel nicht geladen";
            this.laUnloaded.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PlantafelControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Controls.Add(this.laUnloaded);
            this.Controls.Add(this.flowLayoutPanelÜberschrift);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "PlantafelControl";
            this.Size = new System.Drawing.Size(900, 600);
            this.panelEcke.ResumeLayout(false);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.flowLayoutPanelÜberschrift.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxÜberschrift)).EndInit();
            this.ResumeLayout(false);

        }

        protected WindowsControlLibrary.Base.DoubleBufferingPanel panelKopf;
        protected WindowsControlLibrary.Base.DoubleBufferingPanel panelZeit;
        protected WindowsControlLibrary.Base.DoubleBufferingPanel panelTafel;
        protected System.Windows.Forms.VScrollBar vScrollBar;
        protected System.Windows.Forms.HScrollBar hScrollBar;
        protected System.Windows.Forms.ToolTip toolTip;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        public System.Windows.Forms.Panel panelEcke;
        public WindowsControlLibrary.BaseControls.ZephirButton buJetzt;
        public WindowsControlLibrary.BaseControls.ZephirButton buKleiner;
        public WindowsControlLibrary.BaseControls.ZephirButton buGrößer;
        public WindowsControlLibrary.BaseControls.ZephirButton buZurück;
        public WindowsControlLibrary.BaseControls.ZephirButton buVor;
        public WindowsControlLibrary.BaseControls.ZephirButton buAnfang;
        public WindowsControlLibrary.BaseControls.ZephirButton buAnsichtModusWechseln;
        protected System.Windows.Forms.PictureBox pictureBoxÜberschrift;
        protected WindowsControlLibrary.BaseControls.ZephirLabel labelÜberschrift;
        protected System.Windows.Forms.FlowLayoutPanel flowLayoutPanelÜberschrift;
        private System.Windows.Forms.Timer timerSprungzeitpunkt;
        private System.Windows.Forms.Timer timerPfeil;
        private System.Windows.Forms.Timer timerAutoScroll;
        public WindowsControlLibrary.BaseControls.ZephirButton buDimensionEinstellungen;
        public WindowsControlLibrary.BaseControls.ZephirButton buEnde;
        public WindowsControlLibrary.BaseControls.ZephirLabel laUnloaded;

        #endregion
    }
}
