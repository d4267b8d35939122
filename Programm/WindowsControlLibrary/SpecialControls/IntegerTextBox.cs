using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Das IntegerTextBox ist eine TextBox die nur Zahlenwerte aufnehmen kann.
    /// </summary>
    [DesignerCategory("Form")]
    public class IntegerTextBox : ZephirTextBox
    {
        #region Felder

        /// <summary>
        /// Das Control, an dem Fehler angezeigt werden.
        /// </summary>
        public System.Windows.Forms.Control ErrorProviderHost;
        private int currentValue;
        private int max, min;
        private string format = null;
        private bool allowEmpty = true;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="IntegerTextBox"/> Klasse.
        /// </summary>
        public IntegerTextBox()
            : base()
        {
            this.InitializeComponent();
            this.max = int.MaxValue;
            // The minimum is one above int.MinValue, so both limits have the same absolute value.
            this.min = -2147483647;
            this.ErrorProviderHost = this;

            // Reading User.Current has no use here beyond the access itself.
            User dummy = User.Current;
        }
        #endregion

        #region Eigenschaftszugriffe (TextAlign, Value, Format, MaxIntDecStellen, MaxIntNegDecStellen, Text, MaxLength)

        #region Vererbte Eigenschaften

        /// <summary>
        /// Die Ausrichtung des Textes.
        /// </summary>
        [DefaultValue(HorizontalAlignment.Right)]
        public new HorizontalAlignment TextAlign
        {
            get
            {
                return base.TextAlign;
            }
            set
            {
                base.TextAlign = value;
            }
        }
        /// <summary>
        /// Gibt an, ob das Feld leer sein darf.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowEmpty
        {
            get
            {
                return this.allowEmpty;
            }
            set
            {
                this.allowEmpty = value;
            }
        }

		/// <summary> 
		/// Bestimmt den maximalen Wert, der in das TextBox eingegeben werden kann. 
		/// </summary>
        [DefaultValue(int.MaxValue)]
        [Browsable(true)]
        public int MaxValue
        {
            get
            {
                return max;
            }
            set
            {
                this.max = value;
                this.MaxLengthAnpassen();
            }
        }
        /// <summary>
        /// Gibt den Minimalbetrag an.
        /// </summary>
        [DefaultValue(-2147483647)]
        [Browsable(true)]
        public int MinValue
        {
            get
            {
                return min;
            }
            set
            {
                this.min = value;
                this.MaxLengthAnpassen();
            }
        }

        /// <summary>
        /// Gibt an, welchen Integerwert das TextBox enthalten muss.
        /// </summary>
        [DefaultValue(0)]
        public int Value
        {
            get
            {
                try
                {
                    // An empty text counts as 0 only when AllowEmpty is set; otherwise parsing it
                    // throws a FormatException.
                    if (base.Text == "" && this.AllowEmpty)
                        return 0;
                    // Leading sign and thousand separators follow the current culture, for example
                    // "-1.234" in German culture gives -1234.
                    this.currentValue = int.Parse(base.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands);
                    if (this.currentValue > this.max || this.currentValue < this.min)
                    {
                        // A value outside min/max is treated like a parse overflow; the getter
                        // then shows the error and returns 0 instead of throwing.
                        throw new OverflowException();
                    }
                }
                catch (OverflowException)
                {
                    this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
                    return 0;
                }
                return currentValue;

            }
            set
            {
                try
                {
                    if (value > this.max || value < this.min)
                    {
                        throw new OverflowException();
                    }
                    this.currentValue = value;
                    // The value is written with the current format, so changing Format reformats
                    // the shown text.
                    base.Text = this.currentValue.ToString(this.format);
                }
                catch (OverflowException)
                {
                    this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
                }
            }
        }

        /// <summary>
        /// Hier kann das Ausgabeformat angegeben werden.
        /// </summary>
        [DefaultValue(null)]
        public string Format
        {
            get
            {
                return this.format;
            }
            set
            {
                if (this.format != value)
                {
                    this.format = value;
                    // Assigning Value to itself formats the existing number again with the new
                    // format.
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
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        #endregion

        #endregion

        #region Funktionale Methoden

        private void MaxLengthAnpassen()
        {
            int minDigits;
            int maxDigits;
            // The digit count comes from log10, for example max 99999 gives 4.99 + 1, so 5; a
            // minus sign adds one.
            minDigits = (int)(Math.Log10(Math.Abs((double)this.min)) + 1);
            maxDigits = (int)(Math.Log10(Math.Abs((double)this.max)) + 1);
            if (this.min < 0)
            {
                minDigits++;
            }
            if (this.max < 0)
            {
                maxDigits++;
            }
            // MaxLength is at least 1, which also covers a limit of 0, where log10 is negative
            // infinity.
            base.MaxLength = Math.Max(Math.Max(minDigits, maxDigits), 1);
        }
        #endregion

        #region Überschriebene Funktionen

        #region Formfunktionen

        /// <summary>
        /// Markiert den gesamten Text beim betreten des Steuerelements.
        /// </summary>
        /// <param name="e">Ereignisargumente.</param>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            this.SelectAll();
        }

        /// <summary>
        /// Markiert den gesamten Text beim Anklicken des Steuerelements.
        /// </summary>
        /// <param name="e">Ereignisargumente.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.SelectAll();
        }

        #endregion

        #region OnKeyPress

        /// <summary>
        /// Ermöglicht es nur nummerische Werte in das Steuerelement einzugeben.
        /// </summary>
        /// <param name="e">Ereignisargumente zur Tastenbetätigung..</param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
            if (!Char.IsDigit(e.KeyChar))
            {	// Z.B. Decimalseparatoren und Negativsign müssen verhindert werden, da Ganzzahlen betrachtet werden:
                // A minus sign is allowed only once and only when MinValue is below zero.
                if ((e.KeyChar.ToString() != nfi.NegativeSign || base.Text.IndexOf(nfi.NegativeSign) != -1 || this.MinValue >= 0))
                {
                    // Codes 8, 3, 24 and 22 are Backspace, Ctrl+C, Ctrl+X and Ctrl+V.
                    if (e.KeyChar != 8 && e.KeyChar != 24 && e.KeyChar != 3 && e.KeyChar != 22)
                    {	// Strg+(c,x,v) und BackSpace zulassen
                        e.Handled = true;
                    }
                }
            }
        }
        #endregion

        #region OnValidating

        /// <summary>
        /// Überschreibt die Funktion OnValidated
        /// </summary>
        /// <param name="e">Event Argumente für diese Events.</param>
        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
			errorProvider1.SetError(this.ErrorProviderHost, "");
        }


		/// <summary>
		/// Überschreibt die Funktion OnValidating
		/// </summary>
		/// <param name="e">Event Argumente für diese Events.</param>
		protected override void OnValidating(CancelEventArgs e)
		{
		    if (!this.Protected)
		    {
		        try
		        {
		            // The text is rewritten in canonical form; an empty text with AllowEmpty set
		            // stays empty.
		            if (base.Text != "" || !this.AllowEmpty)
		            {
		                int parsed = int.Parse(base.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands);
		                if (parsed > this.max || parsed < this.min)
		                    throw new OverflowException();
		                base.Text = parsed.ToString(this.Format);
		            }
		        }
		        catch (FormatException)
		        {
		            e.Cancel = true;
		            this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Es wurde ein ungültiger Wert eingegeben. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
		        }
		        catch (OverflowException)
		        {
		            e.Cancel = true;
		            this.errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", this.min, this.max));
		        }
		    }
		    base.OnValidating(e);
		}
        #endregion
        #endregion

        #region IDisposable-Member

        /// <summary>Bereinigt alle verwendeten Ressourcen.</summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            //
            // IntegerTextBox
            //
            this.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
