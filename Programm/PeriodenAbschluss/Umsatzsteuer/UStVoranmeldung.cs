/*
 * Builds a VAT advance return for one period: it creates or loads a row in table ustva, sums
 * account postings into the form lines defined in ustpositionen, and exposes the result twice, as
 * a list of UStVoranmeldungpositionen and as a one-row DataSet whose columns feed the printed
 * form. Three constructors create a return for a booking period, a quarter, or a two- or
 * four-month interval, and one loads a saved return from its stored line amounts.
 * Metadateninitialisieren must run after Art and Intervall are set, because Abfragebauen and the
 * initialisers embed its SQL fragments. Save writes totals and positions back.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using Daten;

using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using DatabaseLibrary.Base;

using PeriodenAbschluss.Elster;
using DatabaseLibrary;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WaWi.MehrwertsteuerUmstellung;

namespace PeriodenAbschluss.Umsatzsteuer {
	/// <summary>
	/// Holds one return and rebuilds its whole form on each initialiser call; the flags below
	/// decide whether that rebuild reads live postings or stored amounts.
	/// </summary>
	public class UStVoranmeldung : IDatensatz, IDatabaseRow {
		/// <summary>
		/// Taken from the user in every constructor; all reads, inserts and deletes use it, except
		/// the definition-year lookups in the creating constructors, which go through
		/// DbConnection.Current.
		/// </summary>
		private DbConnection dbConn;
		private User user;

		/// <summary>
		/// Decides which period filter Abfragebauen writes, which type fragment
		/// Metadateninitialisieren picks, and the value written to the Type column.
		/// </summary>
		private Abrechnungsintervall intervall;
		private UStVoranmeldungSteuerart art;
		private BerichtigungsArt berichtigungsart;
		private SachKontoRahmen skr;
		private FiBuParameter fibuParameter;

		/// <summary>
		/// Set to the database server's current date when a return is created; shown in the
		/// DateTime column as a short date.
		/// </summary>
		private ZephirDate datumUStVAAbschluss;
		private ZephirDate datumUStVAGesendet;
		/// <summary>
		/// Null means no date; on loading, a stored DateTime.MinValue is turned into null before it
		/// reaches the setter.
		/// </summary>
		private ZephirDate datumWechselKleinunternehmer;

#region "private DataColumns"

		/// <summary>
		/// Handles to the parameter columns of the current table; every rebuild makes a new table
		/// and reassigns them, so the setters that write through them reach the newest row.
		/// </summary>
		private DataColumn dcParamsAnrechnung;
		private DataColumn dcParamsDateTime;
		private DataColumn dcParamsAdrFinanzamtName;
		private DataColumn dcParamsAdrFinanzamtStadt;
		private DataColumn dcParamsAdrFinanzamtStraße;
		private DataColumn dcParamsAdrUnternehmenEMail;
		private DataColumn dcParamsAdrUnternehmenName1;
		private DataColumn dcParamsAdrUnternehmenName2;
		private DataColumn dcParamsAdrUnternehmenStadt;
		private DataColumn dcParamsAdrUnternehmenStraße;
		private DataColumn dcParamsAdrUnternehmenTelefon;
		private DataColumn dcParamsBerichtigung;
		private DataColumn dcParamsBuFaNr;
		private DataColumn dcParamsDatumWechselKleinerunternehmer;
		private DataColumn dcParamsDokumenteangehangen;
		private DataColumn dcParamsJahr;
		private DataColumn dcParamsPeriode;
		private DataColumn dcParamsSteuernummer;
		private DataColumn dcParamsWirtschaftsID;
		private DataColumn dcParamsTyp;
		private DataColumn dcParamsVerrechnung;
		private DataColumn dcParamsWiderruf;
		private DataColumn dcParamsWirtschaftstätigkeit;
#endregion
		/// <summary>
		/// Null until an initialiser has run; the setters that write into Tables[0].Rows[0] depend
		/// on it, which is why some guard against null and others on Neuladen.
		/// </summary>
		private DataSet dataSet;

        /// <summary>
        /// The return being corrected; its positions supply the earlier sums for key figures 37 and
        /// 50 when a corrected return from 2021 on is built.
        /// </summary>
        private UStVoranmeldung vorgängermeldung;
		/// <summary>
		/// Cleared and refilled by every initialiser; an amount whose line and column already exist
		/// is added into that entry instead of being appended, and Save inserts one ustvapositionen
		/// row per entry.
		/// </summary>
		private List<UStVoranmeldungpositionen> uStVAListPos = new List<UStVoranmeldungpositionen>();
        /// <summary>
        /// Its ID is the period filter for monthly returns, both in Abfragebauen and in the key
        /// figure 50 correction query; only the monthly and loading constructors assign it.
        /// </summary>
        private BuchungPeriode buchungsperiode;

		private bool belegeEingereicht;
		private bool berichtigteGemeldet;
		private bool deleted;
		/// <summary>
		/// Set at the end of each initialiser; until then the UStZahllast getter throws, and Save,
		/// which reads that getter first, throws before writing anything.
		/// </summary>
		private bool gesamtbetragKalkuliert;
		/// <summary>
		/// True from the insert in a creating constructor until Save; Discard deletes the ustva row
		/// only while it is set.
		/// </summary>
		private bool isNew;
		/// <summary>
		/// True only on the loading path: amounts are then taken as stored, without the sign flip
		/// for options -1, and total rows take their stored sum.
		/// </summary>
		private bool isReport = false;
		private bool gemeldet;
		/// <summary>
		/// True only on the loading path; it suppresses the key figure 37 and 50 recalculation at
		/// the end of initialisierenDeutschUSt.
		/// </summary>
		private bool laden = false;
		private bool modified;
		private bool verrechnung;
		private bool widerruf;
		/// <summary>
		/// Set only by the creating constructors; together with year and period it enables moving
		/// rows whose tax rate is FiBuParameter.Steuersatz16 or SteuersatzErmäßigt5 onto other form
		/// lines.
		/// </summary>
		private bool zeilentausch = false;

		/// <summary>
		/// Written to the Charges column and used as the amount of key figure 39 instead of the
		/// posted sum.
		/// </summary>
		private decimal anrechnung;
		/// <summary>
		/// In the Colombian VAT path it receives the computed value ip when the carry-forward
		/// option is on; a later period reads fpVorsteuervortrag back as its opening balance.
		/// </summary>
		private decimal vorsteuervortrag;
		private decimal uStZahllast;

		private int jahr;
		private int periode;
		private int uStVAID;

		/// <summary>
		/// Latest year not after Jahr that has definitions in ustpositionen for this chart of
		/// accounts and type; every query on ustpositionen filters on it, and UStVaVariante maps it
		/// to a form variant.
		/// </summary>
		private int ustposJahr;

		/// <summary>
		/// Form line where key figure 37 or 50 was first met; zero means not yet found. These are
		/// not reset between rebuilds, so the first line found stays.
		/// </summary>
		private int zeileKZ37;
		private int zeileKZ50;

		/// <summary>
		/// Shared buffer: Abfragebauen overwrites it and the initialisers read it, so each build
		/// call must be followed by its read before the next build; on the loading path it holds
		/// the stored-positions query.
		/// </summary>
		private string query;
		/// <summary>
		/// Account mapping table joined in Abfragebauen: ustvakontozuordnung for VAT,
		/// qstkontozuordnung for withholding tax.
		/// </summary>
		private string tabellenart;
		/// <summary>
		/// SQL fragment placed directly after eTyp; for example "= 0" yields "eTyp = 0" and "
		/// BETWEEN 1 AND 3 " yields a range test.
		/// </summary>
		private string typ;

		/// <summary>
		/// While false, the Anrechnung and DatumWechselKleinunternehmer setters store only the
		/// field, and initialisierenDeutschUSt skips the posting queries and reads whatever query
		/// is already in place.
		/// </summary>
		public bool Neuladen = true;

		/// <summary>
		/// Key figures treated specially: they are left off the form unless a corrected return from
		/// 2021 on is built, and then recalculated from the predecessor.
		/// </summary>
		private int kz37 = 37;
		private int kz50 = 50;
        private string monatsliste = "";

		#region Konstruktoren
        /// <summary>
        /// Loads an existing return by its ustva key in report mode, so its form is built from the
        /// amounts stored in ustvapositionen and not from current postings.
        /// </summary>
        public UStVoranmeldung(User User, int UstvaID, FiBuParameter Fibu,UStVoranmeldung Vorgängermeldung, BuchungPeriode BP = null) {
			try
			{
                vorgängermeldung = Vorgängermeldung;
                user = User;
				dbConn = user.Datenbankverbindung;
				uStVAID = UstvaID;
				fibuParameter = Fibu;
				isReport = true;
                this.buchungsperiode = BP;

				// The key is concatenated into the SQL; a missing row raises ApplicationException,
				// which the catch below does not handle, so it reaches the caller.
				using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM ustva WHERE UStVAID=" + UstvaID.ToString())) {
					if (!dr.Read()) {
						throw new System.ApplicationException(Sprachtools.Translate("Die Umsatzsteuervoranmeldung wurde nicht gefunden."));
					}

					Jahr = dr.GetInt32("Jahr");
					Periode = dr.GetInt32("Periode");

					DatumUStVAAbschluss = dr.GetZephirDate("dateDatum");

					// Neuladen is false around the next setters because dataSet does not exist yet
					// and both setters would write into it and trigger a rebuild.
					Neuladen = false;
					Anrechnung = dr.GetDecimal("fpAnrechnung");
					ZephirDate d = dr.GetZephirDate("datekleinunternehmerwechsel");
					if (d != null && d == DateTime.MinValue) {
						d = null;
					}
					DatumWechselKleinunternehmer = d;
					Neuladen = true;
					UStZahllast = dr.GetDecimal("fpUStZahllast");
					Vorsteuervortrag = dr.GetDecimal("fpVorsteuervortrag");

					Art = UStVoranmeldungSteuerart.GetByID(dr.GetInt32("eSteuerart"));
					Intervall = Abrechnungsintervall.GetByID(dr.GetInt32("eTyp"));
					Berichtigungsart = BerichtigungsArt.GetByID(dr.GetInt32("bBerichtigt"));
					Widerruf = dr.GetBoolean("bWiderrufEinzugerm");
					Verrechnung = dr.GetBoolean("bVerrechngErstattgsbetrag");
					BelegeEingereicht = dr.GetBoolean("bBelegeEingereicht");
					BerichtigteGemeldet = dr.GetBoolean("bBerichtigteGemeldet");
					datumUStVAGesendet = dr.GetZephirDate("dateGesendet");
					Gemeldet = dr.GetBoolean("bGemeldet");
					SKR = SachKontoRahmen.GetByID(dr.GetInt32("eSKR"));
					// Needs Art and Intervall from the row above to pick typ, which the next query
					// embeds.
					Metadateninitialisieren();

					// Picks the newest definition year not after the return's year; with
					// definitions for 2019 and 2023, a return for 2021 gets 2019.
					using (DataReaderEx dr2 = dbConn.getResultReaderEx("SELECT DISTINCT Jahr FROM ustpositionen WHERE Jahr<=" + Jahr.ToString() + " AND etyp " + typ + " AND eSKR = " + SKR.ID.ToString() + " ORDER BY Jahr DESC LIMIT 1")) {
						if (dr2.Rows == 0) {
							throw new ZephirException(Sprachtools.Translate("Für das Jahr <= {0} sind keine Umsatzsteuerpositionen vorhanden.", this.Jahr));
						}
						dr2.Read();
						ustposJahr = dr2.GetInt32(0);
						// A result of zero is treated like no definitions at all.
						if (ustposJahr == 0) {
							throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Umsatzsteuer-Voranmeldung <= {0} vorhanden.", this.Jahr));
						}
					}

					// Reads the stored amounts per line and column; the WHERE on ustva.UStVAID
					// keeps only lines that have a stored position for this return. The result has
					// no Steuersatz column, which is read only while zeilentausch is set, and this
					// constructor never sets it.
					query = " SELECT ustpos.Kennzahl,ustvapos.fpBetrag AS Summ,ustpos.UStZeile,ustpos.UStSpalte,ustpos.Options " +
						"FROM ustpositionen ustpos " +
						"LEFT JOIN ustvapositionen ustvapos ON ustpos.UStZeile=ustvapos.UStZeile AND ustpos.UStSpalte=ustvapos.UStSpalte " +
						" AND ustpos.Kennzahl=ustvapos.Kennzahl " +
						"LEFT JOIN ustva ON ustvapos.UStVAID=ustva.UStVAID " +
						"WHERE ustva.UStVAID=" + this.ID.ToString() +
						" GROUP BY ustpos.UstZeile,ustpos.UstSpalte ORDER BY ustpos.UstZeile,ustpos.UstSpalte";

					// A loaded return counts as saved and unchanged, so Discard will not delete
					// it.
					isNew = false;
					modified = false;
					laden = true;
					// Makes initialisierenDeutschUSt skip the posting queries and use the
					// stored-positions query; the Colombian initialisers read query directly and
					// so also work on stored amounts.
					this.Neuladen = false;

					if (!SachKontoRahmen.IstKolumbien(SKR.ID)) {
						initialisierenDeutschUSt();
					} else {
						if (art == UStVoranmeldungSteuerart.Umsatzsteuer) {
							initialisierenKolumbianischUSt();
						} else {
							initialisierenKolumbianischQSt();
						}
					}
					// From here on, Anrechnung or DatumWechselKleinunternehmer setters rebuild the
					// form from live postings via Abfragebauen.
					this.Neuladen = true;
				}
			}catch(ZephirException ex)
			{
				// A ZephirException is passed to VerweisManager and not rethrown, so the
				// constructor returns normally with whatever state was reached.
				VerweisManager.SendException(ex);
			}
		}
        
        /// <summary>
        /// Creates a new monthly return for the given booking period; Periode becomes the month
        /// number and Intervall is fixed to monthly.
        /// </summary>
        public UStVoranmeldung(User User, BuchungPeriode Periode, BerichtigungsArt Berichtigungsart, FiBuParameter Fibu, UStVoranmeldungSteuerart Art,UStVoranmeldung Vorgängermeldung) {
            vorgängermeldung = Vorgängermeldung;
            user = User;
			fibuParameter = Fibu;
			skr = fibuParameter.SKR;
			dbConn = user.Datenbankverbindung;
			modified = true;
			this.buchungsperiode = Periode;
			this.Periode = Periode.Monat;
			Jahr = Periode.Jahr;
			// Uses the database server's date, not the local clock.
			DatumUStVAAbschluss = new ZephirDate(this.user.Datenbankverbindung.GetDate());
			this.Art = Art;
			// Must be set before Metadateninitialisieren, which reads the interval.
			Intervall = Abrechnungsintervall.Monatliche;
			this.Berichtigungsart = Berichtigungsart;
			// dataSet is still null here, so the setter stores only the field.
			BelegeEingereicht = this.fibuParameter.Anhänge;

			Metadateninitialisieren();

			try {
				// The definition lookup runs before the insert, so a missing definition throws
				// without writing a row and Discard then only clears modified.
				using (DataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT DISTINCT Jahr FROM ustpositionen " +
				                                                                "WHERE Jahr <= " + Jahr.ToString() + " AND eSKR =" + skr.ID.ToString() +
				                                                                " AND eTyp " + typ + " ORDER BY Jahr DESC LIMIT 1")) {
					if (dr.Rows == 0) {
						throw new ZephirException(Sprachtools.Translate("Für das Jahr <= {0} sind keine Umsatzsteuerpositionen vorhanden.", Jahr));
					}
					dr.Read();
					this.ustposJahr = dr.GetInt32("Jahr");
					if (ustposJahr == 0) {
						throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Umsatzsteuer-Voranmeldung <= {0} vorhanden.", Jahr));
					}
				}

				// Inserts the header row and keeps the generated key; from here on a failure
				// deletes this row through Discard.
				uStVAID = dbConn.InsertValues_ID("ustva",
				                                      new Parameter("dateDatum", DatumUStVAAbschluss), new Parameter("Periode", this.Periode), new Parameter("Jahr", Jahr),
				                                      new Parameter("eSteuerart", Art), new Parameter("eTyp", Intervall), new Parameter("eSKR", skr.ID));
				isNew = true;

				if (!SachKontoRahmen.IstKolumbien(SKR.ID)) {
					zeilentausch = true; //Für ab 2020
					initialisierenDeutschUSt();
				} else {
                    // The Colombian initialisers read query without building it, so it is built
                    // here first.
                    Abfragebauen(Buchungsmodus.normal);
					if (art == UStVoranmeldungSteuerart.Umsatzsteuer) {
						initialisierenKolumbianischUSt();
					} else {
						initialisierenKolumbianischQSt();
					}
				}
			} catch (ZephirException) {
				// Deletes the inserted ustva row, because isNew is true once the insert succeeded;
				// the exception is then rethrown to the caller.
				Discard();
                throw;
			}
		}
        
        /// <summary>
        /// Creates a new quarterly return; Periode holds the quarter number that Abfragebauen
        /// compares with buchungsperiode.Quartal.
        /// </summary>
        public UStVoranmeldung(User User, int Quartal, int Jahr, BerichtigungsArt Berichtigungsart, FiBuParameter Fibu, UStVoranmeldungSteuerart Art,UStVoranmeldung Vorgängermeldung) {
			// Vierteljährlich
            vorgängermeldung = Vorgängermeldung;
            user = User;
			dbConn = user.Datenbankverbindung;
			fibuParameter = Fibu;
			skr = fibuParameter.SKR;
			this.Art = Art;

			// Counts the locked months of the quarter; with no locked month the grouped query
			// returns no row, and the result is null.
			string anzahlQuartalsMonate = this.dbConn.gettext(string.Format("SELECT COUNT(Monat) FROM buchungsperiode WHERE Jahr={0} AND Quartal={1} AND bGesperrt=1 GROUP BY Quartal", Jahr, Quartal));
			// Any count other than "3" asks the user: null gives "no month", "1" gives one month,
			// and every other value is reported as two months.
			if (anzahlQuartalsMonate != "3") {
				string message = Sprachtools.Translate("Im gewählten Quartal {0} abgeschlossen worden.\rFür eine vierteljährliche Umsatzsteuer-Voranmeldung werden jeweils 3 abgeschlossene Monate (Quartal) benötigt.");
				if (anzahlQuartalsMonate == null) {
					message = string.Format(message, Sprachtools.Translate("ist noch kein Monat"));
				} else if (anzahlQuartalsMonate == "1") {
					message = string.Format(message, Sprachtools.Translate("ist erst 1 Monat"));
				} else {
					message = string.Format(message, Sprachtools.Translate("sind erst 2 Monate"));
				}
				message += Sprachtools.Translate("\r\rMöchten sie trotzdem mit der Erstellung fortfahren?");
				DialogResult r1 = VerweisManager.SendMessage_OBSOLETE(message, "Achtung", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
				// Answering No throws before anything is written, so no ustva row is left behind.
				if (r1 == DialogResult.No) {
					throw new DatabaseLibrary.ZephirRecordNotFoundException();
				}
			}
			modified = true;

			Periode = Quartal;
			this.Jahr = Jahr;
			DatumUStVAAbschluss = new ZephirDate(this.user.Datenbankverbindung.GetDate());
			// Art was already set above; assigning it again has no further effect.
			this.Art = Art;
			Intervall = Abrechnungsintervall.Vierteljährliche;
			this.Berichtigungsart = Berichtigungsart;
			BelegeEingereicht = this.fibuParameter.Anhänge;

			Metadateninitialisieren();

			try {
				using (DataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT DISTINCT Jahr FROM ustpositionen " +
				                                                                "WHERE Jahr <= " + this.Jahr.ToString() + " AND eSKR =" + skr.ID.ToString() + " AND eTyp " + typ + " ORDER BY Jahr DESC LIMIT 1")) {
					if (dr.Rows == 0) {
						throw new ZephirException(Sprachtools.Translate("Für das Jahr <= {0} sind keine Umsatzsteuerpositionen vorhanden.", this.Jahr));
					}
					dr.Read();
					ustposJahr = dr.GetInt32("Jahr");
					if (ustposJahr == 0) {
						throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Umsatzsteuer-Voranmeldung <= {0} vorhanden.", this.Jahr));
					}
				}

				// Same insert as in the monthly constructor; the quarter number is stored as
				// Periode.
				uStVAID = dbConn.InsertValues_ID("ustva",
				                                      new Parameter("dateDatum", DatumUStVAAbschluss), new Parameter("Periode", Periode), new Parameter("Jahr",
					Jahr),
				                                      new Parameter("eSteuerart", this.Art), new Parameter("eTyp", Intervall), new Parameter("eSKR", skr.ID));

				isNew = true;

				// No monatsliste is built here, as the quarterly filters use bp.Quartal.
				if (!SachKontoRahmen.IstKolumbien(SKR.ID)) {
					zeilentausch = true; //Für ab 2020
					initialisierenDeutschUSt();
				} else {
					Abfragebauen(Buchungsmodus.normal);
					if (art == UStVoranmeldungSteuerart.Umsatzsteuer) {
						initialisierenKolumbianischUSt();
					} else {
						initialisierenKolumbianischQSt();
					}
				}
			} catch (ZephirException) {
				Discard();
                throw;
			}
		}
        
		/// <summary>
		/// Creates a return for a caller-chosen interval, such as two- or four-month periods;
		/// Monatsintervall is the period number inside the year.
		/// </summary>
		public UStVoranmeldung(User User, int Monatsintervall, int Jahr, BerichtigungsArt Berichtigungsart, Abrechnungsintervall
		                       Intervall, FiBuParameter Fibu, UStVoranmeldungSteuerart Art, UStVoranmeldung Vorgängermeldung) {
            vorgängermeldung = Vorgängermeldung;
            user = User;
			dbConn = user.Datenbankverbindung;
			fibuParameter = Fibu;
			skr = fibuParameter.SKR;
			modified = true;

			Periode = Monatsintervall;
			this.Jahr = Jahr;
			DatumUStVAAbschluss = new ZephirDate(this.user.Datenbankverbindung.GetDate());
			this.Intervall = Intervall;
			this.Art = Art;
			this.Berichtigungsart = Berichtigungsart;
			BelegeEingereicht = this.fibuParameter.Anhänge;

			Metadateninitialisieren();

			try {
				//position in db?
				using (DataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT DISTINCT Jahr FROM ustpositionen " +
				                                                                "WHERE Jahr <= " + this.Jahr.ToString() + " AND eSKR =" + skr.ID.ToString() +
				                                                                " AND eTyp " + typ + " ORDER BY Jahr DESC LIMIT 1")) {
					if (dr.Rows == 0) {
						throw new ZephirException(Sprachtools.Translate("Für das Jahr <= {0} sind keine Umsatzsteuerpositionen vorhanden.",
						                                              this.Jahr));
					}
					dr.Read();
					ustposJahr = dr.GetInt32("Jahr");
					if (ustposJahr == 0) {
						throw new ZephirException(Sprachtools.Translate("Es sind keine Positions-Daten für eine Umsatzsteuer-Voranmeldung <= {0} vorhanden.", this.Jahr));
					}


				}

				uStVAID = dbConn.InsertValues_ID("ustva",
				                                      new Parameter("dateDatum", DatumUStVAAbschluss), new Parameter("Periode", Periode),
				                                      new Parameter("Jahr", Jahr),
				                                      new Parameter("eSteuerart", this.Art), new Parameter("eTyp", this.Intervall), new Parameter("eSKR", skr.ID));

				isNew = true;

				// Must run before any Abfragebauen call, because the two- and four-month filters
				// insert monatsliste into an IN clause; for example, two-monthly period 3 gives
				// "5,6".
				monatsliste = Monatsliste(this.intervall, this.periode);

				if (!SachKontoRahmen.IstKolumbien(SKR.ID)) {
					zeilentausch = true; //Für ab 2020
					initialisierenDeutschUSt();
				} else {
					Abfragebauen(Buchungsmodus.normal);
					if (art == UStVoranmeldungSteuerart.Umsatzsteuer) {
						initialisierenKolumbianischUSt();
					} else {
						initialisierenKolumbianischQSt();
					}
				}

			} catch (ZephirException) {
				Discard();
                throw;
			}
		}
		#endregion

        #region Properties
        public SachKontoRahmen SKR {
			get {
				return skr;
			}
			set {
				skr = value;
			}
		}
		public Abrechnungsintervall Intervall {
			get {
				return intervall;
			}
			set {
				intervall = value;
			}
		}
		public UStVoranmeldungSteuerart Art {
			get {
				return art;
			}
			set {
				art = value;
			}
		}
		public List<UStVoranmeldungpositionen> UstVAListPos {
			get {
				return uStVAListPos;
			}
			set {
				uStVAListPos = value;
			}
		}
		public BerichtigungsArt Berichtigungsart {
			get {
				return berichtigungsart;
			}
			set {
				berichtigungsart = value;
			}
		}

        public BuchungPeriode BuchungPeriode
        {
            get {return buchungsperiode;}
            
            set{buchungsperiode=value;}
        }
		public ZephirDate DatumUStVAAbschluss {
			get {
				return datumUStVAAbschluss;
			}
			set {
				datumUStVAAbschluss = value;
			}
		}
		public ZephirDate DatumUStVAGesendet {
			get {
				return datumUStVAGesendet;
			}
			set {
				datumUStVAGesendet = value;
			}
		}
		/// <summary>
		/// With Neuladen true the value is written into the current row and the whole German form
		/// is rebuilt, which also reads this field.
		/// </summary>
		public ZephirDate DatumWechselKleinunternehmer {
			get {
				return datumWechselKleinunternehmer;
			}
			set {
				datumWechselKleinunternehmer = value;
				if (this.Neuladen) {
					dataSet.Tables[0].Rows[0][this.dcParamsDatumWechselKleinerunternehmer] = value;
					initialisierenDeutschUSt();
				}
			}
		}
		/// <summary>
		/// Any correction kind with an ID above zero counts as a corrected return.
		/// </summary>
		public bool Berichtigt {
			get {
				return Berichtigungsart.ID > 0;
			}
		}
		/// <summary>
		/// Stored as 1 or 0 in the DocumentsAttached column once a form exists.
		/// </summary>
		public bool BelegeEingereicht {
			get {
				return belegeEingereicht;
			}
			set {
				belegeEingereicht = value;
				if (dataSet != null) {
					dataSet.Tables[0].Rows[0][dcParamsDokumenteangehangen] = value ? 1 : 0;
				}
			}
		}
		public bool BerichtigteGemeldet {
			get {
				return berichtigteGemeldet;
			}
			set {
				berichtigteGemeldet = value;
			}
		}
		public bool Deleted {
			get {
				return deleted;
			}
			set {
				deleted = value;
			}
		}

		public bool Gemeldet {
			get {
				return gemeldet;
			}
			set {
				gemeldet = value;
			}
		}
		public bool IsNew {
			get {
				return isNew;
			}
		}
		public bool Modified {
			get {
				return modified;
			}
		}
		public bool Verrechnung {
			get {
				return verrechnung;
			}
			set {
				verrechnung = value;
				if (dataSet != null) {
					dataSet.Tables[0].Rows[0][dcParamsVerrechnung] = value ? 1 : 0;
				}
			}
		}
		public bool Widerruf {
			get {
				return widerruf;
			}
			set {
				widerruf = value;
				if (dataSet != null) {
					dataSet.Tables[0].Rows[0][dcParamsWiderruf] = value ? 1 : 0;
				}
			}
		}
		/// <summary>
		/// With Neuladen true the German form is rebuilt, so key figure 39 and all totals pick up
		/// the new value.
		/// </summary>
		public decimal Anrechnung {
			get {
				return anrechnung;
			}
			set {
				anrechnung = value;
				if (Neuladen) {
					dataSet.Tables[0].Rows[0][dcParamsAnrechnung] = value;
					initialisierenDeutschUSt();
				}
			}
		}
		/// <summary>
		/// Throws until an initialiser has computed the payable amount; the setter bypasses that
		/// check and does not set the flag.
		/// </summary>
		public decimal UStZahllast {
			get {
				if (!gesamtbetragKalkuliert) {
					throw new ZephirException(Sprachtools.Translate("Der Gesamtbetrag wurde noch nicht errechnet."));
				}
				return uStZahllast;
			}
			set {
				uStZahllast = value;
			}
		}
		public decimal Vorsteuervortrag {
			get {
				return vorsteuervortrag;
			}
			set {
				vorsteuervortrag = value;
			}
		}
		/// <summary>
		/// The generated ustva key; every position created by the initialisers carries it.
		/// </summary>
		public int ID {
			get {
				return uStVAID;
			}
		}
		public int Jahr {
			get {
				return jahr;
			}
			set {
				jahr = value;
			}
		}
		/// <summary>
		/// Meaning depends on Intervall: month number for monthly, quarter number for quarterly,
		/// period index for two- and four-month returns.
		/// </summary>
		public int Periode {
			get {
				return periode;
			}
			set {
				periode = value;
			}
		}

		/// <summary>
		/// Maps the definition year to a form variant number, for example 2018 gives 15, 2022 gives
		/// 17 and 2025 or later gives 19.
		/// </summary>
		public int UStVaVariante {
			get {
				if (ustposJahr == -1) {
					throw new ArgumentOutOfRangeException(Sprachtools.Translate("Die Variante ist nicht initialisiert."));
				} else {
					// Fallback for definition years before 2012: 2010 gives 10 and 2000 gives 0,
					// which becomes 1.
					int ret = ustposJahr - 2000;

					if (ret == 0) {
						ret = 1;
					}

					if (this.ustposJahr >= 2012 && this.ustposJahr <= 2013) {
						ret = 11;
					} else if (this.ustposJahr == 2014) {
						ret = 12;
					} else if (this.ustposJahr >= 2015 && this.ustposJahr < 2017) {
						// For definition years 2015 and 2016 the return's own year decides: a 2016
						// return gets 13, any other gets 12.
						if (this.Jahr == 2016) {
							ret = 13;
						} else {
							ret = 12;
						}
					} else if (this.ustposJahr == 2017) {
						ret = 14;
					} else if (this.ustposJahr == 2018) {
						ret = 15;
                    } else if (this.ustposJahr >= 2019 && this.ustposJahr <= 2020) {
                        ret = 16;
                    } else if (this.ustposJahr >= 2021 && this.ustposJahr <= 2022) {
                        ret = 17;
                    } else if (this.ustposJahr >= 2023 && this.ustposJahr <= 2024) {
                        ret = 18;
                    } else if (this.ustposJahr >= 2025) {
                        ret = 19;
                    }

					return ret;
				}
			}
		}
        #endregion
        
		/// <summary>
		/// Builds the SQL that sums postings per form line, column and tax rate into query; the
		/// mode decides which bookings count and whose period is filtered.
		/// </summary>
		private void Abfragebauen(Buchungsmodus Art) {
			query = "";

			// Each posting contributes credit minus debit turnover. A zero stored rate on an
			// account whose description contains "16/19" becomes 16.0, one containing "5/7"
			// becomes 5.0; otherwise the stored rate is used. IFNULL keeps definitions without
			// postings as rows with zero.
			query +="SELECT ustpos.Kennzahl,IFNULL(SUM(a.Summ),0) AS Summ,ustpos.UstZeile,ustpos.UstSpalte,ustpos.Options, a.Steuersatz\n" +
					" FROM ustpositionen ustpos\n" +
					" LEFT JOIN " + tabellenart + " uvk ON uvk.UStID=ustpos.UStID\n" +
					" LEFT JOIN (\n" +
					" SELECT sk.SachkontoID AS SachkontoID,SUM(fpUmsatzHaben-fpUmsatzSoll) AS Summ, IF((sk.aBezeichnung LIKE '%16/19%' OR\n" +
					" sk.aBezeichnung LIKE '%16%/19%') AND bv.fpsteuersatz = 0\n" +
					",16.0,IF((sk.aBezeichnung LIKE '%5/7%' OR sk.aBezeichnung LIKE '%5%/7%')AND bv.fpsteuersatz = 0, 5.0, bv.fpsteuersatz))  AS Steuersatz\n" +
					" FROM buchungsvorgang bv\n" +
					" JOIN sachkonto sk ON bv.KontoID=sk.SachkontoID AND bv.eKontoArtKonto=" + FiBuModul.Base.KontoArt.Sachkonto.ID + "\n" +
					" JOIN buchung b ON bv.BuchungID=b.BuchungID\n";

			// PRoderABR counts bookings that payment bookings refer to by OPBuchungID; the EU
			// modes reach the payment through EUBuchungID in one or two steps, and only bookings
			// with a ZahlungID count.
			if (Art == Buchungsmodus.PRoderABR) {
				query += " JOIN buchung zb ON zb.OPBuchungID = b.buchungID\n";
			} else if (Art == Buchungsmodus.EUvonPRoderABR1) {
				query += " JOIN buchung sb1 ON sb1.EUBuchungID = b.buchungID\n";
				query += " JOIN buchung zb1 ON zb1.OPBuchungID = sb1.buchungID AND zb1.ZahlungID IS NOT NULL\n";
			} else if (Art == Buchungsmodus.EUvonPRoderABR2) {
				query += " JOIN buchung zb2 ON zb2.EUBuchungID = b.buchungID  AND zb2.ZahlungID IS NOT NULL\n";
			}

			// The period table is needed only where filtering is by quarter or month list; the
			// monthly filter compares PeriodeID directly.
			if (intervall == Abrechnungsintervall.Vierteljährliche || intervall == Abrechnungsintervall.Zweimonatlich || intervall == Abrechnungsintervall.Viermonatlich) {
				query += " LEFT JOIN buchungsperiode bp ON b.PeriodeID=bp.PeriodeID\n";
				if (Art == Buchungsmodus.PRoderABR) {
					query += " LEFT JOIN buchungsperiode bpz ON zb.PeriodeID=bpz.PeriodeID\n";
				}
			}

            // The EU modes always need the payment's period table, because all their period
            // filters, the monthly one included, run through it.
            if (Art == Buchungsmodus.EUvonPRoderABR1) {
                query += " LEFT JOIN buchungsperiode bpz1 ON zb1.PeriodeID=bpz1.PeriodeID\n";
            } else if (Art == Buchungsmodus.EUvonPRoderABR2) {
                query += " LEFT JOIN buchungsperiode bpz2 ON zb2.PeriodeID=bpz2.PeriodeID\n";
            }

			// Bookings whose origin is Herkunft.Kasse never enter the return.
			query += " WHERE b.eHerkunft<>" + (int)Herkunft.Kasse;

			// Normal mode filters by the booking's own period and counts only normal or
			// position-free bookings; the payment modes filter by the payment's period and count
			// only payment kinds. Intervals other than monthly, quarterly, two- or four-month get
			// no period filter.
			if (this.intervall == Abrechnungsintervall.Monatliche) {
				// Comparing with 0 selects Buchungsmodus.normal.
				if (Art == 0) {
					query += " AND b.PeriodeID=" + this.buchungsperiode.ID + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Normal + ","+ (int)Anzahlungsart.KeinePosition + ")\n";
				} else if (Art == Buchungsmodus.PRoderABR) {
					query += " AND zb.PeriodeID=" + this.buchungsperiode.ID + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				} else if (Art == Buchungsmodus.EUvonPRoderABR1) {
					query += " AND bpz1.PeriodeID=" + this.buchungsperiode.ID + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				}else if (Art == Buchungsmodus.EUvonPRoderABR2) {
					query += " AND  bpz2.PeriodeID=" + this.buchungsperiode.ID + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				}
			}
			else if (this.intervall == Abrechnungsintervall.Vierteljährliche) {
				if (Art == 0) {
					query += " AND bp.jahr=" + this.Jahr + " AND bp.Quartal=" + this.Periode + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Normal + ","+ (int)Anzahlungsart.KeinePosition + ")\n";
				} else if (Art == Buchungsmodus.PRoderABR) {
					query += " AND bpz.jahr=" + this.Jahr + " AND bpz.Quartal=" + this.Periode + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				}else if (Art == Buchungsmodus.EUvonPRoderABR1) {
					query += " AND bpz1.jahr=" + this.Jahr + " AND bpz1.Quartal=" + this.Periode + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				} else if (Art == Buchungsmodus.EUvonPRoderABR2) {
                    query += " AND bpz2.jahr=" + this.Jahr + " AND bpz2.Quartal=" + this.Periode + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				}
			} else if (this.intervall == Abrechnungsintervall.Zweimonatlich || this.intervall == Abrechnungsintervall.Viermonatlich) {
				if (Art == 0) {
					query += "  AND bp.Monat IN (" + monatsliste + ") AND bp.Jahr=" + this.Jahr + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Normal + ","+ (int)Anzahlungsart.KeinePosition + ")\n";
				} else if (Art == Buchungsmodus.PRoderABR) {
					query += "  AND bpz.Monat IN (" + monatsliste + ") AND bpz.Jahr=" + this.Jahr + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				} else if (Art == Buchungsmodus.EUvonPRoderABR1) {
					query += "  AND bpz1.Monat IN (" + monatsliste + ") AND bpz1.Jahr=" + this.Jahr + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				} else if (Art == Buchungsmodus.EUvonPRoderABR2) {
					query += "  AND bpz2.Monat IN (" + monatsliste + ") AND bpz2.Jahr=" + this.Jahr + " AND b.eAnzahlungsArt IN(" + (int)Anzahlungsart.Zahlung + ","+ (int)Anzahlungsart.ZahlungEU + ")\n";
				}
			}

			// Withholding tax skips the bUSTVA account flag. The outer grouping adds the rate, so
			// one form line can come back as several rows with different rates, ordered by line
			// and column.
			query += (this.art == UStVoranmeldungSteuerart.Quellensteuer ? "" : " AND sk.bUSTVA=1") + " AND sk.SKRNummer=" + this.SKR.ID + "\n" +
					" GROUP BY bv.Konto, Steuersatz) a ON uvk.SkID=a.SachkontoID \n" +
					" WHERE ustpos.Jahr=" + this.ustposJahr + " AND ustpos.eSKR =" + this.SKR.ID + " AND ustpos.eTyp " + this.typ + "\n" +
					" GROUP BY ustpos.UstZeile,ustpos.UstSpalte, a.Steuersatz\n" +
					" ORDER BY ustpos.UstZeile,ustpos.UstSpalte";
		}

		/// <summary>
		/// Deletes each in-memory position, then the header row; an ApplicationException from
		/// either step leaves Deleted false.
		/// </summary>
		public void Delete() {
			try {
				foreach (UStVoranmeldungpositionen ustpos in UstVAListPos) {
					ustpos.Delete();
				}
				dbConn.nonquery("DELETE FROM ustva WHERE UStVAID=" + this.ID.ToString());
				deleted = true;
			} catch (System.ApplicationException) {
				deleted = false;
			}
		}

		/// <summary>
		/// Removes only returns created in this session and not yet saved; isNew is cleared first,
		/// so a second call deletes nothing.
		/// </summary>
		public void Discard() {
			if (isNew) {
				isNew = false;
				Delete();
			}
			modified = false;
		}

		public DataSet GetDataSet() {
			return dataSet;
		}

		/// <summary>
		/// Rebuilds the German form: merges posting sums, applies line moves and sign rules,
		/// accumulates totals and correction figures, and writes a new one-row DataSet plus the
		/// position list.
		/// </summary>
		private void initialisierenDeutschUSt() {
			ZephirDataTable zdt = null;

			// Posting queries run only when the type fragments exist and Neuladen is set;
			// otherwise zdt stays null and the query already in place is used further down.
			if (!string.IsNullOrEmpty(typ) && !string.IsNullOrEmpty(tabellenart) && Neuladen)
			{
				// Each build overwrites query, so every table must be read before the next build.
				this.Abfragebauen(Buchungsmodus.normal);
				zdt = new ZephirDataTable(dbConn, this.query);

				this.Abfragebauen(Buchungsmodus.PRoderABR);
				ZephirDataTable zdtZahlung = new ZephirDataTable(dbConn, this.query);

				this.Abfragebauen(Buchungsmodus.EUvonPRoderABR1);
				ZephirDataTable zdtZahlungEU = new ZephirDataTable(dbConn, this.query);

                this.Abfragebauen(Buchungsmodus.EUvonPRoderABR2);
                ZephirDataTable zdtZahlung2 = new ZephirDataTable(dbConn, this.query);

				// Cleared so a later call with Neuladen false does not reread the last payment
				// query.
				this.query = "";
				int options = 0;

				// Adds each non-zero payment row into the normal table, so the form shows bookings
				// of the period together with payments made in it.
				while (!zdtZahlung.EOF) {
					decimal summe = !zdtZahlung.IsDBNull("Summ") ? zdtZahlung.GetDecimal("Summ") : 0.0m;

					if (summe != 0) {
						int ustzeile = zdtZahlung.GetInt32("ustzeile");
						int ustspalte = zdtZahlung.GetInt32("ustspalte");
						int kennzahl = zdtZahlung.GetInt32("kennzahl");
						decimal steuersatz = zdtZahlung.GetNullsafeInt("Steuersatz", 0);
						options = zdtZahlung.GetInt32("options");

						bool wurdeEingebucht = false;
						bool sollWegen16ErhöhtWerden = false;

						// Scans from the cursor, which First resets after every merge, looking for
						// the same line, column and key figure.
						while (!zdt.EOF) {
							int zustzeile = zdt.GetInt32("ustzeile");
							int zustspalte = zdt.GetInt32("ustspalte");
							int zkennzahl = zdt.GetInt32("kennzahl");
							decimal zsteuersatz = zdt.GetNullsafeInt("Steuersatz", 0);
							decimal zsumme = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;

							// Same key and same rate: the payment sum is added to the existing
							// row, e.g. 500 plus 100 gives 600.
							if (zustzeile == ustzeile && zustspalte == ustspalte && zkennzahl == kennzahl) {
								if (zsteuersatz == steuersatz) {
									wurdeEingebucht = true;
									zdt["Summ"] = summe + zsumme;
									zdt.First();
									break;
								} else {
									// Same key but another rate: remember it, so the new row can
									// be inserted right after this group.
									sollWegen16ErhöhtWerden = true;
								}
							} else if (sollWegen16ErhöhtWerden) {
								// Reached at the first row past the matching group; inserting at
								// the cursor keeps rows sorted by line, e.g. a 7 percent row lands
								// after the 19 percent row of the same line.
								wurdeEingebucht = true;
								zdt.InsertRow(zdt.Cursor);
								zdt["ustzeile"] = ustzeile;
								zdt["ustspalte"] = ustspalte;
								zdt["kennzahl"] = kennzahl;
								zdt["Steuersatz"] = steuersatz;
								zdt["Summ"] = summe;
								zdt["options"] = options;
								zdt.First();
								break;
							}

							zdt.Next();
						}

						// No row matched, or the matching group was last in the table: the row is
						// appended at the end.
						if (!wurdeEingebucht) {
							zdt.AddRow();
							zdt["ustzeile"] = ustzeile;
							zdt["ustspalte"] = ustspalte;
							zdt["kennzahl"] = kennzahl;
							zdt["Steuersatz"] = steuersatz;
							zdt["Summ"] = summe;
							zdt["options"] = options;
							zdt.First();
						}
					}

					zdtZahlung.Next();
				}

				// Same merge for payments reached through EUBuchungID and an open-item booking.
				while (!zdtZahlungEU.EOF) {
					decimal summe = !zdtZahlungEU.IsDBNull("Summ") ? zdtZahlungEU.GetDecimal("Summ") : 0.0m;

					if (summe != 0) {
						int ustzeile = zdtZahlungEU.GetInt32("ustzeile");
						int ustspalte = zdtZahlungEU.GetInt32("ustspalte");
						int kennzahl = zdtZahlungEU.GetInt32("kennzahl");
						decimal steuersatz = zdtZahlungEU.GetNullsafeInt("Steuersatz", 0);
						options = zdtZahlungEU.GetInt32("options");

						bool wurdeEingebucht = false;
						bool sollWegen16ErhöhtWerden = false;

						while (!zdt.EOF) {
							int zustzeile = zdt.GetInt32("ustzeile");
							int zustspalte = zdt.GetInt32("ustspalte");
							int zkennzahl = zdt.GetInt32("kennzahl");
							decimal zsteuersatz = zdt.GetNullsafeInt("Steuersatz", 0);
							decimal zsumme = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;

							if (zustzeile == ustzeile && zustspalte == ustspalte && zkennzahl == kennzahl) {
								if (zsteuersatz == steuersatz) {
									wurdeEingebucht = true;
									zdt["Summ"] = summe + zsumme;
									zdt.First();
									break;
								} else {
									sollWegen16ErhöhtWerden = true;
								}
							} else if (sollWegen16ErhöhtWerden) {
								wurdeEingebucht = true;
								zdt.InsertRow(zdt.Cursor);
								zdt["ustzeile"] = ustzeile;
								zdt["ustspalte"] = ustspalte;
								zdt["kennzahl"] = kennzahl;
								zdt["Steuersatz"] = steuersatz;
								zdt["Summ"] = summe;
								zdt["options"] = options;
								zdt.First();
								break;
							}

							zdt.Next();
						}

						if (!wurdeEingebucht) {
							zdt.AddRow();
							zdt["ustzeile"] = ustzeile;
							zdt["ustspalte"] = ustspalte;
							zdt["kennzahl"] = kennzahl;
							zdt["Steuersatz"] = steuersatz;
							zdt["Summ"] = summe;
							zdt["options"] = options;
							zdt.First();
						}
					}

					zdtZahlungEU.Next();
				}

				// Same merge for payments that refer to the booking directly through EUBuchungID.
				while (!zdtZahlung2.EOF) {
					decimal summe = !zdtZahlung2.IsDBNull("Summ") ? zdtZahlung2.GetDecimal("Summ") : 0.0m;

					if (summe != 0) {
						int ustzeile = zdtZahlung2.GetInt32("ustzeile");
						int ustspalte = zdtZahlung2.GetInt32("ustspalte");
						int kennzahl = zdtZahlung2.GetInt32("kennzahl");
						decimal steuersatz = zdtZahlung2.GetNullsafeInt("Steuersatz", 0);
						options = zdtZahlung2.GetInt32("options");

						bool wurdeEingebucht = false;
						bool sollWegen16ErhöhtWerden = false;

						while (!zdt.EOF) {
							int zustzeile = zdt.GetInt32("ustzeile");
							int zustspalte = zdt.GetInt32("ustspalte");
							int zkennzahl = zdt.GetInt32("kennzahl");
							decimal zsteuersatz = zdt.GetNullsafeInt("Steuersatz", 0);
							decimal zsumme = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;

							if (zustzeile == ustzeile && zustspalte == ustspalte && zkennzahl == kennzahl) {
								if (zsteuersatz == steuersatz) {
									wurdeEingebucht = true;
									zdt["Summ"] = summe + zsumme;
									zdt.First();
									break;
								} else {
									sollWegen16ErhöhtWerden = true;
								}
							} else if (sollWegen16ErhöhtWerden) {
								wurdeEingebucht = true;
								zdt.InsertRow(zdt.Cursor);
								zdt["ustzeile"] = ustzeile;
								zdt["ustspalte"] = ustspalte;
								zdt["kennzahl"] = kennzahl;
								zdt["Steuersatz"] = steuersatz;
								zdt["Summ"] = summe;
								zdt["options"] = options;
								zdt.First();
								break;
							}

							zdt.Next();
						}

						if (!wurdeEingebucht) {
							zdt.AddRow();
							zdt["ustzeile"] = ustzeile;
							zdt["ustspalte"] = ustspalte;
							zdt["kennzahl"] = kennzahl;
							zdt["Steuersatz"] = steuersatz;
							zdt["Summ"] = summe;
							zdt["options"] = options;
							zdt.First();
						}
					}

					zdtZahlung2.Next();
				}
			}

			// Loading path or missing type fragments: reads the query already in place, such as
			// the stored-positions query.
			if (zdt == null) {
				zdt = new ZephirDataTable(dbConn, query);
			}

			UStVerprobung(zdt);
			// Positions are rebuilt from zero, so repeated rebuilds do not double amounts.
			UstVAListPos.Clear();
			dataSet = new DataSet("UStVA");
			DataTable dt = new DataTable("UStVA");
			DataRow dr = dt.NewRow();

			decimal bemessungSteuer = 0;
			decimal bemessungVorsteuer = 0;
			decimal bemessung = 0;
			decimal bemessung2 = 0;
			bool bemessungerhöht = false;

			bool zeilentauschAktiv = false;

			decimal ustMinustAbzüglich = 0;
			decimal vsMinusabzüglich = 0;

			// Corrections from 2021 on start from the predecessor's sums; for example predecessor
			// amounts of 300 and 200 for key figures 66 and 63 give 500.
			bool vorgängerKorrektur = this.jahr >= 2021 && this.Berichtigt && this.vorgängermeldung != null;

			if (vorgängerKorrektur) {
				foreach (UStVoranmeldungpositionen k in this.vorgängermeldung.UstVAListPos) {
					if (k.Kennzahl == 66 || k.Kennzahl == 63 || k.Kennzahl == 59) {
						ustMinustAbzüglich += k.Betrag;
					} else if (k.Kennzahl == 81 || k.Kennzahl == 86 || k.Kennzahl == 35 || k.Kennzahl == 77 || k.Kennzahl == 76) {
						vsMinusabzüglich += k.Betrag;
					}
				}
			}

			new Gesamtmehrwertumstellung();

			// Active for every year from 2021 and, in 2020, for monthly periods 7 to 12,
			// two-monthly periods 4 to 6 and quarters 3 and 4, but only when zeilentausch was set.
			if (zeilentausch && ((Jahr == 2020 && ((Periode > 6 && Periode <= 12 && Intervall.ID == Abrechnungsintervall.Monatliche.ID) || 
			                                     (Periode > 3 && Periode <= 6 && Intervall.ID == Abrechnungsintervall.Zweimonatlich.ID) || 
			                                     (Periode > 2 && Periode <= 4 && Intervall.ID == Abrechnungsintervall.Vierteljährliche.ID))) || Jahr >= 2021)) {
				zeilentauschAktiv = true;
			}

			while (!zdt.EOF) {
				int ustzeile = zdt.GetInt32("ustzeile");
				int ustspalte = zdt.GetInt32("ustspalte");
				int kennzahl = zdt.GetInt32("kennzahl");

				// Key figures 37 and 50 are dropped unless this is a corrected return from 2021
				// on.
				if (this.jahr < 2021 || !Berichtigt) {
					if (kz50 == kennzahl || kz37 == kennzahl) {
						zdt.Next();
						continue;
					}
				}

				// For corrections, records the first line of key figures 37 and 50 and makes sure
				// their columns exist for the values written after the loop.
				if (vorgängerKorrektur) {
					if (this.kz50 == kennzahl || this.kz37 == kennzahl) {

						if (this.kz37 == kennzahl) {

							if (this.zeileKZ37 == 0)
								this.zeileKZ37 = ustzeile;

							if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y1")) {
								dt.Columns.Add("v" + ustzeile.ToString() + "y1", typeof(String));
							}

							if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y2")) {
								dt.Columns.Add("v" + ustzeile.ToString() + "y2", typeof(String));
							}

						} else if (this.kz50 == kennzahl) {

							if (this.zeileKZ50 == 0) {
								this.zeileKZ50 = ustzeile;
							}

							if (!dt.Columns.Contains("v" + ustzeile.ToString() + "x")) {
								dt.Columns.Add("v" + ustzeile.ToString() + "x", typeof(String));
							}
						}
					}
				}

                decimal satz = 0;

				// The rate column is read only when the move is active; the stored-positions query
				// has no such column.
				if (zeilentauschAktiv) {
					satz = zdt.GetNullsafeInt("Steuersatz", 0);		 
				}

                if (zeilentauschAktiv) {
                    // Rows at these two rates are moved onto a shared line with key figure 35 or
                    // 36 and 95 or 98 by column; the line numbers depend on the year's form.
                    if (satz == FiBuParameter.Steuersatz16 || satz == FiBuParameter.SteuersatzErmäßigt5) {
                        if (Jahr == 2020) {
                            if (ustzeile == 26 || ustzeile == 27) {
                                ustzeile = 28;
    
                                if (ustspalte == 1) {
                                    kennzahl = 35;
                                } else {
                                    kennzahl = 36;
                                }
                            }
    
                            if (ustzeile == 33 || ustzeile == 34) {
                                ustzeile = 35;
    
                                if (ustspalte == 1) {
                                    kennzahl = 95;
                                } else {
                                    kennzahl = 98;
                                }
                            }
                        } else if(Jahr >= 2021 && jahr <= 2024) {
                            if (ustzeile == 20 || ustzeile == 21) {
                                ustzeile = 22;
    
                                if (ustspalte == 1) {
                                    kennzahl = 35;
                                } else {
                                    kennzahl = 36;
                                }
                            }
    
                            if (ustzeile == 34 || ustzeile == 35) {
                                ustzeile = 36;
    
                                if (ustspalte == 1) {
                                    kennzahl = 95;
                                } else {
                                    kennzahl = 98;
                                }
                            }
                        } else if(Jahr >= 2025) {
                            if (ustzeile == 13 || ustzeile == 14) {
                                ustzeile = 15;
    
                                if (ustspalte == 1) {
                                    kennzahl = 35;
                                } else {
                                    kennzahl = 36;
                                }
                            }
    
                            if (ustzeile == 25 || ustzeile == 26) {
                                ustzeile = 27;
    
                                if (ustspalte == 1) {
                                    kennzahl = 95;
                                } else {
                                    kennzahl = 98;
                                }
                            }
                        }                        
                    }
                }

				// Column 1 holds whole-number amounts in a string column named "v" plus line plus
				// "x", e.g. "v22x".
				if (ustspalte == 1) {
					decimal betrag = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;

					// Wenn nicht der Report erstellt wird, und die Options -1 lautet, muss der Betrag auf den 
					// Gegenwert gesetzt werden, ansonsten steht die falsche Zahl auf der Steuererklärung.
					if (!this.isReport && zdt.GetInt32("options") == -1) {
						betrag = decimal.Negate(betrag);
					}

					DataColumn dc = null;

					if (!dt.Columns.Contains("v" + ustzeile.ToString() + "x")) {
						dc = dt.Columns.Add("v" + ustzeile.ToString() + "x", typeof(string));
					} else {
						dc = dt.Columns["v" + ustzeile.ToString() + "x"];
					}

					bool vorhanden = false;

					// Several source rows can land on one line, for example after a move or with
					// several rates, so amounts are added into the existing position.
					foreach (UStVoranmeldungpositionen pos in UstVAListPos) {
						if (pos.UStZeile == ustzeile && pos.UStSpalte == ustspalte) {
							pos.Betrag += betrag;
							bemessung2 = pos.Betrag;
							vorhanden = true;
							break;
						}
					}

					if (!vorhanden) {
						bemessung2 = betrag;
						UstVAListPos.Add(new UStVoranmeldungpositionen(ID, ustzeile, ustspalte, bemessung2, kennzahl,
						                                               zdt.GetInt32("options")));
					}

					// Shows the truncated running amount: 1234.99 gives "1234", -5.5 gives "-5",
					// and zero gives an empty cell.
					dr[dc] = bemessung2 == 0 ? "": Math.Truncate(bemessung2).ToString();
				} else if (ustspalte == 2) {

					// Options -1 or above mark ordinary tax rows; lower options mark total rows
					// handled in the else branch.
					if (zdt.GetInt32("options") >= -1) {
						decimal betrag = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;

						// Key figure 39 takes its amount from the credit set via Anrechnung, not
						// from postings.
						if (kennzahl == 39) {
							betrag = this.anrechnung;
						}

						if (!this.isReport && zdt.GetInt32("options") == -1) {
							betrag = decimal.Negate(betrag);
						}

						DataColumn dc1 = null;
						if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y1")) {
							dc1 = dt.Columns.Add("v" + ustzeile.ToString() + "y1", typeof(string));
						} else {
							dc1 = dt.Columns["v" + ustzeile.ToString() + "y1"];
						}

						DataColumn dc2 = null; // Nachkommastellen
						if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y2")) {
							dc2 = dt.Columns.Add("v" + ustzeile.ToString() + "y2", typeof(string));
						} else {
							dc2 = dt.Columns["v" + ustzeile.ToString() + "y2"];
						}

						if (ustzeile >= 43 && !bemessungerhöht) {

							DataColumn dc3 = null;
							if (!dt.Columns.Contains("carry1")) {
								dc3 = dt.Columns.Add("carry1", typeof(string));
							} else {
								dc3 = dt.Columns["carry1"];
							}

							DataColumn dc4 = null; // Nachkommastellen
							if (!dt.Columns.Contains("carry2")) {
								dc4 = dt.Columns.Add("carry2", typeof(string));
							} else {
								dc4 = dt.Columns["carry2"];
							}

							decimal diff3 = Decimal.Truncate(bemessungVorsteuer);
							decimal diff4 = (bemessungVorsteuer - diff3) * 100;

							if (diff4 < 0) {
								diff4 *= -1;
							}

							diff4 = Decimal.Truncate(diff4);

							dr[dc3] = diff3 == 0 ? "" : diff3.ToString();
							dr[dc4] = diff3 == 0 && diff4 == 0 ? "" : diff4.ToString("00");
							bemessungerhöht = true;
						}

						// bemessung collects amounts since the last total row; bemessungVorsteuer
						// keeps growing for the carry figure.
						bemessung += betrag;
						bemessungVorsteuer += betrag;

						bool vorhanden = false;
						foreach (UStVoranmeldungpositionen pos in UstVAListPos) {
							if (pos.UStZeile == ustzeile && pos.UStSpalte == ustspalte) {
								pos.Betrag += betrag;
								bemessung2 = pos.Betrag;
								vorhanden = true;
								break;
							}
						}

						if (!vorhanden) {
							UstVAListPos.Add(new UStVoranmeldungpositionen(ID, ustzeile, ustspalte, betrag, kennzahl, zdt.GetInt32("options")));
							bemessung2 = betrag;
						}
						{
							// Splits into whole and cent parts: 1234.567 gives "1234" and "56",
							// -12.345 gives "-12" and "34", and 0.05 gives "" and "05".
							decimal diff1 = Decimal.Truncate(bemessung2);
							decimal diff2 = (bemessung2 - diff1) * 100;

							if (diff2 < 0) {
								diff2 *= -1;
							}

							diff2 = Decimal.Truncate(diff2);

							dr[dc1] = diff1 == 0 ? "": diff1.ToString();
							dr[dc2] = diff1 == 0 && diff2 == 0 ? "" : diff2.ToString("00");
						}
					} else {
						//Ermitteln der zu zahlenden Steuern.
						if (this.isReport) {
							bemessungSteuer = zdt.GetDecimal("Summ");
						} else if (zdt.GetInt32("options") == -2) {
							// Options -2 adds the block since the last total and -3 subtracts it:
							// amounts 190 and 70 then -2 give 260; amount 50 then -3 gives 210.
							// Other values below -1 keep the running total.
							bemessungSteuer += bemessung;
						} else if (zdt.GetInt32("options") == -3) {
							bemessungSteuer -= bemessung;
						}

						// Each total row starts a new block, whatever its options.
						bemessung = 0;

						DataColumn dc1 = null;
						if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y1")) {
							dc1 = dt.Columns.Add("v" + ustzeile.ToString() + "y1", typeof(string));
						} else {
							dc1 = dt.Columns["v" + ustzeile.ToString() + "y1"];
						}

						DataColumn dc2 = null;
						if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y2")) {
							dc2 = dt.Columns.Add("v" + ustzeile.ToString() + "y2", typeof(string));
						} else {
							dc2 = dt.Columns["v" + ustzeile.ToString() + "y2"];
						}

						bool vorhanden = false;

						foreach (UStVoranmeldungpositionen k in UstVAListPos) {
							if (k.UStZeile == ustzeile && k.UStSpalte == ustspalte) {
								k.Betrag += bemessungSteuer;
								bemessung2 = k.Betrag;
								vorhanden = true;
								break;
							}
						}

						if (!vorhanden) {
							UstVAListPos.Add(new UStVoranmeldungpositionen(ID, ustzeile, ustspalte, bemessungSteuer, kennzahl, zdt.GetInt32("options")));
							bemessung2 = bemessungSteuer;
						}

						decimal diff1 = Decimal.Truncate(bemessung2);
						decimal diff2 = (bemessung2 - diff1) * 100;

						if (diff2 < 0) {
							diff2 *= -1;
						}

						diff2 = Decimal.Truncate(diff2);

						dr[dc1] = diff1 == Decimal.Zero ? "" : diff1.ToString();
						dr[dc2] = diff1 == Decimal.Zero && diff2 == Decimal.Zero ? "" : diff2.ToString("00");

						// The last total row processed becomes the payable amount.
						uStZahllast = bemessung2;
					}
				}

				zdt.Next();
			}

			// Recomputes key figures 37 and 50 for corrected returns from 2021 on; skipped when
			// loading.
			if (this.jahr >= 2021 && Berichtigt && !this.laden) {
				decimal ustMinus = 0;
				decimal vsMimus = 0;
				foreach (UStVoranmeldungpositionen v in this.UstVAListPos) {
					if (v.Kennzahl == 66 || v.Kennzahl == 63 || v.Kennzahl == 59) {
						ustMinus += v.Betrag;
					} else if (v.Kennzahl == 81 || v.Kennzahl == 86 || v.Kennzahl == 35 || v.Kennzahl == 77 || v.Kennzahl == 76) {
						vsMimus += v.Betrag;
					}
				}

				// Result is the predecessor's sum minus the current one, e.g. 500 minus 300 gives
				// 200; without a predecessor it is minus the current sum.
				ustMinustAbzüglich -= ustMinus;
				vsMinusabzüglich -= vsMimus;

				List<int> steuerwerte = new List<int>();
				// Finds accounts mapped to a key figure in the definitions of ustposJahr; the key
				// figure is appended for each of the two reads below.
				string sqlparms = "SELECT sachkontoid FROM sachkonto sk " +
					"LEFT JOIN ustvakontozuordnung uvk ON uvk.SkID = sk.sachkontoID " +
					"LEFT JOIN ustpositionen ustpos ON ustpos.UStID = uvk.UStID " +
					"WHERE sk.bUSTVA = 1 AND sk.SKRNummer = " + this.SKR.ID + " AND ustpos.Jahr = " + this.ustposJahr +
					" AND ustpos.eSKR = " + this.SKR.ID + " AND ustpos.eTyp = 0 AND ustpos.kennzahl = ";

                using (IDataReaderEx zdt1 = this.dbConn.getResultReaderEx(sqlparms + kz37)) {
                    while (zdt1.Read()) {
                        Int32 sachkontoid = zdt1.GetInt32("sachkontoid");
						steuerwerte.Add(sachkontoid);
					}
				}

				List<int> vorsteuerwerte = new List<int>();

                using (IDataReaderEx zdt2 = this.dbConn.getResultReaderEx(sqlparms + kz50)) {
					while (zdt2.Read()) {
						Int32 sachkontoid = zdt2.GetInt32("sachkontoid");
						vorsteuerwerte.Add(sachkontoid);
					}
                }

                // Runs only when accounts are mapped to key figure 50.
                if (vorsteuerwerte.Count > 0) {
					string konten = "";
					foreach (int konto in vorsteuerwerte) {
						konten += konto.ToString() + ",";
					}

					konten = konten.Substring(0, konten.Length - 1);

					string sqlQuery = "";

					// Sums credit minus debit per booking over follow-up lines on accounts with
					// KeineUmsatzbuchung, for bookings whose debit or credit account is mapped to
					// key figure 50, then adds those sums.
					sqlQuery = @"SELECT SUM(Summ) as Betrag FROM (SELECT SUM(bvfolge.fpUmsatzHaben - bvfolge.fpUmsatzSoll) AS Summ " +
									  "FROM buchung b";

					// Quarterly uses a left join and filters below; two- and four-month intervals
					// filter in the join; monthly filters by PeriodeID.
					if (this.intervall == Abrechnungsintervall.Vierteljährliche) {
						sqlQuery = sqlQuery + " LEFT JOIN buchungsperiode bp ON b.PeriodeID=bp.PeriodeID";
					} else if (this.intervall == Abrechnungsintervall.Zweimonatlich || this.intervall == Abrechnungsintervall.Viermonatlich) {
						sqlQuery = sqlQuery + " JOIN buchungsperiode bp ON b.PeriodeID=bp.PeriodeID AND bp.Monat IN (" + monatsliste + ") AND bp.Jahr=" + this.Jahr;
					}

					sqlQuery = sqlQuery +
							 " JOIN sachkonto skBemessung ON(b.KontoSollID = skBemessung.SachkontoID AND b.eKontoArtSoll = " + FiBuModul.Base.KontoArt.Sachkonto.ID + ") " +
							 "OR(b.KontoHabenID = skBemessung.SachkontoID AND b.eKontoArtHaben = " + FiBuModul.Base.KontoArt.Sachkonto.ID + ") " +
							 "JOIN buchungsvorgang bvfolge ON bvfolge.BuchungID = b.BuchungID JOIN sachkonto " +
							 "sksteuer ON bvfolge.KontoID = sksteuer.SachkontoID AND bvfolge.eKontoArtKonto = " +
							 FiBuModul.Base.KontoArt.Sachkonto.ID + " AND sksteuer.eFunktion = " + FiBuModul.Base.KontoFunktion.KeineUmsatzbuchung.ID +
							 " WHERE b.eHerkunft <> " + (int)Herkunft.Kasse + "";

					if (this.intervall == Abrechnungsintervall.Vierteljährliche) {
						sqlQuery = sqlQuery + " AND bp.jahr=" + this.Jahr + " AND bp.Quartal=" + this.Periode;
					} else if (this.intervall == Abrechnungsintervall.Monatliche) {
						sqlQuery = sqlQuery + " AND b.PeriodeID=" + this.buchungsperiode.ID;
					}
					sqlQuery = sqlQuery + " AND skBemessung.bUSTVA = 1 AND skBemessung.SKRNummer = " + this.SKR.ID + " AND skBemessung.sachkontoid IN (" + konten + ")";

					// Accounts mapped to key figure 37 are excluded from the follow-up lines.
					if (steuerwerte.Count > 0) {
						string steuer = "";
						foreach (int steu in steuerwerte) {
							steuer += steu.ToString() + ",";
						}

						steuer = steuer.Substring(0, steuer.Length - 1);
						sqlQuery = sqlQuery + " AND sksteuer.sachkontoid NOT IN (" + steuer + ") AND sksteuer.bUSTVA = 1 AND sksteuer.SKRNummer = " + this.SKR.ID;
					}

					sqlQuery += " GROUP BY bvfolge.buchungid) summe";

					IList liste = this.dbConn.getSingleColumn(sqlQuery);

					decimal subtr = 0;
					// A single non-null value is required; anything else leaves the deduction at
					// zero.
					if (liste != null && liste.Count == 1 && liste[0] != null) {
						subtr = Convert.ToDecimal(liste[0]);
					}

					// Ermitteln der Korrekturabzüge
					ustMinustAbzüglich += subtr;
				}

				// Adds the current key figure 37 amount, e.g. 200 plus a deduction of 50 plus 20
				// gives 270; a negative result is set to zero before it is stored.
				foreach (UStVoranmeldungpositionen pos in this.UstVAListPos) {
					if (pos.Kennzahl == kz37) {
						ustMinustAbzüglich += pos.Betrag; // Korrektur

						if (ustMinustAbzüglich < 0) {
							ustMinustAbzüglich = 0;
						}

						pos.Betrag = ustMinustAbzüglich;

						break;
					}
				}

				// The cells use the line recorded while scanning; if key figure 37 never appeared,
				// that line is 0, giving columns "v0y1" and "v0y2".
				DataColumn dc3 = null;
				if (!dt.Columns.Contains("v" + this.zeileKZ37.ToString() + "y1")) {
					dc3 = dt.Columns.Add("v" + this.zeileKZ37.ToString() + "y1", typeof(String));
				} else {
					dc3 = dt.Columns["v" + this.zeileKZ37.ToString() + "y1"];
				}

				DataColumn dc4 = null;

				if (!dt.Columns.Contains("v" + this.zeileKZ37.ToString() + "y2")) {
					dc4 = dt.Columns.Add("v" + this.zeileKZ37.ToString() + "y2", typeof(String));
				} else {
					dc4 = dt.Columns["v" + this.zeileKZ37.ToString() + "y2"];
				}

				decimal diff3 = Decimal.Truncate(ustMinustAbzüglich);
				decimal diff4 = (ustMinustAbzüglich - diff3) * 100;

				if (diff4 < 0) {
					diff4 *= -1;
				}

				diff4 = Decimal.Truncate(diff4);

				dr[dc3] = diff3 == 0 ? "" : diff3.ToString();
				dr[dc4] = diff3 == 0 && diff4 == 0 ? "" : diff4.ToString("00");

				// Same for key figure 50: earlier sum plus current amount, negative results become
				// zero, and the stored amount is truncated.
				foreach (UStVoranmeldungpositionen c in UstVAListPos) {
					if (c.Kennzahl == kz50) {
						vsMinusabzüglich += c.Betrag; // Gesamtsumme der Vorsteuer

						if (vsMinusabzüglich < 0) {
							vsMinusabzüglich = 0;
						}

						c.Betrag = Math.Truncate(vsMinusabzüglich);

						break;
					}
				}

				DataColumn dc5 = null;
				if (!dt.Columns.Contains("v" + this.zeileKZ50.ToString() + "x")) {
					dc5 = dt.Columns.Add("v" + this.zeileKZ50.ToString() + "x", typeof(String));
				} else {
					dc5 = dt.Columns["v" + this.zeileKZ50.ToString() + "x"];
				}

				dr[dc5] = vsMinusabzüglich == 0 ? "" : Math.Truncate(vsMinusabzüglich).ToString();
			}

			// Parameter columns come after the line columns, since those are added on the fly
			// while the rows are read.
			dcParamsJahr = dt.Columns.Add("Year", typeof(int));
			dcParamsTyp = dt.Columns.Add("Type", typeof(int));
			dcParamsPeriode = dt.Columns.Add("Period", typeof(int));
			dcParamsBerichtigung = dt.Columns.Add("Correction", typeof(int));
			dcParamsDokumenteangehangen = dt.Columns.Add("DocumentsAttached", typeof(int));
			dcParamsVerrechnung = dt.Columns.Add("Charging", typeof(int));
			dcParamsAnrechnung = dt.Columns.Add("Charges", typeof(decimal));
			dcParamsWiderruf = dt.Columns.Add("Revocation", typeof(int));
			dcParamsDatumWechselKleinerunternehmer = dt.Columns.Add("DateWechselKleinunternehmer", typeof(string));

			dcParamsSteuernummer = dt.Columns.Add("TaxNumber", typeof(string));
			dcParamsWirtschaftsID = dt.Columns.Add("WirtschaftsID", typeof(string));

			dcParamsAdrFinanzamtName = dt.Columns.Add("AdrFinanzamtName", typeof(string));
			dcParamsAdrFinanzamtStraße = dt.Columns.Add("AdrFinanzamtStreet", typeof(string));
			dcParamsAdrFinanzamtStadt = dt.Columns.Add("AdrFinanzamtCity", typeof(string));

			dcParamsAdrUnternehmenName1 = dt.Columns.Add("AdrCompanyName1", typeof(string));
			dcParamsAdrUnternehmenName2 = dt.Columns.Add("AdrCompanyName2", typeof(string));
			dcParamsAdrUnternehmenStraße = dt.Columns.Add("AdrCompanyStreet", typeof(string));
			dcParamsAdrUnternehmenStadt = dt.Columns.Add("AdrCompanyCity", typeof(string));
			dcParamsAdrUnternehmenTelefon = dt.Columns.Add("AdrCompanyPhone", typeof(string));
			dcParamsAdrUnternehmenEMail = dt.Columns.Add("AdrCompanyEMail", typeof(string));

			dcParamsDateTime = dt.Columns.Add("DateTime", typeof(string));

			dr[dcParamsJahr] = this.Jahr;
			// Quarterly returns are written as type 1; every other interval as its numeric value.
			dr[dcParamsTyp] = intervall.ID == Abrechnungsintervall.Vierteljährliche.ID ? 1 : (int)intervall;
			dr[dcParamsPeriode] = this.periode;
			dr[dcParamsAnrechnung] = this.anrechnung;
			dr[dcParamsVerrechnung] = this.verrechnung ? 1 : 0;
			dr[dcParamsWiderruf] = this.widerruf ? 1 : 0;
			dr[dcParamsBerichtigung] = this.Berichtigt ? 1 : 0;
			// Company, tax office and address data come from the current client and tax office
			// setup, not from this return.
			dr[dcParamsSteuernummer] = Mandant.Current.SteuerNr;
			dr[dcParamsWirtschaftsID] = Mandant.Current.Wirtschafts_ID;
			dr[dcParamsDokumenteangehangen] = this.belegeEingereicht ? 1 : 0;
			dr[dcParamsAdrFinanzamtName] = "Finanzamt " + ElsterEinrichtung.Finanzamt();
			dr[dcParamsAdrFinanzamtStraße] = ElsterEinrichtung.FinanzamtAdresse1();
			dr[dcParamsAdrFinanzamtStadt] = ElsterEinrichtung.FinanzamtAdresse2();
			dr[dcParamsAdrUnternehmenName1] = Mandant.Current.Firma1;
			dr[dcParamsAdrUnternehmenName2] = Mandant.Current.Firma2;
			dr[dcParamsAdrUnternehmenStraße] = Mandant.Current.Anschrift.Straße;
			dr[dcParamsAdrUnternehmenStadt] = Mandant.Current.Anschrift.Plz + " " + Mandant.Current.Anschrift.Ort;
			dr[dcParamsAdrUnternehmenTelefon] = "Tel.: " + Mandant.Current.Telefon;
			dr[dcParamsAdrUnternehmenEMail] = "eMail: " + Mandant.Current.Email;
			dr[dcParamsDateTime] = this.DatumUStVAAbschluss.Datum.ToShortDateString();
			// Empty when no date is set.
			dr[dcParamsDatumWechselKleinerunternehmer] = this.DatumWechselKleinunternehmer == null ? "":
				this.DatumWechselKleinunternehmer.Datum.ToShortDateString();

			dt.Rows.Add(dr);
			dataSet.Tables.Add(dt);
			// Only from here on can UStZahllast and Save be used.
			gesamtbetragKalkuliert = true; // umsatzsteuerzahllast errechnet!!
		}

		/// <summary>
		/// Rebuilds the Colombian withholding-tax form from query, which must already be built;
		/// cells are decimal, not split into whole and cent parts.
		/// </summary>
		private void initialisierenKolumbianischQSt() {
			ZephirDataTable zdt = new ZephirDataTable(dbConn, query);
			// The payable total is summed afresh on each rebuild.
			uStZahllast = 0;
			// Its result is not used; the rebuild goes on regardless.
			UStVerprobung(zdt);
			UstVAListPos.Clear();

			dataSet = new DataSet("qst");
			DataTable dt = new DataTable("qst");
			DataRow dr = dt.NewRow();

			// Bemessungsgrundlage
			decimal bemessung = 0;

			zdt.First();

			while (!zdt.EOF) {
				int ustzeile = zdt.GetInt32("ustzeile");
				int ustspalte = zdt.GetInt32("ustspalte");

				// Column 1 amounts are taken as absolute values, so credit and debit sides both
				// count as positive.
				if (ustspalte == 1) {
					decimal betrag = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;
					betrag = Math.Abs(betrag);

					DataColumn dc = null;

					if (!dt.Columns.Contains("v" + ustzeile.ToString() + "x")) {
						dc = dt.Columns.Add("v" + ustzeile.ToString() + "x", typeof(decimal));
					} else {
						dc = dt.Columns["v" + ustzeile.ToString() + "x"];
					}

					bool vorhanden = false;

					foreach (UStVoranmeldungpositionen pos in UstVAListPos) {
						if (pos.UStZeile == ustzeile && pos.UStSpalte == ustspalte) {
							pos.Betrag += betrag;
							bemessung = pos.Betrag;
							vorhanden = true;
							break;
						}
					}

					if (!vorhanden) {
						UstVAListPos.Add(new UStVoranmeldungpositionen(ID, ustzeile, ustspalte, betrag, zdt.GetInt32("kennzahl"),
						                                               zdt.GetInt32("options")));
						bemessung = betrag;
					}

					dr[dc] = Math.Truncate(bemessung);
				} else if (ustspalte == 2) {
					decimal betrag = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;
					betrag = Math.Abs(betrag);

					int kennzahl = zdt.GetInt32("kennzahl");

					// Key figures 75 and 79 reduce the payable amount and all others raise it,
					// using the untruncated absolute amount.
					if (kennzahl == 75 || kennzahl == 79) {
						uStZahllast -= betrag;
					} else {
						uStZahllast += betrag;
					}

					DataColumn dc = null;

					if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y")) {
						dc = dt.Columns.Add("v" + ustzeile.ToString() + "y", typeof(decimal));
					} else {
						dc = dt.Columns["v" + ustzeile.ToString() + "y"];
					}

					// The position stores the truncated amount, so the saved figures can differ
					// from uStZahllast by the cut-off fractions.
					decimal trun = Math.Truncate(betrag);
					bool vorhanden = false;
					foreach (UStVoranmeldungpositionen pos in UstVAListPos) {
						if (pos.UStZeile == ustzeile && pos.UStSpalte == ustspalte) {
							pos.Betrag += trun;
							bemessung = pos.Betrag;
							vorhanden = true;
							break;
						}
					}

					if (!vorhanden) {
						UstVAListPos.Add(new UStVoranmeldungpositionen(ID, ustzeile, ustspalte, trun, zdt.GetInt32("kennzahl"),
						                                               zdt.GetInt32("options")));
						bemessung = trun;
					}

					dr[dc] = bemessung;
				}

				zdt.Next();
			}

			dcParamsJahr = dt.Columns.Add("Year", typeof(int));
			dcParamsPeriode = dt.Columns.Add("Period", typeof(int));
			dcParamsSteuernummer = dt.Columns.Add("TaxNumber", typeof(string));
			dcParamsAdrUnternehmenName1 = dt.Columns.Add("AdrCompanyName1", typeof(string));
			dcParamsAdrUnternehmenName2 = dt.Columns.Add("AdrCompanyName2", typeof(string));
			dcParamsBerichtigung = dt.Columns.Add("Correction", typeof(int));
			dcParamsBuFaNr = dt.Columns.Add("BUFANr", typeof(int));
			dcParamsWirtschaftstätigkeit = dt.Columns.Add("Wirtschaftstaetigkeit", typeof(int));


			dr[dcParamsJahr] = this.Jahr;
			// Period is written with a leading "0", e.g. 3 gives "03".
			dr[dcParamsPeriode] = "0" + this.periode.ToString();
			dr[dcParamsSteuernummer] = Mandant.Current.UST_ID_OhneSonderzeichen;
			dr[dcParamsAdrUnternehmenName1] = Mandant.Current.Firma1;
			dr[dcParamsAdrUnternehmenName2] = Mandant.Current.Firma2;
			dr[dcParamsBerichtigung] = this.Berichtigungsart.ID;
			dr[dcParamsBuFaNr] = Mandant.Current.BUFA_Nr;
			dr[dcParamsWirtschaftstätigkeit] = Mandant.Current.Wirtschaftstätigkeit;

			dt.Rows.Add(dr);
			dataSet.Tables.Add(dt);
			gesamtbetragKalkuliert = true; // umsatzsteuerzahllast errechnet!!
        }

        /// <summary>
        /// Rebuilds the Colombian VAT form: reads query, totals groups of key figures in row order,
        /// and derives the payable amount and the credit carried forward.
        /// </summary>
        private void initialisierenKolumbianischUSt()
        {
            ZephirDataTable zdt = new ZephirDataTable(dbConn, query);
            UStVerprobung(zdt);
            UstVAListPos.Clear();

            dataSet = new DataSet("iva");
            DataTable dt = new DataTable("iva");
            DataRow dr = dt.NewRow();

            decimal d = 0.0m;
            decimal k = 0.0m;
            decimal i = 0.0m;
            decimal t = 0.0m;
            decimal v = 0.0m;
            decimal df = 0.0m;
            decimal mcf = 0.0m;
            decimal ecf = 0.0m;
            decimal cf = 0.0m;
            decimal cr = 0.0m;
            decimal sct = 0.0m;
            decimal ect = 0.0m;
            decimal sc = 0.0m;
            decimal ip = 0.0m;

            DataColumn creditoAnterior;

            decimal erg = 0.0m;
            int za = 0;
            int sa = 0;
            int kza = 0;

            int options = 0;

            decimal e = 0.0m;

            // Checks whether any return of kind 1 exists yet; the answer decides where the opening
            // credit comes from.
            bool geseh = fibuParameter.ExistierenKeineUStVAs(1);

            // For the first return, the opening credit is the amount configured in the parameters.
            if (fibuParameter.Vorsteuervortrag && geseh) {
                e = fibuParameter.VorsteuervortragBetrag;
            }

            // Later returns take the stored carry-forward of the newest VAT return of the previous
            // period; period 1 wraps into the previous year, e.g. monthly 1 of a year becomes
            // period 12 of the year before.
            if (fibuParameter.Vorsteuervortrag && !geseh) {
                int vperiode = Periode - 1;
                int vjahr = this.Jahr;
                if (vperiode <= 0) {
                    if (Intervall.ID == Abrechnungsintervall.Jährliche.ID) {
                        vperiode = 1;
                    } else if (Intervall.ID == Abrechnungsintervall.Monatliche.ID) {
                        vperiode = 12;
                    } else if (Intervall.ID == Abrechnungsintervall.Viermonatlich.ID) {
                        vperiode = 3;
                    } else if (Intervall.ID == Abrechnungsintervall.Vierteljährliche.ID) {
                        vperiode = 4;
                    } else if (Intervall.ID == Abrechnungsintervall.Zweimonatlich.ID) {
                        vperiode = 6;
                    }

                    vjahr--;
                }

                string sqlvorsteuer = "SELECT fpVorsteuervortrag FROM ustva WHERE Periode = " + vperiode.ToString() + " AND jahr = " + vjahr.ToString() +
                    " AND  eSteuerart = " + UStVoranmeldungSteuerart.Umsatzsteuer.ID + " ORDER BY ustvaid DESC LIMIT 1";

                IList vst = this.dbConn.getSingleColumn(sqlvorsteuer);
                if (vst != null && vst.Count > 0) {
                    e += Convert.ToDecimal(vst[0]);
                }
            }

            zdt.First();

            while (!zdt.EOF) {
                int ustzeile = zdt.GetInt32("ustzeile");
                int ustspalte = zdt.GetInt32("ustspalte");
                int kennzahl = zdt.GetInt32("kennzahl");
                decimal betrag;

                if (ustspalte == 1) {
                    betrag = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;

                    // These key figure ranges are made positive in column 1.
                    if ((kennzahl >= 43 && kennzahl <= 56) || kennzahl == 83 || (kennzahl >= 27 && kennzahl <= 42)) {
                        betrag = Math.Abs(betrag);
                    }

                    DataColumn dc;
                    if (!dt.Columns.Contains("v" + ustzeile.ToString() + "x")) {
                        dc = dt.Columns.Add("v" + ustzeile.ToString() + "x", typeof(decimal));
                    } else {
                        dc = dt.Columns["v" + ustzeile.ToString() + "x"];
                    }

                    bool vorhanden = false;
                    foreach (UStVoranmeldungpositionen pos in UstVAListPos) {
                        if (pos.UStZeile == ustzeile && pos.UStSpalte == ustspalte) {
                            pos.Betrag += betrag;
                            erg = pos.Betrag;
                            vorhanden = true;
                            break;
                        }
                    }

                    if (!vorhanden) {
                        UstVAListPos.Add(new UStVoranmeldungpositionen(ID, ustzeile, ustspalte, betrag, kennzahl, zdt.GetInt32("options")));
                        erg = betrag;
                    }

                    dr[dc] = Math.Truncate(erg);

                    // Iva
                    if (kennzahl == 27 || kennzahl == 28 || kennzahl == 29 || kennzahl == 30 || kennzahl == 31 || kennzahl == 32 || kennzahl == 33 || kennzahl == 34 || kennzahl == 35 || kennzahl == 36 || kennzahl == 37 || kennzahl == 38 || kennzahl == 39) {
                        // Totals by row order: d sums key figures 27 to 39, k is d minus key
                        // figure 41, i sums 43 to 53, t is i minus key figure 55, and v sums 57 to
                        // 60.
                        d += erg;
                    } else if (kennzahl == 41) {
                        k = d - erg;
                    } else if (kennzahl == 43 || kennzahl == 44 || kennzahl == 45 || kennzahl == 46 || kennzahl == 47 || kennzahl == 48 || kennzahl == 49 || kennzahl == 50 || kennzahl == 51 || kennzahl == 52 || kennzahl == 53) {
                        i += erg;
                    } else if (kennzahl == 55) {
                        t = i - erg;
                    } else if (kennzahl == 57 || kennzahl == 58 || kennzahl == 59 || kennzahl == 60) {
                        v += erg;
                    }
                } else if (ustspalte == 2) {
                    // Key figure 82 is added to the opening credit e, and the cell shows that
                    // total; its line, column and options are kept for the position appended after
                    // the loop.
                    if (kennzahl == 82) {
                        // Anrechnung beim Bilden des neuen Vortrags.
                        za = ustzeile;
                        sa = ustspalte;
                        kza = kennzahl;

                        DataColumn dc;
                        if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y")) {
                            dc = dt.Columns.Add("v" + ustzeile.ToString() + "y", typeof(decimal));
                        } else {
                            dc = dt.Columns["v" + ustzeile.ToString() + "y"];
                        }

                        betrag = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;
                        // Amounts are rounded to three places and then truncated to whole units.
                        betrag = WindowsControlLibrary.Misc.FMath.Round(betrag, 3);

                        decimal thetrunreal = Math.Truncate(betrag);

                        bool vorhanden = false;
                        foreach (UStVoranmeldungpositionen pos in UstVAListPos) {
                            if (pos.UStZeile == ustzeile && pos.UStSpalte == ustspalte) {
                                pos.Betrag += thetrunreal;
                                erg = pos.Betrag;
                                vorhanden = true;
                                break;
                            }
                        }

                        if (!vorhanden) {
                            erg = thetrunreal;
                        }

                        e += erg;
                        creditoAnterior = dc;
                        dr[dc] = e;

                        options = zdt.GetInt32("options");
                    } else {
                        betrag = !zdt.IsDBNull("Summ") ? zdt.GetDecimal("Summ") : 0.0m;
                        betrag = WindowsControlLibrary.Misc.FMath.Round(betrag, 3);

                        // These key figure ranges are made positive in column 2.
                        if ((kennzahl >= 43 && kennzahl <= 56) || kennzahl == 83 || (kennzahl >= 61 && kennzahl <= 74)) {
                            betrag = Math.Abs(betrag);
                        }

                        DataColumn dc;

                        if (!dt.Columns.Contains("v" + ustzeile.ToString() + "y")) {
                            dc = dt.Columns.Add("v" + ustzeile.ToString() + "y", typeof(decimal));
                        } else {
                            dc = dt.Columns["v" + ustzeile.ToString() + "y"];
                        }

                        decimal betrunc = Math.Truncate(betrag);
                        bool vorhanden = false;
                        foreach (UStVoranmeldungpositionen pos in UstVAListPos) {
                            if (pos.UStZeile == ustzeile && pos.UStSpalte == ustspalte) {
                                pos.Betrag += betrunc;
                                erg = pos.Betrag;
                                vorhanden = true;
                                break;
                            }
                        }

                        if (!vorhanden) {
                            UstVAListPos.Add(new UStVoranmeldungpositionen(ID, ustzeile, ustspalte, betrunc, kennzahl, zdt.GetInt32("options")));
                            erg = betrunc;
                        }

                        dr[dc] = erg;

                        // The chain needs rows ordered by line: v adds key figures 61 to 64, df
                        // sums 66 to 74, and mcf sums 76 and 77 before key figure 78 is met.
                        if (kennzahl == 61 || kennzahl == 62 || kennzahl == 63 || kennzahl == 64) {
                            v += erg;
                        } else if (kennzahl == 66 || kennzahl == 67 || kennzahl == 68 || kennzahl == 69 || kennzahl == 70 || kennzahl == 71 || kennzahl == 72 || kennzahl == 73 || kennzahl == 74) {
                            df += erg;
                        } else if (kennzahl == 76 || kennzahl == 77) {
                            mcf += erg;
                        } else if (kennzahl == 78) {
                            // With v 1000, df 200, mcf 100 and key figure 78 at 50, mcf becomes
                            // 250, ecf 750 and cf stays zero.
                            mcf += df;
                            mcf -= erg;

                            if (v - mcf > 0) {
                                ecf = v - mcf;
                            }

                            if (mcf - v > 0) {
                                cf = mcf - v;
                            }
                        } else if (kennzahl == 83) {
                            // With ecf 750, e 100 and key figure 83 at 30, sct is 620 and cr keeps
                            // 30.
                            if (ecf - cf - e - erg > 0) {
                                sct = ecf - cf - e - erg;
                            }

                            cr = erg;
                        } else if (kennzahl == 85) {
                            // Continuing, key figure 85 at 10 gives ect 630, and sc stays zero
                            // because its difference is negative.
                            if (ecf - cf - e - cr + erg > 0) {
                                ect = ecf - cf - e - cr + erg;
                            }

                            if (cf + e + cr - ecf - erg > 0) {
                                sc = cf + e + cr - ecf - erg;
                            }
                        } else if (kennzahl == 88) {
                            // The remaining credit after key figure 88 becomes the carry-forward
                            // ip.
                            ip = sc - erg;
                        }
                    }
                }

                zdt.Next();
            }

            UstVAListPos.Add(new UStVoranmeldungpositionen(ID, za, sa, e, kza, options));

            // Payable amount is ect plus sc; in the example above 630.
            uStZahllast = ect + sc;
            dcParamsJahr = dt.Columns.Add("Year", typeof(int));
            dcParamsPeriode = dt.Columns.Add("Period", typeof(int));
            dcParamsSteuernummer = dt.Columns.Add("TaxNumber", typeof(string));
            dcParamsAdrUnternehmenName1 = dt.Columns.Add("AdrCompanyName1", typeof(string));
            dcParamsAdrUnternehmenName2 = dt.Columns.Add("AdrCompanyName2", typeof(string));
            dcParamsTyp = dt.Columns.Add("Type", typeof(int));
            dcParamsBerichtigung = dt.Columns.Add("Correction", typeof(int));
            dcParamsBuFaNr = dt.Columns.Add("BUFANr", typeof(int));

            // Derived totals get their own decimal columns, e.g. KZ40 holds d and KZ91 holds ip.
            DataColumn kz40 = dt.Columns.Add("KZ40", typeof(decimal));
            DataColumn kz42 = dt.Columns.Add("KZ42", typeof(decimal));
            DataColumn kz54 = dt.Columns.Add("KZ54", typeof(decimal));
            DataColumn kz56 = dt.Columns.Add("KZ56", typeof(decimal));
            DataColumn kz65 = dt.Columns.Add("KZ65", typeof(decimal));
            DataColumn kz75 = dt.Columns.Add("KZ75", typeof(decimal));
            DataColumn kz79 = dt.Columns.Add("KZ79", typeof(decimal));
            DataColumn kz80 = dt.Columns.Add("KZ80", typeof(decimal));
            DataColumn kz81 = dt.Columns.Add("KZ81", typeof(decimal));
            DataColumn kz84 = dt.Columns.Add("KZ84", typeof(decimal));
            DataColumn kz86 = dt.Columns.Add("KZ86", typeof(decimal));
            DataColumn kz87 = dt.Columns.Add("KZ87", typeof(decimal));
            DataColumn kz91 = dt.Columns.Add("KZ91", typeof(decimal));

            dr[dcParamsJahr] = this.Jahr;
            dr[dcParamsPeriode] = "0" + this.periode.ToString();
            dr[dcParamsSteuernummer] = Mandant.Current.UST_ID_OhneSonderzeichen;
            dr[dcParamsAdrUnternehmenName1] = Mandant.Current.Firma1;
            dr[dcParamsAdrUnternehmenName2] = Mandant.Current.Firma2;
            dr[dcParamsTyp] = (int)this.intervall;
            dr[dcParamsBerichtigung] = this.Berichtigungsart.ID;
            dr[dcParamsBuFaNr] = Mandant.Current.BUFA_Nr;
            dr[kz40] = d;
            dr[kz42] = k;
            dr[kz54] = i;
            dr[kz56] = t;
            dr[kz65] = v;
            dr[kz75] = df;
            dr[kz79] = mcf;
            dr[kz80] = ecf;
            dr[kz81] = cf;
            dr[kz84] = sct;
            dr[kz86] = ect;
            dr[kz87] = sc;
            dr[kz91] = ip;

            dt.Rows.Add(dr);
            dataSet.Tables.Add(dt);
            gesamtbetragKalkuliert = true; // umsatzsteuerzahllast errechnet!!

            // The carry-forward is stored only when the option is on, so the next period can read
            // it.
            if (fibuParameter.Vorsteuervortrag) {
                Vorsteuervortrag = ip;
            }
        }

        /// <summary>
        /// Picks the mapping table and the type fragment from Art and Intervall; any other Art
        /// leaves both unset, and initialisierenDeutschUSt then skips the posting queries.
        /// </summary>
        private void Metadateninitialisieren() {
			if (this.Art == UStVoranmeldungSteuerart.Umsatzsteuer) { // UmsatzSteuer
				tabellenart = "ustvakontozuordnung";
				// Yearly VAT returns use definition types 1 to 3; all other VAT returns use type
				// 0.
				if (this.intervall == Abrechnungsintervall.Jährliche) {
					typ = " BETWEEN 1 AND 3 ";
				} else {
                    typ = "= 0";
                }
			} else if (this.Art == UStVoranmeldungSteuerart.Quellensteuer) { // Quellensteuer
				// Withholding tax uses definition type 4 whatever the interval.
				tabellenart = "qstkontozuordnung";
				typ = "= " + 4;
			}
		}

		/// <summary>
		/// Reads UStZahllast first, so it throws before writing when no form was computed; then
		/// updates the header row and inserts the positions.
		/// </summary>
		public void Save() {
			dbConn.UpdateValues("ustva", "UStVAID=" + this.uStVAID.ToString(), new Parameter("fpUStZahllast", UStZahllast),
			                    new Parameter("fpAnrechnung", Anrechnung), new Parameter("fpVorsteuervortrag", Vorsteuervortrag),
			                    new Parameter("dateDatum", DatumUStVAAbschluss), new Parameter("dateGesendet", DatumUStVAGesendet),
			                    new Parameter("datekleinunternehmerwechsel", DatumWechselKleinunternehmer), new Parameter("periode", Periode), new Parameter("Jahr", Jahr),
			                    new Parameter("eSteuerart", Art), new Parameter("eTyp", Intervall), new Parameter("bBerichtigt", Berichtigungsart.ID),
			                    new Parameter("bWiderrufEinzugerm", Widerruf), new Parameter("bVerrechngErstattgsbetrag", Verrechnung),
			                    new Parameter("bGemeldet", Gemeldet), new Parameter("bBerichtigteGemeldet", BerichtigteGemeldet),
			                    new Parameter("bBelegeEingereicht", BelegeEingereicht), new Parameter("eSKR", skr.ID));

			// Only inserts; rows already in ustvapositionen for this key stay unless
			// UstVAListPosLöschen ran before.
			foreach (UStVoranmeldungpositionen ustvapos in UstVAListPos) {
				dbConn.InsertValues_ID("ustvapositionen", new Parameter("UStVAID", this.uStVAID),
				                                  new Parameter("fpBetrag", ustvapos.Betrag), new Parameter("Kennzahl", ustvapos.Kennzahl), new Parameter("UStZeile", ustvapos.UStZeile), new Parameter("UStSpalte", ustvapos.UStSpalte));
			}
			modified = false;
			isNew = false;
		}

		public void SetModified() {
			modified = true;
		}

		/// <summary>
		/// Removes all stored positions of this return in one statement; the in-memory list is left
		/// as it is.
		/// </summary>
		public void UstVAListPosLöschen() {
			dbConn.nonquery("DELETE FROM ustvapositionen WHERE UStVAID=" + uStVAID.ToString());
		}

		/// <summary>
		/// Turns a period index into a comma list of months for an IN clause; other intervals give
		/// an empty string.
		/// </summary>
		public static string Monatsliste(Abrechnungsintervall Intervall, int Periode) {
			string ret = "";

			if (Intervall == Abrechnungsintervall.Zweimonatlich) {
				if (Periode == 1) {
					ret += "1,2";
				} else if (Periode == 2) {
					ret = "3,4";
				} else if (Periode == 3) {
					ret = "5,6";
				} else if (Periode == 4) {
					ret += "7,8";
				} else if (Periode == 5) {
					ret = "9,10";
				} else if (Periode == 6) {
					ret = "11,12";
				} else {
					// Any two-monthly period outside 1 to 6 falls back to "11,12".
					ret = "11,12";
				}
			} else if (Intervall == Abrechnungsintervall.Viermonatlich) {
				if (Periode == 1) {
					ret += "1,2,3,4";
				} else if (Periode == 2) {
					ret = "5,6,7,8";
				} else if (Periode == 3) {
					ret = "9,10,11,12";
				} else {
					// Any four-monthly period outside 1 to 3 falls back to "9,10,11,12".
					ret = "9,10,11,12";
				}
			}

			return ret;
		}

		public static string VerprobungsLog = "";

		public static bool UStVerprobung(ZephirDataTable ZDT) {
			VerprobungsLog = "";
			return true;
		}

		/// <summary>
		/// Selects which bookings Abfragebauen counts; initialisierenDeutschUSt runs all four and
		/// merges the last three into the normal result.
		/// </summary>
		private enum Buchungsmodus : int {
			normal = 0,
			/// <summary>
			/// Counts bookings paid by a payment booking that refers to them by OPBuchungID,
			/// filtered by the payment's period.
			/// </summary>
			PRoderABR = 1,
			/// <summary>
			/// Counts bookings reached through EUBuchungID whose open-item payment has a ZahlungID.
			/// </summary>
			EUvonPRoderABR1 = 2,
			/// <summary>
			/// Counts bookings that a payment with a ZahlungID refers to directly through
			/// EUBuchungID.
			/// </summary>
			EUvonPRoderABR2 = 3,
		}
	}
}
