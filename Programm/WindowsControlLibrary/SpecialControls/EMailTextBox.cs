using System;
using System.Windows.Forms;
using System.ComponentModel;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.SmtpMail;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// TextBox zur Eingabe einer E-Mail-Adresse.
	/// </summary>
	public class EMailTextBox : ZephirTextBox
	{


		private bool allowEmpty = true;
		/// <summary>
		/// Das Control, an dem Fehler angezeigt werden.
		/// </summary>
		public System.Windows.Forms.Control ErrorProviderHost;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;

        #region Konstruktoren

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="EMailTextBox"/> Klasse.
        /// </summary>
        public EMailTextBox() : base()
        {
            InitializeComponent();

            // Errors are shown at the box itself unless another host is set.
            ErrorProviderHost = this;
            this.MaxLength = 100;
		}
		#endregion

		#region Eigenschaftszugriffe (AllowEmpty, MaxLength, Text)

		/// <summary>
		/// Gibt an, ob das Feld leer sein darf.
		/// </summary>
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
        /// <summary>
        /// Die maximale Länge der Eingabe.
        /// </summary>
		[DefaultValue(100)]
		public override int MaxLength
		{
			get
			{
				return base.MaxLength;
			}
			set
			{
				base.MaxLength = value;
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

        /// <summary>
        /// Prüft die Eingabe.
        /// </summary>
        /// <returns>True, wenn die Eingabe gültig ist.</returns>
        public override bool ValidateAndAcceptChanges()
        {
            // Runs the same checks as leaving the field, without needing a focus change; true
            // means no error was found.
            CancelEventArgs e = new CancelEventArgs();
            this.OnValidating(e);
            return !e.Cancel;
        }

        #endregion
        #region Überschriebene OnValidated und OnValidating

        /// <summary>
		/// Überschreibt die Funktion OnValidated
		/// </summary>
		/// <param name="e">Event Argumente für diese Events.</param>
		protected override void OnValidated(EventArgs e)
		{
			base.OnValidated(e);
            // A successful validation clears the error shown at the host.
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
                string Adress = this.Text.Trim();
                // An empty or whitespace-only address is only rejected when AllowEmpty is false.
                if (String.IsNullOrEmpty(Adress))
                {
                    if (!allowEmpty)
                    {
                        e.Cancel = true;
                        errorProvider1.SetError(this.ErrorProviderHost, Sprachtools.Translate("Bitte geben Sie eine E-Mail-Adresse ein."));
                    }
                }
                else
                {
                    // CheckValidAddress returns the invalid part, or an empty string when the
                    // address is accepted.
                    string ungültig = EmailHelper.CheckValidAddress(Adress);
                    if (!String.IsNullOrEmpty(ungültig))
                    {
                        e.Cancel = true;
                        // The message names the part returned by CheckValidAddress, which can
                        // differ from the whole input.
                        errorProvider1.SetError(this.ErrorProviderHost, Sprachtools.Translate("Die Adresse [{0}] scheint ungültig zu sein.", ungültig));
                    }
                }
            }
			base.OnValidating(e);
		}
		#endregion

        #region IDisposable-Member

        /// <summary>Bereinigt alle verwendeten Ressourcen.</summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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
            // EMailTextBox
            //
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
