/*
 * Holds one demand of an article: quantity, due date, partner, document number and document type.
 * Values passed to the constructor are used as given. When only a stock planning row is known
 * (LagerplanungID valid, partner ID not valid), DatenLaden queries the database once and fills the
 * partner, the document and production order IDs, the number, the type text and the list of linked
 * documents. The getters for BelegID, FaID, Belegnummer, BelegTyp, GeschäftspartnerBez and
 * Geschäftspartner call DatenLaden first, so the first of them to be read triggers the query.
 * Lieferfrist, Menge and VariantenID never query.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Globalization;


namespace WaWi.Belege.Bedarfsliste
{
    /// <summary>
    /// Objekt, an dem festgehalten wird, welcher Artikel wie viele Bedarfe zu welchem Zeitpunkt hat.
    /// </summary>
    public class ArtikelBestandsbedingung
    {
        /// <summary>
        /// Die BelpostenID des Bedarfs, gesetzt, wenn die Zeile in den Bedarfslistendaten ein Artikelbedarf ist
        /// </summary>
        public int BelegPosID;

        /// <summary>
        /// Die LagerplanungID der Bedarfszeile, gesetzt, wenn die Zeile in den Bedarfslistendaten ein Artikelbedarf ist, die BelegPosID gleich 0 ist
        /// und die Zeile in Lagerplanung aus einem stklstpos hervorgeht
        /// </summary>
        public int LagerplanungID;

        /// <summary>
        /// Due date of the demand, set only by the constructor.
        /// </summary>
        private DatabaseLibrary.ZephirDate lieferfrist;
        private WaWi.Geschäftspartner.Geschäftspartner gp;
        private Variante artikel;

        /// <summary>
        /// Partner ID from the constructor or, after a single-row query result, from that row; 0
        /// when the row has no partner.
        /// </summary>
        private int gpID;
        private int faID;
        private int belegID;
        private int artikelID;
        private decimal menge;

        /// <summary>
        /// Set after the query has run, so DatenLaden queries at most once per instance.
        /// </summary>
        private bool schonGeladen;

        public void DatenLaden()
        {
            // Nothing is loaded when there is no valid planning row, when a valid partner ID is
            // already known (the constructor data is complete), or when the query has already run.
            if (!LagerplanungID.IsValidID() || gpID.IsValidID() || schonGeladen)
                return;

            // Integer value of the article position type, used in the two parts-list branches of
            // the query to consider only article positions.
            int belpostenTyp = (int)WindowsControlLibrary.Belege.PositionsTyp.Artikel;
            // Union of four searches for the planning row, each limited to storage locations
            // flagged with bBedarfsliste = 1. The first takes the purchase document position the
            // planning row points to. The second goes from the planning row's parts-list position
            // to order positions using that parts list. The third does the same one level deeper,
            // through a parts list nested in another one. The fourth takes withdrawal proposals
            // reserved under this ID for non-archived, non-deleted production order positions,
            // with an optional linked document. Only the last branch fills the production order
            // number and ID.
            string strsql =
            "SELECT BelegID, b.GeschaeftspartnerID, aLieferantenBez, BelegNummer, null AS fertigungsauftragsnummer, null AS faid, BelegTyp FROM einkaufbeleg b JOIN lagerplanung lp" +
                    " ON lp.LagerplanungID=" + LagerplanungID + " LEFT JOIN lagerplatz lz ON lp.lagerplatzID = lz.lagerplatzID" +
                    " JOIN lagerort lo ON lo.LagerOrtID = lz.LagerOrtID AND lo.bBedarfsliste = 1" +
                    " JOIN bestellungartikelpositionen bap ON bap.BestellungID=b.BelegID AND lp.WaWiBelegPosID=bap.BestellungArtikelPositionenID" +
            " UNION ALL" +
                " SELECT BelegID, b.GeschaeftspartnerID, aLieferantenBez, BelegNummer, null AS fertigungsauftragsnummer, null AS faid, b.BelegTyp FROM stklst_positionen spos JOIN lagerplanung lp" +
                    " ON lp.LagerplanungID=" + LagerplanungID + " LEFT JOIN lagerplatz lz ON lp.lagerplatzID = lz.lagerplatzID" +
                    " JOIN lagerort lo ON lo.LagerOrtID = lz.LagerOrtID AND lo.bBedarfsliste = 1" +
                    " JOIN bestellungartikelpositionen bap ON spos.StuecklistenID=bap.StuecklisteID" +
                    " JOIN einkaufbeleg b ON bap.BestellungID=b.BelegID" +
                    " WHERE spos.Stklst_PosID=lp.StklstPosID AND spos.art=" + belpostenTyp +
            " UNION ALL" +
                " SELECT BelegID, b.GeschaeftspartnerID, aLieferantenBez, BelegNummer, null AS fertigungsauftragsnummer, null AS faid, b.BelegTyp FROM stklst_positionen sp2 JOIN lagerplanung lp" +
                    " ON lp.LagerplanungID=" + LagerplanungID + " LEFT JOIN lagerplatz lz ON lp.lagerplatzID = lz.lagerplatzID" +
                    " JOIN lagerort lo ON lo.LagerOrtID = lz.LagerOrtID AND lo.bBedarfsliste = 1" +
                    " JOIN stklst_positionen sp1 ON sp2.StuecklistenID=sp1.artikelID AND sp1.art=" + (int)WindowsControlLibrary.Belege.PositionsTyp.Stückliste +
                    " JOIN bestellungartikelpositionen bap ON sp1.StuecklistenID=bap.StuecklisteID" +
                    " JOIN einkaufbeleg b ON bap.BestellungID=b.BelegID" +
                    " WHERE sp2.Stklst_PosID=lp.StklstPosID AND sp2.art=" + belpostenTyp +
            " UNION ALL" +
                " SELECT BelegID, b.GeschaeftspartnerID, aLieferantenBez, b.BelegNummer," +
                        " feau.aAuftragNummer AS fertigungsauftragsnummer," +
                        " feau.AuftragID AS faid, b.BelegTyp FROM Entnahmevorschlag ev " +
                        " LEFT JOIN lagerplatz lz ON ev.lagerplatzID = lz.lagerplatzID" +
                        " JOIN lagerort lo ON lo.LagerOrtID = lz.LagerOrtID AND lo.bBedarfsliste = 1" +
                        " JOIN fertigungsauftragsposition fap ON ev.fapID=fap.PositionID AND fap.barchiv=0 AND fap.fapgeloeschtid is null" +
                        " JOIN fertigungsauftrag feau ON fap.AuftragID=feau.AuftragID" +
                        " LEFT JOIN FeAuftragBelegZuordnung fabz ON fabz.feAuftragID = feau.auftragID" +
                        " LEFT JOIN einkaufbeleg b ON b.belegID = fabz.wawiBelegID" +
                        " WHERE ev.reservID = " + LagerplanungID;

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(strsql)) {
                // More than one match: the row counts as belonging to several customers. Number
                // and type come from the first row. The type is Fertigungsauftrag when that row
                // has a production order, Stückliste when it has only a document, and otherwise
                // stays as it was. The IDs are left unchanged.
                if (reader.Rows > 1)
                {
                    reader.Read();
                    geschäftspartner = MehrereKunden;
                    belegnummer = reader.GetString("fertigungsauftragsnummer");
                    if (reader.GetNullsafeInt("FaID", 0) != 0)
                        typ = Sprachtools.Translate("Fertigungsauftrag");
                    else if (reader.GetNullsafeInt("BelegID", 0) != 0)
                        typ = Sprachtools.Translate("Stückliste");
                    // The list is cleared so that it holds exactly the rows of this result.
                    wawiBelegDaten.Clear();

                    // The first row was already read above, so the do/while adds it too before
                    // moving on; all rows end up in the list.
                    do
                    {
                        wawiBelegDaten.Add(new Tuple<int, string, string, bool>(reader.GetNullsafeInt("BelegID", 0), reader.GetString("Belegnummer"), reader.GetString("aLieferantenBez"), true));
                    } while (reader.Read());
                }
                else if (reader.Read())
                {
                    // Exactly one match: IDs and partner text come from that row.
                    gpID = reader.GetNullsafeInt("GeschaeftspartnerID", 0);
                    belegID = reader.GetNullsafeInt("BelegID", 0);
                    faID = reader.GetNullsafeInt("FaID", 0);
                    geschäftspartner = reader.GetString("aLieferantenBez");

                    string faNummer = reader.GetString("fertigungsauftragsnummer");
                    // No partner means a withdrawal proposal without a linked document, shown as
                    // Lagerauftrag with the production order number.
                    if (gpID == 0)
                    {
                        belegnummer = faNummer;
                        typ = Sprachtools.Translate("Lagerauftrag");
                    }
                    else if (faNummer != null)
                    {
                        belegnummer = faNummer;
                        typ = Sprachtools.Translate("Fertigungsauftrag");
                        wawiBelegDaten.Add(new Tuple<int, string, string, bool>(reader.GetNullsafeInt("BelegID", 0), reader.GetString("Belegnummer"), reader.GetString("aLieferantenBez"), true));
                    }
                    else
                    {
                        // Otherwise the row is a direct document: Bestellung when its type
                        // matches, any other type is shown as Auftrag.
                        if ((int)reader.GetNullsafeLong("Belegtyp", 0) == (int)WindowsControlLibrary.Belege.BelegTyp.Bestellung)
                        {
                            belegnummer = reader.GetString("belegnummer");
                            typ = Sprachtools.Translate("Bestellung");
                        }
                        else
                        {
                            belegnummer = reader.GetString("belegnummer");
                            typ = Sprachtools.Translate("Auftrag");
                        }
                    }
                }
                else
                {
                    // No match: only the type changes; number and partner keep their constructor
                    // values.
                    typ = Sprachtools.Translate("Lagerauftrag");
                }
            }
            // Also set when nothing was found, so an empty result is not queried again.
            schonGeladen = true;
        }

        /// <summary>
        /// Linked documents as (BelegID, Belegnummer, aLieferantenBez, flag). Entries are added
        /// only by DatenLaden, and every add sets the flag to true.
        /// </summary>
        private List<Tuple<int, string, string, bool>> wawiBelegDaten = new List<Tuple<int, string, string, bool>>();

        private string typ = "";
        private string belegnummer = "";
        private string geschäftspartner = "";
        /// <summary>
        /// Public text fields that no code here fills or reads.
        /// </summary>
        public string Kundenauftragsnummer = "";
        public string Kundenbezeichnung = "";

        /// <summary>
        /// Forwards with LagerplanungsTyp.None.
        /// </summary>
        public ArtikelBestandsbedingung(string GPBez, int GPID, int ArtikelID, decimal Menge, DatabaseLibrary.ZephirDate Lieferfrist, string Belegnummer, int BelegID, int FaID)
            : this(GPBez, GPID, ArtikelID, Menge, Lieferfrist, Belegnummer, BelegID, FaID, LagerplanungsTyp.None)
        {
        }

        /// <summary>
        /// The type text always starts as Auftrag and may be replaced by DatenLaden. LagerplanungID
        /// and BelegPosID are assigned through the public fields after construction.
        /// </summary>
        public ArtikelBestandsbedingung(string GPBez, int GPID, int ArtikelID, decimal Menge, DatabaseLibrary.ZephirDate Lieferfrist, string Belegnummer, int BelegID, int FAID, LagerplanungsTyp Typ)
        {
            this.gpID = GPID;
            this.artikelID = ArtikelID;
            this.menge = Menge;
            this.lieferfrist = Lieferfrist;
            this.belegID = BelegID;
            this.geschäftspartner = GPBez;
            this.belegnummer = Belegnummer;
            this.typ = Sprachtools.Translate("Auftrag");
            this.faID = FAID;

        }

        /// <summary>
        /// Runs DatenLaden first so that a partner ID found by the query is used. The partner is
        /// then loaded once and cached. The result is null when no valid partner ID exists, as
        /// after a multi-row result.
        /// </summary>
        public WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner
        {
            get
            {
                DatenLaden();

                if (gp == null && gpID.IsValidID())
                    gp = WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(gpID);

                return gp;
            }
        }
        /// <summary>
        /// Loads the article variant once on first access and caches it; null when the article ID
        /// is not valid.
        /// </summary>
        public Variante Artikel
        {
            get
            {
                if (artikel == null && artikelID.IsValidID())
                    artikel = Variante.Load(artikelID);
                return artikel;
            }
        }
        public List<Tuple<int, string, string, bool>> WaWiBelegDaten
        {
            get { return wawiBelegDaten; }
        }

        /// <summary>
        /// Static text, translated once when the type is initialized and compared with nothing
        /// here. It only marks a multi-row result.
        /// </summary>
        public static string MehrereKunden = Sprachtools.Translate("Mehrere Kunden");

        public DatabaseLibrary.ZephirDate Lieferfrist
        {
            get { return lieferfrist; }
        }
        public decimal Menge
        {
            get { return menge; }
        }
        public int BelegID
        {
            get
            {
                DatenLaden();
                return belegID;
            }
        }
        public int FaID
        {
            get
            {
                DatenLaden();
                return faID;
            }
        }
        public int VariantenID
        {
            get { return artikelID; }
        }
        public string Belegnummer
        {
            get
            {
                DatenLaden();

                // A null from the reader becomes an empty string, so callers such as
                // SucheErfolgreich can call string methods on it.
                return belegnummer != null ? belegnummer : "";
            }
        }
        public string BelegTyp
        {
            get
            {
                DatenLaden();

                return typ;
            }
        }
        public string GeschäftspartnerBez
        {
            get
            {
                DatenLaden();

                return geschäftspartner != null ? geschäftspartner : "";
            }
        }

        /// <summary>
        /// Returns the stored ID without touching the database when it is already non-zero;
        /// otherwise reads BelegID, which may run the query.
        /// </summary>
        public int BelegIDcached()
        {
            if (belegID != 0)
                return belegID;
            return BelegID;
        }

        /// <summary>
        /// Changes only the in-memory quantity.
        /// </summary>
        public void UpdateMenge(decimal Menge)
        {
            this.menge = Menge;
        }
        /// <summary>
        /// Same shortcut as BelegIDcached, for the production order ID.
        /// </summary>
        public int FAIDcached()
        {
            if (faID != 0)
                return faID;
            return FaID;
        }
        /// <summary>
        /// Case-insensitive substring search: both sides are lowercased. Partner text and number
        /// are checked first, which loads the data, then the number and partner of each linked
        /// document, skipping null entries. Example: "b-10" matches the number "B-1001". A null
        /// search string throws at ToLower.
        /// </summary>
        public bool SucheErfolgreich(string Suchstring)
        {
            string compare = Suchstring.ToLower();
            if (GeschäftspartnerBez.ToLower().IndexOf(compare) != -1)
                return true;
            if (Belegnummer.ToLower().IndexOf(compare) != -1)
                return true;
            foreach (var wawiBeleg in wawiBelegDaten)
            {
                string belegnummer = wawiBeleg.Item2;
                string geschäftspartner = wawiBeleg.Item3;
                if (belegnummer != null && belegnummer.ToLower().IndexOf(compare) != -1)
                    return true;
                if (geschäftspartner != null && geschäftspartner.ToLower().IndexOf(compare) != -1)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the fields directly without calling DatenLaden, so before the first load it shows
        /// the constructor values.
        /// </summary>
        public override string ToString()
        {
            return typ + " " + belegnummer + ", " + geschäftspartner;
        }

        /// <summary>
        /// Reads the fields directly without loading. Non-zero document IDs and production order
        /// IDs are appended to the caller's lists, duplicates included. One entry can add to both
        /// lists.
        /// </summary>
        public static void GetBelegUndFAids(IList<ArtikelBestandsbedingung> Liste, IList<int> BelegIDs, IList<int> FAIDs)
        {
            foreach (ArtikelBestandsbedingung i in Liste)
            {
                if (i.belegID != 0)
                    BelegIDs.Add(i.belegID);
                if (i.faID != 0)
                    FAIDs.Add(i.faID);
            }
        }
    }
}
