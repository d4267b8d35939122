namespace WindowsControlLibrary.Notifications {
    partial class MessagePopupForm {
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
            this.laTitle = new System.Windows.Forms.Label();
            this.laText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // laTitle
            // 
            this.laTitle.AutoEllipsis = true;
            this.laTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.laTitle.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.laTitle.ForeColor = System.Drawing.Color.White;
            this.laTitle.Location = new System.Drawing.Point(0, 38);
            this.laTitle.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.laTitle.Name = "laTitle";
            this.laTitle.Padding = new System.Windows.Forms.Padding(3);
            this.laTitle.Size = new System.Drawing.Size(448, 28);
            this.laTitle.TabIndex = 10;
            this.laTitle.Text = "Dies ist eine Überschrift";
            // 
            // laText
            // 
            this.laText.AutoEllipsis = true;
            this.laText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.laText.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.laText.ForeColor = System.Drawing.Color.LightGray;
            this.laText.Location = new System.Drawing.Point(0, 66);
            this.laText.Name = "laText";
            this.laText.Padding = new System.Windows.Forms.Padding(5);
            this.laText.Size = new System.Drawing.Size(448, 113);
            this.laText.TabIndex = 9;
            this.laText.Text = "Dies ist ein sehr langer Text.";
            // 
            // MessagePopupForm
            // 
            this.ClientSize = new System.Drawing.Size(448, 179);
            this.Controls.Add(this.laText);
            this.Controls.Add(this.laTitle);
            this.Name = "MessagePopupForm";
            this.Controls.SetChildIndex(this.laTitle, 0);
            this.Controls.SetChildIndex(this.laText, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label laTitle;
        private System.Windows.Forms.Label laText;
    }
}
