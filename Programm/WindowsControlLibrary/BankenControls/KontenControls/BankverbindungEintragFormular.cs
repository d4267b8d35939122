/*
 * Edits one bank account record in a modal dialog. The constructor fills the controls from the
 * Bankverbindung through MaskenLaden. Pressing OK runs CheckKontonummer, and closing with OK runs
 * Speichern, which validates the input and writes it back into the record; any other close calls
 * Reject on the record. The bank picker and the SWIFT field are kept in step through database
 * lookups, and the laden flag keeps the picker's change handler quiet while code sets fields. A
 * manual confirmation flag, IBANverifiziertOP, is cleared by edits once the required fields are
 * filled and set again by the confirm button.
 */
namespace WindowsControlLibrary.BankenControls.KontenControls
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;

	using Daten;
	using DatabaseLibrary;
	using Misc;

	using WindowsControlLibrary.Base;
	using WindowsControlLibrary.BaseControls;
	using WindowsControlLibrary.Benutzerverwaltung;
	using WindowsControlLibrary.Globalization;

	/// <summary>
	/// Summary description for BankverbindungEintragFormular.
	/// </summary>
	public class BankverbindungEintragFormular : ZephirBaseDialog
	{
		private System.ComponentModel.IContainer components;

		private GroupBox groupBox1;
		private ZephirButton zbIBANBIC;
		private ZephirLabel label2;
		private Button buAbbrechen;
		private Button buOK;
		private ImageList imageList1;
		private ZephirTextBox tbBemerkungen;
		private ZephirLabel label3;
		private ZephirLabel label4;
		private BankPicker bankPicker1;
		private ZephirLabel label5;
		private ZephirCheckBox cbStandard;
		private ZephirLabel label6;
		private ZephirTextBox tbKontonummer;
		private ErrorProvider errorProvider1;
		private ZephirTextBox tbSwift;
		public ZephirButton buIBANCheck;
		private Bankverbindung bankverbindung;
		private ZephirButton zbBestätigen;
		private Panel pbestätigt;
		private ZephirLabel label7;
		private DbConnection dbConn;
		private Benutzerverwaltung.User user;
		private Image nichtok;
		private Image ok;
		private RadioButton raSparkonto;
		private RadioButton raGirokonto;
		private MaskedTextBox tbIBAN;
		private ZephirTextBox tbKontoinhaber;
		private ZephirLabel lKontoinhaber;
		/// <summary>
		/// Confirmation state shown by pbestätigt (ok or nichtok image) and written into the record
		/// by Speichern; it starts as the record's value.
		/// </summary>
		private bool IBANverifiziertOP = false;
		/// <summary>
		/// Result of the last CheckKontonummer run; buOK_Click reads it to decide whether the
		/// dialog may close.
		/// </summary>
		private bool checkeingabe;
		/// <summary>
		/// While true, bankPicker1_AuswahlGeändert does nothing, so setting the bank in code does
		/// not overwrite tbSwift or reset the confirmation.
		/// </summary>
		private bool laden;
		/// <summary>
		/// IBAN as loaded; Speichern re-runs the IBAN check when the text differs from this or when
		/// the record is not yet marked as checked.
		/// </summary>
		private string IBANZuBeginn = "";

		/// <summary>
		/// When true, the SWIFT field is required for every IBAN (see PflichtfelderSwiftnichtleer).
		/// </summary>
		public bool mandantenverbindung;

		/// <summary>
		/// Wird ein Mandantenkonto angelegt?
		/// </summary>
		public BankverbindungEintragFormular(Bankverbindung Bankverbindung, bool Mandantenverbindung)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.user = User.Current;
			// Without a current user the constructor stops here, leaving dbConn, the record and
			// the images unset.
			if( this.user == null )
				return;

			this.mandantenverbindung = Mandantenverbindung;
			this.dbConn = this.user.Datenbankverbindung;
			this.bankPicker1.User = this.user;

			this.bankverbindung = Bankverbindung;
			MaskenLaden(this.bankverbindung);
			this.IBANZuBeginn = this.bankverbindung.IBAN;
			this.tbKontonummer.Focus();
			tbKontoinhaber.Text = Bankverbindung.Bankverbindungen.KontoInhaber;
			// Handlers are attached only after MaskenLaden has filled the fields, so loading does
			// not reset the confirmation state.
			this.tbKontonummer.TextChanged += new System.EventHandler(this.OnContentChanged);
			this.tbIBAN.TextChanged += new System.EventHandler(this.OnContentChanged);
			this.tbSwift.TextChanged += new System.EventHandler(this.OnContentChanged);

			this.ok = Forms.Properties.Resources.ok;
			this.nichtok = Forms.Properties.Resources.Löschen2;

			this.zbBestätigen.Enabled = !this.bankverbindung.IBANverifiziertOP;
			this.pbestätigt.BackgroundImage = this.bankverbindung.IBANverifiziertOP ? this.ok : this.nichtok;
			this.IBANverifiziertOP = this.bankverbindung.IBANverifiziertOP;
		}
		public Bankverbindung Bankverbindung { get { return this.bankverbindung; } }

		/// <summary>
		/// Empty text counts as valid and clears the error. Otherwise the text must parse as Int64
		/// and be above zero: "00123" gives 123 and passes, "-5" and "0" get the positive-number
		/// error, and "12a" or a 20-digit number fails TryParse and gets the numbers-only error.
		/// </summary>
		private bool CheckKontonummer()
		{
			long val = 0;
			if (this.tbKontonummer.Text == "")
			{
				this.errorProvider1.Clear();
				this.checkeingabe = true;
				return true;
			}
			if (!Int64.TryParse(this.tbKontonummer.Text, out val))
			{
				this.checkeingabe = false;
				if (this.tbKontonummer.Text == "")
					this.errorProvider1.Clear();
				else
					this.errorProvider1.SetError(this.tbKontonummer, Sprachtools.Translate("Bitte nur Zahlen eingeben."));
				return false;
			}
			else
			{
				this.checkeingabe = val > 0;
				if (this.checkeingabe)
					this.errorProvider1.Clear();
				else
					this.errorProvider1.SetError(this.tbKontonummer, Sprachtools.Translate("Bitte nur positive Zahlen eingeben."));
				return this.checkeingabe;
			}
		}

		/// <summary>
		/// laden stays true while the fields are assigned so the picker's change event is ignored,
		/// and it is reset in both the normal and the exception path.
		/// </summary>
		private void MaskenLaden(Bankverbindung Bankverbindung)
		{
			try
			{
				this.laden = true;
				this.tbKontonummer.Text = Bankverbindung.Kontonummer;
				this.tbBemerkungen.Text = Bankverbindung.Bemerkung;
				this.tbIBAN.Text = Bankverbindung.IBAN;
				this.tbIBAN.SelectionStart = 0;
				this.bankPicker1.Bank = Bankverbindung.Bank;
				this.cbStandard.Checked = Bankverbindung.Standard;
				this.tbSwift.Text = Bankverbindung.SWIFT;
				// A Kontotyp matching neither enum value leaves both radio buttons unchecked, and
				// Speichern then stores Spar.
				this.raSparkonto.Checked = Bankverbindung.Kontotyp == (int)KontoTyp.Spar;
				this.raGirokonto.Checked = Bankverbindung.Kontotyp == (int)KontoTyp.Giro; ;
				this.laden = false;
			}
			catch (System.ApplicationException ex)
			{
				VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.Dialog);
				this.laden = false;
			}
		}

		/// <summary>
		/// Always returns false after showing the notice.
		/// </summary>
		private bool Messageausgeben(string Nachricht)
		{
			VerweisManager.SendeNachricht_OBSOLETE(Nachricht, Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return false;
		}
		/// <summary>
		/// True only when the user answers Yes to saving despite the given problem.
		/// </summary>
		private bool MessageSpeichern(string Nachricht)
		{
			return System.Windows.Forms.DialogResult.Yes == VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("{0}\nMöchten sie dennoch die Bankverbindung speichern?", Nachricht),
																Sprachtools.S_Warnung, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
		}
		/// <summary>
		/// Requires a non-empty IBAN and a satisfied SWIFT rule; OnContentChanged, the picker
		/// handler and the confirm button use it as a gate.
		/// </summary>
		private bool Pflichtfeldernichtleer()
		{
			return (!string.IsNullOrEmpty(this.tbIBAN.Text)) && PflichtfelderSwiftnichtleer();
		}
		private bool PflichtfelderSwiftnichtleer()
		{
			bool PflichtfelderSwiftnichtleerVar = true;
			if (string.IsNullOrEmpty(this.tbSwift.Text))
			{
				// With SWIFT empty this returns false when the IBAN contains "AD", "MC", "SM",
				// "CH" or "VA" anywhere in the text, or when mandantenverbindung is true. Example:
				// an empty SWIFT with IBAN "CH9300762011623852957" fails, while one with
				// "DE89370400440532013000" for a non-Mandant account passes.
				if (!((this.tbIBAN.Text.IndexOf("AD") == -1 && this.tbIBAN.Text.IndexOf("MC") == -1 && this.tbIBAN.Text.IndexOf("SM") == -1) &&
					(this.tbIBAN.Text.IndexOf("CH") == -1 && this.tbIBAN.Text.IndexOf("VA") == -1 && !this.mandantenverbindung)))
				{
					return false;
				}
			}
			return PflichtfelderSwiftnichtleerVar;
		}
		// füllt ein Datensatzobjekt
		private bool Speichern()
		{
			try
			{
				if (this.Pflichtfeldernichtleer())
				{
					// A filled SWIFT must have 8 or 11 characters; for example 9 characters shows
					// the notice and returns false.
					if (!string.IsNullOrEmpty(this.tbSwift.Text))
					{
						#region validierung
						switch (this.tbSwift.Text.Length)
						{
							case 0: break;
							case 8: break;
							case 11: break;
							default:
								Messageausgeben("Das SWIFT-BIC-Feld muß 8 bzw. 11 Zeichen besitzen.");
								return false;
						}
						#endregion
					}
					// The record's fields are assigned before the IBAN check below, so a later
					// false return leaves them already changed.
					this.bankverbindung.IBAN = this.tbIBAN.Text;
					this.bankverbindung.Bank = this.bankPicker1.Bank;
					this.bankverbindung.Bemerkung = this.tbBemerkungen.Text;
					this.bankverbindung.Kontonummer = this.tbKontonummer.Text;
					this.bankverbindung.Standard = this.cbStandard.Checked;
					this.bankverbindung.IBANverifiziertOP = this.IBANverifiziertOP;
					this.bankverbindung.SWIFT = this.tbSwift.Text;

					if (this.raGirokonto.Checked)
					{
						bankverbindung.Kontotyp = (int)KontoTyp.Giro;
					}
					else
					{
						bankverbindung.Kontotyp = (int)KontoTyp.Spar;
					}

					// When this account is marked as standard and the list holds other rows, the
					// first other row flagged bStandard triggers a question. Yes clears that row's
					// flag; No clears the flag on this record instead.
					if (bankverbindung.Standard)
					{
						if (this.Bankverbindung.Bankverbindungen.DataTable.RowCount > 1)
						{
							foreach (ZephirDataRow dr in this.Bankverbindung.Bankverbindungen.DataTable)
							{
								if (dr.GetBoolean("bStandard")
									&& dr.GetInt32("BankverbindungID") != bankverbindung.BankverbindungID)
								{
									if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Es ist bereits eine andere Bankverbindung als Standard festgelegt.\n\nSoll die Standardbankverbindung geändert werden?"),
										Sprachtools.Translate("Bereits existierende Standardbankverbindung"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
									{
										dr["bStandard"] = false;
										break;
									}
									this.bankverbindung.Standard = false;
									break;
								}
							}
						}
					}

					if (!string.IsNullOrEmpty(this.tbIBAN.Text))
					{
						var iBANPruefung2 = new IBANFunktionen(this.tbIBAN.Text);
						// The && binds tighter than ||, so the check runs when the IBAN changed,
						// or when it is unchanged but not yet marked as checked.
						if (this.IBANZuBeginn != this.tbIBAN.Text || this.IBANZuBeginn == this.tbIBAN.Text && !this.bankverbindung.IBANgeprueft)
						{
							if (!iBANPruefung2.ISIBAN())
							{
								// An invalid IBAN can still be saved if the user agrees; the
								// record is then marked unchecked and true is returned without
								// reaching the marking below.
								if (!MessageSpeichern(iBANPruefung2.Fehler))
								{
									return false;
								}
								else
								{
									this.bankverbindung.IBANgeprueft = false;
									return true;
								}
							}
						}
						if (!this.bankverbindung.IBANgeprueft)
						{
							this.bankverbindung.IBANgeprueft = true;
						}
					}
				}
				else
				{
					// Tells which required field failed: a missing SWIFT takes priority over a
					// missing IBAN, and focus moves to that field.
					var pflichtfeldernichtleer = this.PflichtfelderSwiftnichtleer();
					this.Messageausgeben(!pflichtfeldernichtleer
						? Sprachtools.Translate("Bitte geben Sie eine SWIFT ein.")
						: Sprachtools.Translate("Bitte geben Sie die IBAN ein oder generieren Sie diese."));
					if (!pflichtfeldernichtleer)
					{
						this.tbSwift.Focus();
					}
					else
					{
						this.tbIBAN.Focus();
					}
					return false;
				}
			}
			catch (System.ApplicationException ex)
			{
				this.Messageausgeben(ex.Message);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns true only when a bank is settled, or when the chosen bank has no BLZ. An empty
		/// account number fails at once. Without a bank, or with a BLZ absent from the bank table,
		/// the user must pick one in BankenFormular. With one matching bank ID the picker gets a
		/// freshly loaded Bank. With several matches the picker is opened, filtered by the BLZ,
		/// after an OK/Cancel prompt.
		/// </summary>
		public bool ValidierungBLZKontonummer()
		{
			if (this.tbKontonummer.Text == "")
			{
				this.Messageausgeben(Sprachtools.Translate("Die Kontonummer muss ausgefüllt sein."));
				this.tbKontonummer.Focus();
				return false;
			}
			else
			{
				if (this.bankPicker1.Bank == null)
				{
					this.Messageausgeben(Sprachtools.Translate("Die Bankleitzahl war leer.\n Bitte wählen Sie eine Bank aus."));
					using (var dia = new BankenControls.BankenFormular(true, "", ""))
					{
						if (dia.ShowDialog(this) == DialogResult.OK && dia.GewählteBank != null)
						{
							this.bankPicker1.Bank = dia.GewählteBank;
							return true;
						}
						return false;
					}
				}
				if (!string.IsNullOrEmpty(this.bankPicker1.Bank.BLZ))
				{
					var bankID = 0;
					var iDBanks = new List<int>();
					// Every bank row with this BLZ is collected; bankID keeps the last one read,
					// which is used only when exactly one row matched.
					using (var DBBank = DbConnection.Current.getResultReaderEx("SELECT BankID FROM bank WHERE aBLZ = @BLZ", new Parameter("@BLZ", this.bankPicker1.Bank.BLZ)))
					{
						while (DBBank.Read())
						{
							bankID = DBBank.GetInt32("BankID");
							iDBanks.Add(bankID);
						}
					}
					if (iDBanks.Count > 0)
					{
						if (iDBanks.Count == 1)
						{
							this.bankPicker1.Bank = new BankenControls.Bank(bankID);
							return true;
						}
						if (DialogResult.OK == VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das BLZ-Feld konnte mehreren Banken zugeordnet werden.\n Bitte wählen sie eine Bank aus."),
							Sprachtools.S_Hinweis, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk))
						{
							using (var dia = new BankenControls.BankenFormular(true, this.bankPicker1.Bank.BLZ, "BLZ"))
							{
								if (dia.ShowDialog(this) == DialogResult.OK && dia.GewählteBank != null)
								{
									this.bankPicker1.Bank = dia.GewählteBank;
									return true;
								}
								return false;
							}
						}
						return false;
					}
					else
					{
						this.Messageausgeben(Sprachtools.Translate("Die Bankleitzahl konnte nicht gefunden werden. Bitte wählen Sie eine Bank aus."));
						using (var dia = new BankenControls.BankenFormular(true, "", ""))
						{
							if (dia.ShowDialog(this) == DialogResult.OK && dia.GewählteBank != null)
							{
								this.bankPicker1.Bank = dia.GewählteBank;
								return true;
							}
							return false;
						}
					}
				}
				else
				{
					// Fuer USA z.B. reicht der SWIFT-BIC.
					return true;
				}
			}
		}
		/// <summary>
		/// Ignored while laden is set. Otherwise the SWIFT field takes the selected bank's SWIFT,
		/// or is cleared when no bank is selected; a real choice also resets the confirmation once
		/// the required fields are filled.
		/// </summary>
		private void bankPicker1_AuswahlGeändert(System.Object sender, System.EventArgs e)
		{
			if (this.laden)
				return;
			if (this.bankPicker1.Bank == null)
			{
				this.tbSwift.Text = "";
				return;
			}
			this.tbSwift.Text = this.bankPicker1.Bank.Swift;
			if (this.Pflichtfeldernichtleer() && this.bankverbindung != null)
			{
				this.IBANverifiziertOP = false;
				this.zbBestätigen.Enabled = true;
				this.pbestätigt.BackgroundImage = this.nichtok;
			}
		}
		/// <summary>
		/// Copies a non-empty IBAN to the clipboard and opens an external IBAN check page, so the
		/// user can paste it there.
		/// </summary>
		private void buIBANCheck_Click(System.Object sender, System.EventArgs e)
		{
			if (!string.IsNullOrEmpty(this.tbIBAN.Text))
			{
				Clipboard.SetText(this.tbIBAN.Text);
			}
			ExecuteUtil.ExecuteLink("https://www.tbg5-finance.org/?ibancheck.shtml");
		}
		private void buOK_Click(System.Object sender, System.EventArgs e)
		{
			// CheckKontonummer sets checkeingabe; with an invalid account number the dialog stays
			// open and the ErrorProvider shows the reason.
			this.CheckKontonummer();
			if (this.checkeingabe)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
		/// <summary>
		/// An OK close is cancelled whenever Speichern returns false. Any other close discards the
		/// record's changes through Reject.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				e.Cancel = !Speichern();
			}
			else
			{
				this.bankverbindung.Reject();
			}
			base.OnClosing(e);
		}
		/// <summary>
		/// Any change to account number, IBAN or SWIFT voids a given confirmation, but only while
		/// the required fields are filled.
		/// </summary>
		private void OnContentChanged(System.Object sender, System.EventArgs e)
		{
			try
			{
				Trace.WriteLine("ContentChanged beginn", "Bankverbindungseintragformular");
				if (this.Pflichtfeldernichtleer() && this.bankverbindung != null)
				{
					this.IBANverifiziertOP = false;
					this.zbBestätigen.Enabled = true;
					this.pbestätigt.BackgroundImage = this.nichtok;
				}
				Trace.WriteLine("ContentChanged Ende", "Bankverbindungseintragformular");
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.Dialog);
			}
		}

		private void tbKontonummer_Leave(object sender, EventArgs e)
		{
			this.CheckKontonummer();
		}

		private void tbSwift_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				Trace.WriteLine("Swift Validierung Beginn", "Bankverbindungseintragformular");
				if (!string.IsNullOrEmpty(this.tbSwift.Text))
				{
					// The first bank with this SWIFT, if any, goes into the picker under laden, so
					// tbSwift keeps the typed text; no match empties the picker.
					var temp = DbConnection.Current.getScalar("SELECT BankID FROM bank WHERE aSWIFT = @SWIFT LIMIT 1", new Parameter("@SWIFT", this.tbSwift.Text));
					this.laden = true;
					this.bankPicker1.Bank = temp != null ? new BankenControls.Bank(Convert.ToInt32(temp)) : null;
					this.laden = false;
				}
				else
				{
					// Here laden is not set, so the picker's change handler runs and clears
					// tbSwift, which is already empty.
					this.bankPicker1.Bank = null;
				}
				Trace.WriteLine("Swift Validierung Ende", "Bankverbindungseintragformular");
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.Dialog);
			}
		}

		private void zbBestätigen_Click(object sender, EventArgs e)
		{
			// Confirmation is only accepted while the required fields are filled and it is not
			// already set.
			if (this.bankverbindung != null && !this.IBANverifiziertOP && this.Pflichtfeldernichtleer())
			{
				this.IBANverifiziertOP = true;
				this.zbBestätigen.Enabled = false;
				this.pbestätigt.BackgroundImage = this.ok;
			}
		}

		/// <summary>
		/// Produces a proposed IBAN from bank and account number. Validation comes first, and it
		/// may open bank selection dialogs. Only banks with country code "DE", a BLZ of exactly 8
		/// characters and an account number of at most 10 characters are accepted.
		/// </summary>
		private void zbIBANBIC_Click(object sender, System.EventArgs e)
		{
			// IBAN-BIC aus BLZ und Kontonummer
			if (this.ValidierungBLZKontonummer() && this.CheckKontonummer())
			{
				#region validierung
				if (this.bankPicker1.Bank.Anschrift.LändercodeIntrastat != "DE")
				{
					this.Messageausgeben(Sprachtools.Translate("Im Moment können nur deutsche IBANs generiert werden."));
					return;
				}
				if (this.bankPicker1.Bank.BLZ.Length != 8)
				{
					this.Messageausgeben(Sprachtools.Translate("Die Bankleitzahl muss genau 8 Zeichen enthalten."));
					return;
				}
				string Kontonummer;
				Kontonummer = this.tbKontonummer.Text;
				if (Kontonummer.Length > 10)
				{
					this.Messageausgeben(Sprachtools.Translate("Die Kontonummer darf maximal 10 Zeichen enthalten."));
					return;
				}
				// Left-pads with zeros to 10 digits, for example "12345" becomes "0000012345".
				if (Kontonummer.Length < 10)
				{
					for (var i = 10 - Kontonummer.Length; i > 0; i--)
					{
						Kontonummer = "0" + Kontonummer;
					}
				}
				#endregion
				IBANFunktionen IBANPruefung2;
				IBANPruefung2 = new IBANFunktionen(this.bankPicker1.Bank.BLZ, Kontonummer, this.bankPicker1.Bank.Anschrift.LändercodeIntrastat);
				this.tbIBAN.Text = IBANPruefung2.IBAN;
				this.tbSwift.Text = this.bankPicker1.Bank.Swift;
				this.tbIBAN.SelectionStart = 0;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// tbIBAN's mask takes two letters, two digits and groups of four letters or digits. With
		/// ExcludePromptAndLiterals, its Text holds no spaces or prompts, which is the form
		/// Speichern and IBANFunktionen receive.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(BankverbindungEintragFormular));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tbKontoinhaber = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.lKontoinhaber = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.raGirokonto = new System.Windows.Forms.RadioButton();
			this.raSparkonto = new System.Windows.Forms.RadioButton();
			this.label7 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.buIBANCheck = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.tbKontonummer = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label6 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbSwift = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.cbStandard = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
			this.label5 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbIBAN = new System.Windows.Forms.MaskedTextBox();
			this.bankPicker1 = new WindowsControlLibrary.BankenControls.BankPicker();
			this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbBemerkungen = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.buAbbrechen = new System.Windows.Forms.Button();
			this.buOK = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.zbIBANBIC = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.zbBestätigen = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.pbestätigt = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.tbKontoinhaber);
			this.groupBox1.Controls.Add(this.lKontoinhaber);
			this.groupBox1.Controls.Add(this.raGirokonto);
			this.groupBox1.Controls.Add(this.raSparkonto);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.buIBANCheck);
			this.groupBox1.Controls.Add(this.tbKontonummer);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.tbSwift);
			this.groupBox1.Controls.Add(this.cbStandard);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.tbIBAN);
			this.groupBox1.Controls.Add(this.bankPicker1);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.tbBemerkungen);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(4, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(836, 161);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			//
			// tbKontoinhaber
			//
			this.tbKontoinhaber.ContextMenuReadOnly = false;
			this.tbKontoinhaber.EnableProcessCmdKey = true;
			this.tbKontoinhaber.FireDirtyOn = true;
			this.tbKontoinhaber.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbKontoinhaber.Location = new System.Drawing.Point(494, 87);
			this.tbKontoinhaber.MaxLength = 40;
			this.tbKontoinhaber.Name = "tbKontoinhaber";
			this.tbKontoinhaber.Protected = true;
			this.tbKontoinhaber.ReadOnly = true;
			this.tbKontoinhaber.Size = new System.Drawing.Size(339, 21);
			this.tbKontoinhaber.TabIndex = 26;
			this.tbKontoinhaber.TabStop = false;
			this.tbKontoinhaber.Text = "1234567890";
			//
			// lKontoinhaber
			//
			this.lKontoinhaber.Location = new System.Drawing.Point(372, 87);
			this.lKontoinhaber.Name = "lKontoinhaber";
			this.lKontoinhaber.Size = new System.Drawing.Size(119, 21);
			this.lKontoinhaber.TabIndex = 27;
			this.lKontoinhaber.Text = "Kontoinhaber";
			this.lKontoinhaber.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// raGirokonto
			//
			this.raGirokonto.AutoSize = true;
			this.raGirokonto.Location = new System.Drawing.Point(101, 88);
			this.raGirokonto.Name = "raGirokonto";
			this.raGirokonto.Size = new System.Drawing.Size(78, 19);
			this.raGirokonto.TabIndex = 25;
			this.raGirokonto.TabStop = true;
			this.raGirokonto.Text = "Girokonto";
			this.raGirokonto.UseVisualStyleBackColor = true;
			//
			// raSparkonto
			//
			this.raSparkonto.AccessibleRole = System.Windows.Forms.AccessibleRole.MenuBar;
			this.raSparkonto.AutoSize = true;
			this.raSparkonto.Location = new System.Drawing.Point(256, 88);
			this.raSparkonto.Name = "raSparkonto";
			this.raSparkonto.Size = new System.Drawing.Size(81, 19);
			this.raSparkonto.TabIndex = 24;
			this.raSparkonto.TabStop = true;
			this.raSparkonto.Text = "Sparkonto";
			this.raSparkonto.UseVisualStyleBackColor = true;
			//
			// label7
			//
			this.label7.Location = new System.Drawing.Point(5, 87);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(85, 21);
			this.label7.TabIndex = 23;
			this.label7.Text = "Kontotyp";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// buIBANCheck
			//
			this.buIBANCheck.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buIBANCheck.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buIBANCheck.ForeColor = System.Drawing.Color.Blue;
			this.buIBANCheck.Image = ((System.Drawing.Image)(resources.GetObject("buIBANCheck.Image")));
			this.buIBANCheck.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
			this.buIBANCheck.Location = new System.Drawing.Point(357, 23);
			this.buIBANCheck.Name = "buIBANCheck";
			this.buIBANCheck.Size = new System.Drawing.Size(24, 23);
			this.buIBANCheck.TabIndex = 22;
			this.buIBANCheck.TabStop = false;
			this.buIBANCheck.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.kp.SetToolTip(this.buIBANCheck, "IBAN online überprüfen (Nummer wird automatisch in die Zwischenablage kopiert)");
			this.buIBANCheck.Click += new System.EventHandler(this.buIBANCheck_Click);
			//
			// tbKontonummer
			//
			this.tbKontonummer.BackColor = System.Drawing.SystemColors.Window;
			this.tbKontonummer.ContextMenuReadOnly = false;
			this.tbKontonummer.EnableProcessCmdKey = true;
			this.tbKontonummer.FireDirtyOn = true;
			this.tbKontonummer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbKontonummer.Location = new System.Drawing.Point(101, 56);
			this.tbKontonummer.MaxLength = 40;
			this.tbKontonummer.Name = "tbKontonummer";
			this.tbKontonummer.Size = new System.Drawing.Size(128, 21);
			this.tbKontonummer.TabIndex = 0;
			this.tbKontonummer.Text = "1234567890";
			this.tbKontonummer.Leave += new System.EventHandler(this.tbKontonummer_Leave);
			//
			// label6
			//
			this.label6.Location = new System.Drawing.Point(385, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(106, 21);
			this.label6.TabIndex = 21;
			this.label6.Text = "SWIFT-BIC";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// tbSwift
			//
			this.tbSwift.BackColor = System.Drawing.SystemColors.Window;
			this.tbSwift.ContextMenuReadOnly = false;
			this.tbSwift.EnableProcessCmdKey = true;
			this.tbSwift.FireDirtyOn = true;
			this.tbSwift.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSwift.Location = new System.Drawing.Point(494, 24);
			this.tbSwift.MaxLength = 11;
			this.tbSwift.Name = "tbSwift";
			this.tbSwift.Size = new System.Drawing.Size(339, 21);
			this.tbSwift.TabIndex = 3;
			this.tbSwift.Text = "12345678901";
			this.tbSwift.Validating += new System.ComponentModel.CancelEventHandler(this.tbSwift_Validating);
			//
			// cbStandard
			//
			this.cbStandard.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.cbStandard.Location = new System.Drawing.Point(693, 124);
			this.cbStandard.Name = "cbStandard";
			this.cbStandard.ProtectedHelperMessage = null;
			this.cbStandard.Size = new System.Drawing.Size(106, 21);
			this.cbStandard.TabIndex = 5;
			this.cbStandard.Text = "Standard";
			//
			// label5
			//
			this.label5.Location = new System.Drawing.Point(5, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(85, 21);
			this.label5.TabIndex = 18;
			this.label5.Text = "IBAN";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// tbIBAN
			//
			this.tbIBAN.BackColor = System.Drawing.SystemColors.Window;
			this.tbIBAN.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbIBAN.Location = new System.Drawing.Point(101, 24);
			this.tbIBAN.Mask = "AA00 AAAA AAAA AAAA AAAA AAAA AAAA AAAA";
			this.tbIBAN.Name = "tbIBAN";
			this.tbIBAN.Size = new System.Drawing.Size(256, 21);
			this.tbIBAN.TabIndex = 2;
			this.tbIBAN.TextMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
			//
			// bankPicker1
			//
			this.bankPicker1.Location = new System.Drawing.Point(417, 56);
			this.bankPicker1.Name = "bankPicker1";
			this.bankPicker1.Size = new System.Drawing.Size(416, 21);
			this.bankPicker1.TabIndex = 1;
			this.bankPicker1.AuswahlGeändert += new System.EventHandler(this.bankPicker1_AuswahlGeändert);
			//
			// label4
			//
			this.label4.Location = new System.Drawing.Point(5, 123);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(87, 21);
			this.label4.TabIndex = 16;
			this.label4.Text = "Bemerkungen";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// label3
			//
			this.label3.Location = new System.Drawing.Point(285, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(129, 21);
			this.label3.TabIndex = 15;
			this.label3.Text = "BLZ";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// tbBemerkungen
			//
			this.tbBemerkungen.BackColor = System.Drawing.SystemColors.Window;
			this.tbBemerkungen.ContextMenuReadOnly = false;
			this.tbBemerkungen.EnableProcessCmdKey = true;
			this.tbBemerkungen.FireDirtyOn = true;
			this.tbBemerkungen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbBemerkungen.Location = new System.Drawing.Point(101, 123);
			this.tbBemerkungen.MaxLength = 32767;
			this.tbBemerkungen.Name = "tbBemerkungen";
			this.tbBemerkungen.Size = new System.Drawing.Size(586, 21);
			this.tbBemerkungen.TabIndex = 4;
			//
			// label2
			//
			this.label2.Location = new System.Drawing.Point(5, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(91, 21);
			this.label2.TabIndex = 3;
			this.label2.Text = "Kontonummer";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// imageList1
			//
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			//
			// buAbbrechen
			//
			this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buAbbrechen.Location = new System.Drawing.Point(727, 167);
			this.buAbbrechen.Name = "buAbbrechen";
			this.buAbbrechen.Size = new System.Drawing.Size(80, 25);
			this.buAbbrechen.TabIndex = 2;
			this.buAbbrechen.Text = "Abbrechen";
			//
			// buOK
			//
			this.buOK.Location = new System.Drawing.Point(641, 167);
			this.buOK.Name = "buOK";
			this.buOK.Size = new System.Drawing.Size(80, 25);
			this.buOK.TabIndex = 1;
			this.buOK.Text = "OK";
			this.buOK.Click += new System.EventHandler(this.buOK_Click);
			//
			// errorProvider1
			//
			this.errorProvider1.ContainerControl = this;
			//
			// zbIBANBIC
			//
			this.zbIBANBIC.Location = new System.Drawing.Point(4, 168);
			this.zbIBANBIC.Name = "zbIBANBIC";
			this.zbIBANBIC.Size = new System.Drawing.Size(165, 23);
			this.zbIBANBIC.TabIndex = 3;
			this.zbIBANBIC.Text = "IBAN/SWIFT generieren";
			this.kp.SetToolTip(this.zbIBANBIC, "Erzeugt nur einen Vorschlag zur IBAN und SWIFT/BIC anhand der Kontonummer und BLZ" +
					".");
			this.zbIBANBIC.UseVisualStyleBackColor = true;
			this.zbIBANBIC.Click += new System.EventHandler(this.zbIBANBIC_Click);
			//
			// zbBestätigen
			//
			this.zbBestätigen.Location = new System.Drawing.Point(175, 167);
			this.zbBestätigen.Name = "zbBestätigen";
			this.zbBestätigen.Size = new System.Drawing.Size(131, 23);
			this.zbBestätigen.TabIndex = 4;
			this.zbBestätigen.Text = "Bestätigen";
			this.zbBestätigen.UseVisualStyleBackColor = true;
			this.zbBestätigen.Click += new System.EventHandler(this.zbBestätigen_Click);
			//
			// pbestätigt
			//
			this.pbestätigt.ForeColor = System.Drawing.SystemColors.ControlText;
			this.pbestätigt.Location = new System.Drawing.Point(312, 171);
			this.pbestätigt.Name = "pbestätigt";
			this.pbestätigt.Size = new System.Drawing.Size(17, 17);
			this.pbestätigt.TabIndex = 5;
			//
			// BankverbindungEintragFormular
			//
			this.CancelButton = this.buAbbrechen;
			this.ClientSize = new System.Drawing.Size(844, 210);
			this.Controls.Add(this.pbestätigt);
			this.Controls.Add(this.zbBestätigen);
			this.Controls.Add(this.zbIBANBIC);
			this.Controls.Add(this.buAbbrechen);
			this.Controls.Add(this.buOK);
			this.Controls.Add(this.groupBox1);
			this.FormSize = new System.Drawing.Size(860, 249);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "BankverbindungEintragFormular";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Bankverbindung";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
