/*
 * Edits units of measure. A search panel lists the units loaded from EinheitenTabelle, and
 * selecting one loads it into a detail mask. In edit mode, which needs full access to the
 * Stammdaten_Einheiten_Admin role, the user can change the name, symbol, category, conversion
 * factor to the category's standard unit, flags and alternative symbols. Control runs through the
 * base form's overridden steps (Neu, Bearbeiten, MaskenLaden, Speichern, Verwerfen, Löschen,
 * UpdateButtons), which share the current record aktEinheit with the IsLoading and IsEditiermodus
 * flags. When the parameterless constructor's checks pass, extra toolbar buttons export the unit
 * table to an XML file with schema, or import such a file, matching rows by their German unit
 * symbol.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using Daten;
using Daten.Einheiten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Änderungsverfolgung;

namespace WindowsControlLibrary.SpecialControls.Einheiten {
	public partial class EinheitenEditDialog : MdiSplitterForm {
		public event EventHandler SpracheChanged;

		/// <summary>
		/// Set while UpdateListView adds or updates a list row, so that
		/// lvEinheiten_SelectedIndexChanged ignores the selection events this causes and does not
		/// reload the mask mid-save.
		/// </summary>
		private bool inserting;
		/// <summary>
		/// The record currently shown in the mask. It is also returned as Datensatz to the base
		/// form, and is null when nothing is selected.
		/// </summary>
		private Einheit aktEinheit;
		/// <summary>
		/// Stays null unless the parameterless constructor creates it, so in that case
		/// OnToolstripItemClick never matches it.
		/// </summary>
		private readonly ToolStripButton tsbImport;
		private readonly ToolStripButton tsbExport;
		/// <summary>
		/// All units, loaded once in Init. ErlaubeStandardEinheit scans them, and new units are
		/// created against them.
		/// </summary>
		private EinheitenTabelle aktEinheiten;

		/// <summary>
		/// Only this constructor adds the import/export buttons and subscribes to language changes;
		/// OnClosing unsubscribes in every case.
		/// </summary>
		public EinheitenEditDialog() : base(CallaTia.Basis.LizenzTyp.Einheitenbearbeitung, Rolle.Stammdaten_Einheiten_Admin) {
			Init(false);

			// Export needs user ID 1, Einheit.super and the extended license feature check;
			// import, below, needs only the first two.
			if (User.Current != null && User.Current.UserID == 1 && Einheit.super && CallaTia.Lizenzen.CheckExtendedFeature(199999)) {
				tsbExport = new ToolStripButton("Export") {
					Enabled = true,
					TextImageRelation = TextImageRelation.ImageAboveText,
					Image = Forms.Properties.Resources.export,
					Visible = true
				};

				// Import is inserted at index 3 after this, which pushes Export to index 4, so
				// Import appears first when both exist.
				toolStripBase.Items.Insert(3, tsbExport);
			}

			if (User.Current != null && User.Current.UserID == 1 && Einheit.super) {
				tsbImport = new ToolStripButton("Import") {
					Enabled = true,
					TextImageRelation = TextImageRelation.ImageAboveText,
					Image = Forms.Properties.Resources.import,
					Visible = true
				};

				toolStripBase.Items.Insert(3, tsbImport);
			}

			User.SpracheChanged += OnSpracheChanged;
		}

		public EinheitenEditDialog(bool Suche) : base(CallaTia.Basis.LizenzTyp.Einheitenbearbeitung, Rolle.Stammdaten_Einheiten_Admin) {
			Init(Suche);
		}

		/// <summary>
		/// Runs Init through this(Suche), then fixes the search panel to the given unit's category
		/// and shows that unit read-only.
		/// </summary>
		public EinheitenEditDialog(Einheit Einheit, bool Suche) : this(Suche) {
			aktEinheit = Einheit;
			aktEinheit.History.Enabled = false;

			if (Einheit != null) {
				ucEinheiten.SetFesteEinheitenkategorie(false, Einheit.Kategorie);
			}

			MaskenLaden();
			Editiermodus(false);
		}

		public Einheit AktuelleEinheit {
			get { return aktEinheit; }
		}

		protected override IDatensatz Datensatz {
			get { return aktEinheit; }
		}

		public Einheit GewählteEinheit {
			get { return Datensatz as Einheit; }
		}

		/// <summary>
		/// Shows the change log of the current record only; without a selection it does nothing.
		/// </summary>
		protected override void ÄnderungsHistorie() {
			if (aktEinheit != null) {
				using (HistoryAnzeigeDialog dlg = new HistoryAnzeigeDialog(aktEinheit.History)) {
					dlg.ShowDialog(this);
				}
			}
		}

		protected override void ÄnderungsÜbersicht() {
			using (ÄnderungsübersichtFormular frmÜberblick = new ÄnderungsübersichtFormular(Änderungsverfolgung.HistoryModul.Einheit)) {
				frmÜberblick.ShowDialog(this);
			}
		}

		/// <summary>
		/// Entry into edit mode, from the toolbar or by activating a list item. It needs the edit
		/// button to be enabled and the user's rights.
		/// </summary>
		protected override void Bearbeiten() {
			if (tsBearbeiten.Enabled && RechteVorhanden()) {
				// A unit with an empty symbol in category Sonstige is refused before edit mode is
				// entered.
				if (aktEinheit != null && aktEinheit.Einheitenzeichen == "" && aktEinheit.Kategorie == EinheitKategorie.Sonstige) {
					VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Diese Einheit kann nicht bearbeitet werden."), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}

				Editiermodus(true);
				cobKategorie.ProtectedSperre = aktEinheit.SystemEigen;
				cobKategorie.Protected = aktEinheit.SystemEigen;

				if (aktEinheit != null) {
					// History is switched on only now, so field changes made while editing are
					// recorded but loading the mask is not.
					aktEinheit.History.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Called when the user's language changes: the list is reloaded and the mask emptied,
		/// because its texts are shown in the old language.
		/// </summary>
		private void ReloadSprache() {
			ucEinheiten?.Reload();
			LeereMaskeLaden(tabPageEinheit);
			lbUmrechnung.Text = "";
		}

		private void ChangeVisibility() {
			bool visible = cobKategorie.SelectedIndex < EinheitKategorie.Sonstige.ID - 1;
			tbFaktor.Visible = visible;
			textFaktor.Visible = visible;
			lbUmrechnung.Visible = visible;
			lbZurStandardEinheit.Visible = visible;

			if (visible && cobKategorie.SelectedIndex > -1) {
				string kz;
				decimal fak;
				// If the text does not parse, fak stays 0 and the text falls back to "1" below.
				decimal.TryParse(tbFaktor.Text, out fak);

				if (fak == 0) {
					kz = "1";
				}
				else {
					// "n12" yields twelve decimals, e.g. 2.5 becomes "2.500000000000" in a culture
					// with '.' as separator. Trimming zeros, then the separator, leaves "2.5". A
					// string without a separator is kept as is, so zeros in whole numbers are not
					// cut.
					string test = fak.ToString("n12");
					char sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
					kz = test.IndexOf(sep) == -1
						? test
						: test.TrimEnd('0').TrimEnd(sep);
				}

				Einheit standard = EinheitenTabelle.LadeStandardEinheit(EinheitKategorie.GetByID(cobKategorie.SelectedIndex + 1));
				// Greyed out for the standard unit itself, whose text reads 1 X = 1 X.
				lbUmrechnung.ForeColor = aktEinheit.StandardEinheit ? System.Drawing.SystemColors.ControlDark : System.Drawing.SystemColors.ControlText;
				lbUmrechnung.Text = standard == null
					? ""
					: Sprachtools.Translate("1 {0} = {1} {2}", aktEinheit.Einheitenzeichen, kz, standard.Einheitenzeichen);
			}

			// The factor is locked when shown and either no unit is loaded or the unit is its
			// category's standard unit, whose factor is the reference.
			tbFaktor.ProtectedSperre = visible && (aktEinheit == null || aktEinheit.StandardEinheit);
		}

		/// <summary>
		/// Besides the base behaviour, system units keep factor and category read-only even in edit
		/// mode. The Gesperrt box is locked only outside edit mode for user IDs 1 and 2.
		/// </summary>
		protected override void Editiermodus(bool Editable) {
			base.Editiermodus(Editable);

			if (aktEinheit != null) {
				tbFaktor.Protected = Editable == false || aktEinheit.SystemEigen;
				cobKategorie.Protected = Editable == false || aktEinheit.SystemEigen;
				bool userGesperrt = Editable == false && (User.UserID == 1 || User.UserID == 2);
				cbGesperrt.ProtectedSperre = userGesperrt;
				cbGesperrt.Protected = userGesperrt;
			}

			if (aktEinheit == null) {
				ucEinheitPanel.Editiermodus(false, false);
			}
			else {
				ucEinheitPanel.Editiermodus(Editable, aktEinheit.SystemEigen);
			}
		}

		/// <summary>
		/// Returns false, after a message and with the checkbox unchecked, if another unit of the
		/// selected category is already standard. The current unit itself is skipped by ID, so
		/// re-saving the existing standard unit passes.
		/// </summary>
		private bool ErlaubeStandardEinheit() {
			foreach (Einheit content in aktEinheiten) {
				if (content.StandardEinheit && content.ID != aktEinheit.ID && (cobKategorie.SelectedItem as EinheitKategorie) == content.Kategorie) {
					VerweisManager.SendeNachricht(Sprachtools.Translate("\"{0}\" ist bereits als Standardeinheit dieser Kategorie festgelegt.", content.Bezeichnung));
					cbStandardeinheit.Checked = false;
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Writes a DataSet with a "Version" table holding 1 and a "PPS-Einheit" table, one row per
		/// unit with category ID below 7. WriteSchema embeds the column types so Importieren can
		/// read them back with ReadSchema.
		/// </summary>
		private void Exportieren() {
			SaveFileDialog sfd = new SaveFileDialog {DefaultExt = "xml", FileName = "PPS-Einheiten_V1", Filter = "XML-Datei|*.xml", RestoreDirectory = true, OverwritePrompt = true};

			if (sfd.ShowDialog() != DialogResult.OK) {
				return;
			}

			DataSet outputDS = new DataSet("PPS-Einheiten");
			DataTable tabelle = outputDS.Tables.Add("Version");

			DataColumn version = tabelle.Columns.Add("Version", typeof (int));
			DataRow versionNr = tabelle.NewRow();
			versionNr[version] = 1;
			tabelle.Rows.Add(versionNr);

			tabelle = outputDS.Tables.Add("PPS-Einheit");
			DataColumn bezeichnung = tabelle.Columns.Add("Bezeichnung");
			DataColumn bezeichnungMZ = tabelle.Columns.Add("BezeichnungMZ");
			DataColumn einheitenZeichen = tabelle.Columns.Add("Einheitenzeichen");
			DataColumn eRechnungKolumbienCode = tabelle.Columns.Add("ERechnungKolumbienCode");
			DataColumn eRechnungUNN20N21Code = tabelle.Columns.Add("ERechnungUNN20N21Code");
			DataColumn kategorieNr = tabelle.Columns.Add("KategorieID", typeof (int));
			DataColumn defaultColumn = tabelle.Columns.Add("Default", typeof (bool));
			DataColumn systemColumn = tabelle.Columns.Add("System", typeof (bool));
			DataColumn faktor = tabelle.Columns.Add("Faktor", typeof (decimal));

			Fenvito.Dal.Schema.PpseinheitTable et = Fenvito.Dal.Schema.Tables.Ppseinheit;
			// Rows are ordered by category and factor; Importieren reads with the same filter.
			ZephirDataTable mand = new(DbConn, "SELECT * FROM " + et.TableName + " WHERE " + et.KategorieID.ColumnName + "<" + 7 + " ORDER BY " + et.KategorieID.ColumnName + "," + et.fpFaktor.ColumnName);
			mand.First();

			while (mand.EOF == false) {
				DataRow row = tabelle.NewRow();
				row[systemColumn] = mand.GetBoolean(et.bSystem.ColumnName);
				row[faktor] = mand.GetDecimal(et.fpFaktor.ColumnName);
				row[bezeichnung] = mand.GetString(et.aBez.ColumnName);
				row[kategorieNr] = mand.GetInt32(et.KategorieID.ColumnName);
				row[bezeichnungMZ] = mand.GetString(et.aBezeichnungMZ.ColumnName);
				row[einheitenZeichen] = mand.GetString(et.aEinheitenzeichen.ColumnName);
				row[eRechnungKolumbienCode] = mand.GetString(et.aERechnungKolumbienCode.ColumnName);
				row[eRechnungUNN20N21Code] = mand.GetString(et.aERechnungUNN20N21Code.ColumnName);
				row[defaultColumn] = mand.GetBoolean(et.bDefault.ColumnName);
				tabelle.Rows.Add(row);

				mand.Next();
			}

			outputDS.WriteXml(sfd.FileName, XmlWriteMode.WriteSchema);
			// The file dialog is disposed only on this path; cancelling returns before it.
			sfd.Dispose();
		}

		/// <summary>
		/// The row is created with one empty cell per column, so that
		/// UpdateAlternativEinheitenZeichenListview can find it by tag and set the symbol cell by
		/// column index.
		/// </summary>
		private void FügeEinheitenzeichenHinzu(EinheitenZusatzKürzel Kürzel) {
			ListViewItem lvItem = new ListViewItem(new string[lvAlternativeinheitenzeichen.Columns.Count]) {
				Tag = Kürzel
			};

			lvAlternativeinheitenzeichen.Items.Add(lvItem);
			UpdateAlternativEinheitenZeichenListview(Kürzel);
		}

		/// <summary>
		/// Runs in three passes over one cursor on the database table: index the existing rows,
		/// update matching rows from the file, then append the rest. All changes are written in one
		/// Update at the end. Failures of single rows are traced and counted instead of aborting
		/// the import.
		/// </summary>
		private void Importieren() {
			OpenFileDialog ofd = new OpenFileDialog {
				DefaultExt = "xml",
				FileName = "PPS-Einheiten_V1",
				Filter = "XML-Datei|*.xml",
				RestoreDirectory = true,
				CheckFileExists = true,
				CheckPathExists = true
			};

			if (ofd.ShowDialog() != DialogResult.OK) {
				return;
			}

			if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie wirklich die Einheiten aktualisieren?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
				return;
			}

			DataSet ds = new DataSet();
			ds.ReadXml(ofd.FileName, XmlReadMode.ReadSchema);

			DataTable tabelle = ds.Tables["Version"];
			DataColumn version = tabelle.Columns["Version"];
			// Only version 1, as written by Exportieren, is accepted; otherwise nothing in the
			// database is touched.
			int ver = (int) tabelle.Rows[0][version];

			if (ver != 1) {
				VerweisManager.SendeNachricht(Sprachtools.Translate("Diese Version ({0}) wird nicht unterstützt. Der Import wird abgebrochen!", ver), Sprachtools.S_Achtung);
				return;
			}

			tabelle = ds.Tables["PPS-Einheit"];
			DataColumn faktor = tabelle.Columns["Faktor"];
			DataColumn defaultColumn = tabelle.Columns["Default"];
			DataColumn system = tabelle.Columns["System"];
			DataColumn bezeichnung = tabelle.Columns["Bezeichnung"];
			DataColumn bezeichnungMZ = tabelle.Columns["BezeichnungMZ"];
			DataColumn einheitenZeichen = tabelle.Columns["Einheitenzeichen"];
			DataColumn eRechnungUNN20N21Code = tabelle.Columns["ERechnungUNN20N21Code"];
			DataColumn eRechnungKolumbienCode = tabelle.Columns["ERechnungKolumbienCode"];
			DataColumn kategorieNr = tabelle.Columns["KategorieID"];
			// Helper column marking file rows already handled, so the third pass appends only the
			// others.
			DataColumn importiert = tabelle.Columns.Add("Importiert", typeof (bool));
			int fehler = 0;
			Dictionary<string, int> einheitenX = new Dictionary<string, int>();
			Dictionary<string, int> einheitenxxx = new Dictionary<string, int>();

			Fenvito.Dal.Schema.PpseinheitTable et = Fenvito.Dal.Schema.Tables.Ppseinheit;
			ZephirDataTable mand = new(DbConn, et.TableName, "SELECT *" + " FROM " + et.TableName + " WHERE " + et.KategorieID.ColumnName + "<" + 7 + " ORDER BY " + et.KategorieID.ColumnName + "," + et.fpFaktor.ColumnName, null, new string[] {et.PrimaryKey.ColumnName});

			mand.First();

			while (mand.EOF == false) {
				// Every existing row loses its default flag; only file rows that carry it set it
				// again below.
				mand["bDefault"] = false;

				try {
					string einheitenKZWannWelcheSpracheAuchImmer = mand.GetString(et.aEinheitenzeichen.ColumnName);

					if (string.IsNullOrEmpty(einheitenKZWannWelcheSpracheAuchImmer) == false) {
						// The symbol is stored as JSON per language, and rows are keyed by the
						// German text. A second row with the same German symbol makes Add throw,
						// which is counted as an error and leaves the first mapping in place.
						ZJson json = new(IsoCode.GER, einheitenKZWannWelcheSpracheAuchImmer);
						// The value is the cursor position, used later by MoveTo to reach that
						// row.
						einheitenX.Add(json.GetString(IsoCode.GER), mand.Cursor);
					}
				}
				catch (Exception ex) {
					Trace.WriteLine(ex.Message, "PPS-Einheit-Import");
					fehler++;
				}

				mand.Next();
			}

			int x = 0;
			string ezbasis;

			foreach (DataRow row in tabelle.Rows) {
				try {
					row[importiert] = false;
					ezbasis = row[einheitenZeichen] as string;

					// File rows without a symbol count as handled and are never written.
					if (string.IsNullOrEmpty(ezbasis)) {
						row[importiert] = true;
					}
					else {
						ZJson json = new(IsoCode.GER, ezbasis);
						string ez = json.GetString(IsoCode.GER);

						// Example: a file row whose German symbol is "kg" overwrites the database
						// row indexed under "kg"; if no such row exists, it stays unmarked and is
						// appended in the third pass.
						if (einheitenX.TryGetValue(ez, out int idx)) {
							mand.MoveTo(idx);
							mand[et.bSystem.ColumnName] = row[system];
							mand[et.fpFaktor.ColumnName] = row[faktor];
							mand[et.bDefault.ColumnName] = row[defaultColumn];
							mand[et.KategorieID.ColumnName] = row[kategorieNr];
							mand[et.aBezeichnungMZ.ColumnName] = row[bezeichnungMZ];
							mand[et.aEinheitenzeichen.ColumnName] = row[einheitenZeichen];
							mand[et.aERechnungKolumbienCode.ColumnName] = row[eRechnungKolumbienCode];
							mand[et.aERechnungUNN20N21Code.ColumnName] = row[eRechnungUNN20N21Code];
							mand[et.aBez.ColumnName] = row[bezeichnung];

							row[importiert] = true;
						}

						// Records the file row index per symbol. A duplicate symbol in the file
						// makes Add throw, which is counted as an error after that row was already
						// applied.
						einheitenxxx.Add(ez, x);
					}
				}
				catch (Exception ex) {
					Trace.WriteLine(ex.Message, "PPS-Einheit-Import");
					fehler++;
				}

				x++;
			}

			foreach (DataRow row in tabelle.Rows) {
				try {
					if ((bool) row[importiert] == false) {
						mand.AddRow();
						// Appended rows always start unblocked, since the file carries no blocked
						// flag.
						mand[et.bGesperrt.ColumnName] = false;
						mand[et.bSystem.ColumnName] = row[system];
						mand[et.fpFaktor.ColumnName] = row[faktor];
						mand[et.bDefault.ColumnName] = row[defaultColumn];
						mand[et.KategorieID.ColumnName] = row[kategorieNr];
						mand[et.aBezeichnungMZ.ColumnName] = row[bezeichnungMZ];
						mand[et.aEinheitenzeichen.ColumnName] = row[einheitenZeichen];
						mand[et.aERechnungKolumbienCode.ColumnName] = row[eRechnungKolumbienCode];
						mand[et.aERechnungUNN20N21Code.ColumnName] = row[eRechnungUNN20N21Code];
						mand[et.aBez.ColumnName] = row[bezeichnung];
					}
				}
				catch (Exception ex) {
					Trace.WriteLine(ex.Message, "PPS-Einheit-Import");
					fehler++;
				}
			}

			// Writes all updated and added rows, then marks the table as changed for the current
			// user.
			mand.Update(true);
			DbTools2.SetTableChanged(DbConn, User.ID, et.TableName);

			ofd.Dispose();

			string nachricht = Sprachtools.Translate("Die Einheiten wurden aktualisiert.");

			if (fehler > 0) {
				nachricht += "\r\n\r\n" + Sprachtools.Translate("Achtung: Es traten {0} Importfehler auf.", fehler);
			}

			VerweisManager.SendeNachricht(nachricht, Sprachtools.S_Achtung);
		}

		/// <summary>
		/// Must run before anything touches the controls. Without a current user it stops after
		/// building the form, leaving lists and categories empty.
		/// </summary>
		private void Init(bool Suche) {
			InitializeComponent();
			InitForm(ucEinheiten, null, Suche);

			if (User.Current == null) {
				return;
			}

			ucEinheitPanel.mandSprachID = User.Current.Sprache.ID;
			tsÄnderungen.Visible = true;
			lbUmrechnung.Text = "";
			aktEinheiten = EinheitenTabelle.LadeEinheiten();

			LeereMaskeLaden(tabPageEinheit);
			ucEinheiten.Einheiten = aktEinheiten;

			// The combo's item order is what the index-to-category-ID mapping (index + 1) relies
			// on.
			cobKategorie.Items.AddRange(EinheitKategorie.GetValues());
			UpdateButtons();

			ucEinheiten.EinheitenListView.SelectedIndexChanged += lvEinheiten_SelectedIndexChanged;
			ucEinheiten.EinheitenListView.ItemActivate += lvEinheiten_ItemActivate;
			// Lets edits in the unit panel mark the record as changed through the base form.
			ChangedHandlerInstallieren(ucEinheitPanel);

			// The same handler serves all three text boxes, because the language-variant dialog
			// edits the symbol, name and plural together.
			MenuItem miSprachvariantenBezeichnung = new() {
				Text = Sprachtools.Translate("Sprachvarianten")
			};

			miSprachvariantenBezeichnung.Click += miSprachvarianten_Click;
			ucEinheitPanel.ztbBezeichnung.ZusatzMenuItems.Add(miSprachvariantenBezeichnung);

			MenuItem miSprachvariantenBezeichnungMZ = new() {
				Text = Sprachtools.Translate("Sprachvarianten")
			};

			miSprachvariantenBezeichnungMZ.Click += miSprachvarianten_Click;
			ucEinheitPanel.ztbBezeichnungMZ.ZusatzMenuItems.Add(miSprachvariantenBezeichnungMZ);

			MenuItem miSprachvariantenEinheitenzeichen = new() {
				Text = Sprachtools.Translate("Sprachvarianten")
			};

			miSprachvariantenEinheitenzeichen.Click += miSprachvarianten_Click;
			ucEinheitPanel.ztbEinheitenzeichen.ZusatzMenuItems.Add(miSprachvariantenEinheitenzeichen);
			Editiermodus(false);
		}

		/// <summary>
		/// Refuses system and SI units. If the database rejects the delete because the unit is
		/// still referenced, the message names the referencing table.
		/// </summary>
		protected override void Löschen() {
			if (tsLöschen.Enabled == false && IsEditiermodus || RechteVorhanden() == false) {
				return;
			}

			if (aktEinheit.SystemEigen || aktEinheit.SI_Einheit) {
				VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Diese Einheit kann nicht gelöscht werden."), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten sie diese Einheit wirklich löschen?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
				try {
					aktEinheit.Delete();
					ucEinheiten.EinheitenListView.DeleteItem(ucEinheiten.EinheitenListView.SelectedItems[0], true);
				}
				catch (ZephirConstraintException ze) {
					// The table name is taken from between the first '/' and "`, CONSTRAINT ". For
					// example, "…db/orders`, CONSTRAINT …" gives "orders", shown as "Orders". If
					// the markers are not found in that order, no message is shown.
					int intIndexStartpunkt = ze.Message.IndexOf("/");
					int intIndexEndpunkt = ze.Message.IndexOf("`, CONSTRAINT ");

					if (intIndexStartpunkt < intIndexEndpunkt && intIndexStartpunkt > 1) {
						string bereich = ze.Message.Substring(intIndexStartpunkt + 1, intIndexEndpunkt - intIndexStartpunkt - 1).ToLower();
						bereich = bereich.Substring(0, 1).ToUpper() + bereich.Substring(1, bereich.Length - 1);

						VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Einheit kann nicht gelöscht werden, da sie von mindestens einem Objekt vom Typ '{0}' verwendet wird.", bereich), Sprachtools.Translate("Löschen"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
			}
		}

		/// <summary>
		/// IsLoading keeps the change handlers from marking the record modified while the controls
		/// are filled.
		/// </summary>
		protected override void MaskenLaden() {
			IsLoading = true;

			cobKategorie.ProtectedSperre = aktEinheit.SystemEigen == false;

			cobKategorie.Protected = aktEinheit.SystemEigen || IsEditiermodus == false;
			tbFaktor.Protected = aktEinheit.SystemEigen || IsEditiermodus == false;

			// A zero factor is shown as 1. Otherwise the decimal's own string is trimmed, e.g.
			// 2.500 gives "2.5", while 1000 has no separator and stays "1000".
			if (aktEinheit.Faktor == 0) {
				tbFaktor.Value = 1;
				tbFaktor.Text = "1";
			}
			else {
				tbFaktor.Value = aktEinheit.Faktor;
				string test = aktEinheit.Faktor.ToString();
				char sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

				tbFaktor.Text = test.IndexOf(sep) == -1
					? test
					: test.TrimEnd('0').TrimEnd(sep);
			}

			cbGesperrt.Checked = aktEinheit.Gesperrt;
			cbSystemeinheit.Checked = aktEinheit.SystemEigen;
			cbStandardeinheit.Checked = aktEinheit.StandardEinheit;
			tbCodeElektrRechnung.Text = aktEinheit.CodeElektronischeRechnung;

			if (aktEinheit.Kategorie != null) {
				cobKategorie.SelectedItem = aktEinheit.Kategorie;
			}

			ucEinheitPanel.Fill(aktEinheit);

			// Rebuilt from the unit's collection each time, so rows from the previous unit do not
			// remain.
			lvAlternativeinheitenzeichen.Items.Clear();

			foreach (EinheitenZusatzKürzel content in aktEinheit.EinheitenZusatzKürzels) {
				FügeEinheitenzeichenHinzu(content);
			}

			// Runs while IsLoading is still true, so the category change it reacts to does not
			// mark the record modified.
			ChangeVisibility();
			IsLoading = false;
		}

		/// <summary>
		/// A new unit starts in category Sonstige with factor 1 and every field unlocked; the combo
		/// index is set to Sonstige.ID - 1 to match the index mapping.
		/// </summary>
		protected override void Neu() {
			if (RechteVorhanden()) {
				aktEinheit = new Einheit(aktEinheiten) {
					Kategorie = EinheitKategorie.Sonstige
				};

				aktEinheit.History.Enabled = true;

				LeereMaskeLaden(tabPageEinheit);
				Editiermodus(true);
				cobKategorie.SelectedIndex = EinheitKategorie.Sonstige.ID - 1;
				cobKategorie.ProtectedSperre = false;
				cobKategorie.Protected = false;
				ucEinheitPanel.ztbEinheitenzeichen.ProtectedSperre = false;
				ucEinheitPanel.ztbEinheitenzeichen.Protected = false;
				tbFaktor.ProtectedSperre = false;
				tbFaktor.Protected = false;
				tbFaktor.Value = 1;
			}

			// Runs even without rights, so the mask and buttons match the current state.
			ChangeVisibility();
			UpdateButtons();
		}

		/// <summary>
		/// Shows a message when it returns false, so callers only need to stop.
		/// </summary>
		protected bool RechteVorhanden() {
			if (User.Current.IsInRolle_FullAccess(Rolle.Stammdaten_Einheiten_Admin)) {
				return true;
			}

			VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie besitzen nicht die nötige Berechtigung, um diese Funktion ausführen zu können."), Sprachtools.S_ZEPHIR_Sicherheit, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return false;
		}

		/// <summary>
		/// Checks run in order and stop at the first failure: rights and control validation,
		/// category chosen, name and symbol not blank, symbol not used by another unit, no second
		/// standard unit, and confirmation of a category change for existing units.
		/// </summary>
		protected override bool Speichern() {
			if (RechteVorhanden() == false || ValidateAllControls(tabControl) == false) {
				return false;
			}

			try {
				if (cobKategorie.SelectedIndex == -1) {
					VerweisManager.SendeNachricht(Sprachtools.Translate("Wählen Sie bitte eine Einheitenkategorie aus."));
					return false;
				}

				if (ucEinheitPanel.Einheitsname.Trim() == "") {
					VerweisManager.SendeNachricht(Sprachtools.Translate("Geben Sie bitte einen Namen für die Einheit an."));
					return false;
				}

				if (ucEinheitPanel.Einheitenkennzeichnen.Trim() == "") {
					VerweisManager.SendeNachricht(Sprachtools.Translate("Geben Sie bitte ein Einheitenzeichen für die Einheit an."));
					return false;
				}

				// Found by the trimmed symbol; finding the unit itself (same ID) is allowed.
				Einheit einheit = EinheitenTabelle.GetEinheitByMatchCodeAndNothingMore(ucEinheitPanel.Einheitenkennzeichnen.Trim());

				if (einheit != null && einheit.ID != aktEinheit.ID) {
					VerweisManager.SendeNachricht(Sprachtools.Translate("Das Einheitenkürzel '{0}' wird bereits von einer anderen Einheit (Bezeichnung: {1}, Kategorie: {2}) verwendet\r\nBitte geben Sie ein anderes Einheitenkürzel an.", ucEinheitPanel.Einheitenkennzeichnen.Trim(), einheit.Bezeichnung, einheit.Kategorie.Bezeichnung));
					return false;
				}

				if (cbStandardeinheit.Checked && ErlaubeStandardEinheit() == false) {
					return false;
				}

				if (aktEinheit.IsNew == false && aktEinheit.Kategorie != cobKategorie.SelectedItem as EinheitKategorie && VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Soll die Kategorie wirklich von '{0}' auf '{1}' umgestellt werden?", aktEinheit.Kategorie.Bezeichnung, ((EinheitKategorie) cobKategorie.SelectedItem).Bezeichnung), Sprachtools.Translate("Einheit speichern"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) ==
				    DialogResult.No) {
					return false;
				}

				aktEinheit.Faktor = tbFaktor.Value;
				aktEinheit.Gesperrt = cbGesperrt.Checked;
				aktEinheit.Bezeichnung = ucEinheitPanel.Einheitsname;
				aktEinheit.StandardEinheit = cbStandardeinheit.Checked;
				aktEinheit.Einheitenzeichen = ucEinheitPanel.Einheitenkennzeichnen;
				aktEinheit.Bezeichnung_Mehrzahl = ucEinheitPanel.Bezeichnung_Mehrzahl;
				aktEinheit.Kategorie = (EinheitKategorie) cobKategorie.SelectedItem;
				aktEinheit.CodeElektronischeRechnung = tbCodeElektrRechnung.Text;

				// Sprachvariante
				if (aktEinheit.IsNew) {
					aktEinheit.Bezeichnung = ucEinheitPanel.ztbBezeichnung.Text;
				}

				// For "ger" and any code not listed, the name comes straight from the panel's name
				// box. For eng, esp, spa and fre the value set from Einheitsname above is kept.
				switch (User.Current.Sprache.IsoCode.Code) {
					case "ger":
						aktEinheit.Bezeichnung = ucEinheitPanel.ztbBezeichnung.Text;
						break;

					case "eng":
						break;

					case "esp":
						break;

					case "spa":
						break;

					case "fre":
						break;

					default:
						aktEinheit.Bezeichnung = ucEinheitPanel.ztbBezeichnung.Text;
						break;
				}

				aktEinheit.Save();

				// Runs before the table reload below, so the list row shows the saved values.
				UpdateListView();
				UpdateButtons();
				ChangeVisibility();
			}
			catch (ApplicationException aex) {
				VerweisManager.SendeAusnahme(aex);
				return false;
			}

			// Reached only when the save succeeded; an ApplicationException shows the error and
			// returns false before this.
			EinheitenTabelle.Neuladen();
			return true;
		}

		private void UpdateAlternativEinheitenZeichenListview(EinheitenZusatzKürzel Kürzel) {
			// Expects the row to exist, as FügeEinheitenzeichenHinzu creates it first.
			lvAlternativeinheitenzeichen.FindByTag(Kürzel).SubItems[chEinheitenzeichen.Index].Text = Kürzel.Einheitenzeichen;
		}

		/// <summary>
		/// In edit mode only save and discard are possible, and only once the record is modified.
		/// Outside it, edit, copy and delete need a selected list item, and save and discard are
		/// off.
		/// </summary>
		protected override void UpdateButtons() {
			if (IsEditiermodus) {
				tsLöschen.Enabled = IsEditiermodus == false;
				tsKopieren.Enabled = IsEditiermodus == false;
				tsBearbeiten.Enabled = IsEditiermodus == false;
				tsSpeichern.Enabled = aktEinheit.Modified;
				tsVerwerfen.Enabled = aktEinheit.Modified;
			}
			else {
				tsBearbeiten.Enabled = IsEditiermodus;
				tsLöschen.Enabled = IsEditiermodus;
				tsKopieren.Enabled = IsEditiermodus;

				if (ucEinheiten.EinheitenListView.SelectedItems.Count > 0) {
					tsBearbeiten.Enabled = IsEditiermodus == false;
					tsKopieren.Enabled = IsEditiermodus == false;
					tsLöschen.Enabled = IsEditiermodus == false;
				}

				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
			}

			miDatensatzÄnderungen.Enabled = aktEinheit != null;
		}

		/// <summary>
		/// Updates the row tagged with the current unit. A new unit gets a fresh row, which is
		/// sorted into place and selected; inserting keeps that selection from reloading the mask.
		/// </summary>
		private void UpdateListView() {
			inserting = true;
			ListViewItem item = ucEinheiten.EinheitenListView.FindByTag(aktEinheit);

			if (item != null) {
				ucEinheiten.UpdateListViewItem(item, aktEinheit);
			}
			else {
				item = new ListViewItem(new string[ucEinheiten.lvEinheiten.Columns.Count]);
				ucEinheiten.UpdateListViewItem(item, aktEinheit);
				ucEinheiten.lvEinheiten.Items.Add(item);
				ucEinheiten.lvEinheiten.SortBy();
				ucEinheiten.lvEinheiten.SelectedItems.Clear();
				item.Selected = true;
			}

			inserting = false;
		}

		/// <summary>
		/// Reverts unsaved changes on the record and leaves edit mode with history recording off
		/// again.
		/// </summary>
		protected override void Verwerfen() {
			if (aktEinheit == null) {
				return;
			}

			aktEinheit.Discard();
			aktEinheit.History.Enabled = false;
			Editiermodus(false);
		}

		/// <summary>
		/// The dialog's first tab holds the symbol, the second the name and the third the plural,
		/// matching the boxes they are copied back into.
		/// </summary>
		private void miSprachvarianten_Click(object sender, EventArgs e) {
			using (Forms.Einheiten.EinheitSprachvariantenDlg dlg = new(aktEinheit, ucEinheitPanel.ztbBezeichnung.Text, ucEinheitPanel.ztbBezeichnungMZ.Text, ucEinheitPanel.ztbEinheitenzeichen.Text)) {
				if (dlg.ShowDialog(this) == DialogResult.OK) {
					dlg.tabart1.SpeichernVorbereiten(false);
					dlg.tabart2.SpeichernVorbereiten(false);
					dlg.tabart3.SpeichernVorbereiten(false);
					// Marks the record changed even if only other languages were edited, since
					// those texts are saved with the unit.
					DatensatzWurdeVerändert();

					// Falls neue Sprachvarianten im Dialog erstellt wurden, und die Basissprache geändert wurde
					// muss die Maske neu geladen werden.
					string nEZ = "";
					string nB = "";
					string nBMZ = "";

					foreach (SprachText candidate in dlg.tabart1.MehrsprachenText.Texte) {
						if (candidate.SprachID == User.Current.Sprache.BasisSprachID) {
							// Texts are stored as RTF, so they are turned into plain text before
							// comparing with the box.
							nEZ = RichTextConverter.ConvertRtfToText(candidate.Rtf);

							if (nEZ != ucEinheitPanel.ztbEinheitenzeichen.Text) {
								ucEinheitPanel.ztbEinheitenzeichen.Text = nEZ;
							}
						}
					}

					foreach (SprachText candidate in dlg.tabart2.MehrsprachenText.Texte) {
						if (candidate.SprachID == User.Current.Sprache.BasisSprachID) {
							nB = RichTextConverter.ConvertRtfToText(candidate.Rtf);

							if (nB != ucEinheitPanel.ztbBezeichnung.Text) {
								ucEinheitPanel.ztbBezeichnung.Text = nB;
							}
						}
					}

					foreach (SprachText candidate in dlg.tabart3.MehrsprachenText.Texte) {
						if (candidate.SprachID == User.Current.Sprache.BasisSprachID) {
							nBMZ = RichTextConverter.ConvertRtfToText(candidate.Rtf);

							if (nBMZ != ucEinheitPanel.ztbBezeichnungMZ.Text) {
								ucEinheitPanel.ztbBezeichnungMZ.Text = nBMZ;
							}
						}
					}
				}
			}
		}

		private void OnSpracheChanged(object sender, EventArgs e) {
			ReloadSprache();
		}

		/// <summary>
		/// Like the handlers below, this marks the record modified only for user edits in edit
		/// mode, not for values set while loading.
		/// </summary>
		private void cbGesperrt_CheckedChanged(object sender, EventArgs e) {
			if (IsLoading == false && IsEditiermodus && aktEinheit != null) {
				aktEinheit.SetModified();
				UpdateButtons();
			}
		}

		private void cbStandardeinheit_CheckedChanged(object sender, EventArgs e) {
			if (IsLoading == false && IsEditiermodus && aktEinheit != null) {
				aktEinheit.SetModified();
				UpdateButtons();
			}
		}

		private void cbSystemeinheit_CheckedChanged(object sender, EventArgs e) {
			if (IsLoading == false && IsEditiermodus && aktEinheit != null) {
				aktEinheit.SetModified();
				UpdateButtons();
			}
		}

		/// <summary>
		/// Visibility is updated on every change, including during loading, because the category
		/// decides whether the factor is shown.
		/// </summary>
		private void cobKategorie_SelectedIndexChanged(object sender, EventArgs e) {
			if (IsLoading == false && IsEditiermodus && aktEinheit != null) {
				aktEinheit.SetModified();
				UpdateButtons();
			}

			ChangeVisibility();
		}

		private void lvAlternativeinheitenzeichen_ItemBearbeiten(object sender, ListViewEditEventArgs e) {
			if (aktEinheit == null) {
				return;
			}

			try {
				// The kürzel object is edited in place by the dialog; only its list row needs
				// refreshing afterwards.
				EinheitenZusatzKürzel EinheitenZusatzKürzel = (EinheitenZusatzKürzel) e.Lvi?.Tag;

				using (Forms.Einheiten.EinheitenZusatzKürzelDlg dlg = new(EinheitenZusatzKürzel, aktEinheit)) {
					if (dlg.ShowDialog(this) == DialogResult.OK) {
						UpdateAlternativEinheitenZeichenListview(EinheitenZusatzKürzel);
					}
				}
			}
			catch (Exception ex) {
				VerweisManager.SendeAusnahme(ex);
			}
		}

		private void lvAlternativeinheitenzeichen_ItemHinzufügen(object sender, ListViewEditEventArgs e) {
			if (aktEinheit == null) {
				return;
			}

			try {
				using (Forms.Einheiten.EinheitenZusatzKürzelDlg dlg = new(null, aktEinheit)) {
					if (dlg.ShowDialog(this) == DialogResult.OK) {
						// Added both to the list and to the unit's collection, so later loads and
						// saves see it.
						FügeEinheitenzeichenHinzu(dlg.EinheitenZusatzKürzel);
						aktEinheit.EinheitenZusatzKürzels.Add(dlg.EinheitenZusatzKürzel);
					}
				}
			}
			catch (Exception ex) {
				VerweisManager.SendeAusnahme(ex);
			}
		}

		private void lvAlternativeinheitenzeichen_ItemLöschen(object sender, ListViewEditEventArgs e) {
			try {
				if (e.Lvi?.Tag is EinheitenZusatzKürzel EinheitenZusatzKürzel) {
					// Deleted via the kürzel itself and removed from the collection and list;
					// errors are reported instead of propagating.
					EinheitenZusatzKürzel.Delete();
					aktEinheit.EinheitenZusatzKürzels.Remove(EinheitenZusatzKürzel);
					lvAlternativeinheitenzeichen.Items.Remove(e.Lvi);
				}
			}
			catch (Exception ex) {
				VerweisManager.SendeAusnahme(ex);
			}
		}

		private void lvEinheiten_ItemActivate(object sender, EventArgs e) {
			Bearbeiten();
		}

		/// <summary>
		/// Speicherabfrage runs first and can cancel the switch, keeping the current unit in the
		/// mask.
		/// </summary>
		private void lvEinheiten_SelectedIndexChanged(object sender, EventArgs e) {
			if (Speicherabfrage() == false || inserting) {
				return;
			}

			try {
				if (ucEinheiten.EinheitenListView.SelectedItems.Count > 0) {
					aktEinheit = (Einheit) ucEinheiten.EinheitenListView.Items[ucEinheiten.EinheitenListView.SelectedIndices[0]].Tag;
					MaskenLaden();
					Editiermodus(false);
				}
				else {
					// An empty selection leaves edit mode and clears the mask, so no stale unit
					// stays editable.
					BearbeitenVerlassen(true);
					aktEinheit = null;
					LeereMaskeLaden(tabPageEinheit);
				}

				UpdateButtons();
				ucEinheiten.EinheitenListView.Focus();
			}
			catch (Exception) {
				throw;
			}
		}

		/// <summary>
		/// Detaches from the language event so that a closed dialog no longer reloads its controls.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
			User.SpracheChanged -= OnSpracheChanged;
			base.OnClosing(e);
		}

		/// <summary>
		/// Import and export are handled here; all other toolbar items go to the base form.
		/// </summary>
		protected override void OnToolstripItemClick(ToolStripItemClickedEventArgs e) {
			if (e.ClickedItem == tsbImport) {
				Importieren();
				return;
			}

			if (e.ClickedItem == tsbExport) {
				Exportieren();
				return;
			}

			base.OnToolstripItemClick(e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void tbCodeElektrRechnung_TextChanged(object sender, EventArgs e) {
			if (IsLoading == false && IsEditiermodus && aktEinheit != null) {
				aktEinheit.SetModified();
				UpdateButtons();
			}
		}

		/// <summary>
		/// Reacts to typing in the factor box; setting Text in MaskenLaden does not count, because
		/// IsLoading is true then.
		/// </summary>
		private void tbFaktor_TextChanged(object sender, EventArgs e) {
			if (IsLoading == false && IsEditiermodus && aktEinheit != null) {
				aktEinheit.SetModified();
				UpdateButtons();
			}
		}

	}
}
