/*
 * Models a recurring contract stored in the vertraege table that drives two linked documents: a
 * template document whose positions are copied every period, and a main document that collects,
 * for each period, one period text position plus the copied positions. NächstePeriodeAktivieren
 * stamps the next due date, copies the template into the main document and clears the pending
 * flag. PeriodeAbschließen optionally converts the main document into the target document type,
 * advances the period counter and computes the following due date, then sets activation pending
 * again. Every Save first runs PlausiCheck, which renumbers the VertragsPeriode of all main
 * document positions through UpdateVertragsPerioden. Texts in the contract's language are built by
 * switching Sprachtools' language temporarily and resetting it to null in finally blocks.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten.Benutzer;
using FiBuModul.Base;
using Mgmt.Kalender;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verträge;
using WindowsControlLibrary;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;

using WaWi.Belege.WaWiEinrichtung;

namespace WaWi.Belege.Verträge
{
	/// <summary>
	/// Instances come from three public constructors. One loads an existing row by ID and creates
	/// its row locker. One copies another contract, taking a new number, resetting the period and
	/// duplicating the template document. One starts a new contract for the purchase or sales area.
	/// Editing a saved contract requires the row lock obtained through QueryEditmode.
	/// </summary>
	public class Vertrag : ILockableDatensatz2
	{
	#region Felder
		#region privat
		/// <summary>
		/// When true, the first due date is the start date itself instead of one period later minus
		/// a day (see NächstenTerminBerechnen).
		/// </summary>
		private bool          belegeAmPeriodenanfangErstellen;
		private bool		         aktiv = true;
		/// <summary>
		/// True while the current period still has to be activated. The public property also
		/// requires aktiv. PeriodeAbschließen sets it back to true after each closed period.
		/// </summary>
		private bool                 aktivierungAusstehend = true;
		/// <summary>
		/// Number of closed periods. Copies start at 0 and PeriodeAbschließen increments it. What
		/// gets persisted is AktuellePeriodennummer, which adds aktPeriodeOfs.
		/// </summary>
		private int			         aktPeriode;
		private int			         aktPeriode_Backup = -1;
		/// <summary>
		/// Temporary offset of 1 while a period is being activated or converted, so that new
		/// positions and checks refer to the upcoming period. It is reset to 0 in finally blocks,
		/// after closing a period and at the start of Save.
		/// </summary>
		private int			         aktPeriodeOfs;
		/// <summary>
		/// Days before NächsterTermin on which the reminder falls. Up to 30 they are counted as
		/// workdays, above 30 as calendar days.
		/// </summary>
		private int           anzTageVorherErinnern;
		private int			         bearbeiterID;
		/// <summary>
		/// Stays -1 unless Load finds a SpracheID column. Save writes SpracheID only when this is
		/// above -1, so contracts that were never loaded are inserted without it.
		/// </summary>
		private int			         dbSpracheID = -1;
		/// <summary>
		/// Stays invalid until HauptbelegErstellen records the new document's ID after its
		/// transaction commits. HauptBelegErzeugt tests this field.
		/// </summary>
		private int			         hauptBelegID;
		private int			         id;
		/// <summary>
		/// Multiplier for periodenTyp, for example 3 with Monatlich means a quarter. The setter
		/// rejects values of zero or below.
		/// </summary>
		private int			         periodenDauer = 1;
		private int			         spracheID = 1;
		private int           vorlageBelegID;
		private string      bezeichnung;
		private string      infoText;
		private string		    notizen = "";
		private string      vertragsnummer = "";
		private string		    zusatzText;
		private User		    bearbeiter;
		private BelegBase     hauptBeleg;
		private BelegBase     vorlageBeleg;
		private bool		    deleted;
		/// <summary>
		/// True only inside Save, so that the document creators (which refuse unsaved contracts)
		/// may run while Save reads VorlageBeleg and HauptBeleg for its parameters.
		/// </summary>
		private bool          isSaving;
		private bool				  modified;
		private BelegController belegController;
		private DateTime			  endeDatum;
		private DateTime			  kündbarAb;
		private DateTime		    startDatum;
		private DbConnection    dbConn;
		private FiBuModul.Base.WaWiBereich bereich;
		/// <summary>
		/// Supplies the number for new and copied contracts. Save hands the number back to it on
		/// the first insert.
		/// </summary>
		private LaufnummerAlpha lfdnr;
		private PeriodenTyp		periodenTyp = PeriodenTyp.Monatlich;
		private Sprache			   sprache;
		/// <summary>
		/// Marker, DateVonMarker and DateBisMarker are translated placeholders set by Post_Init.
		/// infoText holds DateVonMarker + Marker + DateBisMarker, and PositionsInfoRtfTextErstellen
		/// replaces these with the period's dates.
		/// </summary>
		public string Marker;
		public string DateVonMarker;
		public string DateBisMarker;
		/// <summary>
		/// Start of the previous period; set from nächsterTermin when a period is closed.
		/// </summary>
		private ZephirDate letzterTermin;
		/// <summary>
		/// Start of the current or next period. It is null once the contract has run past
		/// EndeDatum, which makes aktiv false.
		/// </summary>
		private ZephirDate nächsterTermin;
    private BestellungTextPosition erstellterWartungstext = null;
		private List<UserSichtbarkeiten> sichtbarkeiten = new List<UserSichtbarkeiten>();
		/// <summary>
		/// Null for new contracts until their first Save creates and locks it. Members that
		/// dereference it directly (CheckEditmode, RowLockerToken, SetRowLockerToken) therefore
		/// need a saved contract.
		/// </summary>
		private DataRowLocker2 rowLocker = null;
		private Token  token = null;
		/// <summary>
		/// BelegTyp.Unknown means no conversion at period end. Save requires it to be Unknown
		/// exactly when nurOffenePosten is set.
		/// </summary>
		private BelegTyp zielBelegTyp;

    /// <summary>
    /// When non-null, GetVertragFromHauptBeleg takes a contract from this dictionary before falling
    /// back to loading it from the database.
    /// </summary>
    internal static Dictionary<int, Vertrag> dictVerträgeCache = null;
		#endregion
	#endregion
	#region Regexes
		/// <summary>
		/// Matches whitespace followed by a day.month.year date with an optional leading digit for
		/// day and month and a four-digit year beginning with 1 or 2. The leading whitespace is
		/// part of the match, so a date at the very start of a line is not found. Callers accept a
		/// line only when it has exactly two matches, read as from and to.
		/// </summary>
		public  static readonly Regex regexDateDE = new Regex("\\s+[0-3]{0,1}\\d[.][0-1]{0,1}\\d[.][1-2]\\d{3}", RegexOptions.Compiled);
		/// <summary>
		/// Year-first form with '-', ',' or '/' as separators, also requiring leading whitespace.
		/// </summary>
		public  static readonly Regex regexDateEN = new Regex("\\s+[1-2]\\d{3}[-,/][0-1]{0,1}\\d[-,/][0-3]{0,1}\\d", RegexOptions.Compiled);
	#endregion
	#region Locker
		/// <summary>
		/// IDs of contracts currently inside PlausiCheck. The list is shared by all instances and
		/// guarded by locking on itself, so a second check of the same ID returns early instead of
		/// running twice.
		/// </summary>
		private static List<int> locker = new List<int>();
	#endregion
	#region CTOR
		/// <summary>
		/// Shared setup: rejects a null token or controller, takes the current connection and
		/// tenant language, then runs Post_Init with IsNew evaluated before any id is assigned.
		/// That step sets the default name and info text, which Load and the copy constructor later
		/// overwrite, and drops the cached Sprache.
		/// </summary>
		private Vertrag(BelegController Belegcontroller, Token Token) : base()
		{
			token = Token ?? throw new ArgumentNullException("Token");
			belegController = Belegcontroller ?? throw new ArgumentNullException("BelegController");
			dbConn = DatabaseLibrary.DbConnection.Current;
			// Aktuelle Sprache holen
			spracheID = Mandant.Current.MandantenspracheID;
			this.Post_Init(false,this.IsNew);
		}
		/// <summary>
		/// The row locker is created before Load because it is keyed by the ID set just above.
		/// </summary>
		public Vertrag(int ID, BelegController Belegcontroller, Token Token) : this(Belegcontroller, Token)
		{
			id = ID;
			rowLocker = this.CreateDataRowLocker(Token);
			this.Load();
		}
		/// <summary>
		/// The copy keeps the area, dates, period settings, texts and next due date. It resets the
		/// period counter and last due date, takes a fresh contract number and stays active.
		/// Post_Init(true, false) refreshes the markers without touching the copied texts. A
		/// template document on the original is fully transferred into a new Bestellung or Auftrag
		/// with the RK flag. When that transfer returns null, the copy throws, because the source
		/// lacked a business partner or positions.
		/// </summary>
		public Vertrag(Vertrag Original, BelegController Belegcontroller, Token Token) : this(Belegcontroller, Token)
		{
			bezeichnung = Original.Bezeichnung;
			zusatzText = Original.ZusatzText;
			infoText = Original.InfoText;
			notizen = Original.Notizen;
			zielBelegTyp = Original.ZielBelegTyp;
			bereich = Original.bereich;
			startDatum = Original.StartDatum;
			endeDatum = Original.EndeDatum;
			kündbarAb = Original.KündbarAb;
			AnzahlTageVorherErinnern = Original.AnzahlTageVorherErinnern;
			PeriodenDauer = Original.PeriodenDauer;
			PeriodenTyp = Original.PeriodenTyp;
			// A copy starts its own period count; its main document is created later, on first
			// access after activation.
			aktPeriode = 0;
			bearbeiterID = Original.bearbeiterID;
			nurOffenePosten = Original.NurOffenePosten;
			belegeAmPeriodenanfangErstellen = Original.BelegeAmPeriodenanfangErstellen;
			aktiv = true;
			nächsterTermin = Original.NächsterTermin;
			letzterTermin = null;
			lfdnr = new LaufnummerAlpha(NummerTyp.VertragsNr, "vertraege", "aNummer", null, true);
			vertragsnummer = lfdnr.Nummer;
			token = Token;
			spracheID = Original.spracheID;
			Post_Init(true, false);
			if (Original.VorlageBeleg != null)
			{
				Belegüberführung beleg = new Belegüberführung();
				vorlageBeleg = beleg.Komplettüberführung(null, Original.VorlageBeleg, bereich == FiBuModul.Base.WaWiBereich.Einkauf ? BelegTyp.Bestellung | BelegTyp.RK : BelegTyp.Auftrag | BelegTyp.RK, false, Belegcontroller, Token);
				Original.VorlageBeleg.LeaveEditmode();
				if (vorlageBeleg == null)
				{
					throw new ZephirIllegalOperationException(Sprachtools.Translate("Vertrag konnte nicht kopiert werden. Stellen Sie sicher, dass im Quellvertrag der Geschäftspartner und mindestens eine Belegposition hinterlegt ist.", new object[0]));
				}
				vorlageBeleg.LeaveEditmode();
				vorlageBeleg.SetRowLockerToken(token);
			}
		}
		/// <summary>
		/// Only Einkauf and Verkauf are accepted. The target type follows the area (Bestellung or
		/// Auftrag), the start is the database's current date, the end is DateTime.MaxValue.Date
		/// (open-ended), and the cancellation date equals the start.
		/// </summary>
		public Vertrag(FiBuModul.Base.WaWiBereich Bereich, BelegController Belegcontroller, Token Token) : this(Belegcontroller, Token)
		{
			// Neuer Vertrag
			bereich = Bereich;
			if (bereich != FiBuModul.Base.WaWiBereich.Einkauf && bereich != FiBuModul.Base.WaWiBereich.Verkauf)
				throw new ArgumentException(Sprachtools.Translate("WaWiBereich ungültig", new object[0]), Sprachtools.Translate("WaWiBereich", new object[0]));
			zielBelegTyp = bereich == FiBuModul.Base.WaWiBereich.Einkauf ? BelegTyp.Bestellung : BelegTyp.Auftrag;
			token = Token;
			startDatum   = dbConn.GetDate();
			endeDatum    = DateTime.MaxValue.Date;
			kündbarAb    = this.StartDatum;
			this.Bearbeiter = User.Current;
			lfdnr = new LaufnummerAlpha(NummerTyp.VertragsNr, "vertraege", "aNummer", null, true);
			vertragsnummer = lfdnr.Nummer;
		}
	#endregion
	#region Properties
		#region öffentlich
		public List<UserSichtbarkeiten> Sichtbarkeiten { get { return this.sichtbarkeiten; } set { sichtbarkeiten = value; } }

		/// <summary>
		/// Built lazily from spracheID. The setter rejects null and keeps spracheID in step, so
		/// Save persists the new language.
		/// </summary>
		public Sprache Sprache
		{
			get
			{
				if (sprache == null)
					sprache = new Sprache(spracheID);
				return sprache;
			}
			set
			{
				sprache = value ?? throw new ArgumentNullException();
				spracheID = value.ID;
			}
		}
		public BestellungTextPosition ErstellterWartungstext { get { return this.erstellterWartungstext; } set { erstellterWartungstext = value; } }
		#endregion
		#region öffentlich mit Get-Logik
		/// <summary>
		/// Reloads when nothing is held or the held object is disposed. With a stored ID, the
		/// document is loaded and given the contract's token. Without one, the getter returns null
		/// while activation is pending or the period number is 0; otherwise it creates the main
		/// document as a side effect through HauptbelegErstellen.
		/// </summary>
		public BelegBase HauptBeleg {
			get
			{
				if ((hauptBeleg?.IsDisposed ?? true) == true)
				{
					if (DatensatzToolkit.IsValidID(hauptBelegID))
					{
						hauptBeleg = belegController.Lade_Beleg(hauptBelegID);
						hauptBeleg.SetRowLockerToken(token);
					}
					else if (this.AktivierungAusstehend || this.AktuellePeriodennummer == 0) hauptBeleg = null; else this.HauptbelegErstellen();
				}
				return hauptBeleg;
			}
		}
		/// <summary>
		/// Loaded lazily from bearbeiterID. The setter stores the ID through GetNullSafeID, so
		/// assigning null clears both fields.
		/// </summary>
		public User Bearbeiter {
			get
			{
				if (bearbeiter == null)
				{
					if (DatensatzToolkit.IsValidID(bearbeiterID))
						bearbeiter = new User(bearbeiterID);
				}
				return bearbeiter;
			}
			set
			{
				bearbeiter = value;
				bearbeiterID = DatensatzToolkit.GetNullSafeID(value);
			}
		}
		public DateTime EndeDatum { get { return this.endeDatum; } set { endeDatum = value; } }
		public DateTime KündbarAb { get { return this.kündbarAb; } set { kündbarAb = value; } }
		public DateTime StartDatum { get { return this.startDatum; } set { startDatum = value; } }
		public BelegTyp ZielBelegTyp { get { return this.zielBelegTyp; } set { zielBelegTyp = value; } }
		public PeriodenTyp PeriodenTyp
		{
			get { return this.periodenTyp; }
			set
			{
				periodenTyp = value ?? throw new ArgumentException(Sprachtools.Translate("Der Periodentyp darf nicht null sein.", new object[0]));
			}
		}
		/// <summary>
		/// Reading this on a contract without a stored template ID creates and commits a new
		/// template document (VorlageWaWiBelegErstellen). For an unsaved contract this throws
		/// unless it happens during Save.
		/// </summary>
		public BelegBase VorlageBeleg
		{
			get
			{
				if ((vorlageBeleg?.IsDisposed ?? true) == true)
				{
					if (DatensatzToolkit.IsValidID(vorlageBelegID))
					{
						this.VorlageWaWiBelegLaden();
					}
					else
					{
						this.VorlageWaWiBelegErstellen();
					}
				}
				return vorlageBeleg;
			}
		}
		public LaufnummerAlpha LaufendeNummer { get { return this.lfdnr; } }
		/// <summary>
		/// Needs a saved contract, because rowLocker is only created in the ID constructor or on
		/// first insert.
		/// </summary>
		public Token RowLockerToken { get { return rowLocker.Token; } }
		#endregion
		#region ZephirDate
		public ZephirDate LetzterTermin { get { return this.letzterTermin; } }
		/// <summary>
		/// Above 30 days, the reminder is the due date minus that many calendar days. Otherwise the
		/// loop walks back from the due date and counts only weekdays that are not holidays; the
		/// due day itself counts. Example with 3 days and a Monday due date without holidays:
		/// Monday, Friday and Thursday are counted, so the result is the Wednesday before. Zero
		/// returns the due date itself. A DateTime.MinValue date skips the loop, which would
		/// otherwise step below the minimum.
		/// </summary>
		public ZephirDate NächsterErinnerungsTermin
		{
			get
			{
				if (nächsterTermin == null)
					return null;
				ZephirDate result = nächsterTermin;
				if (anzTageVorherErinnern > 30)
				{
					return new ZephirDate(result.Datum.AddDays(-anzTageVorherErinnern));
				}
				int i = anzTageVorherErinnern;
				DateTime date = result.Datum;
				if (date != DateTime.MinValue)
				{
					while (i != 0)
					{
						if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday && !FeiertagTools.IsGültigerFeiertag(date))
							i--;
						date = date.AddDays(-1.0);
					}
				}
				return new ZephirDate(date);
			}
		}
		public ZephirDate NächsterTermin { get { return this.nächsterTermin; } set { nächsterTermin = value; } }
		#endregion
		#region bool
		public bool Aktiv { get { return this.aktiv; } set { aktiv = value; } }
    /// <summary>
    /// An inactive contract never reports a pending activation, so NächstePeriodeAktivieren refuses
    /// it.
    /// </summary>
    public bool AktivierungAusstehend { get { return this.aktivierungAusstehend && aktiv; } }
		public bool BelegeAmPeriodenanfangErstellen { get { return this.belegeAmPeriodenanfangErstellen; } set { belegeAmPeriodenanfangErstellen = value; } }
    public static bool Caching { get { return dictVerträgeCache == null; } set { if (Caching) dictVerträgeCache = new Dictionary<int, Vertrag>(); else { dictVerträgeCache.Clear(); dictVerträgeCache = null; } } }
		public bool Deleted { get { return deleted; } }
		/// <summary>
		/// A new contract is always editable, a saved one only while its row lock is held, and a
		/// deleted one never.
		/// </summary>
		public bool Editiermodus { get { return !deleted && (IsNew || rowLocker.Editiermodus); } }
		public bool HauptBelegErzeugt { get { return DatensatzToolkit.IsValidID(hauptBelegID); } }
		public bool IsNew { get { return !DatensatzToolkit.IsValidID(id) && !deleted; } }
		public bool Modified { get { return IsNew || modified; } }
		private bool nurOffenePosten;
		public bool NurOffenePosten { get { return this.nurOffenePosten; } set { nurOffenePosten = value; } }
		public bool VorlageBelegErzeugt { get { return DatensatzToolkit.IsValidID(vorlageBelegID); } }
		#endregion
		#region Int-Daten
		/// <summary>
		/// The getter adds the temporary offset, so during activation it already returns the
		/// upcoming period. The setter writes aktPeriode directly and ignores the offset.
		/// </summary>
		public int AktuellePeriodennummer { get { return aktPeriode + aktPeriodeOfs; } set { aktPeriode = value; } }
		/// <summary>
		/// Load assigns through this setter, so a negative stored value makes loading throw.
		/// </summary>
		public int AnzahlTageVorherErinnern
		{
			get { return this.anzTageVorherErinnern; }
			set
			{
				if (value < 0)
					throw new ArgumentException(Sprachtools.Translate("Die Anzahl der Erinnerungstage darf nicht negativ sein.", new object[0]));
				anzTageVorherErinnern = value;
			}
		}
		public int ID { get { return this.id; } }
		/// <summary>
		/// Load also goes through this setter, so a stored value of 0 or below throws there.
		/// </summary>
		public int PeriodenDauer
		{
			get { return this.periodenDauer; }
			set
			{
				if (value <= 0)
					throw new ArgumentException(Sprachtools.Translate("Die Periodendauer darf nicht negativ oder null sein.", new object[0]));
				periodenDauer = value;
			}
		}
		#endregion
		#region string
		public string Bezeichnung { get { return this.bezeichnung; } set { bezeichnung = value; } }
		public string InfoText { get { return this.infoText; } set { infoText = value; } }
		public string ZusatzText { get { return this.zusatzText; } set { zusatzText = value; } }
		public string Notizen { get { return this.notizen; } set { notizen = value; } }
		public string Vertragsnummer { get { return this.vertragsnummer; } set { vertragsnummer = value; } }
		#endregion
		#endregion
	#region Methoden
		/// <summary>
		/// Switches Sprachtools to the contract's language to translate the date placeholders. For
		/// a new contract it builds the default name and an info text ending in the von/bis
		/// placeholders. When SpracheGeladen is false, it drops the Sprache object it just created,
		/// so the next access rebuilds it from the current spracheID. The finally block always
		/// resets the global language to null.
		/// </summary>
		public void Post_Init(bool SpracheGeladen, bool Neu)
		{
			try
			{
				Sprachtools.Setze_Sprache(Sprache);
				Marker = Sprachtools.Translate(" bis ", new object[0]);
				DateVonMarker = Sprachtools.TranslateDom(Domain.Belege, "$von", new object[0]);
				DateBisMarker = Sprachtools.TranslateDom(Domain.Belege, "$bis", new object[0]);
				if (Neu)
				{
					bezeichnung = Sprachtools.Translate("Neuer Vertrag", new object[0]);
					infoText = Sprachtools.Translate("Wartungsrechnung für den Zeitraum ", new object[0]) + DateVonMarker + Marker + DateBisMarker;
				}
				if (!SpracheGeladen)
					sprache = null;
			}
			finally
			{
				Sprachtools.Setze_Sprache(null);
			}
        }

        public sbyte CheckEditmode() { return rowLocker.CheckEditmode(); }
        public sbyte CheckEditmode(int BelegID) { return rowLocker.CheckEditmode(BelegID); }

        /// <summary>
        /// Locks the Vertraege row by the current ID, so it may only be called once the ID is known
        /// (after loading or after the insert in Save).
        /// </summary>
        private DataRowLocker2 CreateDataRowLocker(Token Token) { return new DataRowLocker2(User.Current, "Vertraege", "VertragID", this.ID, Token); }

		/// <summary>
		/// Runs the row changes in one transaction. After the commit, deleted becomes true and id
		/// becomes 0, so IsNew, Editiermodus and LeaveEditmode all treat the object as gone. The
		/// template document is then deleted as well, but the main document only when it has no
		/// article positions. A constraint exception from any of these steps is rethrown as an
		/// ApplicationException saying the contract is still in use.
		/// </summary>
		public void Delete()
		{
			IDbTransaction tx = DummyTransaction.Instance;
			try
			{
				tx = dbConn.BeginTransaction_OBSOLETE();
				// Clears the contract reference from purchase document rows before the contract
				// row is removed.
				dbConn.nonquery($"UPDATE einkaufbeleg SET VertragID=NULL WHERE VertragID={this.ID}");
				dbConn.DeleteRow("vertraege", $"VertragID={this.ID}");
				Parameter[] parameter = new Parameter[24];
				parameter[0] = new Parameter("aNummer", this.Vertragsnummer);
				parameter[1] = new Parameter("aInfoText", this.infoText);
				parameter[2] = new Parameter("aZusatzText", String.IsNullOrWhiteSpace(this.zusatzText) ? null : this.zusatzText);
				parameter[3] = new Parameter("aBezeichnung", this.Bezeichnung);
				parameter[4] = new Parameter("aBemerkungen", this.Notizen);
				parameter[5] = new Parameter("VorlageBelegID", this.vorlageBeleg);
				parameter[6] = new Parameter("HauptBelegID", this.hauptBeleg);
				parameter[7] = new Parameter("dateStart", this.StartDatum);
				parameter[8] = new Parameter("dateEnde", this.EndeDatum);
				parameter[9] = new Parameter("dateKuendbarAb", this.KündbarAb);
				parameter[10] = new Parameter("anzTageVorherErinnern", this.anzTageVorherErinnern);
				parameter[11] = new Parameter("periodenDauer", this.PeriodenDauer);
				parameter[12] = new Parameter("zielBelegTyp", this.ZielBelegTyp);
				parameter[13] = new Parameter("bNurOffenePostenErstellen", this.NurOffenePosten);
				parameter[14] = new Parameter("ePeriodenTyp", this.PeriodenTyp);
				parameter[15] = new Parameter("aktPeriode", this.AktuellePeriodennummer);
				parameter[16] = new Parameter("dateNaechsterTermin", this.NächsterTermin);
				parameter[17] = new Parameter("dateLetzterTermin", this.LetzterTermin);
				parameter[18] = new Parameter("dateNaechsteErinnerung", this.NächsterErinnerungsTermin);
				parameter[19] = new Parameter("bAktiv", this.Aktiv);
				parameter[20] = new Parameter("eWaWiBereich", this.bereich);
				parameter[21] = new Parameter("bBelegeAmPeriodenanfangErstellen", this.BelegeAmPeriodenanfangErstellen);
                parameter[22] = new Parameter("bAktivierungAusstehend", this.aktivierungAusstehend);
				parameter[23] = new Parameter("bearbeiterID", DbConnection.NullsafeInt(bearbeiterID));
				dbConn.UpdateValues("vertraege", "VertragID=" + this.ID.ToString(), parameter);
				deleted = true;
				id = 0;
				tx.Commit();
				// VorlageBelegErzeugt tests vorlageBelegID, which the reset of id does not touch.
				// The getter loads the document if it is not yet held.
				if (this.VorlageBelegErzeugt)
				{
					try
					{
						this.VorlageBeleg.QueryEditmode(false, token);
						vorlageBeleg.Delete();
					}
					finally
					{
						vorlageBeleg.LeaveEditmode(true, false, token, vorlageBeleg);
					}
				}
				if (this.HauptBelegErzeugt && this.HauptBeleg.ArtikelPositionen.Count == 0)
				{
					try
					{
						hauptBeleg.QueryEditmode(true);
						hauptBeleg.Delete();
					}
					finally
					{
						hauptBeleg.LeaveEditmode();
					}
				}
			}
			catch (ZephirConstraintException ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Der Vertrag konnte nicht gelöscht werden, da er noch verwendet wird.", new object[0]), ex);
			}
			finally
			{
				tx.Rollback();
			}
		}

		/// <summary>
		/// Returns without doing anything when no main document exists. The loop rewrites the
		/// delivery date of the last N article positions, where N is the template's article count,
		/// that is, the positions copied by the latest activation. Example: 7 positions in the main
		/// document and 3 in the template gives k = 4, 5, 6. When the template has more positions
		/// than the main document, k starts negative and nothing is updated. The period text is
		/// then regenerated for the current due date.
		/// </summary>
		public void HauptBelegAktualisieren()
		{
			if (this.HauptBeleg == null)
				return;
			try
			{
				hauptBeleg.QueryEditmode(true);
				ArtikelPositionsCollection artikelPositionen = hauptBeleg.ArtikelPositionen;
				for (int k = artikelPositionen.Count - VorlageBeleg.ArtikelPositionen.Count; k >= 0 && k < artikelPositionen.Count; k++)
				{
					IArtikelPosition position = artikelPositionen[k];
					position.MappedLieferfrist = NächsterTermin;
					position.Save();
				}
				#region Textpositionen anpassen
				PositionsCollection positionen = hauptBeleg.Positionen;
				string datumsInfo = DateVonMarker + Marker + DateBisMarker;
				// Strips the von-bis placeholder sequence from infoText. What remains is the fixed
				// wording, which identifies the period text position whatever dates were filled
				// in.
				string s = infoText.Replace(datumsInfo, "");
				int idx = 0;
				int lastVT = -1;
				// Finds the highest VertragsPeriode among the text positions. Only text positions
				// of that period are candidates below.
				foreach (IPosition pos in hauptBeleg.Positionen)
					if (pos is BestellungTextPosition && lastVT < pos.VertragsPeriode)
						lastVT = pos.VertragsPeriode;
				int i = 0;
				// Counts over all positions, so i and idx are indices into positionen. The first
				// matching text position of the latest period is chosen. If none matches, idx
				// stays 0 and position 0 is rewritten when it is a text position.
				foreach (IPosition position in hauptBeleg.Positionen)
				{
					if (position is BestellungTextPosition btp)
					{
						if (lastVT != position.VertragsPeriode)
						{
							++i;
							continue;
						}
						if (RichTextConverter.ConvertRtfToText(btp.Rtf).Contains(s))
						{
							idx = i;
							break;
						}
					}
					++i;
				}
				if (idx >= 0 && idx < positionen.Count && positionen[idx] is ITextPosition textpos)
				{
					textpos.Rtf = PositionsInfoRtfTextErstellen();
					textpos.Save();
				}
				#endregion
			}
			finally
			{
				hauptBeleg.LeaveEditmode();
			}
		}
		/// <summary>
		/// Refuses unsaved contracts unless called from Save. Creates a Bestellung or Auftrag for
		/// the area and passes the token only when a row locker exists. Copies print settings and
		/// payment terms from the template, which may itself be created at this point. hauptBelegID
		/// is recorded only after the commit; any failure rolls back and rethrows.
		/// </summary>
		public void HauptbelegErstellen()
		{
			if (IsNew && !isSaving)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Vertrag muss erst gespeichert werden.", new object[0]));
			IDbTransaction tx = DummyTransaction.Instance;
			try
			{
				tx = dbConn.BeginTransaction_OBSOLETE();
				hauptBeleg = belegController.Erzeuge_Beleg(bereich == FiBuModul.Base.WaWiBereich.Einkauf ? BelegTyp.Bestellung : BelegTyp.Auftrag, rowLocker == null ? null : token);
				hauptBeleg.VertragID = id;
				hauptBeleg.BelegDruckeinstellungen = this.VorlageBeleg.BelegDruckeinstellungen;
				hauptBeleg.DefaultArtikelDruckAnsicht = vorlageBeleg.DefaultArtikelDruckAnsicht;
				hauptBeleg.DefaultArtikelDruckAnsichtVorbeleg = vorlageBeleg.DefaultArtikelDruckAnsichtVorbeleg;
				hauptBeleg.Zahlungsbedingung = vorlageBeleg.Zahlungsbedingung;
				hauptBeleg.Save();
				hauptBeleg.LeaveEditmode();
				tx.Commit();
				hauptBelegID = DatensatzToolkit.GetNullSafeID(hauptBeleg);
			}
			catch
			{
				tx.Rollback();
				throw;
			}
		}

		/// <summary>
		/// New or deleted contracts hold no lock, so there is nothing to release.
		/// </summary>
		public void LeaveEditmode()
		{
			if (!this.IsNew && !this.Deleted)
			{
				rowLocker.LeaveEditmode(token);
			}
		}
		/// <summary>
		/// If the row is missing, no fields change and only Post_Init runs. Reminder days, period
		/// length and period type are assigned through their setters, so their validation applies
		/// to stored data. When the table has no SpracheID column, the current user's language is
		/// used. Visibility entries are reloaded from the database.
		/// </summary>
		private void Load()
		{
			using (IDataReaderEx reader = dbConn.getResultReaderEx($"SELECT * FROM vertraege WHERE VertragID={id}"))
			{
				if (reader.Read())
				{
					vertragsnummer = reader.GetString("aNummer");
					bezeichnung = reader.GetString("aBezeichnung");
					infoText = reader.GetString("aInfoText");
					zusatzText = reader.GetString("aZusatzText");
					notizen = reader.GetString("aBemerkungen");
					vorlageBelegID = reader.GetInt32("vorlageBelegID");
					hauptBelegID = reader.GetNullsafeInt("HauptBelegID", 0);
					zielBelegTyp = (BelegTyp)reader.GetInt32("zielBelegTyp");
					bereich = FiBuModul.Base.WaWiBereich.GetByID(reader.GetInt32("eWaWiBereich"));
					startDatum = reader.GetDateTime("dateStart");
					endeDatum = reader.GetDateTime("dateEnde");
					kündbarAb = reader.GetDateTime("dateKuendbarAb");
					AnzahlTageVorherErinnern = reader.GetInt32("anzTageVorherErinnern");
					PeriodenDauer = reader.GetInt32("PeriodenDauer");
					PeriodenTyp = PeriodenTyp.GetByID(reader.GetInt32("ePeriodenTyp"));
					aktPeriode = reader.GetInt32("aktPeriode");
					bearbeiterID = reader.GetInt32("BearbeiterID");
					nurOffenePosten = reader.GetBoolean("bNurOffenePostenErstellen");
					belegeAmPeriodenanfangErstellen = reader.GetBoolean("bBelegeAmPeriodenanfangErstellen");
					aktivierungAusstehend = reader.GetBoolean("bAktivierungAusstehend");
					nächsterTermin = reader.GetZephirDate("dateNaechsterTermin");
					letzterTermin = reader.GetZephirDate("dateLetzterTermin");
					aktiv = reader.GetBoolean("bAktiv");
					// Das DB-Feld ist eventuell noch nicht vorhanden
					dbSpracheID = reader.TryGetOrdinal("SpracheID");
					// dbSpracheID holds the column ordinal, or -1 when the column does not exist;
					// Save relies on this to decide whether to write SpracheID.
					spracheID = dbSpracheID == -1 ? User.Current.Sprache.ID : reader.GetInt32(dbSpracheID);
					aktPeriode_Backup = aktPeriode;
					sichtbarkeiten.Clear();
					sichtbarkeiten = UserSichtbarkeiten.SichtbarkeitenLaden(id, Sichtbarkeitsart.Verträge);
				}
			}
			// Refreshes the markers in the loaded language and keeps the loaded texts (Neu =
			// false).
			Post_Init(true, false);
		}
		
    /// <summary>
    /// Returns null for an inactive contract or when the computed date lies after EndeDatum.
    /// Without AktDatum it starts from startDatum, and with belegeAmPeriodenanfangErstellen the
    /// start date itself is the first due date. Otherwise one period is added. Example: weekly with
    /// duration 2 gives AktDatum + 14 days. Without AktDatum and without the flag, the first due
    /// date is the day before the end of the first period: monthly, duration 1, start S gives
    /// Util.AddMonth(S, 1) minus one day.
    /// </summary>
    public ZephirDate NächstenTerminBerechnen(ZephirDate AktDatum)
    {
      if (!aktiv) return null;
      DateTime dt;
      if (AktDatum == null)
      {
        dt = this.startDatum;
        if (belegeAmPeriodenanfangErstellen) 
          return new ZephirDate(dt);
      }
      else
        dt = AktDatum.Datum;

      if (periodenTyp == PeriodenTyp.Täglich)
        dt = dt.AddDays(periodenDauer);
      else
      if (periodenTyp == PeriodenTyp.Wöchentlich)
        dt = dt.AddDays(7 * periodenDauer);
      else
      if (periodenTyp == PeriodenTyp.Monatlich)
        dt = Util.AddMonth(dt, periodenDauer);
      else
      if (periodenTyp == PeriodenTyp.Jährlich)
        dt = dt.AddYears(periodenDauer);
      else
        throw new ArgumentOutOfRangeException();

      // A period that would run past the contract end produces no further due date.
      if (dt > EndeDatum)
        return null;

      if ((AktDatum == null) && (!belegeAmPeriodenanfangErstellen))
        return new ZephirDate(dt.Date.AddDays(-1));

      return new ZephirDate(dt);
    }

    /// <summary>
    /// Same calculation as NächstenTerminBerechnen, except that a date past EndeDatum returns
    /// EndeDatum with Abgelaufen set to true instead of null, so the final shortened period can
    /// still be dated. Null is returned only for an inactive contract, with Abgelaufen false.
    /// </summary>
    public ZephirDate NächstenTerminBerechnenEx(ZephirDate AktDatum, out bool Abgelaufen)
    {
      Abgelaufen = false;
      if (!aktiv) return null;
      DateTime dt;
      if (AktDatum == null)
      {
        dt = this.startDatum;
        if (belegeAmPeriodenanfangErstellen) 
          return new ZephirDate(dt);
      }
      else
        dt = AktDatum.Datum;

      if (periodenTyp == PeriodenTyp.Täglich)
        dt = dt.AddDays(periodenDauer);
      else
      if (periodenTyp == PeriodenTyp.Wöchentlich)
        dt = dt.AddDays(7 * periodenDauer);
      else
      if (periodenTyp == PeriodenTyp.Monatlich)
        dt = Util.AddMonth(dt, periodenDauer);
      else
      if (periodenTyp == PeriodenTyp.Jährlich)
        dt = dt.AddYears(periodenDauer);
      else
        throw new ArgumentOutOfRangeException();

      if (dt > EndeDatum)
      {
        Abgelaufen = true;
        return new ZephirDate(EndeDatum);
      }

      if ((AktDatum == null) && (!belegeAmPeriodenanfangErstellen))
        return new ZephirDate(dt.Date.AddDays(-1));

      return new ZephirDate(dt);
    }

    /// <summary>
    /// Requires a pending activation and edit mode. The template must have a business partner and
    /// at least one article position; otherwise it throws before any document is changed.
    /// </summary>
    public void NächstePeriodeAktivieren()
		{
      if (!AktivierungAusstehend)
      {
        throw new ZephirIllegalOperationException(Sprachtools.Translate("Die aktuelle Periode dieses Vertrags ist bereits aktiviert worden.", new object[0]));
      }
      if (!Editiermodus)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Datensatz war nicht im Editiermodus.", new object[0]));
      // The new due date counts from letzterTermin, which is null for the first period and
      // otherwise is the start of the period closed last. The Ex variant is used only when the
      // regular calculation runs past EndeDatum; it then yields EndeDatum.
      ZephirDate newVertragsTermin = NächstenTerminBerechnen(letzterTermin) ?? NächstenTerminBerechnenEx(letzterTermin, out bool abgelaufen);

      NächsterTermin = newVertragsTermin ?? throw new ZephirIllegalOperationException(Sprachtools.Translate("Die letzte Periode ist erreicht. Es kann keine weitere Periode mehr aktiviert werden.", new object[0]));
			try
			{
				if (VorlageBeleg.Geschäftspartner == null)
					throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte bearbeiten Sie den Vorlagebeleg und tragen Sie einen Geschäftspartner ein.", new object[0]));
				if (vorlageBeleg.ArtikelPositionen.Count == 0)
					throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte tragen Sie mindestens eine Artikelposition in den Vorlagebeleg ein.", new object[0]));

				// Stamps the new due date as delivery date on every template position before they
				// are copied, so the copies carry it.
				vorlageBeleg.QueryEditmode(false, token);
				foreach (IArtikelPosition position in vorlageBeleg.ArtikelPositionen)
				{
					position.MappedLieferfrist = NächsterTermin;
					position.Save();
				}
				vorlageBeleg.LeaveEditmode();
				HauptBeleg.QueryEditmode();
				// With the offset set, the new period text belongs to the upcoming period.
				// Example: after two closed periods, aktPeriode is 2 and the new text position
				// gets VertragsPeriode 3.
				aktPeriodeOfs = 1;
				BestellungTextPosition periodenTextPos = new BestellungTextPosition(this.hauptBeleg)
				{
					Rtf = PositionsInfoRtfTextErstellen(),
					VertragsPeriode = aktPeriode + aktPeriodeOfs,
				};
				periodenTextPos.Vertragsstatusaktualisieren();
				periodenTextPos.VertragsStatus = Vertragsstatus.VertragspositionAktuell | Vertragsstatus.Periodentext;
				periodenTextPos.Save();
				hauptBeleg.Positionen.Add(periodenTextPos);
				// Copies the template positions into the main document behind the new text
				// position. On success all positions are renumbered and the contract reference is
				// saved; a failed copy throws.
				if (new Belegüberführung().ÜberführungStarten(null, vorlageBeleg, ÜberführungsTyp.Komplettüberführung, hauptBeleg, false, belegController, token, aktPeriode))
				{
					WaWi.Belege.Base.Belege.PositionenNeuNummerieren(hauptBeleg, PosNummerierungsOptionen.Alle);
					hauptBeleg.VertragID = id;
					hauptBeleg.Save();
				}
				else
					throw new ZephirIllegalOperationException(Sprachtools.Translate("Beleg konnte nicht überführt werden.", new object[0]));
				// Cleared only after a successful copy. An exception leaves the activation
				// pending, and the finally block releases both documents and resets the offset.
				aktivierungAusstehend = false;
			}
			finally
			{
				HauptBeleg.LeaveEditmode();
				VorlageBeleg.LeaveEditmode();
				aktPeriodeOfs = 0;
			}
			aktiv = (NächsterTermin != null);
			// Save(true) makes PlausiCheck expect aktPeriode + 1 as the highest period in the main
			// document. Example: first activation, aktPeriode 0, expects period 1.
			Save(true);
        }
		/// <summary>
		/// Requires an activated period and edit mode. With nurOffenePosten set, no document is
		/// produced and only the counters advance.
		/// </summary>
		public void PeriodeAbschließen()
		{
			if (aktivierungAusstehend)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen den Vertrag erst im Menü Verträge freigeben.", new object[0]));
			if (!Editiermodus)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Datensatz war nicht im Editiermodus.", new object[0]));
			if (!nurOffenePosten)
			{
				try
				{
					VorlageBeleg.QueryEditmode(false, token);
					HauptBeleg.QueryEditmode(true);
					Belegüberführung belegüberführung = new Belegüberführung();
					belegüberführung.DirektüberführungBestellungInRechnungZulassen = true;
					// When the target type is itself a main document type, nothing is converted.
					// Otherwise the main document is fully converted into zielBelegTyp for the
					// current period.
					if (!BelegTypen.IstHauptbeleg(zielBelegTyp))
					{
						BelegBase neuerBeleg = belegüberführung.Komplettüberführung(null, hauptBeleg, zielBelegTyp, WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().NurAbgeschlosseneBelegeÜberführbar, this.belegController, token, aktPeriode);
						if (neuerBeleg != null)
						{
							neuerBeleg.SetRowLockerToken(token);
							neuerBeleg.LeaveEditmode();
							bool error = false;
							IBeleg[] erzeugte = belegüberführung.ErzeugteBelege;
							// Every position in every created document must belong to period
							// aktPeriode + 1. If any does not, all created documents are deleted
							// in reverse order and the close is aborted before the counters move.
							aktPeriodeOfs = 1;
							foreach (IBeleg belegCheck in erzeugte)
							
                                foreach (IPosition posCheck in belegCheck.Positionen)
									if (posCheck.VertragsPeriode != (aktPeriode + aktPeriodeOfs))
                                    {
										error = true;
										break;
                                    }
							if (error)
							{
								for (int i = erzeugte.Length - 1; i >= 0; i--)
								{
									erzeugte[i].QueryEditmode(false);
									erzeugte[i].Delete();
								}
								throw new ZephirIllegalOperationException(Sprachtools.Translate("Beleg {0} mit dem Geschäftspartner {1} konnte nicht überführt werden, weil die Textpositionen nicht vollständig waren.", HauptBeleg.VolleNummer, HauptBeleg.LieferantenBez));
							}
                        }
						else
						{
							throw new ZephirIllegalOperationException(Sprachtools.Translate("Beleg {0} mit dem Geschäftspartner {1} konnte nicht überführt werden.", HauptBeleg.VolleNummer + HauptBeleg.BelegNummer.ToString(), HauptBeleg.LieferantenBez));
						}
					}
				}
				finally
				{
					HauptBeleg.LeaveEditmode();
					VorlageBeleg.LeaveEditmode();
				}
			}
			// Advances to the next period: the old due date becomes letzterTermin and the next one
			// is one period later. A date past EndeDatum yields null and deactivates the contract.
			// Save(false) then expects the highest period in the main document to equal the new
			// aktPeriode; for example, after closing period 1, aktPeriode is 1 and the maximum
			// must be 1.
			aktPeriode++;
			aktPeriodeOfs = 0;
			letzterTermin = nächsterTermin;
			nächsterTermin = NächstenTerminBerechnen(nächsterTermin);
			aktiv = (nächsterTermin != null);
			aktivierungAusstehend = true;
			Save(false);
		}
		/// <summary>
		/// If the same contract ID is already being checked by any instance, the method returns
		/// true at once without checking. ok = false then keeps the finally block from removing the
		/// other caller's entry. Otherwise it first realigns the periods of the main document's
		/// positions in the database, then compares stored period numbers with what the contract
		/// expects and throws on mismatches.
		/// </summary>
		internal bool PlausiCheck(bool Final = true)
		{
			bool ok = true;
			try
			{
				lock (locker)
				{
					if (locker.Contains(id))
					{
						ok = false;
						return true;
					}
					locker.Add(id);
				}
				ZephirDate nächsterTerminOutOfSync = UpdateVertragsPerioden(this.hauptBelegID, this.startDatum);

				// Fills a missing due date, null or the DateTime.MinValue date, with the start of
				// the latest period found in the main document's text positions.
				if (aktiv && nächsterTermin != nächsterTerminOutOfSync && (this.nächsterTermin == null || this.nächsterTermin.Datum.Ticks == new ZephirDate(new DateTime(1, 1, 1)).Datum.Ticks))
				{
					// Der beim AddNew noch null ist.
					nächsterTermin = nächsterTerminOutOfSync;
					if (Editiermodus)
						this.SetModified();
				}
				// A final check (after activation) expects the upcoming period, aktPeriode + 1, to
				// already be in the document. A non-final check expects aktPeriode. IFNULL makes
				// both maxima -1 when the document has no positions.
				int perio = Final ? 1 : 0;
				int aktPerio = this.aktPeriode + perio;
				int maxartperio = Convert.ToInt32(dbConn.getScalar($"SELECT IFNULL(MAX(VertragsPeriode),-1) FROM bestellungartikelpositionen WHERE BestellungID={this.hauptBelegID}"));
				int maxtextperio = Convert.ToInt32(dbConn.getScalar($"SELECT IFNULL(MAX(VertragsPeriode),-1) FROM bestellungtextpositionen WHERE BestellungID={this.hauptBelegID}"));
				// Article and text positions must end in the same period. HelpLink carries a code
				// with the check kind and both maxima.
				if (maxartperio != maxtextperio)
				{
					throw new ZephirIllegalOperationException(Sprachtools.Translate("Die aktuelle Vertragsperiode ({0}) der Artikelposition entspricht nicht aktuelle Vertragsperiode ({1}) der Textposition.", maxartperio, maxtextperio)) { HelpLink = $"AT;{perio:d};{maxartperio};{maxtextperio}" };
				}
				// The mismatch is tolerated only for a fresh contract: expected period at most 1,
				// no positions and no main document. Example: a new contract saved with Save() has
				// aktPerio 0, both maxima -1 and hauptBelegID 0, so no exception is thrown.
				if (aktiv && aktPerio != maxartperio)
				{
					if (aktPerio > 1 || maxartperio != -1 || maxtextperio != -1 || hauptBelegID != 0)
					{
						ZephirIllegalOperationException ex;
						// If no article position of the last period still has an open quantity
						// (fpMenge minus fpAbgerufeneMenge), the @NP error is raised; otherwise
						// the @VP error reports the current and the last transferred period.
						if (Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM bestellungartikelpositionen "
							+ $"WHERE BestellungID={this.hauptBelegID} "
							+ $"AND VertragsPeriode={maxartperio} AND (fpMenge-fpAbgerufeneMenge)<>0")) == 0)
						{
							ex = new ZephirIllegalOperationException(Sprachtools.Translate("Die nächste Vertragsperiode befindet sich nicht mehr im Hauptbeleg.", new object[0]))
							{
								HelpLink = $"@NP;{perio:d};{aktPerio};{maxtextperio}"
							};
						}
						else
						{
							int letztePeriodeImInBeleg = maxtextperio > 1 ? maxtextperio - 1 : 0;
							ex = new ZephirIllegalOperationException(Sprachtools.Translate("Die aktuelle Vertragsperiode ({0}) entspricht nicht der letzten überführten Periode ({1}) im Auftrag.", AktuellePeriodennummer, letztePeriodeImInBeleg))
							{
								HelpLink = $"@VP;{perio:d};{aktPerio};{maxtextperio}"
							};
						}
						throw ex;
					}
				}
				// After a final check, a pending flag on a contract whose main document already
				// holds the upcoming period is cleared, and the contract is marked modified.
				if (aktiv && aktivierungAusstehend && aktPeriode + 1 == aktPerio && hauptBelegID != 0)
				{
					aktivierungAusstehend = false;
					this.SetModified();
				}
				return true;
			}
			finally
			{
				if (ok)
				{
					lock (locker)
						locker.Remove(id);
				}
			}
		}
		/// <summary>
		/// Without a due date, returns the translated "not active" text. Otherwise the period runs
		/// from nächsterTermin to the day before the following due date, or to EndeDatum when the
		/// next period would pass it. Example: weekly, duration 1, due day D gives a period from D
		/// to D+6. Dates are formatted in the contract's language, an ending sentence is added for
		/// the last period, and zusatzText follows on a new line.
		/// </summary>
		internal string PositionsInfoRtfTextErstellen()
		{
			ZephirDate termin;
			bool abgelaufen;
			if (nächsterTermin == null)
			{
				try
				{
					Sprachtools.Setze_Sprache(Sprache);
					return RichTextConverter.ConvertTextToRtf(Sprachtools.Translate("Vertrag nicht aktiv.", new object[0]));
				}
				finally
				{
					Sprachtools.Setze_Sprache(null);
				}
			}
			else
			{
				termin = NächstenTerminBerechnenEx(nächsterTermin, out abgelaufen);
				try
				{
					Sprache sprache = this.Sprache;
					Sprachtools.Setze_Sprache(sprache);
					// termin is null only for an inactive contract, because the Ex variant returns
					// EndeDatum for an expired range.
					if (termin == null)
						return RichTextConverter.ConvertTextToRtf(Sprachtools.Translate("Vertrag nicht aktiv.", new object[0]));
					ZephirDate von = nächsterTermin;
					DateTime bis = abgelaufen ? this.endeDatum : termin.Datum.AddDays(-1);
					string text = infoText.Replace(DateVonMarker, sprache.ToShortDateString(von.Datum)).Replace(DateBisMarker, sprache.ToShortDateString(bis.Date));
					if (abgelaufen)
					{
						text = text.Trim();
						if (!text.EndsWith("."))
							text += ".";
						text += Sprachtools.Translate(" Der Vertrag endet mit diesem Beleg.", new object[0]);
					}
					if (!String.IsNullOrWhiteSpace(zusatzText))
					{
						text += "\r\n" + zusatzText;
					}
					return RichTextConverter.ConvertTextToRtf(text);
				}
				finally
				{
					Sprachtools.Setze_Sprache(null);
				}
			}
		}
		/// <summary>
		/// A new contract has no row locker and returns false. Once the lock is acquired, the row
		/// is reloaded so edits start from current data. A lock held by another user becomes an
		/// ApplicationException naming that user.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if (rowLocker?.QueryEditmode(token) ?? false)
				{
					Load();
					return true;
				}
				return false;
			}
			catch (WindowsControlLibrary.Base.EditmodeFailedException ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Der Vertrag kann nicht bearbeitet werden, da er bereits von {0} bearbeitet wird.", ex.User.VollName));
			}
		}
		/// <summary>
		/// Only the term "AktPeriode" is handled. It writes aktPeriode without the offset; any
		/// other term writes nothing.
		/// </summary>
		internal void QuickSave(string Term)
		{
			if (Term == "AktPeriode")
			{
				Parameter[] parameter = new Parameter[1]; parameter[0] = new Parameter("aktPeriode", aktPeriode);
				dbConn.UpdateValues("vertraege", $"VertragID={this.id}", parameter);
			}
		}

		/// <summary>
		/// Reverts in-memory changes by reloading. modified is set only through SetModified and
		/// cleared by Save.
		/// </summary>
		public void Discard()
		{
			if (this.IsNew)
				Delete();
			if (modified)
			{
				Load();
				modified = false;
			}
		}
		public void Save() { this.Save(false); }
		/// <summary>
		/// NurPeriode chooses whether PlausiCheck expects the upcoming period. That check runs
		/// before anything is written and may throw, rewrite positions of the main document, or
		/// update nächsterTermin and aktivierungAusstehend.
		/// </summary>
		public void Save(bool NurPeriode)
		{

			if (!Editiermodus)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Datensatz nicht im Editiermodus.", new object[0]));
			if (deleted)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Datensatz bereits gelöscht.", new object[0]));
			if (startDatum > endeDatum)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Endedatum darf nicht vor Startdatum liegen.", new object[0]));
			this.PlausiCheck(NurPeriode);
			aktPeriodeOfs = 0;
			// Exactly one of the two must hold: either nurOffenePosten with BelegTyp.Unknown, or a
			// concrete target type without it.
			if ((nurOffenePosten && zielBelegTyp != BelegTyp.Unknown) || (!nurOffenePosten && zielBelegTyp == BelegTyp.Unknown))
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Wenn kein Belegtyp gewählt ist, dann muss NurOffenePosten gewählt sein und umgekehrt.", new object[0]));
			try
			{
				isSaving = true;
				// Building the parameters reads VorlageBeleg and HauptBeleg. For a new contract
				// without a template, this creates and commits the template. HauptBeleg stays null
				// while activation is pending or the period is 0.
				ParameterArray parameterArray = new ParameterArray(new Parameter[] {
					new Parameter("aNummer", this.Vertragsnummer),
					new Parameter("aInfoText", this.InfoText),
					new Parameter("aZusatzText", string.IsNullOrWhiteSpace(zusatzText) ? null : zusatzText),
					new Parameter("aBezeichnung", this.Bezeichnung),
					new Parameter("aBemerkungen", this.Notizen),
					new Parameter("VorlageBelegID", this.VorlageBeleg),
					new Parameter("HauptBelegID", this.HauptBeleg),
					new Parameter("dateStart", this.StartDatum),
					new Parameter("dateEnde", this.EndeDatum),
					new Parameter("dateKuendbarAb", this.KündbarAb),
					new Parameter("AnzTageVorherErinnern", this.anzTageVorherErinnern),
					new Parameter("periodenDauer", this.PeriodenDauer),
					new Parameter("ZielbelegTyp", this.ZielBelegTyp),
					new Parameter("bNurOffenePostenErstellen", this.NurOffenePosten),
					new Parameter("ePeriodenTyp", this.PeriodenTyp),
					new Parameter("AktPeriode", this.AktuellePeriodennummer),
					new Parameter("dateNaechsterTermin", this.NächsterTermin),
					new Parameter("dateLetzterTermin", this.LetzterTermin),
					new Parameter("dateNaechsteErinnerung", this.NächsterErinnerungsTermin),
					new Parameter("bAktiv", this.Aktiv),
					new Parameter("eWaWiBereich", this.bereich),
					new Parameter("bBelegeAmPeriodenanfangErstellen", this.BelegeAmPeriodenanfangErstellen),
					new Parameter("bAktivierungAusstehend", this.aktivierungAusstehend),
					new Parameter("BearbeiterID", DbConnection.NullsafeInt(bearbeiterID))
				});
				parameterArray.AddIf(dbSpracheID > -1, new Parameter("SpracheID", spracheID));

				if (IsNew)
				{
					// After the insert, a row locker is created and locked so that the new
					// contract stays editable once IsNew turns false. The editor gets the only
					// visibility entry, and the number is committed to the number generator.
					id = dbConn.InsertValues_ID("vertraege", (Parameter[])parameterArray);
					rowLocker = CreateDataRowLocker(token);
					rowLocker.QueryEditmode(token);
					UserSichtbarkeiten sichtbarkeit = new UserSichtbarkeiten(bearbeiterID, id, Sichtbarkeitsart.Verträge);
					sichtbarkeiten.Clear();
					sichtbarkeiten.Add(sichtbarkeit);
					lfdnr.Save(Vertragsnummer);
					
				  // Links the template to the contract and resets its positions' periods to 0,
				  // because template positions belong to no period.
				  if (vorlageBeleg.VertragID != id)
                    {
						vorlageBeleg.QueryEditmode();
						vorlageBeleg.VertragID = id;
						foreach (IPosition position in vorlageBeleg.Positionen)
							if (position.VertragsPeriode > 0)
                            {
								position.VertragsPeriode = 0;
								position.Save();
                            }
						vorlageBeleg.Save();
						vorlageBeleg.LeaveEditmode();
					}
                }
				else
				{
					dbConn.UpdateValues("vertraege", $"VertragID={this.ID}", (Parameter[])parameterArray);
				}
				// Marks the locked row as changed and clears the local modified flag.
				rowLocker.Modify();
				modified = false;
			}
			finally
			{
				isSaving = false;
			}
		}
		internal void SetAktivierungAusstehend()
		{
			aktivierungAusstehend = true;
		}
		public void SetModified() { modified = true; }
		/// <summary>
		/// Needs a saved contract, because it also passes the token to the row locker.
		/// </summary>
		public void SetRowLockerToken(Token Token)
		{
			token = Token;
			rowLocker.SetToken(Token);
		}
		/// <summary>
		/// Creates the template as a Bestellung or Auftrag with the RK flag through the static
		/// controller method, leaves edit mode, records its ID and commits. Refuses unsaved
		/// contracts outside Save.
		/// </summary>
		private void VorlageWaWiBelegErstellen()
		{
			if (IsNew && !isSaving)
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Vertrag muss erst gespeichert werden.", new object[0]));
			IDbTransaction tx = DummyTransaction.Instance;
			try
			{
				tx = dbConn.BeginTransaction_OBSOLETE();
				vorlageBeleg = BelegController.BelegErzeugen(bereich == FiBuModul.Base.WaWiBereich.Einkauf ? BelegTyp.Bestellung | BelegTyp.RK : BelegTyp.Auftrag | BelegTyp.RK, token);
				vorlageBeleg.LeaveEditmode(true, false, token, vorlageBeleg);
				vorlageBelegID = DatensatzToolkit.GetNullSafeID(vorlageBeleg);
				tx.Commit();
			}
			catch
			{
				tx.Rollback();
				throw;
			}
		}
		/// <summary>
		/// Gives the loaded template the contract's token, so that later edit-mode calls by this
		/// contract use the same lock owner.
		/// </summary>
		private void VorlageWaWiBelegLaden()
		{
			vorlageBeleg = this.belegController.Lade_Beleg(vorlageBelegID);
			vorlageBeleg.SetRowLockerToken(token);
		}
	#endregion
	#region public static
		/// <summary>
		/// First checks each line on its own: exactly two date matches with StartDatum &lt;= Von
		/// &lt;= Bis returns true. For a Periodentext status, the whole text is checked as well, so
		/// a range split across lines still counts. Von and Bis may keep parsed values even when
		/// false is returned. Regex errors are traced and treated as no match.
		/// </summary>
		public static bool CheckVonBisDate(string Line, Vertragsstatus Status, DateTime StartDatum, out DateTime Von, out DateTime Bis)
		{
			Von = DateTime.MinValue;
			Bis = DateTime.MinValue;
			if (Line == null)
				return false;
			try
			{
				foreach (string line in Line.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					MatchCollection mcol = regexDateDE.Matches(line);
					if (mcol.Count == 2 && DateTime.TryParse(mcol[0].Value, out Von) && DateTime.TryParse(mcol[1].Value, out Bis))
						if (StartDatum <= Von && Von <= Bis)
							return true;
				}
				if (Status == Vertragsstatus.Periodentext)
				{
					MatchCollection mcol = regexDateDE.Matches(Line);
					if (mcol.Count == 2 && DateTime.TryParse(mcol[0].Value, out Von) && DateTime.TryParse(mcol[1].Value, out Bis))
						if (StartDatum <= Von && Von <= Bis)
							return true;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("RegEx-Error: " + ex.Message, "Verträge");
			}
			return false;
		}
		/// <summary>
		/// Checks the role permission for the area; any area other than purchase or sales throws.
		/// The query selects active, already activated contracts with a due date whose reminder
		/// date has been reached and whose open-items flag matches. With a given Bearbeiter, it
		/// also requires visibility for that user, or that the due date is at least 3 days past.
		/// DISTINCT removes the duplicates from the visibility join. Loaded contracts not owned by
		/// the current user are kept only for the default admin or when the user appears in their
		/// visibility list.
		/// </summary>
		public static Vertrag[] GetOffeneWiederkehrendeBelege(FiBuModul.Base.WaWiBereich Bereich, User Bearbeiter, bool OffenePosten, BelegController Belegcontroller, Token Token)
		{
			if (Bereich == FiBuModul.Base.WaWiBereich.Einkauf)
			{
				User.Current.RollePermissionEx(Rolle.WaWi_Einkauf_VerträgeGenerieren, RolleAccess.None);
			}
			else if (Bereich == FiBuModul.Base.WaWiBereich.Verkauf)
			{
				User.Current.RollePermissionEx(Rolle.WaWi_Verkauf_VerträgeGenerieren, RolleAccess.None);
			}
			else
				throw new ArgumentException(Sprachtools.Translate("Bereich ungültig",new object[0]));
				
			DbConnection connection = DbConnection.Current;
			string dateFunction = connection.Functions.Date.ExpressionString;
			string filterString = "SELECT DISTINCT v.VertragID FROM vertraege v LEFT JOIN usersichtbarkeiten u ON u.VertragID = v.VertragID WHERE v.bAktiv>0 AND v.bAktivierungausstehend=0 AND NOT ISNULL(v.dateNaechsterTermin)";
			filterString += $" AND ({dateFunction}>=v.dateNaechsteErinnerung AND v.bNurOffenePostenErstellen={(OffenePosten ? 1 : 0)})";
			if (Bearbeiter != null)
				filterString += $" AND (u.UserID={Bearbeiter.ID} OR {dateFunction}>=DATE_ADD(v.dateNaechsterTermin,INTERVAL 3 DAY))";
			filterString += $" AND v.eWaWiBereich={Bereich.ID}";
			IList alleOffenenVerträgeIDs = connection.getSingleColumn_Raw(filterString);
			int idUserCurrent = User.Current.UserID;
			List<Vertrag> result = new List<Vertrag>();
			foreach (object id in alleOffenenVerträgeIDs)
			{
				Vertrag vertrag = new Vertrag((int)id, Belegcontroller, Token);
				if (vertrag.NächsterTermin != null)
				{
					if (vertrag.bearbeiterID != idUserCurrent && !User.Current.DefaultAdminUser)
					{
						UserSichtbarkeiten userSicht = vertrag.Sichtbarkeiten.ToList().FirstOrDefault((UserSichtbarkeiten V) => V.UserID == idUserCurrent);
						if (userSicht == null)
							continue;
					}
					result.Add(vertrag);
				}
			}
			return result.ToArray();
		}
		/// <summary>
		/// Returns null when no contract references the document as its main document.
		/// </summary>
		public static Vertrag GetVertragFromHauptBeleg(int BelegID, BelegController Belegcontroller, Token Token)
		{
			Vertrag vertrag = null;
			object VertragID = DbConnection.Current.getScalar($"SELECT VertragID FROM vertraege WHERE HauptbelegID={BelegID}");
			if (VertragID != null)
			{
				int vertragID = Convert.ToInt32(VertragID);
				if (dictVerträgeCache == null || !dictVerträgeCache.TryGetValue(vertragID, out vertrag))
					vertrag = new Vertrag(vertragID, Belegcontroller, Token);
			}
			return vertrag;
		}
		public static string GetVertragNummerFromHauptBeleg(int BelegID)
		{
			return DbConnection.Current.gettext($"SELECT aNummer FROM vertraege WHERE HauptbelegID={BelegID}");
		}
		/// <summary>
		/// IDs below 1 return -1 without a query.
		/// </summary>
		public static int GetPeriodeFromVertrag(int VertragID)
		{
			if (VertragID < 1)
				return -1;
			DbConnection connection = DbConnection.Current;
			return Convert.ToInt32(connection.getScalar($"SELECT {connection.Functions.SQL_Cache} aktPeriode FROM vertraege WHERE VertragID={VertragID}"));
		}
		/// <summary>
		/// Reads the text and article positions of document BelegID in BelegPosition order. Text
		/// positions carrying a valid date range mark the start of a period. Every position is
		/// assigned a target period, and changed values are written back through both tables'
		/// Update calls. Returns the latest period start found, or DateTime.MinValue when there is
		/// none.
		/// </summary>
		public static ZephirDate UpdateVertragsPerioden(int BelegID, DateTime StartDatum)
        {
			DbConnection connection = DbConnection.Current;
			// Keyed by BelegPosition across both tables, so a position number used by both a text
			// and an article position makes Add throw.
			SortedList<int, Perio> indizierteBelegpositionen = new SortedList<int, Perio>();
			// Keyed by start ticks plus position, so period texts sort by start date and then by
			// position.
			SortedList<long, Perio> indizierteTextpositionenNachBegin = new SortedList<long, Perio>();
			// Textpositionen prüfen
			ZephirDataTable dtTextpos = new ZephirDataTable(connection, "bestellungtextpositionen",
				"SELECT BestellungTextPositionenID,BelegPosition,aText,VertragsPeriode,eVertragsstatus FROM bestellungtextpositionen "
				+ $"WHERE BestellungID={BelegID} ORDER BY BelegPosition", new ColumnDescriptor[] { new ColumnDescriptor("Perio") }, new string[] { "BestellungTextPositionenID" });
			dtTextpos.First();
			while (!dtTextpos.EOF)
			{
				int pos = dtTextpos.GetInt32("BelegPosition");
				// NULL or negative stored periods count as 0.
				int istPeriode = dtTextpos.GetNullsafeInt("VertragsPeriode", 0);
				if (istPeriode < 0)
					istPeriode = 0;
				Perio p = new Perio()
				{
					IstPeriode = istPeriode,
					Textpos = PerioTextPosTyp.Normal,
					Cursor = dtTextpos.Cursor,
					Key = istPeriode * 1000000 + pos,
					Pos = pos,
				};
				indizierteBelegpositionen.Add(pos, p);
				// Stores the Perio object in the extra column, so the later passes over the table
				// can reach it again.
				dtTextpos["Perio"] = p;
				dtTextpos.Next();
			}
			// Artikelpositionen prüfen
			ZephirDataTable dtArtpos = new ZephirDataTable(connection, "bestellungartikelpositionen", "SELECT BestellungArtikelPositionenID,BelegPosition,VertragsPeriode FROM bestellungartikelpositionen "
				+ $"WHERE BestellungID={BelegID} ORDER BY BelegPosition", new ColumnDescriptor[] { new ColumnDescriptor("Perio") }, new string[] { "BestellungArtikelPositionenID" });
			dtArtpos.First();
			while (!dtArtpos.EOF)
			{
				int pos = dtArtpos.GetInt32("BelegPosition");
				int istPeriode = dtArtpos.GetNullsafeInt("VertragsPeriode", 0);
				if (istPeriode < 0)
					istPeriode = 0;
				Perio pp = new Perio()
				{
					IstPeriode = istPeriode,
					Textpos = PerioTextPosTyp.Keine,
					Cursor = dtArtpos.Cursor,
					Key = istPeriode * 1000000 + pos,
					Pos = pos,
				};
				indizierteBelegpositionen.Add(pos, pp);
				dtArtpos["Perio"] = pp;
				dtArtpos.Next();
			}
			// Periodenwechsel prüfen
			int periode = 0;
			DateTime neueBegin = DateTime.MinValue;
			bool alleOk = true;
			dtTextpos.First();
			while (!dtTextpos.EOF)
			{
				byte eStatus = dtTextpos.GetByte("eVertragsstatus");
				// Only the upper four bits are passed to CheckVonBisDate as the status; the lower
				// four bits are handled separately below.
				Vertragsstatus vs = (Vertragsstatus)(byte)(eStatus & 0xF0);
				bool statusTextPos = CheckVonBisDate(RichTextConverter.ConvertRtfToText(dtTextpos.GetString("aText")), vs, StartDatum, out DateTime vonDt, out DateTime bisDt);
				if (statusTextPos)
				{
					if (neueBegin < vonDt)
						neueBegin = vonDt;
					// Diese Textpos ist eine Periodentextposition
					Perio p = dtTextpos.GetValue("Perio") as Perio;
					p.Ende = bisDt;
					p.Start = vonDt;
					p.Textpos = PerioTextPosTyp.Zeitspanne;
					indizierteTextpositionenNachBegin.Add(vonDt.Ticks + p.Pos, p);
				}
				else
				{
					// A text without a date range has its status reset to 0 if any lower bit was
					// set. It belongs to the current period, which is at least 1.
					if ((eStatus & 0x0F) != 0)
						dtTextpos["eVertragsstatus"] = 0;
					if (periode == 0)
						periode = 1;
					if (dtTextpos.GetNullsafeInt("VertragsPeriode", -1) != periode)
						alleOk = false;
					dtTextpos.Next();
					continue; // nächste Pos
				}
				if (statusTextPos || (eStatus & 0x0F) != 0)
				{
					// A period text gets bit 0x01 when no lower bit is set, and 0x10 ORed in when
					// its upper four bits are not exactly 0x10. Each period text then opens the
					// next period number.
					if ((eStatus & 0x0F) == 0)
					{
						eStatus |= 0x01;
						dtTextpos["eVertragsstatus"] = eStatus;
					}
					if ((eStatus & 0xF0) != 0x10)
						dtTextpos["eVertragsstatus"] = eStatus | 0x10;
					++periode;
				}
				if (periode == 0)
					periode = 1;
				// Prüfen, ob die aktuelle Position in der ursprünglichen Periode liegt?
				if (dtTextpos.GetNullsafeInt("VertragsPeriode", -1) != periode)
					alleOk = false;
				dtTextpos.Next();
			}
			int sollPeriode = 0;
			// Numbers the period texts 1, 2, 3 in start-date order and sets SollPeriode where the
			// stored value is 0 or differs.
			if (!alleOk)
			{
				foreach (long k in indizierteTextpositionenNachBegin.Keys)
				{
					++sollPeriode;
					Perio p = indizierteTextpositionenNachBegin[k];
					if (p.IstPeriode == 0 || p.IstPeriode != sollPeriode)
						p.SollPeriode = sollPeriode;
				}
			}
			// Sollperioden für die Positionen, bei denen das in der vorherigen Prüfung noch nicht geschah, einsetzen.
			foreach (int k in indizierteBelegpositionen.Keys)
			{
				Perio p = indizierteBelegpositionen[k];
				if (p.ZielPeriode == 0)
				{
				  for (int i = p.Pos - 1; i >= 0; --i)
					{
						if (i == 0)
						{
							p.SollPeriode = 1;
							break;
						}
						if (indizierteBelegpositionen[i].ZielPeriode > 0)
						{
							p.SollPeriode = indizierteBelegpositionen[i].ZielPeriode;
							break;
						}
					}
				}
			}
			// Artikelpositionen, deren Periode nicht stimmt
			dtArtpos.First();
			while (!dtArtpos.EOF)
			{
				int pos = dtArtpos.GetInt32("BelegPosition");
				// Only rows whose stored period differs from the target are changed; Update then
				// writes them back.
				if (dtArtpos.GetNullsafeInt("VertragsPeriode", -1) != indizierteBelegpositionen[pos].ZielPeriode)
					dtArtpos["VertragsPeriode"] = indizierteBelegpositionen[pos].ZielPeriode;
				dtArtpos.Next();
			}
			dtArtpos.Update();
            // Textpositionen, die nicht stimmen
            dtTextpos.First();
			while (!dtTextpos.EOF)
			{
				int pos = dtTextpos.GetInt32("BelegPosition");
				if (dtTextpos.GetNullsafeInt("VertragsPeriode", -1) != indizierteBelegpositionen[pos].ZielPeriode)
					dtTextpos["VertragsPeriode"] = indizierteBelegpositionen[pos].ZielPeriode;
				dtTextpos.Next();
			}
            dtTextpos.Update();
            // PlausiCheck treats the returned DateTime.MinValue date as "no period found".
            return (ZephirDate)neueBegin;
		}

        /// <summary>
        /// Scans the main document's text positions, highest period first, for one with exactly two
        /// dates where startDatum &lt;= von &lt; bis. The first hit sets letzterTermin to von and
        /// returns the day after bis. Without a hit, the period counter is reset to 0,
        /// letzterTermin becomes the day before the start, and the start date is returned.
        /// </summary>
        internal System.DateTime StartTermin_NächstePeriode() {
			ZephirDataTable dtTextposBeginnNextPeriode = new ZephirDataTable(this.dbConn, "bestellungtextpositionen",
				"SELECT BestellungTextPositionenID,aText FROM bestellungtextpositionen "
				+ $"WHERE BestellungID={hauptBelegID} "
				+ "ORDER BY VertragsPeriode DESC", null, new string[] { "BestellungTextPositionenID" });
			dtTextposBeginnNextPeriode.First();
			while (!dtTextposBeginnNextPeriode.EOF)
			{
				string line = RichTextConverter.ConvertRtfToText(dtTextposBeginnNextPeriode.GetString("aText"));
				MatchCollection mcol;
				try
				{
					mcol = regexDateDE.Matches(line);
				}
				catch (Exception ex)
				{
					// A text that the regular expression cannot process is traced and skipped.
					Trace.WriteLine("RegEx-Error: " + ex.Message, "Verträge");
					dtTextposBeginnNextPeriode.Next();
					continue;
				}
				DateTime von, bis;
				if (mcol.Count == 2 && DateTime.TryParse(mcol[0].Value, out von) && DateTime.TryParse(mcol[1].Value, out bis) && startDatum <= von && von < bis)
				{
					letzterTermin = new ZephirDate(von);
					return bis.AddDays(1);
				}
				dtTextposBeginnNextPeriode.Next();
			}
			aktPeriode = 0;
			letzterTermin = new ZephirDate(startDatum.AddDays(-1));
			return this.startDatum;
		}
	#endregion
	}
}
