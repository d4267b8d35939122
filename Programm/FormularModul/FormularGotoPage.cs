/*
 * A modal page-number prompt. The caller passes the highest page, and the box shows "von N". OK
 * accepts only an integer from 1 to that maximum; anything else shows a warning and keeps the
 * dialog open. Cancel closes the dialog with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace FormularModul
{
    /// <summary>
    /// Summary description for FormularGotoPage.
    /// </summary>
    public class FormularGotoPage : System.Windows.Forms.Form
    {
        /// <summary>
        /// Upper bound for accepted input. It stays 0 when the constructor returns early for lack
        /// of a user, and then no entered value passes the check.
        /// </summary>
        private int maxpage;
        private WindowsControlLibrary.BaseControls.ZephirLabel label1;
        protected internal WindowsControlLibrary.BaseControls.ZephirLabel label2;
        protected internal WindowsControlLibrary.BaseControls.ZephirTextBox tbPage;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOK;
        private GroupBox groupBox1;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FormularGotoPage(int MaxPage)
        {
            ///
            /// Erforderlich für die Windows Form-Designerunterstützung
            ///
            InitializeComponent();

            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
            {
                return;
            }

            maxpage = MaxPage;
            label2.Text = Sprachtools.Translate("von {0}", maxpage.ToString());
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Parse failures (letters, empty text) and overflow land in the same catch as the
                // range check, and MaxLength 4 limits input to four characters. Example with
                // maxpage 12: "13" throws, "abc" throws FormatException, "7" passes.
                int x = Int32.Parse(tbPage.Text);
                if (x < 1 || x > maxpage)
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            catch
            {
                VerweisManager.SendeNachricht_OBSOLETE("Es sind nur Werte zwischen 1 und " + maxpage.ToString() + " zulässig!",
                   Sprachtools.Translate(" Fehler"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // btOK carries DialogResult.OK from the designer, so without resetting to None the
                // click would still close the form after the warning.
                DialogResult = DialogResult.None;
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.tbPage = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbPage
            // 
            this.tbPage.BackColor = System.Drawing.SystemColors.Window;
            this.tbPage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbPage.Location = new System.Drawing.Point(54, 24);
            this.tbPage.MaxLength = 4;
            this.tbPage.Name = "tbPage";
            this.tbPage.Size = new System.Drawing.Size(48, 21);
            this.tbPage.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 20);
            this.label1.TabIndex = 1;
            this.label1.Text = "Seite";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(99, 70);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(76, 24);
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "Abbrechen";
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(17, 70);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(76, 24);
            this.btOK.TabIndex = 1;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(110, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 20);
            this.label2.TabIndex = 4;
            this.label2.Text = "von 1";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbPage);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(4, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(184, 60);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // FormularGotoPage
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(192, 103);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btOK);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormularGotoPage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Gehe zu Seite";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
