/*
 * A WinForms user control that shows one bank connection as an IBAN in a masked text box next to
 * its bank name, and lets the user pick another through a search dialog opened by the button or
 * F3. Assigning the collection, assigning a single connection and confirming the dialog all end in
 * ShowDefaultVerbindung, which decides what is displayed and may replace the selected connection
 * with the collection's default. Meldungausgeben steers that display choice and is also handed to
 * the dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Änderungsverfolgung;

namespace WindowsControlLibrary.BankenControls.KontenControls
{
    public class BankverbindungIBANPicker : UserControl, IProtectableControl, IContentChangeableControl
    {

        #region Ereignisse

        /// <summary>
        /// Raised when the collection changes to a different ID and after each confirmed dialog;
        /// ContentChanged is raised only after a confirmed dialog.
        /// </summary>
        public event EventHandler AuswahlGeändert;
        public event EventHandler ContentChanged;

        #endregion
        #region lokale Variable

        public User user;
        private Bankverbindungen bankverbindungen;
        private Bankverbindung bankverbindung;
        private DatensatzHistory geschäftspartnerHistory;

        private bool isProtected;
        public bool Mandantenverbindung;

        private int bankverbindungenID;

        /// <summary>
        /// Defaults to true, which makes ShowDefaultVerbindung ignore an explicitly set
        /// Bankverbindung and show the collection's default instead.
        /// </summary>
        public bool Meldungausgeben = true;
        #endregion

        public BankverbindungIBANPicker()
        {
            InitializeComponent();
            User user = User.Current;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Bankverbindungen Bankverbindungen
        {
            get 
            { 
                // Creates an empty collection on first read so the getter never returns null; the
                // search button reads the field directly and does nothing until this getter or the
                // setter has run.
                if( bankverbindungen == null )
                    bankverbindungen = new Bankverbindungen(User.Current, -1, "");
                return bankverbindungen; 
            }
            set 
            {
                // True when exactly one side is null or both IDs differ. Old null and new null
                // gives false; old ID 5 and new ID 5 gives false, so no event fires and the
                // display is not refreshed.
                bool neu = bankverbindungen != null && value != null ? !bankverbindungen.ID.Equals(value.ID) : (bankverbindungen != null || value != null);
                bankverbindungen = value;
                if( neu )
                {
                    OnAuswahlGeändert();
                    ShowDefaultVerbindung();
                }
            }
        }

        public Bankverbindung Bankverbindung
        {
            get
            {
                return bankverbindung;
            }
            set
            {
                bankverbindung = value;
                // The display is always refreshed, but with Meldungausgeben true the value just
                // assigned is overwritten by the collection's default or by null.
                ShowDefaultVerbindung();
            }
        }

        public DatensatzHistory GeschäftspartnerHistory
        {
            get
            {
                return geschäftspartnerHistory;
            }
            set
            {
                geschäftspartnerHistory = value;
            }
        }

        public bool Protected
        {
            get { return isProtected; }
            set
            {
                isProtected = value;
                // Only the search button follows the flag; the IBAN and bank name boxes are made
                // read-only whichever value is set.
                buSuchen.Enabled = !isProtected;
                tbBankname.Protected = true;
                tbIBAN.TabStop = false;
                tbIBAN.ReadOnly = true;

                tbIBAN.ForeColor = ZephirColors.ProtectedFontColor;
                tbIBAN.BackColor = ZephirColors.ProtectedBackColor;
            }
        }

        public int BankverbindungenID
        {
            get { return bankverbindungenID; }
            set { bankverbindungenID = value; }
        }

        #region Methoden

        protected void OnAuswahlGeändert()
        {
            // AuswahlGeändert absetzen
            if (AuswahlGeändert != null)
            {
                AuswahlGeändert(this, new EventArgs());
            }
        }

        protected void OnContentChanged()
        {
            if (ContentChanged != null)
            {
                ContentChanged(this, new EventArgs());
            }
        }

        private void ShowDefaultVerbindung()
        {
            // Order of choice: the explicit selection (only when Meldungausgeben is false), then
            // the collection's default, otherwise both boxes are cleared and the selection reset.
            if (bankverbindung != null && !Meldungausgeben)
            {
                tbIBAN.Text = bankverbindung.IBAN;
                tbBankname.Text = bankverbindung.Bank == null ? "" : bankverbindung.Bank.Name;
            } else
            if ( bankverbindungen != null && bankverbindungen.DefaultKonto != null )
            {
                tbIBAN.Text = bankverbindungen.DefaultKonto.IBAN;
                tbBankname.Text = bankverbindungen.DefaultKonto.Bank == null ? "" : bankverbindungen.DefaultKonto.Bank.Name;
                bankverbindung = bankverbindungen.DefaultKonto;
            }
            else
            {
                tbIBAN.Text = "";
                tbBankname.Text = "";
                bankverbindung = null;
            }
            // Keeps the start of the IBAN visible in the fixed-width box.
            tbIBAN.SelectionStart = 0;
        }

        #endregion

        #region Ereignisauslöser

        public void Suchen()
        {
            // The handler ignores sender and arguments, so nulls are enough.
            buSuchen_Click(null, null);
        }

        private void buSuchen_Click(object sender, EventArgs e)
        {
            if (bankverbindungen != null)
            {
                using (BankverbSuchDialog s = new BankverbSuchDialog(bankverbindungen, geschäftspartnerHistory, true, Mandantenverbindung, Meldungausgeben))
                {
                    if (s.ShowDialog(this) == DialogResult.OK)
                    {
                        // Assigned before the redraw so that with Meldungausgeben false the chosen
                        // connection is shown.
                        bankverbindung = s.Bankverbindung;
                        OnAuswahlGeändert();

                        // Bankverbindung anzeigen
                        ShowDefaultVerbindung();

                        OnContentChanged();
                        // Restores the dialog's choice, which the redraw may have replaced with
                        // the default, so the property reports what the user picked even if the
                        // default is displayed.
                        bankverbindung = s.Bankverbindung;
                    }
                    else
                    {
                        // A cancelled dialog clears the selection without refreshing the boxes or
                        // raising events.
                        bankverbindung = null;
                    }
                }
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F3)
            {
                Suchen();
                // Returning true keeps F3 from being processed further by the focused child or the
                // form.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Designer generierter Quellcode

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// IBAN box spans x 0–221, the button 221–240, and the bank name starts at 240 and is
        /// anchored right, so only it stretches when the control is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbIBAN = new System.Windows.Forms.MaskedTextBox();
            this.buSuchen = new WindowsControlLibrary.SpecialControls.ZephirSuchButton();
            this.tbBankname = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.SuspendLayout();
            // 
            // tbIBAN
            // 
            this.tbIBAN.BackColor = System.Drawing.SystemColors.Window;
            this.tbIBAN.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbIBAN.Location = new System.Drawing.Point(0, 0);
            this.tbIBAN.Mask = "AA00 AAAA AAAA AAAA AAAA AAAA AAAA AAAA";
            this.tbIBAN.Name = "tbIBAN";
            this.tbIBAN.Size = new System.Drawing.Size(221, 20);
            this.tbIBAN.TabIndex = 63;
            // 
            // buSuchen
            // 
            this.buSuchen.Location = new System.Drawing.Point(221, -1);
            this.buSuchen.Name = "buSuchen";
            this.buSuchen.Size = new System.Drawing.Size(19, 23);
            this.buSuchen.TabIndex = 64;
            this.buSuchen.UseVisualStyleBackColor = true;
            this.buSuchen.Click += new System.EventHandler(this.buSuchen_Click);
            // 
            // tbBankname
            // 
            this.tbBankname.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBankname.ContextMenuReadOnly = false;
            this.tbBankname.EnableProcessCmdKey = true;
            this.tbBankname.FireDirtyOn = true;
            this.tbBankname.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbBankname.Location = new System.Drawing.Point(240, 0);
            this.tbBankname.MaxLength = 32767;
            this.tbBankname.Name = "tbBankname";
            this.tbBankname.Protected = true;
            this.tbBankname.ReadOnly = true;
            this.tbBankname.Size = new System.Drawing.Size(62, 20);
            this.tbBankname.TabIndex = 60;
            this.tbBankname.TabStop = false;
            // 
            // BankverbindungIBANPicker
            // 
            this.CausesValidation = false;
            this.Controls.Add(this.buSuchen);
            this.Controls.Add(this.tbIBAN);
            this.Controls.Add(this.tbBankname);
            this.Name = "BankverbindungIBANPicker";
            this.Size = new System.Drawing.Size(302, 20);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private WindowsControlLibrary.BaseControls.ZephirTextBox tbBankname;
        private System.Windows.Forms.MaskedTextBox tbIBAN;
        private WindowsControlLibrary.SpecialControls.ZephirSuchButton buSuchen;
        private System.ComponentModel.IContainer components;
        #endregion

    }
}
