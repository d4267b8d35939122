namespace Forms.Basis.Dms
{
    partial class DmsDokumentAuswahlDialog
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pbVorschau;
        private System.Windows.Forms.Panel panel1;
        private WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView lvDokumente;
        private System.Windows.Forms.ColumnHeader chID;
        private System.Windows.Forms.ColumnHeader chDateiname;
        private System.Windows.Forms.ColumnHeader chDokumentart;
        private System.Windows.Forms.ColumnHeader chArchivierungsdatum;
        private WindowsControlLibrary.SpecialControls.LoadingCircle loadingCircle1;
        private System.Windows.Forms.ColumnHeader chBemerkung;
        private System.Windows.Forms.ColumnHeader chDokumentstatus;
        private System.Windows.Forms.ColumnHeader chWiedervorlagedatum;
        private System.Windows.Forms.ColumnHeader chGültigAb;
        private System.Windows.Forms.ColumnHeader chGültigBis;
        private System.Windows.Forms.ColumnHeader chÄnderungsdatum;
        private System.Windows.Forms.ColumnHeader chHauptbelegNr;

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
            this.label1 = new System.Windows.Forms.Label();
            this.pbVorschau = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.loadingCircle1 = new WindowsControlLibrary.SpecialControls.LoadingCircle();
            this.lvDokumente = new WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView();
            this.chID = new System.Windows.Forms.ColumnHeader();
            this.chDateiname = new System.Windows.Forms.ColumnHeader();
            this.chDokumentart = new System.Windows.Forms.ColumnHeader();
            this.chDokumentstatus = new System.Windows.Forms.ColumnHeader();
            this.chArchivierungsdatum = new System.Windows.Forms.ColumnHeader();
            this.chWiedervorlagedatum = new System.Windows.Forms.ColumnHeader();
            this.chÄnderungsdatum = new System.Windows.Forms.ColumnHeader();
            this.chBemerkung = new System.Windows.Forms.ColumnHeader();
            this.chGültigAb = new System.Windows.Forms.ColumnHeader();
            this.chGültigBis = new System.Windows.Forms.ColumnHeader();
            this.chHauptbelegNr = new System.Windows.Forms.ColumnHeader();
            this.buttonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbVorschau)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(714, 8);
            // 
            // buOK
            // 
            this.buOK.Location = new System.Drawing.Point(626, 8);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Location = new System.Drawing.Point(0, 412);
            this.buttonPanel.Size = new System.Drawing.Size(800, 40);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(800, 34);
            this.label1.TabIndex = 0;
            this.label1.Text = "Wählen Sie bitte ein oder mehrere Dokumente aus.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbVorschau
            // 
            this.pbVorschau.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbVorschau.Location = new System.Drawing.Point(8, 25);
            this.pbVorschau.Name = "pbVorschau";
            this.pbVorschau.Size = new System.Drawing.Size(239, 318);
            this.pbVorschau.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbVorschau.TabIndex = 502;
            this.pbVorschau.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.loadingCircle1);
            this.panel1.Controls.Add(this.pbVorschau);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(546, 34);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(254, 378);
            this.panel1.TabIndex = 503;
            this.panel1.Visible = false;
            // 
            // loadingCircle1
            // 
            this.loadingCircle1.Active = false;
            this.loadingCircle1.Color = System.Drawing.Color.DarkGray;
            this.loadingCircle1.InnerCircleRadius = 8;
            this.loadingCircle1.Location = new System.Drawing.Point(91, 157);
            this.loadingCircle1.Name = "loadingCircle1";
            this.loadingCircle1.NumberSpoke = 10;
            this.loadingCircle1.OuterCircleRadius = 10;
            this.loadingCircle1.RotationSpeed = 100;
            this.loadingCircle1.Size = new System.Drawing.Size(75, 45);
            this.loadingCircle1.SpokeThickness = 4;
            this.loadingCircle1.TabIndex = 503;
            this.loadingCircle1.Text = "loadingCircle1";
            // 
            // lvDokumente
            // 
            this.lvDokumente.AllowColumnReorder = true;
            this.lvDokumente.BackColor = System.Drawing.SystemColors.Window;
            this.lvDokumente.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chID,
            this.chDateiname,
            this.chDokumentart,
            this.chDokumentstatus,
            this.chArchivierungsdatum,
            this.chWiedervorlagedatum,
            this.chÄnderungsdatum,
            this.chBemerkung,
            this.chGültigAb,
            this.chGültigBis,
            this.chHauptbelegNr});
            this.lvDokumente.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvDokumente.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvDokumente.FullRowSelect = true;
            this.lvDokumente.GridLines = true;
            this.lvDokumente.HideSelection = false;
            this.lvDokumente.ItemBearbeitenAktion = WindowsControlLibrary.SpecialControls.ItemBearbeitenAktion.Keine;
            this.lvDokumente.Location = new System.Drawing.Point(0, 34);
            this.lvDokumente.Name = "lvDokumente";
            this.lvDokumente.Size = new System.Drawing.Size(546, 378);
            this.lvDokumente.SpalteAnpassen = true;
            this.lvDokumente.TabIndex = 504;
            this.lvDokumente.UseCompatibleStateImageBehavior = false;
            this.lvDokumente.View = System.Windows.Forms.View.Details;
            this.lvDokumente.VirtualMode = true;
            this.lvDokumente.SelectedIndexChanged += new System.EventHandler(this.lvDoks_SelectedIndexChanged);
            this.lvDokumente.DoubleClick += new System.EventHandler(this.lvDoks_DoubleClick);
            // 
            // chID
            // 
            this.chID.Text = "ID";
            this.chID.Width = 59;
            // 
            // chDateiname
            // 
            this.chDateiname.Text = "Dateiname";
            this.chDateiname.Width = 144;
            // 
            // chDokumentart
            // 
            this.chDokumentart.Text = "Dokumentart";
            this.chDokumentart.Width = 97;
            // 
            // chDokumentstatus
            // 
            this.chDokumentstatus.Text = "Dokumentstatus";
            // 
            // chArchivierungsdatum
            // 
            this.chArchivierungsdatum.Text = "Archiviert am";
            this.chArchivierungsdatum.Width = 97;
            // 
            // chWiedervorlagedatum
            // 
            this.chWiedervorlagedatum.Text = "Wiedervorlage am";
            // 
            // chÄnderungsdatum
            // 
            this.chÄnderungsdatum.Text = "Änderungsdatum";
            // 
            // chBemerkung
            // 
            this.chBemerkung.Text = "Bemerkung";
            // 
            // chGültigAb
            // 
            this.chGültigAb.Text = "Gültig ab";
            // 
            // chGültigBis
            // 
            this.chGültigBis.Text = "Gültig Bis";
            // 
            // chHauptbelegNr
            // 
            this.chHauptbelegNr.Text = "Hauptbelegnummer";
            // 
            // DmsDokumentAuswahlDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 452);
            this.Controls.Add(this.lvDokumente);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.FormSize = new System.Drawing.Size(816, 491);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "DmsDokumentAuswahlDialog";
            this.Text = "Dokumentauswahl";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.lvDokumente, 0);
            this.buttonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbVorschau)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
