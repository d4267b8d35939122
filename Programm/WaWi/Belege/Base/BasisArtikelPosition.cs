/*
 * Represents one article line of a document (Beleg), holding its prices, quantities, accounts,
 * stock places, representatives, texts and links to predecessor positions. There are three ways to
 * build one: load it from a data record and check the stored total and gross profit against
 * recomputed values, create a new position of a given type seeded from the document's defaults, or
 * read it by position ID with its own query. The bill-of-materials constructor chains onto the
 * new-position constructor. Every constructor rejects a null Beleg and takes the current user's
 * database connection.
 */
using DatabaseLibrary;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Steuerschlüssel;
using System;
using System.Collections.Generic;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Kundenkatalog;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Belege.Verträge;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Belege.Base
{
	public partial class BasisArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
	{
		public const int F_RÜSTSCHEIN = 1;

		public const int F_EINLAGERUNG = 2;

		public const int F_LEBENSLAUF = 3;

		private User user;

		private IBeleg beleg;

		private DbConnection dbConn;

		private BasisPositionsObjektCollection objekte;

		private Kostenstelle kostenstelle;

		private Kostenstelle kostenträger;

		private List<Lagerplanung> lagerPlanungen;

		private LagerPlatz ausgangslager;

		private LagerPlatz zielLager;

		private ExportType stücklistenImportType;

		private Kundenkatalog kundenartikel;

		private Lieferanschrift lieferanschrift;

		private EinkaufsFaktor ekf;

		private WaWiEinheit einheit;

		private PositionsTyp positionsTyp;

		private Steuerschlüssel qStSchlüsselGewinn;

		private Steuerschlüssel qStSchlüsselGwSt;

		private Steuerschlüssel qStSchlüsselMwSt;

		private ProjektModul.Projekt projekt;

		private Vertreter vertreter1;

		private Vertreter vertreter2;

		private WaWi.Geschäftspartner.Geschäftspartner zugeordneterGeschäftspartner;

		private SerienNrVerw serienNrVerwOhneArtikelLaden;

		private ChargenNrVerw chargenNrVerwOhneArtikelLaden;

		private Variante artikel;

		private WaWi.Stückliste.Stückliste stückliste;

		private Lieferantenkatalog lieferantenartikel;

		private BasisArtikelPosition verknuepfteBasisArtikelPosition;

		private Steuerschlüssel steuerschlüssel;

		private IKontoInterface fibukonto;

		private IKontoInterface sammelkontoEK;

		private IKontoInterface sammelkontoVK;

		private FiBuParameter fibuParameter;

		private IArtikelPosition gaebABRPos;

		private ZephirDate mhd;

		private bool beistellungOhneHilfslagerVerkauf;

		public bool belegpositonsnummerhistorieverwenden;

		private bool bestätigtZumSpeichern;

		private bool deleted;

		private bool direktlieferung;

		private bool disposed;

		private bool einkaufkonsignation;

		private bool einlagerungErzeugen;

		private bool existiertTSROderSRE;

		private bool isFolgeArtikelPosition;

		public bool IsFolgeArtikelPositionAktiv;

		private bool istNeu;

		private bool istFix;

		private bool istRetourePos;

		private bool konditionsArtikel;

		private bool lagerbebucht;

		private bool markiert;

		private bool nichtEnthalten;

		private bool positionReservieren;

		private bool positionsCache;

		private bool rechnungsrestGeändert;

		private bool rüstscheinErzeugen;

		private bool verkaufkonsignation;

		public bool verkaufsbelegberücksichtigen;

		private bool wirdGelöscht;

		private bool isTempKumuliert;

		private byte teilsummenZugehörigkeit;

		private decimal abgerufeneMenge;

		private decimal abschlagsMenge;

		private decimal abschlagswert;

		private decimal einzelPreis;

		private decimal ekp;

		private decimal gesamtPreis;

		private decimal gesamtPreisGaeb;

		private decimal inRechnung;

		private decimal lieferantenrabatt;

		private decimal originalMenge;

		private decimal qStGewinnBetrag;

		private decimal qStGwStBetrag;

		private decimal qStMwStBetrag;

		private decimal rabatt;

		private decimal retoureMenge;

		private decimal rohertrag;

		private decimal tempÜberführungsMenge;

		private decimal überlieferungsmenge;

		private decimal vkpreis;

		private int gaebHauptPos;

		private int artikelID;

		private int belegID;

		private int belegPosition;

		private int folgeverarbeitungsParentID;

		private int fremdleistungFlag;

		private int id;

		private int katalogartikelID;

		private int kostenkontoID;

		private int kostenstelleID;

		private int kostenträgerID;

		private int kundenArtikelstammID;

		private int ortID;

		private int projektID;

		private int prozentFürVertreter2;

		private int qStSchlüsselGewinnID;

		private int qStSchlüsselGwStID;

		private int qStSchlüsselMwStID;

		private int sammelkontoEKID;

		private int sammelkontoVKID;

		private int stSchlID;

		private int stücklisteID;

		private int stücklistenImportObjekte;

		private int vertreterID1;

		private int vertreterID2;

		private int vorgaengerFolgeVerarbeitungsID;

		private int vorgängerBelegID;

		private int vorgängerPositionID;

		private int zugeordneterGeschäftspartnerID;

		private int verknuepfteBasisArtikelPositionID;

		private string artikelbezeichnung2Sprachvariante;

		private string artikelbezeichnungSprachvariante;

		private string flnotiz;

		private string kurzText;

		private string langText;

		private string ortName;

		private string quellZeileABR;

		private WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsTyp folgeverarbeitungsTyp = WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsTyp.Unbekannt;

		/// <summary>
		/// Both weights start at zero, so a new position carries no weight until one is assigned.
		/// </summary>
		private WertEinheit gewichtEinzel = WertEinheit.GetWertEinheit(0m, 19);

		private WertEinheit gewichtGesamt = WertEinheit.GetWertEinheit(0m, 19);

		private ArtikelDruckAnsicht artikelDruckAnsicht;

		/// <summary>
		/// The setup object is fetched in the field initializer, so it is read once for each
		/// instance, before any constructor body runs.
		/// </summary>
		private ZephirEinrichtung einr = ZephirEinrichtung.GetEinrichtung();

		private VDAverwendungsschlüssel vdaVerwSchl = VDAverwendungsschlüssel.Serie;

		private List<ArtikelObjekt> list_PositionsCache = new List<ArtikelObjekt>();

		private AlternativPosition alternativPosition = AlternativPosition.Normal;

		private List<BelegHistorie> historieeinträge = new List<BelegHistorie>();

		private bool einkaufbedarfsliste = true;

		public bool HistorieEinträgeSpeichern = true;

		private bool provisionierbar = true;

		private bool rohstoffpreisAbfragen = true;

		private bool skontierbar = true;

		/// <summary>
		/// The default quantity of one applies to a newly created position unless it is changed
		/// later.
		/// </summary>
		private decimal menge = 1m;

		/// <summary>
		/// The value -1 marks these as not set. The new-position constructor overwrites
		/// vertragsPeriode only when the document has a contract, so otherwise it stays -1.
		/// </summary>
		private int lieferanschriftID = -1;

		private int vertragsPeriode = -1;

		private string artikelNummer = "";

		private string artikelNummer2 = "";

		private string belegPositionsNummer = "";

		private string belegPositionsNummerAlternativ = "";

		private string belegPositionsNummerHistorie = "";

		private string bestellnummer = "";

		private string bezeichnung1 = "";

		private string bezeichnung2 = "";

		private string kundenartikelnummer = "";

		private string kundenPosition = "";

		private string lagerKunde = "";

		private string notizen = "";

		private string quellBelegIdOhneQuellbeleg = "";

		private string version = "";

		private string zeichenKunde = "";

		private string zeichnungsnummer = "";

		/// <summary>
		/// These lists start empty rather than null, so callers can add to them without a null
		/// check.
		/// </summary>
		private List<int> vorgängerpositonenIDs = new List<int>();

		private List<FolgeArtikelPosition> kumulierungFolgepos = new List<FolgeArtikelPosition>();

		/// <summary>
		/// Loads an existing position from a data record and then validates it. Mismatches are
		/// reported as warnings on the document and never throw.
		/// </summary>
		public BasisArtikelPosition(IBeleg Beleg, IDataRecordEx DR)
		{
			if (Beleg == null)
			{
				throw new ArgumentNullException(Sprachtools.Translate("Der Parameter 'Beleg' darf nicht 'null' sein."));
			}
			beleg = Beleg;
			// These fields are set before Load runs, so the loading code can use the document,
			// user and connection.
			fibuParameter = FiBuParameter.GetFibuParameter();
			belegID = Beleg.ID;
			user = User.Current;
			dbConn = user.Datenbankverbindung;
			fremdleistungFlag = 0;
			Load(DR);
			// The consistency checks run only when the price decimal places do not exceed the
			// document currency's decimal places. For example, with NksPreise 4 and
			// NksBelegwährung 2 the constructor returns here and skips them.
			if (!(Beleg.NksPreise <= Beleg.NksBelegwährung))
			{
				return;
			}
			// The stored field value is compared with the GesamtPreis property, which yields the
			// recomputed total shown as "Errechnet" in the warning.
			decimal value = gesamtPreis;
			decimal gUI_Wert = GesamtPreis;
			KonsistenzFehlerTyp konsistenzFehlerTyp = BelegBase.WertÜberprüfen(gUI_Wert, value);
			if (konsistenzFehlerTyp != KonsistenzFehlerTyp.OK)
			{
				Beleg.AddWarning(Sprachtools.Translate("Der Gesamtpreis der Position{0} stimmt nicht. Errechnet: ", BelegPositionsNummer) + gUI_Wert.ToString("n2") + Sprachtools.Translate(" Gefunden: ") + value.ToString("n2"), konsistenzFehlerTyp);
			}
			// Gross profit is checked only for sales documents.
			if (BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp))
			{
				value = rohertrag;
				gUI_Wert = Rohertrag;
				// The computed value is converted to document currency with GUI_zu_BW before the
				// comparison. The Rohgewinn kind is passed so that a mismatch is classified as a
				// gross-profit error.
				konsistenzFehlerTyp = BelegBase.WertÜberprüfen(Beleg.GUI_zu_BW(gUI_Wert), value, KonsistenzFehlerTyp.Rohgewinn);
				if (konsistenzFehlerTyp != KonsistenzFehlerTyp.OK)
				{
					Beleg.AddWarning(Sprachtools.Translate("Der Rohertrag der Position{0} stimmt nicht. Errechnet: ", BelegPositionsNummer) + gUI_Wert.ToString("n2") + Sprachtools.Translate(" Gefunden: ") + value.ToString("n2"), konsistenzFehlerTyp);
				}
			}
		}

		/// <summary>
		/// Creates a new, unsaved position of the given type. It copies defaults from the document:
		/// representatives, cost centre and cost unit, project, print view, target stock place,
		/// direct delivery and best-before date.
		/// </summary>
		public BasisArtikelPosition(IBeleg Beleg, PositionsTyp Typ, bool HistorieEinträgeSpeichern = true)
		{
			if (Beleg == null)
			{
				throw new ArgumentNullException(Sprachtools.Translate("Der Parameter 'Beleg' darf nicht 'null' sein."));
			}
			this.HistorieEinträgeSpeichern = HistorieEinträgeSpeichern;
			user = User.Current;
			dbConn = user.Datenbankverbindung;
			belegID = Beleg.ID;
			beleg = Beleg;
			ekf = EinkaufsFaktor.StandardEinkaufsFaktor;
			einheit = WaWiEinheit.StandardEinheit;
			fibuParameter = FiBuParameter.GetFibuParameter();
			// Whether a store-in and a picking slip are generated comes from the global setup, not
			// from the document.
			einlagerungErzeugen = WawiEinrichtung.EinlagerungErzeugen;
			rüstscheinErzeugen = WawiEinrichtung.RüstscheinErzeugen;
			fremdleistungFlag = 0;
			// When the document has no default delivery address ID, no delivery addresses and at
			// least one article position, the new line reuses the first position's address.
			// Otherwise it takes the document's default address.
			Lieferanschrift = ((Beleg.DefaultLieferanschriftID == 0 && Beleg.Lieferanschriften.Count == 0 && Beleg.ArtikelPositionen.Count > 0) ? Beleg.ArtikelPositionen[0].Lieferanschrift : Beleg.GetDefaultLieferanschrift());
			positionsTyp = Typ;
			// A container-carrier position also gets the matching follow-up processing type. All
			// other types keep Unbekannt.
			if (positionsTyp == PositionsTyp.Gebindeträger)
			{
				folgeverarbeitungsTyp = WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsTyp.Gebindeträger;
			}
			istNeu = true;
			zielLager = Beleg.DefaultLagerplatz;
			Vertreter1 = Beleg.DefaultVertreter1;
			Vertreter2 = Beleg.DefaultVertreter2;
			VertreterAnteil2 = Beleg.DefaultVertreterAnteil2;
			Kostenstelle = Beleg.DefaultKostenstelle;
			Kostenträger = Beleg.DefaultKostenträger;
			ArtikelDruckAnsicht = Beleg.DefaultArtikelDruckAnsicht;
			Projekt = Beleg.DefaultProjekt;
			direktlieferung = Beleg.DirektLieferung;
			if (Beleg.VertragID > 0)
			{
				// The period is one past the value returned for the contract.
				vertragsPeriode = Vertrag.GetPeriodeFromVertrag(Beleg.VertragID) + 1;
			}
			MHD = Beleg.MHD;
			// For an advance-payment position on an advance-payment quote, the delivery period
			// mirrors the document's confirmed date. On an advance-payment price request, it
			// mirrors the due date instead.
			if (positionsTyp == PositionsTyp.Vorkasse && Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.AngebotVorauskasse)
			{
				FälligkeitsDatum = Beleg.FälligkeitsDatum;
				MappedLieferfrist = Beleg.FälligkeitsDatumBestätigt;
				FälligkeitsDatumBestätigt = Beleg.FälligkeitsDatumBestätigt;
			}
			else if (positionsTyp == PositionsTyp.Vorkasse && Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.PreisAnfrageVorkasse)
			{
				FälligkeitsDatum = Beleg.FälligkeitsDatum;
				MappedLieferfrist = Beleg.FälligkeitsDatum;
				FälligkeitsDatumBestätigt = Beleg.FälligkeitsDatumBestätigt;
			}
			else if (positionsTyp == PositionsTyp.Abschlag)
			{
				FälligkeitsDatum = Beleg.FälligkeitsDatum;
			}
			else
			{
				FälligkeitsDatum = Beleg.FälligkeitsDatum;
				// A delivery period that is still empty is filled from the document's confirmed
				// date, or from the default delivery period when the document has none.
				if (MappedLieferfrist is null)
				{
					if (Beleg.FälligkeitsDatumBestätigt is null)
					{
						MappedLieferfrist = LieferfristVoreinstellung();
					}
					else
					{
						MappedLieferfrist = Beleg.FälligkeitsDatumBestätigt;
					}
				}
				// On a price request with advance payment, the document's confirmed date is copied
				// only if the position does not already have one.
				if (Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.PreisAnfrageVorkasse && Beleg.FälligkeitsDatumBestätigt != null && FälligkeitsDatumBestätigt == null)
				{
					FälligkeitsDatumBestätigt = Beleg.FälligkeitsDatumBestätigt;
				}
			}
			// A confirmed date on a quote or an advance-payment price request marks the position
			// as confirmed for saving.
			if (FälligkeitsDatumBestätigt != null && (Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Angebot || Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.PreisAnfrageVorkasse))
			{
				bestätigtZumSpeichern = true;
			}
			// Every position created on a return document is flagged as a return position.
			if (BelegTypen.IstRetourebeleg(Beleg.BelegTyp))
			{
				istRetourePos = true;
			}
		}

		/// <summary>
		/// Builds a bill-of-materials position. The base constructor sets all defaults first, and
		/// then the bill of materials is attached.
		/// </summary>
		internal BasisArtikelPosition(IBeleg Beleg, WaWi.Stückliste.Stückliste SL)
			: this(Beleg, PositionsTyp.Stückliste, HistorieEinträgeSpeichern: true)
		{
			stückliste = SL;
			fremdleistungFlag = 0;
		}

		/// <summary>
		/// Reads a single position by its ID.
		/// </summary>
		internal BasisArtikelPosition(IBeleg Beleg, int PosID)
		{
			if (Beleg == null)
			{
				throw new ArgumentNullException(Sprachtools.Translate("Der Parameter 'Beleg' darf nicht 'null' sein."));
			}
			beleg = Beleg;
			id = PosID;
			user = User.Current;
			dbConn = user.Datenbankverbindung;
			fibuParameter = FiBuParameter.GetFibuParameter();
			fremdleistungFlag = 0;
			// The self-join on the predecessor position supplies that predecessor's document ID as
			// VgBelegID. The join on ort supplies the place name as aOrt. Both are left joins, so
			// a position without a predecessor or place still yields a row.
			using (IDataReaderEx Reader = dbConn.getResultReaderEx("SELECT bap.*,bapv.BestellungID AS VgBelegID, o.aOrt FROM bestellungartikelpositionen bap LEFT JOIN bestellungartikelpositionen bapv ON bap.VorgaengerArtikelPositionenID=bapv.BestellungArtikelPositionenID LEFT JOIN ort o ON o.OrtID = bap.OrtID  WHERE bap.BestellungArtikelPositionenID=" + id))
			{
				if (Reader.Read())
				{
					// Only the first row is loaded, and the constructor returns at once.
					Load(Reader);
					return;
				}
				// Reached only when the query returns no row, so an unknown ID fails construction.
				throw new ApplicationException(Sprachtools.Translate("Position nicht in Datenbank vorhanden."));
			}
		}
	}
}
