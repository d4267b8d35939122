namespace WindowsControlLibrary.BugReporterDialoge
{ partial class BugDialog
       { private System.ComponentModel.Container components = null;
              protected override void Dispose(
                     bool disposing)
                     { if (disposing &&
                            (components != null)) components.Dispose();
                                   base.Dispose(disposing);
                            }
                     #region Vom Windows Form-Designer generierter Code
                     /// <summary>
                     /// Erforderliche Methode für die Designerunterstützung. 
                     /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
                     /// </summary>
       private void InitializeComponent()
       {
              System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowsControlLibrary.BugReporterDialoge.BugDialog));
              this.buSenden = new System.Windows.Forms.Button();
              this.buSchließen = new System.Windows.Forms.Button();
              this.panel1 = new System.Windows.Forms.Panel();
              this.lMessage = new WindowsControlLibrary.BaseControls.ZephirLabel();
              this.lSenden = new WindowsControlLibrary.BaseControls.ZephirLabel();
              this.panel1.SuspendLayout();
              this.SuspendLayout();
              // 
              // buSenden
              // 
              this.buSenden.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
              this.buSenden.DialogResult = System.Windows.Forms.DialogResult.OK;
              this.buSenden.Location = new System.Drawing.Point(208, 145);
              this.buSenden.Name = "buSenden";
              this.buSenden.Size = new System.Drawing.Size(80, 23);
              this.buSenden.TabIndex = 0;
              this.buSenden.Text = "Senden";
              this.buSenden.Click += new System.EventHandler(this.buSenden_Click);
              // 
              // buSchließen
              // 
              this.buSchließen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
              this.buSchließen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
              this.buSchließen.Location = new System.Drawing.Point(296, 145);
              this.buSchließen.Name = "buSchließen";
              this.buSchließen.Size = new System.Drawing.Size(80, 23);
              this.buSchließen.TabIndex = 1;
              this.buSchließen.Text = "Beenden";
              this.buSchließen.Click += new System.EventHandler(this.buSchließen_Click);
              // 
              // panel1
              // 
              this.panel1.AutoScroll = true;
              this.panel1.Controls.Add(this.lMessage);
              this.panel1.Location = new System.Drawing.Point(15, 12);
              this.panel1.Name = "panel1";
              this.panel1.Size = new System.Drawing.Size(357, 65);
              this.panel1.TabIndex = 6;
              // 
              // lMessage
              // 
              this.lMessage.AutoSize = true;
              this.lMessage.Location = new System.Drawing.Point(0, 0);
              this.lMessage.MaximumSize = new System.Drawing.Size(340, 0);
              this.lMessage.Name = "lMessage";
              this.lMessage.Size = new System.Drawing.Size(105, 30);
              this.lMessage.TabIndex = 5;
              this.lMessage.Text = "<Fehlermeldung>\r\n<scrollfähig!>";
              this.lMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
              // 
              // lSenden
              // 
              this.lSenden.Location = new System.Drawing.Point(12, 90);
              this.lSenden.Name = "lSenden";
              this.lSenden.Size = new System.Drawing.Size(360, 36);
              this.lSenden.TabIndex = 3;
              this.lSenden.Text = "Bitte helfen Sie uns, unser Produkt zu verbessern.\r\nWollen Sie den Fehlerbericht an" +
    " die VALNEFEN AG senden?";
              this.lSenden.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
              // 
              // BugDialog
              // 
              this.AcceptButton = this.buSenden;
              this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
              this.CancelButton = this.buSchließen;
              this.ClientSize = new System.Drawing.Size(384, 176);
              this.Controls.Add(this.panel1);
              this.Controls.Add(this.lSenden);
              this.Controls.Add(this.buSchließen);
              this.Controls.Add(this.buSenden);
              this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
              this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
              this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
              this.MaximizeBox = false;
              this.MinimizeBox = false;
              this.Name = "BugDialog";
              this.Text = "Fehler";
              this.panel1.ResumeLayout(false);
              this.panel1.PerformLayout();
              this.ResumeLayout(false);

       }

       #endregion

       private WindowsControlLibrary.BaseControls.ZephirLabel lSenden;
       private System.Windows.Forms.Button buSenden;
       private System.Windows.Forms.Button buSchließen;
       private WindowsControlLibrary.BaseControls.ZephirLabel lMessage;
       private System.Windows.Forms.Panel panel1;
       }
}
