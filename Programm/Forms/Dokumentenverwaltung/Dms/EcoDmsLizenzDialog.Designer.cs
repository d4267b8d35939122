namespace Forms.Dokumentenverwaltung.Dms
{
    partial class EcoDmsLizenzDialog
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
            this.lblVersion = new System.Windows.Forms.Label();
            this.lbLizenzinformationen = new System.Windows.Forms.ListBox();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(298, 8);
            // 
            // buOK
            // 
            this.buOK.Location = new System.Drawing.Point(210, 8);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Location = new System.Drawing.Point(0, 356);
            this.buttonPanel.Size = new System.Drawing.Size(384, 40);
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(12, 9);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(51, 15);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.Text = "Version:";
            // 
            // lbLizenzinformationen
            // 
            this.lbLizenzinformationen.FormattingEnabled = true;
            this.lbLizenzinformationen.ItemHeight = 15;
            this.lbLizenzinformationen.Location = new System.Drawing.Point(12, 35);
            this.lbLizenzinformationen.Name = "lbLizenzinformationen";
            this.lbLizenzinformationen.Size = new System.Drawing.Size(360, 304);
            this.lbLizenzinformationen.TabIndex = 1;
            // 
            // EcoDmsLizenzDialog
            // 
            this.ClientSize = new System.Drawing.Size(384, 396);
            this.Controls.Add(this.lbLizenzinformationen);
            this.Controls.Add(this.lblVersion);
            this.FormSize = new System.Drawing.Size(400, 435);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "EcoDmsLizenzDialog";
            this.Text = "Lizenz- und Serverinformationen";
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.lbLizenzinformationen, 0);
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.ListBox lbLizenzinformationen;
    }
}
