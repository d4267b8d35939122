/*
 * Lets the user pick one tax office record and shows it in two inherited text boxes, number and
 * description. The Finanzamt property is the single place where the selection is stored and
 * mirrored into the boxes; it then calls OnAuswahlGeändert. FinanzamtID and Suchen both store
 * their result through that property. Suchen opens a FinanzamtFormular preset with the current
 * number. Text changes of the description box are forwarded as ContentChanged, but only when a
 * current user existed at construction.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.FinanzamtControls;

namespace WindowsControlLibrary.FinanzamtControls
{
    public class FinanzamtPicker : BasePicker
    {
        #region Attribute

        private System.ComponentModel.IContainer components = null;

        private Finanzamt finanzamt;

        #endregion

        #region Events

        /// <summary>
        /// Raised on every text change of tbBezeichnung, including changes made by the Finanzamt
        /// setter.
        /// </summary>
        public event EventHandler ContentChanged;

        #endregion

        #region Konstruktoren

        public FinanzamtPicker()
        {
            this.InitializeComponent();

            // Without a current user the handler is never attached, so this instance never raises
            // ContentChanged.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current is null) return;

            tbBezeichnung.TextChanged += tbBezeichnung_TextChanged;
        }

        #endregion

        #region Eigenschaften

        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public Finanzamt Finanzamt
        {
            get { return finanzamt; }
            set
            {
                finanzamt = value;
                if (value is not null)
                {
                    // Bezeichnung and Ergänzung are joined by one space, so an empty Ergänzung
                    // leaves a trailing space in the box.
                    tbBezeichnung.Text = value.Bezeichnung + " " + value.Ergänzung;
                    tbNummer.Text = value.Bufa_nr;
                }
                else
                {
                    tbNummer.Text = "";
                    tbBezeichnung.Text = "";
                }
                OnAuswahlGeändert();
            }
        }

        public override bool Protected
        {
            get { return base.Protected; }
            set
            {
                base.Protected = value;
                // tbNummer is set to protected whatever value is passed; only the base part
                // follows the flag.
                tbNummer.Protected = true;
            }
        }

        public override int DatensatzID
        {
            get { return DatensatzToolkit.GetNullSafeID(finanzamt); }
            // Only the field is replaced here; the text boxes and OnAuswahlGeändert are left
            // untouched, unlike the FinanzamtID setter.
            set { finanzamt = DatensatzToolkit.IsValidID(value) ? new Finanzamt(value) : null; }
        }

        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int FinanzamtID
        {
            get { return DatensatzToolkit.GetNullSafeID(finanzamt); }
            set
            {
                if (DatensatzToolkit.IsValidID(value))
                {
                    Finanzamt = new Finanzamt(value);
                }
                else
                {
                    Finanzamt = null;
                }
                OnAuswahlGeändert();
            }
        }

        #endregion

        /// <summary>
        /// Shows the dialog modally with tbNummer's text as preset. It returns true only on OK,
        /// after storing AusgewaehltesFinanzamt. Abort clears the selection and returns false. Any
        /// other result keeps the current selection and also returns false.
        /// </summary>
        protected override bool Suchen()
        {
            using (FinanzamtFormular formular = new FinanzamtFormular(true, tbNummer.Text, ""))
            {
                DialogResult result = formular.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    Finanzamt = formular.AusgewaehltesFinanzamt;
                    return true;
                }
                else if (result == DialogResult.Abort)
                {
                    Finanzamt = null;
                    return false;
                }
            }
            return false;
        }

        private void tbBezeichnung_TextChanged(object sender, EventArgs e)
        {
            ContentChanged?.Invoke(this, e);
        }

        #region WindowsForm-Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components is not null))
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
