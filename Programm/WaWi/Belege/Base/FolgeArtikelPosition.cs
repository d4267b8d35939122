/*
 * Models one follow-up article position of a document: its keys to the document, order and
 * predecessor positions, plus its quantities, prices, accounts, stock places and agents, all kept
 * in instance fields. A position is built in one of three ways. It can be copied from another
 * position through its properties. It can be loaded by ID with a joined query, or loaded from a
 * reader the caller has already positioned. Both database paths pass the row to Load, and the
 * reader path then checks the stored totals against the computed ones. Defining TRACE keeps the
 * Trace.WriteLine call in this file active regardless of build settings.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

using DatabaseLibrary;
using DatabaseLibrary.Dal;

using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Steuerschlüssel;
using ProjektModul;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Konsignation;
using WaWi.Belege.Serials;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;


namespace WaWi.Belege.Base
{
	public partial class FolgeArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
	{
	#region Eigenschaften

		#region private Instanzvariablen

		/// <summary>
		/// The user and dbConn fields can only be set in constructors. The copy and ID constructors
		/// take the connection from the current user, while the reader and protected constructors
		/// use DbConnection.Current.
		/// </summary>
		private readonly User user;
		private readonly DbConnection dbConn;
		/// <summary>
		/// This is the owning document. Two constructors reject null, but the copy constructor
		/// reads Pos.Beleg.ID straight away, so a source without a document fails there.
		/// </summary>
		private IBeleg beleg;

		private int id;
		private int bestellungID;
		private int belegID;
		private int bestellungsPositionID;
		private int fremdleistungFlag;
		private int sammelkontoEKID;
		private int sammelkontoVKID;
		private int stSchlID;
		private int vertreterID1;
		private int vertreterID2;
		private int vorgängerBelegID;
		private int vorgängerPositionID;
		/// <summary>
		/// The list starts empty so that Contains and Add can be used at once. The copy constructor
		/// adds the predecessor ID only if it is not already present.
		/// </summary>
		private List<int> vorgängerpositonenIDs = new List<int>();
		private int verknuepfteFolgeArtikelPositionID;
		private int belegPosition;
		private ZephirDate mhd;
		private bool isnew;
		private bool deleted;
		private bool lagerbebucht;
		private bool istRetourePos;
		private bool markiert;
		private bool nichtEnthalten;
		private bool positionsCache;

		private List<Lagerplanung> lagerPlanungen;

		private readonly System.Collections.Generic.Dictionary<TableColumn, object> dictBestellungsPosition =
			new System.Collections.Generic.Dictionary<TableColumn, object>();

		private ChargenNrVerw chargenNrVerwOhneArtikelLaden;
		private SerienNrVerw serienNrVerwOhneArtikelLaden;
		private Vertreter vertreter1;
		private Vertreter vertreter2;
		WaWi.Artikel.Lagerverwaltung.LagerPlatz ausgangslager;
		private LagerPlatz zielLager;
		private VerbrauchsobjektListe verbrauchsliste;
		private ArtikelDruckAnsicht artikelDruckAnsicht;
		FolgeArtikelPosition verknuepfteFolgeArtikelPosition;
		private FolgePositionsObjektCollection objekte;

		private readonly List<ArtikelObjekt> list_PositionsCache = new List<ArtikelObjekt>();

		private readonly FiBuParameter fibuParameter;
		/// <summary>
		/// The setup object is fetched once per instance, when the instance is created.
		/// </summary>
		private readonly ZephirEinrichtung einr = ZephirEinrichtung.GetEinrichtung();
		private Steuerschlüssel steuerschlüssel;
		private IKontoInterface fibukonto;
		private IKontoInterface sammelkontoEK;
		private IKontoInterface sammelkontoVK;

		private SuperPosition superPosition;
		private IArtikelPosition gaebABRPos;
		private SuperPosTagEnum superPosTag;

		#endregion

		bool rohstoffpreisAbfragen = true;

		/// <summary>
		/// The text is translated at construction time, so it stays in the language that was active
		/// when the position was created.
		/// </summary>
		string MengeZuGroß = Sprachtools.Translate("Achtung, die abgerufene Menge ist zu groß.");
		private bool rechnungsrestGeändert;

	#endregion // Eigenschaften

		#region private Felder
		
		public string gaebKorrekurText;
		/// <summary>
		/// Both weights start at zero, and the copy constructor overwrites them with the source
		/// position's values.
		/// </summary>
		private WertEinheit gewichtEinzel = WertEinheit.GetWertEinheit(decimal.Zero, 19);
		private WertEinheit gewichtGesamt = WertEinheit.GetWertEinheit(decimal.Zero, 19);

		private string artikelbezeichnung2Sprachvariante;

		private string artikelbezeichnungSprachvariante;
		private string belegPositionsNummer;
		private decimal ab2reMenge;
		private decimal abschlagMenge;
		private decimal abschlagswert;
		private decimal einzelpreis;
		private string flnotiz;
		private decimal ekp;
		private decimal abgerufeneMenge;
		/// <summary>
		/// The factor starts at zero and keeps that value until something assigns it.
		/// </summary>
		private decimal getFaktorEkZuPPS = 0.0m;
		private decimal gesamtpreis;
		private decimal gesamtpreisGaeb;
		private decimal inRechnung;
		private int kostenkontoID;
		private decimal lieferantenrabatt;
		private decimal maxMenge;
		private decimal menge;
		
		private decimal originalMenge;
		
		private decimal posMengeImHB;
		private int prozentFürVertreter2;
		private decimal qStGewinnBetrag;
		private decimal qStGwStBetrag;
		private decimal qStMwStBetrag;
		private decimal rabatt;
		private decimal retoureMenge;
		
		private decimal rohertrag;
		
		private decimal tempÜberführungsMenge;

		private decimal überlieferungsmenge;
		
		private decimal vkpreis;
		private bool wirdGelöscht = false;

		private string kurzText;
		private string langText;
		
		private string quellZeileABR;

		private bool isTempKumuliert = false;
		
		private bool existiertTSROderSRE;

		/// <summary>
		/// These three flags are static, so setting one affects every position in the process, not
		/// just one instance.
		/// </summary>
		private static bool IgnoreTransferMenge;

		private static bool only4Import_0_Menge_zulassen = false;

		private static bool only4Import_Ignore_ProformaMenge;

		#endregion // private Felder

	#region Datenbank


		/// <summary>
		/// Only dbConn is set here. The readonly fields user and fibuParameter therefore stay null
		/// for instances built through this constructor.
		/// </summary>
		protected FolgeArtikelPosition()
		{ this.dbConn = DbConnection.Current; }

		/// <summary>
		/// The beleg, belegID, predecessor and order position IDs are written straight into fields
		/// before any property is copied. The ID is also written to its field directly instead of
		/// through a property. Every other value goes through a public setter, so whatever logic
		/// those setters run applies during the copy.
		/// </summary>
		public FolgeArtikelPosition(FolgeArtikelPosition Pos)
		{
			this.user = User.Current;
			this.dbConn = user.Datenbankverbindung;
			
			fibuParameter = FiBuParameter.GetFibuParameter();

			beleg = Pos.Beleg;
			belegID = beleg.ID;
			vorgängerBelegID = Pos.VorgängerBelegID;
			bestellungsPositionID = Pos.BestellungsPositionID;
			vorgängerPositionID = Pos.VorgängerPositionID;

			// VorgängerPositionID is 0 when the source has no predecessor, and it is still added
			// once, for example a list of [0].
			if (!VorgängerpositionenIDs.Contains(vorgängerPositionID))
				VorgängerpositionenIDs.Add(vorgängerPositionID);

			Ab2ReMenge = Pos.Ab2ReMenge;
			AbgerufeneMenge = Pos.AbgerufeneMenge;
			Abschlagsmenge = Pos.Abschlagsmenge;
			Abschlagswert = Pos.Abschlagswert;

			artikelDruckAnsicht = Pos.ArtikelDruckAnsicht;
			ArtikelID = Pos.ArtikelID;
			ArtikelNummer = Pos.ArtikelNummer;
			ArtikelNummer2 = Pos.ArtikelNummer2;
			Ausgangslager = Pos.Ausgangslager;
			BelegPosition = Pos.BelegPosition;
			BelegPositionsNummer = Pos.BelegPositionsNummer;
			BelegPositionsNummerAlternativ = Pos.BelegPositionsNummerAlternativ;
			BelegPositionsNummerAlternativGaeb = Pos.BelegPositionsNummerAlternativGaeb;
			Bestandsführung = Pos.Bestandsführung;
			Bestellnummer = Pos.Bestellnummer;

			Bezeichnung1 = Pos.Bezeichnung1;
			Bezeichnung2 = Pos.Bezeichnung2;
			ChargenNrVerwOhneArtikelLaden = Pos.ChargenNrVerwOhneArtikelLaden;
			Deleted = Pos.Deleted;
			Direktlieferung = Pos.Direktlieferung;
			Einkaufbedarfsliste = Pos.Einkaufbedarfsliste;
			EinkaufKonsignation = Pos.EinkaufKonsignation;
			EinzelPreis = Pos.EinzelPreis;
			EKP = Pos.EKP;
			ExistiertSRE = Pos.ExistiertSRE;
			FälligkeitsDatum = Pos.FälligkeitsDatum;
			FälligkeitsDatum2 = Pos.FälligkeitsDatum2;
			FälligkeitsDatumBestätigt = Pos.FälligkeitsDatumBestätigt;
			FiBuKonto = Pos.FiBuKonto;
			FLNotiz = Pos.FLNotiz;
			Folgeartikel = Pos.Folgeartikel;
			FremdleistungFlag = Pos.FremdleistungFlag;
			GaebABRPos = Pos.GaebABRPos;
			GaebHauptPos = Pos.GaebHauptPos;
			GaebHauptPosNr = Pos.GaebHauptPosNr;
			GehörtZuSuperPosition = Pos.GehörtZuSuperPosition;
			GesamtPreisGaeb = Pos.GesamtPreisGaeb;
			GewichtEinzel = Pos.GewichtEinzel;
			GewichtGesamt = Pos.GewichtGesamt;
			id = Pos.ID;
			InRechnung = Pos.InRechnung;
			IsBedarfsposition = Pos.IsBedarfsposition;
			IstFix = Pos.IstFix;
			IstRetourePos = Pos.IstRetourePos;
			KonditionsArtikel = Pos.KonditionsArtikel;
			Kostenträger = Pos.Kostenträger;
			Kundenartikelnummer = Pos.Kundenartikelnummer;
			KundenArtikelstammID = Pos.KundenArtikelstammID;
			KundenPositionsNummer = Pos.KundenPositionsNummer;
			KurzText = Pos.KurzText;
			Lagerbebucht = Pos.Lagerbebucht;
			LagerKunde = Pos.LagerKunde;
			LangText = Pos.LangText;
			LebenslaufErzeugen = Pos.LebenslaufErzeugen;
			Lieferanschrift = Pos.Lieferanschrift;
			Lieferantenrabatt = Pos.Lieferantenrabatt;
			MappedLieferfrist = Pos.MappedLieferfrist;
			Markiert = Pos.Markiert;
			MaxMenge = Pos.MaxMenge;
			Menge = Pos.Menge;
			MengeProPreis = Pos.MengeProPreis;
			MHD = Pos.MHD;
			NichtEnthalten = Pos.NichtEnthalten;
			Notizen = Pos.Notizen;
			OriginalMenge = Pos.OriginalMenge;
			OrtID = Pos.OrtID;
			OrtName = Pos.OrtName;
			PositionReservieren = Pos.PositionReservieren;
			PositionsCache = Pos.PositionsCache;
			PosMengeImHB = Pos.PosMengeImHB;
			Projekt = Pos.Projekt;
			Provisionierbar = Pos.Provisionierbar;
			QStGewinnBetrag = Pos.QStGewinnBetrag;
			QStGwStBetrag = Pos.QStGwStBetrag;
			QStMwStBetrag = Pos.QStMwStBetrag;
			QStSchlüsselGewinn = Pos.QStSchlüsselGewinn;
			QStSchlüsselGwSt = Pos.QStSchlüsselGwSt;
			QStSchlüsselMwSt = Pos.QStSchlüsselMwSt;
			QuellZeileABR = Pos.QuellZeileABR;
			Rabatt = Pos.Rabatt;
			RechnungsrestGeändert = Pos.RechnungsrestGeändert;
			RetoureMenge = Pos.RetoureMenge;
			RohstoffpreisAbfragen = Pos.RohstoffpreisAbfragen;
			Sammelkonto = Pos.Sammelkonto;
			SammelkontoEK = Pos.SammelkontoEK;
			SammelkontoVK = Pos.SammelkontoVK;
			SerienNrVerwOhneArtikelLaden = Pos.SerienNrVerwOhneArtikelLaden;
			Skontierbar = Pos.Skontierbar;
			Steuerschlüssel = Pos.Steuerschlüssel;
			StücklistenImportObjekte = Pos.StücklistenImportObjekte;
			StücklistenImportType = Pos.StücklistenImportType;
			SuperPosTag = Pos.SuperPosTag;
			TeilsummenZugehörigkeit = Pos.TeilsummenZugehörigkeit;
			TempÜberführungsMenge = Pos.TempÜberführungsMenge;
			VDAverwSchl = Pos.VDAverwSchl;
			Verbrauchsliste = Pos.Verbrauchsliste;
			VerkaufKonsignation = Pos.VerkaufKonsignation;
			VerknuepfteFolgeArtikelPosition = Pos.VerknuepfteFolgeArtikelPosition;
			VerknuepfteFolgeArtikelPositionID = Pos.VerknuepfteFolgeArtikelPositionID;
			Version = Pos.Version;
			VertragsPeriode = Pos.VertragsPeriode;
			Vertreter1 = Pos.Vertreter1;
			Vertreter2 = Pos.Vertreter2;
			VertreterAnteil2 = Pos.VertreterAnteil2;
			VKpreis = Pos.VKpreis;
			ZeichenKunde = Pos.ZeichenKunde;
			Zeichnungsnummer = Pos.Zeichnungsnummer;
			ZielLager = Pos.ZielLager;
			// The business partner is copied only when PositionsToolkit.Geschäftspartnerübernahme
			// returns true for this source and target pair. Otherwise this position keeps its own
			// value.
			if(PositionsToolkit.Geschäftspartnerübernahme(Pos, this, null))
			ZugeordneterGeschäftspartner = Pos.ZugeordneterGeschäftspartner;
			Überlieferungsmenge = Pos.Überlieferungsmenge;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FolgeArtikelPosition"/> class.
		/// </summary>
		/// <param name="Beleg">The beleg.</param>
		/// <param name="ID">The ID.</param>
		internal FolgeArtikelPosition(IBeleg Beleg, int ID)
		{
			if (Beleg == null)
				throw new ArgumentNullException("Der Parameter 'Beleg' darf nicht 'null' sein.");

			this.beleg = Beleg;
			this.id = ID;

			this.user = User.Current;
			this.dbConn = user.Datenbankverbindung;
			
			this.fremdleistungFlag = 0;
			fibuParameter = FiBuParameter.GetFibuParameter();

			// Writes the requested position ID to the trace output under its own category, so
			// loads can be followed.
			Trace.WriteLine("FoPos_LD: PosID="+ ID, "><<°>");

			// The position is inner-joined to its order position through
			// BestellungArtikelPositionenID to add BestellungID and that row's fpMenge, aliased as
			// fpPosMengeImHB. The predecessor position is left-joined through VorgaengerPositionID
			// to add its BelegID as VgBelegID. Because of the inner join, a position with no
			// matching order position returns no row. Because of the left join, a position with no
			// predecessor still returns a row, with VgBelegID null. The integer id is concatenated
			// directly into the SQL text.
			using (var dr = dbConn.getResultReaderEx("SELECT eap.*," +
																							 "bap.BestellungID,bap.fpMenge AS fpPosMengeImHB," +
																							 "eapv.BelegID AS VgBelegID FROM" +
																							 " einkaufartikelpositionen eap" +
																							 " JOIN bestellungartikelpositionen bap" +
																							 " ON eap.BestellungArtikelPositionenID=" +
																							 "bap.BestellungArtikelPositionenID" +
																							 " LEFT JOIN einkaufartikelpositionen eapv" +
																							 " ON eap.VorgaengerPositionID=" +
																							 "eapv.EinkaufArtikelPositionenID WHERE " +
																							 "eap.EinkaufArtikelPositionenID=" + id))
			{
				// A missing row, including one lost through the inner join above, raises a
				// translated ApplicationException instead of producing an empty position.
				if (!dr.Read())
					throw new ApplicationException(Sprachtools.Translate("Position nicht in Datenbank vorhanden"));
				// Load receives the reader already advanced to the single row. Unlike the reader
				// constructor, this path does not set belegID before calling Load.
				Load(dr);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FolgeArtikelPosition"/> class.
		/// </summary>
		/// <param name="Beleg">The beleg.</param>
		/// <param name="DR">The DR.</param>
		public FolgeArtikelPosition(IBeleg Beleg, IDataReaderEx DR)
		{
			if (Beleg == null)
				throw new ArgumentNullException("Der Parameter 'Beleg' darf nicht 'null' sein.");

			this.beleg = Beleg;
			// belegID is taken from the document here, before Load runs.
			this.belegID = this.beleg.ID;

			this.user = User.Current;
			// This path uses DbConnection.Current, not the connection of the current user.
			this.dbConn = DbConnection.Current;

			this.fremdleistungFlag = 0;
			fibuParameter = FiBuParameter.GetFibuParameter();

			// The caller must have advanced the reader to the row to load, because this
			// constructor never calls Read itself.
			Load(DR);

			//Konsistenzprüfung der Summen und Ausgabe im Meldungsfenster
			KonsistenzFehlerTyp fehler = BelegBase.WertÜberprüfen(GesamtPreis, gesamtpreis, KonsistenzFehlerTyp.Anderes);
			if (fehler != KonsistenzFehlerTyp.OK)
			{
				// The warning shows the position number, the computed value and the stored value,
				// in that order.
				Beleg.AddWarning(Sprachtools.Translate("Der Gesamtpreis der Position {0} stimmt nicht. Errechnet: ",
								 belegPositionsNummer) + GesamtPreis + Sprachtools.Translate(" Gefunden: ") + gesamtpreis,
								 fehler);
			}

			// Gross profit is checked only for sales document types. For a purchase document only
			// the total price is compared.
			if (BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp))
			{
				// The computed profit passes through Beleg.GUI_zu_MW with 2 and null before the
				// comparison, so it is compared in the same form as the stored rohertrag.
				decimal errechnet = Beleg.GUI_zu_MW(Rohertrag, 2, null);
				// A mismatch is reported under the Rohgewinn error type, which keeps it apart from
				// total-price mismatches reported as Anderes.
				fehler = BelegBase.WertÜberprüfen(errechnet, rohertrag, KonsistenzFehlerTyp.Rohgewinn);
				if (fehler != KonsistenzFehlerTyp.OK)
					Beleg.AddWarning(Sprachtools.Translate("Der Rohertrag der Position {0} stimmt nicht. Errechnet: ",
									 belegPositionsNummer)
									 + errechnet + Sprachtools.Translate(" Gefunden: ") +
									 rohertrag, fehler);
			}

		}
	#endregion // Datenbank

	#region Interfaces

		#region IDispose

		/// <summary>
		/// This flag records the disposal state for the IDisposable implementation of this class.
		/// </summary>
		private bool disposed_;

		#endregion // IDispose

		#endregion // Interfaces

	}
}
