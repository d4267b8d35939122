using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// Das LongIntTextBox ist eine TextBox die nur Zahlenwerte als long aufnehmen kann.
	/// </summary>
	[DesignerCategory("Form")]
	public class LongIntTextBox : ZephirTextBox
	{
		#region Felder

		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;

        private bool allowEmpty = true;

		/// <summary>
		/// Das Control, an dem Fehler angezeigt werden.
		/// </summary>
		public System.Windows.Forms.Control ErrorProviderHost;

        private long currentValue;
        private long max, min;

        private string format = null;
		#endregion

		#region Konstruktoren

		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="LongIntTextBox"/> Klasse.
		/// </summary>
		public LongIntTextBox() : base()
		{
			InitializeComponent();
		    // Without a current user the limits keep 0 and no error host is set.
		    if(User.Current == null)
		        return;

		    this.MaxValue = long.MaxValue;
		    // The minimum is one above long.MinValue, so both limits have the same absolute value.
		    this.MinValue = long.MinValue + 1;
		    this.ErrorProviderHost = this;		        
		}
		#endregion

		#region Eigenschaftszugriffe (AllowEmpty, MaxValue, MinValue, Value, Format, Text)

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
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(long.MaxValue)]
        public long MaxValue
        {
            get
            {
                return this.max;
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
        [DefaultValue(long.MinValue)]
        public long MinValue
        {
            get
            {
                return this.min;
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
        public long Value
        {
            get
            {
                // Unlike the int box, this getter throws on bad input; an empty text with
                // AllowEmpty gives 0.
                if ((this.Text == "" && this.AllowEmpty))
                    return 0;
                this.currentValue = long.Parse(this.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands);
                if (this.currentValue > this.MaxValue || this.currentValue < this.MinValue)
                {
                    throw new OverflowException();
                }
                return this.currentValue;
            }
            set
            {
                // Setting a value outside the limits throws an OverflowException to the caller.
                if (value > this.MaxValue || value < this.MinValue)
                {
                    throw new OverflowException();
                }
                this.currentValue = value;
                this.Text = this.currentValue.ToString(this.format);
            }
        }

		/// <summary>
		/// Hier kann das Ausgabeformat angegeben werden.
		/// </summary>
		public string Format
		{
			get
			{
				return this.format;
			}
			set
			{
				this.format = value;
			}
		}
        /// <summary>
        /// Der Text des Steuerelements.
        /// </summary>
        [DefaultValue("")]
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

		#region Funktionale Methoden
        private void MaxLengthAnpassen()
        {
            int minDigits, maxDigits;
            // The digit count comes from log10, for example max 99999 gives 5; a negative minimum
            // adds one for the sign.
            minDigits = (int)(Math.Log10(Math.Abs((double)this.MinValue)) + 1);
            maxDigits = (int)(Math.Log10(Math.Abs((double)this.MaxValue)) + 1);
            if (this.MinValue < 0)
            {
                minDigits++;
            }
            if (this.MaxLength < 0)
            {
                maxDigits++;
            }
            this.MaxLength = Math.Max(Math.Max(minDigits, maxDigits), 1);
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
			if(!Char.IsDigit(e.KeyChar))
			{	// Z.B. Decimalseparatoren und Negativsign müssen verhindert werden, da Ganzzahlen betrachtet werden:
				// A minus sign is allowed only once and only when MinValue is below zero.
				if((e.KeyChar.ToString() != nfi.NegativeSign || base.Text.IndexOf(nfi.NegativeSign) != -1 || this.MinValue >= 0))
				{
					// Codes 8, 3, 24 and 22 are Backspace, Ctrl+C, Ctrl+X and Ctrl+V.
					if(e.KeyChar != 8 && e.KeyChar != 24 && e.KeyChar != 3 && e.KeyChar != 22)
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
			this.errorProvider1.SetError(this.ErrorProviderHost, "");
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
		            // Leaving the field rewrites the text in canonical form; an empty text with
		            // AllowEmpty becomes "0" when formatted.
		            base.Text = Value.ToString(Format);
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
		protected override void Dispose( bool disposing )
		{
			if(disposing && this.components != null)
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
			// LongIntTextBox
			// 
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
