namespace WindowsControlLibrary.BaseControls.ListViewControl
{
    partial class SucheInListViewAdvanced
    {
        /// <summary>
        /// Erforderliche Designervariable.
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

        #region Vom Windows Form-Designer generierter Code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buSuchenWeiter = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.buSchliessen = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.zephirLabel2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbSuchtext = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.buSuchenZurueck = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.rightClickMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.vorwärtsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rückwärtsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.schließenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rightClickMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // buSuchenWeiter
            // 
            this.buSuchenWeiter.Location = new System.Drawing.Point(177, 36);
            this.buSuchenWeiter.Name = "buSuchenWeiter";
            this.buSuchenWeiter.Size = new System.Drawing.Size(92, 23);
            this.buSuchenWeiter.TabIndex = 3;
            this.buSuchenWeiter.Text = "Vorwärts";
            this.buSuchenWeiter.UseVisualStyleBackColor = true;
            this.buSuchenWeiter.Click += new System.EventHandler(this.buSuchenWeiter_Click);
            // 
            // buSchliessen
            // 
            this.buSchliessen.Location = new System.Drawing.Point(275, 36);
            this.buSchliessen.Name = "buSchliessen";
            this.buSchliessen.Size = new System.Drawing.Size(83, 23);
            this.buSchliessen.TabIndex = 5;
            this.buSchliessen.Text = "Schließen";
            this.buSchliessen.UseVisualStyleBackColor = true;
            this.buSchliessen.Click += new System.EventHandler(this.buSchliessen_Click);
            // 
            // zephirLabel2
            // 
            this.zephirLabel2.AutoSize = true;
            this.zephirLabel2.Location = new System.Drawing.Point(12, 12);
            this.zephirLabel2.Name = "zephirLabel2";
            this.zephirLabel2.Size = new System.Drawing.Size(52, 15);
            this.zephirLabel2.TabIndex = 6;
            this.zephirLabel2.Text = "Suchen:";
            this.zephirLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbSuchtext
            // 
            this.tbSuchtext.Location = new System.Drawing.Point(81, 9);
            this.tbSuchtext.MaxLength = 32767;
            this.tbSuchtext.Name = "tbSuchtext";
            this.tbSuchtext.Size = new System.Drawing.Size(277, 21);
            this.tbSuchtext.TabIndex = 2;
            // 
            // buSuchenZurueck
            // 
            this.buSuchenZurueck.Location = new System.Drawing.Point(81, 36);
            this.buSuchenZurueck.Name = "buSuchenZurueck";
            this.buSuchenZurueck.Size = new System.Drawing.Size(90, 23);
            this.buSuchenZurueck.TabIndex = 7;
            this.buSuchenZurueck.Text = "Rückwärts";
            this.buSuchenZurueck.UseVisualStyleBackColor = true;
            this.buSuchenZurueck.Click += new System.EventHandler(this.buSuchenZurueck_Click);
            // 
            // rightClickMenuStrip
            // 
            this.rightClickMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.vorwärtsToolStripMenuItem,
            this.rückwärtsToolStripMenuItem,
            this.schließenToolStripMenuItem});
            this.rightClickMenuStrip.Name = "rightClickMenuStrip";
            this.rightClickMenuStrip.Size = new System.Drawing.Size(153, 92);
            // 
            // vorwärtsToolStripMenuItem
            // 
            this.vorwärtsToolStripMenuItem.Name = "vorwärtsToolStripMenuItem";
            this.vorwärtsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.vorwärtsToolStripMenuItem.Text = "Vorwärts";
            this.vorwärtsToolStripMenuItem.Click += new System.EventHandler(this.vorwärtsToolStripMenuItem_Click);
            // 
            // rückwärtsToolStripMenuItem
            // 
            this.rückwärtsToolStripMenuItem.Name = "rückwärtsToolStripMenuItem";
            this.rückwärtsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.rückwärtsToolStripMenuItem.Text = "Rückwärts";
            this.rückwärtsToolStripMenuItem.Click += new System.EventHandler(this.rückwärtsToolStripMenuItem_Click);
            // 
            // schließenToolStripMenuItem
            // 
            this.schließenToolStripMenuItem.Name = "schließenToolStripMenuItem";
            this.schließenToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.schließenToolStripMenuItem.Text = "Schließen";
            this.schließenToolStripMenuItem.Click += new System.EventHandler(this.schließenToolStripMenuItem_Click);
            // 
            // SucheInListViewAdvanced
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(370, 67);
            this.Controls.Add(this.buSuchenZurueck);
            this.Controls.Add(this.tbSuchtext);
            this.Controls.Add(this.zephirLabel2);
            this.Controls.Add(this.buSchliessen);
            this.Controls.Add(this.buSuchenWeiter);
            this.Name = "SucheInListViewAdvanced";
            this.Text = "Positionssuche";
            this.rightClickMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private WindowsControlLibrary.BaseControls.ZephirButton buSuchenWeiter;
        private WindowsControlLibrary.BaseControls.ZephirButton buSchliessen;
        private WindowsControlLibrary.BaseControls.ZephirLabel zephirLabel2;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbSuchtext;
        private WindowsControlLibrary.BaseControls.ZephirButton buSuchenZurueck;
        private System.Windows.Forms.ContextMenuStrip rightClickMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem vorwärtsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rückwärtsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem schließenToolStripMenuItem;
    }
}
