/*
 * Keeps the client's financial-accounting settings as one shared object built from the first
 * fibuparameter row. Account and tax-key objects are materialised lazily from stored IDs, and Save
 * writes everything back in a single transaction. GetFibuParameter creates that object once,
 * either by loading the row or, for a first setup, by wiping bookings and writing defaults.
 * UmstellungSKR switches the chart of accounts: it snapshots the current row under the old chart's
 * ID plus 100, then restores a snapshot of the new chart or assigns default accounts scaled to the
 * account-number length. NummernkreisErweiterung lengthens account and customer numbers under
 * table locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal.Schema;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Fenvito.Dal.Schema;
using CallaTia;
using CallaTia.Basis;

namespace FiBuModul.FiBuEinrichtung
{
	using Steuerschlüssel = FiBuModul.Steuerschlüssel.Steuerschlüssel;

	/// <summary>
	/// Einstellungen der Finanzbuchhaltung des Mandanten.
	/// </summary>
	
	public partial class FiBuParameter:ILockableDatensatz, IDatensatz, IDatabaseRow 
	{
	#region Private Felder

		/// <summary>
		/// The one shared instance handed out by GetFibuParameter, which only constructs an object
		/// while this is null, so the User and ErsteEinrichtung arguments of later calls have no
		/// effect. Save sets it to the instance just saved, and VorlJahresAbschluss replaces it
		/// with a freshly loaded one.
		/// </summary>
		private static FiBuParameter staticParameter;

		#region "Referenzen"

			/// <summary>
			/// Taken from the user in the constructor. With a null user it stays null, nothing is
			/// loaded, and members that query the database throw NullReferenceException.
			/// </summary>
			private DbConnection dbConn;
			private User user;
			/// <summary>
			/// Row lock for the fibuparameter row, created after the first load or the first
			/// insert. Editiermodus, QueryEditmode and LeaveEditmode delegate to it, and
			/// UmstellungSKR copies its VersionHash into the row it re-inserts.
			/// </summary>
			private DataRowLocker rowVersionInfo;

			private ZephirDate startFibu;

		#endregion

		#region "Werte"

			/// <summary>
			/// Enum-like settings. The getters of AufteilungBuchung, UStVoranmeldung, QStintervall,
			/// DatevSchnittstelle and SKR fill in a default on first read when the field is null.
			/// maske and kennzeichenEinstellung have no default.
			/// </summary>
			private AufteilungsTyp aufteilung;
			private Kontonummern kontoNr;
			private Maske maske;
            private SachKontoRahmen sKR;
			private Abrechnungsintervall ustVoranmeldung;
			private Abrechnungsintervall qStintervall;
            private KennzeichenEinstellung kennzeichenEinstellung;
            private DatevSchnittstelle datev;			
			
			/// <summary>
			/// Process-wide cache of the 0 % tax key, filled on the first read of
			/// NullSteuerschlüssel and kept from then on. The SteuerschlüsselEinkauf and
			/// SteuerschlüsselVerkauf accessors compare against and store its ID.
			/// </summary>
			public static Steuerschlüssel nullSteuerschlüssel;
			/// <summary>
			/// Cached tax-key objects. The matching int ID fields further down hold the stored
			/// values, and each getter reloads the object whenever the cache is null or carries a
			/// different ID.
			/// </summary>
			private Steuerschlüssel qStSchlüsselGewinn;
			private Steuerschlüssel qStSchlüsselGwSt;
			private Steuerschlüssel qStSchlüsselMwSt;
			private Steuerschlüssel steuerschlüsselEinkauf;
			private Steuerschlüssel steuerschlüsselVerkauf;
			
			/// <summary>
			/// Current business year. DateBeginnJahr, DateEndeJahr and RumpfJahr read and write
			/// through it, so they throw while it is null. Save persists it with jahr.Save before
			/// the settings row.
			/// </summary>
			private GeschaeftsJahr jahr;
			
			/// <summary>
			/// Reminder levels, each built lazily by its getter with this instance's user and kept
			/// for the instance's lifetime. Save copies the fee of level 3 to higher levels through
			/// UpdateMahnStufe.
			/// </summary>
			private MahnStufe mahnStufe0;
			private MahnStufe mahnStufe1;
			private MahnStufe mahnStufe2;
			private MahnStufe mahnStufe3;
			private MahnStufe mahnStufeZinsen;

			/// <summary>
			/// Fetched by Load and by the first setup through
			/// MahnwesenEinrichtung.GetMahnwesenEinrichtung. Save calls its Save inside the same
			/// transaction, so Save needs it to be set.
			/// </summary>
			private MahnwesenEinrichtung mahnwesen;

			/// <summary>
			/// Cached ledger-account objects. Each one pairs with an int ID field further down;
			/// Load fills that ID and the getters treat it as the source. An object is rebuilt
			/// whenever it is null or its ID differs, and Load nulls most of these so the next read
			/// reloads.
			/// </summary>
			private IKontoInterface aufwendungenKurskonto;
			private IKontoInterface erlöskonto;
			private IKontoInterface erträgeKurskonto;
			private IKontoInterface forderungenkonto;
			private IKontoInterface hauptkassekonto;
			private IKontoInterface kassekonto;
			private IKontoInterface kostenkonto;
			private IKontoInterface kuSkontikonto;
			private IKontoInterface kuSkontikontoSrv;
			private IKontoInterface liSkontikonto;
			private IKontoInterface mwsteuerkontoSrv;
			private IKontoInterface mwStkonto;
			private IKontoInterface postenkonto;
			private IKontoInterface postenkontoKasse;
			private IKontoInterface qStGewinnEinkaufkonto;
			private IKontoInterface qStGewinnVerkaufkonto;
			private IKontoInterface qStGwStEinkaufkonto;
			private IKontoInterface qStGwStVerkaufkonto;
			private IKontoInterface qStMwStEinkaufkonto;
			private IKontoInterface qStMwStVerkaufkonto;
			private IKontoInterface saldenvortragKukonto;
			private IKontoInterface saldenvortragLikonto;
			private IKontoInterface saldenvortragSKkonto;
			private IKontoInterface transitKasseKonto;
			private IKontoInterface verbindlichkeitenkonto;
			private IKontoInterface vorsteuerkonto;
			private IKontoInterface vorsteuerkontoSrv;

		#endregion

		#region "bools"

			private bool belegeEinzelnVerbuchen;
			private bool anhänge;
			private bool automatikSaldenVortragVorjahre;
			private bool dateBeginnGeändert;
			private bool eingerichtet;
			/// <summary>
			/// True while the record is being created by the first setup; Load and a successful
			/// Save set it back to false.
			/// </summary>
			private bool isNew;
			private bool kstRechnung;
			private bool ktrRechnung;
			private bool löschSperre;
			/// <summary>
			/// Changed flag. SetModified and the property setter raise it and Save clears it; the
			/// first setup leaves it raised at the end.
			/// </summary>
			private bool modified;
			private bool neuNummerierung;
			private bool nullBelegeVerbuchen;
			/// <summary>
			/// Public static flag, raised once the NullSteuerschlüssel getter has loaded the 0 %
			/// key.
			/// </summary>
			public static bool NullSteuerschlüsselgeladen;
			private bool sollBesteuerung;
			private bool vorsteuervortrag;

		#endregion

		#region "Decimals"

			private decimal minBetrag;
			private decimal vorsteuervortragBetrag;
			private decimal zinssatz;
		#endregion

	#region "ints"

			/// <summary>
			/// Stored account ID. Setting the property to null writes 0 here, and Load writes 0 for
			/// a database NULL.
			/// </summary>
			private int aufwendungenKurskontoID;

			#region Standardkunden /-lieferanteneinstellung
			/// <summary>
			/// Die Absenderkundenid (welche den Anbieter darstellt) ID mit dem Wert 1.
			/// </summary>
			private const int DEFAULT_KUNDEN_ID = 1;

			/// <summary>
			/// Der Anbieter repräsentiert den Absender, welcher in der Kundendatenbank bspw. durch Lieferanten gespeichert wird (Kundenstamm, Lagereinzelbestellung) 
			/// </summary>
			private const int DEFAULT_LIFERANT_ID = 2;
			#endregion

			private int erlöskontoID;
			private int erträgeKurskontoID;
			/// <summary>
			/// Key of the row read by Load. Save updates the row with this key and
			/// Clone_FiBuParameter copies from it.
			/// </summary>
			private int fibuParameterID;
			private int forderungenkontoID;
			private int hauptkassekontoID;
			private int jahrID;
			private int kassekontoID;
			private int kostenkontoID;
			/// <summary>
			/// Read from the database as a 16-bit value and widened to int.
			/// </summary>
			private int kreditlimitJahre;
			private int kuSkontikontoID;
			private int kuSkontikontoSrvID;
			private int liSkontikontoID;
			private int mahnRhythmus;
			/// <summary>
			/// Raw maximum reminder level. The MaxMahnStufe property maps values of 0 or below to 1
			/// on both get and set.
			/// </summary>
			private int maxMahnStufe;
			private int mwsteuerkontoSrvID;
			private int mwStkontoID;
			private int nachkomma;
			private int postenkontoID;
			/// <summary>
			/// Load sets this to -1 when the fibuparameter table has no KontoPostenKasse column,
			/// and to 0 when the column holds NULL.
			/// </summary>
			private int postenkontoKasseID;
			private int qStGewinnVerkaufkontoID;
			private int qStGewinnEinkaufkontoID;
			private int qStGwStVerkaufkontoID;
			private int qStGwStEinkaufkontoID;
			private int qStMwStVerkaufkontoID;
			private int qStMwStEinkaufkontoID;
			private int qStSchlüsselGewinnID;
			private int qStSchlüsselGwStID;
			private int qStSchlüsselMwStID;
			private int saldenvortragKukontoID;
			private int saldenvortragLikontoID;
			private int saldenvortragSKkontoID;
			/// <summary>
			/// Tax-key IDs for purchase and sales. Unlike the account IDs, setting the property to
			/// null stores the 0 % key's ID here rather than 0.
			/// </summary>
			private int stSchlEinkaufID;
			private int stSchlVerkaufID;
			private int transitKasseKontoID;
			private int verbindlichkeitenkontoID;
			private int vorsteuerkontoID;
			private int vorsteuerkontoSrvID;
			private int zahlungsfrist;
			private int zinsenMahnStufe;

            /// <summary>
            /// Key numbers that Steuerschlüssel19ProzentLaden searches for first within the current
            /// chart. If no key matches, it falls back to a search by rate 19 and key type.
            /// </summary>
            private int STEUERSCHLUESSEL_EINKAUF = 519;
            private int STEUERSCHLUESSEL_VERKAUF = 19;

		#endregion

		#region "sbytes"

			/// <summary>
			/// Signed byte read from and written to the column ZMOption.
			/// </summary>
			private sbyte zmOption;

		#endregion

	#endregion

		#region "Konstruktoren"

		/// <summary>
		/// Private; instances only come from GetFibuParameter and VorlJahresAbschluss. With a null
		/// user nothing is loaded and dbConn stays null. Otherwise ErsteEinrichtung chooses between
		/// a full reset with defaults and reading the stored row.
		/// </summary>
		private FiBuParameter(User User, bool ErsteEinrichtung)
		{
			this.user=User;
			
			if(user!=null)
			{
				dbConn=user.Datenbankverbindung;

				if(ErsteEinrichtung)
					ErsteFiBuEinrichtung();
				else
					Load();
			}				
		}
		#endregion

		#region "Properties"

		/// <summary>
		/// Plain setting without a default; Load fills it from eKennzeichen and Save writes it
		/// back.
		/// </summary>
		public KennzeichenEinstellung KennzeichenEinstellung
        {
            get
            {
                return this.kennzeichenEinstellung;
            }
            set 
            {
                this.kennzeichenEinstellung = value;
            }
        }

        /// <summary>
		/// Mahnstufe Zahlungserinnerung
		/// </summary>
		public MahnStufe MahnStufe0 {
			get {
				// Built on the first read for level number 0 with this instance's user, then
				// reused. Levels 1 to 3 below follow the same lazy pattern.
				if(mahnStufe0 == null) {
					mahnStufe0 = new MahnStufe(user, 0);
				}
				return mahnStufe0;
			}
		}
		
		/// <summary>
		/// Mahnstufe 1
		/// </summary>
		public MahnStufe MahnStufe1 {
			get {
				if(mahnStufe1 == null) {
					mahnStufe1 = new MahnStufe(user, 1);
				}
				return mahnStufe1;
			}
		}
        
        /// <summary>
		/// Mahnstufe 2
		/// </summary>
		public MahnStufe MahnStufe2 {
			get {
                if (mahnStufe2 == null)
                {
					mahnStufe2 = new MahnStufe(user, 2);
				}
				return mahnStufe2;
			}
		}
		
		/// <summary>
		/// Mahnstufe 3
		/// </summary>
		public MahnStufe MahnStufe3 {
			get {
                if (mahnStufe3 == null)
                {
					mahnStufe3 = new MahnStufe(user, 3);
				}
				return mahnStufe3;
			}
		}
		
		/// <summary>
		/// Mahnstufe Zinsen
		/// </summary>
		public MahnStufe MahnStufeZinsen {
			
			// The level number comes from ZinsenMahnStufe, which is never below 1. For example, a
			// stored zinsenMahnStufe of 0 gives level 1.
			get { 

                if (mahnStufeZinsen == null)
                {
					mahnStufeZinsen = new MahnStufe(user, ZinsenMahnStufe);
				}
				return mahnStufeZinsen;
			}
		
			// Stores a new MahnStufe built from value.MahnStufeNr rather than the passed object. A
			// null value therefore throws NullReferenceException, and the zinsenMahnStufe field
			// stays unchanged.
			set {
				mahnStufeZinsen = new MahnStufe(user, value.MahnStufeNr);
			}
		}

		/// <summary>
		/// AufteilungsTyp: Art in der gebucht wird
		/// </summary>
		public AufteilungsTyp AufteilungBuchung {	
			
			get {

				// Fills in allesAufteilen on first read, so once called the getter does not return
				// null.
				if(aufteilung==null)
				{
					aufteilung = AufteilungsTyp.allesAufteilen;
				}
				return aufteilung;
			}
	
			set {
				aufteilung = value;
			}
		}

		/// <summary>
		/// USt-Voranmeldung wird monatlich, viertel- oder halbjährlich eingereicht
		/// </summary>
		public Abrechnungsintervall UStVoranmeldung {

			get{
				// The default depends on the chart: bimonthly when SKRKolumbienEingestellt is
				// true, monthly otherwise. That flag reads SKR, which itself defaults to SKR03.
				if(ustVoranmeldung == null)
				{
					if(!SKRKolumbienEingestellt)
						ustVoranmeldung = Abrechnungsintervall.Monatliche;
					else
						ustVoranmeldung = Abrechnungsintervall.Zweimonatlich;
				}
				return ustVoranmeldung;
			}
			
			set{
				ustVoranmeldung = value;
			}
		}

		public Abrechnungsintervall QStintervall {

			get{
				// Both branches pick Monatliche, so the default is monthly whatever the chart.
				if(qStintervall == null)
				{
					if(!SKRKolumbienEingestellt) //man kann im Kolumbienkontenplan wählen vierteljährlich und monatlich (zweimonatlich war hier die Standardeinstellung)
						qStintervall = Abrechnungsintervall.Monatliche;
					else
						qStintervall = Abrechnungsintervall.Monatliche;
				}
				return qStintervall;
			}

			set{
				qStintervall = value;
			}
		}

		public DatevSchnittstelle DatevSchnittstelle {

			get{
				// Defaults to keineAuslagerung. Save reads the property, so a null field is stored
				// as that default.
				if(datev == null)
				{
					datev = DatevSchnittstelle.keineAuslagerung;
				}
				return datev;
			}

			set{
				datev = value;
			}
		}

		public Maske Maske {

			get{
				return maske;
			}

			set{
				maske = value;
			}
		}

        public SachKontoRahmen SKR
        {
			get {

                // Assigns and returns SKR03 when no chart is set. Quellensteuermöglich reads the
                // field directly and does not get this default.
                if (sKR != null)
					return sKR;
                return sKR = SachKontoRahmen.SKR03;
			}

			set {
				sKR = value;
			}

		}

		public Kontonummern Kontonummern
        {
			get {

				// When no format is set, kontonummernfestlegen derives one from the longest stored
				// account number of the chart, which costs a database query.
				if (kontoNr == null)
				{
					kontonummernfestlegen();
				}
				return kontoNr;
			}

			set {
				kontoNr = value;
			}

		}

		/// <summary>
		/// Beginndatum des Geschäftsjahres
		/// </summary>
		public DateTime DateBeginnJahr {
			// Delegates to the business-year object, so a change reaches the database only when
			// Save calls jahr.Save. Save resets the booking periods only if DateBeginnJahrGeändert
			// has also been set.
			get {
				return jahr.DateBeginn;
			}

			set {
				jahr.DateBeginn = value;
			}
		}

		/// <summary>
		/// Enddatum des Geschäftsjahres
		/// </summary>
		public DateTime DateEndeJahr {
			get {
				return jahr.DateEnde;
			}

			set {
				jahr.DateEnde = value;
			}
		}

		public ZephirDate StartFibu {
            get {
                return this.startFibu;
            }
            set { this.startFibu = value; }
        }

		/// <summary>
		/// GeschäftsJahr-Objekt
		/// </summary>
		public GeschaeftsJahr Jahr {
			get {
				return jahr;
			}

			// Replaces the object without updating jahrID. Save writes jahr.ID to
			// GeschaeftsJahrID.
			set {
				jahr = value;
			}
		}
		
		/// <summary>
		/// Aufwendungenkonto für Kursdifferenzen
		/// </summary>
		public IKontoInterface AufwendungenKurskonto 
		{
			get {
				// All account getters follow this pattern. A SachKonto is rebuilt from the stored
				// ID when nothing is cached or the cached account has another ID. If IsValidID
				// rejects the stored ID, the cached value is returned unchanged; for example,
				// right after Load with an ID of 0 it returns null.
				if(aufwendungenKurskonto==null || (aufwendungenKurskonto!=null && aufwendungenKurskontoID!=aufwendungenKurskonto.ID))
				{
					if(DatensatzToolkit.IsValidID(aufwendungenKurskontoID))
						aufwendungenKurskonto = new SachKonto(aufwendungenKurskontoID);
				}
				return aufwendungenKurskonto;
			}
			set {
				// Keeps ID and object in step. Null stores ID 0, so the getter returns null until
				// a valid ID is set.
				aufwendungenKurskontoID=value==null?0:value.ID;
				aufwendungenKurskonto=value;
			}
		}

		/// <summary>
		/// Erlöskonto für Forderungen
		/// </summary>
		public IKontoInterface Erlöskonto {
			get {
				if(erlöskonto==null || (erlöskonto!=null && erlöskontoID!=erlöskonto.ID))
				{
					if(DatensatzToolkit.IsValidID(erlöskontoID))
						erlöskonto = new SachKonto(erlöskontoID);
				}
				return erlöskonto;
			}
			set {
				erlöskontoID=value==null?0:value.ID;
				erlöskonto=value;
			}
		}

		/// <summary>
		/// Ertragskonto für Kursdifferenzen
		/// </summary>
		public IKontoInterface ErträgeKurskonto 
		{
			get {
				if(erträgeKurskonto==null || (erträgeKurskonto!=null && erträgeKurskontoID!=erträgeKurskonto.ID))
				{
					if(DatensatzToolkit.IsValidID(erträgeKurskontoID))
						erträgeKurskonto = new SachKonto(erträgeKurskontoID);
				}
				return erträgeKurskonto;
			}
			set {
				erträgeKurskontoID=value==null?0:value.ID;
				erträgeKurskonto=value;
			}
		}

		/// <summary>
		/// Forderungskonto für Forderungen
		/// </summary>
		public IKontoInterface Forderungenkonto 
		{
			get {
				if(forderungenkonto==null || (forderungenkonto!=null && forderungenkontoID!=forderungenkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(forderungenkontoID))
						forderungenkonto = new SachKonto(forderungenkontoID);
				}
				return forderungenkonto;
			}
			set {
				forderungenkontoID=value==null?0:value.ID;
				forderungenkonto=value;
			}
		}

		/// <summary>
		/// Hauptkasse-Konto (bzw. zweite Kasse)
		/// </summary>
		public IKontoInterface Hauptkassekonto 
		{
			get {
				if(hauptkassekonto==null || (hauptkassekonto!=null && hauptkassekontoID!=hauptkassekonto.ID))
				{
					if(DatensatzToolkit.IsValidID(hauptkassekontoID))
						hauptkassekonto = new SachKonto(hauptkassekontoID);
				}
				return hauptkassekonto;
			}
			set {
				hauptkassekontoID=value==null?0:value.ID;
				hauptkassekonto=value;
			}
		}
		/// <summary>
		/// Kasse
		/// </summary>
		public IKontoInterface Kassekonto 
		{
			get {
				if(kassekonto==null || (kassekonto!=null && kassekontoID!=kassekonto.ID))
				{
					if(DatensatzToolkit.IsValidID(kassekontoID))
						kassekonto = new SachKonto(kassekontoID);
				}
				return kassekonto;
			}
			set {
				kassekontoID=value==null?0:value.ID;
				kassekonto=value;
			}
		}

        /// <summary>
		/// Kostenkonto (bzgl. Einkauf)
		/// </summary>
		public IKontoInterface Kostenkonto 
		{
			get {
				if(kostenkonto==null || (kostenkonto!=null && kostenkontoID!=kostenkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(kostenkontoID))
						kostenkonto = new SachKonto(kostenkontoID);
				}
				return kostenkonto;
			}
			set {
				kostenkontoID=value==null?0:value.ID;
				kostenkonto=value;
			}
		}
		/// <summary>
		/// Kundenskontiekonto für Verkauf
		/// </summary>
		public IKontoInterface KuSkontikonto 
		{
			get {
				if(kuSkontikonto==null || (kuSkontikonto!=null && kuSkontikontoID!=kuSkontikonto.ID))
				{
					if(DatensatzToolkit.IsValidID(kuSkontikontoID))
						kuSkontikonto = new SachKonto(kuSkontikontoID);
				}
				return kuSkontikonto;
			}
			set {
				kuSkontikontoID=value==null?0:value.ID;
				kuSkontikonto=value;
			}
		}

        /// <summary>
        /// Kundenskontiekonto für Dienstleistungsverkauf
        /// </summary>
        public IKontoInterface KuSkontikontoSrv
        {
            get
            {
                if (kuSkontikontoSrv == null || (kuSkontikontoSrv != null && kuSkontikontoSrvID != kuSkontikontoSrv.ID))
                {
                    if (DatensatzToolkit.IsValidID(kuSkontikontoSrvID))
                        kuSkontikontoSrv = new SachKonto(kuSkontikontoSrvID);
                }
                return kuSkontikontoSrv;
            }
            set
            {
                kuSkontikontoSrvID = value == null ? 0 : value.ID;
                kuSkontikontoSrv = value;
            }
        }

		/// <summary>
		/// Lieferantenskontiekonto für Einkauf
		/// </summary>
		public IKontoInterface LiSkontikonto 
		{
			get {
				if(liSkontikonto==null || (liSkontikonto!=null && liSkontikontoID!=liSkontikonto.ID))
				{
					if(DatensatzToolkit.IsValidID(liSkontikontoID))
						liSkontikonto = new SachKonto(liSkontikontoID);
				}
				return liSkontikonto;
			}
			set {
				liSkontikontoID=value==null?0:value.ID;
				liSkontikonto=value;
			}
		}
		/// <summary>
		/// Mehrwertsteuerkonto für Einkauf (Bestellung, RES)
		/// </summary>
		public IKontoInterface MwStkonto 
		{
			get {
				if(mwStkonto==null || (mwStkonto!=null && mwStkontoID!=mwStkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(mwStkontoID))
						mwStkonto = new SachKonto(mwStkontoID);
				}
				return mwStkonto;
			}
			set {
				mwStkontoID=value==null?0:value.ID;
				mwStkonto=value;
			}
		}
		
		/// <summary>
		/// Mehrwertsteuerkonto für Dienstleistungseinkauf (Bestellung)
		/// </summary>
		public IKontoInterface MwStkontoSrv 
		{
			get {
				if(mwsteuerkontoSrv==null || (mwsteuerkontoSrv!=null && mwsteuerkontoSrvID!=mwsteuerkontoSrv.ID))
				{
					if(DatensatzToolkit.IsValidID(mwsteuerkontoSrvID))
						mwsteuerkontoSrv = new SachKonto(mwsteuerkontoSrvID);
				}
				return mwsteuerkontoSrv;
			}
			set {
				mwsteuerkontoSrvID=value==null?0:value.ID;
				mwsteuerkontoSrv=value;
			}
		}

		/// <summary>
		/// Einkaufskonto für QSt-Verbindlichkeiten aus Verkaufsquellensteuer
		/// </summary>
		public IKontoInterface QStGewinnEinkaufkonto 
		{
			get {
				if(qStGewinnEinkaufkonto == null || (qStGewinnEinkaufkonto != null && qStGewinnEinkaufkontoID != qStGewinnEinkaufkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(qStGewinnEinkaufkontoID))
						qStGewinnEinkaufkonto = new SachKonto(qStGewinnEinkaufkontoID);
				}
				return qStGewinnEinkaufkonto;
			}
			set {
				qStGewinnEinkaufkontoID=value==null?0:value.ID;
				qStGewinnEinkaufkonto=value;
			}
		}
		
		/// <summary>
		/// Verkaufskonto für QSt-Forderungen aus Einkaufsquellensteuer
		/// </summary>
		public IKontoInterface QStGewinnVerkaufkonto 
		{
			get {
				if(qStGewinnVerkaufkonto == null || (qStGewinnVerkaufkonto != null && qStGewinnVerkaufkontoID != qStGewinnVerkaufkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(qStGewinnVerkaufkontoID))
						qStGewinnVerkaufkonto = new SachKonto(qStGewinnVerkaufkontoID);
				}
				return qStGewinnVerkaufkonto;
			}
			set {
				qStGewinnVerkaufkontoID=value==null?0:value.ID;
				qStGewinnVerkaufkonto=value;
			}
		}
		
		
		/// <summary>
		/// Einkaufskonto für QSt-Verbindlichkeiten aus Verkaufsquellensteuer
		/// </summary>
		public IKontoInterface QStGwStEinkaufkonto 
		{
			get {
				if(qStGwStEinkaufkonto == null || (qStGwStEinkaufkonto != null && qStGwStEinkaufkontoID != qStGwStEinkaufkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(qStGwStEinkaufkontoID))
						qStGwStEinkaufkonto = new SachKonto(qStGwStEinkaufkontoID);
				}
				return qStGwStEinkaufkonto;
			}
			set {
				qStGwStEinkaufkontoID=value==null?0:value.ID;
				qStGwStEinkaufkonto=value;
			}
		}
		
		/// <summary>
		/// Verkaufskonto für QSt-Forderungen aus Einkaufsquellensteuer
		/// </summary>
		public IKontoInterface QStGwStVerkaufkonto 
		{
			get {
				if(qStGwStVerkaufkonto == null || (qStGwStVerkaufkonto != null && qStGwStVerkaufkontoID != qStGwStVerkaufkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(qStGwStVerkaufkontoID))
						qStGwStVerkaufkonto = new SachKonto(qStGwStVerkaufkontoID);
				}
				return qStGwStVerkaufkonto;
			}
			set {
				qStGwStVerkaufkontoID=value==null?0:value.ID;
				qStGwStVerkaufkonto=value;
			}
		}
		
		/// <summary>
		/// Einkaufskonto für QSt-Verbindlichkeiten aus Verkaufsquellensteuer
		/// </summary>
		public IKontoInterface QStMwStEinkaufkonto 
		{
			get {
				if(qStMwStEinkaufkonto == null || (qStMwStEinkaufkonto != null && qStMwStEinkaufkontoID != qStMwStEinkaufkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(qStMwStEinkaufkontoID))
						qStMwStEinkaufkonto = new SachKonto(qStMwStEinkaufkontoID);
				}
				return qStMwStEinkaufkonto;
			}
			set {
				qStMwStEinkaufkontoID=value==null?0:value.ID;
				qStMwStEinkaufkonto=value;
			}
		}
		
		/// <summary>
		/// Verkaufskonto für QSt-Forderungen aus Einkaufsquellensteuer
		/// </summary>
		public IKontoInterface QStMwStVerkaufkonto 
		{
			get {
				if(qStMwStVerkaufkonto == null || (qStMwStVerkaufkonto != null && qStMwStVerkaufkontoID != qStMwStVerkaufkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(qStMwStVerkaufkontoID))
						qStMwStVerkaufkonto = new SachKonto(qStMwStVerkaufkontoID);
				}
				return qStMwStVerkaufkonto;
			}
			set {
				qStMwStVerkaufkontoID=value==null?0:value.ID;
				qStMwStVerkaufkonto=value;
			}
		}

		/// <summary>
		/// Postenkonto
		/// </summary>
		public IKontoInterface Postenkonto 
		{
			get {
				if(postenkonto==null || (postenkonto!=null && postenkontoID!=postenkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(postenkontoID))
						postenkonto = new SachKonto(postenkontoID);
				}
				return postenkonto;
			}
			set {
				postenkontoID=value==null?0:value.ID;
				postenkonto=value;
			}
		}
		
		/// <summary>
		/// Postenkonto für die Kasse
		/// </summary>
		public IKontoInterface PostenkontoKasse 
		{
			get {
				// For the -1 that Load writes when the column is missing,
				// DatensatzToolkit.IsValidID decides whether a SachKonto is built. Save passes the
				// cached field postenkontoKasse rather than this property, so this getter's reload
				// does not run there.
				if(postenkontoKasse==null || (postenkontoKasse!=null && postenkontoKasseID!=postenkontoKasse.ID))
				{
					if(DatensatzToolkit.IsValidID(postenkontoKasseID))
						postenkontoKasse = new SachKonto(postenkontoKasseID);
				}
				return postenkontoKasse;
			}
			set {
				postenkontoKasseID=value==null?0:value.ID;
				postenkontoKasse=value;
			}
		}
		
		/// <summary>
		/// Saldovortragskonto für Kunden
		/// </summary>
		public IKontoInterface SaldenvortragKukonto 
		{
			get {
				if(saldenvortragKukonto==null || (saldenvortragKukonto!=null && saldenvortragKukontoID!=saldenvortragKukonto.ID))
				{
					if(DatensatzToolkit.IsValidID(saldenvortragKukontoID))
						saldenvortragKukonto = new SachKonto(saldenvortragKukontoID);
				}
				return saldenvortragKukonto;
			}
			set {
				saldenvortragKukontoID=value==null?0:value.ID;
				saldenvortragKukonto=value;
			}
		}
		
		/// <summary>
		/// Saldovortragskonto für Lieferanten
		/// </summary>
		public IKontoInterface SaldenvortragLikonto 
		{
			get {
				if(saldenvortragLikonto==null || (saldenvortragLikonto!=null && saldenvortragLikontoID!=saldenvortragLikonto.ID))
				{
					if(DatensatzToolkit.IsValidID(saldenvortragLikontoID))
						saldenvortragLikonto = new SachKonto(saldenvortragLikontoID);
				}
				return saldenvortragLikonto;
			}
			set {
				saldenvortragLikontoID=value==null?0:value.ID;
				saldenvortragLikonto=value;
			}
		}
		
		/// <summary>
		/// Saldovortragskonto für Sachkonten
		/// </summary>
		public IKontoInterface SaldenvortragSKkonto 
		{
			get {
				
				if(saldenvortragSKkonto==null || (saldenvortragSKkonto!=null && saldenvortragSKkontoID!=saldenvortragSKkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(saldenvortragSKkontoID))
						saldenvortragSKkonto = new SachKonto(saldenvortragSKkontoID);
				}
				return saldenvortragSKkonto;
			}
			set {
				saldenvortragSKkontoID=value==null?0:value.ID;
				saldenvortragSKkonto=value;
			}
		}

		/// <summary>
		/// Transitkonto einer Kasse
		/// </summary>
		public IKontoInterface TransitKasseKonto 
		{
			get {
				
				// Load does not null this cache. The getter still rebuilds it whenever the
				// transitKasseKontoID read by Load differs from the cached account's ID.
				if(transitKasseKonto==null || (transitKasseKonto!=null && transitKasseKontoID!=transitKasseKonto.ID))
				{
					if(DatensatzToolkit.IsValidID(transitKasseKontoID))
						transitKasseKonto = new SachKonto(transitKasseKontoID);
				}
				return transitKasseKonto;
			}
			set {
				transitKasseKontoID=value==null?0:value.ID;
				transitKasseKonto=value;
			}
		}
		
		/// <summary>
		/// Verbindlichkeitenkonto für Verbindlichkeiten
		/// </summary>
		public IKontoInterface Verbindlichkeitenkonto 
		{
			get {
				if(verbindlichkeitenkonto==null || (verbindlichkeitenkonto!=null && verbindlichkeitenkontoID!=verbindlichkeitenkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(verbindlichkeitenkontoID))
						verbindlichkeitenkonto = new SachKonto(verbindlichkeitenkontoID);
				}
				return verbindlichkeitenkonto;
			}
			set {
				verbindlichkeitenkontoID=value==null?0:value.ID;
				verbindlichkeitenkonto=value;
			}
		}

		/// <summary>
		/// Vorsteuerkonto für Einkauf (Bestellung, RES)
		/// </summary>
		public IKontoInterface Vorsteuerkonto 
		{
			get {
				if(vorsteuerkonto==null || (vorsteuerkonto!=null && vorsteuerkontoID!=vorsteuerkonto.ID))
				{
					if(DatensatzToolkit.IsValidID(vorsteuerkontoID))
						vorsteuerkonto = new SachKonto(vorsteuerkontoID);
				}
				return vorsteuerkonto;
			}
			set {
				vorsteuerkontoID=value==null?0:value.ID;
				vorsteuerkonto=value;
			}
		}
		
		/// <summary>
		/// Vorsteuerkonto für Dienstleistungseinkauf (Bestellung)
		/// </summary>
		public IKontoInterface VorsteuerkontoSrv 
		{
			get {
				if(vorsteuerkontoSrv==null || (vorsteuerkontoSrv!=null && vorsteuerkontoSrvID!=vorsteuerkontoSrv.ID))
				{
					if(DatensatzToolkit.IsValidID(vorsteuerkontoSrvID))
						vorsteuerkontoSrv = new SachKonto(vorsteuerkontoSrvID);
				}
				return vorsteuerkontoSrv;
			}
			set {
				vorsteuerkontoSrvID=value==null?0:value.ID;
				vorsteuerkontoSrv=value;
			}
		}

		/// <summary>
		/// 0%-Steuerschlüssel. Er stellt einen Symbolischen Steuerschlüssel dar der den SubSachkonten nichts hinzufügt.
		/// </summary>
		public static Steuerschlüssel NullSteuerschlüssel
		{
			// Static and shared. It is loaded once through User.Current with
			// Steuerschlüssel.NullSchlüsselNummer, independent of any instance's user, and then
			// reused.
			get
			{
				if(nullSteuerschlüssel==null) {
					nullSteuerschlüssel = Steuerschlüssel.SteuerschlüsselLaden(User.Current, Steuerschlüssel.NullSchlüsselNummer);
					NullSteuerschlüsselgeladen = true;
				}
				return nullSteuerschlüssel;
			}
		}

		/// <summary>
		/// Steuerschlüssel für Gewinn
		/// </summary>
		public Steuerschlüssel QStschlüsselGewinn 
		{
			get {
				// Uses the same reload rule as the account getters, but fetches the key with
				// Steuerschlüssel.LoadSpeicherobjekt.
				if(qStSchlüsselGewinn==null || (qStSchlüsselGewinn!=null && qStSchlüsselGewinnID!=qStSchlüsselGewinn.ID))
				{
					if(DatensatzToolkit.IsValidID(qStSchlüsselGewinnID))
						qStSchlüsselGewinn = Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselGewinnID);
				}
				return qStSchlüsselGewinn;
			}
			set {
				qStSchlüsselGewinnID=value==null?0:value.ID;
				qStSchlüsselGewinn=value;
			}
		}
		/// <summary>
		/// Steuerschlüssel für GWSt
		/// </summary>
		public Steuerschlüssel QStschlüsselGwSt 
		{
			get {
				if(qStSchlüsselGwSt==null || (qStSchlüsselGwSt!=null && qStSchlüsselGwStID!=qStSchlüsselGwSt.ID))
				{
					if(DatensatzToolkit.IsValidID(qStSchlüsselGwStID))
						qStSchlüsselGwSt = Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselGwStID);
				}
				return qStSchlüsselGwSt;
			}
			set {
				qStSchlüsselGwStID=value==null?0:value.ID;
				qStSchlüsselGwSt=value;
			}
		}
		
		/// <summary>
		/// Steuerschlüssel für MwSt
		/// </summary>
		public Steuerschlüssel QStschlüsselMwSt 
		{
			get {
				if(qStSchlüsselMwSt==null || (qStSchlüsselMwSt!=null && qStSchlüsselMwStID!=qStSchlüsselMwSt.ID))
				{
					if(DatensatzToolkit.IsValidID(qStSchlüsselMwStID))
						qStSchlüsselMwSt = Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselMwStID);
				}
				return qStSchlüsselMwSt;
			}
			set {
				qStSchlüsselMwStID=value==null?0:value.ID;
				qStSchlüsselMwSt=value;
			}
		}
		
		/// <summary>
		/// Steuerschlüssel für den Einkauf mit MwSt
		/// </summary>
		public Steuerschlüssel SteuerschlüsselEinkauf 
		{
			get {
                // Accepts the 0 % key's ID as well as any ID that IsValidID allows. Reading this
                // property therefore always loads NullSteuerschlüssel first. The key is then
                // reloaded when the cache is empty or holds another ID.
                if (DatensatzToolkit.IsValidID(stSchlEinkaufID) || stSchlEinkaufID == FiBuParameter.NullSteuerschlüssel.ID)
                {
                    if (steuerschlüsselEinkauf == null || (steuerschlüsselEinkauf != null && stSchlEinkaufID != steuerschlüsselEinkauf.ID))
						steuerschlüsselEinkauf = Steuerschlüssel.LoadSpeicherobjekt(stSchlEinkaufID);
				}
				return steuerschlüsselEinkauf;
			}
			set {
                // Null stores the 0 % key's ID instead of 0, while the cached object becomes null.
                // Example: if that key's ID is n, setting null leaves stSchlEinkaufID = n, and the
                // next read loads and returns the key with ID n.
                stSchlEinkaufID = value == null ? FiBuParameter.NullSteuerschlüssel.ID : value.ID;
				steuerschlüsselEinkauf=value;
			}
		}

		/// <summary>
		/// Steuerschlüssel für den Verkauf mit MwSt
		/// </summary>
		public Steuerschlüssel SteuerschlüsselVerkauf 
		{
			get {
                // Same rules as SteuerschlüsselEinkauf, applied to the sales key and
                // stSchlVerkaufID.
                if (DatensatzToolkit.IsValidID(stSchlVerkaufID) || stSchlVerkaufID == FiBuParameter.NullSteuerschlüssel.ID)
                {
                    if (steuerschlüsselVerkauf == null || (steuerschlüsselVerkauf != null && stSchlVerkaufID != steuerschlüsselVerkauf.ID))
						steuerschlüsselVerkauf = Steuerschlüssel.LoadSpeicherobjekt(stSchlVerkaufID);
				}
				return steuerschlüsselVerkauf;
			}
			set {
                stSchlVerkaufID = value == null ? FiBuParameter.NullSteuerschlüssel.ID : value.ID;
				steuerschlüsselVerkauf=value;
			}
		}

		/// <summary>
		/// Mahnwesen-Einstellungen
		/// </summary>
		public MahnwesenEinrichtung Mahnwesen {
			get {
				// Null until Load or the first setup has fetched it.
				return mahnwesen;
			}
		}

		public bool Anhänge {
			get {
				return anhänge;
			}

			set {
				anhänge = value;
			}
		}

		/// <summary>
		/// Anfangssalden in den Vorauszug laden aktivieren bzw. deaktivieren
		/// </summary>
		public bool AutomatikSaldenVortragVorjahre {
			get {
				return automatikSaldenVortragVorjahre;
			}

			set {
				automatikSaldenVortragVorjahre = value;
			}
		}

		public bool BelegeEinzelnVerbuchen {
			get {
				return belegeEinzelnVerbuchen;
			}

			set {
				belegeEinzelnVerbuchen = value;
			}
		}

		/// <summary>
		/// Sind noch Einkaufsbelegpositionen vorhanden, deren Kostenkonto nicht zu den Konten ihres Steuerschlüssels passt?
		/// </summary>
		public bool BelegeVorhanden {
			get {
                // Counts purchase-order positions joined with their tax key and purchase document
                // whose kostenkontoID differs from the key's ErloesKonto or from its KostenKonto.
                // The result is true when the returned count text is anything but "0".
                return dbConn.gettext("SELECT COUNT(*) FROM bestellungartikelpositionen bap JOIN steuerschluessel st ON bap.steuerschluesselID=st.SteuerschluesselID JOIN einkaufbeleg eb ON bap.BestellungID=eb.BelegID WHERE bap.kostenkontoID<>st.ErloesKonto OR bap.kostenkontoID<>st.KostenKonto")!="0";
			}
		}

		/// <summary>
		/// Must be set by the caller after changing DateBeginnJahr. Save then compares the current
		/// period with the new start and may rebuild the periods. Save does not clear this flag.
		/// </summary>
		public bool DateBeginnJahrGeändert {
			get {
				return dateBeginnGeändert;
			}

			set {
				dateBeginnGeändert = value;
			}
		}		

		public bool Editiermodus {
			get {
				// Delegates to the row locker, so it throws while rowVersionInfo has not been
				// created.
				return rowVersionInfo.Editiermodus;			
			}
		}

		public bool Eingerichtet {
			get {
				return eingerichtet;
			}

			set {
				eingerichtet = value;
			}
		}

		public bool IsNew {
			get {
				return isNew;
			}
		}

		/// <summary>
		/// Kassenbuchungen löschsperren
		/// </summary>
		public bool LöschSperre {
			get {
				return löschSperre;
			}

			set {
				löschSperre = value;
			}
		}

		/// <summary>
		/// Kostenstellenrechnung an oder ausschalten
		/// </summary>
		public bool KSTRechnung {
			get {
				return kstRechnung;
			}

			set {
				kstRechnung = value;
			}
		}

		/// <summary>
		/// Kostenträgerrechnung an oder ausschalten
		/// </summary>
		public bool KTRRechnung {
			get {
				return ktrRechnung;
			}

			set {
				ktrRechnung = value;
			}
		}

		public bool MandantBebucht {
			get {
				// Asks for one BuchungID and treats any non-null text as proof that a booking
				// exists. ErsteBuchungsperiodeSetzen refuses to run when this is true.
				return dbConn.gettext("SELECT BuchungID FROM buchung LIMIT 1")!=null;
			}
		}
		
		public bool Modified {
			get {
				return modified;
			}
			set {
				modified = value;
			}
		}

		/// <summary>
		/// Nullbelege verbuchen? siehe BelegePaneUserControl.buchen_Click, OPVerwaltung.booking_pv
		/// </summary>
		public bool NullBelegeVerbuchen {
			get { 
				return nullBelegeVerbuchen;
			}

			set {
				nullBelegeVerbuchen = value;
			}
		}

		/// <summary>
		/// Neue Nummerierung ON/OFF
		/// </summary>
		public bool NeuNummerierung {
			get { 
				return neuNummerierung;
			}

			set {
				neuNummerierung = value;
			}
		}

		/// <summary>
		/// Quellensteuer ist möglich, wenn ein Kolumbien-Kontenrahmen eingestellt und eine passende Lizenz vorhanden ist.
		/// </summary>
		public bool Quellensteuermöglich {
			
			get {

                // Requires both a Colombian chart and at least one SBK_PTK licence. It reads the
                // sKR field rather than SKR, so it throws if no chart has been set or loaded yet.
                return SachKontoRahmen.IstKolumbien(sKR.ID) && CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.SBK_PTK) > 0;
			}
		}

		public bool RumpfJahr {

			get {
				return jahr.RumpfJahr;
			}

			set {
				jahr.RumpfJahr = value;
			}
		}

		public bool SKR98Eingestellt {
			get {
                // Both chart tests go through SKR, so an unset chart counts as SKR03.
                return SachKontoRahmen.IstSKR98(SKR.ID);
			}
		}

		public bool SKRKolumbienEingestellt {
			get {
                return SachKontoRahmen.IstKolumbien(SKR.ID);
			}
		}

		/// <summary>
		/// Sollbesteuerung ein- oder ausschalten
		/// </summary>
		public bool SollBesteuerung {
			get { 
				return sollBesteuerung;
			}

			set {
				sollBesteuerung = value;
			}
		}		

		/// <summary>
		/// Vorsteuer wird nur unter bestimmten Umständen vorgetragen
		/// </summary>
		public bool Vorsteuervortrag {
			get {
				return vorsteuervortrag;
			}

			set {
				vorsteuervortrag = value;
			}
		}
		
		/// <summary>
		/// Offene Posten MindestBetrag
		/// </summary>
		public decimal MinBetrag {
			get {
				return minBetrag;
			}

			set {
				minBetrag = value;
			}
		}

		/// <summary>
		/// Vortrag der Vorsteuer auf das Folgejahr vom letzten Monat bei bei bestimmter Höhe
		/// </summary>
		public decimal VorsteuervortragBetrag {
			get {
				return vorsteuervortragBetrag;
			}

			set {
				vorsteuervortragBetrag = value;
			}
		}

		/// <summary>
		/// Fälligkeit Zinssatz in Prozent
		/// </summary>
		public decimal Zinssatz {
			get {
				return zinssatz;
			}

			set {
				zinssatz = value;
			}
		}		

		/// <summary>
		/// Key of the row read by Load; it stays 0 until Load has run on this instance.
		/// </summary>
		public int ID {
			get {
				return fibuParameterID;
			}			
		}

		/// <summary>
		/// Geschäftsjahr
		/// </summary>
		public int JahrID {

			get {
				return jahrID;
			}

			set {
				jahrID=value;
				// Builds a new GeschaeftsJahr, using User.Current rather than this instance's
				// user, only when the ID is valid and differs from the loaded year. An invalid ID
				// leaves jahr as it was, while jahrID still takes the new value.
				if(DatensatzToolkit.IsValidID(jahrID) && (jahr==null || jahr.ID!=jahrID))
					jahr = new GeschaeftsJahr(User.Current, jahrID);
			}
		}

		public int KreditlimitJahre {
			get {
				return kreditlimitJahre;
			}

			set {
				kreditlimitJahre = value;
			}
		}

		/// <summary>
		/// Mahnungsintervall – mit welche Häufigkeit wird gemahnt
		/// </summary>
		public int MahnRhythmus {
			get {
				return mahnRhythmus;
			}

			set {
				mahnRhythmus = value;
			}
		}
		
		/// <summary>
		/// MaxMahnStufe
		/// </summary>
		public int MaxMahnStufe {

			get {

				// Values of 0 or below read as 1. The setter already stores 1 for them, so this
				// guards the field's initial 0, for example before Load.
				if(maxMahnStufe > 0)
					return maxMahnStufe;

				return 1;			
			}

			set {
				maxMahnStufe = value <= 0 ? 1 : value;
			}
		}

		/// <summary>
		/// Anzahl Stellen hinter Komma
		/// </summary>
		public int NachkommaStelle {
			get {
				return nachkomma;
			}

			set {
				nachkomma = value;
			}
		}		

		/// <summary>
		/// Read-only; the stored ID changes only through the QStschlüsselGewinn setter, or through
		/// Load.
		/// </summary>
		public int QStSchlüsselGewinnID {
			get {
				return qStSchlüsselGewinnID;
			}			
		}

		public int QStSchlüsselGwStID {
			get {
				return qStSchlüsselGwStID;
			}			
		}

		public int QStSchlüsselMwStID {
			get {
				return qStSchlüsselMwStID;
			}			
		}

		/// <summary>
		/// Voreingestellter Steuerschlüssel für den Einkauf mit MwSt
		/// </summary>
		public int StSchlEinkaufID {
			get {
				return stSchlEinkaufID;
			}			
		}
		
		/// <summary>
		/// Voreingestellter Steuerschlüssel für den Verkauf mit MwSt
		/// </summary>
		public int StSchlVerkaufID {
			get { 
				return stSchlVerkaufID; 
			}			
		}

		/// <summary>
		/// Zahlungsfrist in Tagen
		/// </summary>
		public int Zahlungsfrist {
			get {
				return zahlungsfrist;
			}

			set {
				zahlungsfrist = value;
			}
		}

		/// <summary>
		/// Ab welchem Mahnlauf werden immer Zinsen berechnet
		/// </summary>
		public int ZinsenMahnStufe {

			get {

				// Same floor of 1 as MaxMahnStufe. MahnStufeZinsen builds its level from this
				// value.
				if(zinsenMahnStufe > 0)
					return zinsenMahnStufe;

				return 1;
			}

			set {
                zinsenMahnStufe = value <= 0 ? 1 : value;
			}
		}
		/// <summary>
		/// Offene Posten Zahlungsoptionen
		/// </summary>
		public sbyte ZM_Option {
			get{ 
				return zmOption; 
			}

			set{
				zmOption = value;
			}
		}

		#endregion

        /// <summary>
        /// Copies the current row into a new fibuparameter row whose key is the chart's ID plus
        /// 100; for example, a chart with ID 3 gets row 103. The column list comes from the
        /// FibuparameterTable schema, so columns added there are copied too. The insert fails on an
        /// existing key, which is why UmstellungSKR deletes that row first.
        /// </summary>
        private void Clone_FiBuParameter()
        {
            int newFibuparameterID = SKR.ID + 100;

            List<string> feldnamen = Support.GetFieldNames(typeof(FibuparameterTable));

            string idFeldName = new FibuparameterTable("fp").FiBuParameterID.ColumnName;

            StringBuilder cmd = new StringBuilder("INSERT INTO fibuparameter(");

            foreach (string feldname in feldnamen)
                cmd.Append(feldname).Append(',');

            // Turns the trailing comma of the column list into the closing parenthesis.
            cmd[cmd.Length - 1] = ')';

            cmd.Append("\nSELECT ");

            // In the SELECT part every column copies itself, except the key column, which is
            // replaced by the new key as a literal.
            foreach (string feldname in feldnamen)
                cmd.Append(feldname == idFeldName ? newFibuparameterID.ToString(): feldname).Append(',');

            // Blanks out the trailing comma of the SELECT list.
            cmd[cmd.Length - 1] = ' ';

            // The source is the row with this instance's ID.
            cmd.Append("\nFROM fibuparameter WHERE FiBuParameterID=" + this.ID.ToString());

            dbConn.nonquery(cmd.ToString());
        }
        
        /// <summary>
		/// Erstellt das RowVersionsinfo-Objekt, und übergibt alle relevanten Informationen an diesen.
		/// </summary>
		/// <returns>Gibt das RowVersionsinfo-Objekt zurück</returns>
		private DataRowLocker CreateRowVersionInfo() 
		{
			// The locker targets table fibuparameter, key column FiBuParameterID and value ID, so
			// it has to be created after the row exists.
			return new DataRowLocker(user, "fibuparameter", "FiBuParameterID", ID);
		}

		/// <summary>
		/// Resets the bookkeeping data in one transaction. It zeroes the fp turnover and
		/// carry-forward columns of cost centres, personal accounts and ledger accounts, and resets
		/// unprotected purchase documents to unbooked and unpaid. It then deletes open items,
		/// payments, reminders, bookings, cash books, recurring bookings, closings and VAT returns.
		/// The settings row, accounts and tax keys stay. Any failure rolls back and throws a
		/// translated message in place of the original exception.
		/// </summary>
		public void Delete() {

			try {
				dbConn.BeginTransaction_OBSOLETE();
				
				//Faktura Kostenstelle
				dbConn.UpdateValues("kostenstelle", "", new Parameter("fpSaldo2Vorjahr", 0), new Parameter("fpUmsatzHabenAktPeriode", 0), new Parameter("fpUmsatzHabenFolgePeriode", 0), new Parameter("fpUmsatzHabenJahr", 0), new Parameter("fpUmsatzHabenGesamt", 0), new Parameter("fpUmsatzHabenLMVorjahr", 0), new Parameter("fpUmsatzHabenVorjahr", 0), new Parameter("fpUmsatzSollAktPeriode", 0), new Parameter("fpUmsatzSollFolgePeriode", 0), new Parameter("fpUmsatzSollJahr", 0), new Parameter("fpUmsatzSollGesamt", 0), new Parameter("fpUmsatzSollLMVorjahr", 0), new Parameter("fpUmsatzSollVorjahr", 0));
				//Faktura Personenkonto
				dbConn.UpdateValues("personenkonto", "", new Parameter("fpSaldo2Vorjahr", 0), new Parameter("fpUmsatzHabenAktPeriode", 0), new Parameter("fpUmsatzHabenFolgePeriode", 0), new Parameter("fpUmsatzHabenJahr", 0), new Parameter("fpUmsatzHabenLMVorjahr", 0), new Parameter("fpUmsatzHabenVorjahr", 0), new Parameter("fpUmsatzHabenVorperiode", 0), new Parameter("fpUmsatzHabenGesamt", 0), new Parameter("fpUmsatzSollAktPeriode", 0), new Parameter("fpUmsatzSollFolgePeriode", 0), new Parameter("fpUmsatzSollJahr", 0), new Parameter("fpUmsatzSollLMVorjahr", 0), new Parameter("fpUmsatzSollVorjahr", 0), new Parameter("fpUmsatzSollVorperiode", 0), new Parameter("fpUmsatzSollGesamt", 0), new Parameter("fpVortrag", 0), new Parameter("fpVortrag2Vorjahr", 0), new Parameter("fpVortragVorjahr", 0));
				//Faktura Sachkonto
				dbConn.UpdateValues("sachkonto", "", new Parameter("fpSaldo2Vorjahr", 0), new Parameter("fpUmsatzHabenAktPeriode", 0), new Parameter("fpUmsatzHabenFolgePeriode", 0), new Parameter("fpUmsatzHabenJahr", 0), new Parameter("fpUmsatzHabenLMVorjahr", 0), new Parameter("fpUmsatzHabenVorjahr", 0), new Parameter("fpUmsatzHabenVorperiode", 0), new Parameter("fpUmsatzSollAktPeriode", 0), new Parameter("fpUmsatzSollFolgePeriode", 0), new Parameter("fpUmsatzSollJahr", 0), new Parameter("fpUmsatzSollLMVorjahr", 0), new Parameter("fpUmsatzSollVorjahr", 0), new Parameter("fpUmsatzSollVorperiode", 0), new Parameter("fpVortrag", 0), new Parameter("fpVortrag2Vorjahr", 0), new Parameter("fpVortragVorjahr", 0));
				
				//Offene Posten
				dbConn.UpdateValues("einkaufbeleg", "bGeschuetzt=0", new Parameter("fpBezahlt", System.DBNull.Value), new Parameter("bVerbucht", false), new Parameter("bBezahlt", false));
				
				dbConn.nonquery("DELETE FROM kstkontozuordnung");
				
				// Reminder and payment assignments of open items are deleted before offene_posten,
				// and payment positions before payments.
				dbConn.nonquery("DELETE FROM opmahnungzuordnung");
				dbConn.nonquery("DELETE FROM gedrucktemahn");
				dbConn.nonquery("DELETE FROM opzahlungzuordnung");
				dbConn.nonquery("DELETE FROM zahlungsposition");
				dbConn.nonquery("DELETE FROM zahlung");
				dbConn.nonquery("DELETE FROM opmeldedatensatz");
				dbConn.nonquery("DELETE FROM opauslandszv");
				dbConn.nonquery("DELETE FROM offene_posten");
				
				//Buchungen
				dbConn.nonquery("DELETE FROM buchungsvorgang");
				// buchungsvorgang is cleared before buchung, and kassenbeleg and kassenblatt
				// before the cash-book tables.
				dbConn.nonquery("DELETE FROM buchung");
				dbConn.nonquery("DELETE FROM kassenbeleg");
				dbConn.nonquery("DELETE FROM kassenblatt");
				dbConn.nonquery("DELETE FROM kassenbuchuser");
				dbConn.nonquery("DELETE FROM kassenbuch");
				
				dbConn.nonquery("DELETE FROM wksachkonto");
				dbConn.nonquery("DELETE FROM wiederkehrendebuchung");
				
				dbConn.nonquery("DELETE FROM monatsabschluss");
				dbConn.nonquery("DELETE FROM jahresabschluss");
				
				dbConn.nonquery("DELETE FROM ustvapositionen");
				dbConn.nonquery("DELETE FROM ustva");
				
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception) {
				dbConn.Rollback_OBSOLETE();
                throw new Exception(Sprachtools.Translate("Das Rücksetzen der Finanzbuchhaltung ist fehlgeschlagen."));
			}
		}

		/// <summary>
		/// Starts period handling afresh for a client without bookings. It throws if any booking
		/// exists, clears sessions, cash documents, cash sheets and all booking periods, then
		/// creates one period for the month and year of DateBeginnJahr. Needs jahr to be set.
		/// </summary>
		private void ErsteBuchungsperiodeSetzen() {

			if(MandantBebucht) {
				throw new ApplicationException(Sprachtools.Translate("Der Mandant ist bereits bebucht!"));
			}

			dbConn.nonquery("DELETE FROM sitzung");
			dbConn.nonquery("DELETE FROM kassenbeleg");
			dbConn.nonquery("DELETE FROM kassenblatt");
			dbConn.nonquery("DELETE FROM buchungsperiode");
			// Example: a business year starting in April creates the period for month 4 of that
			// year.
			new BuchungPeriode(user, DateBeginnJahr.Year, DateBeginnJahr.Month, jahr.ID);
		}

		/// <summary>
		/// Erstmalige Einrichtung der Finanzbuchhaltung für den Mandanten.
		/// </summary>
		private void ErsteFiBuEinrichtung() {
			
			// Used for a first setup and by FiBuRücksetzen. Delete runs in its own transaction
			// first. A second transaction then clears sessions, periods, settings rows and
			// business years, creates a year, picks 19 % tax keys and SKR03, and inserts row 1.
			// Finally it opens the first period and lets UmstellungSKR assign accounts and save
			// the full row. Failures roll back and rethrow with the original message in front.
			try {

				isNew = true;
				Delete();
				dbConn.BeginTransaction_OBSOLETE();

				dbConn.nonquery("DELETE FROM sitzung");
				dbConn.nonquery("DELETE FROM buchungsperiode");
				dbConn.nonquery("DELETE FROM fibuparameter");
				dbConn.nonquery("DELETE FROM geschaeftsjahr");

				// The new year always starts on 1 January of the year reported by the database
				// connection's GetDate.
				DateTime date = new DateTime(user.Datenbankverbindung.GetDate().Year, 01, 01);
             
                jahr = new GeschaeftsJahr(user, date);
                
                // The setter sees the same ID as jahr and keeps the object just created.
                JahrID = jahr.ID;
				
				BelegeEinzelnVerbuchen = true;

				SollBesteuerung = true;

				// Sets both keys through their properties, so stSchlEinkaufID and stSchlVerkaufID
				// follow the chosen objects.
				Steuerschlüssel19ProzentLaden(true);
				Steuerschlüssel19ProzentLaden(false);
				NachkommaStelle = 2;
				// Overrides the true set a few steps above, so the first setup ends with this
				// field false.
				belegeEinzelnVerbuchen = false;

				sKR = SachKontoRahmen.SKR03;
				// Derives the number format before the insert, which stores it in eKontonummern.
				kontonummernfestlegen();

				jahr.Save();

				// Only the key, tax keys, chart, number format and year are written here. The
				// remaining columns keep what the database gives them until UmstellungSKR saves
				// the complete row. The values are read through the properties, so their getters
				// run first.
				dbConn.InsertValues("fibuparameter",
						new Parameter("FiBuParameterID", 1),
						new Parameter("StSchlEinkaufID", SteuerschlüsselEinkauf),
						new Parameter("StSchlVerkaufID", SteuerschlüsselVerkauf),
						new Parameter("QStSchlGewinnID", QStschlüsselGewinn),
						new Parameter("QStSchlMwStID", QStschlüsselMwSt),
						new Parameter("QStSchlGwStID", QStschlüsselGwSt),
						new Parameter("eSKR", SKR),
						new Parameter("eKontonummern", Kontonummern),
						new Parameter("GeschaeftsJahrID", jahr.ID)
				);

				// Created only now because the locker refers to the row just inserted.
				rowVersionInfo = CreateRowVersionInfo();
				// Delete has already removed the bookings, so the bookings check inside does not
				// block the first setup.
				ErsteBuchungsperiodeSetzen();
				
				mahnwesen = MahnwesenEinrichtung.GetMahnwesenEinrichtung();

                // ErsteEinrichtung true means a stored snapshot of the new chart is not restored;
                // default accounts are assigned instead.
                UmstellungSKR(sKR, true);

				// Marked new and changed again after UmstellungSKR, whose Save had cleared both
				// flags.
				isNew = true;
				modified = true;

				dbConn.Commit_OBSOLETE();
			}
			catch(Exception ex) {
				dbConn.Rollback_OBSOLETE();
                throw new Exception(Sprachtools.Translate("{0}\r\n\r\nDas Rücksetzen der Finanzbuchhaltung ist fehlgeschlagen.", ex.Message));
			}
		}

        /// <summary>
        /// Ermittelt, ganz allgemein, ob es Datensätze in der Tabelle UStVA für eine bestimmte Kolumbien-Steuerart gibt, wobei die ID dieser Steuerart >1 sein muss.
        /// </summary>
        /// <param name="GiltAb">Nummerische Identität der Kolumbiensteuerart ab welcher ein "true" zurückgegeben wird soll, wenn UStVA-Datensätze dieser Steuerart gefunden wurden.</param>
        /// <returns></returns>
        public bool ExistierenKeineUStVAs(int GiltAb)
        {            
            // Only a Colombian chart can give true; any other chart returns false. It counts ustva
            // rows of the Umsatzsteuer tax type and returns false when that count exceeds GiltAb,
            // true otherwise. Example: with GiltAb 1, three rows give false, while zero or one row
            // gives true.
            if (SKRKolumbienEingestellt)
            {
                IList idList = dbConn.getSingleColumn_Int32("Select Count(*) FROM ustva WHERE eSteuerart = " +  PeriodenAbschluss.Umsatzsteuer.UStVoranmeldungSteuerart.Umsatzsteuer.ID.ToString());

                // A null list, or one without exactly one entry, also yields true.
                if (idList != null && idList.Count == 1 && Convert.ToInt32(idList[0]) > GiltAb)
                    return false;
                return true;
            }
            return false;
        }

		/// <summary>
		/// Allgemeine Einstellungen und Verbuchungsregeln in der
		/// Finanzbuchhaltung auf die erste Einrichtung zurücksetzen.
		/// </summary>
		public void FiBuRücksetzen() {
			// Full reset along the same path as a first setup, including the deletion of all
			// bookings.
			ErsteFiBuEinrichtung();
		}

		/// <summary>
		/// Chooses the account-number format from the text length of the largest account number in
		/// the chart of the instance returned by GetFibuParameter(). Example: a largest number of
		/// 123456 has 6 characters and gives S6P7. Lengths other than 5 to 8 fall back to S4P5.
		/// </summary>
		private void kontonummernfestlegen() {
		DbConnection dbConn = user.Datenbankverbindung;
		
			switch (dbConn.gettext("SELECT MAX(Nummer) FROM sachkonto WHERE SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString()).Length)
            {
				case 5:
					kontoNr = Kontonummern.S5P6;
					break;
				case 6:
					kontoNr = Kontonummern.S6P7;
					break;
				case 7:
					kontoNr = Kontonummern.S7P8;
					break;
				case 8:
					kontoNr = Kontonummern.S8P9;
					break;
				default:
					kontoNr = Kontonummern.S4P5;
					break;
			}
		}

        public void LeaveEditmode()
        {
            rowVersionInfo.LeaveEditmode();
        }

		/// <summary>
		/// Reads the first settings row by key. When the table is empty, it runs a full reset,
		/// warns the user and loads again. Otherwise it copies every column into fields and
		/// properties and drops most cached account objects so their getters reload from the new
		/// IDs. Afterwards it refreshes the year, the dunning setup and the row locker.
		/// </summary>
		private void Load()
        {
			using(IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM fibuparameter ORDER BY FiBuParameterID LIMIT 1")) 
            {
				if(!reader.Read())
                {
					// The reset inserts row 1, so the recursive Load finds a row. If the reset
					// throws, the exception leaves Load.
					FiBuRücksetzen();
					VerweisManager.SendMessage(Sprachtools.Translate("Die FiBu-Einrichtung wurde zurückgesetzt auf die erste Einrichtung. Richten Sie bitte die Finanzbuchhaltung unter Rechnungswesen->Einrichtung->Finanzbuchhaltung ein!") , Sprachtools.S_Achtung, MessageType.Warning, MessageOptions.Ok, null, MessageOutput.MessageBox);
					Load();
					return;
				}
				isNew=false;

				fibuParameterID = reader.GetInt32("FiBuParameterID");
                datev = DatevSchnittstelle.GetByID(reader.GetInt32("eDatevSchnittstelle"));
				aufteilung = AufteilungsTyp.GetByID(reader.GetInt32("eAufteilung"));
				// Maske is cast directly from the stored int, without a lookup.
				maske = (Maske) reader.GetInt32("eMaske");
				UStVoranmeldung = Abrechnungsintervall.GetByID(reader.GetInt32("eUSTVoranmeldung"));
                QStintervall = Abrechnungsintervall.GetByID(reader.GetInt32("ePeriodenintervallQSt"));
				Anhänge = reader.GetBoolean("bAnhaenge");
				AutomatikSaldenVortragVorjahre = reader.GetBoolean("bAutomatikVortragVorJahre");
				KSTRechnung = reader.GetBoolean("bKSTRechnung");
				KTRRechnung = reader.GetBoolean("bKTRRechnung");
				Vorsteuervortrag = reader.GetBoolean("bVorsteuervortrag");
			    VorsteuervortragBetrag = reader.GetDecimal("fpVorsteuervortragBetrag");
				nachkomma = reader.GetInt32("Nachkomma");
				stSchlVerkaufID = reader.GetNullsafeInt("StSchlVerkaufID", 0);
				stSchlEinkaufID = reader.GetNullsafeInt("StSchlEinkaufID", 0);
				qStSchlüsselGewinnID = reader.GetNullsafeInt("QStSchlGewinnID", 0);
				qStSchlüsselMwStID = reader.GetNullsafeInt("QStSchlMwStID", 0);
				qStSchlüsselGwStID = reader.GetNullsafeInt("QStSchlGwStID", 0);
				// The JahrID setter already builds the year with User.Current. It is built again
				// with this instance's user once the reader is closed.
				JahrID = reader.GetNullsafeInt("GeschaeftsJahrID", 0);
				sKR = SachKontoRahmen.GetByID(reader.GetInt32("eSKR"));

				// Dropping the cached objects forces a reload on the next get. transitKasseKonto
				// and postenkontoKasse are not dropped, but their getters rebuild them whenever
				// the new ID differs.
				aufwendungenKurskonto = null;
				erlöskonto = null;
				erträgeKurskonto = null;
				forderungenkonto = null;
				hauptkassekonto = null;
				kassekonto = null;
				kostenkonto = null;
				kuSkontikonto = null;
				kuSkontikontoSrv = null;
				liSkontikonto = null;
				mwsteuerkontoSrv = null;
				mwStkonto = null;
				qStMwStVerkaufkonto = null;
				qStMwStEinkaufkonto = null;
				qStGewinnVerkaufkonto = null;
				qStGewinnEinkaufkonto = null;
				qStGwStVerkaufkonto = null;
				qStGwStEinkaufkonto = null;
				postenkonto = null;
				saldenvortragKukonto = null;
				saldenvortragLikonto = null;
				saldenvortragSKkonto = null;
				verbindlichkeitenkonto = null;
				vorsteuerkonto = null;
				vorsteuerkontoSrv = null;

				aufwendungenKurskontoID = reader.GetNullsafeInt("KontoAufwendungenKursdiff", 0);
				erlöskontoID = reader.GetNullsafeInt("KontoErloese", 0);
				erträgeKurskontoID = reader.GetNullsafeInt("KontoErtraegeKursdiff", 0);
				forderungenkontoID = reader.GetNullsafeInt("KontoForderungen", 0);
				hauptkassekontoID = reader.GetNullsafeInt("KontoHauptkasse", 0);
				kassekontoID = reader.GetNullsafeInt("KontoKasse", 0);				
				kontoNr = Kontonummern.GetByID(reader.GetInt32("eKontonummern"));
				kostenkontoID = reader.GetNullsafeInt("KontoKosten", 0);
				kuSkontikontoID = reader.GetNullsafeInt("KontoKuSkonti", 0);
                kuSkontikontoSrvID = reader.GetNullsafeInt("KontoKuSkontiService", 0);
				liSkontikontoID = reader.GetNullsafeInt("KontoLiSkonti", 0);
                mwsteuerkontoSrvID = reader.GetNullsafeInt("KontoMwStService", 0);
				mwStkontoID = reader.GetNullsafeInt("KontoMwSt", 0);
				transitKasseKontoID = reader.GetNullsafeInt("KontoTransitKasse", 0);
				// A table without the KontoPostenKasse column yields -1 here. Save checks for the
				// column before writing it.
				postenkontoKasseID = reader.TryGetOrdinal("KontoPostenKasse") != -1 ? reader.GetNullsafeInt("KontoPostenKasse", 0) : -1;
				qStMwStVerkaufkontoID = reader.GetNullsafeInt("KontoQStMwStVerkauf", 0);
				qStMwStEinkaufkontoID = reader.GetNullsafeInt("KontoQStMwStEinkauf", 0);
				qStGewinnVerkaufkontoID = reader.GetNullsafeInt("KontoQStGewinnVerkauf", 0);
				qStGewinnEinkaufkontoID = reader.GetNullsafeInt("KontoQStGewinnEinkauf", 0);
				qStGwStVerkaufkontoID = reader.GetNullsafeInt("KontoQStGwStVerkauf", 0);
				qStGwStEinkaufkontoID = reader.GetNullsafeInt("KontoQStGwStEinkauf", 0);
				postenkontoID = reader.GetNullsafeInt("KontoPosten", 0);
				saldenvortragKukontoID = reader.GetNullsafeInt("KontoSaldenvortragKu", 0);
				saldenvortragLikontoID = reader.GetNullsafeInt("KontoSaldenvortragLi", 0);
				saldenvortragSKkontoID = reader.GetNullsafeInt("KontoSaldenvortragSK", 0);
				verbindlichkeitenkontoID = reader.GetNullsafeInt("KontoVerbindlichkeiten", 0);
                vorsteuerkontoID = reader.GetNullsafeInt("KontoVorsteuer", 0);
                vorsteuerkontoSrvID = reader.GetNullsafeInt("KontoVorsteuerService", 0);

				MahnRhythmus = reader.GetInt32("MahnRhythmus");
				Zahlungsfrist = reader.GetInt32("Zahlungsfrist");

				// Goes through the setter, so stored values of 0 or below become 1;
				// ZinsenMahnStufe below works the same way.
				MaxMahnStufe = reader.GetInt32("MaxMahnStufe");
                MinBetrag = reader.GetDecimal("fpMinBetrag");
				ZinsenMahnStufe = reader.GetInt32("ZinsenMahnStufe");
				SollBesteuerung = reader.GetBoolean("bSollBesteuerung");
				BelegeEinzelnVerbuchen = reader.GetBoolean("bBelegeEinzeln");
				NullBelegeVerbuchen = reader.GetBoolean("bNullBelegeVerbuchen");
				LöschSperre = reader.GetBoolean("bLoeschsperre");	
				NeuNummerierung = reader.GetBoolean("bNeuNummerierung");
				eingerichtet = reader.GetBoolean("bEingerichtet");
                KennzeichenEinstellung = KennzeichenEinstellung.GetByID(reader.GetInt32("eKennzeichen"));
				kreditlimitJahre = reader.GetInt16("kreditlimitJahre");
				startFibu = reader.GetZephirDate("dateStartFibu");
				zmOption = reader.GetSByte("ZMOption");
			}

			// Rebuilt unconditionally with this instance's user, replacing the object created by
			// the JahrID setter.
			jahr = new GeschaeftsJahr(user, JahrID);
			mahnwesen = MahnwesenEinrichtung.GetMahnwesenEinrichtung();

			// The first load creates the locker. A reload while the row is being edited calls
			// Modify on it, and a reload outside edit mode leaves it untouched.
			if(rowVersionInfo == null)
            {
				rowVersionInfo = CreateRowVersionInfo();			                
			}
			else 
			{
				if(rowVersionInfo.Editiermodus)
				{
					rowVersionInfo.Modify();
				}
			}
		}


		/// <summary>
		/// Erweitert die Kontonummern und Kundennummern um eine Stelle.
		/// </summary>
		/// <param name="AlleKontenarten">Parameter gibt Auskunft darüber ob alle Konten, oder nur Personen-Sachkonten erweitert werden sollen.</param>
		/// <param name="Faktor">Parameter gibt den Faktor des Inkrements an. (0.1,10.100)</param>
		/// <param name="SKRNR">Parameter gibt den Kontenrahmen an.</param>
		public void NummernkreisErweiterung(bool AlleKontenarten, int Faktor, int SKRNR) {
			
			// Lengthens the number range by log10(Faktor) digits, all under table locks in one
			// transaction. It advances the Kontonummern format and multiplies ledger numbers,
			// customer numbers and the account numbers stored in bookings. It also appends zeros
			// to the text account numbers of cash and payment records. With AlleKontenarten false,
			// ledger numbers and cash records stay as they are, and bookings are only scaled on
			// sides of account type 1 or 2.
			try {
				
				if(this.dbConn == null) {
					return;
				}

				

				// Takes the integer part of the decimal logarithm: Faktor 10 gives 1 and 100 gives
				// 2. A Faktor below 10 gives 0 and is rejected.
				int extensionsize = (int)Math.Log10(Faktor);
				
				if( extensionsize == 0) {
					throw new ArgumentException();
				}

				try {
					// Moves the format ID up by the number of added digits; for example, ID 5 with
					// Faktor 100 becomes ID 7. An unknown resulting ID is turned into
					// ArgumentException, and a null format becomes S5P6.
					this.Kontonummern = this.Kontonummern == null ? Kontonummern.S5P6 : Kontonummern.GetByID(this.Kontonummern.ID + extensionsize);
				}
				catch {
					throw new ArgumentException();
				}

				// MySQL table locks on the tables changed by number; the finally block releases
				// them.
				dbConn.nonquery("" +
				"LOCK TABLES\r\n" + 
				"					 sachkonto WRITE,\r\n" + 
				"					 kunden WRITE,\r\n" + 
				"					 buchung WRITE,\r\n" +
				"					 buchungsvorgang WRITE,\r\n" + 
				"					 kassenblatt WRITE,\r\n" + 
				"					 kassenbeleg WRITE,\r\n" + 
				"					 zahlungsposition WRITE");

				int kontonummernID = this.Kontonummern.ID;
				// If a Colombian chart account already has at least as many digits as the new
				// format ID, the ledger update skips both Colombian charts. Otherwise the
				// condition is empty and every chart is scaled. Example: Colombian numbers of up
				// to 8 digits and a new format ID of 6 exclude them.
				string cond = Convert.ToInt32(dbConn.getScalar("SELECT MAX(LENGTH(Nummer)) FROM sachkonto WHERE SKRNummer="+SachKontoRahmen.KolumbienPuc98.ID.ToString() + " OR SKRNummer="+ SachKontoRahmen.KolumbienPuc97.ID.ToString())) >= kontonummernID ? " WHERE SKRNummer<>" + SachKontoRahmen.KolumbienPuc98.ID.ToString() + " AND SKRNummer<>" + SachKontoRahmen.KolumbienPuc97.ID.ToString() : "";
				
				dbConn.BeginTransaction_OBSOLETE();
				
				if(AlleKontenarten) {
					
					// Uses two steps with a sign flip. Every number first becomes its negated
					// product, then the sign is removed; with Faktor 10, 1200 becomes -12000 and
					// then 12000. For positive numbers, no intermediate value can equal a number
					// still waiting to be updated.
					dbConn.nonquery("UPDATE sachkonto SET Nummer=-Nummer*" + Faktor.ToString() + cond);
					dbConn.nonquery("UPDATE sachkonto SET Nummer=-Nummer" + cond);
				}

				// Customer numbers are multiplied whatever AlleKontenarten says.
				dbConn.nonquery("UPDATE kunden SET Nummer=Nummer*" + Faktor.ToString());

				// With AlleKontenarten false, each booking side is scaled only if that side's
				// account type is 1 or 2.
				cond = AlleKontenarten ? "" : " WHERE eKontoArtSoll IN(1,2)";
				dbConn.nonquery("UPDATE buchung SET KontoSoll=KontoSoll*" + Faktor.ToString()+cond);

				cond = AlleKontenarten ? "" : " WHERE eKontoArtHaben IN(1,2)";				
				
				dbConn.nonquery("UPDATE buchung SET KontoHaben=KontoHaben*" + Faktor.ToString()+ cond);
				
				cond = AlleKontenarten ? "" : " WHERE eKontoArtKonto IN(1,2)";	
				
				dbConn.nonquery("UPDATE buchungsvorgang SET Konto=Konto*" + Faktor.ToString()+cond);

				cond = AlleKontenarten ? "" : " WHERE eKontoArtGegenKonto IN(1,2)";	
				
				dbConn.nonquery("UPDATE buchungsvorgang SET GegenKonto=GegenKonto*" + Faktor.ToString()+cond);
				
				// Suffix for the CONCAT calls: extensionsize zeros followed by the quote and
				// parenthesis that close the statement. For example, two digits give 00').
				string zahlen = "".PadRight(extensionsize,'0')+"')";
				
				if(AlleKontenarten) {
					dbConn.nonquery("UPDATE kassenblatt SET aKontoNr=CONCAT(aKontoNr,'" + zahlen);
					dbConn.nonquery("UPDATE kassenbeleg SET aGegenKontoNr=CONCAT(aGegenKontoNr,'" + zahlen);
				}
				
				// Text customer numbers on payment positions are always extended.
				dbConn.nonquery("UPDATE zahlungsposition SET aKundenNummer=CONCAT(aKundenNummer,'" + zahlen);

				// Brings the running-number counters for customers, suppliers and ledger accounts
				// to the new length.
				UpdateNumberSize("laufendenummern", "Kunde");
				UpdateNumberSize("laufendenummern", "Lieferant");
				UpdateNumberSize("laufendenummern", "Sachkonto");

				// Writes the new format ID directly; the Save below writes the same value again
				// with the full row.
				dbConn.nonquery("UPDATE fibuparameter SET eKontonummern="+kontonummernID.ToString());

				// Save runs while this transaction is still open, and also saves the year and the
				// dunning setup.
				this.Save();

				dbConn.Commit_OBSOLETE();
			}
			catch(DatabaseLibrary.ZephirDuplicateEntryException) {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten!"));
            }
			catch(Exception) {
				dbConn.Rollback_OBSOLETE();
				throw;
			}
			finally
			{
				// Runs on every exit from the try block, so the locks taken above are released.
				dbConn.nonquery("UNLOCK TABLES");
			}
		}
		
		/// <summary>
		/// Asks the row locker for edit rights. When they are granted, the record is reloaded so
		/// edits start from the stored state. A refusal returns false, and a lock held by another
		/// user becomes an ApplicationException naming that user.
		/// </summary>
		public bool QueryEditmode() {

			try {
				if(rowVersionInfo.QueryEditmode())
                {
					Load();	
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException ex) {
                throw new ApplicationException(Sprachtools.Translate("Die FiBu - Einrichtung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", ex.User.VollName));
			}
		}
		/// <summary>
		/// Rückgängig
		/// </summary>
		public void Discard() {
			
		}

		/// <summary>
		/// Writes everything in one transaction: the year, the dunning setup, the full settings row
		/// and the fees of the higher reminder levels. For an already shared instance it also
		/// adjusts the booking periods. Accounts and tax keys are read through their properties, so
		/// lazy reloads happen here. On success the flags are cleared and this instance becomes the
		/// shared one; on failure the transaction is rolled back and the exception rethrown.
		/// </summary>
		public void Save() {
			
			try {
                dbConn.BeginTransaction_OBSOLETE();

				jahr.Save();
				mahnwesen.Save();

				ParameterArray data = new ParameterArray
				                      	{
				                      		new Parameter("eDatevSchnittstelle", DatevSchnittstelle),
				                      		new Parameter("eSKR", sKR.ID),
				                      		new Parameter("eAufteilung", aufteilung),
				                      		new Parameter("eMaske", maske),
				                      		new Parameter("eUSTVoranmeldung", UStVoranmeldung),
				                      		new Parameter("ePeriodenintervallQSt", QStintervall),
				                      		new Parameter("bAnhaenge", Anhänge),
				                      		new Parameter("bAutomatikVortragVorJahre", AutomatikSaldenVortragVorjahre),
				                      		new Parameter("bKSTRechnung", KSTRechnung),
				                      		new Parameter("bKTRRechnung", KTRRechnung),
				                      		new Parameter("bVorsteuervortrag", Vorsteuervortrag),
				                      		new Parameter("fpVorsteuervortragBetrag", VorsteuervortragBetrag),
				                      		new Parameter("Nachkomma", nachkomma),
				                      		new Parameter("StSchlEinkaufID", SteuerschlüsselEinkauf),
				                      		new Parameter("StSchlVerkaufID", SteuerschlüsselVerkauf),
				                      		new Parameter("QStSchlGewinnID", DbConnection.NullsafeInt(qStSchlüsselGewinnID)),
				                      		new Parameter("QStSchlMwStID", DbConnection.NullsafeInt(qStSchlüsselMwStID)),
				                      		new Parameter("QStSchlGwStID", DbConnection.NullsafeInt(qStSchlüsselGwStID)),
				                      		new Parameter("GeschaeftsJahrID", jahr.ID),
				                      		new Parameter("KontoErloese", Erlöskonto),
				                      		new Parameter("KontoForderungen", Forderungenkonto),
				                      		new Parameter("KontoHauptkasse", Hauptkassekonto),
				                      		new Parameter("KontoKasse", Kassekonto),
				                      		new Parameter("KontoKosten", Kostenkonto),
				                      		new Parameter("KontoKuSkonti", KuSkontikonto),
                                            new Parameter("KontoKuSkontiService", KuSkontikontoSrv),
				                      		new Parameter("KontoLiSkonti", LiSkontikonto),
				                      		new Parameter("KontoMwSt", MwStkonto),
                                            new Parameter("KontoMwStService", MwStkontoSrv),
                                            new Parameter("KontoQStMwStVerkauf", QStMwStVerkaufkonto),
				                      		new Parameter("KontoQStMwStEinkauf", QStMwStEinkaufkonto),
				                      		new Parameter("KontoQStGewinnVerkauf", QStGewinnVerkaufkonto),
				                      		new Parameter("KontoQStGewinnEinkauf", QStGewinnEinkaufkonto),
				                      		new Parameter("KontoQStGwStVerkauf", QStGwStVerkaufkonto),
				                      		new Parameter("KontoQStGwStEinkauf", QStGwStEinkaufkonto),				                      		
				                      		new Parameter("KontoPosten", Postenkonto),
				                      		new Parameter("KontoVerbindlichkeiten", Verbindlichkeitenkonto),
				                      		new Parameter("KontoVorsteuer", Vorsteuerkonto),
                                            new Parameter("KontoVorsteuerService", VorsteuerkontoSrv),
				                      		new Parameter("KontoSaldenvortragKu", SaldenvortragKukonto),
				                      		new Parameter("KontoSaldenvortragLi", SaldenvortragLikonto),
				                      		new Parameter("KontoSaldenvortragSK", SaldenvortragSKkonto),
				                      		new Parameter("KontoAufwendungenKursdiff", AufwendungenKurskonto),
				                      		new Parameter("KontoErtraegeKursdiff", ErträgeKurskonto),
				                      		new Parameter("KontoTransitKasse", TransitKasseKonto),
				                      		new Parameter("eKontonummern", Kontonummern),
				                      		new Parameter("fpMinBetrag", MinBetrag),
				                      		new Parameter("MaxMahnStufe", MaxMahnStufe),
				                      		new Parameter("ZinsenMahnStufe", ZinsenMahnStufe),
				                      		new Parameter("MahnRhythmus", MahnRhythmus),
				                      		new Parameter("Zahlungsfrist", Zahlungsfrist),
				                      		new Parameter("bBelegeEinzeln", BelegeEinzelnVerbuchen),
				                      		new Parameter("bSollBesteuerung", SollBesteuerung),
				                      		new Parameter("bNullBelegeVerbuchen", NullBelegeVerbuchen),
				                      		new Parameter("bLoeschsperre", LöschSperre),
				                      		new Parameter("bNeuNummerierung", NeuNummerierung),
				                      		new Parameter("bEingerichtet", eingerichtet),
				                      		new Parameter("eKennzeichen", this.KennzeichenEinstellung),
				                      		new Parameter("kreditlimitJahre", kreditlimitJahre),
				                      		new Parameter("dateStartFibu", startFibu),
				                      		new Parameter("ZMOption", zmOption)
				                      	};

                // Adds KontoPostenKasse only if that column exists in the table.
                if (dbConn.getScalar("SHOW COLUMNS FROM fibuparameter LIKE 'KontoPostenKasse'") != null)
                {
                    data.Add(new Parameter("KontoPostenKasse", postenkontoKasse));
                }

                // Updates only the row with this instance's key; other rows, such as chart
                // snapshots, are left alone.
                dbConn.UpdateValues("fibuparameter", "FiBuParameterID=" + fibuParameterID.ToString(), data);

				UpdateMahnStufe();

				// Period handling is skipped while no shared instance exists yet.
				if(staticParameter != null)
                {
					// If the year's start has moved and the current period no longer matches its
					// month and year, the VAT returns are deleted and the first period is set up
					// again. That step throws if bookings exist.
					if(DateBeginnJahrGeändert) {
					
						BuchungPeriode aktBp = BuchungPeriode.GetAktBuchungsPeriode();
					
						if(aktBp.Monat != DateBeginnJahr.Month || aktBp.Jahr != DateBeginnJahr.Year) {
							dbConn.nonquery("DELETE FROM ustvapositionen");
							dbConn.nonquery("DELETE FROM ustva");
							ErsteBuchungsperiodeSetzen();
						}
					}
					BuchungPeriode bp = BuchungPeriode.GetAktBuchungsPeriode();
				
					// A follow-up period is saved locked when the current period is the year's
					// last month, and unlocked otherwise. Example: a year ending in December with
					// December as the current period creates a locked follow-up period.
					if(DateEndeJahr.Month == bp.Monat && DateEndeJahr.Year == bp.Jahr) {
						new BuchungPeriode(User.Current, BPStatus.Folgeperiode){Gesperrt = true}.Save();
					}				
					else {
						new BuchungPeriode(User.Current, BPStatus.Folgeperiode){Gesperrt = false}.Save();
					}				
				}

				dbConn.Commit_OBSOLETE();

				modified = false;
				isNew = false;
				// Later GetFibuParameter calls return this instance.
				staticParameter = this;
			}
			catch(Exception ex) {
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}

		public void SetModified() {
			modified = true;
		}

		/// <summary>
		/// Steuerschlüssel ev 19%-MwSt laden falls einer vorhanden ist.
		/// </summary>
		/// <param name="Einkauf">Parameter entscheidet ob Einkaufs- oder Verkauf-Steuerschlüssel</param>
		private void Steuerschlüssel19ProzentLaden(bool Einkauf) {
	
			// Chooses the default tax key for the chart of the instance returned by
			// GetFibuParameter(). It searches first by the fixed key number, then by rate 19 and
			// the key type Vorsteuer. If neither exists, a Steuerschlüssel built with ID -1 is
			// assigned. Assignment goes through the property, so the stored ID follows.
			if(Einkauf) {

                object id = user.Datenbankverbindung.getScalar("SELECT SteuerschluesselID FROM steuerschluessel WHERE Nummer=" + STEUERSCHLUESSEL_EINKAUF.ToString() + " AND SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString());

                if (id == null)
                    id = user.Datenbankverbindung.getScalar("SELECT SteuerschluesselID FROM steuerschluessel WHERE fpSteuersatz=19 AND eSchluesselart=" + (int)SchlüsselArt.Vorsteuer + " AND SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString());

                if (id == null)
                    SteuerschlüsselEinkauf = new Steuerschlüssel(user, -1);
                else
                    SteuerschlüsselEinkauf = new Steuerschlüssel(user, Convert.ToInt32(id));
			}
			else {

                // The sales side mirrors the purchase side, using STEUERSCHLUESSEL_VERKAUF and the
                // key type Mehrwertsteuer.
                object id = user.Datenbankverbindung.getScalar("SELECT SteuerschluesselID FROM steuerschluessel WHERE Nummer=" + STEUERSCHLUESSEL_VERKAUF.ToString() + " AND SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString());

                if (id == null)
                    id = user.Datenbankverbindung.getScalar("SELECT SteuerschluesselID FROM steuerschluessel WHERE fpSteuersatz=19 AND eSchluesselart=" + (int)SchlüsselArt.Mehrwertsteuer + " AND SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString());

                if (id == null)
                    SteuerschlüsselVerkauf = new Steuerschlüssel(user, -1);
                else
                    SteuerschlüsselVerkauf = new Steuerschlüssel(user, Convert.ToInt32(id));
			}		
		}

		/// <summary>
		/// Stellt den Sachkontenrahmen um und richtet Standardkonten und Steuerschlüssel neu ein.
		/// </summary>
		/// <param name="SKR">Der neue Kontenrahmen.</param>
		/// <param name="ErsteEinrichtung">Bei der ersten Einrichtung werden vorhandene Parameter des Kontenrahmens (SKR+100) nicht übernommen.</param>
        public void UmstellungSKR(SachKontoRahmen SKR, bool ErsteEinrichtung)
        {
			// Switches to the chart given as parameter, which hides the SKR property: this.SKR
			// stays the old chart until it is assigned further down. Everything runs in one
			// transaction. A constraint violation becomes a message that accounts and tax keys are
			// still in use; other errors are rolled back and rethrown.
			try
			{
                
                this.dbConn.BeginTransaction_OBSOLETE();
                #region Steuerschlüssel Kolumbien

                // Checked against the old chart: if it is not Colombian, the withholding-tax
                // accounts and keys are cleared before the state is saved.
                if (!SachKontoRahmen.IstKolumbien(this.SKR.ID))
                {
					//FIBU PARAMETER
					this.QStMwStVerkaufkonto = null;
					this.QStMwStEinkaufkonto = null;
					this.QStGewinnVerkaufkonto = null;
					this.QStGewinnEinkaufkonto = null;
					this.QStGwStVerkaufkonto = null;
					this.QStGwStEinkaufkonto = null;
					this.QStschlüsselGewinn = null;
					this.QStschlüsselMwSt = null;
					this.QStschlüsselGwSt = null;

				}

                #endregion
				
				// Persists the current state so that the snapshot copied below reflects it.
				Save();
				
				bool steuerschlüsselAngelegt = false;

                // If the new chart has no tax keys other than number 0, they are cloned here and
                // wired to accounts further down.
                if (Convert.ToInt32(this.dbConn.getScalar("SELECT COUNT(*) FROM steuerschluessel WHERE Nummer<>0 AND SKRNummer=" + SKR.ID.ToString())) == 0)
                {
					//Steuerschlüssel anlegen
					steuerschlüsselAngelegt = true;
					
					Clone_Steuerschlüssel(SKR);

				}

				// Snapshot slot of the old chart; for example, chart ID 3 uses row 103. The slot
				// is deleted and refilled from the current row, so the old chart's settings can be
				// restored by a later switch back.
				int KontonummernID = this.SKR.ID + 100;

				dbConn.nonquery("DELETE FROM fibuparameter WHERE FiBuParameterID=" + KontonummernID.ToString());
				
				Clone_FiBuParameter();

				bool vorhandeneParameter = false;
				// SELECT * yields the first column, the key, of the new chart's snapshot row; a
				// result of 0 is treated as no snapshot.
				int vorhandeneParameterID = Convert.ToInt32(this.dbConn.getScalar("SELECT * FROM fibuparameter WHERE FiBuParameterID=" + (SKR.ID + 100).ToString()));
                // A snapshot is restored only outside a first setup. It first receives the current
                // business year; then row 1 is deleted and rebuilt as a copy of the snapshot
                // carrying the locker's VersionHash. Columns absent from the copy list, such as
                // bAnhaenge and KontoTransitKasse, are not taken from the snapshot.
                if (vorhandeneParameterID != 0 && !ErsteEinrichtung)
                {

					vorhandeneParameter = true;

					//einstellungen von 1 übernehmen
					object jahrID = this.dbConn.getScalar("SELECT GeschaeftsJahrID FROM fibuparameter WHERE FiBuParameterID=1");

                    this.dbConn.nonquery("UPDATE fibuparameter SET GeschaeftsJahrID=" + jahrID.ToString() + " WHERE FiBuParameterID=" + vorhandeneParameterID.ToString());

					dbConn.nonquery("DELETE FROM fibuparameter WHERE FiBuParameterID=1");
						
                    dbConn.nonquery("INSERT INTO fibuparameter(FiBuParameterID,bKSTRechnung,bKTRRechnung,eDatevSchnittstelle,eMaske,eAufteilung,Nachkomma,eUSTVoranmeldung,eSKR,KontoErloese,KontoForderungen,KontoHauptkasse,KontoKasse,KontoKosten,KontoKuSkonti,KontoKuSkontiService,KontoLiSkonti,KontoMwSt,KontoMwStService,KontoPosten,KontoVerbindlichkeiten,KontoVorsteuer,KontoVorsteuerService,KontoSaldenvortragKu,KontoSaldenvortragLi,KontoSaldenvortragSK,KontoErtraegeKursdiff,KontoAufwendungenKursdiff,dateFristSetzung,fpMinBetrag,MaxMahnStufe,ZinsenMahnStufe,MahnRhythmus,Zahlungsfrist,bSollbesteuerung,eBuchungPeriodik,bBelegeEinzeln,StSchlVerkaufID,StSchlEinkaufID,GeschaeftsJahrID,eKennzeichen,VersionHash,bNullBelegeVerbuchen,eKontonummern,bEingerichtet,KreditlimitJahre,dateStartFiBu,ZMOption, KontoQStGwStVerkauf, KontoQStGewinnVerkauf,KontoQStGewinnEinkauf, KontoQStMwStVerkauf, KontoQStMwStEinkauf, KontoQStGwStEinkauf,QStSchlMwStID, QStSchlGewinnID, QStSchlGwStID)SELECT 1,bKSTRechnung,bKTRRechnung,eDatevSchnittstelle,eMaske,eAufteilung,Nachkomma,eUSTVoranmeldung,eSKR,KontoErloese,KontoForderungen,KontoHauptkasse,KontoKasse,KontoKosten,KontoKuSkonti,KontoKuSkontiService,KontoLiSkonti,KontoMwSt,KontoMwStService,KontoPosten,KontoVerbindlichkeiten,KontoVorsteuer,KontoVorsteuerService,KontoSaldenvortragKu,KontoSaldenvortragLi,KontoSaldenvortragSK,KontoErtraegeKursdiff,KontoAufwendungenKursdiff,dateFristSetzung,fpMinBetrag,MaxMahnStufe,ZinsenMahnStufe,MahnRhythmus,Zahlungsfrist,bSollbesteuerung,eBuchungPeriodik,bBelegeEinzeln,StSchlVerkaufID,StSchlEinkaufID,GeschaeftsJahrID,eKennzeichen," + this.rowVersionInfo.VersionHash.ToString() + ",bNullBelegeVerbuchen,eKontonummern,bEingerichtet,KreditlimitJahre,dateStartFiBu,ZMOption, KontoQStGwStVerkauf, KontoQStGewinnVerkauf, KontoQStGewinnEinkauf, KontoQStMwStVerkauf, KontoQStMwStEinkauf, KontoQStGwStEinkauf,QStSchlMwStID, QStSchlGewinnID, QStSchlGwStID FROM fibuparameter WHERE FiBuParameterID=" + vorhandeneParameterID.ToString());
						
					// Assigned after the copy. The Load further down reads row 1, which now holds
					// the snapshot's values.
					this.SKR = SKR;
					
				}
                else
                {
					// Without a snapshot, the new chart is saved with the accounts still set; the
					// defaults below then replace them.
					this.SKR = SKR;
					Save();
				}

                if (!ErsteEinrichtung)
                {
					// Cost-centre account assignments are dropped on a chart switch but kept
					// during a first setup.
					dbConn.nonquery("DELETE FROM kstkontozuordnung");
				}

				// Scaling factor from the number-format ID: 5 gives 10, 6 gives 100, 7 gives 1000
				// and 8 gives 10000. Any other ID gives 1. Example: with ID 6, the base number
				// 1400 becomes 140000.
				int faktor = 1;

                switch (this.Kontonummern.ID)
                {
					case 5:
						faktor = 10;
						break;
					case 6:
						faktor = 100;
						break;
					case 7:
						faktor = 1000;
						break;
					case 8:
						faktor = 10000;
						break;
				}
				
				#region dbzeug

                if (vorhandeneParameter)
                {					
					Load();
				}
                else
                {
					// Base account numbers in pairs. The first of each pair is used for SKR03 and
					// the second, with suffix SKR54, for SKR04, as chosen in the branch below.
					int aufwendungenKurskontoID = 2150;
					int aufwendungenKurskontoSKR54ID = 6880;
					int erlöskontoKIDID = 8400;
					int erlöskontoKIDSKR54ID = 4400;
					int erträgeKurskontoID = 2660;
					int erträgeKurskontoSKR54ID = 4840;
					int forderungenkontoID = 1400;
					int forderungenkontoSKR54ID = 1200;
					int hauptkassekontoID = 1000;
					int hauptkassekontoSKR54ID = 1600;
					int kassekontoID = 1001;
					int kassekontoSKR54ID = 1601;
					int kostenkontoID = 3400;
					int kostenkontoSKR54ID = 5400;
					int kuSkontikontoID = 8735;
					int kuSkontikontoSKR54ID = 4735;
					int liSkontikontoID = 3735;
					int liSkontikontoSKR54ID = 5735;
					int mwsteuerkontoID = 1776;
					int mwsteuerkontoSKR54ID = 3805;
					int postenkontoID = 1250;
					int postenkontoSKR54ID = 1850;
					// -1 stays negative after scaling; for example, it becomes -10 with factor 10.
					int postenkontoKasse = -1;
					int postenkontoKasseSKR54 = -1;
					int verbindlichkeitenkontoID = 1600;
					int verbindlichkeitenkontoSKR54ID = 3300;
					int vorsteuerkontoID = 1576;
					int vorsteuerkontoSKR54ID = 1405;
					int saldenvortragKukontoID = 9008;
					int saldenvortragKukontoSKR54ID = 9008;
					int saldenvortragLikontoID = 9009;
					int saldenvortragLikontoSKR54ID = 9009;
					int saldenvortragSKkontoID = 9000;
					int saldenvortragSKkontoSKR54ID = 9000;

					#region Faktorzeugs
			
                    // Skipped for format ID 4, where the factor is 1 anyway.
                    if (this.Kontonummern.ID != 4)
                    {

                        aufwendungenKurskontoID *= faktor;
                        aufwendungenKurskontoSKR54ID *= faktor;
						erlöskontoKIDID *= faktor;
						erlöskontoKIDSKR54ID *= faktor;
						erträgeKurskontoID *= faktor;
						erträgeKurskontoSKR54ID *= faktor;
						forderungenkontoID *= faktor;
						forderungenkontoSKR54ID *= faktor;
						hauptkassekontoID *= faktor;
						hauptkassekontoSKR54ID *= faktor;
						kassekontoID *= faktor;
						kassekontoSKR54ID *= faktor;
						kostenkontoID *= faktor;
						kostenkontoSKR54ID *= faktor;
						kuSkontikontoID *= faktor;
						kuSkontikontoSKR54ID *= faktor;
						liSkontikontoID *= faktor;
						liSkontikontoSKR54ID *= faktor;
						mwsteuerkontoID *= faktor;
						mwsteuerkontoSKR54ID *= faktor;
						postenkontoID *= faktor;
						postenkontoSKR54ID *= faktor;
						postenkontoKasse *= faktor;
						postenkontoKasseSKR54 *= faktor;
						verbindlichkeitenkontoID *= faktor;
						verbindlichkeitenkontoSKR54ID *= faktor;
						vorsteuerkontoID *= faktor;
						vorsteuerkontoSKR54ID *= faktor;
						saldenvortragKukontoID *= faktor;
						saldenvortragKukontoSKR54ID *= faktor;
						saldenvortragLikontoID *= faktor;
						saldenvortragLikontoSKR54ID *= faktor;
						saldenvortragSKkontoID *= faktor;
						saldenvortragSKkontoSKR54ID *= faktor;
                    }

					#endregion
			
				#region Kontenballerei

                    // For SKR03 and SKR04, each default account is loaded by its scaled value. A
                    // failing load leaves that account null instead of aborting the switch.
                    // Service accounts, the transit cash account and the withholding-tax accounts
                    // are not touched here.
                    if (this.SKR == SachKontoRahmen.SKR03 || this.SKR == SachKontoRahmen.SKR04)
                    #region SKR3
                    {
						try {
							this.AufwendungenKurskonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(aufwendungenKurskontoID) : SachKonto.SachKontoLaden(aufwendungenKurskontoSKR54ID);
						}
						catch {
							this.AufwendungenKurskonto = null;
						}
						try {
							this.ErträgeKurskonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(erträgeKurskontoID) : SachKonto.SachKontoLaden(erträgeKurskontoSKR54ID);
						}
						catch {
							this.ErträgeKurskonto = null;
						}
						try {
							this.Erlöskonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(erlöskontoKIDID) : SachKonto.SachKontoLaden(erlöskontoKIDSKR54ID);
						}
						catch {
							this.Erlöskonto = null;
						}
						try {
							this.Forderungenkonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(forderungenkontoID) : SachKonto.SachKontoLaden(forderungenkontoSKR54ID);
						}
						catch {
							this.Forderungenkonto = null;
						}
						try {
							this.Hauptkassekonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(hauptkassekontoID) : SachKonto.SachKontoLaden(hauptkassekontoSKR54ID);
						}
						catch {
							this.Hauptkassekonto = null;
						}
						try {
							this.Kassekonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(kassekontoID) : SachKonto.SachKontoLaden(kassekontoSKR54ID);
						}
						catch {
							this.Kassekonto = null;
						}
						try {
							this.Kostenkonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(kostenkontoID) : SachKonto.SachKontoLaden(kostenkontoSKR54ID);
						}
						catch {
							this.Kostenkonto = null;
						}
						try {
							this.KuSkontikonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(kuSkontikontoID) : SachKonto.SachKontoLaden(kuSkontikontoSKR54ID);
						}
						catch {
							this.KuSkontikonto = null;
						}
						try {
							this.LiSkontikonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(liSkontikontoID) : SachKonto.SachKontoLaden(liSkontikontoSKR54ID);
						}
						catch {
							this.LiSkontikonto = null;
						}
						try {
							this.MwStkonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(mwsteuerkontoID) : SachKonto.SachKontoLaden(mwsteuerkontoSKR54ID);
						}
						catch {
							this.MwStkonto = null;
						}
						try {
							this.Postenkonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(postenkontoID) : SachKonto.SachKontoLaden(postenkontoSKR54ID);
						}
						catch {
							this.Postenkonto = null;
						}
						try {
							this.PostenkontoKasse = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(postenkontoKasse) : SachKonto.SachKontoLaden(postenkontoKasseSKR54);
						}
						catch {
							this.PostenkontoKasse = null;
						}
						try {
							this.Verbindlichkeitenkonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(verbindlichkeitenkontoID) : SachKonto.SachKontoLaden(verbindlichkeitenkontoSKR54ID);
						}
						catch {
							this.Verbindlichkeitenkonto = null;
						}
						try {
							this.Vorsteuerkonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(vorsteuerkontoID) : SachKonto.SachKontoLaden(vorsteuerkontoSKR54ID);
						}
						catch {
							this.Vorsteuerkonto = null;
						}
						try {
							this.SaldenvortragKukonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(saldenvortragKukontoID) : SachKonto.SachKontoLaden(saldenvortragKukontoSKR54ID);
						}
						catch {
							this.SaldenvortragKukonto = null;
						}
						try {
							this.SaldenvortragLikonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(saldenvortragLikontoID) : SachKonto.SachKontoLaden(saldenvortragLikontoSKR54ID);
						}
						catch {
							this.SaldenvortragLikonto = null;
						}
						try {
							this.SaldenvortragSKkonto = this.SKR == SachKontoRahmen.SKR03 ? SachKonto.SachKontoLaden(saldenvortragSKkontoID) : SachKonto.SachKontoLaden(saldenvortragSKkontoSKR54ID);
						}
						catch {
							this.SaldenvortragSKkonto = null;
						}
					}
                    #endregion
                    else
                    #region !SKR3
                    {
						// For any other chart, all default accounts are cleared except
						// TransitKasseKonto.
						this.AufwendungenKurskonto = null;
						this.Erlöskonto = null;
						this.ErträgeKurskonto = null;
						this.Forderungenkonto = null;
						this.Hauptkassekonto = null;
						this.Kassekonto = null;
						this.Kostenkonto = null;
						this.KuSkontikonto = null;
                        this.KuSkontikontoSrv = null;
						this.LiSkontikonto = null;
						this.MwStkonto = null;
                        this.MwStkontoSrv = null;
						this.QStMwStVerkaufkonto = null;
						this.QStMwStEinkaufkonto = null;
						this.QStGewinnVerkaufkonto = null;
						this.QStGewinnEinkaufkonto = null;
						this.QStGwStVerkaufkonto = null;
						this.QStGwStEinkaufkonto = null;
						this.Postenkonto = null;
						this.PostenkontoKasse = null;
						this.SaldenvortragKukonto = null;
						this.SaldenvortragLikonto = null;
						this.SaldenvortragSKkonto = null;
						this.Verbindlichkeitenkonto = null;
						this.Vorsteuerkonto = null;
                        this.VorsteuerkontoSrv = null;
					}
                    #endregion
				#endregion

				}

				// Only freshly cloned tax keys are wired. Each key number gets top-level accounts
				// (SubSachKontoID IS NULL), looked up by number times faktor within chart 3. Keys
				// 1, 2, 3, 19 and 499 get revenue, VAT, discount and MwstNF accounts, with cost
				// and input-tax accounts null. Keys 500, 501, 502, 519 and 999 get cost, input-tax
				// and discount accounts, with the others null. A number without a matching account
				// yields NULL.
				if(steuerschlüsselAngelegt) 
				{
                    if (SKR == SachKontoRahmen.SKR03)
					{
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 8400 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 1775 * " + faktor.ToString() + " and skrnummer=3 and  SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 8735 * " +  faktor.ToString() + " and skrnummer=3 and  SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 1765 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL) " +
						" WHERE Nummer=1 AND SKRNummer=3");
	
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 8300 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 1771 * " + faktor.ToString() + " and skrnummer=3 and  SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 8731 * " +  faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 1761 * " + faktor.ToString() + " and skrnummer=3 and  SubSachKontoID IS NULL) " +
						" WHERE Nummer=2 AND SKRNummer=3");
	
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 8340 * " + faktor.ToString() + " and skrnummer=3 and  SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 1776 * " + faktor.ToString() + " and skrnummer=3 and  SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 8735 * " +  faktor.ToString() + " and skrnummer=3 and  SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 1766 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL) " +
						" WHERE Nummer=3 AND SKRNummer=3");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 8400 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 1776 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 8735 * " +  faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 1766 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL) " +
						" WHERE Nummer=19 AND SKRNummer=3");
	
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 8000 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 1771 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 8730 * " +  faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 1761 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL) " +
						" WHERE Nummer=499 AND SKRNummer=3");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 3400 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1575 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 3735 * " +  faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=500 AND SKRNummer=3");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 3300 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1571 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 3731 * " +  faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=501 AND SKRNummer=3");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 3340 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1576 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 3735 * " +  faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=502 AND SKRNummer=3");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 3400 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1576 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 3735 * " +  faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=519 AND SKRNummer=3");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 3200 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1571 * " + faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 3730 * " +  faktor.ToString() + " and skrnummer=3 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=999 AND SKRNummer=3");
					}
					else if(SKR == SachKontoRahmen.SKR04)
                    {
						// SKR04 keys get the same split as the SKR03 block, with SKR04 account
						// numbers and skrnummer=4.
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 4400 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 3805 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 4735 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 3815 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL) " +
						" WHERE Nummer=1 AND SKRNummer=4");
	
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 4300 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 3801 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 4731 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 3811 * " + faktor.ToString() + " and skrnummer=4 and  SubSachKontoID IS NULL) " +
						" WHERE Nummer=2 AND SKRNummer=4");
	
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 4340 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 3806 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 4736 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 3815 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL) " +
						" WHERE Nummer=3 AND SKRNummer=4");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 4400 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 3806 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 4735 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 3816 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL) " +
						" WHERE Nummer=19 AND SKRNummer=4");
	
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = (select sachkontoid from sachkonto s where s.nummer = 4000 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Kostenkonto = null , " +
						" Mwstkonto = (select sachkontoid from sachkonto s where s.nummer = 3801 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" VstKonto = null,  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 4730 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = (select sachkontoid from sachkonto s where s.nummer = 3811 * " + faktor.ToString() + " and skrnummer=4 and  SubSachKontoID IS NULL) " +
						" WHERE Nummer=499 AND SKRNummer=4");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 5400 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1405 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 5735 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=500 AND SKRNummer=4");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 5300 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1401 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 5731 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=501 AND SKRNummer=4");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 5400 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1406 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 5735 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=502 AND SKRNummer=4");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 5400 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1405 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 5735 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=519 AND SKRNummer=4");
						
						dbConn.nonquery("UPDATE steuerschluessel SET " +
						" erloeskonto = null, " +
						" Kostenkonto = (select sachkontoid from sachkonto s where s.nummer = 5200 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" Mwstkonto = null, " +
						" VstKonto = (select sachkontoid from sachkonto s where s.nummer = 1401 * " + faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL),  " +
						" SkontoKonto = (select sachkontoid from sachkonto s where s.nummer = 5730 * " +  faktor.ToString() + " and skrnummer=4 and SubSachKontoID IS NULL), " +
						" MwstNFKonto = null  " +
						" WHERE Nummer=999 AND SKRNummer=4");
	                }
				}
			
				// The default purchase and sales keys are looked up again after the switch.
				Steuerschlüssel19ProzentLaden(true);
				Steuerschlüssel19ProzentLaden(false);

				// Marks the setup as done and saves the final accounts and keys.
				this.eingerichtet = true;
				Save();

				// Clears the tax-key and account references held by tax restrictions, source
				// categories, customers and articles, and deletes withholding-tax article
				// assignments, so none of them keeps pointing into the previous chart.
				dbConn.nonquery("UPDATE steuerrestriktionen SET QStSchlID = NULL");
				dbConn.nonquery("UPDATE quellenkategorien SET QStID = NULL");
				dbConn.nonquery("DELETE FROM qstartikelzuordnung");

				dbConn.nonquery("UPDATE kunden SET StSchlID = NULL");
				dbConn.nonquery("UPDATE basisartikel SET StSchlVkID = NULL");
				dbConn.nonquery("UPDATE basisartikel SET StSchlEkID = NULL");
				dbConn.nonquery("UPDATE basisartikel SET QStGewinnJurPersID = NULL");
				dbConn.nonquery("UPDATE basisartikel SET QStGewinnNatPersID = NULL"); 
				dbConn.nonquery("UPDATE basisartikel SET kostenkontoID = NULL"); 
				dbConn.nonquery("UPDATE basisartikel SET erloeskontoID = NULL"); 
				dbConn.nonquery("UPDATE basisartikel SET SammelkontoEK = NULL");
				dbConn.nonquery("UPDATE basisartikel SET SammelkontoVK = NULL");

                this.dbConn.Commit_OBSOLETE();
			}
			#endregion
            catch (DatabaseLibrary.ZephirConstraintException)
			{
				dbConn.Rollback_OBSOLETE();
                throw new System.ApplicationException(Sprachtools.Translate("Die Kontenrahmenumstellung war nicht erfolgreich,\nda Sachkonten und Steuerschlüssel noch verwendet werden."));
			}
            catch (Exception)
            {
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		/// <summary>
		/// Methode ändert die Mahnstufen ab Mahnstufe3
		/// </summary>
		private void UpdateMahnStufe() {
			// Copies the fee of reminder level 3 to every level with a higher number; for example,
			// levels 4 and 5 get level 3's fee.
			dbConn.UpdateValues("MahnStufe", "Nummer>" + MahnStufe3.MahnStufeNr.ToString(), new Parameter("fpGebuehr", MahnStufe3.Gebühr));
		}

		/// <summary>
		/// Passt die Datenbank auf die erste FiBu-Einrichtung an in Abhängigkeit der Konntenanzahl.
		/// </summary>
		/// <param name="Tabelle">Tabelle in der die Nummern tauchen mit Nummerierung.</param>
		/// <param name="Zeile">Zeilenname aus der das String gelesen wird.</param>
		private void UpdateNumberSize(string Tabelle, string Zeile) {
			// Rewrites a counter text to Kontonummern.ID + 1 characters by padding with zeros and
			// then cutting. Example: ID 6 and value 10000 give 1000000, and a value longer than 7
			// characters is cut to 7. If no row matches, the table stays unchanged.
			IList list = dbConn.getSingleRow("SELECT aWert FROM " + Tabelle + " WHERE aBez=" + DbTools.ValueToDBValue(Zeile));

            if (list != null)
            {
				string val = list[0].ToString();
				val += new string('0', Kontonummern.ID + 1);	
				val = val.Substring(0, Kontonummern.ID + 1);	
				dbConn.nonquery("UPDATE " + Tabelle + " SET aWert=" + DbTools.ValueToDBValue(val) + " WHERE aBez=" + DbTools.ValueToDBValue(Zeile));
			}
		}

		/// <summary>
		/// Standardmethode
		/// </summary>
		/// <returns>gibt fibuparamter zurück, falls es keine gibt null zurück</returns>
		public static FiBuParameter GetFibuParameter() {
			return GetFibuParameter(User.Current, false);
		}

        public static FiBuParameter GetFibuParameter(User User)
        {
            return GetFibuParameter(User, false);
        }

        /// <summary>
        /// Creates the shared instance on the first call only. User and ErsteEinrichtung matter
        /// just then; later calls return the existing object.
        /// </summary>
        public static FiBuParameter GetFibuParameter(User User, bool ErsteEinrichtung)
        {
            if (staticParameter == null)
            {
                staticParameter = new FiBuParameter(User, ErsteEinrichtung);
            }

            return staticParameter;
        }

		/// <summary>
		/// Erstellt aus den gewählten Angaben bis zu vier Zeilen Verwendungszweck.
		/// </summary>
		/// <returns>Vier Zeilen, nicht benötigte Zeilen sind leer.</returns>
		public static string[] VerwendungszweckErstellen(bool VZwKundenNr, bool VZwBelegNr, bool VZwBelegdatum, bool VZwBetrag, bool VZwSkonto, GeschäftspartnerTyp GeschäftspartnerTyp, string KundenNr, string LieferantenNr, string BelegNr1, string BelegNr2, DateTime Belegdatum, decimal Kurs, decimal Zahlungsbetrag, decimal Skonto)
		{
			// Collects the chosen items, then packs them into four lines of at most 35 characters.
			// An item that does not fit on an empty line is cut after 27 characters, and its
			// remainder continues without a space. Further items are appended with a space while
			// the combined length stays below 35; otherwise they start the next line. Once the
			// fourth line has no room, the rest is dropped.
			List<string> angaben = new List<string>();
			int maxZeilenlänge = 35;

			if (VZwKundenNr)
			{
				// Suppliers get the same KNr. label with the supplier number. An empty supplier
				// number adds an empty item, which the packing loop skips.
				if (GeschäftspartnerTyp == GeschäftspartnerTyp.Kunde)
					angaben.Add(Sprachtools.Translate("KNr. ") + KundenNr);
				else
					angaben.Add(LieferantenNr != "" ? Sprachtools.Translate("KNr. ") + LieferantenNr : "");
			}

			if (VZwBelegNr)
			{
				// Customers use BelegNr1 when it is set. In every other case BelegNr2 is used if
				// set, so a customer with an empty BelegNr1 also falls back to BelegNr2.
				if (GeschäftspartnerTyp == GeschäftspartnerTyp.Kunde && !string.IsNullOrEmpty(BelegNr1))
					angaben.Add(Sprachtools.Translate("RNr. ") + BelegNr1);
				else if (!string.IsNullOrEmpty(BelegNr2))
					angaben.Add(Sprachtools.Translate("RNr. ") + BelegNr2);
			}

			if (VZwBelegdatum)
				angaben.Add(Sprachtools.Translate("v. ") + Belegdatum.ToShortDateString());

			// The amount is converted with Kurs, made positive, rounded by FMath.Round and printed
			// with two decimals; a zero amount adds nothing. The discount below is converted and
			// rounded the same way but keeps its sign.
			if (VZwBetrag && Zahlungsbetrag != decimal.Zero)
				angaben.Add(Sprachtools.Translate("ZB ") + FMath.Round(Math.Abs(Zahlungsbetrag * Kurs)).ToString("F2"));

			if (VZwSkonto && Skonto != decimal.Zero)
				angaben.Add(Sprachtools.Translate("SK ") + FMath.Round(Skonto * Kurs).ToString("F2"));

			string angabe;
			int zeile = 0;
			string[] zeilen = new string[] { "", "", "", "" };

			foreach (string eintrag in angaben)
			{
				angabe = eintrag.Trim();

				if (angabe == "")
					continue;

				bool mitLeerzeichen = true;

				// Example: a 40-character item on an empty line puts its first 27 characters
				// there. The 13-character remainder plus 27 is not below 35, so the remainder
				// starts the next line.
				if (zeilen[zeile].Length == 0)
				{
					if (angabe.Length <= maxZeilenlänge)
					{
						zeilen[zeile] = angabe;
						continue;
					}

					zeilen[zeile] = angabe.Substring(0, 27);
					angabe = angabe.Remove(0, 27);
					mitLeerzeichen = false;
				}

				// Example: a line of 10 characters and an item of 11 give 21, which is below 35,
				// so the line becomes 22 characters including the space. A sum of exactly 35 moves
				// the item to the next line.
				if (angabe.Length + zeilen[zeile].Length < maxZeilenlänge)
				{
					zeilen[zeile] = zeilen[zeile] + (mitLeerzeichen ? " " : "") + angabe;
				}
				else
				{
					// On the fourth line, an item that does not fit ends the loop, so all later
					// items are dropped as well.
					if (zeile == 3)
						break;

					zeile++;
					// An item placed on a new line is not cut here, even if it is longer than 35
					// characters; the cut only applies when the line was empty before the item.
					zeilen[zeile] = angabe;
				}
			}

			return zeilen;
		}

		/// <summary>
		/// Schließt das aktuelle Geschäftsjahr vorläufig ab und legt ein neues Geschäftsjahr ab dem angegebenen Datum an.
		/// </summary>
		public static void VorlJahresAbschluss(User User, DateTime DateBeginn)
		{
			// Requires the shared instance to exist. Runs only if the current year is not already
			// provisionally closed. The previous year, if any, becomes final and Vorvorjahr, and
			// all older years become final with type Kein. The current year is closed
			// provisionally as Vorjahr with date, closing user and highest booking ID. A new year
			// starting at DateBeginn is created and every fibuparameter row is pointed at it; then
			// the shared instance is reloaded.
			if (staticParameter.jahr.Jahresabschluss != Jahresabschluss.Vorläufig)
			{
				int vorjahrID = GeschaeftsJahr.VorGeschaeftsJahrID(User);

				if (DatensatzToolkit.IsValidID(vorjahrID))
				{
					User.Datenbankverbindung.UpdateValues("GeschaeftsJahr", "JahrID = " + vorjahrID.ToString(), new Parameter("eJahresabschluss", Jahresabschluss.Endgültig), new Parameter("eJahrTyp", JahrTyp.Vorvorjahr));
					User.Datenbankverbindung.UpdateValues("GeschaeftsJahr", "JahrID < " + vorjahrID.ToString(), new Parameter("eJahresabschluss", Jahresabschluss.Endgültig), new Parameter("eJahrTyp", JahrTyp.Kein));
				}

				staticParameter.jahr.Jahresabschluss = Jahresabschluss.Vorläufig;
				staticParameter.jahr.JahrTyp = JahrTyp.Vorjahr;
				staticParameter.jahr.DateAbschluss = new ZephirDate(User.Datenbankverbindung.GetDate());
				staticParameter.jahr.AbschlussBearbeiterID = User.UserID;
				staticParameter.jahr.LtzBuchungID = GeschaeftsJahr.MaxBuchungID(User);
				staticParameter.jahr.Save();

				GeschaeftsJahr neuesJahr = new GeschaeftsJahr(User, DateBeginn);
				// The condition 1=1 updates all rows, including the chart snapshot rows.
				User.Datenbankverbindung.UpdateValues("FiBuParameter", "1=1", new Parameter("GeschaeftsJahrID", neuesJahr.ID));

				staticParameter = new FiBuParameter(User, false);
			}
		}

		///<summary> 
		/// Methode prüft ob buchen egal wann möglich ist, dari auch für summeManipulationen verwendet wird.
		/// FiBuParameter buchenEgalWannMöglich wird von fibuAssistent übergeben.
		/// </summary>
		public static bool BuchenEgalWannMöglich = false;

		/// <summary>
		/// Process-wide static flag, false until a caller sets it.
		/// </summary>
		public static bool BuchenmitSaldenAutomatikmöglich = false;

        #region Steuersätze

        /// <summary>
        /// Rates in percent, held as public static fields built from double literals; any
        /// assignment changes them for the whole process.
        /// </summary>
        public static decimal SteuersatzErmäßigt5 = new decimal(5.0);

        public static decimal SteuersatzErmäßigt7 = new decimal(7.0);

        public static decimal Steuersatz083 = new decimal(8.3);

        public static decimal Steuersatz15 = new decimal(15.0);

        public static decimal Steuersatz16 = new decimal(16.0);

        public static decimal Steuersatz19 = new decimal(19.0);

        #endregion
    }
}
