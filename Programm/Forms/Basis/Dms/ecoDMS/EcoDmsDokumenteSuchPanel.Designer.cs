namespace Forms.Basis.Dms.ecoDMS
{
    partial class EcoDmsDokumenteSuchPanel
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

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EcoDmsDokumenteSuchPanel));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbNurgültige = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbWiedervorlage = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dpDateBis = new WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE();
            this.dpDateVon = new WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE();
            this.tbSuche = new WindowsControlLibrary.SpecialControls.TextChangedCompleteTextBox();
            this.cobDokFilter = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.lvDokumente = new WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView();
            this.chDokumentId = new System.Windows.Forms.ColumnHeader();
            this.chDokumentBezeichnung = new System.Windows.Forms.ColumnHeader();
            this.chDokumentArt = new System.Windows.Forms.ColumnHeader();
            this.chDokumentStatus = new System.Windows.Forms.ColumnHeader();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.zephirSplitter1 = new WindowsControlLibrary.BaseControls.ZephirSplitter();
            this.lvFolgeBelege = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
            this.chBelegnummer = new System.Windows.Forms.ColumnHeader();
            this.chBelegtyp = new System.Windows.Forms.ColumnHeader();
            this.chDatum = new System.Windows.Forms.ColumnHeader();
            this.chBelegAdresse = new System.Windows.Forms.ColumnHeader();
            this.chGeschäftspartner = new System.Windows.Forms.ColumnHeader();
            this.chDokumentAnzahl = new System.Windows.Forms.ColumnHeader();
            this.chVorgängerBelegID = new System.Windows.Forms.ColumnHeader();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbNurgültige);
            this.groupBox2.Controls.Add(this.cbWiedervorlage);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.dpDateBis);
            this.groupBox2.Controls.Add(this.dpDateVon);
            this.groupBox2.Controls.Add(this.tbSuche);
            this.groupBox2.Controls.Add(this.cobDokFilter);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(845, 92);
            this.groupBox2.TabIndex = 33;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Suche";
            // 
            // cbNurgültige
            // 
            this.cbNurgültige.Checked = true;
            this.cbNurgültige.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbNurgültige.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.cbNurgültige.Location = new System.Drawing.Point(521, 55);
            this.cbNurgültige.Name = "cbNurgültige";
            this.cbNurgültige.ProtectedHelperMessage = null;
            this.cbNurgültige.Size = new System.Drawing.Size(111, 21);
            this.cbNurgültige.TabIndex = 40;
            this.cbNurgültige.Text = "Nur Gültige";
            this.cbNurgültige.UseVisualStyleBackColor = true;
            this.cbNurgültige.CheckedChanged += new System.EventHandler(this.cbNurgültige_CheckedChanged);
            // 
            // cbWiedervorlage
            // 
            this.cbWiedervorlage.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.cbWiedervorlage.Location = new System.Drawing.Point(328, 55);
            this.cbWiedervorlage.Name = "cbWiedervorlage";
            this.cbWiedervorlage.ProtectedHelperMessage = null;
            this.cbWiedervorlage.Size = new System.Drawing.Size(187, 21);
            this.cbWiedervorlage.TabIndex = 39;
            this.cbWiedervorlage.Text = "Wiedervorlage bevorstehend";
            this.toolTip.SetToolTip(this.cbWiedervorlage, "Zeigt nur solche Dokumente an, deren Wiedervorlagedatum in weniger als 2 Wochen b" +
        "evorsteht.");
            this.cbWiedervorlage.UseVisualStyleBackColor = true;
            this.cbWiedervorlage.CheckedChanged += new System.EventHandler(this.cbWiedervorlage_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(506, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 21);
            this.label2.TabIndex = 37;
            this.label2.Text = "bis";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(304, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(102, 21);
            this.label1.TabIndex = 36;
            this.label1.Text = "Archiviert von";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dpDateBis
            // 
            this.dpDateBis.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.dpDateBis.Location = new System.Drawing.Point(544, 26);
            this.dpDateBis.MaxDate = new System.DateTime(9999, 1, 1, 0, 0, 0, 0);
            this.dpDateBis.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.dpDateBis.Name = "dpDateBis";
            this.dpDateBis.Size = new System.Drawing.Size(88, 21);
            this.dpDateBis.TabIndex = 35;
            this.dpDateBis.ContentChanged += new System.EventHandler(this.dpDateBis_AuswahlGeändert);
            // 
            // dpDateVon
            // 
            this.dpDateVon.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.dpDateVon.Location = new System.Drawing.Point(409, 26);
            this.dpDateVon.MaxDate = new System.DateTime(9999, 1, 1, 0, 0, 0, 0);
            this.dpDateVon.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.dpDateVon.Name = "dpDateVon";
            this.dpDateVon.Size = new System.Drawing.Size(88, 21);
            this.dpDateVon.TabIndex = 34;
            this.dpDateVon.ContentChanged += new System.EventHandler(this.dpDateVon_AuswahlGeändert);
            // 
            // tbSuche
            // 
            this.tbSuche.Location = new System.Drawing.Point(34, 25);
            this.tbSuche.Name = "tbSuche";
            this.tbSuche.Size = new System.Drawing.Size(151, 21);
            this.tbSuche.TabIndex = 33;
            this.tbSuche.TextChangedComplete += new System.EventHandler(this.tbSuche_TextChangedComplete);
            // 
            // cobDokFilter
            // 
            this.cobDokFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobDokFilter.FormattingEnabled = true;
            this.cobDokFilter.Location = new System.Drawing.Point(186, 25);
            this.cobDokFilter.Name = "cbDocFilter";
            this.cobDokFilter.Size = new System.Drawing.Size(103, 23);
            this.cobDokFilter.TabIndex = 32;
            // 
            // label13
            // 
            this.label13.Image = ((System.Drawing.Image)(resources.GetObject("label13.Image")));
            this.label13.Location = new System.Drawing.Point(6, 23);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(22, 22);
            this.label13.TabIndex = 29;
            // 
            // lvDokumente
            // 
            this.lvDokumente.AllowColumnReorder = true;
            this.lvDokumente.BackColor = System.Drawing.SystemColors.Window;
            this.lvDokumente.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chDokumentId,
            this.chDokumentBezeichnung,
            this.chDokumentArt,
            this.chDokumentStatus});
            this.lvDokumente.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvDokumente.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvDokumente.FullRowSelect = true;
            this.lvDokumente.GridLines = true;
            this.lvDokumente.HideSelection = false;
            this.lvDokumente.ItemBearbeitenAktion = WindowsControlLibrary.SpecialControls.ItemBearbeitenAktion.BearbeitenAktiviert;
            this.lvDokumente.Location = new System.Drawing.Point(3, 17);
            this.lvDokumente.Name = "lvDokumente";
            this.lvDokumente.Size = new System.Drawing.Size(839, 140);
            this.lvDokumente.SpalteAnpassen = true;
            this.lvDokumente.TabIndex = 40;
            this.lvDokumente.UseCompatibleStateImageBehavior = false;
            this.lvDokumente.View = System.Windows.Forms.View.Details;
            this.lvDokumente.VirtualMode = true;
            this.lvDokumente.SelectedIndexChanged += new System.EventHandler(this.lvDokumente_SelectedIndexChanged);
            this.lvDokumente.DoubleClick += new System.EventHandler(this.lvDokumente_DoubleClick);
            // 
            // chDokumentId
            // 
            this.chDokumentId.Text = "Dms-ID";
            // 
            // chDokumentBezeichnung
            // 
            this.chDokumentBezeichnung.Text = "Bezeichnung";
            // 
            // chDokumentArt
            // 
            this.chDokumentArt.Text = "Dokumentart";
            this.chDokumentArt.Width = 120;
            // 
            // chDokumentStatus
            // 
            this.chDokumentStatus.Text = "Status";
            this.chDokumentStatus.Width = 108;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lvDokumente);
            this.groupBox1.Controls.Add(this.zephirSplitter1);
            this.groupBox1.Controls.Add(this.lvFolgeBelege);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 92);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(845, 413);
            this.groupBox1.TabIndex = 34;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Dokumente";
            // 
            // zephirSplitter1
            // 
            this.zephirSplitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.zephirSplitter1.Location = new System.Drawing.Point(3, 157);
            this.zephirSplitter1.MinExtra = 250;
            this.zephirSplitter1.MinSize = 250;
            this.zephirSplitter1.Name = "zephirSplitter1";
            this.zephirSplitter1.Size = new System.Drawing.Size(839, 16);
            this.zephirSplitter1.TabIndex = 25;
            this.zephirSplitter1.TabStop = false;
            // 
            // lvFolgeBelege
            // 
            this.lvFolgeBelege.AllowColumnReorder = true;
            this.lvFolgeBelege.BackColor = System.Drawing.SystemColors.Window;
            this.lvFolgeBelege.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chBelegnummer,
            this.chBelegtyp,
            this.chDatum,
            this.chBelegAdresse,
            this.chGeschäftspartner,
            this.chDokumentAnzahl,
            this.chVorgängerBelegID});
            this.lvFolgeBelege.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lvFolgeBelege.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvFolgeBelege.FullRowSelect = true;
            this.lvFolgeBelege.GridLines = true;
            this.lvFolgeBelege.HideSelection = false;
            this.lvFolgeBelege.Location = new System.Drawing.Point(3, 173);
            this.lvFolgeBelege.MultiSelect = true;
            this.lvFolgeBelege.Name = "lvFolgeBelege";
            this.lvFolgeBelege.Size = new System.Drawing.Size(839, 237);
            this.lvFolgeBelege.SpalteAnpassen = true;
            this.lvFolgeBelege.TabIndex = 24;
            this.lvFolgeBelege.UseCompatibleStateImageBehavior = false;
            this.lvFolgeBelege.View = System.Windows.Forms.View.Details;
            this.lvFolgeBelege.SelectedIndexChanged += new System.EventHandler(this.lvFolgeBelege_SelectedIndexChanged);
            // 
            // chBelegnummer
            // 
            this.chBelegnummer.Text = "Belegnummer";
            this.chBelegnummer.Width = 143;
            // 
            // chBelegtyp
            // 
            this.chBelegtyp.Text = "Belegtyp";
            this.chBelegtyp.Width = 145;
            // 
            // chDatum
            // 
            this.chDatum.Text = "Datum vom";
            this.chDatum.Width = 124;
            // 
            // chBelegAdresse
            // 
            this.chBelegAdresse.Text = "Belegadresse";
            this.chBelegAdresse.Width = 113;
            // 
            // chGeschäftspartner
            // 
            this.chGeschäftspartner.Text = "Geschäftspartner";
            this.chGeschäftspartner.Width = 112;
            // 
            // chDokumentAnzahl
            // 
            this.chDokumentAnzahl.Text = "Dokumente";
            this.chDokumentAnzahl.Width = 80;
            // 
            // chVorgängerBelegID
            // 
            this.chVorgängerBelegID.Text = "VorgängerbelegID";
            this.chVorgängerBelegID.Width = 144;
            // 
            // EcoDmsDokumenteSuchPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "EcoDmsDokumenteSuchPanel";
            this.Size = new System.Drawing.Size(845, 505);
            this.Load += new System.EventHandler(this.EcoDmsDokumenteSuchPanel_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox2;
        private WindowsControlLibrary.SpecialControls.TextChangedCompleteTextBox tbSuche;
        private System.Windows.Forms.ComboBox cobDokFilter;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox1;
        private WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE dpDateBis;
        private WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE dpDateVon;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private WindowsControlLibrary.BaseControls.ListViewControl.BaseListView lvFolgeBelege;
        public System.Windows.Forms.ColumnHeader chBelegnummer;
        public System.Windows.Forms.ColumnHeader chBelegtyp;
        public System.Windows.Forms.ColumnHeader chDatum;
        public System.Windows.Forms.ColumnHeader chVorgängerBelegID;
        private WindowsControlLibrary.BaseControls.ZephirSplitter zephirSplitter1;
        private WindowsControlLibrary.BaseControls.ZephirCheckBox cbWiedervorlage;
        private WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView lvDokumente;
        private System.Windows.Forms.ColumnHeader chDokumentId;
        private System.Windows.Forms.ColumnHeader chDokumentBezeichnung;
        private System.Windows.Forms.ColumnHeader chDokumentArt;
        private System.Windows.Forms.ColumnHeader chDokumentStatus;
        public System.Windows.Forms.ColumnHeader chBelegAdresse;
        public System.Windows.Forms.ColumnHeader chGeschäftspartner;
        public System.Windows.Forms.ColumnHeader chDokumentAnzahl;
        private WindowsControlLibrary.BaseControls.ZephirCheckBox cbNurgültige;
    }
}
