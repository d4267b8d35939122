/*
 * Modal dialog that asks for a password and closes with OK only when the entered text exactly
 * equals one of the accepted passwords. Both constructors store the accepted list and make Enter
 * press OK. OnClosing checks the entry only when DialogResult is OK; on a mismatch it cancels the
 * close and shows a message. Closing with any other result skips the check.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;

namespace WindowsControlLibrary.Misc
{
    public class PasswordPrüfDialog : ZephirDialog
    {
        private System.ComponentModel.IContainer components;
        private ZephirLabel label1;
        private TextBox tbPassword;
        /// <summary>
        /// Accepted passwords; left null when there is no current user, because the constructors
        /// then return early.
        /// </summary>
        private string[] passwords;

        public PasswordPrüfDialog(string Password)
        {
            InitializeComponent();

            // Without a current user the constructor returns before validation, so passwords,
            // AcceptButton and the focused control are not set.
            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }

            // A password made only of whitespace is rejected as well.
            if (Password == null || Password.Trim() == "")
            {
                throw new ArgumentException(Globalization.Sprachtools.Translate("Das Kennwort darf nicht leer oder null sein."));
            }

            // Wrapped in a one-element array so that OnClosing treats both constructors the same
            // way.
            passwords = new string[] { Password };

            this.AcceptButton = this.OkButton;
            this.ActiveControl = this.tbPassword;
        }

        public PasswordPrüfDialog(string[] Passwords)
        {
            InitializeComponent();

            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }

            // Only the array itself is checked here, not its entries.
            if (Passwords == null || Passwords.Length == 0)
            {
                throw new ArgumentException(Globalization.Sprachtools.Translate("Die Kennwortliste darf nicht leer oder null sein."));
            }

            passwords = Passwords;

            this.AcceptButton = this.OkButton;
            this.ActiveControl = this.tbPassword;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The base handler runs first; the password check may then still cancel the close.
            base.OnClosing(e);

            if (this.DialogResult == DialogResult.OK)
            {
                bool match = false;
                foreach (string s in passwords)
                {
                    // Uses string equality, which is ordinal and case-sensitive with no trimming,
                    // so " abc" does not match "abc".
                    if (this.tbPassword.Text == s)
                    {
                        match = true;
                        break;
                    }
                }

                if (match == false)
                {
                    // Cancelling keeps the dialog open so the user can try again.
                    e.Cancel = true;
                    Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Das eingegebene Kennwort ist falsch. Bitte fragen Sie Ihren FENVITO-Händler, wie Sie diese Funktion nutzen können."));
                }
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }

		#region Vom Windows Form-Designer generierter Code
        private void InitializeComponent()
        {
            this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(280, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Geben Sie das Servicekennwort ein:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(16, 48);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(272, 21);
            this.tbPassword.TabIndex = 1;
            this.kp.SetToolTip(this.tbPassword, "Geben Sie hier das Kennwort ein.");
            // 
            // PasswortDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(306, 135);
            this.ControlBox = false;
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.label1);
            this.Name = "PasswortDialog";
            this.Text = "Keine Lizenz";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.tbPassword, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
    }
}
