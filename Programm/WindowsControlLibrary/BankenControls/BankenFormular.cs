/*
 * Implements the bank maintenance form. A search panel lists banks, and selecting an entry loads a
 * Bank record into the detail mask, where the toolbar overrides of MdiSplitterForm edit, copy,
 * create, save, discard or delete it. The bank field holds the current record and is shared by all
 * these paths. istNeu and istKopieren tell Speichern how to reload the list afterwards, and
 * UpdateButtons runs after most actions to match the toolbar to that record. Records with a BBID
 * keep key fields read-only and cannot be deleted the normal way. Import4Update reads a
 * fixed-width bank code file into update tables keyed by a year/quarter number, Import_Export can
 * write an SQL script from such a file, and the static Consolidierung merges unofficial banks by
 * repointing bankverbindung rows and deleting banks left unused.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;

namespace WindowsControlLibrary.BankenControls
{
	public class BankenFormular : MdiSplitterForm
	{
		/// <summary>
		/// Created only when the registry value exists; otherwise both buttons stay null.
		/// </summary>
		private ToolStripButton tsImport;
		private ToolStripButton tsExport;
		/// <summary>
		/// The record shown in the mask. It is null while no entry is selected and is replaced by
		/// BankLaden, Neu and Kopieren.
		/// </summary>
		private Bank bank;
		/// <summary>
		/// Link controls loaded at runtime that take the place of the e-mail and web labels.
		/// </summary>
		private Interfaces.IZephirLinkControl maillabel;
		private Interfaces.IZephirLinkControl linklabel;

		/// <summary>
		/// While true, selection changes in the list are ignored by lvBank_SelectedIndexChanged.
		/// </summary>
		private bool inserting;
		/// <summary>
		/// istNeu marks a record created by Neu, istKopieren one created by Kopieren. Speichern
		/// uses either flag to reload the list filtered to the saved BankID, and it clears
		/// istKopieren after saving.
		/// </summary>
		private bool istNeu, istKopieren;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox gbBank;
		private WindowsControlLibrary.BaseControls.ZephirLabel laNotitz;
		private WindowsControlLibrary.BaseControls.ZephirLabel laBank;
		private WindowsControlLibrary.BaseControls.ZephirLabel laBLZ;
		private WindowsControlLibrary.BaseControls.ZephirLabel laBankNr;
		private WindowsControlLibrary.BaseControls.ZephirLabel laSwift;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbBankNr;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbBLZ;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSWIFT;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbName;
		private WindowsControlLibrary.BaseControls.FenvitoRichTextBox rtbNotizen;
		private System.Windows.Forms.TabPage tabPage1;
		private WindowsControlLibrary.BaseControls.FenvitoTabControl tcFormular;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbFax;
		private WindowsControlLibrary.BaseControls.ZephirLabel laTelefon;
		private WindowsControlLibrary.AnschriftControls.InputHelperCombo cobVorwahl;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbTelefon;
		private WindowsControlLibrary.BaseControls.ZephirLabel laFax;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbAnsp;
		private WindowsControlLibrary.BaseControls.ZephirLabel laansprech;
		private WindowsControlLibrary.AnschriftControls.AnschriftControl ucAnschrift;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbHome;
		private WindowsControlLibrary.BaseControls.ZephirLabel laEmail;
		private WindowsControlLibrary.BaseControls.ZephirLabel laWeb;
		private WindowsControlLibrary.BaseControls.ZephirCheckBox cbGeschützt;
	    private BankSuchPanel ucSuchPanel;
		private WindowsControlLibrary.SpecialControls.EMailTextBox tbMail;

		/// <summary>
		/// Fixed timestamp that Import_Export uses for the input file name, the output script name,
		/// the quarter key and the maintenance log text.
		/// </summary>
		private static string zeitstempel = "20120903";
	    /// <summary>
	    /// Opens the form without search mode or a preselection.
	    /// </summary>
	    public BankenFormular()
			: this(false, null, null)
		{
		}

		/// <summary>
		/// Suche is passed on to InitForm. Nummer and Art reach the search panel's preselection
		/// only after its initialisation flag is cleared.
		/// </summary>
		public BankenFormular(bool Suche, String Nummer, String Art)
			: base(default(CallaTia.Basis.LizenzTyp), Rolle.Null)
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();

			// Without a logged-in user, the form stays as the designer built it.
			if (User.Current == null)
				return;

			// Connects the search panel and the tab control to the base form before any handlers
			// are attached below.
			InitForm(ucSuchPanel, tcFormular, Suche);

			// The import and export buttons exist only when the BankenVerwaltung value is present
			// under this registry key; toolbar positions 7 and 8 place them among the base
			// buttons.
			using (Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Valnefen\\ZEPHIR"))
				if (Key.GetValue("BankenVerwaltung") != null)
				{
					tsImport = NewToolStripButton("tsImport", "Import");
					tsImport.ToolTipText = Globalization.Sprachtools.Translate("VALNEFEN Intern");
					tsImport.Image = global::Forms.Properties.Resources.export;
					toolStripBase.Items.Insert(7, tsImport);

					tsExport = NewToolStripButton("tsExport", "Export");
					tsExport.ToolTipText = Globalization.Sprachtools.Translate("VALNEFEN Intern");
					tsExport.Image = global::Forms.Properties.Resources.import;
					toolStripBase.Items.Insert(8, tsExport);
				}

			// Selecting an entry loads that bank, and activating an entry starts editing it.
			ucSuchPanel.BankListView.SelectedIndexChanged += lvBank_SelectedIndexChanged;
			ucSuchPanel.BankListView.ItemActivate += lvBank_ItemActivate;

			// The area-code combo uses the same popup as the address control.
			cobVorwahl.popup = ucAnschrift.PopUp;

			// Installs the base form's change handlers on the controls under the tab control.
			ChangedHandlerInstallieren(tcFormular);

			// Starts with no selection, so bank is null and the record-specific toolbar buttons
			// are disabled.
			KeineBankAusgewählt();

			// The local-banks filter is restored before Initialisierung is cleared and the
			// preselection is set, so the first search already uses it; OnClosing saves it again.
			ucSuchPanel.cbLokaleBanken.Checked = User.Current.GetBoolValue(GetType(), "cbLokaleBanken", false);
			ucSuchPanel.Initialisierung = false;

			ucSuchPanel.VorauswahlSetzen(Nummer, Art);

			// The e-mail and web labels are replaced at runtime by link controls loaded from
			// another module and bound to their text boxes.
			maillabel = (WindowsControlLibrary.Interfaces.IZephirLinkControl)WindowsControlLibrary.Interfaces.ObjectSupport.ObjectLoader(WindowsControlLibrary.Interfaces.Dlls.Forms_Basis_Formulare, "FormularModul.ZephirLinkControl");
			// SwapControls puts the loaded control where the designer label was.
			WindowsControlLibrary.Interfaces.ObjectSupport.SwapControls(laEmail, (Control)maillabel);

			linklabel = (WindowsControlLibrary.Interfaces.IZephirLinkControl)WindowsControlLibrary.Interfaces.ObjectSupport.ObjectLoader(WindowsControlLibrary.Interfaces.Dlls.Forms_Basis_Formulare, "FormularModul.ZephirLinkControl");
			WindowsControlLibrary.Interfaces.ObjectSupport.SwapControls(laWeb, (Control) linklabel);

			// Each link control is bound to the text box whose content it uses and gets a
			// translated caption.
			linklabel.TextBox									= tbHome;
			linklabel.LabelText									= Globalization.Sprachtools.Translate("Web");
			maillabel.TextBox									= tbMail;
			maillabel.LabelText									= Globalization.Sprachtools.Translate("E-Mail");

			// UpdateButtons later enables the copy button only while a bank is loaded.
			tsKopieren.Visible									= true;
		}

		/// <summary>
		/// The bank currently loaded in the form, or null if no entry is selected.
		/// </summary>
		public Bank GewählteBank
		{
			get
			{
				return bank;
			}
		}

        /// <summary>
        /// Hands the same record to the base form as its data record, so both sides work on one
        /// object.
        /// </summary>
        protected override IDatensatz Datensatz
        {
            get { return bank; }
        }

        /// <summary>
        /// Loads the bank with the given ID into the field and the mask. The load happens only
        /// after the current edit has been left.
        /// </summary>
        private void BankLaden(int ID)
        {
            try
            {
                // Any edit in progress is closed before the new record replaces the current one.
                BearbeitenVerlassen(false);
                bank = new Bank(ID);

                MaskenLaden();

                // With allowFlag set, a loaded record goes straight into edit mode.
                if (allowFlag)
                    bank.QueryEditmode();

                UpdateButtons();
            }
            catch (System.ApplicationException ae)
            {
                // On failure, edit mode is switched off so the controls do not stay editable for a
                // record that could not be loaded.
                Editiermodus(false);
                VerweisManager.SendeAusnahme(ae);
            }
        }

		/// <summary>
		/// Switches the current bank to edit mode. It does nothing when no bank is loaded or when
		/// the bank is already being edited.
		/// </summary>
		protected override void Bearbeiten()
		{
			if (bank == null || bank.Editiermodus)
				return;

			try
			{
				// The mask is reloaded before Editiermodus(true), so the controls are filled
				// before they become editable.
				if (bank.QueryEditmode())
					MaskenLaden();

				Editiermodus(true);

				if (bank.BBID != 0)
				{
					// Records with a BBID are maintained by the quarterly updates, so sort code,
					// BIC and name stay read-only while editing.
					tbBLZ.Protected		= true;
					tbSWIFT.Protected	= true;
					tbName.Protected	= true;
				}

				tbName.Focus();
				UpdateButtons();
			}
			catch (System.ApplicationException ae)
			{
				VerweisManager.SendeAusnahme(ae);
			}
		}

		/// <summary>
		/// No print form exists for banks; printing only shows an information message.
		/// </summary>
		protected override void Drucken()
		{
			VerweisManager.SendeNachricht_OBSOLETE(Globalization.Sprachtools.Translate("Es wurde leider kein passendes Formular gefunden.\nBitte wenden Sie sich an Ihren Fachhändler."), Globalization.Sprachtools.Translate("Hilfe"), MessageBoxButtons.OK);
		}

		/// <summary>
		/// Reads a bank code file that the user picks into bank_update for one quarter, after
		/// recording that quarter with its date in bank_aktualisierung.
		/// </summary>
		private void Import4Update()
		{
			OpenFileDialog ofd = null;
			using (ofd = new OpenFileDialog())
			{
				ofd.CheckFileExists	= true;
				ofd.CheckPathExists	= true;
				ofd.DefaultExt		= "txt";
				ofd.Filter			= "Text files (*.txt)|*.txt";
				ofd.InitialDirectory= @"F:\Kunden\VALNEFEN\Banken\";
				ofd.FileName		= @"BLZ_*.txt";

				// Cancelling the dialog ends the import before the database is touched.
				if (ofd.ShowDialog(this) != DialogResult.OK)
					return;
			}

			String FileName		= ofd.FileName;
			if (File.Exists(FileName) == false)
				return;

			// Only the bare file name is checked from here on; the full path in ofd.FileName is
			// still used for reading.
			FileName			= Path.GetFileName(FileName);
			// Only files named BLZ_20yyyyMMdd... get through; characters 4 to 11 of the name must
			// hold the date, or the parse below rejects the file.
			if (FileName.ToUpper().StartsWith("BLZ_20") == false)
				return;

			int TimeStamp;
			// The eight characters after the four-character prefix must parse as an integer; they
			// are also parsed below as yyyyMMdd and split into year and month.
			String ts			= FileName.Substring(4, 8);
			if (Int32.TryParse(ts, out TimeStamp) == false)
				return;

			// Packs year and month into one quarter key: years after 2010 go into the upper bits,
			// month/4 into the lower two. For a file named BLZ_20120903.txt: ((2012 - 2010) << 2)
			// + 9 / 4 = 8 + 2 = 10.
			int YQ		= (((Convert.ToInt32(ts.Substring(0, 4)) - 2010) << 2) + (Convert.ToInt32(ts.Substring(4, 2)) / 4));

			// Rows of the same quarter are removed first, so importing a file again replaces that
			// quarter's data instead of adding duplicates.
			DbConn.nonquery("DELETE FROM bank_aktualisierung WHERE YearQrt=" + YQ);
			DbConn.nonquery("DELETE FROM bank_update WHERE YearQrt=" + YQ);

			// Records the quarter key together with the file's date, parsed from the same eight
			// characters.
			DbConn.InsertValues("bank_aktualisierung",
								new Parameter("YearQrt", YQ),
								new Parameter("dateAktualisierung", DateTime.ParseExact(ts, "yyyyMMdd", new System.Globalization.DateTimeFormatInfo())));

			// Encoding.Default reads the file in the system's ANSI code page.
			using (StreamReader sr = new StreamReader(ofd.FileName, Encoding.Default, false))
			{
				while (sr.Peek() >= 0)
				{
					String Line = sr.ReadLine();

					// Only 168-character lines whose ninth character is '1' are read; the column
					// offsets below assume exactly that fixed-width layout.
					if (Line.Length != 168 || Line[8] != '1')
						continue;

					// Index 158 holds the change flag that is stored as BBFlag.
					char Flag	= Line[158];
					// Records flagged 'U' are not stored in the update table; the export skips 'D'
					// instead.
					if (Flag == 'U')
						continue;

					// Fixed columns: sort code at 0 to 7, name at 9 to 66, postcode at 67 to 71,
					// town at 72 to 106, BIC at 139 to 149, BBID at 152 to 157. Trailing blanks
					// are trimmed only from the text fields.
					String BLZ			= Line.Substring(0, 8);
					String Name			= Line.Substring(9, 58).TrimEnd(null);
					String PLZ			= Line.Substring(67, 5);
					String Ort			= Line.Substring(72, 35).TrimEnd(null);
					String Swift		= Line.Substring(139, 11).TrimEnd(null);
					String BBID			= Line.Substring(152, 6);

					// The character at index 159 is stored unchanged as aSPARE.
					char Spare			= Line[159];

					String NeueBLZ		= Line.Substring(160, 8);
					// An all-zero successor code is stored as NULL, so only real successor codes
					// reach aNeueBLZ.
					if (NeueBLZ == "00000000")
						NeueBLZ			= null;

					// Writes one row per accepted line, all with the same quarter key, so a later
					// import of that quarter deletes them together.
					DbConn.InsertValues("bank_update",
										new Parameter("aBLZ", BLZ),
										new Parameter("aBankname", Name),
										new Parameter("aPLZ", PLZ),
										new Parameter("aOrt", Ort),
										new Parameter("aSWIFT", Swift),
										new Parameter("aNeueBLZ", NeueBLZ),
										new Parameter("BBID", BBID),
										new Parameter("BBFlag", Flag),
										new Parameter("aSPARE", Spare),
										new Parameter("YearQrt", YQ));
				}
			}
		}

		/// <summary>
		/// With Export false it only runs Import4Update. With Export true it asks for confirmation
		/// and converts the file named by the fixed timestamp into an SQL script of bank and
		/// address inserts.
		/// </summary>
		private void Import_Export(bool Export)
		{
			if (Export == false)
			{
				Import4Update();
				return;
			}

            if (VerweisManager.SendeNachricht_OBSOLETE(Globalization.Sprachtools.Translate("Möchten sie den {0} wirklich starten?", Export ? Globalization.Sprachtools.Translate("Export") : Globalization.Sprachtools.Translate("Import")), Globalization.Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return;

			// Same quarter key as the import, taken from the fixed timestamp: "20120903" gives
			// ((2012 - 2010) << 2) + 9 / 4 = 10.
			int YQ		= (((Convert.ToInt32(zeitstempel.Substring(0, 4)) - 2010) << 2) + (Convert.ToInt32(zeitstempel.Substring(4, 2)) / 4));

			MemoryStream MS	= null;
			StreamWriter SW	= null;
			StreamWriter SW2= null;

			int Number;
			// The LandID of the country named Deutschland goes into every address row. It is 0
			// when the lookup gives nothing that parses as an integer.
			if (Int32.TryParse(DbConn.gettext("SELECT LandID FROM land WHERE aLandname='Deutschland' LIMIT 1"), out Number) == false)
				Number			= 0;

			if (Export)
			{
				// Address inserts go into a separate in-memory buffer and are appended after all
				// bank inserts. This keeps the two insert sequences in the same row order, which
				// the AnschriftID update at the end depends on.
				SW				= new StreamWriter(@"G:\Bank_" + zeitstempel + ".sql", false, Encoding.Default);
				SW.WriteLine("/*!40101 SET NAMES latin1 */;\r\n");
				SW.WriteLine("-- HINWEIS: Diese Datei wird 1/4-jährlich aus den Daten der Bankleitzahlendatei der Deutschen Bundesbank generiert.");
				SW.WriteLine("--          Nachträgliche Änderungen an dieser Datei bitte unterlassen, da diese beim nächsten Durchlauf überschrieben werden!");
				SW.WriteLine("--          Also für weitere Bankdaten bitte eine separate Bank-SQL-Datei erstellen.\r\n");
				SW.WriteLine("LOCK TABLES bank WRITE,anschrift WRITE;");
				SW.WriteLine("SET FOREIGN_KEY_CHECKS=0;\r\n");

				// The address part is collected in memory, starting at a capacity of 150000 bytes,
				// and is appended to the file only at the end.
				MS				= new MemoryStream(150000);
				SW2				= new StreamWriter(MS, Encoding.Default);
			}

			using (StreamReader sr = new StreamReader(@"F:\Kunden\VALNEFEN\Banken\BLZ_" + zeitstempel + ".txt", Encoding.Default, false))
			{
				// K counts the rows in the current INSERT statement. first stays true until the
				// opening single-row statements have been written.
				int K = 0;
				bool first	= true;

				while (sr.Peek() >= 0)
				{
					String Line = sr.ReadLine();

					if (Line.Length != 168 || Line[8] != '1')
						continue;

					String BLZ			= Line.Substring(0, 8);
					String Name			= Line.Substring(9, 58).TrimEnd(null);
					String PLZ			= Line.Substring(67, 5);
					String Ort			= Line.Substring(72, 35).TrimEnd(null);
					String Swift		= Line.Substring(139, 11).TrimEnd(null);
					String BBID			= Line.Substring(152, 6);

					char Flag			= Line[158];

					// Rows flagged 'D' are left out of the script.
					if (Flag == 'D')
						continue;

					// Separator before every row except the first of a statement; a line break
					// every 10 rows keeps the script readable.
					if (Export && K > 0)
					{
						if ((K % 10) == 0)
						{
							SW.WriteLine(",");
							SW2.WriteLine(",");
						}
						else
						{
							SW.Write(",");
							SW2.Write(",");
						}
					}

					if (Export)
					{
						// A statement header is written whenever K is 0. Trace: row 1 is written
						// with K = 0 and first true, so its statement is closed at once. Row 2
						// opens a new statement at K = 0, rows 2 to 51 fill K from 0 to 49, and at
						// K = 49 that statement closes with 50 rows.
						if (K == 0)
						{
							SW.WriteLine("INSERT INTO bank (aBLZ,aBankname,aSWIFT,BBID,YearQrt) VALUES");
							SW2.WriteLine("INSERT INTO anschrift (LandID,aPLZ,aOrt) VALUES");
						}
						// Single quotes in name and town are doubled for the SQL string literals.
						// BBID and the quarter key are written unquoted as numbers.
						SW.Write(String.Format("('{0}','{1}','{2}',{3},{4})", BLZ, Name.Replace("'", "''"), Swift, BBID, YQ));
						SW2.Write(String.Format("({0},'{1}','{2}')", Number, PLZ, Ort.Replace("'", "''")));

						// The very first row is a statement of its own so that LAST_INSERT_ID()
						// right after it yields the first BankID and AnschriftID. After that each
						// statement is closed after 50 rows (K counts 0 to 49) and restarts at K =
						// 0.
						if ((K == 49) | first)
						{
							SW.WriteLine(";");
							SW2.WriteLine(";");

							K = 0;
							if (first)
							{
								SW.WriteLine("\r\n-- 1. BankID zwischenspeichern");
								SW.WriteLine("SET @BankID:=LAST_INSERT_ID();\r\n");

								SW2.WriteLine("\r\n-- 1. AnschriftID zwischenspeichern");
								SW2.WriteLine("SET @AnschrID:=LAST_INSERT_ID();\r\n");

								first = false;
							}
						}
						else
							K++;
					}
				}
			}

			// Template for maintenance log rows. {0} takes the WartungTyp value, {1} a label and
			// {2} the timestamp, and the current client's version is stored with each row.
			String INSERT		= "INSERT INTO dbwartung (Zeitpunkt,eTyp,aVersion,aBemerkung) VALUES (NOW(),{0},'" + Mandant.Current.ZephirVersion + "','{1} BLZ_{2}')";
			String Q			= String.Format(INSERT, (int)WartungTyp.Done, "Update", zeitstempel);

			if (Export)
			{
				// Ends the last bank INSERT; the address INSERT is ended on SW2 next.
				SW.WriteLine(";\r\n");
				SW.Flush();
				SW2.WriteLine(";\r\n\r\n-- AnschriftID´s für die Banken setzen");
				// Assumes the n-th bank row and the n-th address row got consecutive IDs from
				// their start values. Example: @BankID = 100, @AnschrID = 500 gives BankID 103 the
				// AnschriftID 503.
				SW2.WriteLine("UPDATE bank SET AnschriftID=BankID-@BankID+@AnschrID WHERE BBID IS NOT NULL;\r\n");
				SW2.WriteLine("SET FOREIGN_KEY_CHECKS=1;");
				SW2.WriteLine("UNLOCK TABLES;\r\n");

				SW2.WriteLine("-- Einträge in die Wartungstabelle");
				// Two log rows are added to the script, labelled Update and Abschluß, both with
				// the Done type.
				SW2.WriteLine(Q + ";");
				SW2.WriteLine(String.Format(INSERT, (int)WartungTyp.Done, "Abschluß", zeitstempel) + ";");

				SW2.Flush();

				// Writes the buffered address part after the bank part into the same file; SW2
				// must be flushed first or its tail would be missing.
				MS.WriteTo(SW.BaseStream);

                // Closing SW2 also closes the memory stream. The file writer is flushed and closed
                // after it.
                SW2.Close();

				SW.Flush();
				SW.Close();

				VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Der Export ist abgeschlossen."), "", null, null, null, MessageOutput.Cursor);
			}
		}

		/// <summary>
		/// Clears the selection. It leaves edit mode, unchecks the protected box and sets bank to
		/// null, so UpdateButtons disables the record actions.
		/// </summary>
		private void KeineBankAusgewählt()
		{
			BearbeitenVerlassen(true);

			// The mask is only cleared when allowFlag is off; otherwise the old values stay
			// visible while no bank is selected.
			if (allowFlag == false)
				LeereMaskeLaden(this);

			cbGeschützt.Checked = false;
			bank							= null;
			UpdateButtons();
		}

		/// <summary>
		/// Starts a copy of the current bank. It returns early if the copy button is disabled or if
		/// Speicherabfrage returns false.
		/// </summary>
		protected override void Kopieren()
		{
			if (tsKopieren.Enabled == false)
				return;

			if (!Speicherabfrage())
				return;

			BearbeitenVerlassen(true);

			BearbeitenVerlassen(true);
			Editiermodus(true);
			// The copy is built from the current record before the flag is set, so saving inserts
			// a new row.
			bank = new Bank(bank);
			istKopieren = true;

			// Shows the copy in the mask; nothing is written to the database until Speichern runs.
			NeuerListenEintrag(bank);

			tbBLZ.Focus();
			UpdateButtons();
		}

		/// <summary>
		/// Deletes the current bank after confirmation. A constraint error means the bank is still
		/// referenced, and users with full FiBu admin rights can then force the delete.
		/// </summary>
		protected override void Löschen()
		{
			// Banks maintained by the updates (BBID != 0) can never be deleted here.
			if (bank.BBID != 0)
			{
                VerweisManager.SendeNachricht_OBSOLETE(Globalization.Sprachtools.Translate("Diese Bank kann nicht gelöscht werden, da dieser Datensatz automatisch durch die Updates gepflegt wird.\rFalls die Bankdaten nicht mehr aktuell sind, so wenden sie sich bitte zwecks Aktualisierung an ihren Händler."), Globalization.Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

            if (VerweisManager.SendeNachricht_OBSOLETE(Globalization.Sprachtools.Translate("Möchten sie die Bank '{0}' wirklich löschen?", bank.Name), Globalization.Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				try
				{
					bank.Delete();
					// After a normal delete the whole list is reloaded. The forced path below only
					// removes the one item by its tag.
					ucSuchPanel.BankListView.Neuladen<int>(true, null);
				}
				catch (ZephirConstraintException ze)
				{
					// The constraint error is only logged, because the user gets a separate prompt
					// below.
					VerweisManager.SendeAusnahme(ze, output: MessageOutput.LogOnly);

					if (User.RollePermission(Rolle.FiBu_Admin, RolleAccess.Full))
					{
						if (VerweisManager.SendeNachricht_OBSOLETE(Globalization.Sprachtools.Translate("Der Bank-Datensatz wird bereits verwendet und sollte daher nicht gelöscht werden.\r\rMöchten sie den Löschvorgang trotzdem fortsetzen?\r(Alle zugehörigen Bankverbindungen werden dann gelöscht!)"), Globalization.Sprachtools.S_Warnung, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
						{
							// Forced delete for full FiBu admins. References are cleared before
							// the bank goes, then the orphaned bankverbindung rows are removed,
							// and finally every bankverbindungen group left without members.
							DbConn.nonquery("UPDATE bankverbindung SET BankID=NULL WHERE BankID=" + bank.ID);
							bank.Delete();

							DbConn.DeleteMultipleRows("bankverbindung", "BankID IS NULL");

							// LEFT JOIN with IS NULL finds every bankverbindungen group that has
							// no bankverbindung row left, and each one is deleted on its own.
							ZephirDataTable Zdt = new ZephirDataTable(DbConn, "SELECT b1.BankVerbindungenID FROM bankverbindungen b1 LEFT JOIN bankverbindung b2 ON b2.BankVerbindungenID=b1.BankVerbindungenID WHERE b2.BankVerbindungenID IS NULL");
							Zdt.First();
							while (!Zdt.EOF)
							{
								DbConn.DeleteRow("bankverbindungen", "BankVerbindungenID=" + Zdt.GetString(0));
								Zdt.Next();
							}

							ucSuchPanel.BankListView.DeleteItemByTag(bank.BankID, true);
						}
					}
					else
						VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Der Datensatz kann nicht gelöscht werden, da er bereits verwendet wird."));
				}
				catch (System.ApplicationException ae)
				{
					VerweisManager.SendeAusnahme(ae);
				}
			}
			UpdateButtons();
		}

		/// <summary>
		/// Copies every field of the current bank into the controls. When bank is null nothing
		/// happens and the controls keep their previous content.
		/// </summary>
		protected override void  MaskenLaden()
		{
			if (bank != null)
			{
				tbBankNr.Text		= bank.BankID.ToString();
				tbSWIFT.Text		= bank.Swift;
				tbName.Text			= bank.Name;
				tbBLZ.Text			= bank.BLZ;
				tbMail.Text			= bank.Mail;
				rtbNotizen.Text		= bank.Notiz;
				tbFax.Text			= bank.Fax;
				tbHome.Text			= bank.Homepage;
				tbTelefon.Text		= bank.Telefon;
				ucAnschrift.Anschrift = bank.Anschrift;
				cobVorwahl.Text		= bank.Vorwahl;
				tbAnsp.Text			= bank.Ansprechpartner;
				// The protected box only shows whether the record has a BBID; the designer makes
				// it read-only.
				cbGeschützt.Checked = bank.BBID != 0;
			}
		}

		/// <summary>
		/// Creates an empty Bank and marks it new. Bank must be set before Bearbeiten, which
		/// returns at once when it is null.
		/// </summary>
		protected override void Neu()
		{
			if (!Speicherabfrage())
				return;

			BearbeitenVerlassen(true);

			try
			{
				bank = new Bank();
				istNeu = true;

				Bearbeiten();
				NeuerListenEintrag(bank);
			}

			catch (System.ApplicationException ae)
			{
				VerweisManager.SendeAusnahme(ae);
			}

			UpdateButtons();
		}

		private void NeuerListenEintrag(Bank Bank)
		{
			MaskenLaden();
		}
	
		/// <summary>
		/// Validates the controls, checks the BIC length, copies the mask into the bank and saves
		/// it. It returns false on failed validation, a wrong BIC length or an ApplicationException
		/// from Save; the entered values then stay in the mask.
		/// </summary>
		protected override bool Speichern()
		{
			if (!ValidateAllControls(this))
				return false;

            // A BIC is accepted only empty or with 8 or 11 characters; any other length blocks
            // saving and shows the message below.
            if (tbSWIFT.Text.Length == 0 || tbSWIFT.Text.Length == 8 || tbSWIFT.Text.Length == 11)
			{
				bank.Swift								= tbSWIFT.Text;
				bank.Name								= tbName.Text;
				// Spaces are removed from the sort code before it is stored, so "123 456 78"
				// becomes "12345678".
				bank.BLZ								= tbBLZ.Text.Replace(" ", "");
				bank.Telefon							= tbTelefon.Text;
				bank.Fax								= tbFax.Text;
				bank.Mail								= tbMail.Text;
				bank.Homepage							= tbHome.Text;
				bank.Ansprechpartner					= tbAnsp.Text;
				bank.Notiz								= rtbNotizen.Text;
				bank.Vorwahl							= cobVorwahl.Text;

                try
                {
                    bank.Save();
                    UpdateButtons();

                    ZephirSqlListView lv = ucSuchPanel.BankListView;

                    int NewID = bank.ID;
                    // The selection ID is set before and after the reload so the new or copied
                    // record is selected again. New and copied records reload filtered to their
                    // own BankID.
                    if (istNeu || istKopieren)
                        lv.SelektionsID = NewID;

                    // Existing records reload with an empty filter and are then selected again
                    // through SelektionDurchID.
                    lv.Neuladen<int>(true, istNeu || istKopieren ? "b.BankID = " + bank.ID : "");
                    if (istNeu || istKopieren)
                        lv.SelektionsID = NewID;
                    else
                        lv.SelektionDurchID(NewID);

                    // istNeu is not reset here; the next list selection resets it.
                    istKopieren = false;
                }
                catch (System.ApplicationException ae)
                {
                    VerweisManager.SendeAusnahme(ae);
                    return false;
                }

                return true;
			}

            VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Das SWIFT-BIC-Feld muß entweder leer sein oder 8 bzw. 11 Zeichen besitzen."));
			return false;
		}

		/// <summary>
		/// Toolbar state follows the current bank. Save and discard need changes or a new record,
		/// edit needs a bank outside edit mode, and delete and copy need only a bank.
		/// </summary>
		protected override void UpdateButtons()
		{
			bool Modified			= bank != null && (bank.Modified || bank.IsNew);
			tsVerwerfen.Enabled		= Modified;
			tsSpeichern.Enabled		= Modified;
			tsBearbeiten.Enabled	= bank != null && !IsEditiermodus;
			tsLöschen.Enabled		= bank != null;
            tsKopieren.Enabled      = bank != null;

			// The number field is editable only for a record that has not been saved yet.
			if (bank != null && bank.IsNew)
				tbBankNr.Protected	= false;
			else
				tbBankNr.Protected	= true;
		}

		/// <summary>
		/// Writes the current bank's values into its list item, found by the BankID tag; if no item
		/// is found nothing changes. Columns are found through the search panel's column headers,
		/// not by fixed positions.
		/// </summary>
		private void UpdateListView()
		{
			ListViewItem Item		= ucSuchPanel.BankListView.FindByTag(bank.BankID);

			if (Item != null)
			{
				Item.SubItems[ucSuchPanel.chNr.Index].Text		= bank.BankID.ToString();
				Item.SubItems[ucSuchPanel.chName.Index].Text	= bank.Name;
				Item.SubItems[ucSuchPanel.chOrt.Index].Text		= bank.Anschrift.Ort;
				Item.SubItems[ucSuchPanel.chAnsp.Index].Text	= bank.Ansprechpartner;
				Item.SubItems[ucSuchPanel.chSWIFT.Index].Text	= bank.Swift;
				Item.SubItems[ucSuchPanel.chBLZ.Index].Text		= bank.BLZ;
				Item.SubItems[ucSuchPanel.chLand.Index].Text	= bank.Anschrift.Landname;
			}
		}

		/// <summary>
		/// Leaves edit mode and discards the changes made to the current bank.
		/// </summary>
		protected override void Verwerfen()
		{
			Editiermodus(false);
			bank.Discard();

			// Discarding a never-saved record marks it deleted, so its list entry is removed
			// instead of reloading the mask.
			if (bank.Deleted)
				ucSuchPanel.BankListView.DeleteItemByTag(bank.BankID, true);
			else
				MaskenLaden();
		}

		/// <summary>
		/// Activating an entry puts the bank loaded by the selection into edit mode.
		/// </summary>
		private void lvBank_ItemActivate(object sender, EventArgs e)
		{
			Bearbeiten();
		}

		/// <summary>
		/// istNeu is reset before the save prompt, so leaving a new record through the list counts
		/// as an update in Speichern.
		/// </summary>
		private void lvBank_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (inserting)
				return;

			istNeu								= false;

			// If Speicherabfrage returns false, the current bank stays in place and only the
			// toolbar is refreshed.
			if (Speicherabfrage())
			{
				if (ucSuchPanel.BankListView.SelectedItems.Count > 0)
				{
					// Without allowFlag, edit mode is closed before loading; with it, BankLaden
					// puts the new record into edit mode.
					if (allowFlag == false)
						Editiermodus(false);
					BankLaden((int)ucSuchPanel.BankListView.SelectedItems[0].Tag);
				}
				else
					KeineBankAusgewählt();
			}
			UpdateButtons();
		}

		/// <summary>
		/// Saves the local-banks filter after the base class has handled closing, so the next
		/// opening of the form restores it.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			User.Current.SetBoolValue(GetType(), "cbLokaleBanken", ucSuchPanel.cbLokaleBanken.Checked);
		}

		/// <summary>
		/// Import and export clicks are handled here; every other toolbar item goes to the base
		/// form.
		/// </summary>
		protected override void OnToolstripItemClick(ToolStripItemClickedEventArgs e)
		{
			 if (e.ClickedItem == tsImport)
				Import_Export(false);
			else if (e.ClickedItem == tsExport)
				Import_Export(true);
			else
				base.OnToolstripItemClick(e);
		}

		/// <summary>
		/// Merges unofficial bank records (BBID IS NULL) into others. First, references to every
		/// unofficial bank whose sort code also exists on an official record are moved to that
		/// record. Second, references among unofficial duplicates with equal sort code, name, BIC
		/// and address are moved to one of them. Unused records are deleted after each pass.
		/// </summary>
		public static bool Consolidierung(String Zeitstempel)
		{
			DbConnection DBConn	= DbConnection.Current;

			MarkUnusedBanks(DBConn);
			// Spaces are removed from sort codes and BICs first so that grouping and comparison
			// match records that differ only in spacing.
			DBConn.nonquery("UPDATE bank SET aBLZ=REPLACE(aBLZ,' ',''),aSWIFT=REPLACE(aSWIFT,' ','')");

			/**** versuchen, BankIDs umzusetzen ****/

			ZephirDataTable Zdt	= new ZephirDataTable(DBConn,
											"SELECT COUNT(*) AS Anzahl,aBLZ FROM bank\r\n" +
											"						 WHERE BBID IS NULL AND Status=0\r\n" +
											"						 GROUP BY aBLZ\r\n" +
											"						 ORDER BY aBLZ");

			StringBuilder Where	= new StringBuilder();

			// An empty result with the right column shape, reused through Resync for each sort
			// code.
			ZephirDataTable Banks	= new ZephirDataTable(DBConn, "SELECT BankID FROM bank WHERE FALSE");

			String SELECT		= "SELECT BankID FROM bank WHERE BBID IS ";
			// The first pass runs in its own transaction, which is committed before
			// DeleteUnusedBanks starts another one.
			DBConn.BeginTransaction();

			Zdt.First();
			while (!Zdt.EOF)
			{
				// The condition follows both "BBID IS " and "BBID IS NOT ", so one string serves
				// for the unofficial rows and for the lookup of an official bank with the same
				// sort code.
				String WHERE	= "NULL AND aBLZ='" + DbTools.EscapeFullText(Zdt.GetString(1)) + "'";
				// gettext gives one official BankID for the sort code. An empty result means there
				// is no official match, and the group is skipped.
				String BankID	= DBConn.gettext(SELECT + "NOT " + WHERE);

				if (String.IsNullOrEmpty(BankID) == false)
				{
					// Collects the IDs of all unofficial banks with this sort code into a comma
					// list; the IDs 12, 15 and 20 become "12,15,20)".
					Banks.Resync(SELECT + WHERE);
					Where.Length	= 0;

					Banks.First();
					while (!Banks.EOF)
					{
						Where.Append(Banks.GetString(0));
						Where.Append(',');
						Banks.Next();
					}
					// The trailing comma is replaced by ')' to close the IN list; the list is
					// never empty here because the group came from the same rows.
					Where[Where.Length - 1] = ')';
					DBConn.nonquery("UPDATE bankverbindung SET BankID=" + BankID + " WHERE BankID IN (" + Where + ")");
				}

				Zdt.Next();
			}

			DBConn.Commit();
			// After repointing, the replaced banks have no references left and are removed as
			// unused.
			DeleteUnusedBanks(DBConn);

			/**** versuchen, doppelte zu eliminieren ****/

			Zdt				= new ZephirDataTable(DBConn,
															"SELECT COUNT(*) AS Anzahl,BankID,aBLZ,aBankname,aSWIFT,AnschriftID FROM bank\r\n" +
															"						 WHERE BBID IS NULL AND STATUS=0\r\n" +
															"						 GROUP BY aBLZ,aBankname,aSWIFT,AnschriftID\r\n" +
															"						 HAVING Anzahl>1\r\n" +
															"						 ORDER BY aBLZ");

			DBConn.BeginTransaction();

			Zdt.First();
			while (!Zdt.EOF)
			{
				// The BankID of the grouped row becomes the target for every duplicate in the
				// group.
				String BankID	= Zdt.GetString(1);
				String WHERE	= "NULL AND aBLZ='" + DbTools.EscapeFullText(Zdt.GetString(2)) + "' AND aBankname='" + DbTools.EscapeFullText(Zdt.GetString(3)) + "' AND aSWIFT='" + DbTools.EscapeFullText(Zdt.GetString(4)) + "' AND AnschriftID=" + Zdt.GetInt32(5);

				Banks.Resync(SELECT + WHERE);
				Where.Length	= 0;

				Banks.First();
				while (!Banks.EOF)
				{
					Where.Append(Banks.GetString(0));
					Where.Append(',');
					Banks.Next();
				}
				Where[Where.Length - 1] = ')';
				// The target is also in the IN list, so its own references keep the same BankID.
				DBConn.nonquery("UPDATE bankverbindung SET BankID=" + BankID + " WHERE BankID IN (" + Where + ")");

				Zdt.Next();
			}

			DBConn.Commit();
			DeleteUnusedBanks(DBConn);

			return true;
		}

		/// <summary>
		/// Deletes unofficial banks marked unused (Status = 1) whose address is in the country
		/// found by name. Each address is deleted and the bank's AnschriftID set to 0 first, so the
		/// final DELETE only hits banks handled in this loop.
		/// </summary>
		private static void DeleteUnusedBanks(DbConnection DBConn)
		{
			// Marking runs first, so Status reflects the references as they are after the
			// repointing just done.
			DBConn.BeginTransaction();
			MarkUnusedBanks(DBConn);

			int Number;
			// Same country lookup as in the export; 0 when nothing that parses is found.
			if (Int32.TryParse(DBConn.gettext("SELECT LandID FROM land WHERE aLandname='Deutschland' LIMIT 1"), out Number) == false)
				Number			= 0;

			ZephirDataTable Zdt	= new ZephirDataTable(DBConn,
											"SELECT b.BankID,b.AnschriftID,a.LandID\r\n" +
											"					 FROM bank b\r\n" +
											"					 LEFT JOIN anschrift a ON a.AnschriftID=b.AnschriftID\r\n" +
											"					 WHERE b.STATUS=1 AND b.BBID IS NULL AND a.LandID=" + Number + " ORDER BY b.aBLZ");
			Zdt.First();
			while (!Zdt.EOF)
			{
				// DELETE IGNORE lets an address delete that fails be skipped without stopping the
				// loop.
				DBConn.nonquery("DELETE IGNORE FROM anschrift WHERE AnschriftID=" + Zdt.GetString(1));
				DBConn.nonquery("UPDATE bank SET AnschriftID=0 WHERE BankID=" + Zdt.GetString(0));
				Zdt.Next();
			}
			DBConn.nonquery("DELETE IGNORE FROM bank WHERE BBID IS NULL AND AnschriftID=0 AND Status=1");
			DBConn.Commit();
		}

		/// <summary>
		/// Resets every bank to Status 0 and then sets Status 1 on banks without any bankverbindung
		/// row. The temporary table holds those IDs for the multi-table update. Errors are only
		/// reported, and the method returns without rethrowing.
		/// </summary>
		private static void MarkUnusedBanks(DbConnection DBConn)
		{
			try
			{
				// All banks get Status 0 first, so a bank that has gained references since the
				// last run loses its unused mark.
				DBConn.nonquery("UPDATE bank SET Status=0");
				DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS bankx");
				DBConn.nonquery("CREATE TEMPORARY TABLE bankx\r\n" +
											"						 (SELECT DISTINCT b.BankID FROM bank b\r\n" +
											"						  LEFT JOIN bankverbindung v ON v.BankID=b.BankID\r\n" +
											"						  WHERE v.BankID IS NULL)");
				DBConn.nonquery("UPDATE bank,bankx SET bank.Status=1\r\n" +
											"						 WHERE bank.bankid=bankx.bankid");
				DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS bankx");
			}
			catch (System.Exception ex)
			{
				Daten.VerweisManager.SendeNachricht(ex.Message, Globalization.Sprachtools.S_Fehler, null, null, null, Daten.MessageOutput.Cursor);
				return;
			}
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der
		/// Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BankenFormular));
            this.gbBank = new System.Windows.Forms.GroupBox();
            this.cbGeschützt = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.rtbNotizen = new WindowsControlLibrary.BaseControls.FenvitoRichTextBox();
            this.tbName = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbSWIFT = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbBLZ = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbBankNr = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.laSwift = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laBLZ = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laBankNr = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laNotitz = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laBank = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.ucSuchPanel = new WindowsControlLibrary.BankenControls.BankSuchPanel();
            this.tcFormular = new WindowsControlLibrary.BaseControls.FenvitoTabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbMail = new WindowsControlLibrary.SpecialControls.EMailTextBox();
            this.laWeb = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.laEmail = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbHome = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbFax = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.laTelefon = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cobVorwahl = new WindowsControlLibrary.AnschriftControls.InputHelperCombo();
            this.tbTelefon = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.laFax = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbAnsp = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.laansprech = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.ucAnschrift = new WindowsControlLibrary.AnschriftControls.AnschriftControl();
            this.panelDetails.SuspendLayout();
            this.splitterDetails.SuspendLayout();
            this.buttonpanel.SuspendLayout();
            this.gbBank.SuspendLayout();
            this.tcFormular.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDetails
            // 
            this.panelDetails.Controls.Add(this.tcFormular);
            this.panelDetails.Location = new System.Drawing.Point(406, 45);
            this.panelDetails.Size = new System.Drawing.Size(602, 684);
            // 
            // splitterDetails
            // 
            this.splitterDetails.Location = new System.Drawing.Point(385, 45);
            this.splitterDetails.MinExtra = 385;
            this.splitterDetails.MinSize = 602;
            this.splitterDetails.Size = new System.Drawing.Size(21, 684);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "");
            this.imageList.Images.SetKeyName(11, "");
            this.imageList.Images.SetKeyName(12, "");
            this.imageList.Images.SetKeyName(13, "");
            this.imageList.Images.SetKeyName(14, "");
            this.imageList.Images.SetKeyName(15, "");
            this.imageList.Images.SetKeyName(16, "");
            this.imageList.Images.SetKeyName(17, "");
            this.imageList.Images.SetKeyName(18, "");
            this.imageList.Images.SetKeyName(19, "");
            this.imageList.Images.SetKeyName(20, "");
            // 
            // buttonpanel
            // 
            this.buttonpanel.Location = new System.Drawing.Point(0, 692);
            this.buttonpanel.Size = new System.Drawing.Size(385, 37);
            // 
            // gbBank
            // 
            this.gbBank.Controls.Add(this.cbGeschützt);
            this.gbBank.Controls.Add(this.rtbNotizen);
            this.gbBank.Controls.Add(this.tbName);
            this.gbBank.Controls.Add(this.tbSWIFT);
            this.gbBank.Controls.Add(this.tbBLZ);
            this.gbBank.Controls.Add(this.tbBankNr);
            this.gbBank.Controls.Add(this.laSwift);
            this.gbBank.Controls.Add(this.laBLZ);
            this.gbBank.Controls.Add(this.laBankNr);
            this.gbBank.Controls.Add(this.laNotitz);
            this.gbBank.Controls.Add(this.laBank);
            this.gbBank.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbBank.Location = new System.Drawing.Point(0, 0);
            this.gbBank.Name = "gbBank";
            this.gbBank.Size = new System.Drawing.Size(594, 176);
            this.gbBank.TabIndex = 1;
            this.gbBank.TabStop = false;
            this.gbBank.Text = "Allgemein";
            // 
            // cbGeschützt
            // 
            this.cbGeschützt.Location = new System.Drawing.Point(510, 25);
            this.cbGeschützt.Name = "cbGeschützt";
            this.cbGeschützt.Protected = true;
            this.cbGeschützt.ProtectedHelperMessage = null;
            this.cbGeschützt.ProtectedSperre = true;
            this.cbGeschützt.Size = new System.Drawing.Size(82, 21);
            this.cbGeschützt.TabIndex = 79;
            this.cbGeschützt.TabStop = false;
            this.cbGeschützt.Text = "Geschützt";
            // 
            // rtbNotizen
            // 
            this.rtbNotizen.AcceptsTab = true;
            this.rtbNotizen.BilderNichtMöglich = true;
            this.rtbNotizen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.rtbNotizen.HideSelection = false;
            this.rtbNotizen.IsBeschreibung = true;
            this.rtbNotizen.Location = new System.Drawing.Point(96, 88);
            this.rtbNotizen.Maxspeicherplatz = 0;
            this.rtbNotizen.Name = "rtbNotizen";
            this.rtbNotizen.Palette = null;
            this.rtbNotizen.Protected = false;
            this.rtbNotizen.SelectionFontName = "Arial";
            this.rtbNotizen.Size = new System.Drawing.Size(488, 77);
            this.rtbNotizen.TabIndex = 78;
            this.rtbNotizen.TabStop = false;
            this.rtbNotizen.Text = "";
            // 
            // tbName
            // 
            this.tbName.BackColor = System.Drawing.SystemColors.Window;
            this.tbName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbName.Location = new System.Drawing.Point(96, 56);
            this.tbName.MaxLength = 32767;
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(488, 21);
            this.tbName.TabIndex = 70;
            // 
            // tbSWIFT
            // 
            this.tbSWIFT.BackColor = System.Drawing.SystemColors.Window;
            this.tbSWIFT.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbSWIFT.Location = new System.Drawing.Point(388, 24);
            this.tbSWIFT.MaxLength = 11;
            this.tbSWIFT.Name = "tbSWIFT";
            this.tbSWIFT.Size = new System.Drawing.Size(112, 21);
            this.tbSWIFT.TabIndex = 69;
            // 
            // tbBLZ
            // 
            this.tbBLZ.BackColor = System.Drawing.SystemColors.Window;
            this.tbBLZ.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbBLZ.Location = new System.Drawing.Point(229, 24);
            this.tbBLZ.MaxLength = 20;
            this.tbBLZ.Name = "tbBLZ";
            this.tbBLZ.Size = new System.Drawing.Size(80, 21);
            this.tbBLZ.TabIndex = 68;
            // 
            // tbBankNr
            // 
            this.tbBankNr.BackColor = System.Drawing.Color.Beige;
            this.tbBankNr.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbBankNr.Location = new System.Drawing.Point(96, 24);
            this.tbBankNr.MaxLength = 32767;
            this.tbBankNr.Name = "tbBankNr";
            this.tbBankNr.Protected = true;
            this.tbBankNr.ProtectedSperre = true;
            this.tbBankNr.ReadOnly = true;
            this.tbBankNr.Size = new System.Drawing.Size(50, 21);
            this.tbBankNr.TabIndex = 67;
            this.tbBankNr.TabStop = false;
            // 
            // laSwift
            // 
            this.laSwift.Location = new System.Drawing.Point(317, 24);
            this.laSwift.Name = "laSwift";
            this.laSwift.Size = new System.Drawing.Size(68, 21);
            this.laSwift.TabIndex = 66;
            this.laSwift.Text = "SWIFT-BIC";
            this.laSwift.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // laBLZ
            // 
            this.laBLZ.Location = new System.Drawing.Point(150, 24);
            this.laBLZ.Name = "laBLZ";
            this.laBLZ.Size = new System.Drawing.Size(76, 21);
            this.laBLZ.TabIndex = 60;
            this.laBLZ.Text = "BLZ";
            this.laBLZ.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // laBankNr
            // 
            this.laBankNr.Location = new System.Drawing.Point(8, 24);
            this.laBankNr.Name = "laBankNr";
            this.laBankNr.Size = new System.Drawing.Size(82, 21);
            this.laBankNr.TabIndex = 17;
            this.laBankNr.Text = "Nummer";
            this.laBankNr.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // laNotitz
            // 
            this.laNotitz.Location = new System.Drawing.Point(8, 88);
            this.laNotitz.Name = "laNotitz";
            this.laNotitz.Size = new System.Drawing.Size(82, 21);
            this.laNotitz.TabIndex = 40;
            this.laNotitz.Text = "Notizen";
            this.laNotitz.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // laBank
            // 
            this.laBank.Location = new System.Drawing.Point(8, 56);
            this.laBank.Name = "laBank";
            this.laBank.Size = new System.Drawing.Size(82, 21);
            this.laBank.TabIndex = 34;
            this.laBank.Text = "Bezeichnung";
            this.laBank.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ucSuchPanel
            // 
            this.ucSuchPanel.AutomatischeSuche = true;
            this.ucSuchPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucSuchPanel.Location = new System.Drawing.Point(0, 45);
            this.ucSuchPanel.MinimumSize = new System.Drawing.Size(333, 402);
            this.ucSuchPanel.Name = "ucSuchPanel";
            this.ucSuchPanel.ProtectedSperre = true;
            this.ucSuchPanel.Size = new System.Drawing.Size(385, 647);
            this.ucSuchPanel.SucheBeimStart = true;
            this.ucSuchPanel.TabIndex = 0;
            // 
            // tcFormular
            // 
            this.tcFormular.ControlGuid = new System.Guid("35e01894-2dd1-499d-935b-67f7c8d94b2b");
            this.tcFormular.Controls.Add(this.tabPage1);
            this.tcFormular.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcFormular.Location = new System.Drawing.Point(0, 0);
            this.tcFormular.Name = "tcFormular";
            this.tcFormular.SelectedIndex = 0;
            this.tcFormular.Size = new System.Drawing.Size(602, 684);
            this.tcFormular.TabIndex = 3;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.gbBank);
            this.tabPage1.Location = new System.Drawing.Point(4, 24);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(594, 656);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Banken";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbMail);
            this.groupBox1.Controls.Add(this.laWeb);
            this.groupBox1.Controls.Add(this.laEmail);
            this.groupBox1.Controls.Add(this.tbHome);
            this.groupBox1.Controls.Add(this.tbFax);
            this.groupBox1.Controls.Add(this.laTelefon);
            this.groupBox1.Controls.Add(this.cobVorwahl);
            this.groupBox1.Controls.Add(this.tbTelefon);
            this.groupBox1.Controls.Add(this.laFax);
            this.groupBox1.Controls.Add(this.tbAnsp);
            this.groupBox1.Controls.Add(this.laansprech);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 288);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(594, 368);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Kontakt";
            // 
            // tbMail
            // 
            this.tbMail.Location = new System.Drawing.Point(114, 54);
            this.tbMail.MaxLength = 32767;
            this.tbMail.Name = "tbMail";
            this.tbMail.Size = new System.Drawing.Size(204, 21);
            this.tbMail.TabIndex = 83;
            // 
            // laWeb
            // 
            this.laWeb.Location = new System.Drawing.Point(324, 55);
            this.laWeb.Name = "laWeb";
            this.laWeb.Size = new System.Drawing.Size(61, 20);
            this.laWeb.TabIndex = 82;
            this.laWeb.Text = "<web>";
            this.laWeb.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // laEmail
            // 
            this.laEmail.Location = new System.Drawing.Point(8, 55);
            this.laEmail.Name = "laEmail";
            this.laEmail.Size = new System.Drawing.Size(97, 20);
            this.laEmail.TabIndex = 81;
            this.laEmail.Text = "<email>";
            this.laEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbHome
            // 
            this.tbHome.BackColor = System.Drawing.SystemColors.Window;
            this.tbHome.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbHome.Location = new System.Drawing.Point(387, 55);
            this.tbHome.MaxLength = 32767;
            this.tbHome.Name = "tbHome";
            this.tbHome.Size = new System.Drawing.Size(200, 21);
            this.tbHome.TabIndex = 4;
            // 
            // tbFax
            // 
            this.tbFax.BackColor = System.Drawing.SystemColors.Window;
            this.tbFax.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbFax.Location = new System.Drawing.Point(387, 23);
            this.tbFax.MaxLength = 32767;
            this.tbFax.Name = "tbFax";
            this.tbFax.Size = new System.Drawing.Size(200, 21);
            this.tbFax.TabIndex = 2;
            // 
            // laTelefon
            // 
            this.laTelefon.Location = new System.Drawing.Point(8, 24);
            this.laTelefon.Name = "laTelefon";
            this.laTelefon.Size = new System.Drawing.Size(97, 20);
            this.laTelefon.TabIndex = 38;
            this.laTelefon.Text = "Telefon";
            this.laTelefon.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cobVorwahl
            // 
            this.cobVorwahl.BackColor = System.Drawing.SystemColors.Window;
            this.cobVorwahl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cobVorwahl.Location = new System.Drawing.Point(114, 23);
            this.cobVorwahl.MaxLength = 32767;
            this.cobVorwahl.Name = "cobVorwahl";
            this.cobVorwahl.Size = new System.Drawing.Size(73, 21);
            this.cobVorwahl.TabIndex = 0;
            // 
            // tbTelefon
            // 
            this.tbTelefon.BackColor = System.Drawing.SystemColors.Window;
            this.tbTelefon.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbTelefon.Location = new System.Drawing.Point(187, 23);
            this.tbTelefon.MaxLength = 32767;
            this.tbTelefon.Name = "tbTelefon";
            this.tbTelefon.Size = new System.Drawing.Size(152, 21);
            this.tbTelefon.TabIndex = 1;
            // 
            // laFax
            // 
            this.laFax.Location = new System.Drawing.Point(344, 23);
            this.laFax.Name = "laFax";
            this.laFax.Size = new System.Drawing.Size(39, 21);
            this.laFax.TabIndex = 44;
            this.laFax.Text = "Fax";
            this.laFax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbAnsp
            // 
            this.tbAnsp.BackColor = System.Drawing.SystemColors.Window;
            this.tbAnsp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbAnsp.Location = new System.Drawing.Point(114, 87);
            this.tbAnsp.MaxLength = 32767;
            this.tbAnsp.Name = "tbAnsp";
            this.tbAnsp.Size = new System.Drawing.Size(473, 21);
            this.tbAnsp.TabIndex = 5;
            // 
            // laansprech
            // 
            this.laansprech.Location = new System.Drawing.Point(8, 87);
            this.laansprech.Name = "laansprech";
            this.laansprech.Size = new System.Drawing.Size(102, 21);
            this.laansprech.TabIndex = 65;
            this.laansprech.Text = "Ansprechpartner";
            this.laansprech.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ucAnschrift);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 176);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(594, 112);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Anschrift";
            // 
            // ucAnschrift
            // 
            this.ucAnschrift.Location = new System.Drawing.Point(8, 16);
            this.ucAnschrift.Name = "ucAnschrift";
            this.ucAnschrift.Size = new System.Drawing.Size(580, 88);
            this.ucAnschrift.TabIndex = 1;
            // 
            // BankenFormular
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.Controls.Add(this.ucSuchPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BankenFormular";
            this.Text = "Banken";
            this.Controls.SetChildIndex(this.panelDetails, 0);
            this.Controls.SetChildIndex(this.splitterDetails, 0);
            this.Controls.SetChildIndex(this.buttonpanel, 0);
            this.Controls.SetChildIndex(this.ucSuchPanel, 0);
            this.panelDetails.ResumeLayout(false);
            this.splitterDetails.ResumeLayout(false);
            this.buttonpanel.ResumeLayout(false);
            this.gbBank.ResumeLayout(false);
            this.gbBank.PerformLayout();
            this.tcFormular.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
