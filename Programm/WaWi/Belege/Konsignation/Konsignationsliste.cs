/*
 * Loads consignment positions for one customer or one supplier and turns the positions the user
 * checked into a new document for that partner: an order on the sales side, a consumption report
 * on the purchase side. AuslesenVerkauf and AuslesenEinkauf assemble a query from the Select,
 * From, Where and OrderBy builders and pass the reader to ErstellePositionen, which fills the
 * positions dictionary keyed by article position ID. CheckedPositions filters that dictionary
 * again on every access, and the ID lists, grouping helpers and transfer methods all read from it.
 * Initialisiere and the Belegcontroller setter must be called before AbrufErzeugen or
 * VerbrauchsmeldungErzeugen, because the transfer uses the VAT changeover objects and the
 * controller they supply. Each transfer runs in one database transaction; a negative stock aborts
 * it, and the reason is added to AbortMessage as "#"-separated text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using Daten;
using FiBuModul.FiBuEinrichtung;
using WaWi.Belege.Interfaces;
using WaWi.Artikel.Artikelstamm;
using WaWi.Geschäftspartner;
using WaWi.Belege.Base;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Serials;


namespace WaWi.Belege.Konsignation
{
	#region KonsignationslistenVerwaltung

    /// <summary>
    /// Eine Konsignationsliste kann angelegt werden:
    /// Ist die Liste für einen Kunden bestimmt wird dieser im Konstruktor übergeben.
    /// Demnach wird anschließend ein Verkaufsbeleg erstellt.
    /// Für einen Lieferanten wird dieser im Konstruktor übergeben
    /// und anschließend ein Einkaufsbeleg erstellt.
    /// </summary>
    public class Konsignationsliste
	{
		/// <summary>
		/// Only one of these two is set, depending on the constructor used; the other stays null.
		/// The Where builders check for null, so a partner that is not set adds no partner filter.
		/// </summary>
		private Kunde kunde;
		private Lieferant lieferant;
		private Variante artikel;
		private ZephirDate datumVon;
		private ZephirDate datumBis;
		/// <summary>
		/// Holds every loaded position, keyed by its article position ID; both
		/// NeuePositionErstellen methods add to it with Dictionary.Add.
		/// </summary>
		private Dictionary<int, KonsignationslistenPosition> positionen;
		/// <summary>
		/// Set to the position being transferred while the creation loop runs, so callers can see
		/// through AktPosition which position was last worked on.
		/// </summary>
		private KonsignationslistenPosition aktPosition;
		/// <summary>
		/// Loaded on first access to Einrichtung and reused after that.
		/// </summary>
		private WaWiEinrichtung.WaWiEinrichtung einrichtung;
        private User user;
		private DbConnection dbConn;
        /// <summary>
        /// Created on first access to BetroffeneBelege; DatensatzsperrenAufheben leaves edit mode
        /// on each document in it.
        /// </summary>
        private List<IBeleg> betroffeneBelege;
        private BelegController belegcontroller;
        /// <summary>
        /// Both of these stay null until Initialisiere runs, and both document creation methods
        /// pass them to the VAT changeover calls.
        /// </summary>
        private FiBuParameter fibuParam;
        private WaWi.MehrwertsteuerUmstellung.Gesamtmehrwertumstellung gesamtMwStumstellung;
		/// <summary>
		/// Collects abort reasons from the transfer methods; separate messages are joined with "#".
		/// </summary>
		private string abortMessage;

		#region Ctors

		/// <summary>
		/// Konsignationlisten verwaltung
		/// </summary>
		/// <param name="Artikel">Eine Artikel der Liste oder null (nur Wichtig für die Filterung)</param>
		public Konsignationsliste(Kunde Kunde, Variante Artikel, ZephirDate DatumVon, ZephirDate DatumBis)
		{
			// Customer variant: lieferant stays null, so this instance is meant for
			// AuslesenVerkauf and AbrufErzeugen.
			kunde = Kunde;
			artikel = Artikel;
			datumVon = DatumVon;
			datumBis = DatumBis;
			positionen = new Dictionary<int, KonsignationslistenPosition>();
			// User and connection are taken from the current context once and used for all later
			// queries and transactions.
			user = User.Current;
			dbConn = DbConnection.Current;
			abortMessage = String.Empty;
		}

		/// <summary>
		/// Konsignationlisten verwaltung
		/// </summary>
		/// <param name="Artikel">Eine Artikel der Liste oder null (nur Wichtig für die Filterung)</param>
		public Konsignationsliste(Lieferant Lieferant, Variante Artikel, ZephirDate DatumVon, ZephirDate DatumBis)
		{
			// Supplier variant: kunde stays null, so this instance is meant for AuslesenEinkauf
			// and VerbrauchsmeldungErzeugen.
			lieferant = Lieferant;
			artikel = Artikel;
			datumVon = DatumVon;
			datumBis = DatumBis;
			positionen = new Dictionary<int, KonsignationslistenPosition>();
			user = User.Current;
			dbConn = DbConnection.Current;
			abortMessage = String.Empty;
		}
		#endregion

        #region Properties

        /// <summary>
        /// Fügt alle Artikel, die von der Konsignation betroffen sind zu einer Liste hinzu.
        /// </summary>
        public List<int> ArtikelIdList
        {
            get
            {
                // IDs are kept in the order of their first appearance, and Contains skips repeats;
                // checked positions with article IDs 5, 7, 5 give [5, 7].
                List<int> returnValue = new List<int>();

                foreach (KonsignationslistenPosition position in CheckedPositions.Values)
                {
                    if (!returnValue.Contains(position.ArtikelID))
                    {
                        returnValue.Add(position.ArtikelID);
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Fügt alle Belege, die von der Konsignation betroffen sind zu einer Liste hinzu.
        /// </summary>
        public List<int> BelegIdList
        {
            get
            {
                // Same de-duplication as ArtikelIdList, applied to the document ID stored on each
                // checked position.
                List<int> returnValue = new List<int>();

                foreach (KonsignationslistenPosition position in CheckedPositions.Values)
                {
                    if (!returnValue.Contains(position.BelegID))
                    {
                        returnValue.Add(position.BelegID);
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Fügt alle Kunden, die von der Konsignation betroffen sind zu einer Liste hinzu.
        /// </summary>
        public List<int> KundenIDList
        {
            get
            {
                // Same de-duplication, applied to the customer ID that
                // NeuePositionErstellenVerkauf reads from the KundenID column.
                List<int> returnValue = new List<int>();

                foreach (KonsignationslistenPosition position in CheckedPositions.Values)
                {
                    if (!returnValue.Contains(position.KundenID))
                    {
                        returnValue.Add(position.KundenID);
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Fügt alle Lieferanten, die von der Konsignation betroffen sind zu einer Liste hinzu.
        /// </summary>
        public List<int> LieferantIDList
        {
            get
            {
                // Same de-duplication, applied to the supplier ID that
                // NeuePositionErstellenEinkauf reads from the LieferantID column.
                List<int> returnValue = new List<int>();

                foreach (KonsignationslistenPosition position in CheckedPositions.Values)
                {
                    if (!returnValue.Contains(position.LieferantID))
                    {
                        returnValue.Add(position.LieferantID);
                    }
                }
                return returnValue;
            }
        }

        public List<IBeleg> BetroffeneBelege
        {
            get
            {
                // The list is created on first access, so callers can add to it without a null
                // check.
                if (betroffeneBelege == null)
                {
                    betroffeneBelege = new List<IBeleg>();
                }
                return betroffeneBelege;
            }
        }

        /// <summary>
        /// Der Belegcontroller, der für die InExBons in der "KonsignationenBuchen"-Methode, verwendet wird.
        /// Wird vergeben, damit der Zeitpunkt, wann diese Belege exportiert werden, richtig bestimmt werden kann.
        /// </summary>
        public BelegController Belegcontroller  
        { 
            get { return belegcontroller; }
            set { belegcontroller = value; }
        }

		/// <summary>
		/// Nur bei Verkauf gefüllt, ansonsten null
		/// </summary>
		public Kunde Kunde { get { return kunde; } }
		/// <summary>
		/// Nur bei Einkauf gefüllt, ansonsten null
		/// </summary>
		public Lieferant Lieferant { get { return lieferant; } }
		/// <summary>
		/// Nimmt nur Filterfunktionen wahr. Wird oberhalb nicht verwendet, kann aber null oder konkret sein
		/// </summary>
		public Variante Artikel { get { return artikel; } }
		/// <summary>
		/// Belege nach diesem Datum werden nicht berücksichtigt
		/// </summary>
		public ZephirDate DatumBis { get { return datumBis; } }
		/// <summary>
		/// Beleg vor diesem Datum werden nicht berücksichtigt
		/// </summary>
		public ZephirDate DatumVon { get { return datumVon; } }
		/// <summary>
		/// Die Liste enthält alle Positionen, die für die Konstellation (Kunde, dateVon,Datebis,Artikel) im System verfügbar sind.
		/// bei Einkauf ist dies gefühlt das Einkaufsbuch eines Kunden.
		/// </summary>
		public Dictionary<int, KonsignationslistenPosition> Positionen
		{
			get
			{
				// The constructors already create the dictionary; this check only matters if the
				// field is null at some later point.
				if (positionen == null)
				{
					positionen = new Dictionary<int, KonsignationslistenPosition>();
				}
				return positionen;
			}
		}
		/// <summary>
		/// gibt die Aktuell angesprochene Position im Rahmen der Überführung zurück
		/// </summary>
		public KonsignationslistenPosition AktPosition
		{
			get { return aktPosition; }
		}
		/// <summary>
		/// Collection der geprüften Positionen
		/// </summary>
		public Dictionary<int, KonsignationslistenPosition> CheckedPositions
		{
			get
			{
				// A new dictionary is built on every call, so adding to or removing from the
				// result does not change Positionen; the position objects themselves are shared.
				// Loops that call this property re-filter all positions each time.
				Dictionary<int, KonsignationslistenPosition> returnValue = new Dictionary<int, KonsignationslistenPosition>();
				foreach (KonsignationslistenPosition position in Positionen.Values)
				{
					if (position.IsChecked)
					{
						// The key is the article position ID, the same key Positionen uses, so
						// keys cannot repeat here.
						returnValue.Add(position.ArtikelpositionID, position);
					}
				}
				return returnValue;
			}
		}
		/// <summary>
		/// Die WaWi-Einrichtung
		/// </summary>
		public WaWiEinrichtung.WaWiEinrichtung Einrichtung
		{
			get
			{
				if (einrichtung == null)
				{
					// GetEinrichtung is called only once per instance; later changes to the setup
					// are not seen by this object.
					einrichtung = WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
				}
				return einrichtung;
			}
		}
		public string AbortMessage
		{
			get { return abortMessage; }
			set { abortMessage = value; }
		}
		#endregion

		#region Methoden

		/// <summary>
		/// Erstellt einen Auftrag.
		/// </summary>
		/// <returns>Das Ergebnis.</returns>
		public Boolean AbrufErzeugen(Int32 Kundenid, Kunde Kunde)
		{
			// The credit extra value is computed from the checked positions before the order
			// exists, because VerkaufsbelegErzeugen runs the credit limit test before it takes
			// over any positions.
			Decimal zusatzwert = ZusatzwertBerechnen(Kundenid);
			
			// A null document means the negative-stock abort path rolled back the transaction, and
			// AbortMessage holds the reason. Any other error is thrown out of
			// VerkaufsbelegErzeugen instead.
			if (VerkaufsbelegErzeugen(Kundenid, Kunde, zusatzwert, BelegTyp.Auftrag) == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Prüft, ob eine oder mehrere Belegpositionen diesen Beleg betreffen.
		/// </summary>
		/// <param name="Belegid">Das Beleg, um das es geht.</param>
		/// <returns>True, falls eine geprüfte Position zu dem Beleg gehört.</returns>
		public Boolean BelegpositionChecked(Int32 Belegid)
		{
			// Compares the document ID of the loaded article position object, not the BelegID read
			// from the query row, and returns on the first match.
			foreach (KonsignationslistenPosition position in CheckedPositions.Values)
			{
				if (position.Artikelposition.BelegID == Belegid)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Hebt die Sperren für alle gesperrten Datensätze auf.
		/// </summary>
		public void DatensatzsperrenAufheben()
		{
			// One try block covers the whole loop, so an exception from one document skips leaving
			// edit mode on the remaining documents and only shows the error message.
			try
			{
				foreach (IBeleg beleg in BetroffeneBelege)
				{
					beleg.LeaveEditmode();
				}
			}
			catch (Exception e)
			{
				VerweisManager.SendMessage_OBSOLETE(e.Message, Sprachtools.Translate("Fehler gefunden"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Hole einen bereits betroffenen Beleg raus, ansonsten null.
		/// </summary>
		/// <param name="Belegid">Die Id des Belegs.</param>
		/// <returns>Der bereits betroffene Beleg.</returns>
		public IBeleg GetBetroffenenBeleg(Int32 Belegid)
		{
			// Linear search by document ID; returns the first match, or null when the list is
			// empty or the ID is not in it.
			foreach (IBeleg beleg in BetroffeneBelege)
			{
				if (beleg.ID == Belegid)
				{
					return beleg;
				}
			}
			return null;
		}

		/// <summary>
		/// Gibt eine Liste der Positionen für die geprüften Artikelpositionen für den angegebenen Artikel zurück.
		/// </summary>
		/// <param name="ArtikelID">Artikel-ID.</param>
		/// <returns>Entsprechende Positionen.</returns>
		public List<KonsignationslistenPosition> GetCheckedPositionsByArtikelID(Int32 ArtikelID)
		{
			// Collects the checked positions of one article in CheckedPositions order; the result
			// is empty if none match.
			List<KonsignationslistenPosition> returnValue = new List<KonsignationslistenPosition>();

			foreach (KonsignationslistenPosition position in CheckedPositions.Values)
			{
				if (position.ArtikelID == ArtikelID)
				{
					returnValue.Add(position);
				}
			}
			return returnValue;
		}

		public List<KonsignationslistenPosition> GetCheckedPositionsByBelegID(Int32 BelegID)
		{
			// Same as GetCheckedPositionsByArtikelID, but matches on the document ID stored on the
			// position.
			List<KonsignationslistenPosition> returnValue = new List<KonsignationslistenPosition>();

			foreach (KonsignationslistenPosition position in CheckedPositions.Values)
			{
				if (position.BelegID == BelegID)
				{
					returnValue.Add(position);
				}
			}
			return returnValue;
		}
		
		/// <summary>
		/// Berechnet die Maximal mögliche Uberführungsmenge für einen Artikel in ein Lager
		/// ausgehend von der Überführungsmenge und des verfügbaren Lagerbestandes.
		/// Wird für den Artikel kein Bestand geführt, wird die Überführungsmenge zurückgegeben.
		/// </summary>
		/// <param name="Überführungsmenge">Die Überführungsmenge, die mit der möglichen Menge verglichen werden soll.</param>
		/// <param name="Artikel">Der zu überführende Artikel.</param>
		/// <param name="LP">Der Ziellagerplatz.</param>
		/// <returns>Die maximal mögliche Überführungsmenge.</returns>
		private Decimal GetMaximaleÜberführungeMengeProLagerplatzByArtikel(Decimal Überführungsmenge, Variante Artikel, LagerPlatz LP)
		{
            // A null article gives 0, so any positive requested quantity counts as too large in
            // the caller.
            Decimal returnValue = 0;

			if (Artikel == null)
			{
				return returnValue; // nichts zu überführen, daher 0;
			}

			// Articles without stock keeping return the requested quantity itself, so the caller's
			// "maximum < requested" test never triggers for them.
			if (!Artikel.BasisArtikel.Bestandführung)
			{
				return Überführungsmenge;	
			}
			// For stocked articles the result is the available stock at that storage place,
			// whatever amount was requested; for example, with 10 requested and 4 available the
			// result is 4, and the caller reports a threatened negative stock.
			returnValue = Lagerplanung.VerfügbarerLagerbestand(Artikel.ID, LP, null);

			return returnValue;
		}

		/// <summary>
		/// Gibt die zu überführenden Mengen pro Lagerplatz in einem Dictionary zurück.
		/// </summary>
		/// <param name="ArtikelID">Die ID des Artikels, um den es geht.</param>
		/// <returns>Die Überführungsmengen pro Lagerplatz.</returns>
		private Dictionary<LagerPlatz, Decimal> GetÜberführungsMengenProLagerplatzByArtikelID(Int32 ArtikelID)
		{
            // Articles without stock keeping get an empty dictionary, so
            // PrüfeArtikelAufNegativenLagerbestand finds no storage place to check and returns
            // true.
            Dictionary<LagerPlatz, Decimal> returnValue = new Dictionary<LagerPlatz, Decimal>();
			// Variante.Load runs here once per call, so each call costs one article load.
			if (!Variante.Load(ArtikelID).BasisArtikel.Bestandführung) 
			{
				return returnValue;
			}

			foreach (KonsignationslistenPosition position in GetCheckedPositionsByArtikelID(ArtikelID))
			{
				FolgeArtikelPosition fap = position.Artikelposition;
				// Positions with no target storage place are left out of the check.
				if (fap.ZielLager != null)
				{
					if (!returnValue.ContainsKey(fap.ZielLager))
					{
						// Call-off quantities of positions that share a target storage place are
						// added together; two positions with 3 and 2 for the same place give 5 for
						// that place.
						returnValue.Add(fap.ZielLager, position.Abrufmenge);
					}
					else
					{
						returnValue[fap.ZielLager] += position.Abrufmenge;
					}	
				}
			}
            return returnValue;
		}

		/// <summary>
		/// Initiallisiere die Benötigte Tabellen
		/// </summary>
		public void Initialisiere()
		{
            // Must run before a document is created; otherwise the VAT changeover object and the
            // accounting parameters passed to Belegüberführung are still null.
            fibuParam = FiBuParameter.GetFibuParameter();
			gesamtMwStumstellung = new WaWi.MehrwertsteuerUmstellung.Gesamtmehrwertumstellung(fibuParam);
		}

		/// <summary>
		/// Erzeugt und füllt eine neue Position für den Einkauf.
		/// </summary>
		/// <param name="RD">DataReader mit den Belegpositionen.</param>
		/// <returns>Die neuen Kosignatonslistenpositionen.</returns>
		private KonsignationslistenPosition NeuePositionErstellenEinkauf(IDataReaderEx RD)
		{
			// A null reader, or a row with a null in one of the four key columns, returns null,
			// and nothing is added to Positionen; ErstellePositionen ignores the return value, so
			// such rows are skipped without a message.
			if (RD == null)
			{
				return null;
			}
			KonsignationslistenPosition position = new KonsignationslistenPosition();
			if (RD.IsDBNull("ID") ||
				RD.IsDBNull("ArtikelID") || RD.IsDBNull("BelegID") || RD.IsDBNull("LieferantID"))
			{
				return null;
			}
			position.Konsignationsliste = this;
			// The column names used below are the aliases set in SelectErstellenEinkauf; renaming
			// an alias there breaks reading here.
			position.VerkaufKonsignation = RD.GetBoolean("bVerkaufKonsignation");
			position.EinkaufKonsignation = RD.GetBoolean("bEinkaufKonsignation");
            position.BelegID = RD.GetInt32("BelegID"); 
            position.BelegTyp = (BelegTyp)RD.GetInt32("BelegTyp");
            position.ArtikelID = RD.GetInt32("ArtikelID");
            position.ArtikelNr = RD.GetNullsafeString("ArtikelNr");
			position.LieferantID = RD.GetInt32("LieferantID");
            position.ArtikelNr2 = RD.GetNullsafeString("ArtikelNr2");
            position.ArtikelBezeichnung = RD.GetNullsafeString("Bez1");
            position.LieferantNr = RD.GetNullsafeInt("LieferantenNr");
            position.Firma = RD.GetNullsafeString("Firma");
            position.Datum = RD.GetDateTime("Datum");
            position.Bedarf = RD.GetDecimal("Bedarf");
            position.BereitsAbgerufen = RD.GetDecimal("BereitsAbgerufen");
            position.Einzelpreis = RD.GetDecimal("fpEinzelpreis");
            position.Einheit = RD.GetNullsafeString("Einheit");
            position.BelegNummer = RD.GetNullsafeString("BelegNummer");
            position.BelegNr2 = RD.GetNullsafeString("Belegnummer2");
            position.ArtikelpositionID = RD.GetInt32("ID");
            // The consumption list is built from the document and article position IDs and then
            // attached to the article position, so its single objects can look up their own
            // consumed quantities.
            position.verbrauchsobjektliste = new VerbrauchsobjektListe(user, position.BelegID, position.ArtikelpositionID, false);
            position.Artikelposition.Verbrauchsliste = position.verbrauchsobjektliste;
			// Aus der VerbrauchsobjektListe finden diesem Item zugeordnete Serialisierte Positionsobjekte, oder erstelle direkt die Verbrauchte Menge
			foreach (IPositionsEinzelObjekt folgeEinzelObjekt in position.Artikelposition.EinzelObjekte)
			{
                ((FolgePositionsObjekt)folgeEinzelObjekt).Verbrauchsliste = new VerbrauchsobjektListe(user);
                // Each single object gets a new consumption list of its own, and its transfer
                // quantity is the amount that the position's list reports as consumed for that
                // object.
                folgeEinzelObjekt.ÜberführungsMenge = position.verbrauchsobjektliste.verbrauchteMengeFinden(folgeEinzelObjekt,((FolgePositionsObjekt)folgeEinzelObjekt).Verbrauchsliste);
            }
            // On the purchase side the call-off quantity starts at the quantity held by the
            // consumption list, so consumption already recorded is preselected for the transfer.
            position.Abrufmenge = position.verbrauchsobjektliste.menge;

            // Dictionary.Add throws when the same article position ID appears twice;
            // ErstellePositionen catches that and records it as a read error.
            positionen.Add(position.ArtikelpositionID, position);

			return position;
		}

		/// <summary>
		/// Erzeugt und Füllt eine neue Position
		/// </summary>
		/// <param name="RD">DataReader mit Positionsdaten</param>
		/// <returns>Die neue Position.</returns>
		private KonsignationslistenPosition NeuePositionErstellenVerkauf(IDataReaderEx RD)
		{
			// Same checks and column mapping as the purchase variant, but with the customer
			// columns, and without a consumption list or a preset call-off quantity.
			if (RD == null)
			{
				return null;
			}
			KonsignationslistenPosition position = new KonsignationslistenPosition();

			if (RD.IsDBNull("ID") ||
				RD.IsDBNull("ArtikelID") || RD.IsDBNull("BelegID") || RD.IsDBNull("KundenID"))
			{
				return null;
			}
            position.Konsignationsliste = this;
			position.VerkaufKonsignation = RD.GetBoolean("bVerkaufKonsignation");
			position.EinkaufKonsignation = RD.GetBoolean("bEinkaufKonsignation");
            position.BelegID = RD.GetInt32("BelegID");
            position.BelegTyp = (BelegTyp)RD.GetInt32("BelegTyp");
            position.ArtikelID = RD.GetInt32("ArtikelID");
            position.ArtikelNr = RD.GetNullsafeString("ArtikelNr");
			position.KundenID = RD.GetInt32("KundenID");
			position.ArtikelNr2 = RD.GetNullsafeString("ArtikelNr2");
			position.ArtikelBezeichnung = RD.GetNullsafeString("Bez1");
            position.KundenNr = RD.GetNullsafeInt("KundenNr");
            position.Firma = RD.GetNullsafeString("Firma");
            position.Datum = RD.GetDateTime("Datum");
            position.Bedarf = RD.GetDecimal("Bedarf");
            position.BereitsAbgerufen = RD.GetDecimal("BereitsAbgerufen");
            position.Einzelpreis = RD.GetDecimal("fpEinzelpreis");
            position.Einheit = RD.GetNullsafeString("Einheit");
            position.BelegNummer = RD.GetNullsafeString("BelegNummer");
            position.BelegNr2 = RD.GetNullsafeString("Belegnummer2");
            position.ArtikelpositionID = RD.GetInt32("ID");
            positionen.Add(position.ArtikelpositionID, position);
            return position;
		}


		/// <summary>
        /// Prüft mit Hilfe der Lagerverwaltung, ob der Lagerbestand mit den Überführungsmengen negativ werden kann.
        /// </summary>
		/// <param name="Artikel">Artikel, welcher geprüft werden soll.</param>
        /// <param name="Message">Fehlermeldungstext, welcher mit weiteren Fehlermeldungen ergänzt wird.</param>
        /// <returns>True, falls die Überführung möglich ist, sonst false.</returns>
        public Boolean PrüfeArtikelAufNegativenLagerbestand(Variante Artikel, ref String Message)
		{
			// Artikel must not be null, because its ID is read right away. Message is extended,
			// not replaced, so one text can collect results for several articles.
			Dictionary<LagerPlatz, Decimal> mengenProLagerPlatz = GetÜberführungsMengenProLagerplatzByArtikelID(Artikel.ID);

			foreach (LagerPlatz lp in mengenProLagerPlatz.Keys)
			{
                decimal menge = decimal.Zero;
				mengenProLagerPlatz.TryGetValue(lp, out menge);

                // Compares the summed call-off quantity of each storage place with the most that
                // can be taken from it; for example, 5 requested against 4 available fails the
                // test.
                Decimal maximakeÜberführungsMenge = GetMaximaleÜberführungeMengeProLagerplatzByArtikel(menge, Artikel, lp);
				if (maximakeÜberführungsMenge < menge)
				{
					// The warning only adds text, and the check goes on with the next storage
					// place.
					if (Artikel.BasisArtikel.Negativbestandwarnung)
					{
						if (!String.Empty.Equals(Message))
						{
							Message += "#";
						}
						Message += Sprachtools.Translate("Es droht ein negativer Lagerbestand für den Artikel {0} im Lagerplatz {1}\r\nSollmenge: {2}\r\nMax. Überführungsmenge: {3}#",
							Artikel.Bezeichnung + " (" + Artikel.Artikelnummer + ")",
                            lp.FullName + Sprachtools.Translate(" (Nr. ") + lp.Nummer + ")",
							Format.Menge(menge),
                            Format.Menge(maximakeÜberführungsMenge));
						Message += Sprachtools.Translate("Warnung: Negativer Lagerbestand");
					}
					// If negative stock is not allowed, the check stops at the first storage place
					// that fails and returns false; places after it are not reported.
					if (!Artikel.BasisArtikel.NegativbestandZulassen)
					{
						if (!String.Empty.Equals(Message))
						{
							Message += "#";
						}
						Message += Sprachtools.Translate("Es droht ein negativer Lagerbestand für den Artikel {0} im Lagerplatz {1}\r\nSollmenge: {2}\r\nMax. Überführungsmenge: {3}#",
						Artikel.Bezeichnung + " (" + Artikel.Artikelnummer + ")",
                        lp.FullName + Sprachtools.Translate(" (Nr. ") + lp.Nummer + ")",
                        Format.Menge(menge),
                        Format.Menge(maximakeÜberführungsMenge));
						Message += Sprachtools.Translate("Sperre: Negativer Lagerbestand");
						return false;
					}

				}
			}
		
			return true;
		}
		
		/// <summary>
		/// überprüft, ob der Beleg komplett geliefert werden soll
		/// <para>
		///		dabei ist zu beachten, dass die Original-Aufträge auf der Einkaufsseite nicht verändert wird 
		///		</para>
		///		soll der Beleg komplett geliefert werden, wird false geliefert		
		/// </summary>
		/// <param name="Beleg">Der Beleg, der geprüft werden soll</param>
		/// <returns>false falls der Beleg komplett geliefert werden soll, sonst true</returns>
		public Boolean ÜberprüfeKomplettlieferung(IBeleg Beleg)
		{
			// A null document throws; otherwise the result is the inverse of the document's
			// complete-delivery flag.
			if (Beleg == null) throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde kein Beleg zur Überprüfung übergeben."));
			
			if (Beleg != null && Beleg.KomplettLieferung)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// überprüft, ob eine Liefersperre beim Beleg-Geschäftspartner vorhanden ist
		/// falls ja und der Beleg keine Barzahlung ist, wird false geliefert
		/// </summary>
		/// <param name="Beleg">der zu prüfende Beleg</param>
		/// <returns>ob eine Liefersperre vorhanden ist (false) oder nicht (true)</returns>
		public Boolean ÜberprüfeLiefersperre(IBeleg Beleg)
		{
			if (Beleg == null) throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde kein Beleg zur Überprüfung übergeben."));

			// A cash-payment document passes even when the business partner has a delivery block.
			if (!Beleg.Barzahlung && Beleg.Geschäftspartner.Liefersperre)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Überprüft einen Beleg darauf, ob er noch nicht abgeschlossen ist.
		/// </summary>
		/// <param name="Beleg">Der Beleg, der geprüft werden soll.</param>
		/// <returns>false bei nicht abgedschlossenem Beleg, sonst true.</returns>
		public Boolean ÜberprüfeNurAbgeschlosseneÜberführbar(IBeleg Beleg)
		{
			if (Beleg == null) throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde kein Beleg zur Überprüfung übergeben."));

			// The check only applies when the setup allows transfer of completed documents only;
			// if that option is off, every document passes.
			if (Einrichtung.NurAbgeschlosseneBelegeÜberführbar && !Beleg.Abgeschlossen)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Erzeugt eine Verbrauchsmeldung.
		/// </summary>
		/// <returns>Das Ergebnis.</returns>
		public Boolean VerbrauchsmeldungErzeugen(Int32 Lieferantid, Lieferant Lieferant)
		{
			// Returns false only on the negative-stock abort, where EinkaufsbelegErzeugen rolls
			// back and returns null; other errors are thrown to the caller.
			if (EinkaufsbelegErzeugen(Lieferantid, Lieferant, BelegTyp.Verbrauchsmeldung) == null)
			{
				return false;
			}
			return true;
		}


		#endregion

		#region SqlErstellungsMethoden

		/// <summary>
		/// Erzeuge die Selektionsstringliste für die Listenerstellung
		/// </summary>
		/// <returns>SQL-Select Befehl für Listenerstellung</returns>
		private string SelectErstellenVerkauf()
		{
            // Column aliases here must match the names read in NeuePositionErstellenVerkauf. In
            // MySQL, ELT returns the symbol, name or plural name for unit mode 1, 2 or 3, and
            // returns NULL for any other mode, in which case IFNULL falls back to the unit symbol.
            // The string ends with a space, so the From part can be added directly after it.
            return "Select bap.bVerkaufKonsignation, bap.bEinkaufKonsignation, b.dateausgang, eap.EinkaufArtikelPositionenID AS ID," +
                  "b.BelegTyp, eap.BelegID, bap.ArtikelID AS ArtikelID, " +
                  "b.GeschaeftspartnerID AS KundenID, " +
				  "bap.aArtikelNummer AS ArtikelNr, bap.aArtikelNummer2 AS ArtikelNr2, bap.aBez1 AS Bez1, " +
                  "b.Kundennummer AS KundenNr, " +
                  "b.aLieferantenBez AS Firma, b.dateAusgang AS Datum, eap.fpMenge AS Bedarf,  eap.fpAbgerufeneMenge AS BereitsAbgerufen, " +
                  "(eap.fpMenge-eap.fpAbgerufeneMenge) AS Restbedarf, " +
                  "IFNULL(ELT(ba.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS Einheit, " +
                  "b.BelegNummer AS BelegNummer, b.BelegNummer2 AS Belegnummer2, eap.fpEinzelpreis  ";
        }

        /// <summary>
		/// Erzeuge die Selektionsstringliste für die Listenerstellung
		/// </summary>
		/// <returns>SQL-Select Befehl für Listenerstellung</returns>
		private string SelectErstellenEinkauf()
		{
            // Same column list as the sales select, except that the partner columns are aliased
            // LieferantID and LieferantenNr, and the unit text follows the purchase unit mode.
            return "Select bap.bVerkaufKonsignation, bap.bEinkaufKonsignation, b.dateausgang, eap.EinkaufArtikelPositionenID AS ID," +
                  "b.BelegTyp, eap.BelegID, bap.ArtikelID AS ArtikelID, " +
                  "b.GeschaeftspartnerID AS LieferantID, " +
				  "bap.aArtikelNummer AS ArtikelNr, bap.aArtikelNummer2 AS ArtikelNr2, bap.aBez1 AS Bez1, " +
                  "b.Kundennummer AS LieferantenNr, " +
                  "b.aLieferantenBez AS Firma, b.dateAusgang AS Datum, eap.fpMenge AS Bedarf,  eap.fpAbgerufeneMenge AS BereitsAbgerufen, " +
                  "(eap.fpMenge-eap.fpAbgerufeneMenge) AS Restbedarf, " +
                  "IFNULL(ELT(ba.eEkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS Einheit, " +
                  "b.BelegNummer AS BelegNummer,  b.BelegNummer2 AS Belegnummer2, eap.fpEinzelpreis  "; 
        }

		/// <summary>
		/// Erzeuge die From-Teil der Steuerliste
		/// </summary>
		/// <returns>SQL-From Befehl für Steuerteil-Listenerstellung</returns>
		private string FromErstellenVerkauf()
		{
            // Every joined table is an inner join, so a position without a matching order
            // position, document, variant, base article or unit is not returned.
            return  " FROM einkaufartikelpositionen eap JOIN BestellungArtikelPositionen bap ON bap.BestellungArtikelPositionenID = eap.BestellungArtikelPositionenID  "+
                    "JOIN Einkaufbeleg b ON eap.BelegID = b.BelegID "+
                    "JOIN Varianten va ON bap.ArtikelID = va.VariantenID "+
                    "JOIN BasisArtikel ba ON va.BasisArtikelID = ba.BasisArtikelID JOIN ppseinheit eh ON eh.EinheitID=ba.VkEinheitID ";
        }

        private string FromErstellenEinkauf()
		{
			// Same join chain as FromErstellenVerkauf, and the unit is joined on the base
			// article's sales unit here as well.
			return  " FROM einkaufartikelpositionen eap JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID = eap.BestellungArtikelPositionenID  "+
                    "JOIN einkaufbeleg b ON eap.BelegID = b.BelegID "+
                    "JOIN varianten va ON bap.ArtikelID = va.VariantenID "+
                    "JOIN basisartikel ba ON va.BasisArtikelID = ba.BasisArtikelID JOIN ppseinheit eh ON eh.EinheitID=ba.VkEinheitID ";
        }
        
        /// <summary>
		/// Erzeuge den Where-Teil der Selektion
		/// </summary>
		/// <returns>SQL-Where Befehl-Listenerstellung</returns>
		private string WhereErstellenVerkauf()
		{
			// Each filter that is set adds a condition: the first one starts with WHERE and every
			// later one with AND. A null customer, article or date just adds no condition.
			string returnstring=string.Empty;

			if(kunde!=null)
			{
				if(String.IsNullOrEmpty(returnstring))
				{
					returnstring =" WHERE b.GeschaeftspartnerID = "  + kunde.ID.ToString(); 
				}
				else
				{
					returnstring +=" AND b.GeschaeftspartnerID = " + kunde.ID.ToString();
				}
			}
			if(artikel!=null)
			{
				if(String.IsNullOrEmpty(returnstring))
				{
					returnstring =" WHERE bap.ArtikelID = "  + artikel.ID.ToString(); 
				}
				else
				{
					returnstring +=" AND bap.ArtikelID = " + artikel.ID.ToString();
				}
			}
			if(datumVon!=null)
			{
				if(String.IsNullOrEmpty(returnstring))
				{
					returnstring =  " WHERE b.dateausgang >= " + DbTools.DateToDBValue(datumVon);
				}
				else
				{
					returnstring +=  " AND b.dateausgang >= " + DbTools.DateToDBValue(datumVon);
				}
			}
			if(datumBis!=null)
			{
				if(String.IsNullOrEmpty(returnstring))
				{
					// The upper date bound is compared against 23:59:59 of that day, so documents
					// from anywhere in the last day are included.
					returnstring =" WHERE b.dateausgang <='" + DbConnection.DateTimeToDBString(datumBis.Datum) + " 23:59:59'";
				}
				else
				{
					returnstring +=" AND b.dateausgang <='" + DbConnection.DateTimeToDBString(datumBis.Datum) + " 23:59:59'";
				}
			}

            // The quantity conditions are always added, so the result is never empty; with
            // customer 12 and no other filters it is " WHERE b.GeschaeftspartnerID = 12 AND "
            // followed by the quantity conditions.
            if (string.IsNullOrEmpty(returnstring))
            {
                returnstring = " WHERE " + WhereAufträgeMengenErstellenVerkauf();
            }
            else
            {
                returnstring += " AND " + WhereAufträgeMengenErstellenVerkauf();
            }

			return returnstring;
		}

        private string WhereErstellenEinkauf()
        {
            // Same building rule as WhereErstellenVerkauf, but the partner filter uses the
            // supplier, and the purchase quantity conditions come last.
            String returnstring = string.Empty;

            if (lieferant != null)
            {
                if (String.IsNullOrEmpty(returnstring))
                {
                    returnstring = " WHERE b.GeschaeftspartnerID = " + lieferant.ID.ToString();
                }
                else
                {
                    returnstring += " AND b.GeschaeftspartnerID = " + lieferant.ID.ToString();
                }
            }
            if (artikel != null)
            {
                if (String.IsNullOrEmpty(returnstring))
                {
                    returnstring = " WHERE bap.ArtikelID = " + artikel.ID.ToString();
                }
                else
                {
                    returnstring += " AND bap.ArtikelID = " + artikel.ID.ToString();
                }
            }
            if (datumVon != null)
            {
                if (String.IsNullOrEmpty(returnstring))
                {
                    returnstring = " WHERE b.dateausgang >= " + DbTools.DateToDBValue(datumVon);
                }
                else
                {
                    returnstring += " AND b.dateausgang >= " + DbTools.DateToDBValue(datumVon);
                }
            }
            if (datumBis != null)
            {
                if (String.IsNullOrEmpty(returnstring))
                {
                    returnstring = " WHERE b.dateausgang <='" + DbConnection.DateTimeToDBString(datumBis.Datum) + " 23:59:59'";
                }
                else
                {
                    returnstring += " AND b.dateausgang <='" + DbConnection.DateTimeToDBString(datumBis.Datum) + " 23:59:59'";
                }
            }

            if (string.IsNullOrEmpty(returnstring))
            {
                returnstring = " WHERE " + WhereAufträgeMengenErstellenEinkauf();
            }
            else
            {
                returnstring += " AND " + WhereAufträgeMengenErstellenEinkauf();
            }
            return returnstring;
        }

        /// <summary>
		/// Der Order by-Teil wird hier Verknüpft
		/// </summary>
		/// <returns>SQL OrderBy-Befehl für Listenerstellung</returns>
		private string OrderByErstellenVerkauf()
		{
			// Sorts by the select's aliases, so the positions come in article number order, then
			// by document number and date.
			return " ORDER BY ArtikelNr, BelegNummer, Datum";
		}

        private string OrderByErstellenEinkauf()
		{
			return " ORDER BY ArtikelNr, BelegNummer, Datum";
		}

		/// <summary>
		/// bietet den WHERE - Teil für die Auftragsmengen an
		/// </summary>
		private string WhereAufträgeMengenErstellenVerkauf()
		{
			// Keeps sales-consignment delivery note positions that are not fully returned and
			// still have open demand; a position with quantity 10 and 10 already called off gives
			// 0 and is left out.
			return " b.BelegTyp = " + ((Int32)BelegTyp.Lieferschein) 
				+ " AND eap.fpRetouremenge < eap.fpMenge "
                + " AND (eap.fpMenge - eap.fpAbgerufeneMenge) > 0 "
				+ " AND bap.bVerkaufKonsignation = 1 ";
		}
        private string WhereAufträgeMengenErstellenEinkauf()
		{
            // The default place of the supplier consignment storage is looked up on every call,
            // and only positions booked to that place are selected.
            LagerPlatz lagerplatz = WaWi.Artikel.Lagerverwaltung.LagerManager.Get_LagerDefaultPlatz(
                WaWi.Artikel.Lagerverwaltung.LagerTyp.Lieferantenkonsignationslager);
            
            return " (b.BelegTyp = " + ((Int32)BelegTyp.Bestellung)
                + " OR b.BelegTyp = " + ((Int32)BelegTyp.Bestellung) + " )"
				+ " AND eap.fpRetouremenge < eap.fpMenge "
				+ " AND bap.bEinkaufKonsignation = 1 "
                + " AND (eap.fpMenge-eap.fpAbgerufeneMenge) > 0 "
                + " AND eap.LagerplatzID = " + lagerplatz.ID.ToString();

		}
		#endregion
		#region Hilfsmethoden
        /// <summary>
        /// Erstelle einen Beleg der Gegenseite. Einkauf.
        /// </summary>
        /// <returns>Erstellter Beleg.</returns>
		private IBeleg EinkaufsbelegErzeugen(Int32 Lieferantid, Lieferant Lieferant, BelegTyp Typ)
		{
            // Creates a consumption report for one supplier inside a transaction: it sets partner,
            // contact and tax key, marks the temporary transfer quantities, adjusts VAT against
            // the first source document, and then takes over each checked position of that
            // supplier.
            IBeleg neuerBeleg = null;
			Boolean mwStUmgestellt = false;
			IBeleg[] KonvertButtons = new IBeleg[1];
			Boolean übernommen = false;

			IBeleg BEw = null;
			try
			{
                dbConn.BeginTransaction_OBSOLETE();

                // The consumption report is created through the controller set in Belegcontroller.
                neuerBeleg = belegcontroller.Erzeuge_Beleg(BelegTyp.Verbrauchsmeldung, null, TypSchlüssel.Beliebig);
                neuerBeleg.Bearbeiter = User.Current;
                
                neuerBeleg.Geschäftspartner = Lieferant;
                neuerBeleg.Ansprechpartner = Belege.Base.Belege.AnspVorauswahl(neuerBeleg.BelegTyp, Lieferant, true);
                // The tax key is the standard purchase key for the current user.
                neuerBeleg.Steuerschlüssel[0] = FiBuModul.Steuerschlüssel.Steuerschlüssel.GetStandardSchlüsselEK(neuerBeleg.Bearbeiter);
                BelegTyp[] fibuBelegTypen = new BelegTyp[] { BelegTyp.Auftrag };
                KonvertButtons[0] = neuerBeleg;

                bool gefunden = false;
                // The first pass does not transfer anything. It only writes each position's
                // call-off quantity into the matching position of its source document and
                // remembers the first source document of this supplier as BEw for the VAT check.
                foreach (KonsignationslistenPosition offeneAufträgePosition in CheckedPositions.Values)
                {
                    if (offeneAufträgePosition.Artikelposition.Beleg.GeschäftspartnerID == Lieferantid)
                    {
                        // temporäre ÜM setzen
                        foreach (FolgeArtikelPosition position in offeneAufträgePosition.Artikelposition.Beleg.ArtikelPositionen)
                        {
                            // Looks up the same position ID inside the source document's own
                            // position list and stops at the first match.
                            if (position.ID == offeneAufträgePosition.Artikelposition.ID)
                            {
                                position.TempÜberführungsMenge = offeneAufträgePosition.Abrufmenge;
                                break;
                            }
                        }
                        if (!gefunden)
                        {
                            BEw = offeneAufträgePosition.Artikelposition.Beleg;
                            gefunden = true;
                        }
                    }
                }
                // The result says whether VAT was changed; only then does the finally block check
                // the VAT again on BEw.
                mwStUmgestellt = Belegüberführung.Mehrwertsteueränderung(BEw, neuerBeleg, fibuBelegTypen,
                                                                            gesamtMwStumstellung, fibuParam);

                
                Dictionary<KonsignationslistenPosition, decimal> abgerufen = new Dictionary<KonsignationslistenPosition, decimal>();
                foreach (KonsignationslistenPosition position in CheckedPositions.Values)
                {
                    // The second pass filters CheckedPositions again and transfers only positions
                    // whose source document belongs to the given supplier.
                    aktPosition = position;
                    FolgeArtikelPosition offeneAufträgePosition = position.Artikelposition;

                    if (offeneAufträgePosition.Beleg.GeschäftspartnerID == Lieferantid)
                    {
                        try
                        {
                            neuerBeleg.ArtikelPositionsÜberführung(offeneAufträgePosition, position.Abrufmenge);
                            // The original call-off quantity is saved before it is set to 0, so
                            // the abort path can restore it.
                            abgerufen[position] = position.Abrufmenge;
                            // Zeroing marks the quantity as transferred, so running the method
                            // again does not transfer it twice.
                            position.Abrufmenge = 0;
                        }
                        catch (LagerbestandWirdNegativException)
                        {
                            // Adds the message in the same "#"-separated form that
                            // PrüfeArtikelAufNegativenLagerbestand uses.
                            if (abortMessage != string.Empty)
                            {
                                abortMessage += "#";
                            }
                            abortMessage += Sprachtools.Translate(
                                "Der Lagerbestand des Artikels '{0}' ({1}) darf nicht unter Null gehen.#",
                                offeneAufträgePosition.Artikel.Bezeichnung, offeneAufträgePosition.Artikel.Artikelnummer);
                            abortMessage += Sprachtools.Translate("Lagerbestand droht negativ zu werden");
                            // The rollback removes all transfers of this run from the database, so
                            // every position taken over so far gets its call-off quantity back.
                            foreach (KeyValuePair<KonsignationslistenPosition, decimal> eintrag in abgerufen)
                            {
                                eintrag.Key.Abrufmenge = eintrag.Value;
                            }
                            dbConn.Rollback_OBSOLETE();
                            // Returning inside the try block still runs the finally block, where
                            // edit mode is left, but the document is not saved because übernommen
                            // is still false.
                            return null;
                        }
                    }
                }
                dbConn.Commit_OBSOLETE();
                übernommen = true;
            }
			catch (Exception e)
			{
				// Reset so the finally block does not run the VAT re-check after a failure; the
				// original exception is then passed on after the rollback.
				mwStUmgestellt = false;
				dbConn.Rollback_OBSOLETE();
				throw e;
			}
			finally
			{
				// rückumstellen
				if (mwStUmgestellt)
				{
					try
					{
                        // BEw is put into edit mode for the VAT check and is always taken out
                        // again by the inner finally, even if the check throws.
                        BEw.QueryEditmode();
						Belegüberführung.MehrwertsteuerPrüfung(BEw, neuerBeleg, gesamtMwStumstellung, fibuParam, KonvertButtons);
					}
					finally
					{
						BEw.LeaveEditmode();
					}
				}
                // The document is saved only after a successful commit. Edit mode is left on
                // every exit from the try block, including a rollback and a rethrown exception.
                if (übernommen)
                {
                    neuerBeleg.Save();
                }
                if (neuerBeleg != null)
                {
				    neuerBeleg.LeaveEditmode();
                }
			}
            // This line is reached only after a commit, because both the negative-stock return and
            // the rethrow leave the method earlier.
            neuerBeleg.HauptBelege_KomplettPrüfung();
            return neuerBeleg;
		}

		/// <summary>
		/// Auslesen der Positionen
		/// </summary>
		private void ErstellePositionen(IDataReaderEx RD, IZephirBackgroundWorker_OBSOLETE Worker, Int32 Anzds, Boolean Verkauf, ThreadSteuerelementDaten Threaddaten)
		{
			// Reads every row of the reader into a position, updating the progress dialog as it
			// goes. Errors are recorded in the thread data instead of being thrown, so the caller
			// must check the fehler flag.
			try
			{
				Int32 zähler = 0;
				// The timer is switched off during reading and switched back on in finally,
				// whatever way the method exits.
				TimerThreadManager.DisableTimer();
				Worker.SetText(Sprachtools.Translate("Lieferscheinpositionen werden ausgelesen"));
				Worker.SetMinimum(0);
				// Rows from the reader sets the progress maximum, while the separate count Anzds
				// is used only in the progress text.
				Worker.SetMaximum(RD.Rows);
				while (RD.Read())
				{
					// A cancelled worker stops reading after the current row; positions read so
					// far stay in Positionen.
					if (Worker != null && Worker.Aborted)
						return;
					// The flag picks the column mapping; it must match the select that produced
					// the reader, because each mapping reads different partner column names.
					if (Verkauf)
					{
						this.NeuePositionErstellenVerkauf(RD);
					}
					else
					{
                        this.NeuePositionErstellenEinkauf(RD);
					}

					zähler++;
					if (Worker != null)
					{
						Worker.SetValue(zähler);
						Worker.SetText(Sprachtools.Translate("{0} von {1} Lieferscheinspositionen gelesen", zähler, Anzds));
					}
					// Lets the message loop run between rows so the progress dialog can redraw and
					// be cancelled.
					Application.DoEvents();
				}
			}
			catch (Exception e)
			{
				Threaddaten.fehler = true;
				Threaddaten.meldungen.Add(Sprachtools.Translate("Fehler gefunden: {0}", e.Message));
			}
			finally
			{
				TimerThreadManager.EnableTimer();
			}
		}
        /// <summary>
        /// Erstelle einen Beleg der Gegenseite. Verkauf
        /// </summary>
        /// <returns>Erstellter Beleg.</returns>
        private IBeleg VerkaufsbelegErzeugen(Int32 Kundenid, Kunde Kunde, Decimal Zusatzwert, BelegTyp Typ)
        {
            // Works like EinkaufsbelegErzeugen, but it creates an order, runs the credit limit
            // test with Zusatzwert before the customer is assigned, uses the standard sales tax
            // key, and recalculates the total weight after each transferred position.
            IBeleg neuerBeleg = null;
            Boolean mwStUmgestellt = false;
            IBeleg[] KonvertButtons = new IBeleg[1];
            Boolean übernommen = false;
            IBeleg BEw = null;
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                neuerBeleg = belegcontroller.Erzeuge_Beleg(BelegTyp.Auftrag, null, TypSchlüssel.Beliebig);

                neuerBeleg.Bearbeiter = User.Current;

                // Runs before any position is transferred, using the value computed in
                // ZusatzwertBerechnen; an exception here leads to the rollback in the outer catch.
                Belege.Base.Belege.KreditlimitTest(neuerBeleg, Kunde, Zusatzwert, -1);

                neuerBeleg.Geschäftspartner = Kunde;
                neuerBeleg.Ansprechpartner = Belege.Base.Belege.AnspVorauswahl(
                    neuerBeleg.BelegTyp, Kunde, true);
                neuerBeleg.Steuerschlüssel[0] = 
                    FiBuModul.Steuerschlüssel.Steuerschlüssel.GetStandardSchlüsselVK(neuerBeleg.Bearbeiter);
                
                BelegTyp[] fibuBelegTypen = new BelegTyp[] { BelegTyp.Auftrag };
                KonvertButtons[0] = neuerBeleg;

                var gefunden = false;
                // As on the purchase side, this pass only sets temporary transfer quantities and
                // picks the first matching source document as BEw.
                foreach (KonsignationslistenPosition lfsPosition in CheckedPositions.Values)
                {
                    if (lfsPosition.Artikelposition.Beleg.GeschäftspartnerID == Kundenid)
                    {
                        // temporäre ÜM setzen
                        foreach (FolgeArtikelPosition position in lfsPosition.Artikelposition.Beleg.ArtikelPositionen)
                        {
                            if (position.ID == lfsPosition.Artikelposition.ID)
                            {
                                position.TempÜberführungsMenge = lfsPosition.Abrufmenge;
                                break;
                            }
                        }
                        if (!gefunden)
                        {
                            BEw = lfsPosition.Artikelposition.Beleg;
                            gefunden = true;
                        }
                    }
                }
                mwStUmgestellt = Belegüberführung.Mehrwertsteueränderung(BEw, neuerBeleg, fibuBelegTypen,
                                                                            gesamtMwStumstellung, fibuParam);

                Dictionary<KonsignationslistenPosition, decimal> abgerufen = new Dictionary<KonsignationslistenPosition, decimal>();
                foreach (KonsignationslistenPosition position in CheckedPositions.Values)
                {
                    aktPosition = position;
                    FolgeArtikelPosition lfsPosition = position.Artikelposition;

                    if (lfsPosition.Beleg.GeschäftspartnerID == Kundenid)
                    {
                        try
                        {
                            // Transfers the call-off quantity into the new order; a negative stock
                            // throws LagerbestandWirdNegativException, which leads to the abort
                            // path below.
                            neuerBeleg.ArtikelPositionsÜberführung(lfsPosition, position.Abrufmenge);

                            // Gewicht setzen
                            Einheit standardGewicht =
                                EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Gewicht);
                            // The weight is calculated for the whole new order, using the current
                            // single-weight unit of the article just transferred; this is repeated
                            // for each position.
                            WertEinheit gewicht =
                                Belege.Base.BelegBase.BerechneGesamtGewicht(neuerBeleg, lfsPosition.Artikel.GewichtEinzel?.AktEinheit);

                            // The target unit is the standard weight unit if there is one, and
                            // otherwise the weight unit ID from the setup.
                            Int32 rückgabegewichtseinheitid = standardGewicht != null ?
                                standardGewicht.ID : WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().GewichtseinheitID;

                            // A non-zero weight with a known unit is converted into that unit;
                            // otherwise the total becomes 0 in that unit, or an empty value when
                            // the unit ID is 0.
                            if (gewicht.Wert != 0 && rückgabegewichtseinheitid != 0)
                            {
                                neuerBeleg.Gesamtgewicht = new WertEinheit(gewicht).Convert(EinheitenTabelle.GetEinheitByID(rückgabegewichtseinheitid));
                            }
                            else
                            {
                                neuerBeleg.Gesamtgewicht = rückgabegewichtseinheitid == 0 ?
                                    new WertEinheit() : new WertEinheit(0, EinheitenTabelle.GetEinheitByID(rückgabegewichtseinheitid));
                            }

                            // Saved and then zeroed for the same reason as in
                            // EinkaufsbelegErzeugen: the abort path can put the quantities back
                            // after the rollback.
                            abgerufen[position] = position.Abrufmenge;
                            position.Abrufmenge = 0;
                        }
                        catch (LagerbestandWirdNegativException)
                        {
                            if (abortMessage != string.Empty)
                            {
                                abortMessage += "#";
                            }
                            abortMessage += Sprachtools.Translate(
                                "Der Lagerbestand des Artikels '{0}' ({1}) darf nicht unter Null gehen.#",
                                lfsPosition.Artikel.Bezeichnung, lfsPosition.Artikel.Artikelnummer);
                            abortMessage += Sprachtools.Translate("Lagerbestand droht negativ zu werden");
                            foreach (KeyValuePair<KonsignationslistenPosition, decimal> eintrag in abgerufen)
                            {
                                eintrag.Key.Abrufmenge = eintrag.Value;
                            }
                            dbConn.Rollback_OBSOLETE();
                            return null;
                        }
                    }
                }
                dbConn.Commit_OBSOLETE();
                übernommen = true;
            }
            catch (Exception e)
            {
                mwStUmgestellt = false;
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
            finally
            {
                // rückumstellen
                if (mwStUmgestellt)
                {
                    try
                    {
                        BEw.QueryEditmode();
                        Belegüberführung.MehrwertsteuerPrüfung(BEw, neuerBeleg, gesamtMwStumstellung, fibuParam, KonvertButtons);
                    }
                    finally
                    {
                        BEw.LeaveEditmode();
                    }
                }
                // The document is saved only after a successful commit. Edit mode is left on
                // every exit from the try block, including a rollback and a rethrown exception.
                if (übernommen)
                {
                    neuerBeleg.Save();
                }
                if (neuerBeleg != null)
                {
                    neuerBeleg.LeaveEditmode();
                }
            }
            // Reached only after a commit; the negative-stock path returns null before this line.
            neuerBeleg.HauptBelege_KomplettPrüfung();
            return neuerBeleg;
        }

        

		/// <summary>
		/// Zusatzwert für den Kredit berechnen
		/// </summary>
		private decimal ZusatzwertBerechnen(Int32 Kundenid)
		{
			// Adds the gross total of each checked position of this customer whose article
			// position has no follow-up position yet; two positions of 100 and 50, where the
			// second already has a follow-up, give 100.
			Decimal zusatzWert = 0;

			foreach (KonsignationslistenPosition position in CheckedPositions.Values)
			{
				FolgeArtikelPosition fap = position.Artikelposition;
				if (fap.Beleg.GeschäftspartnerID == Kundenid && !fap.HatFolgeposition)
				{
					zusatzWert += fap.GesamtPreisBrutto;
				}
			}
			return zusatzWert;
		}
		#endregion

		#region Auslesen
		/// <summary>
		/// Liest die Positionen neu aus
		/// </summary>
		public void AuslesenEinkauf(IZephirBackgroundWorker_OBSOLETE Worker, DoWorkEventArgs E)
		{
			// The parts are built separately so that the count query below can reuse the exact
			// From and Where parts of the main query.
			string selectstring = SelectErstellenEinkauf();
			string fromstring = FromErstellenEinkauf();
			string wherestring = WhereErstellenEinkauf();
			string orderbystring = OrderByErstellenEinkauf();
			string sqlstring = selectstring + fromstring + wherestring + orderbystring;
			// E.Argument must be a ThreadSteuerelementDaten; the same object is set as E.Result in
			// both the error and the success path.
			ThreadSteuerelementDaten sp =(ThreadSteuerelementDaten)E.Argument;

			try
			{
                // The count is parsed from the text result and only used for the progress text; a
                // parse or query error ends up in the catch below.
                Int32 anzds = Int32.Parse(dbConn.gettext("SELECT COUNT(eap.EinkaufArtikelPositionenID) " + fromstring + wherestring));
				// The reader is closed by the using block after ErstellePositionen returns, even
				// if reading was cancelled.
				using (IDataReaderEx RD = dbConn.getResultReaderEx(sqlstring))
				{
					ErstellePositionen(RD, Worker, anzds, false, sp);
				}
			}
			catch (Exception e)
			{
				sp.fehler = true;
                sp.meldungen.Add(Sprachtools.Translate("Fehler gefunden: {0}", e.Message));
				E.Result = sp;
				return;
			}
			E.Result = sp;
		}

        public void AuslesenVerkauf(IZephirBackgroundWorker_OBSOLETE Worker, DoWorkEventArgs E)
        {
            // Same flow as AuslesenEinkauf, but with the customer-side builders and the sales
            // column mapping in ErstellePositionen.
            string selectstring = SelectErstellenVerkauf();
            string fromstring = FromErstellenVerkauf();
            string wherestring = WhereErstellenVerkauf();
            string orderbystring = OrderByErstellenVerkauf();
            string sqlstring = selectstring + fromstring + wherestring + orderbystring;
            ThreadSteuerelementDaten sp = (ThreadSteuerelementDaten)E.Argument;

            try
            {
                // The count uses the same From and Where parts as the main query, so it counts the
                // same rows the reader returns.
                Int32 anzds = Int32.Parse(dbConn.gettext("SELECT COUNT(eap.EinkaufArtikelPositionenID) " + fromstring + wherestring));
                using (IDataReaderEx RD = dbConn.getResultReaderEx(sqlstring))
                {
                    ErstellePositionen(RD, Worker, anzds, true, sp);
                }
            }
            catch (Exception e)
            {
                sp.fehler = true;
                sp.meldungen.Add(Sprachtools.Translate("Fehler gefunden: {0}", e.Message));
                E.Result = sp;
                return;
            }
            E.Result = sp;
		}
		#endregion
	}
	#endregion
}
