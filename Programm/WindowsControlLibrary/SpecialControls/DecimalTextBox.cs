using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Das DecimalTextBox ist eine TextBox, die nur Dezimalzahlen zwischen MinValue und MaxValue aufnimmt
    /// und sie im Format Format anzeigt (Gegenstück zu IntegerTextBox).
    /// </summary>
    [DesignerCategory("Form")]
    public class DecimalTextBox : ZephirTextBox
    {
        #region Felder

        /// <summary>
        /// Das Control, an dem Fehler angezeigt werden.
        /// </summary>
        public System.Windows.Forms.Control ErrorProviderHost;

        /// <summary>
        /// true: der Wert 0 wird als leeres Feld angezeigt.
        /// </summary>
        public bool leererValue;

        private decimal currentValue;
        private decimal max = decimal.MaxValue, min = decimal.MinValue;
        private string format = null;
        private bool allowEmpty = true;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="DecimalTextBox"/> Klasse.
        /// </summary>
        public DecimalTextBox()
            : base()
        {
            this.InitializeComponent();
            this.ErrorProviderHost = this;
        }
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Die Ausrichtung des Textes.
        /// </summary>
        [DefaultValue(HorizontalAlignment.Right)]
        public new HorizontalAlignment TextAlign
        {
            get { return base.TextAlign; }
            set { base.TextAlign = value; }
        }

        /// <summary>
        /// Gibt an, ob das Feld leer sein darf (leer gilt dann als 0).
        /// </summary>
        [DefaultValue(true)]
        public bool AllowEmpty
        {
            get { return this.allowEmpty; }
            set { this.allowEmpty = value; }
        }

        /// <summary>
        /// Bestimmt den maximalen Wert, der in das TextBox eingegeben werden kann.
        /// </summary>
        [Browsable(true)]
        public decimal MaxValue
        {
            get { return max; }
            set { this.max = value; }
        }

        /// <summary>
        /// Gibt den Minimalbetrag an.
        /// </summary>
        [Browsable(true)]
        public decimal MinValue
        {
            get { return min; }
            set { this.min = value; }
        }

        /// <summary>
        /// Der Dezimalwert des TextBox. Ein Wert außerhalb von MinValue..MaxValue wird nicht übernommen,
        /// sondern am ErrorProviderHost als Fehler angezeigt; ein ungültiger Text liefert 0.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal Value
        {
            get
            {
                if (base.Text.Trim() == "" && this.AllowEmpty)
                    return 0;
                decimal wert;
                if (!Decimal.TryParse(base.Text, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, CultureInfo.CurrentCulture, out wert))
                {
                    this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Es wurde ein ungültiger Wert eingegeben. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
                    return 0;
                }
                if (wert > this.max || wert < this.min)
                {
                    this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
                    return 0;
                }
                this.currentValue = wert;
                return currentValue;
            }
            set
            {
                if (value > this.max || value < this.min)
                {
                    this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
                    return;
                }
                this.currentValue = value;
                base.Text = (value == 0 && this.leererValue) ? "" : this.currentValue.ToString(this.format);
            }
        }

        /// <summary>
        /// Hier kann das Ausgabeformat angegeben werden (z.B. "n2").
        /// </summary>
        [DefaultValue(null)]
        public string Format
        {
            get { return this.format; }
            set
            {
                if (this.format != value)
                {
                    this.format = value;
                    // Der vorhandene Wert wird im neuen Format neu geschrieben.
                    if (base.Text != "")
                        this.Value = this.Value;
                }
            }
        }

        /// <summary>
        /// Der Text des Steuerelements.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        #endregion

        #region Überschriebene Funktionen

        /// <summary>
        /// Markiert den gesamten Text beim Betreten des Steuerelements.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            this.SelectAll();
        }

        /// <summary>
        /// Lässt nur Ziffern, ein Dezimaltrennzeichen, Tausendertrennzeichen und (bei negativem MinValue) ein Minuszeichen zu.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
            string zeichen = e.KeyChar.ToString();
            if (Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar))
                return;
            if (zeichen == nfi.NumberDecimalSeparator && base.Text.Replace(this.SelectedText, "").IndexOf(nfi.NumberDecimalSeparator) == -1)
                return;
            if (zeichen == nfi.NumberGroupSeparator)
                return;
            if (zeichen == nfi.NegativeSign && this.MinValue < 0 && base.Text.Replace(this.SelectedText, "").IndexOf(nfi.NegativeSign) == -1)
                return;
            e.Handled = true;
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            errorProvider1.SetError(this.ErrorProviderHost, "");
        }

        /// <summary>
        /// Prüft den Text und schreibt ihn im Format neu; ein ungültiger oder zu großer/kleiner Wert bricht die Validierung ab.
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            if (!this.Protected && (base.Text.Trim() != "" || !this.AllowEmpty))
            {
                decimal wert;
                if (!Decimal.TryParse(base.Text, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, CultureInfo.CurrentCulture, out wert))
                {
                    e.Cancel = true;
                    this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Es wurde ein ungültiger Wert eingegeben. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
                }
                else if (wert > this.max || wert < this.min)
                {
                    e.Cancel = true;
                    this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
                }
                else
                    this.Value = wert;
            }
            base.OnValidating(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            this.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
