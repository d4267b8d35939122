namespace WindowsControlLibrary.BaseControls.ListViewControl {
	partial class SucheInListViewDlg {
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private WindowsControlLibrary.BaseControls.ZephirLabel label1;
		private System.Windows.Forms.Button buSuchen;
		private System.Windows.Forms.Button buAbbrechen;
		private System.Windows.Forms.TextBox tbSuchtext;



		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.buSuchen = new System.Windows.Forms.Button();
			this.buAbbrechen = new System.Windows.Forms.Button();
			this.tbSuchtext = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Suchen:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buSuchen
			// 
			this.buSuchen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buSuchen.Location = new System.Drawing.Point(168, 56);
			this.buSuchen.Name = "buSuchen";
			this.buSuchen.Size = new System.Drawing.Size(75, 23);
			this.buSuchen.TabIndex = 2;
			this.buSuchen.Text = "Suchen";
			this.buSuchen.Click += new System.EventHandler(this.buSuchen_Click);
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buAbbrechen.Location = new System.Drawing.Point(256, 56);
			this.buAbbrechen.Name = "buAbbrechen";
			this.buAbbrechen.Size = new System.Drawing.Size(75, 23);
			this.buAbbrechen.TabIndex = 3;
			this.buAbbrechen.Text = "Abbrechen";
			this.buAbbrechen.Click += new System.EventHandler(this.buAbbrechen_Click);
			// 
			// tbSuchtext
			// 
			this.tbSuchtext.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbSuchtext.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSuchtext.Location = new System.Drawing.Point(72, 16);
			this.tbSuchtext.Name = "tbSuchtext";
			this.tbSuchtext.Size = new System.Drawing.Size(256, 21);
			this.tbSuchtext.TabIndex = 1;
			this.tbSuchtext.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbSuchtext_KeyDown);
			// 
			// SucheInListViewDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.buAbbrechen;
			this.ClientSize = new System.Drawing.Size(344, 87);
			this.Controls.Add(this.tbSuchtext);
			this.Controls.Add(this.buAbbrechen);
			this.Controls.Add(this.buSuchen);
			this.Controls.Add(this.label1);
			this.Name = "SucheInListViewDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Text suchen";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
