namespace WindowsControlLibrary.Benutzerverwaltung
{
    partial class RollenRechteControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RollenRechteControl));
            this.gbRollenRechte_D = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.cbRoleDelete_D = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbRoleRead_D = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbRoleWrite_D = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbRoleCreate_D = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.gbRollenRechte_A = new System.Windows.Forms.GroupBox();
            this.button3 = new System.Windows.Forms.Button();
            this.cbRoleDelete_A = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbRoleRead_A = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbRoleWrite_A = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.cbRoleCreate_A = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.zlvRollen2 = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
            this.chRollen2 = new System.Windows.Forms.ColumnHeader();
            this.zlvRollen1 = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
            this.chRollen1 = new System.Windows.Forms.ColumnHeader();
            this.chRechte = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.zbKeineRollen = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.zbAlleRollen = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.zbMinusRolle = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.zbPlusRolle = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.gbRollenRechte_D.SuspendLayout();
            this.gbRollenRechte_A.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbRollenRechte_D
            // 
            this.gbRollenRechte_D.Controls.Add(this.button1);
            this.gbRollenRechte_D.Controls.Add(this.cbRoleDelete_D);
            this.gbRollenRechte_D.Controls.Add(this.cbRoleRead_D);
            this.gbRollenRechte_D.Controls.Add(this.cbRoleWrite_D);
            this.gbRollenRechte_D.Controls.Add(this.cbRoleCreate_D);
            this.gbRollenRechte_D.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbRollenRechte_D.Location = new System.Drawing.Point(8, 473);
            this.gbRollenRechte_D.Name = "gbRollenRechte_D";
            this.gbRollenRechte_D.Size = new System.Drawing.Size(485, 40);
            this.gbRollenRechte_D.TabIndex = 72;
            this.gbRollenRechte_D.TabStop = false;
            this.gbRollenRechte_D.Text = " Rechte entzogen";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(424, 13);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(51, 20);
            this.button1.TabIndex = 62;
            this.button1.Text = "Alles";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // cbRoleDelete_D
            // 
            this.cbRoleDelete_D.Location = new System.Drawing.Point(320, 16);
            this.cbRoleDelete_D.Name = "cbRoleDelete_D";
            this.cbRoleDelete_D.ProtectedHelperMessage = null;
            this.cbRoleDelete_D.Size = new System.Drawing.Size(96, 20);
            this.cbRoleDelete_D.TabIndex = 3;
            this.cbRoleDelete_D.Tag = "128";
            this.cbRoleDelete_D.Text = "Löschen (x)";
            this.cbRoleDelete_D.Click += new System.EventHandler(this.cbRole_Click);
            // 
            // cbRoleRead_D
            // 
            this.cbRoleRead_D.Location = new System.Drawing.Point(16, 16);
            this.cbRoleRead_D.Name = "cbRoleRead_D";
            this.cbRoleRead_D.ProtectedHelperMessage = null;
            this.cbRoleRead_D.Size = new System.Drawing.Size(80, 20);
            this.cbRoleRead_D.TabIndex = 1;
            this.cbRoleRead_D.Tag = "16";
            this.cbRoleRead_D.Text = "Lesen (l)";
            this.cbRoleRead_D.Click += new System.EventHandler(this.cbRole_Click);
            // 
            // cbRoleWrite_D
            // 
            this.cbRoleWrite_D.Location = new System.Drawing.Point(104, 16);
            this.cbRoleWrite_D.Name = "cbRoleWrite_D";
            this.cbRoleWrite_D.ProtectedHelperMessage = null;
            this.cbRoleWrite_D.Size = new System.Drawing.Size(104, 20);
            this.cbRoleWrite_D.TabIndex = 2;
            this.cbRoleWrite_D.Tag = "32";
            this.cbRoleWrite_D.Text = "Schreiben (s)";
            this.cbRoleWrite_D.Click += new System.EventHandler(this.cbRole_Click);
            // 
            // cbRoleCreate_D
            // 
            this.cbRoleCreate_D.Location = new System.Drawing.Point(216, 16);
            this.cbRoleCreate_D.Name = "cbRoleCreate_D";
            this.cbRoleCreate_D.ProtectedHelperMessage = null;
            this.cbRoleCreate_D.Size = new System.Drawing.Size(96, 20);
            this.cbRoleCreate_D.TabIndex = 4;
            this.cbRoleCreate_D.Tag = "64";
            this.cbRoleCreate_D.Text = "Erstellen (e)";
            this.cbRoleCreate_D.Click += new System.EventHandler(this.cbRole_Click);
            // 
            // gbRollenRechte_A
            // 
            this.gbRollenRechte_A.Controls.Add(this.button3);
            this.gbRollenRechte_A.Controls.Add(this.cbRoleDelete_A);
            this.gbRollenRechte_A.Controls.Add(this.cbRoleRead_A);
            this.gbRollenRechte_A.Controls.Add(this.cbRoleWrite_A);
            this.gbRollenRechte_A.Controls.Add(this.cbRoleCreate_A);
            this.gbRollenRechte_A.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbRollenRechte_A.Location = new System.Drawing.Point(8, 433);
            this.gbRollenRechte_A.Name = "gbRollenRechte_A";
            this.gbRollenRechte_A.Size = new System.Drawing.Size(485, 40);
            this.gbRollenRechte_A.TabIndex = 71;
            this.gbRollenRechte_A.TabStop = false;
            this.gbRollenRechte_A.Text = " Rechte erteilt";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(424, 13);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(51, 20);
            this.button3.TabIndex = 62;
            this.button3.Text = "Alles";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // cbRoleDelete_A
            // 
            this.cbRoleDelete_A.Location = new System.Drawing.Point(320, 16);
            this.cbRoleDelete_A.Name = "cbRoleDelete_A";
            this.cbRoleDelete_A.ProtectedHelperMessage = null;
            this.cbRoleDelete_A.Size = new System.Drawing.Size(96, 20);
            this.cbRoleDelete_A.TabIndex = 3;
            this.cbRoleDelete_A.Tag = "8";
            this.cbRoleDelete_A.Text = "Löschen (X)";
            this.cbRoleDelete_A.Click += new System.EventHandler(this.cbRole_Click);
            // 
            // cbRoleRead_A
            // 
            this.cbRoleRead_A.Location = new System.Drawing.Point(16, 16);
            this.cbRoleRead_A.Name = "cbRoleRead_A";
            this.cbRoleRead_A.ProtectedHelperMessage = null;
            this.cbRoleRead_A.Size = new System.Drawing.Size(80, 20);
            this.cbRoleRead_A.TabIndex = 1;
            this.cbRoleRead_A.Tag = "1";
            this.cbRoleRead_A.Text = "Lesen (L)";
            this.cbRoleRead_A.Click += new System.EventHandler(this.cbRole_Click);
            // 
            // cbRoleWrite_A
            // 
            this.cbRoleWrite_A.Location = new System.Drawing.Point(104, 16);
            this.cbRoleWrite_A.Name = "cbRoleWrite_A";
            this.cbRoleWrite_A.ProtectedHelperMessage = null;
            this.cbRoleWrite_A.Size = new System.Drawing.Size(104, 20);
            this.cbRoleWrite_A.TabIndex = 2;
            this.cbRoleWrite_A.Tag = "2";
            this.cbRoleWrite_A.Text = "Schreiben (S)";
            this.cbRoleWrite_A.Click += new System.EventHandler(this.cbRole_Click);
            // 
            // cbRoleCreate_A
            // 
            this.cbRoleCreate_A.Location = new System.Drawing.Point(216, 16);
            this.cbRoleCreate_A.Name = "cbRoleCreate_A";
            this.cbRoleCreate_A.ProtectedHelperMessage = null;
            this.cbRoleCreate_A.Size = new System.Drawing.Size(96, 20);
            this.cbRoleCreate_A.TabIndex = 4;
            this.cbRoleCreate_A.Tag = "4";
            this.cbRoleCreate_A.Text = "Erstellen (E)";
            this.cbRoleCreate_A.Click += new System.EventHandler(this.cbRole_Click);
            // 
            // zlvRollen2
            // 
            this.zlvRollen2.AllowColumnReorder = true;
            this.zlvRollen2.BackColor = System.Drawing.SystemColors.Window;
            this.zlvRollen2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chRollen2});
            this.zlvRollen2.Dock = System.Windows.Forms.DockStyle.Right;
            this.zlvRollen2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.zlvRollen2.FullRowSelect = true;
            this.zlvRollen2.GridLines = true;
            this.zlvRollen2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.zlvRollen2.HideSelection = false;
            this.zlvRollen2.Location = new System.Drawing.Point(262, 0);
            this.zlvRollen2.Name = "zlvRollen2";
            this.zlvRollen2.Size = new System.Drawing.Size(223, 421);
            this.zlvRollen2.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.zlvRollen2.SpalteAnpassen = true;
            this.zlvRollen2.TabIndex = 66;
            this.zlvRollen2.UseCompatibleStateImageBehavior = false;
            this.zlvRollen2.View = System.Windows.Forms.View.Details;
            this.zlvRollen2.ItemActivate += new System.EventHandler(this.zbPlusRolle_Click);
            // 
            // chRollen2
            // 
            this.chRollen2.Text = "Rollen";
            this.chRollen2.Width = 190;
            // 
            // zlvRollen1
            // 
            this.zlvRollen1.AllowColumnReorder = true;
            this.zlvRollen1.BackColor = System.Drawing.SystemColors.Window;
            this.zlvRollen1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chRollen1,
            this.chRechte});
            this.zlvRollen1.Dock = System.Windows.Forms.DockStyle.Left;
            this.zlvRollen1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.zlvRollen1.FullRowSelect = true;
            this.zlvRollen1.GridLines = true;
            this.zlvRollen1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.zlvRollen1.HideSelection = false;
            this.zlvRollen1.Location = new System.Drawing.Point(0, 0);
            this.zlvRollen1.Name = "zlvRollen1";
            this.zlvRollen1.Size = new System.Drawing.Size(222, 421);
            this.zlvRollen1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.zlvRollen1.SpalteAnpassen = true;
            this.zlvRollen1.TabIndex = 65;
            this.zlvRollen1.UseCompatibleStateImageBehavior = false;
            this.zlvRollen1.View = System.Windows.Forms.View.Details;
            this.zlvRollen1.ItemActivate += new System.EventHandler(this.zbMinusRolle_Click);
            this.zlvRollen1.SelectedIndexChanged += new System.EventHandler(this.zlvRollen1_SelectedIndexChanged);
            // 
            // chRollen1
            // 
            this.chRollen1.Text = "Rollen";
            this.chRollen1.Width = 180;
            // 
            // chRechte
            // 
            this.chRechte.Text = "Rechte";
            this.chRechte.Width = 51;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.zbKeineRollen);
            this.panel1.Controls.Add(this.zbAlleRollen);
            this.panel1.Controls.Add(this.zbMinusRolle);
            this.panel1.Controls.Add(this.zbPlusRolle);
            this.panel1.Controls.Add(this.zlvRollen1);
            this.panel1.Controls.Add(this.zlvRollen2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(8, 8);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.panel1.Size = new System.Drawing.Size(485, 425);
            this.panel1.TabIndex = 73;
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // zbKeineRollen
            // 
            this.zbKeineRollen.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.zbKeineRollen.Image = ((System.Drawing.Image)(resources.GetObject("zbKeineRollen.Image")));
            this.zbKeineRollen.Location = new System.Drawing.Point(228, 282);
            this.zbKeineRollen.Name = "zbKeineRollen";
            this.zbKeineRollen.Size = new System.Drawing.Size(28, 64);
            this.zbKeineRollen.TabIndex = 74;
            this.zbKeineRollen.Click += new System.EventHandler(this.zbKeineRollen_Click);
            // 
            // zbAlleRollen
            // 
            this.zbAlleRollen.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.zbAlleRollen.Image = ((System.Drawing.Image)(resources.GetObject("zbAlleRollen.Image")));
            this.zbAlleRollen.Location = new System.Drawing.Point(228, 74);
            this.zbAlleRollen.Name = "zbAlleRollen";
            this.zbAlleRollen.Size = new System.Drawing.Size(28, 64);
            this.zbAlleRollen.TabIndex = 73;
            this.zbAlleRollen.Click += new System.EventHandler(this.zbAlleRollen_Click);
            // 
            // zbMinusRolle
            // 
            this.zbMinusRolle.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.zbMinusRolle.Image = ((System.Drawing.Image)(resources.GetObject("zbMinusRolle.Image")));
            this.zbMinusRolle.Location = new System.Drawing.Point(228, 218);
            this.zbMinusRolle.Name = "zbMinusRolle";
            this.zbMinusRolle.Size = new System.Drawing.Size(28, 56);
            this.zbMinusRolle.TabIndex = 72;
            this.zbMinusRolle.Click += new System.EventHandler(this.zbMinusRolle_Click);
            // 
            // zbPlusRolle
            // 
            this.zbPlusRolle.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.zbPlusRolle.Image = ((System.Drawing.Image)(resources.GetObject("zbPlusRolle.Image")));
            this.zbPlusRolle.Location = new System.Drawing.Point(228, 146);
            this.zbPlusRolle.Name = "zbPlusRolle";
            this.zbPlusRolle.Size = new System.Drawing.Size(28, 64);
            this.zbPlusRolle.TabIndex = 71;
            this.zbPlusRolle.Click += new System.EventHandler(this.zbPlusRolle_Click);
            // 
            // RollenRechteControl
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.gbRollenRechte_A);
            this.Controls.Add(this.gbRollenRechte_D);
            this.Name = "RollenRechteControl";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Size = new System.Drawing.Size(501, 521);
            this.gbRollenRechte_D.ResumeLayout(false);
            this.gbRollenRechte_A.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbRollenRechte_D;
        internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbRoleDelete_D;
        internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbRoleRead_D;
        internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbRoleWrite_D;
        internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbRoleCreate_D;
        private System.Windows.Forms.GroupBox gbRollenRechte_A;
        internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbRoleDelete_A;
        internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbRoleRead_A;
        internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbRoleWrite_A;
        internal WindowsControlLibrary.BaseControls.ZephirCheckBox cbRoleCreate_A;
        private BaseControls.ListViewControl.BaseListView zlvRollen1;
        private BaseControls.ListViewControl.BaseListView zlvRollen2;
        private System.Windows.Forms.ColumnHeader chRechte;
        private System.Windows.Forms.ColumnHeader chRollen2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ColumnHeader chRollen1;
        private System.Windows.Forms.Panel panel1;
        private BaseControls.ZephirButton zbPlusRolle;
        private BaseControls.ZephirButton zbMinusRolle;
        private BaseControls.ZephirButton zbKeineRollen;
        private BaseControls.ZephirButton zbAlleRollen;
    }
}
