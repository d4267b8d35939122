namespace Forms.Einrichtung
{
    partial class ProfilAuswahlListView
    {
        private global::System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        private void InitializeComponent()
        {
            listView1 = new WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView();
            chProfilID = new System.Windows.Forms.ColumnHeader();
            chProfilBezeichnung = new System.Windows.Forms.ColumnHeader();
            chProfilBeschreibung = new System.Windows.Forms.ColumnHeader();
            SuspendLayout();
            // 
            // listView1
            // 
            listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { chProfilID, chProfilBezeichnung, chProfilBeschreibung });
            listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            listView1.FullRowSelect = true;
            listView1.GridLines = true;
            listView1.HideSelection = false;
            listView1.Location = new System.Drawing.Point(0, 0);
            listView1.Name = "listView1";
            listView1.Size = new System.Drawing.Size(408, 328);
            listView1.TabIndex = 0;
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.View = System.Windows.Forms.View.Details;
            // 
            // chProfilID
            // 
            chProfilID.Text = "ProfilID";
            chProfilID.Width = 63;
            // 
            // chProfilBezeichnung
            // 
            chProfilBezeichnung.Text = "Bezeichnung";
            chProfilBezeichnung.Width = 104;
            // 
            // chProfilBeschreibung
            // 
            chProfilBeschreibung.Text = "Beschreibung";
            chProfilBeschreibung.Width = 237;
            // 
            // ProfilAuswahlListView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(listView1);
            Name = "ProfilAuswahlListView";
            Size = new System.Drawing.Size(408, 328);
            ResumeLayout(false);
        }

        #endregion
        private WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView listView1;
        private System.Windows.Forms.ColumnHeader chProfilID;
        private System.Windows.Forms.ColumnHeader chProfilBezeichnung;
        private System.Windows.Forms.ColumnHeader chProfilBeschreibung;
    }
}
