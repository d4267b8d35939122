/*
 * A picker control that shows the BLZ and name of one bank and lets the user choose it in
 * BankenFormular opened in search mode. Every assignment, whether through Bank, DatensatzID or a
 * search, goes through the Bank setter, which updates both text boxes and raises
 * OnAuswahlGeändert.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.BankenControls
{
    /// <summary>
    /// Picker für eine Bank: zeigt Bankleitzahl und Namen, gewählt wird im BankenFormular (Suchmodus).
    /// </summary>
    public class BankPicker : BasePicker
    {
        #region Attribute

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Backing field of Bank; DatensatzID reads its ID from here.
        /// </summary>
        private Bank bank;

        #endregion

        #region Konstruktoren

        public BankPicker()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Eigenschaften

        /// <summary>Die gewählte Bank; null ohne Auswahl.</summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public Bank Bank
        {
            get { return bank; }
            // Null clears both text boxes. The change notification is raised on every assignment,
            // including when the same bank or null is set again.
            set
            {
                bank = value;
                if (value != null)
                {
                    tbNummer.Text = value.BLZ;
                    tbBezeichnung.Text = value.Name;
                }
                else
                {
                    tbNummer.Text = "";
                    tbBezeichnung.Text = "";
                }
                OnAuswahlGeändert();
            }
        }

        /// <summary>
        /// The getter gets the ID through GetNullSafeID, so no bank yields that helper's value for
        /// null. The setter loads a new Bank only for an ID that IsValidID accepts; otherwise it
        /// assigns null, which clears the picker.
        /// </summary>
        public override int DatensatzID
        {
            get { return DatensatzToolkit.GetNullSafeID(bank); }
            set { Bank = DatensatzToolkit.IsValidID(value) ? new Bank(value) : null; }
        }

        #endregion

        /// <summary>
        /// OK takes the chosen bank and returns true. Abort clears the selection. Any other result
        /// keeps the current bank, and every result except OK returns false. The using block
        /// disposes the form in every case.
        /// </summary>
        protected override bool Suchen()
        {
            // Die eingegebene Bankleitzahl dient dem Formular als Vorauswahl.
            using (BankenFormular formular = new BankenFormular(true, tbNummer.Text, null))
            {
                DialogResult result = formular.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    Bank = formular.GewählteBank;
                    return true;
                }
                if (result == DialogResult.Abort)
                    Bank = null;
            }
            return false;
        }

        #region WindowsForm-Designer

        /// <summary>
        /// Disposes the designer container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion
    }
}
