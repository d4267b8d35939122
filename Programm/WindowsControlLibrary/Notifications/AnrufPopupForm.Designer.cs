using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;

namespace WindowsControlLibrary.Notifications {
    partial class AnrufPopupForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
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
            this.flowLayoutPanelText = new System.Windows.Forms.Panel();
            this.laTitel = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laText = new System.Windows.Forms.Label();
            this.pbVorschaubild = new Forms._BaseControls.ZephirPictureBox();
            this.flowLayoutPanelMain = new System.Windows.Forms.FlowLayoutPanel();
            this.buGoto = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.flowLayoutPanelText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbVorschaubild)).BeginInit();
            this.flowLayoutPanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanelText
            // 
            this.flowLayoutPanelText.Controls.Add(this.laTitel);
            this.flowLayoutPanelText.Controls.Add(this.laText);
            this.flowLayoutPanelText.Controls.Add(this.pbVorschaubild);
            this.flowLayoutPanelText.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanelText.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutPanelText.Name = "flowLayoutPanelText";
            this.flowLayoutPanelText.Size = new System.Drawing.Size(430, 96);
            this.flowLayoutPanelText.TabIndex = 6;
            // 
            // laTitle
            // 
            this.laTitel.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.laTitel.ForeColor = System.Drawing.Color.White;
            this.laTitel.Location = new System.Drawing.Point(3, 0);
            this.laTitel.Name = "laTitle";
            this.laTitel.Size = new System.Drawing.Size(327, 33);
            this.laTitel.TabIndex = 10;
            this.laTitel.Text = "Eingehender Anruf";
            // 
            // laText
            // 
            this.laText.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.laText.ForeColor = System.Drawing.Color.LightGray;
            this.laText.Location = new System.Drawing.Point(3, 38);
            this.laText.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.laText.Name = "laText";
            this.laText.Size = new System.Drawing.Size(327, 48);
            this.laText.TabIndex = 9;
            this.laText.Text = "LANGER BESCHREIBUNGSTEXT";
            // 
            // pbVorschaubild
            // 
            this.pbVorschaubild.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbVorschaubild.Location = new System.Drawing.Point(336, 13);
            this.pbVorschaubild.Name = "pbVorschaubild";
            this.pbVorschaubild.Size = new System.Drawing.Size(80, 80);
            this.pbVorschaubild.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbVorschaubild.TabIndex = 11;
            this.pbVorschaubild.TabStop = false;
            // 
            // flowLayoutPanelMain
            // 
            this.flowLayoutPanelMain.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanelMain.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.flowLayoutPanelMain.Controls.Add(this.flowLayoutPanelText);
            this.flowLayoutPanelMain.Controls.Add(this.buGoto);
            this.flowLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelMain.Location = new System.Drawing.Point(10, 45);
            this.flowLayoutPanelMain.Name = "flowLayoutPanelMain";
            this.flowLayoutPanelMain.Size = new System.Drawing.Size(428, 143);
            this.flowLayoutPanelMain.TabIndex = 8;
            // 
            // buGoto
            // 
            this.buGoto.BackColor = System.Drawing.Color.Cornsilk;
            this.buGoto.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(4)))), ((int)(((byte)(134)))), ((int)(((byte)(48)))));
            this.buGoto.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buGoto.ForeColor = System.Drawing.Color.Black;
            this.buGoto.Location = new System.Drawing.Point(3, 105);
            this.buGoto.Name = "buGoto";
            this.buGoto.Size = new System.Drawing.Size(180, 35);
            this.buGoto.TabIndex = 7;
            this.buGoto.Text = "Zum Lieferanteneintrag";
            this.buGoto.UseVisualStyleBackColor = false;
            this.buGoto.Visible = false;
            // 
            // AnrufPopupForm
            // 
            this.ClientSize = new System.Drawing.Size(448, 198);
            this.Controls.Add(this.flowLayoutPanelMain);
            this.DoubleBuffered = true;
            this.Name = "CallPopupForm";
            this.Controls.SetChildIndex(this.flowLayoutPanelMain, 0);
            this.flowLayoutPanelText.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbVorschaubild)).EndInit();
            this.flowLayoutPanelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private ZephirLabel laTitel;
        private Label laText;
        private Panel flowLayoutPanelText;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelMain;
        private Forms._BaseControls.ZephirPictureBox pbVorschaubild;
        private ZephirButton buGoto;
    }
}
