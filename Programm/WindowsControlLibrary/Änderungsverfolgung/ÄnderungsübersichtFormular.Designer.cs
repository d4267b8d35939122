namespace WindowsControlLibrary.Änderungsverfolgung
{
    partial class ÄnderungsübersichtFormular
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ÄnderungsübersichtFormular));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.zephirToolBar2 = new WindowsControlLibrary.BaseControls.ZephirToolBar();
            this.buAktualisieren = new System.Windows.Forms.ToolBarButton();
            this.buAufräumen = new System.Windows.Forms.ToolBarButton();
            this.buDrucken = new System.Windows.Forms.ToolBarButton();
            this.buHilfe = new System.Windows.Forms.ToolBarButton();
            this.buBeenden = new System.Windows.Forms.ToolBarButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cobÄnderung = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.zephirLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.dateVon = new WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE();
            this.ucBenutzer = new WindowsControlLibrary.Benutzerverwaltung.UserPicker();
            this.dateBis = new WindowsControlLibrary.BaseControls.ZephirDatePicker_OBSOLETE();
            this.zephirLabel2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zephirLabel3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.cobModul = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.vlvHistory = new WindowsControlLibrary.SpecialControls.FenvitoVirtualListView_OBSOLETE();
            this.chModul = new System.Windows.Forms.ColumnHeader();
            this.chDatensatz = new System.Windows.Forms.ColumnHeader();
            this.chDate = new System.Windows.Forms.ColumnHeader();
            this.chChange = new System.Windows.Forms.ColumnHeader();
            this.chUser = new System.Windows.Forms.ColumnHeader();
            this.chÄnderungsstatus = new System.Windows.Forms.ColumnHeader();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            // 
            // zephirToolBar2
            // 
            this.zephirToolBar2.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.zephirToolBar2.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.buAktualisieren,
            this.buAufräumen,
            this.buDrucken,
            this.buHilfe,
            this.buBeenden});
            this.zephirToolBar2.ButtonSize = new System.Drawing.Size(80, 40);
            this.zephirToolBar2.DropDownArrows = true;
            this.zephirToolBar2.ImageList = this.imageList1;
            this.zephirToolBar2.Location = new System.Drawing.Point(0, 0);
            this.zephirToolBar2.Name = "zephirToolBar2";
            this.zephirToolBar2.ShowToolTips = true;
            this.zephirToolBar2.Size = new System.Drawing.Size(784, 44);
            this.zephirToolBar2.TabIndex = 5;
            this.zephirToolBar2.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.zephirToolBar2_ButtonClick);
            // 
            // buAktualisieren
            // 
            this.buAktualisieren.ImageIndex = 0;
            this.buAktualisieren.Name = "buAktualisieren";
            this.buAktualisieren.Text = "Aktualisieren";
            // 
            // buAufräumen
            // 
            this.buAufräumen.ImageIndex = 4;
            this.buAufräumen.Name = "buAufräumen";
            this.buAufräumen.Text = "Bereinigen";
            // 
            // buDrucken
            // 
            this.buDrucken.ImageIndex = 1;
            this.buDrucken.Name = "buDrucken";
            this.buDrucken.Text = "Drucken";
            // 
            // buHilfe
            // 
            this.buHilfe.ImageIndex = 3;
            this.buHilfe.Name = "buHilfe";
            this.buHilfe.Text = "Hilfe";
            // 
            // buBeenden
            // 
            this.buBeenden.ImageIndex = 2;
            this.buBeenden.Name = "buBeenden";
            this.buBeenden.Text = "Beenden";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cobÄnderung);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.zephirLabel1);
            this.groupBox2.Controls.Add(this.dateVon);
            this.groupBox2.Controls.Add(this.ucBenutzer);
            this.groupBox2.Controls.Add(this.dateBis);
            this.groupBox2.Controls.Add(this.zephirLabel2);
            this.groupBox2.Controls.Add(this.zephirLabel3);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.cobModul);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 44);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(784, 96);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Filter";
            // 
            // cobÄnderung
            // 
            this.cobÄnderung.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobÄnderung.Location = new System.Drawing.Point(530, 56);
            this.cobÄnderung.Name = "cobÄnderung";
            this.cobÄnderung.SelectedID = 0;
            this.cobÄnderung.Size = new System.Drawing.Size(236, 23);
            this.cobÄnderung.Tabelle = null;
            this.cobÄnderung.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(407, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Änderungstyp";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // zephirLabel1
            // 
            this.zephirLabel1.Location = new System.Drawing.Point(16, 24);
            this.zephirLabel1.Name = "zephirLabel1";
            this.zephirLabel1.Size = new System.Drawing.Size(55, 21);
            this.zephirLabel1.TabIndex = 2;
            this.zephirLabel1.Text = "Benutzer";
            this.zephirLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dateVon
            // 
            this.dateVon.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.dateVon.Location = new System.Drawing.Point(530, 24);
            this.dateVon.MaxDate = new System.DateTime(9999, 1, 1, 0, 0, 0, 0);
            this.dateVon.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.dateVon.Name = "dateVon";
            this.dateVon.Size = new System.Drawing.Size(88, 21);
            this.dateVon.TabIndex = 1;
            this.dateVon.ContentChanged += new System.EventHandler(this.dateVon_ContentChanged);
            // 
            // ucBenutzer
            // 
            this.ucBenutzer.Location = new System.Drawing.Point(88, 24);
            this.ucBenutzer.Name = "ucBenutzer";
            this.ucBenutzer.PersonalKompatibilität = false;
            this.ucBenutzer.Size = new System.Drawing.Size(304, 21);
            this.ucBenutzer.TabIndex = 0;
            // 
            // dateBis
            // 
            this.dateBis.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.dateBis.Location = new System.Drawing.Point(675, 24);
            this.dateBis.MaxDate = new System.DateTime(9999, 1, 1, 0, 0, 0, 0);
            this.dateBis.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.dateBis.Name = "dateBis";
            this.dateBis.Size = new System.Drawing.Size(88, 21);
            this.dateBis.TabIndex = 1;
            this.dateBis.ContentChanged += new System.EventHandler(this.dateBis_ContentChanged);
            // 
            // zephirLabel2
            // 
            this.zephirLabel2.Location = new System.Drawing.Point(407, 24);
            this.zephirLabel2.Name = "zephirLabel2";
            this.zephirLabel2.Size = new System.Drawing.Size(120, 21);
            this.zephirLabel2.TabIndex = 2;
            this.zephirLabel2.Text = "Änderung von";
            this.zephirLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // zephirLabel3
            // 
            this.zephirLabel3.Location = new System.Drawing.Point(629, 24);
            this.zephirLabel3.Name = "zephirLabel3";
            this.zephirLabel3.Size = new System.Drawing.Size(43, 21);
            this.zephirLabel3.TabIndex = 2;
            this.zephirLabel3.Text = "bis";
            this.zephirLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 23);
            this.label2.TabIndex = 3;
            this.label2.Text = "Modul";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cobModul
            // 
            this.cobModul.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobModul.Location = new System.Drawing.Point(88, 56);
            this.cobModul.Name = "cobModul";
            this.cobModul.SelectedID = 0;
            this.cobModul.Size = new System.Drawing.Size(304, 23);
            this.cobModul.Tabelle = null;
            this.cobModul.TabIndex = 4;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.vlvHistory);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 140);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(784, 321);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Änderungen";
            // 
            // vlvHistory
            // 
            this.vlvHistory.AllowColumnReorder = true;
            this.vlvHistory.BackColor = System.Drawing.SystemColors.Window;
            this.vlvHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chModul,
            this.chDatensatz,
            this.chDate,
            this.chChange,
            this.chUser,
            this.chÄnderungsstatus});
            this.vlvHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vlvHistory.ForeColor = System.Drawing.SystemColors.ControlText;
            this.vlvHistory.FullRowSelect = true;
            this.vlvHistory.GridLines = true;
            this.vlvHistory.HideSelection = false;
            this.vlvHistory.Location = new System.Drawing.Point(3, 17);
            this.vlvHistory.Name = "vlvHistory";
            this.vlvHistory.SekundärSortierung = null;
            this.vlvHistory.Size = new System.Drawing.Size(778, 301);
            this.vlvHistory.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.vlvHistory.SpalteAnpassen = true;
            this.vlvHistory.TabIndex = 2;
            this.vlvHistory.UseCompatibleStateImageBehavior = false;
            this.vlvHistory.View = System.Windows.Forms.View.Details;
            this.vlvHistory.ZweiteSortierungZulassen = true;
            this.vlvHistory.QueryItem += new WindowsControlLibrary.SpecialControls.QueryItemHandler(this.vlvHistory_QueryItem);
            // 
            // chModul
            // 
            this.chModul.Text = "Modul";
            // 
            // chDatensatz
            // 
            this.chDatensatz.Text = "Datensatz";
            this.chDatensatz.Width = 85;
            // 
            // chDate
            // 
            this.chDate.Text = "Zeit";
            this.chDate.Width = 108;
            // 
            // chChange
            // 
            this.chChange.Text = "Änderung";
            this.chChange.Width = 126;
            // 
            // chUser
            // 
            this.chUser.Text = "Bearbeiter";
            this.chUser.Width = 82;
            // 
            // chÄnderungsstatus
            // 
            this.chÄnderungsstatus.Text = "Änderungstyp";
            this.chÄnderungsstatus.Width = 113;
            // 
            // ÄnderungsübersichtFormular
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(784, 461);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.zephirToolBar2);
            this.Name = "ÄnderungsübersichtFormular";
            this.Text = "Änderungsübersicht";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ÄnderungsübersichtFormular_FormClosing);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
