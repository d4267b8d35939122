namespace WindowsControlLibrary.Notifications {
    partial class BasisPopupForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasisPopupForm));
            this.panelZephir = new System.Windows.Forms.Panel();
            this.closePanel = new WindowsControlLibrary.Notifications.PopupClosePanel();
            this.pictureBoxZephir = new System.Windows.Forms.PictureBox();
            this.laZephir = new System.Windows.Forms.Label();
            this.panelZephir.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZephir)).BeginInit();
            this.SuspendLayout();
            // 
            // panelZephir
            // 
            this.panelZephir.BackColor = System.Drawing.Color.Transparent;
            this.panelZephir.Controls.Add(this.closePanel);
            this.panelZephir.Controls.Add(this.pictureBoxZephir);
            this.panelZephir.Controls.Add(this.laZephir);
            this.panelZephir.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelZephir.Location = new System.Drawing.Point(10, 10);
            this.panelZephir.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelZephir.Name = "panelZephir";
            this.panelZephir.Size = new System.Drawing.Size(428, 35);
            this.panelZephir.TabIndex = 0;
            // 
            // closePanel
            // 
            this.closePanel.BackColor = System.Drawing.Color.Transparent;
            this.closePanel.Location = new System.Drawing.Point(402, 0);
            this.closePanel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.closePanel.Name = "closePanel";
            this.closePanel.Size = new System.Drawing.Size(26, 27);
            this.closePanel.TabIndex = 1;
            this.closePanel.Click += new System.EventHandler(this.closePanel1_Click);
            // 
            // pictureBoxZephir
            // 
            this.pictureBoxZephir.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxZephir.Image")));
            this.pictureBoxZephir.Location = new System.Drawing.Point(8, 2);
            this.pictureBoxZephir.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pictureBoxZephir.Name = "pictureBoxZephir";
            this.pictureBoxZephir.Size = new System.Drawing.Size(20, 20);
            this.pictureBoxZephir.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxZephir.TabIndex = 2;
            this.pictureBoxZephir.TabStop = false;
            // 
            // laZephir
            // 
            this.laZephir.AutoSize = true;
            this.laZephir.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.laZephir.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.laZephir.Location = new System.Drawing.Point(33, 2);
            this.laZephir.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.laZephir.Name = "laZephir";
            this.laZephir.Size = new System.Drawing.Size(111, 20);
            this.laZephir.TabIndex = 1;
            this.laZephir.Text = "ZEPHIR Avenue";
            // 
            // BasisPopupForm
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.ClientSize = new System.Drawing.Size(448, 187);
            this.Controls.Add(this.panelZephir);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.FormSize = new System.Drawing.Size(448, 187);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "BasisPopupForm";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Benachrichtigung";
            this.panelZephir.ResumeLayout(false);
            this.panelZephir.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZephir)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        protected PopupClosePanel closePanel;
        private System.Windows.Forms.PictureBox pictureBoxZephir;
        protected System.Windows.Forms.Label laZephir;
        protected System.Windows.Forms.Panel panelZephir;
    }
}
