/*
 * Text box for a whole number of type long that must lie between MinValue and MaxValue. Keystrokes
 * are filtered to digits, one minus sign when negatives are allowed, and editing keys. The text is
 * parsed with the current culture's sign and thousands rules whenever Value is read and when the
 * control validates. Out-of-range or unparsable input shows a message on an ErrorProvider at
 * ErrorProviderHost, and OnValidated clears it again. Changing either bound recomputes MaxLength,
 * and Format sets how Value and validation write the number back into the text.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;


namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// The Int64TextBox control only accepts numeric values.
	/// </summary>
	[DesignerCategory("Form")]
    public class Int64TextBox : ZephirTextBox
    {
        /// <summary>
        /// Control the error icon is placed next to; the constructor sets it to the text box
        /// itself.
        /// </summary>
        public System.Windows.Forms.Control ErrorProviderHost;

        /// <summary>
        /// Last value parsed or set; the getter recomputes it from Text on every read.
        /// </summary>
        private long currentValue;
		private long max;
		private long min;
        private string format;


        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider1;

        /// <summary>
        /// When true, an empty text reads as 0 and passes validation.
        /// </summary>
        private bool allowEmpty = true;

        // Konstruktor 
        public Int64TextBox()
        {
            InitializeComponent();
            max = Int64.MaxValue;
            // Starting at -Int64.MaxValue rather than Int64.MinValue keeps Math.Abs(min) in
            // MaxLengthAnpassen representable.
            min = -Int64.MaxValue;
            ErrorProviderHost = this;
            var X = User.Current;
        }

        // Waehlen rechts & Links
        [DefaultValue(HorizontalAlignment.Right)]
        public new HorizontalAlignment TextAlign
        {
            get { return base.TextAlign; }
            set { base.TextAlign = value; }
        }

        // Leere Textbox erlauben
        [DefaultValue(true)]
        public bool AllowEmpty
        {
            get
            {
                return allowEmpty;
            }
            set
            {
                allowEmpty = value;
            }
        }

        // Maximalen Wert 
        [DefaultValue(Int64.MaxValue), Browsable(true)]
        public long MaxValue
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
                MaxLengthAnpassen();
            }
        }

        // Minimalen Wert 
        [DefaultValue(-Int64.MaxValue), Browsable(true)]
        public long MinValue
        {
            get
            {
                return Convert.ToInt64(min);
            }
            set
            {
                min = value;
                MaxLengthAnpassen();
            }
        }

        /// <summary>
        /// Der eigentliche Wert in der Twxtbox
        /// </summary>
        [DefaultValue(0)]
        public long Value
        {
            get
            {
                try
                {
                    // With AllowEmpty false, an empty text reaches Int64.Parse, and its
                    // FormatException is not caught here, so it propagates to the caller.
                    if ((Text == "") && (AllowEmpty))
                    {
                        return 0;
                    }

                    //das LeadingSign wird zugelassen

                    currentValue = Int64.Parse(
                        Text, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowThousands);
                    // A number outside the bounds is treated like one outside the long range: the
                    // error message is set and 0 is returned, so reading Value can also show the
                    // error.
                    if ((currentValue > max) ||
                        (currentValue < min))
                    {
                        throw new OverflowException();
                    }
                }
                catch (OverflowException oe)
                {
                    Debug.WriteLine(oe.Message);


                    errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", min, max));
                    return 0;
                }
                return currentValue;
            }
            set
            {
                try
                {
                    // Out-of-range values leave Text unchanged and only set the error message.
                    if ((value > max) ||
                        (value < min))
                    {
                        throw new OverflowException();
                    }
                    currentValue = value;
                    // A null Format gives the default formatting, e.g. 1234 becomes "1234" with no
                    // separators.
                    Text = currentValue.ToString(Format);
                }
                catch (OverflowException oe)
                {
                    Debug.WriteLine(oe.Message);
                    errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", min, max));
                }
            }
        }

        // Wirtd verwendet um den Wert der Textbox anzupassen (z. B. 02 statt 2)
        [DefaultValue(null)]
        public string Format
        {
            get { return format; }
            set
            {
                if (format != value)
                {
                    format = value;

                    // Value = Value reparses the current text and writes it back in the new
                    // format; an empty box is skipped, so it stays empty.
                    if (Text != "")
                    {
                        Value = Value;
                    }
                }
            }
        }

        /// <summary>
        /// Hidden from designer serialization, so the text isn't written into the form's designer
        /// code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override String Text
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

        #region Methoden
        // Maximal Länge der Textbox wird an den anuegbenen Wert angepasst
        private void MaxLengthAnpassen()
        {
            // Takes the digit count of each bound plus one for a minus sign, and MaxLength is the
            // larger. E.g. min -500 and max 99999: lengthMax is floor(log10 500)+1 = 3, plus 1 for
            // the sign = 4; lengthMin is floor(log10 99999)+1 = 5; MaxLength becomes 5. Thousands
            // separators are not counted.
            int lengthMax = ((int)Math.Log10((Math.Abs(min)))) + 1;
            int lengthMin = (int)Math.Log10((Math.Abs(max))) + 1;
            if (min < 0)
            {
                lengthMax++;
            }
            if (max < 0)
            {
                lengthMin++;
            }

            MaxLength = Math.Max(Math.Max(lengthMax, 1), lengthMin);



        }
        #endregion

        #region Events
        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            // Selecting everything on entry and on focus means the first keystroke replaces the
            // old number.
            SelectAll();
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            SelectAll();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            System.Globalization.NumberFormatInfo numberFormatInfo = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

            // More efficient to handle this key via whitelist
            if (!Char.IsDigit(e.KeyChar))
            {
                // A minus sign is accepted only if the text has none yet and MinValue is negative.
                // Its position isn't checked here; a misplaced sign fails parsing at validation.
                if ((((e.KeyChar.ToString() == numberFormatInfo.NegativeSign) &&
                    (Text.IndexOf(numberFormatInfo.NegativeSign) == -1)) &&
                    (MinValue < 0)) == false)
                {
                    // Backspace and the control characters for Ctrl+X, Ctrl+C and Ctrl+V pass.
                    // Every other non-digit, including the thousands separator, is swallowed by
                    // setting Handled.
                    if ((e.KeyChar != '\b') && // Backspace
                        (e.KeyChar != (char)24) && // CTRL+X
                        (e.KeyChar != (char)3) && // CTRL+C
                        (e.KeyChar != (char)22))        // CTRL+V
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            // Runs only after validation succeeded, so any earlier error message is removed.
            errorProvider1.SetError(ErrorProviderHost, "");
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            // While Protected is set no check is made, and validation passes here.
            if (!Protected)
            {
                try
                {
                    if ((Text != "") || (AllowEmpty == false))
                    {
                        // The text is parsed here directly, so an out-of-range value throws and
                        // cancels validation instead of being replaced by 0.
                        long parsed = Int64.Parse(
                            Text, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowThousands);
                        if ((parsed > max) || (parsed < min))
                        {
                            throw new OverflowException();
                        }
                        // On success the text is rewritten in Format, e.g. Format "00" turns "7"
                        // into "07".
                        Text = parsed.ToString(Format);
                    }
                }
                catch (FormatException fe)
                {
                    Debug.WriteLine(fe.Message);
                    e.Cancel = true;
                    errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Es wurde ein ungültiger Wert eingegeben. Gültige Werte müssen im Bereich {0} bis {1} liegen.", min, max));
                }
                catch (OverflowException oe)
                {
                    Debug.WriteLine(oe.Message);
                    e.Cancel = true;
                    errorProvider1.SetError(ErrorProviderHost, Sprachtools.Translate("Der Wert war zu klein oder zu groß. Gültige Werte müssen im Bereich {0} bis {1} liegen.", min, max));
                }
            }
            // Called after the checks, so Validating handlers already see e.Cancel.
            base.OnValidating(e);
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            // components owns errorProvider1, so disposing it also disposes the error provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Component erstellen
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
        #endregion
    }
}
