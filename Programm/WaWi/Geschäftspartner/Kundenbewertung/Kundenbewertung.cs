/*
 * Evaluates customers by reading purchase-order positions (Bestellung) together with any linked
 * follow-up document position, filtering them, and grouping them per order position and then per
 * customer. AnalyseDurchführen runs the fixed order WerteZurückSetzen, BeleglisteLaden and
 * LieferantenAuswertungDurchführen. BeleglisteLaden fills belegliste, beleglisteAuswertung,
 * bestellpositionenOhneBeistellung and Gesamtanzahl, and finally
 * beleglisteJeLieferantJeBestellposition. LieferantenAuswertungDurchführen turns each customer's
 * entry in that last dictionary into a KundenbewertungsDatensatz in Ergebnisliste. The intervals
 * and criteria loaded in the constructor are the configuration: Übernehmen saves them, and
 * ÜbernehmenKunden writes each result's interval name into the customer's ABC field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using Daten.Basis.Formulare;
using Daten.Wawi.Artikel.Artikelstamm;
using Daten.Wawi.Belege;
using Daten.Wawi.Belege.Base;
using FiBuModul.Base;
using WaWi.Artikel.Artikelstamm;
using WaWi.Belege.Base;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;

namespace WaWi.Geschäftspartner.Kundenbewertung
{
    /// <summary>
    /// One row of the order query: an order position joined with at most one follow-up position.
    /// The same order position appears once per follow-up position, so several instances can share
    /// a BasisArtikelPositionenID.
    /// </summary>
    public class BelegDaten 
    {
        public string Lieferantenbezeichnung;
        public string Lieferantenbezeichnung2;
        public DateTime Belegdatum;
        /// <summary>
        /// ID of the order document the position belongs to. The pruning step in BeleglisteLaden
        /// compares it to find all positions of one document.
        /// </summary>
        public int HauptBelegID;
        public int BelegNummer;
        public string BelegNummer2;
        public BelegTyp BelegTyp;
        public int  Lieferantennummer;
        public string Artikelnummer;
        public string Artikelbezeichnung1;
        public string Artikelbezeichnung2;
        /// <summary>
        /// BeleglisteLaden passes the due date from the datehistory subquery into this field, not
        /// the position's own dateFaellig2 column.
        /// </summary>
        public DateTime? DateFaellig2;
        /// <summary>
        /// Receives the position's dateFaellig2 column, because BeleglisteLaden passes it as the
        /// thirteenth constructor argument.
        /// </summary>
        public DateTime? DateFaellig2Aktuell;
        public DateTime? DateLieferfrist;
        public decimal AbgerufeneMenge;
        public decimal Menge;
        public decimal Überlieferungmenge;
        public DateTime? FolgeBelegdatum;
        public int FolgeBelegnummer;
        public BelegTyp FolgeBelegtyp;
        public decimal FolgeAbgerufeneMenge;
        public decimal FolgeMenge;
        public decimal FolgeÜberlieferungsmenge;
        public int KundenID;
        public int BasisArtikelPositionenID;
        public int FolgeArtikelPositionenID;
        /// <summary>
        /// Passed as 0 on construction and overwritten by BeleglisteLaden: it is the count of
        /// entries in this position's group whose follow-up document is not a credit note.
        /// </summary>
        public int AnzahlBestellungen;
        public decimal FolgeRetourenmenge;
        public PositionsTyp PositionsTyp;
        public AlternativPosition AlternativPosition;
        public SerienNrVerw SerienNrVerwOhneArtikelLaden;
        public ChargenNrVerw ChargenNrVerwOhneArtikelLaden;
        public bool Einkaufonsignation;
        public bool Verkaufkonsignation;
        public int ConstraintFremdleistungID;
        public int ConstraintFremdleistungPreisanfrageID;

        /// <summary>
        /// Copies every argument into the field of the same name. The only exception is the BelegID
        /// parameter, which goes into HauptBelegID. The argument order must match the field order
        /// exactly, because many neighbouring parameters share a type and a swap would still
        /// compile.
        /// </summary>
        public BelegDaten(string Lieferantenbezeichnung, string Lieferantenbezeichnung2, DateTime Belegdatum, int BelegID, int BelegNummer, string BelegNummer2, 
            BelegTyp BelegTyp, int Lieferantennummer, string Artikelnummer, string Artikelbezeichnung1, string Artikelbezeichnung2, DateTime? DateFaellig2, 
            DateTime? DateFaellig2Aktuell, DateTime? DateLieferfrist, decimal AbgerufeneMenge, decimal Menge, decimal Überlieferungmenge, DateTime? FolgeBelegdatum, 
            int FolgeBelegnummer, BelegTyp FolgeBelegtyp, decimal FolgeAbgerufeneMenge, decimal FolgeMenge, decimal FolgeÜberlieferungsmenge, int KundenID, 
            int BasisArtikelPositionenID, int FolgeArtikelPositionenID, int AnzahlBestellungen, decimal FolgeRetourenmenge, PositionsTyp PositionsTyp, 
            WaWi.Belege.Base.AlternativPosition AlternativPosition, SerienNrVerw SerienNrVerwOhneArtikelLaden,ChargenNrVerw ChargenNrVerwOhneArtikelLaden,
            bool Einkaufonsignation, bool Verkaufkonsignation, int ConstraintFremdleistungID, int ConstraintFremdleistungPreisanfrageID)
        {
            this.Lieferantenbezeichnung = Lieferantenbezeichnung;
            this.Lieferantenbezeichnung2 = Lieferantenbezeichnung2;
            this.Belegdatum = Belegdatum;
            this.HauptBelegID = BelegID;
            this.BelegNummer = BelegNummer;
            this.BelegNummer2 = BelegNummer2;
            this.BelegTyp = BelegTyp;
            this.Lieferantennummer = Lieferantennummer;
            this.Artikelnummer = Artikelnummer;
            this.Artikelbezeichnung1 = Artikelbezeichnung1;
            this.Artikelbezeichnung2 = Artikelbezeichnung2;
            this.DateFaellig2 = DateFaellig2;
            this.DateFaellig2Aktuell = DateFaellig2Aktuell;
            this.DateLieferfrist = DateLieferfrist;
            this.AbgerufeneMenge = AbgerufeneMenge;
            this.Menge = Menge;
            this.Überlieferungmenge = Überlieferungmenge;
            this.FolgeBelegdatum = FolgeBelegdatum;
            this.FolgeBelegnummer = FolgeBelegnummer;
            this.FolgeBelegtyp = FolgeBelegtyp;
            this.FolgeAbgerufeneMenge = FolgeAbgerufeneMenge;
            this.FolgeMenge = FolgeMenge;
            this.FolgeÜberlieferungsmenge = FolgeÜberlieferungsmenge;
            this.KundenID = KundenID;
            this.BasisArtikelPositionenID = BasisArtikelPositionenID;
            this.FolgeArtikelPositionenID = FolgeArtikelPositionenID;
            this.AnzahlBestellungen = AnzahlBestellungen;
            this.FolgeRetourenmenge = FolgeRetourenmenge;
            this.PositionsTyp = PositionsTyp;
            this.AlternativPosition = AlternativPosition;
            this.SerienNrVerwOhneArtikelLaden = SerienNrVerwOhneArtikelLaden;
            this.ChargenNrVerwOhneArtikelLaden = ChargenNrVerwOhneArtikelLaden;
            this.Einkaufonsignation = Einkaufonsignation;
            this.Verkaufkonsignation = Verkaufkonsignation;
            this.ConstraintFremdleistungID = ConstraintFremdleistungID;
            this.ConstraintFremdleistungPreisanfrageID = ConstraintFremdleistungPreisanfrageID;
        }
    }

    /// <summary>
    /// Holds both the filter settings for one analysis run and its results. IsNew, ID and Delete
    /// make it an IDatensatz that is never a stored row of its own.
    /// </summary>
    public class Kundenbewertung : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// All configured evaluation intervals. LieferantenAuswertungDurchführen hands this full
        /// list, not only the visible ones, to each result.
        /// </summary>
        private List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle> intervalle = new List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle>();
        /// <summary>
        /// Cache of the visible intervals, filled lazily by SichtbareIntervalle. Übernehmen saves
        /// from this field directly, so it only saves intervals that were collected by an earlier
        /// read of that property.
        /// </summary>
        private List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle> sichtbareintervalle = new List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle>();
        private List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsmerkmal> merkmale = new List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsmerkmal>();
        private List<KundenbewertungsDatensatz> ergebnisliste = new List<KundenbewertungsDatensatz>();
        /// <summary>
        /// The connection is captured once, at construction. Every query and transaction of this
        /// instance uses it even if DbConnection.Current changes later.
        /// </summary>
        private DbConnection dbConn = DbConnection.Current;
        private List<BelegDaten> belegliste = new List<BelegDaten>();
        /// <summary>
        /// Keyed by order position ID (BasisArtikelPositionenID). Each list holds one BelegDaten
        /// per accepted follow-up row for that position.
        /// </summary>
        private Dictionary<int, List<BelegDaten>> beleglisteAuswertung = new Dictionary<int, List<BelegDaten>>();
        /// <summary>
        /// Keyed first by KundenID, then by order position ID. The inner lists are the same list
        /// instances as in beleglisteAuswertung, not copies.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<BelegDaten>>> beleglisteJeLieferantJeBestellposition = new Dictionary<int, Dictionary<int, List<BelegDaten>>>();
        /// <summary>
        /// Distinct IDs of accepted order positions that are not of type Fremdleistung.
        /// </summary>
        private List<int> bestellpositionenOhneBeistellung = new List<int>();
        private ZephirDate datumBis;
        private ZephirDate datumVon;
        private Kategorie kategorie;
        private bool modified;
        private int belegnummerVon;
        private int belegnummerBis;
        private int geschäftspartnerIDBis;
        private int geschäftspartnerIDVon;
        private FiBuModul.Base.GeschäftspartnerTyp typ;
        /// <summary>
        /// Sum over all groups of the group's count multiplied by the group size, because the count
        /// is added once per entry. WerteZurückSetzen resets it to 0.
        /// </summary>
        public int Gesamtanzahl;

        #region IDatensatz Members

        /// <summary>
        /// Loads the intervals and criteria from the database once. Later analysis runs reuse these
        /// lists and only reset the criteria values.
        /// </summary>
        public Kundenbewertung()
        {
            intervalle = Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle.KundenintervalleLaden();
            sichtbareintervalle.Clear();
            merkmale = Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsmerkmal.KundenbewertungsmerkmaleLaden();
        }

        /// <summary>
        /// Like the other collection properties, this returns the internal list itself, so a
        /// caller's changes act directly on the analysis state.
        /// </summary>
        public List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle> Intervalle
        {
            get { return intervalle; }
        }

        public FiBuModul.Base.GeschäftspartnerTyp GeschäftspartnerTyp
        {
            get { return typ; }
            set { typ = value; }
        }

        public List<KundenbewertungsDatensatz> Ergebnisliste
        {
            get { return ergebnisliste; }
        }

        /// <summary>
        /// Builds the cache only while it is empty and intervals exist. If no interval has Sichtbar
        /// set, the cache stays empty and the loop runs again on every read.
        /// </summary>
        public List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle> SichtbareIntervalle
        {
            get
            {
                if (sichtbareintervalle.Count == 0 &&
                    intervalle.Count > 0)
                {
                    sichtbareintervalle.Clear();
                    foreach (Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle i in intervalle)
                    {
                        if (i.Sichtbar)
                        {
                            sichtbareintervalle.Add(i);
                        }
                    }
                }

                return sichtbareintervalle;
            }
        }

        public List<Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsmerkmal> Merkmale
        {
            get { return merkmale; }
        }

        public List<BelegDaten> Belegliste
        {
            get { return belegliste; }
        }

        public Dictionary<int, List<BelegDaten>> BeleglisteAuswertung
        {
            get { return beleglisteAuswertung; }
        }

        public Dictionary<int, Dictionary<int, List<BelegDaten>>> BeleglisteJeLieferantJeBestellposition
        {
            get { return beleglisteJeLieferantJeBestellposition; }
        }

        public List<int> BestellpositionenOhneBeistellung
        {
            get { return bestellpositionenOhneBeistellung; }
        }

        /// <summary>
        /// A null category means no category filter. A set category adds inner joins that keep only
        /// customers assigned to that category ID.
        /// </summary>
        public Kategorie Kategorie
        {
            get { return kategorie; }
            set { kategorie = value; }     
        }

        public ZephirDate DatumBis
        {
            get { return datumBis; }
            set { datumBis = value; }
        }

        public ZephirDate DatumVon
        {
            get { return datumVon; }
            set { datumVon = value; }
        }

        /// <summary>
        /// Always false and ID always 0, because this object represents an analysis and not a
        /// persisted record.
        /// </summary>
        public bool IsNew
        {
            get { return false; }
        }

        public bool Modified
        {
            get { return modified; }
        }

        public int BelegnummerBis
        {
            get { return belegnummerBis; }
            set { belegnummerBis = value; }
        }

        public int BelegnummerVon
        {
            get { return belegnummerVon; }
            set { belegnummerVon = value; }
        }

        public int GeschäftspartnerIDBis
        {
            get { return geschäftspartnerIDBis; }
            set { geschäftspartnerIDBis = value; }
        }

        
        public int GeschäftspartnerIDVon
        {
            get { return geschäftspartnerIDVon; }
            set { geschäftspartnerIDVon = value; }
        }

        public int ID
        {
            get { return 0; }
        }

        /// <summary>
        /// The order is required: the load appends to the collections and the evaluation appends to
        /// Ergebnisliste, so skipping the reset would mix in the results of the previous run.
        /// </summary>
        public void AnalyseDurchführen()
        {
            WerteZurückSetzen();
            BeleglisteLaden();
            LieferantenAuswertungDurchführen();
        }
        /// <summary>
        /// Builds and runs one SQL query and filters the rows in code. It groups them into
        /// beleglisteAuswertung, sets AnzahlBestellungen and Gesamtanzahl, and then nests the
        /// groups per customer. It expects the collections to be empty, as WerteZurückSetzen leaves
        /// them.
        /// </summary>
        public void BeleglisteLaden()
        {
            string sqlstring = "";

            // All joins from the order header are LEFT JOINs: an order without positions or
            // follow-up documents still yields rows, with NULL columns that the reader maps to 0,
            // null or default values.
            sqlstring = sqlstring + "SELECT DISTINCT b.aLieferantenBez,b.aLieferantenBez2,b.dateAusgang,b.BelegID,b.BelegNummer,\r\n"
                + "b.BelegNummer2, b.BelegTyp,b.Kundennummer,bap.aArtikelNummer,bap.ePositionsTyp,bap.aBez1,"
                + "bap.aBez2,bap.dateFaellig2,bap.dateLieferfrist,bap.fpAbgerufeneMenge,\r\n"
                + "bap.fpMenge,bap.fpueberlieferungmenge,bap.eSerienNrVerw, bap.eChargenNrVerw, bap.eAlternativPosition"
                + ",bap.bVerkaufKonsignation, bap.bEinkaufKonsignation, \r\n"
                + " bfolge.dateAusgang AS FolgeBelegdatum, fl.FlID, flp.FremdleistungPreisanfrageID, \r\n"
                + " bfolge.BelegNummer AS FolgeBelegnummer,bfolge.BelegTyp AS FolgeBelegtyp \r\n"
                + ",eap.fpAbgerufeneMenge AS FolgeAbgerufeneMenge,eap.fpMenge AS Folgemenge, eap.fpueberlieferungmenge AS FolgeÜberlieferungsmenge,\r\n"
                + " k.kundenID, bap.BestellungArtikelPositionenID, eap.EinkaufArtikelPositionenID,eap.fpRetouremenge AS FolgeRetourenMenge," +
                "x.dateFaellig AS dateFaelligHistorie, bap.BelegPosition,bap.aBelegPositionsNummer \r\n"
                + "FROM einkaufbeleg b \r\n"
                + "LEFT JOIN bestellungartikelpositionen bap ON bap.BestellungID=b.BelegID \r\n"
                + "LEFT JOIN(SELECT #Min(dh.datezeit),  \r\n"
                + "dh.datezeit, dh.dateFaellig, dh.PositionsID FROM datehistory dh \r\n"
                + "GROUP BY dh.PositionsID \r\n"
                + "HAVING MIN(dh.datezeit)) AS X ON bap.BestellungArtikelPositionenID = x.PositionsID \r\n"
                + "LEFT JOIN fremdleistung fl ON bap.BestellungArtikelPositionenID=fl.BapID \r\n"
                + "LEFT JOIN fremdleistungpreisanfrage flp ON bap.BestellungArtikelPositionenID=flp.BapID \r\n"
                + "LEFT JOIN einkaufartikelpositionen eap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID \r\n"
                + "LEFT JOIN kunden k ON b.GeschaeftspartnerID=k.KundenID \r\n";

            // The inner joins here follow the LEFT JOIN on kunden, so with a category set, rows
            // without a matching customer assignment drop out entirely.
            if (Kategorie != null)
            {
                sqlstring = sqlstring
                    + "JOIN KundenKategorienzuordnung akz ON k.KundenID=akz.KundenID \r\n"
                    + "JOIN Kategorien kat ON akz.KategorienID=kat.KategorienID AND kat.KategorienID="+Kategorie.ID+" \r\n";
            }
            // Every filter below ends with " AND", and the closing clause on follow-up document
            // types completes the last one. A new filter must keep that pattern.
            sqlstring = sqlstring
                + "LEFT JOIN anschrift a ON b.AnschriftID=a.AnschriftID \r\n"
                + "LEFT JOIN einkaufbeleg bfolge ON eap.BelegID=bfolge.BelegID  \r\n"
                + string.Format("WHERE b.BelegTyp={0} AND", (int)WindowsControlLibrary.Belege.BelegTyp.Bestellung);

            // With both IDs valid, this emits ">=" for a range. With only the lower ID valid, the
            // ">" is left out and the clause becomes an exact "=" match on that partner. For
            // example, Von=5 with Bis invalid yields "b.GeschaeftspartnerID=5".
            if (DatensatzToolkit.IsValidID(GeschäftspartnerIDVon))
            {
                sqlstring = sqlstring + " b.GeschaeftspartnerID" + (DatensatzToolkit.IsValidID(GeschäftspartnerIDBis) ? ">" : "") + "=" + GeschäftspartnerIDVon + " AND";
            }

            if (DatensatzToolkit.IsValidID(GeschäftspartnerIDBis))
            {
                sqlstring = sqlstring + " b.GeschaeftspartnerID<=" + GeschäftspartnerIDBis + " AND";
            }

            // Without a start date, only orders that have a dateAusgang are read, which keeps
            // GetDateTime on dateAusgang from seeing NULL.
            if (DatumVon != null)
            {
                sqlstring = sqlstring + " b.dateAusgang>='" + DatumVon + "' AND";
            }
            else
            {
                sqlstring += " b.dateAusgang IS NOT NULL AND";
            }

            if (DatumBis != null)
            {
                // The upper date gets " 23:59:59" appended, so orders from the whole last day are
                // included.
                sqlstring = sqlstring + " b.dateAusgang<='" + DatumBis + " 23:59:59' AND";
            }
            // Document number limits apply only when they are greater than 0, so 0 turns a limit
            // off.
            if (belegnummerVon > 0)
            {
                sqlstring = sqlstring + " b.BelegNummer >= " + belegnummerVon + " AND";
            }

            if (belegnummerBis > 0)
            {
                sqlstring = sqlstring + " b.BelegNummer <= " + belegnummerBis + " AND";
            }

            // Keeps rows whose follow-up document is an Auftrag, a Projekt or an Ausgangsrechnung,
            // and rows with no follow-up document at all (NULL). Ordering by BelegID and then
            // position ID keeps all rows of one document together, which the pruning of
            // Fremdleistung documents below depends on.
            sqlstring = sqlstring
                + "\n((bfolge.BelegTyp=" + (int)WindowsControlLibrary.Belege.BelegTyp.Auftrag
                + ") OR bfolge.BelegTyp=" + (int)ProjektbelegTyp.Projekt
                + " \n  OR bfolge.BelegTyp=" + (int)WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung
                + " OR bfolge.BelegTyp IS NULL) \n"
                + "ORDER BY b.BelegID ASC, bap.BestellungArtikelPositionenID ASC";

            // IDs of order documents that contain a Fremdleistung position with zero called-off
            // quantity. Once a document is listed here, no further position of it is accepted.
            List<int> BeistellungsID = new List<int>();
            DateTime? DateFaelligHistorie = null;

            try
            {
                // The reader is disposed when the block ends. The grouping loops below also run
                // inside this block, after the last row has been read.
                using (IDataReaderEx dr = dbConn.getResultReaderEx(sqlstring))
                {
                    while (dr.Read())
                    {
                     string Lieferantenbezeichnung  = dr.GetString("aLieferantenBez");
                     string Lieferantenbezeichnung2 = dr.GetString("aLieferantenBez2");
                    DateTime  Belegdatum
 = dr.GetDateTime("dateAusgang");
                    int HauptBelegID
 = dr.GetInt32("BelegID");
                    int BelegNummer
 = dr.GetInt32("BelegNummer");
                    string BelegNummer2 = dr.GetNullsafeString("BelegNummer2");
                    BelegTyp  BelegTyp
 = (BelegTyp)dr.GetInt32("BelegTyp");
                    int  Lieferantennummer
 = dr.GetInt32("Kundennummer");
                    string Artikelnummer = dr.GetNullsafeString("aArtikelNummer");
                    string Artikelbezeichnung1 = dr.GetNullsafeString("aBez1");
                    string Artikelbezeichnung2 = dr.GetNullsafeString("aBez2");

                    // Due date delivered by the datehistory subquery for this position. It is NULL
                    // when the position has no history entry.
                    DateTime? dateFaelligHistorie = dr.GetNullableDateTime("dateFaelligHistorie");
                    DateTime? DateFaellig2 = dr.GetNullableDateTime("dateFaellig2");
                    DateTime? DateLieferfrist = dr.GetNullableDateTime("dateLieferfrist");

                    decimal AbgerufeneMenge = dr.GetNullsafeDecimal("fpAbgerufeneMenge");
                    decimal  Menge
 = dr.GetNullsafeDecimal("fpMenge");
                    decimal Überlieferungmenge = dr.GetNullsafeDecimal("fpueberlieferungmenge");

                    DateTime? FolgeBelegdatum = dr.GetNullableDateTime("FolgeBelegdatum");
                    // Columns from the LEFT JOINed follow-up document and position default to 0
                    // when there is no follow-up, so FolgeArtikelPositionenID 0 means "no
                    // follow-up position".
                    int FolgeBelegnummer = dr.GetNullsafeInt("FolgeBelegnummer", 0);
                    BelegTyp  FolgeBelegtyp
 = (BelegTyp)dr.GetNullsafeInt("FolgeBelegtyp", 0);

                    decimal FolgeAbgerufeneMenge = dr.GetNullsafeDecimal("FolgeAbgerufeneMenge");
                    decimal  FolgeMenge
 = dr.GetNullsafeDecimal("Folgemenge");
                    decimal  FolgeÜberlieferungsmenge
 = dr.GetNullsafeDecimal("FolgeÜberlieferungsmenge");
                    decimal FolgeRetourenmenge = dr.GetNullsafeDecimal("FolgeRetourenMenge");

                    // KundenID becomes 0 when no customer matches. Such rows are later grouped
                    // under customer key 0.
                    int KundenID  = dr.GetNullsafeInt("kundenID", 0);
                    int  BasisArtikelPositionenID
 = dr.GetNullsafeInt("BestellungArtikelPositionenID", 0);
                   int FolgeArtikelPositionenID
 = dr.GetNullsafeInt("EinkaufArtikelPositionenID", 0);
                    PositionsTyp  PositionsTyp
 = (PositionsTyp)dr.GetNullsafeInt("ePositionsTyp", 0);

                    // The management modes and the alternative-position flag come from stored IDs,
                    // so the article itself is not loaded.
                    SerienNrVerw  SerienNrVerwOhneArtikelLaden
 = SerienNrVerw.GetByID(dr.GetNullsafeInt("eSerienNrVerw", 0));
                    ChargenNrVerw ChargenNrVerwOhneArtikelLaden = ChargenNrVerw.GetByID(dr.GetNullsafeInt("eChargenNrVerw", 0));

                    AlternativPosition alternativPosition = AlternativPosition.GetByID(dr.GetNullsafeInt("eAlternativPosition", 0));
                    bool  Einkaufonsignation
 = dr.GetNullsafeBoolean("bEinkaufKonsignation");
                    bool  Verkaufkonsignation
 = dr.GetNullsafeBoolean("bVerkaufKonsignation");

                    int ConstraintFremdleistungID  = dr.GetNullsafeInt("FlID", 0);
                    int ConstraintFremdleistungPreisanfrageID  = dr.GetNullsafeInt("FremdleistungPreisanfrageID", 0);

                    // Ausschlusskriterien

                        bool EntfernenAusListe = false;
                        DateFaelligHistorie = dateFaelligHistorie;
                        // A row with no history due date is dropped whatever its type. Only
                        // non-Fremdleistung rows are also checked against the date range, so a
                        // Fremdleistung row with a history date is never excluded by date.
                        if (PositionsTyp == PositionsTyp.Fremdleistung)
                        {
                            if (!DateFaelligHistorie.HasValue)
                            {
                                EntfernenAusListe = true;
                            }
                        }
                        else if (!dateFaelligHistorie.HasValue)
                        {
                            EntfernenAusListe = true;
                        }
                        else
                        {
                            // The range compares ticks against DatumVon.Datum and DatumBis.Datum.
                            // Unlike the SQL filter on dateAusgang, no end-of-day time is added
                            // here.
                            if (DatumVon != null && dateFaelligHistorie.Value.Ticks < DatumVon.Datum.Ticks)
                            {
                                EntfernenAusListe = true;
                            }
                            if (DatumBis != null && dateFaelligHistorie.Value.Ticks > DatumBis.Datum.Ticks)
                            {
                                EntfernenAusListe = true;
                            }
                        }

                        // Entfernen collects the order positions to drop from beleglisteAuswertung
                        // because their document turned out to contain a qualifying Fremdleistung
                        // position.
                        if (!EntfernenAusListe) {
                            List<int> Entfernen = new List<int>();
                            // The first Fremdleistung row with AbgerufeneMenge 0 marks its
                            // document. All groups already read for that document, which come
                            // earlier thanks to the ORDER BY, are then found by HauptBelegID. For
                            // example, with document 10 having normal position 100 read first and
                            // such a Fremdleistung position 101 next, key 100 is removed here.
                            if (PositionsTyp == PositionsTyp.Fremdleistung &&
                                   AbgerufeneMenge == 0 && DatensatzToolkit.IsValidID(HauptBelegID) && (!BeistellungsID.Contains(HauptBelegID))) {
                                   BeistellungsID.Add(HauptBelegID);

                                   foreach (List<BelegDaten> bl in beleglisteAuswertung.Values) {
                                       foreach (BelegDaten b in bl) {
                                           if (b.HauptBelegID == HauptBelegID) {
                                               if (!Entfernen.Contains(b.BasisArtikelPositionenID)) {
                                                   Entfernen.Add(b.BasisArtikelPositionenID);
                                               }
                                           }
                                       }
                                   }
                               }

                               // Only beleglisteAuswertung is pruned here. The removal is keyed by
                               // position ID, so the whole group of each collected position goes.
                               foreach (var item in Entfernen) {
                                   if (beleglisteAuswertung.ContainsKey(item)) {
                                       beleglisteAuswertung.Remove(item);
                                   }
                               }

                               // Accepts a row only with a valid order position and an article
                               // number that does not start with "99". A Fremdleistung row
                               // additionally needs a follow-up position.
                               if (DatensatzToolkit.IsValidID(BasisArtikelPositionenID) && Artikelnummer.IndexOf("99") != 0) {
                                       if (PositionsTyp != PositionsTyp.Fremdleistung ||
                                           (PositionsTyp == PositionsTyp.Fremdleistung && DatensatzToolkit.IsValidID(FolgeArtikelPositionenID))) {
                                           // This also rejects the marking row itself and every
                                           // later row of a marked document. In the example above,
                                           // neither 101 nor any later position of document 10 is
                                           // added.
                                           if (!BeistellungsID.Contains(HauptBelegID)) {
                                               BelegDaten belegdaten = new BelegDaten(Lieferantenbezeichnung,
                                                       Lieferantenbezeichnung2, Belegdatum, HauptBelegID, BelegNummer, BelegNummer2,
                                                       BelegTyp, Lieferantennummer, Artikelnummer, Artikelbezeichnung1,
                                                       Artikelbezeichnung2, DateFaelligHistorie, DateFaellig2, DateLieferfrist,
                                                       AbgerufeneMenge, Menge, Überlieferungmenge, FolgeBelegdatum,
                                                       FolgeBelegnummer, FolgeBelegtyp, FolgeAbgerufeneMenge, FolgeMenge,
                                                       FolgeÜberlieferungsmenge, KundenID,
                                                       BasisArtikelPositionenID, FolgeArtikelPositionenID, 0, FolgeRetourenmenge,
                                                       PositionsTyp, alternativPosition, SerienNrVerwOhneArtikelLaden,
                                                       ChargenNrVerwOhneArtikelLaden, Einkaufonsignation,
                                                       Verkaufkonsignation, ConstraintFremdleistungID, ConstraintFremdleistungPreisanfrageID);

                                               // Creates the group list on the first row of a
                                               // position and appends to it on later rows. A
                                               // position with three follow-up rows therefore gets
                                               // a list of three.
                                               if (beleglisteAuswertung.ContainsKey(BasisArtikelPositionenID))
                                               {
                                                   beleglisteAuswertung[BasisArtikelPositionenID].Add(belegdaten);
                                               }
                                               else
                                               {
                                                   beleglisteAuswertung.Add(BasisArtikelPositionenID, new List<BelegDaten>());
                                                   beleglisteAuswertung[BasisArtikelPositionenID].Add(belegdaten);
                                               }

                                               belegliste.Add(belegdaten);
                                               // Records each non-Fremdleistung position once,
                                               // however many follow-up rows it has.
                                               if (PositionsTyp != PositionsTyp.Fremdleistung && !bestellpositionenOhneBeistellung.Contains(BasisArtikelPositionenID))
                                               {
                                                   bestellpositionenOhneBeistellung.Add(BasisArtikelPositionenID);
                                               }
                                           }

                                       }
                                   }
                               }
                    }

                    // Anzahl der Bestellungen an die selben Lieferanten
                    foreach (List<BelegDaten> bdl in beleglisteAuswertung.Values)
                    {
                        // Counts the entries of one position group whose follow-up type is not a
                        // credit note. Every entry of the group gets that count. For example,
                        // three entries with one credit note give each entry AnzahlBestellungen 2
                        // and add 2×3=6 to Gesamtanzahl.
                        int anzahl = 0;
                        foreach (BelegDaten bd in bdl)
                        {
                            if (!BelegTypen.IstGutschriftbeleg(bd.FolgeBelegtyp))
                            {
                                anzahl++;
                            }
                        }

                        foreach (BelegDaten bd in bdl)
                        {
                            bd.AnzahlBestellungen = anzahl;
                            Gesamtanzahl += anzahl;
                        }
                    }

                    // Groups are never empty here, because each list is created together with its
                    // first entry, so bdl[0] is always present. The inner key is the same position
                    // ID as the outer key of beleglisteAuswertung, so Add cannot meet a duplicate.
                    foreach (List<BelegDaten> bdl in beleglisteAuswertung.Values)
                    {
                        if (
                            beleglisteJeLieferantJeBestellposition.ContainsKey(bdl[0].KundenID))
                        {
                            beleglisteJeLieferantJeBestellposition[bdl[0].KundenID].Add(bdl[0].BasisArtikelPositionenID,
                                                                                            bdl);
                        }
                        else
                        {
                            beleglisteJeLieferantJeBestellposition.Add(bdl[0].KundenID,
                                                                       new Dictionary<int, List<BelegDaten>>());
                            beleglisteJeLieferantJeBestellposition[bdl[0].KundenID].Add(bdl[0].BasisArtikelPositionenID,
                                                                                            bdl);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace preserved, and leaves the collections as
                // far as they were filled.
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        /// <summary>
        /// Returns false as soon as any two different visible intervals overlap, and true
        /// otherwise, including for zero or one visible interval.
        /// </summary>
        public bool Intervallprüfung()
        {
            foreach (Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle testitem in SichtbareIntervalle)
            {
                foreach (Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle kbi in SichtbareIntervalle)
                {
                    // Reference inequality skips comparing an interval with itself. Each pair is
                    // checked in both orders, so an interval lying entirely inside another is
                    // caught when the roles swap.
                    if (testitem != kbi)
                    {
                        // Bounds are inclusive, so intervals that only touch count as overlapping.
                        // For example, Von 0 Bis 10 and Von 10 Bis 20 make the first condition
                        // true and return false.
                        if ((testitem.Von <= kbi.Von && testitem.Bis >= kbi.Von) ||         //--1-Item--x--2-ItemTest--y--
                            (testitem.Von <= kbi.Bis && testitem.Bis>= kbi.Bis))            //--1-Item--y--2-ItemTest--x--
                        {
                            return false;
                        }   
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// An analysis cannot be deleted. Calling this always throws.
        /// </summary>
        public void Delete()
        {
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Treats null, an empty string or a boxed int 0 as empty. Equals(0) compares with a boxed
        /// int, so a decimal 0m or long 0 does not count as empty.
        /// </summary>
        private bool IsNullOrEmpty(object Obj)
        {
            return (Obj == null || Obj.Equals("") || Obj.Equals(0));
        }

        /// <summary>
        /// Only clears the flag. Intervals and criteria that were edited in memory are not
        /// reloaded.
        /// </summary>
        public void Discard()
        {
            modified = false;
        }

        /// <summary>
        /// Appends one result per customer key, including key 0 for rows without a customer. Each
        /// result gets all criteria, all intervals and that customer's per-position groups.
        /// Ergebnisliste is not cleared here.
        /// </summary>
        public void LieferantenAuswertungDurchführen() 
        {
            foreach(int bjljbp in BeleglisteJeLieferantJeBestellposition.Keys)
            {
                KundenbewertungsDatensatz kbds = new KundenbewertungsDatensatz(Merkmale, Intervalle,
                                                                               BeleglisteJeLieferantJeBestellposition[bjljbp]);
                Ergebnisliste.Add(kbds);
            }
        }

        public void Save()
        {
            Übernehmen();
        }

        public void SetModified()
        {
            modified = true;
        }

        #endregion

        /// <summary>
        /// Does nothing unless SetModified was called. Otherwise it saves the cached visible
        /// intervals and all criteria in one transaction. The flag is cleared only after a
        /// successful commit, so a failed save can be retried.
        /// </summary>
        public void Übernehmen()
        {
            if (modified)
            {
                try
                {
                    dbConn.BeginTransaction_OBSOLETE();
                    foreach (Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsintervalle kbi in sichtbareintervalle)
                    {
                        kbi.Save();
                    }

                    foreach (Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsmerkmal kbm in merkmale)
                    {
                        kbm.Save();
                    }
                    dbConn.Commit_OBSOLETE();
                }
                catch (Exception ex)
                {
                    dbConn.Rollback_OBSOLETE();
                    // The rollback happens first. The new ZephirException carries only the message
                    // of the original error.
                    throw new ZephirException(ex.Message);
                }

                modified = false;
            }
        }

        //ABC-Eintrag des Kunden
        public void ÜbernehmenKunden() 
        {
            // Writes each result's interval name into the customer's ABC field inside one
            // transaction. Run it after LieferantenAuswertungDurchführen, because it reads
            // Ergebnisliste and each result's AnalyseIntervall.
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                foreach (var kbds in Ergebnisliste)
                {
                    // Single quotes are doubled before the value is assigned, so a name such as
                    // O'Neil is stored as O''Neil in the ABC property.
                    string abc = kbds.AnalyseIntervall.Bezeichnung.Replace("'", "''");

                    Geschäftspartner geschp = Geschäftspartner.GeschäftspartnerLaden(kbds.KundenID);
                    // An ApplicationException for one customer is only shown in a message box, and
                    // the loop goes on with the next customer. Any other exception reaches the
                    // outer catch and rolls back all ABC changes.
                    try
                    {
                        geschp.QueryEditmode();
                        geschp.ABC = abc;
                        geschp.Save();
                        geschp.LeaveEditmode();
                    }
                    catch (System.ApplicationException ex)
                    {
                        Daten.VerweisManager.SendMessage_OBSOLETE(ex.Message, Sprachtools.Translate("Fehler!"),
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception exception)
            {
                // The rollback covers every customer saved so far in this call, and the exception
                // is rethrown with its original stack trace.
                dbConn.Rollback_OBSOLETE();
                ExceptionDispatchInfo.Capture(exception).Throw();
            }

        }

        /// <summary>
        /// Clears every collection and counter that BeleglisteLaden and
        /// LieferantenAuswertungDurchführen fill, and resets each criterion's values. The filter
        /// settings, the intervals and the modified flag stay as they are.
        /// </summary>
        public void WerteZurückSetzen() 
        {
            ergebnisliste.Clear();
            beleglisteJeLieferantJeBestellposition.Clear();
            beleglisteAuswertung.Clear();
            belegliste.Clear();
            bestellpositionenOhneBeistellung.Clear();
            Gesamtanzahl = 0;
            foreach (Daten.Wawi.Geschäftspartner.Kundenbewertung.Kundenbewertungsmerkmal kbm in merkmale)
            {
                kbm.WerteZurückSetzen();
            }
        }
    }
}
