using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Forms.Einheiten
{
    partial class EinheitenZusatzKürzelDlg
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(EinheitenZusatzKürzelDlg));
            buOK = new System.Windows.Forms.Button();
            buAbbrechen = new System.Windows.Forms.Button();
            groupBox1 = new GroupBox();
            ztbEinheitenzeichen = new global::WindowsControlLibrary.BaseControls.ZephirTextBox();
            zephirLabel1 = new global::WindowsControlLibrary.BaseControls.ZephirLabel();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // buOK
            // 
            buOK.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            buOK.Location = new Point(80, 53);
            buOK.Name = "buOK";
            buOK.Size = new Size(75, 23);
            buOK.TabIndex = 6;
            buOK.Text = "OK";
            buOK.Click += buOK_Click;
            // 
            // buAbbrechen
            // 
            buAbbrechen.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            buAbbrechen.DialogResult = DialogResult.Cancel;
            buAbbrechen.Location = new Point(168, 53);
            buAbbrechen.Name = "buAbbrechen";
            buAbbrechen.Size = new Size(75, 23);
            buAbbrechen.TabIndex = 7;
            buAbbrechen.Text = "Abbrechen";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(ztbEinheitenzeichen);
            groupBox1.Controls.Add(zephirLabel1);
            groupBox1.Dock = DockStyle.Top;
            groupBox1.Location = new Point(0, 0);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(264, 47);
            groupBox1.TabIndex = 8;
            groupBox1.TabStop = false;
            // 
            // ztbEinheitenzeichen
            // 
            ztbEinheitenzeichen.ContextMenuReadOnly = false;
            ztbEinheitenzeichen.EnableProcessCmdKey = true;
            ztbEinheitenzeichen.FireDirtyOn = true;
            ztbEinheitenzeichen.ForeColor = SystemColors.ControlText;
            ztbEinheitenzeichen.Location = new Point(171, 16);
            ztbEinheitenzeichen.MaxLength = 32767;
            ztbEinheitenzeichen.Name = "ztbEinheitenzeichen";
            ztbEinheitenzeichen.Protected = true;
            ztbEinheitenzeichen.ReadOnly = true;
            ztbEinheitenzeichen.Size = new Size(70, 21);
            ztbEinheitenzeichen.TabIndex = 3;
            ztbEinheitenzeichen.TabStop = false;
            // 
            // zephirLabel1
            // 
            zephirLabel1.Location = new Point(12, 17);
            zephirLabel1.Name = "zephirLabel1";
            zephirLabel1.Size = new Size(146, 18);
            zephirLabel1.TabIndex = 2;
            zephirLabel1.Text = "Einheitenzeichen";
            zephirLabel1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // EinheitenZusatzKürzelDlg
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(264, 88);
            Controls.Add(groupBox1);
            Controls.Add(buOK);
            Controls.Add(buAbbrechen);
            FormSize = new Size(280, 127);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Location = new Point(0, 0);
            Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            Name = "EinheitenZusatzKürzelDlg";
            Text = "Einheitenzusatzzeichen";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Button buOK;
        private System.Windows.Forms.Button buAbbrechen;
        private WindowsControlLibrary.BaseControls.ZephirLabel zephirLabel1;
        public WindowsControlLibrary.BaseControls.ZephirTextBox ztbEinheitenzeichen;
        private GroupBox groupBox1;
    }
}
