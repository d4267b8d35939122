/*
 * Builds one production proposal per production article from open order, offer and purchase
 * positions, stock levels and running manufacturing orders. The public VerfügteMengenFindenFürPPS
 * and AktualisiereArtikel both run the private core overload. That overload decodes the option
 * bits and reads the open positions into proposals, with one condition per position. It then loads
 * stock figures through LagerInfoLaden and, unless demand comes only from orders, adds articles
 * whose stock falls below the chosen threshold. Next it derives the net stock, adds quantities
 * already in production via NichtReferenzierteLageraufträge, computes the production quantity,
 * drops proposals with nothing to produce and spreads the quantity over the conditions. With
 * BG_ZUORDNUNG it also follows the parent chain of reserving manufacturing orders to fill document
 * and customer texts; the KundenArtikelZuordnungen field is instance state rebuilt on every core
 * call.
 */
using System.Collections.Generic;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using CallaTia;
using CallaTia.Basis;
using PPS.Einrichtung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Interfaces;
using WaWi.Artikel.Lagerverwaltung;
using System;
using System.Linq;
using WaWi.Geschäftspartner;

namespace PPS.Fertigungsaufträge.ProduktionbedarfListen
{
    /// <summary>
    /// Stateful finder: the instance field KundenArtikelZuordnungen is overwritten by each call of
    /// the core method, so results of one call do not leak into the next.
    /// </summary>
    public class VerfügtArtikelFinder
    {
        /// <summary>
        /// Option bits combined into the Optionen argument, each constant a distinct bit. For
        /// example Optionen = MIT_ABRUFAUFTRÄGEN | ZUSATZ_IGNORIEREN = 0b0001010 includes call-off
        /// orders and leaves extra quantities out. This bit switches the position filter from order
        /// confirmations to offers and also makes stock loading count offers only.
        /// </summary>
        public const int ANGEBOTE_ANZEIGEN = 0b0000001;
        /// <summary>
        /// Enables the final step that resolves top-level manufacturing orders and writes document
        /// and customer texts into BgBelegBezeichner and BgKundenBezeichner.
        /// </summary>
        public const int BG_ZUORDNUNG = 0b0100000;

        /// <summary>
        /// Skips positions and stock rows whose article is flagged greyed out (Ausgegraut), instead
        /// of returning them marked.
        /// </summary>
        public const int DELEGIERTE_AUSBLENDEN = 0b0000100;

        /// <summary>
        /// Adds the call-off order confirmation type to the position filter, and keeps call-off
        /// orders in Verfügt when stock info is loaded.
        /// </summary>
        public const int MIT_ABRUFAUFTRÄGEN = 0b0001000;

        /// <summary>
        /// Keeps call-off purchase orders in Bestellt; without this bit LagerInfoLaden subtracts
        /// their planned quantities.
        /// </summary>
        public const int MIT_ABRUFBESTELLUNGEN = 0b0010000;
        /// <summary>
        /// Leaves the extra quantities of manufacturing orders and their assignments out of the
        /// in-production totals.
        /// </summary>
        public const int ZUSATZ_IGNORIEREN = 0b0000010;
        /// <summary>
        /// One entry per article ID read from the position query, each holding the distinct
        /// customer IDs seen for it. The stock query then excludes every article listed here, so
        /// articles with open positions are not added a second time from stock alone.
        /// </summary>
        private List<KundenArtikelZuordnung> KundenArtikelZuordnungen;

        #region Private Methoden

        /// <summary>
        /// Finds the entry for the article by linear search and adds the customer to it, or creates
        /// a new entry. For example the calls (5,10), (7,10), (5,11) leave two entries: article 10
        /// with customers [5,7] and article 11 with [5]. The null check keeps the method usable
        /// before the core method has initialised the list.
        /// </summary>
        private void AddKundeArtikelZuordnung(int KundenID, int ArtikelID)
        {
            if (KundenArtikelZuordnungen == null)
            {
                KundenArtikelZuordnungen = new List<KundenArtikelZuordnung>();
            }
            foreach (KundenArtikelZuordnung kav in KundenArtikelZuordnungen)
            {
                if (kav.ArtikelID == ArtikelID)
                {
                    kav.AddKundenID(KundenID);
                    return;
                }
            }
            KundenArtikelZuordnung zuordnung = new KundenArtikelZuordnung(ArtikelID);
            zuordnung.AddKundenID(KundenID);
            KundenArtikelZuordnungen.Add(zuordnung);
        }

        /// <summary>
        /// Recomputes the proposal of a single article, ignoring customer and material filters.
        /// Returns null when that article ends with no positive production quantity, because such
        /// proposals are removed from the result.
        /// </summary>
        public ProduktionsvorschlagPPS AktualisiereArtikel(PPSArtikelBedarfsAlgorithmus Alg, ZephirDate DateVon, ZephirDate DateBis, ZephirDate LieferVon, ZephirDate LieferBis, int ProduktionsartikelID, int Optionen)
        {
            // Customer, material and article objects are passed as null because IgnoreFilters=true
            // restricts both queries by ProduktionsartikelID alone.
            List<ProduktionsvorschlagPPS> pPSVorschläges = this.VerfügteMengenFindenFürPPS(Alg,null,null, null, DateVon, DateBis, LieferVon, LieferBis, Optionen, ProduktionsartikelID, null, false,true);
            if (pPSVorschläges.Count != 0)
            {
                return pPSVorschläges[0];
            }
            return null;
        }

        /// <summary>
        /// Working record for one manufacturing order. It starts with the order's open target
        /// quantity and is reduced by the quantities of its document assignments before being added
        /// to the proposal's in-production totals.
        /// </summary>
        private class AuftragsAbgleichObjekt
        {
            public WertEinheit Auftragsmenge;
            public int AuftragID;
            public int Status;
            public AuftragsAbgleichObjekt(int AuftragID, int Status, WertEinheit Menge)
            {
                this.AuftragID = AuftragID;
                this.Status = Status;
                this.Auftragsmenge = Menge;
            }
        }

        /// <summary>
        /// Customer set for one article. Abgearbeitet starts true for an empty entry and is set to
        /// false each time a customer ID that was not yet present is added.
        /// </summary>
        private class KundenArtikelZuordnung
        {
            public bool Abgearbeitet;

            public KundenArtikelZuordnung(int ArtikelID)
            {
                this.ArtikelID = ArtikelID;
                this.KundenIDs = new int[0];
                this.Abgearbeitet = true;
            }

            public int[] KundenIDs { get; private set; }

            public int ArtikelID { get; }

            /// <summary>
            /// Ignores customer IDs already present; otherwise copies the array into a new one that
            /// is one element longer. For example [3] plus 3 stays [3], and [3] plus 8 becomes
            /// [3,8].
            /// </summary>
            public void AddKundenID(int KundenID)
            {
                foreach (int id in KundenIDs)
                {
                    if (id == KundenID)
                    {
                        return;
                    }
                }
                int[] neuesArray = new int[this.KundenIDs.Length + 1];
                for (int i = 0; i < KundenIDs.Length; i++)
                {
                    neuesArray[i] = KundenIDs[i];
                }
                neuesArray[KundenIDs.Length] = KundenID;
                this.KundenIDs = neuesArray;
                this.Abgearbeitet = false;
                return;
            }
        }

        

        /// <summary>
        /// Per manufacturing order, the document labels and customer names found for it. The lists
        /// are filled row by row and may hold repeats; BaugruppenBelegZuordnungErmitteln removes
        /// the repeats when it builds the output strings.
        /// </summary>
        class Textdaten
        {
            public List<string> Belege = new List<string>();
            public List<string> Kunden = new List<string>();
        }

        /// <summary>
        /// Collects the distinct document labels and customer names of the given manufacturing
        /// orders and returns each as one comma-separated string in sorted order. Orders already in
        /// BgBelegZuordnungen come from that cache; the rest are queried in blocks and added to it,
        /// so later proposals in the same run reuse them. Docs and Pers are SortedLists used as
        /// sorted sets; their values are always 0.
        /// </summary>
        private void BaugruppenBelegZuordnungErmitteln(IList<int> Faids, SortedList<int, Textdaten> BgBelegZuordnungen, out string Belege, out string Kunden)
        {
            SortedList<string, int> Docs = new SortedList<string, int>();
            SortedList<string, int> Pers = new SortedList<string, int>();
            List<int> nichtBestandeneZuordungen = new List<int>();
            Textdaten textdaten;
            foreach (int fertigungsauftragsid in Faids)
            {
                // Cache hit: merges the stored texts without touching the database.
                if (BgBelegZuordnungen.TryGetValue(fertigungsauftragsid, out textdaten) == true)
                {
                    foreach (string beleg in textdaten.Belege)
                    {
                        if (!Docs.ContainsKey(beleg))
                        {
                            Docs.Add(beleg, 0);
                        }
                    }
                    foreach (string kunde in textdaten.Kunden)
                    {
                        if (!Pers.ContainsKey(kunde))
                        {
                            Pers.Add(kunde, 0);
                        }
                    }
                }
                else
                {
                    // Not cached yet; loaded by the block queries below.
                    nichtBestandeneZuordungen.Add(fertigungsauftragsid);
                }
            }
            if (nichtBestandeneZuordungen.Count > 0)
            {
                // Each ID is prefixed with a comma, and Substring(1) removes the first one when
                // the IN list is built.
                string queryIds = "";
                for (int ziel = 0; ziel < nichtBestandeneZuordungen.Count; ziel++)
                {
                    queryIds = queryIds + "," + nichtBestandeneZuordungen[ziel];
                    // An empty entry is added before querying, so an order without any assignment
                    // rows is cached as empty and is not queried again through the same cache.
                    if (!BgBelegZuordnungen.TryGetValue(nichtBestandeneZuordungen[ziel], out textdaten))
                    {
                        textdaten = new Textdaten();
                        BgBelegZuordnungen.Add(nichtBestandeneZuordungen[ziel], textdaten);
                    }
                    // Sends a query after every 500th ID and after the last one. For example 1200
                    // IDs give queries after indexes 499, 999 and 1199.
                    if ((ziel == nichtBestandeneZuordungen.Count - 1) || (ziel % 500 == 499))
                    {
                        using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT DISTINCT bz.feauftragid, b.belegnummer, b.belegtyp, b.alieferantenbez " +
                            "FROM feAuftragBelegZuordnung bz " +
                            "JOIN einkaufbeleg b " +
                            "ON bz.wawibelegID=b.belegid " +
                            "WHERE bz.feauftragid IN (" + queryIds.Substring(1) + ") " +
                            "ORDER BY bz.feauftragid"))
                        {
                            while (reader.Read())
                            {
                                int festungsauftragID = reader.GetInt32("feauftragid");
                                string person = reader.GetNullsafeString("alieferantenbez");
                                // The label is the translated abbreviation of the document type
                                // followed by the document number.
                                string belegeintrag = Sprachtools.TranslateVar(BelegeToolkit.BelegTypKurzzeichen((BelegTyp)reader.GetInt32("belegtyp"))) + reader.GetInt64("belegnummer");
                                // Every ID of the block already has a cache entry at this point,
                                // so each returned row lands in the cache and in the output sets.
                                if (BgBelegZuordnungen.TryGetValue(festungsauftragID, out textdaten))
                                {
                                    textdaten.Kunden.Add(person);
                                    textdaten.Belege.Add(belegeintrag);
                                    if (!Docs.ContainsKey(belegeintrag))
                                    {
                                        Docs.Add(belegeintrag, 0);
                                    }
                                    if (!Pers.ContainsKey(person))
                                    {
                                        Pers.Add(person, 0);
                                    }
                                }
                            }
                        }
                        // Starts the next block with an empty ID list.
                        queryIds = "";
                    }
                }
            }

            // Joins the sorted keys with ", " and cuts off the leading separator. For example keys
            // "A1" and "B2" give ", A1, B2", which becomes "A1, B2"; with no keys the string stays
            // empty.
            Belege = "";
            foreach (string ersatz in Docs.Keys)
            {
                Belege = Belege + ", " + ersatz;
            }
            Kunden = "";
            foreach (string ersatz in Pers.Keys)
            {
                Kunden = Kunden + ", " + ersatz;
            }
            if (Belege.Length > 2)
            {
                Belege = Belege.Substring(2);
            }
            if (Kunden.Length > 2)
            {
                Kunden = Kunden.Substring(2);
            }
        }

        /// <summary>
        /// Follows the parent links in ElternFA until it reaches an order whose parent is 0 and
        /// returns that order. For example with {12→7, 7→0}, HauptAuftragID(12) returns 7. It
        /// returns -1 as soon as an ID has no entry, so callers accept only results greater than 0.
        /// </summary>
        private int HauptAuftragID(int UAID, SortedList<int, int> ElternFA)
        {
            if (!ElternFA.ContainsKey(UAID))
            {
                return -1;
            }
            int hilf = ElternFA[UAID];
            if (hilf == 0)
            {
                return UAID;
            }
            return HauptAuftragID(hilf, ElternFA);
        }

        /// <summary>
        /// Loads stock figures for the proposals' articles in blocks of 150 IDs and adjusts them
        /// for excluded call-off types. When lagerInfoInVorschlagÜbertragen is set, it copies the
        /// figures into the proposals, scaled to the PPS unit. With any date filter set, Verfügt
        /// and Reserviert are then replaced by sums over the documents in that period. The core
        /// method calls it twice: first overwriting and copying for all proposals, then only for
        /// proposals still without LagerInfo.
        /// </summary>
        private void LagerInfoLaden(Dictionary<int, ProduktionsvorschlagPPS> HtPPSVorschläge, ZephirDate DateVon, ZephirDate DateBis, ZephirDate LieferVon, ZephirDate LieferBis, bool MitAbrufAufträgen, bool MitAbrufBestellungen, bool LagerInfoÜberschreiben, bool lagerInfoInVorschlagÜbertragen, bool NurAngebote)
        {
            List<int> artikelIDs = new List<int>();
            foreach (int id in HtPPSVorschläge.Keys)
            {
                // Without LagerInfoÜberschreiben, only proposals that still lack LagerInfo are
                // loaded. Proposals created from the stock query already carry one and are
                // skipped.
                if (LagerInfoÜberschreiben || HtPPSVorschläge[id].LagerInfo == null)
                {
                    artikelIDs.Add(id);
                }
            }

            const int blockGröße = 150;
            int anzahl = 0;
            string ids = "";
            // Any one of the four dates set counts as a period filter.
            bool zeitraumGefiltert = LieferBis != null || LieferVon != null || DateBis != null || DateVon != null;
            for (int i = 0; i < artikelIDs.Count; i++)
            {
                ids = ids + "," + artikelIDs[i];
                anzahl++;
                // Flushes after 150 collected IDs or at the last ID; anzahl and ids are reset at
                // the end of each block.
                if (anzahl == blockGröße || i == artikelIDs.Count - 1)
                {
                    // Removes the leading comma added with the first ID.
                    ids = ids.Substring(1);
                    Dictionary<int, LagerInfo> lagerInfos = WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.GetLagerInfo(ids, NurAngebote, MitAbrufAufträgen, DateVon, DateBis, LieferVon, LieferBis);
                    LagerInfo info;
                    // Runs only when at least one call-off type is excluded, and never for offers,
                    // where Verfügt and Bestellt are not corrected.
                    if ((!MitAbrufAufträgen || !MitAbrufBestellungen) && !NurAngebote)
                    {
                        string q = " SELECT lp.VariantenID, SUM(lp.fpMenge) AS menge, b.BelegTyp FROM lagerplanung lp " +
                            " JOIN einkaufbeleg b ON lp.WaWiBelegID = b.BelegID " +
                            " WHERE lp.VariantenID IN(" + ids + ") AND (b.BelegTyp = " + (int)BelegTyp.Auftrags_Abrufbestellung_PPS +
                            " OR b.BelegTyp = " + (int)BelegTyp.AbrufBestellung + ") GROUP BY lp.VariantenID, b.BelegTyp";
                        using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(q))
                        {
                            while (reader.Read())
                            {
                                if (lagerInfos.TryGetValue(reader.GetInt32("VariantenID"), out info) && info != null)
                                {
                                    if (!MitAbrufAufträgen && reader.GetInt32("BelegTyp") == (int)BelegTyp.Auftrags_Abrufbestellung_PPS)
                                    {
                                        // Takes the planned call-off order quantity out of Verfügt
                                        // when call-off orders are excluded. Call-off purchase
                                        // quantities are taken out of Bestellt in the same way.
                                        info.Verfügt -= reader.GetDecimal("menge");
                                    }
                                    if (!MitAbrufBestellungen && reader.GetInt32("BelegTyp") == (int)BelegTyp.AbrufBestellung)
                                    {
                                        info.Bestellt -= reader.GetDecimal("menge");
                                    }
                                }
                            }
                        }
                    }

                    if (lagerInfoInVorschlagÜbertragen)
                    {
                        foreach (int artikelID in lagerInfos.Keys)
                        {
                            if (HtPPSVorschläge.ContainsKey(artikelID))
                            {
                                ProduktionsvorschlagPPS vorschlag = HtPPSVorschläge[artikelID];
                                info = lagerInfos[artikelID];
                                vorschlag.LagerInfo = info;
                                // Stock figures are in stock units; FaktorLagerZuPPS scales them
                                // to the PPS unit. For example Bestand 40 with a factor of 0.5
                                // gives 20.
                                vorschlag.Bestellt = info.Bestellt * vorschlag.FaktorLagerZuPPS;
                                vorschlag.Verfügt = info.Verfügt * vorschlag.FaktorLagerZuPPS;
                                vorschlag.Reserviert = info.Reserviert * vorschlag.FaktorLagerZuPPS;
                                vorschlag.Bestand = info.Bestand * vorschlag.FaktorLagerZuPPS;
                                vorschlag.MinBestand = info.Min * vorschlag.FaktorLagerZuPPS;
                                vorschlag.MaxBestand = info.Max * vorschlag.FaktorLagerZuPPS;
                                vorschlag.NormBestand = info.Norm * vorschlag.FaktorLagerZuPPS;
                                // With a period filter the whole-stock Verfügt and Reserviert are
                                // discarded. The period query below sets them again only for
                                // articles that have rows in that period; all others keep 0.
                                if (zeitraumGefiltert)
                                {
                                    vorschlag.Verfügt = 0;
                                    vorschlag.Reserviert = 0;
                                }
                            }
                        }
                    }

                    // Sums planning type 2 into Verfuegt and type 3 into Reserviert. It counts
                    // only offers, or order confirmations plus optional call-off orders,
                    // restricted by issue date and delivery date. This block runs even when
                    // nothing is copied into the proposals, so the second call also sets these two
                    // values for the articles it loads.
                    if (zeitraumGefiltert)
                    {
                        string q = "SELECT plan.VariantenID, SUM(IF(plan.ePlanungsTyp=2,plan.fpMenge,0)) AS Verfuegt, SUM(IF(plan.ePlanungsTyp=3,plan.fpMenge,0)) AS Reserviert " +
                            "FROM lagerplanung plan " +
                            "JOIN lagerplatz platz ON plan.LagerplatzID=platz.LagerplatzID AND plan.VariantenID IN (" + ids + ") " +
                            "JOIN einkaufbeleg b ON plan.WaWiBelegID = b.BelegID AND " +
                            (NurAngebote
                                ? "b.BelegTyp = " + (int)BelegTyp.Angebot
                                : "(b.BelegTyp= " + (int)BelegTyp.Auftragsbestaetigung_PPS + (MitAbrufAufträgen ? " OR b.BelegTyp= " + (int)BelegTyp.Auftrags_Abrufbestellung_PPS : "") + ")") +
                            " JOIN bestellungartikelpositionen p ON p.BestellungArtikelPositionenID=plan.WaWiBelegPosID AND b.BelegID=p.BestellungID AND p.ArtikelID=plan.VariantenID";
                        if (DateVon != null)
                        {
                            q = q + " AND b.dateAusgang>=" + DbTools.DateToDBValue(DateVon.Datum);
                        }
                        if (DateBis != null)
                        {
                            // The upper issue date is compared up to 23:59:59, so documents issued
                            // on the last day count. Delivery dates are compared against the plain
                            // date.
                            q = q + " AND b.dateAusgang<='" + DbConnection.DateTimeToDBString(DateBis.Datum) + " 23:59:59'";
                        }
                        if (LieferVon != null)
                        {
                            q = q + " AND p.dateLieferfrist>=" + DbTools.DateToDBValue(LieferVon.Datum);
                        }
                        if (LieferBis != null)
                        {
                            q = q + " AND p.dateLieferfrist<=" + DbTools.DateToDBValue(LieferBis.Datum);
                        }
                        q = q + " GROUP BY plan.VariantenID";

                        using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(q))
                        {
                            while (reader.Read())
                            {
                                int artikelID = reader.GetInt32("VariantenID");
                                if (HtPPSVorschläge.ContainsKey(artikelID))
                                {
                                    ProduktionsvorschlagPPS vorschlag = HtPPSVorschläge[artikelID];
                                    // With offers, Verfügt keeps the value set above; only
                                    // Reserviert comes from the period query.
                                    if (!NurAngebote)
                                    {
                                        vorschlag.Verfügt = reader.GetDecimal("Verfuegt") * vorschlag.FaktorLagerZuPPS;
                                    }
                                    vorschlag.Reserviert = reader.GetDecimal("Reserviert") * vorschlag.FaktorLagerZuPPS;
                                }
                            }
                        }
                    }
                    ids = "";
                    anzahl = 0;
                }
            }

            // Gives each proposal at least an empty LagerInfo, so the net stock step in the core
            // method has figures for every proposal.
            foreach (ProduktionsvorschlagPPS vorschlag in HtPPSVorschläge.Values)
            {
                if (vorschlag.LagerInfo == null)
                {
                    vorschlag.LagerInfo = new LagerInfo();
                }
            }
        }

        /// <summary>
        /// Adds the open quantities of manufacturing orders that are not completed to each
        /// proposal's InProduktion, and those with status Eingesteuert also to
        /// InProduktionEingesteuert. Phase one reads one open quantity per order. Phase two
        /// subtracts quantities the orders have already assigned to open document positions that
        /// have no condition on the proposal. Phase three sums what is left per article.
        /// </summary>
        private void NichtReferenzierteLageraufträge(List<ProduktionsvorschlagPPS> Result, bool ZusatzIgnorieren)
        {
            // Returns early because the query below needs Result[0] for the addon and the first
            // ID.
            if (Result.Count == 0)
            {
                return;
            }
            int letzteArtikelID = 0;
            Dictionary<int, Dictionary<int, AuftragsAbgleichObjekt>> aufträgeJeArtikel = new Dictionary<int, Dictionary<int, AuftragsAbgleichObjekt>>();
            Dictionary<int, AuftragsAbgleichObjekt> aufträge;

            // The addon of the first proposal's article filters the orders of all proposals.
            // Single quotes are doubled so the value stays inside the SQL literal.
            string addon = (Result[0].Artikel.Addon ?? "").Replace("'", "''");
            // Finds orders of type 1 whose original technology belongs to any variant of the
            // article's base article, reading only top positions (no OberpositionID). Completed
            // orders are excluded by the condition appended below.
            string q = "SELECT v.VariantenID, ba.ppsEinheitID, fe.fpSollMenge AS FASollMenge, fe.fpSollMengeWE AS FASollMengeWE,fe.fpZusatzMenge AS FAZusatzMenge, fe.fpZusatzMengeWE AS FAZusatzMengeWE, fe.eStatus, fap.fpEingelagert, fap.fpEingelagertWE,fe.AuftragID AS FEAuftragID " +
                "FROM varianten v " +
                "JOIN basisartikel ba ON v.basisartikelid=ba.basisartikelid " +
                "JOIN varianten v2 ON ba.basisartikelid=v2.basisartikelid " +
                "JOIN fertigungsauftrag fe ON fe.barchiv=0 AND v2.TechnologieID=fe.OriginalTechnologieID " +
                "JOIN technologie tech ON tech.technologieid=fe.technologieid " +
                "JOIN fertigungsauftragsposition fap ON fap.barchiv=0 AND fe.AuftragID=fap.AuftragID " +
                "WHERE fe.bFertigungsauftragTyp=1 AND fap.OberpositionID IS NULL AND tech.aaddon='" + addon + "' AND v.VariantenID IN (" + Result[0].ArtikelID;
            for (int i = 1; i < Result.Count; i++)
            {
                q = q + ", " + Result[i].ArtikelID;
            }
            q = q + ") AND NOT (fe.eStatus =" + (int)FertigungsauftragStatus.Abgeschlossen + ") ORDER BY VariantenID";

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(q))
            {
                ProduktionsvorschlagPPS vorschlag = null;
                AuftragsAbgleichObjekt abgleich;
                while (reader.Read())
                {
                    int artikelID = reader.GetInt32("VariantenID");
                    // Rows are ordered by VariantenID, so the proposal is searched for only when
                    // the article changes.
                    if (letzteArtikelID != artikelID || vorschlag == null)
                    {
                        for (int i = 0; i < Result.Count; i++)
                        {
                            if (Result[i].ArtikelID == artikelID)
                            {
                                letzteArtikelID = artikelID;
                                vorschlag = Result[i];
                                break;
                            }
                        }
                    }
                    if (vorschlag == null)
                    {
                        continue;
                    }
                    // Both totals start at zero in the PPS unit of the first row. They are set
                    // even when that row is skipped below for null quantities.
                    if (vorschlag.InProduktion == null)
                    {
                        vorschlag.InProduktion = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(reader.GetInt32("ppsEinheitID")));
                    }
                    if (vorschlag.InProduktionEingesteuert == null)
                    {
                        vorschlag.InProduktionEingesteuert = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(reader.GetInt32("ppsEinheitID")));
                    }
                    // Rows with any null quantity or order ID do not contribute.
                    if (reader.IsDBNull("FEAuftragID") || reader.IsDBNull("FASollMenge") || reader.IsDBNull("FASollMengeWE") ||
                        reader.IsDBNull("FAZusatzMenge") || reader.IsDBNull("FAZusatzMengeWE") || reader.IsDBNull("fpEingelagert") || reader.IsDBNull("fpEingelagertWE"))
                    {
                        continue;
                    }
                    int auftragID = reader.GetInt32("FEAuftragID");
                    if (!aufträgeJeArtikel.TryGetValue(artikelID, out aufträge))
                    {
                        aufträge = new Dictionary<int, AuftragsAbgleichObjekt>();
                        aufträgeJeArtikel.Add(artikelID, aufträge);
                    }
                    // Only the first row of each order counts; further rows for the same order
                    // from the joins are ignored.
                    if (!aufträge.TryGetValue(auftragID, out abgleich))
                    {
                        // Open quantity = target plus extra minus stored, with the stored quantity
                        // subtracted only when its unit category matches. For example target 100,
                        // extra 10 and stored 30 give 80, or 70 with ZusatzIgnorieren.
                        WertEinheit menge = WE.GetWertEinheit(reader, "FASollMenge");
                        if (!ZusatzIgnorieren)
                        {
                            menge += WE.GetWertEinheit(reader, "FAZusatzMenge");
                        }
                        WertEinheit eingelagert = WE.GetWertEinheit(reader, "fpEingelagert");
                        if (eingelagert != null && menge.AktEinheit.Kategorie == vorschlag.InProduktion.AktEinheit.Kategorie)
                        {
                            menge -= eingelagert;
                        }
                        abgleich = new AuftragsAbgleichObjekt(auftragID, reader.GetInt32("eStatus"), menge);
                        aufträge.Add(auftragID, abgleich);
                    }
                }
            }

            // Without any collected order there is nothing to reconcile or add.
            if (aufträgeJeArtikel.Keys.Count == 0)
            {
                return;
            }

            // Reads the assignments of these orders to positions of documents that are not booked,
            // not archived, with no goods received, and not fully called off.
            q = "SELECT fabz.VariantenID, fabz.FeAuftragID, fabz.BestellungartikelpositionenID as BapID, fabz.fpMenge AS FABZSollmenge, fabz.fpMengeWE AS FABZSollmengeWE, fabz.fpMengeZusatz AS FABZZusatzmenge, fabz.fpMengeZusatzWE AS FABZZusatzmengeWE " +
                "FROM feauftragbelegzuordnung fabz " +
                "JOIN Fertigungsauftrag fa ON fa.AuftragID = fabz.feAuftragID " +
                "JOIN bestellungartikelpositionen bap on bap.BestellungartikelpositionenID = fabz.BestellungartikelpositionenID " +
                "JOIN einkaufbeleg b ON bap.BestellungID = b.BelegID " +
                "WHERE b.bVerbucht=0 AND b.bArchiv=0 AND bap.fpAbgerufeneMenge < bap.fpMenge AND bap.ArtikelID > 1 AND b.bWareErhalten=0 AND fabz.VariantenID IN (";
            // Builds the comma-separated IN list from the articles that have orders; anzahl only
            // decides whether a separator is needed.
            int anzahl = 0;
            foreach (int artikelID in aufträgeJeArtikel.Keys)
            {
                if (anzahl != 0)
                {
                    q = q + ",";
                }
                q = q + artikelID;
                anzahl++;
            }
            q = q + ") AND NOT (fa.eStatus =" + (int)FertigungsauftragStatus.Abgeschlossen + ") ORDER BY VariantenID";

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(q))
            {
                ProduktionsvorschlagPPS vorschlag = null;
                AuftragsAbgleichObjekt abgleich;
                while (reader.Read())
                {
                    bool hatPosition = !reader.IsDBNull("BapID");
                    int artikelID = reader.GetInt32("VariantenID");
                    if (letzteArtikelID != artikelID || vorschlag == null)
                    {
                        for (int i = 0; i < Result.Count; i++)
                        {
                            if (Result[i].ArtikelID == artikelID)
                            {
                                letzteArtikelID = artikelID;
                                vorschlag = Result[i];
                                break;
                            }
                        }
                    }
                    // Skips rows whose article has no proposal or no collected order.
                    if (vorschlag == null || !aufträgeJeArtikel.TryGetValue(artikelID, out aufträge))
                    {
                        continue;
                    }
                    int auftragID = reader.GetNullsafeInt("FeAuftragID", 0);
                    // Only assignments of orders collected in phase one and linked to an actual
                    // position reduce a quantity.
                    if (!aufträge.TryGetValue(auftragID, out abgleich) || !hatPosition)
                    {
                        continue;
                    }
                    int bapID = reader.GetInt32("BapID");
                    // An assignment to a position that already has a condition on this proposal is
                    // not subtracted, so its quantity stays in the order's open quantity.
                    if (vorschlag.ArtikelBestandsbedingungen.Any(bedingung => bedingung.BestellungArtikelPositionenID == bapID))
                    {
                        continue;
                    }
                    // Reduces the order's open quantity by the assigned target and extra quantity.
                    // For example 80 open minus 50 target minus 5 extra leaves 25, or 30 with
                    // ZusatzIgnorieren.
                    WertEinheit sollmenge = WE.GetWertEinheit(reader, "FABZSollmenge");
                    if (sollmenge != null)
                    {
                        abgleich.Auftragsmenge -= sollmenge;
                    }
                    if (!ZusatzIgnorieren)
                    {
                        WertEinheit zusatzmenge = WE.GetWertEinheit(reader, "FABZZusatzmenge");
                        if (zusatzmenge != null)
                        {
                            abgleich.Auftragsmenge -= zusatzmenge;
                        }
                    }
                }
            }

            foreach (ProduktionsvorschlagPPS vorschlag in Result)
            {
                if (!aufträgeJeArtikel.TryGetValue(vorschlag.ArtikelID, out aufträge))
                {
                    continue;
                }
                foreach (AuftragsAbgleichObjekt abgleich in aufträge.Values)
                {
                    // Orders whose quantity has a different unit category than the proposal's
                    // total are not added.
                    if (abgleich.Auftragsmenge.AktEinheit.Kategorie != vorschlag.InProduktion.AktEinheit.Kategorie)
                    {
                        continue;
                    }
                    vorschlag.InProduktion += abgleich.Auftragsmenge;
                    // Orders in status Eingesteuert also count toward InProduktionEingesteuert.
                    if (abgleich.Status == (int)FertigungsauftragStatus.Eingesteuert && abgleich.Auftragsmenge.AktEinheit.Kategorie == vorschlag.InProduktion.AktEinheit.Kategorie)
                    {
                        vorschlag.InProduktionEingesteuert += abgleich.Auftragsmenge;
                    }
                }
            }
        }

        /// <summary>
        /// Public entry for list views. It runs the core with IgnoreFilters=false and no single
        /// article ID, so the customer, material, article and article-list filters apply.
        /// </summary>
        public List<ProduktionsvorschlagPPS> VerfügteMengenFindenFürPPS(PPSArtikelBedarfsAlgorithmus Alg, Geschäftspartner Kunde, Variante Material, Variante Produktionsartikel, ZephirDate DateVon, ZephirDate DateBis, ZephirDate LieferVon, ZephirDate LieferBis, int Optionen, bool OptMatAusblenden, IList<int> ProduktionsartikelIDs)
        {
            return VerfügteMengenFindenFürPPS(Alg, Kunde, Material, Produktionsartikel, DateVon, DateBis, LieferVon, LieferBis, Optionen, 0, ProduktionsartikelIDs, OptMatAusblenden,false);
        }
        /// <summary>
        /// Core calculation; returns only proposals whose production quantity is above zero. Option
        /// bits come from Optionen, and IgnoreFilters=true narrows the work to ProduktionsartikelID
        /// regardless of the other filters.
        /// </summary>
        private List<ProduktionsvorschlagPPS> VerfügteMengenFindenFürPPS(PPSArtikelBedarfsAlgorithmus Alg, Geschäftspartner Kunde, Variante Material, Variante Produktionsartikel, ZephirDate DateVon, ZephirDate DateBis, ZephirDate LieferVon, ZephirDate LieferBis, int Optionen, int ProduktionsartikelID, IList<int> ProduktionsartikelIDs, bool OptMatAusblenden,bool IgnoreFilters)
        {
            bool OptBgZuordnung = (Optionen & BG_ZUORDNUNG) == BG_ZUORDNUNG;
            bool OptAngObAnzeigen = ((Optionen & ANGEBOTE_ANZEIGEN) == ANGEBOTE_ANZEIGEN);
            bool OptZusIgn = ((Optionen & ZUSATZ_IGNORIEREN) == ZUSATZ_IGNORIEREN);
            bool OptMitAbrufAufträgen = ((Optionen & MIT_ABRUFAUFTRÄGEN) == MIT_ABRUFAUFTRÄGEN);
            bool OptMitAbrufBestellungen = ((Optionen & MIT_ABRUFBESTELLUNGEN) == MIT_ABRUFBESTELLUNGEN);
            bool OptDelAusblenden = ((Optionen & DELEGIERTE_AUSBLENDEN) == DELEGIERTE_AUSBLENDEN);
            // Set to true here, so the greyed-out flag column and the joins that supply it are
            // always part of the queries.
            bool OptR95 = true;
            // Setting used when an article has no mapping row: if it is false, such articles are
            // marked greyed out.
            bool BedarfInFllAnzeigen = PPSEinrichtung.GetEinrichtung().BedarfInProduktionsliste;

            Dictionary<int, ProduktionsvorschlagPPS> HtPPSVorschläge = new Dictionary<int, ProduktionsvorschlagPPS>();
            // Reset on each call, so the exclusion list in the stock query reflects only the
            // positions read in this call.
            KundenArtikelZuordnungen = new List<KundenArtikelZuordnung>();
            // Parent links of manufacturing orders and cached document texts, shared by all
            // proposals in the BG_ZUORDNUNG step so orders are not queried twice.
            SortedList<int, int> ElternFA = new SortedList<int, int>();
            SortedList<int, Textdaten> BgBelegZuordnungen = new SortedList<int, Textdaten>();

            // Builds ((chosen document types AND not an extra position) OR (purchase order AND
            // group position)). Any article restriction is appended after the closing parenthesis,
            // so it applies to both branches.
            StringBuilder Belege = new StringBuilder("((");
            if (!OptAngObAnzeigen)
            {
                if (!OptMitAbrufAufträgen)
                {
                    Belege.AppendFormat("b.Belegtyp={0}", (int)BelegTyp.Auftragsbestaetigung_PPS);
                }
                else
                {
                    Belege.AppendFormat("b.Belegtyp IN({0},{1})", (int)BelegTyp.Auftragsbestaetigung_PPS, (int)BelegTyp.Auftrags_Abrufbestellung_PPS);
                }
            }
            else
            {
                Belege.AppendFormat("b.Belegtyp={0}", (int)BelegTyp.Angebot);
                
            }
            Belege.AppendFormat(" AND p.ePositionsTyp<>{0})", (int)PositionsTyp.Zusatzposition);

            Belege.AppendFormat(" OR (b.belegtyp={0} AND p.ePositionsTyp={1}))", (int)BelegTyp.Bestellung, (int)PositionsTyp.Konzernposition);

            // IgnoreFilters takes precedence, then a single article, then the ID list. An empty
            // list adds no restriction.
            if (IgnoreFilters)
            {
                Belege.AppendFormat(" AND p.ArtikelID={0}", ProduktionsartikelID);
            } else if (Produktionsartikel != null)
            {
                Belege.AppendFormat(" AND p.ArtikelID={0}", Produktionsartikel.ID);
            }
            else if (ProduktionsartikelIDs != null)
            {
                if (ProduktionsartikelIDs.Count > 0)
                {
                    Belege.Append(" AND p.ArtikelID IN(");
                    for (int id = 0; id < ProduktionsartikelIDs.Count; id++)
                    {
                        Belege.AppendFormat("{0},", ProduktionsartikelIDs[id]);
                    }
                    // Replaces the trailing comma with the closing parenthesis. For example IDs 4
                    // and 9 give " AND p.ArtikelID IN(4,9)".
                    Belege[Belege.Length - 1] = ')';
                }
            }
            // One row per position (see GROUP BY). fpSollMenge is the sum of all order assignments
            // to that position and is null when there is none.
            string q1 = "SELECT SUM(bz.fpMenge) AS fpSollMenge,bz.fpMengeWE AS fpSollMengeWE, b.belegID,b.BelegNummer,b.chance,b.belegtyp AS belegtyp,b.GeschaeftspartnerID AS KundenID, v.VariantenID AS ArtikelID," +
                        "k.Nummer AS KundenNummer,k.aFirm1 AS KundenBezeichnung, ba.fpFaktorVKzuPPS,ba.ppsEinheitID,p.LagerplatzID,p.dateLieferfrist AS lieferfrist,p.dateFaellig2 AS lieferfrist2, p.bfix as Fix,b.dateAusgang,p.bestellungartikelpositionenID as BAPID," +
                        "eka.fpfaktorekzuvk AS a_EK2VK, eka.bFaktorVkZuEk AS a_bFaktorVkZuEk, v.aArtikelnummer AS Artikelnummer,p.aZeichnungsNummer as ZeichnungsNummer, p.aVersion AS VersionsNummer, v.aBez AS Bezeichnung1,p.aBez2 AS Bezeichnung2, p.aBez1 AS p_Bez1, " +
                        "ekl.fpfaktorekzuvk AS l_EK2VK, ekl.bFaktorVkZuEk AS l_bFaktorVkZuEk, p.fpMenge,p.fpAbgerufeneMenge,p.ePositionsTyp AS PositionsTyp, bz.FeAuftragID ";

            q1 = q1 + (OptR95 ? ",zu.bPPSArtikelInProduktionsliste " : "");
            q1 = q1 +
                " FROM einkaufbeleg b " +
                " JOIN bestellungartikelpositionen p ON p.BestellungID=b.BelegID AND b.bVerbucht=0 AND b.bArchiv=0 AND b.bWareErhalten=0 " +
                " AND p.fpAbgerufeneMenge < p.fpMenge AND p.ArtikelID > 1 " +
                " JOIN varianten v ON v.VariantenID=p.ArtikelID " +
                (CallaTia.Lizenzen.GetLicenseCount((LizenzTyp)17003831) != 0 ? "" : "AND v.aaddon = ''") +
                " JOIN basisartikel ba ON v.BasisartikelID=ba.BasisArtikelID AND ba.eArtikelTyp=" + (int)ArtikelTyp.Produktionsartikel +
                " LEFT JOIN feauftragbelegzuordnung bz ON bz.bestellungartikelpositionenID=p.bestellungartikelpositionenID AND bz.VariantenID=p.ArtikelID " +
                " LEFT JOIN lieferantenartikelstamm l ON l.lieferantenartikelstammid=p.lieferantenartikelstammid " +
                " LEFT JOIN einkauffaktor ekl ON ekl.EKFaktorID=l.EKFaktorID " +
                " LEFT JOIN einkauffaktor eka ON eka.EKFaktorID=ba.EKFaktorID " +
                " LEFT JOIN kunden k ON k.KundenID=b.GeschaeftspartnerID ";
            // The mapping row is looked up through the addon-free variant of the same base
            // article, so all variants share its greyed-out flag.
            if (OptR95)
            {
                q1 = q1 + "LEFT JOIN varianten v1 ON ba.basisartikelid=v1.basisartikelid AND v1.aAddon = '' ";
                q1 = q1 + "LEFT JOIN produktionsartikelzuordnung zu ON zu.VariantenID=v1.VariantenID ";
            }
            if (OptAngObAnzeigen)
            {
                q1 = q1 + "LEFT JOIN bestellungartikelpositionen au_pos ON au_pos.vorgaengerartikelpositionenID = p.bestellungartikelpositionenID ";
            }
            q1 = q1 +
                 "WHERE " + ((Belege.Length == 0) ? " 1=1" : Belege.ToString());

            // Keeps articles whose technology is a parent technology of a position using the
            // material. With OptMatAusblenden, only positions where eOptionalSelected=0 count.
            if (Material != null && IgnoreFilters == false)
            {
                q1 = q1 + " AND v.TechnologieID IN (SELECT DISTINCT OberTechnologieID FROM techposmatzuordnung WHERE VariantenID=" + Material.ID;
                q1 = q1 + (OptMatAusblenden ? " AND eOptionalSelected=0)" : ")");
            }

            if (Kunde != null && IgnoreFilters == false)
            {
                q1 = q1 + " AND b.GeschaeftspartnerID=" + Kunde.ID;
            }

            // The date filters are the same ones LagerInfoLaden applies later, so positions and
            // period stock figures cover the same range.
            if (DateVon != null)
            {
                q1 = q1 + " AND b.dateAusgang>=" + DbTools.DateToDBValue(DateVon.Datum);
            }
            if (DateBis != null)
            {
                q1 = q1 + " AND b.dateAusgang<='" + DbConnection.DateTimeToDBString(DateBis.Datum) + " 23:59:59'";
            }

            if (LieferVon != null)
            {
                q1 = q1 + " AND p.dateLieferfrist>=" + DbTools.DateToDBValue(LieferVon.Datum);
            }
            if (LieferBis != null)
            {
                q1 = q1 + " AND p.dateLieferfrist<=" + DbTools.DateToDBValue(LieferBis.Datum);
            }

            // Positions arrive by delivery date, then position ID. The conditions are added in
            // this order, which decides how the final distribution fills them.
            q1 = q1 + " GROUP BY p.bestellungArtikelPositionenID ORDER BY p.dateLieferfrist, p.BestellungArtikelPositionenID";

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(q1))
            {
                while (reader.Read())
                {
                    bool Ausgegraut = false;
                    if (OptR95)
                    {
                        // Without a mapping row the article is greyed out when the setting is off;
                        // with a row, when its flag is 0.
                        Ausgegraut = reader.IsDBNull("bPPSArtikelInProduktionsliste") ? !BedarfInFllAnzeigen : (reader.GetInt16("bPPSArtikelInProduktionsliste") == 0);
                    }
                    if (Ausgegraut && OptDelAusblenden)
                    {
                        continue;
                    }

                    BelegTyp belegtyp = (BelegTyp)reader.GetInt32("Belegtyp");
                    decimal PPSFaktor = reader.GetDecimal("fpFaktorVKzuPPS");
                    // A zero VK-to-PPS factor is treated as 1, so quantities are never scaled to
                    // zero.
                    if (PPSFaktor == 0)
                    {
                        PPSFaktor = 1;
                    }
                    decimal faktor = 1;
                    bool LJFaktorVkZuEk = !reader.IsDBNull("l_bFaktorVkZuEk") && reader.GetBoolean("l_bFaktorVkZuEk");
                    bool AJFaktorVkZuEk = !reader.IsDBNull("a_bFaktorVkZuEk") && reader.GetBoolean("a_bFaktorVkZuEk");
                    if (reader.IsDBNull("l_EK2VK"))
                    {
                        decimal l2vk = 1;
                        if (reader.GetNullsafeDecimal("a_EK2VK") != 0)
                        {
                            l2vk = reader.GetNullsafeDecimal("a_EK2VK");
                        }
                        if (BelegTypen.IstEinkaufbeleg(belegtyp))
                        {
                            faktor = (AJFaktorVkZuEk ? 1 / l2vk : l2vk) * PPSFaktor;
                        }
                    }
                    else
                    {
                        decimal l2vk = 1;
                        if (reader.GetDecimal("l_EK2VK") != 0)
                        {
                            l2vk = reader.GetDecimal("l_EK2VK");
                        }
                        faktor = (LJFaktorVkZuEk ? 1 / l2vk : l2vk) * PPSFaktor;
                    }
                    int artikelID = reader.GetNullsafeInt("ArtikelID", 0);
                    WertEinheit LieferfristMenge = null;
                    // Position quantities are converted to the PPS unit with PPSFaktor. For
                    // example 12 with a factor of 2 gives 24.
                    WertEinheit ProduktionsMenge = new WertEinheit(reader.GetDecimal("fpMenge") * PPSFaktor, EinheitenTabelle.GetEinheitByID(reader.GetInt32("ppsEinheitID")));
                    int bapID = reader.GetNullsafeInt("BAPID", 0);
                    int KundenID = reader.GetNullsafeInt("KundenID", 0);
                    // Records the customer for the article; this also puts the article on the
                    // exclusion list of the stock query.
                    this.AddKundeArtikelZuordnung(KundenID, artikelID);

                    if (!reader.IsDBNull("fpSollMenge"))
                    {
                        LieferfristMenge = new WertEinheit(reader.GetDecimal("fpSollMenge") * PPSFaktor, EinheitenTabelle.GetEinheitByID(reader.GetInt32("ppsEinheitID")));
                    }


                    WertEinheit Abgerufen = new WertEinheit(reader.GetDecimal("fpAbgerufeneMenge") * PPSFaktor, EinheitenTabelle.GetEinheitByID(reader.GetInt32("ppsEinheitID")));
                    // For a valid article ID an existing proposal is reused, so all positions of
                    // one article end up in one proposal.
                    ProduktionsvorschlagPPS vorschlag = DatensatzToolkit.IsValidID(artikelID) && HtPPSVorschläge.ContainsKey(artikelID) ? HtPPSVorschläge[artikelID] : null;
                    if (vorschlag == null)
                    {
                        vorschlag = new ProduktionsvorschlagPPS(false);
                        vorschlag.SetArtikelEinheit(EinheitenTabelle.GetEinheitByID(reader.GetInt32("ppsEinheitID")), PPSFaktor);
                        vorschlag.Artikelnummer = reader.GetString("Artikelnummer");
                        vorschlag.Zeichnungsnummer = reader.GetString("ZeichnungsNummer");
                        vorschlag.Versionsnummer = reader.GetString("VersionsNummer");
                        vorschlag.Bez1 = reader.GetString("Bezeichnung1");
                        vorschlag.Bez2 = reader.GetString("Bezeichnung2");
                        vorschlag.Ausgegraut = Ausgegraut;
                        vorschlag.PPSArtikelBedarfsAlgorithmus = Alg;
                        vorschlag.ArtikelID = artikelID;
                        int lagerplatzID = reader.GetNullsafeInt("LagerplatzID", 0);
                        // The storage place comes from the position; without a valid ID the
                        // default store from the storage settings is used.
                        vorschlag.Lager = DatensatzToolkit.IsValidID(lagerplatzID) ? LagerManager.GetLagerPlatz(lagerplatzID) : LagerEinrichtung.GetEinrichtung().Standardlager;
                        HtPPSVorschläge.Add(artikelID, vorschlag);
                    }

                    ArtikelBestandsbedingung Bedingung = null;
                    int BelegID = reader.GetInt32("BelegID");
                    ArtikelBestandsbedingung vorhandeneBedingung = null;
                    // A condition for the same document and position already on the proposal is
                    // extended instead of adding a second one.
                    foreach (ArtikelBestandsbedingung bedingung in vorschlag.ArtikelBestandsbedingungen)
                    {
                        if (bedingung.BelegID == BelegID && bedingung.BestellungArtikelPositionenID == bapID)
                        {
                            vorhandeneBedingung = bedingung;
                            break;
                        }
                    }
                    ZephirDate LF2 = null;
                    // The second due date is read only for offers and inquiries and stays null
                    // otherwise.
                    if (belegtyp == BelegTyp.Angebot || belegtyp == BelegTyp.Anfrage)
                    {
                        LF2 = reader.GetZephirDate("Lieferfrist2");
                    }
                    // Without assigned order quantity, the open part is the position quantity
                    // minus the called-off quantity. For example 24 − 6 gives 18.
                    if (LieferfristMenge == null)
                    {
                        if (vorhandeneBedingung == null)
                        {
                            Bedingung = new ArtikelBestandsbedingung(reader.GetNullsafeInt("KundenID", 0), reader.GetNullsafeInt("KundenNummer", 0), reader.GetString("KundenBezeichnung"),
                                  artikelID, ProduktionsMenge - Abgerufen, reader.GetZephirDate("dateAusgang"), reader.GetZephirDate("Lieferfrist"), LF2,
                                  reader.GetBoolean("Fix"), BelegID, reader.GetInt64("BelegNummer"), belegtyp, reader.GetInt32("BAPID"), reader.GetString("p_Bez1"));

                        }
                        else
                        {
                            vorhandeneBedingung.ProduktionMenge += ProduktionsMenge - Abgerufen;
                            vorhandeneBedingung.Restmenge += ProduktionsMenge - Abgerufen;
                        }
                    }
                    else
                    {
                        WertEinheit res = null;
                        try
                        {
                            // With assigned order quantity, that quantity is also subtracted, and
                            // the called-off quantity only when it exceeds the assignment. For
                            // example 24 with 10 assigned and 4 called off gives 14; with 12
                            // called off it gives 24 − 10 − 12 = 2. An exception from the unit
                            // arithmetic leaves res null.
                            res = Abgerufen > LieferfristMenge ? ProduktionsMenge - LieferfristMenge - Abgerufen : ProduktionsMenge - LieferfristMenge;
                        }
                        catch { }
                        if (vorhandeneBedingung == null)
                        {
                            Bedingung = new ArtikelBestandsbedingung(reader.GetNullsafeInt("kundenID", 0), reader.GetNullsafeInt("KundenNummer", 0), reader.GetString("KundenBezeichnung"),
                                artikelID, res, reader.GetZephirDate("dateAusgang"), reader.GetZephirDate("lieferfrist"),
                                LF2, reader.GetBoolean("Fix"), BelegID, reader.GetInt64("BelegNummer"), belegtyp, reader.GetInt32("BAPID"), reader.GetString("p_Bez1"));
                        }
                        else
                        {
                            vorhandeneBedingung.ProduktionMenge += res;
                            vorhandeneBedingung.Restmenge += res;
                        }
                    }
                    // The chance percentage is set only on newly created conditions when offers
                    // are shown.
                    if (OptAngObAnzeigen && Bedingung != null)
                    {
                        Bedingung.Chance = reader.GetNullsafeInt("chance", 0);
                    }
                    // Only order confirmations, call-off orders and offers get a condition.
                    // Purchase group positions still create the proposal and the customer entry.
                    if (reader.GetInt32("belegtyp") == (int)BelegTyp.Auftragsbestaetigung_PPS ||
                        reader.GetInt32("belegtyp") == (int)BelegTyp.Auftrags_Abrufbestellung_PPS ||
                        reader.GetInt32("belegtyp") == (int)BelegTyp.Angebot)
                    {
                        if (Bedingung != null)
                        {
                            vorschlag.ArtikelBestandsbedingungen.Add(Bedingung);
                        }
                    }
                }
            }
            // First stock pass: overwrites and copies the stock figures into every proposal built
            // from positions.
            LagerInfoLaden(HtPPSVorschläge, DateVon, DateBis, LieferVon, LieferBis, OptMitAbrufAufträgen, OptMitAbrufBestellungen, true, true, OptAngObAnzeigen);

            //Nicht zusätzlich verwalteter Bedarf bilden
            if (Alg != PPSArtikelBedarfsAlgorithmus.NurNachAufträgen)
            {
                // Stock-based demand is skipped for offers and when a customer filter is set,
                // because it has no customer.
                if (!OptAngObAnzeigen && Kunde == null)
                {
                    string q2 = "SELECT ArtikelID, Artikelnummer, ZeichnungsNummer, VersionsNummer, Bezeichnung1, Bezeichnung2, Minbestand, Reserviert, Maxbestand, Normbestand, Bestand, Bestellt, Verfuegt, LagerplatzID, fpFaktorVKzuPPS, ppsEinheitID";
                    if (OptR95)
                    {
                        q2 = q2 + ", bPPSArtikelInProduktionsliste";
                    }
                    // The inner query sums stock per variant over places of normal, goods-in and
                    // goods-out areas whose area and location are not locked.
                    q2 = q2 +
                    " FROM (" +
                    " SELECT v.VariantenID AS ArtikelID, v.aArtikelnummer AS Artikelnummer, ba.aZeichnungsnummer AS ZeichnungsNummer, ba.aVersion AS VersionsNummer, v.aBez AS Bezeichnung1, v.aBeschr AS Bezeichnung2, " +
                    " SUM(lv.fpMinbestand) AS Minbestand, SUM(IFNULL(lv.fpReserviert,0)) AS Reserviert, SUM(lv.fpMaxbestand) AS Maxbestand, SUM(lv.fpNormbestand) AS Normbestand, " +
                    " SUM(lv.fpBestand) AS Bestand, SUM(lv.fpBestellt) AS Bestellt, SUM(lv.fpVerfuegt) AS Verfuegt, ba.fpFaktorVKzuPPS, ba.ppsEinheitID, v.DefaultLagerplatzID AS LagerplatzID";
                    if (OptR95)
                    {
                        q2 = q2 + ", zu.bPPSArtikelInProduktionsliste ";
                    }
                    q2 = q2 +
                    " FROM basisartikel ba " +
                    " JOIN varianten v " +
                    " ON ba.BasisArtikelID=v.BasisArtikelID AND v.VariantenID > 1 " +
                    " JOIN lagervariante lv " +
                    " ON v.VariantenID=lv.VariantenID " +
                    " JOIN lagerplatz lp " +
                    " ON lp.LagerplatzID=lv.LagerplatzID " +
                    " JOIN lagerbereich lb " +
                    " ON lb.LagerbereichID=lp.LagerbereichID " +
                    " JOIN lagerort lo " +
                    " ON lo.LagerortID=lb.LagerortID";
                    if (OptR95)
                    {
                        q2 = q2 + " LEFT JOIN produktionsartikelzuordnung zu ON zu.VariantenID=v.VariantenID ";
                    }
                    q2 = q2 +
                    " WHERE lb.bBereichsperre=0 AND lo.bLagerSperre=0 " +
                    " AND ba.eArtikelTyp=" + (int)ArtikelTyp.Produktionsartikel + " AND lb.eTyp IN (" + LagerTyp.Normal.ID + "," + LagerTyp.Wareneingangslager.ID + "," + LagerTyp.Warenausgangslager.ID + ")";
                    if (IgnoreFilters == false)
                    {

                        if (Produktionsartikel != null)
                        {
                            q2 = q2 + " AND v.VariantenID = " + Produktionsartikel.ID + " ";
                        }
                        if (ProduktionsartikelIDs != null && ProduktionsartikelIDs.Count > 0)
                        {
                            q2 = q2 + " AND v.VariantenID IN (" + ProduktionsartikelIDs[0];
                            for (int i = 1; i < ProduktionsartikelIDs.Count; i++)
                            {
                                q2 = q2 + ", " + ProduktionsartikelIDs[i];
                            }
                            q2 = q2 + ") ";
                        }

                        if (Material != null)
                        {
                            q2 = q2 + " AND v.TechnologieID IN (SELECT DISTINCT OberTechnologieID FROM techposmatzuordnung WHERE VariantenID=" + Material.ID;
                            if (OptMatAusblenden)
                            {
                                q2 = q2 + " AND eOptionalSelected=0)";
                            }
                            else
                            {
                                q2 = q2 + ")";
                            }
                        }
                        // Leaves out every article already read from positions, so each article
                        // has at most one proposal.
                        foreach (KundenArtikelZuordnung kav in KundenArtikelZuordnungen)
                        {
                            q2 = q2 + " AND v.VariantenID<>" + kav.ArtikelID;
                        }
                    }
                    else
                    {
                        q2 = q2 + " AND v.VariantenID = " + ProduktionsartikelID;
                    }
                    // Outer threshold by algorithm: NullBestand keeps articles with Bestand −
                    // Reserviert < 0, and MinBestand those below Minbestand. Any other algorithm
                    // keeps those below Minbestand or Normbestand. For example Bestand 10,
                    // Reserviert 4, Min 5 and Norm 8 give 6: kept only by the last rule.
                    q2 = q2 +
                    " GROUP BY v.VariantenID) AS table1 WHERE (((Bestand - Reserviert) < ";
                    if (Alg == PPSArtikelBedarfsAlgorithmus.NullBestand)
                    {
                        q2 = q2 + "0))";
                    }
                    else if (Alg == PPSArtikelBedarfsAlgorithmus.MinBestand)
                    {
                        q2 = q2 + "Minbestand))";
                    }
                    else
                    {
                        q2 = q2 + "Minbestand) OR ((Bestand-Reserviert) < Normbestand))";
                    }


                    using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(q2))
                    {
                        while (reader.Read())
                        {
                            bool ausgegraut = false;
                            if (OptR95)
                            {
                                ausgegraut = reader.IsDBNull("bPPSArtikelInProduktionsliste") ? !BedarfInFllAnzeigen : (reader.GetInt16("bPPSArtikelInProduktionsliste") == 0);
                            }
                            if (ausgegraut && OptDelAusblenden)
                            {
                                continue;
                            }

                            int artikelID = reader.GetNullsafeInt("ArtikelID", 0);
                            // Articles already holding a proposal are not replaced.
                            if (DatensatzToolkit.IsValidID(artikelID) && !HtPPSVorschläge.ContainsKey(artikelID))
                            {
                                ProduktionsvorschlagPPS vorschlag = new ProduktionsvorschlagPPS(false);
                                try
                                {
                                    decimal faktor = reader.GetDecimal("fpFaktorVKzuPPS");
                                    vorschlag.SetArtikelEinheit(EinheitenTabelle.GetEinheitByID(reader.GetInt32("ppsEinheitID")), faktor);
                                    vorschlag.ArtikelID = artikelID;
                                    vorschlag.Artikelnummer = reader.GetString("Artikelnummer");
                                    vorschlag.Zeichnungsnummer = reader.GetString("ZeichnungsNummer");
                                    vorschlag.Versionsnummer = reader.GetString("VersionsNummer");
                                    vorschlag.Bez1 = reader.GetString("Bezeichnung1");
                                    vorschlag.Bez2 = reader.GetString("Bezeichnung2");
                                    // Stock-only proposals start with no demand, so Verfügt and
                                    // Reserviert are zero. The other figures are scaled with the
                                    // base article's VK-to-PPS factor.
                                    vorschlag.Verfügt = new decimal(0);
                                    vorschlag.MinBestand = reader.GetDecimal("Minbestand") * faktor;
                                    vorschlag.MaxBestand = reader.GetDecimal("Maxbestand") * faktor;
                                    vorschlag.Bestand = reader.GetDecimal("Bestand") * faktor;
                                    vorschlag.Bestellt = reader.GetDecimal("Bestellt") * faktor;
                                    vorschlag.NormBestand = reader.GetDecimal("Normbestand") * faktor;
                                    vorschlag.Reserviert = new decimal(0);
                                    vorschlag.Ausgegraut = ausgegraut;
                                    // LagerInfo keeps the unscaled stock figures, which makes the
                                    // second LagerInfoLaden pass skip these proposals.
                                    vorschlag.LagerInfo = new LagerInfo()
                                    {
                                        Bestand = reader.GetDecimal("Bestand"),
                                        Bestellt = reader.GetDecimal("Bestellt"),
                                        Verfügt = reader.GetDecimal("Verfuegt"),
                                        Min = reader.GetDecimal("Minbestand"),
                                        Max = reader.GetDecimal("Maxbestand"),
                                        Norm = reader.GetDecimal("Normbestand"),
                                        Reserviert = reader.GetDecimal("Reserviert")
                                    };
                                    if (!reader.IsDBNull("LagerplatzID"))
                                    {
                                        int platzID = reader.GetNullsafeInt("LagerplatzID", 0);
                                        if (DatensatzToolkit.IsValidID(platzID))
                                        {
                                            vorschlag.Lager = LagerManager.GetLagerPlatz(platzID);
                                        }
                                    }
                                    else
                                    {
                                        vorschlag.Lager = LagerEinrichtung.GetEinrichtung().Standardlager;
                                    }
                                    // Zero-quantity condition without document or customer, giving
                                    // the proposal one condition to carry the stock-based quantity
                                    // in the final distribution.
                                    ArtikelBestandsbedingung Bedingung = new ArtikelBestandsbedingung(0, 0, null, artikelID, new WertEinheit(0, vorschlag.PPSEinheit), null, null, null, false, 0, 0, BelegTyp.Auftragsbestaetigung_PPS, 0, null);
                                    vorschlag.PPSArtikelBedarfsAlgorithmus = Alg;
                                    vorschlag.ArtikelBestandsbedingungen.Add(Bedingung);
                                    HtPPSVorschläge.Add(artikelID, vorschlag);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }

            // Second stock pass: loads only proposals still without LagerInfo and does not copy
            // the figures. The period block inside can still set Verfügt and Reserviert.
            LagerInfoLaden(HtPPSVorschläge, DateVon, DateBis, LieferVon, LieferBis, OptMitAbrufAufträgen, OptMitAbrufBestellungen, false, false, OptAngObAnzeigen);

            List<ProduktionsvorschlagPPS> Result = HtPPSVorschläge.Values.ToList();

            // Einheiten anpassen
            foreach (ProduktionsvorschlagPPS vorschlag in Result)
            {
                Einheit ppsEinheit = vorschlag.PPSEinheit;
                LagerInfo LagerInfo = null;
                if (vorschlag.LagerInfo != null)
                {
                    LagerInfo = vorschlag.LagerInfo;
                }
                if (LagerInfo != null)
                {

                    // Net stock = Bestand + Bestellt, reduced by the larger of Norm and Min for
                    // NormBestand or by Min for MinBestand, then converted to the PPS unit. For
                    // example Bestand 20, Bestellt 10, Norm 15 and Min 8 give 15 for NormBestand,
                    // 22 for MinBestand and 30 otherwise.
                    decimal abzudeckendeMenge = (LagerInfo.Bestand + LagerInfo.Bestellt);
                    if (Alg == PPSArtikelBedarfsAlgorithmus.NormBestand)
                    {
                        abzudeckendeMenge = abzudeckendeMenge - Math.Max(LagerInfo.Norm, LagerInfo.Min);
                    }
                    if (Alg == PPSArtikelBedarfsAlgorithmus.MinBestand)
                    {
                        abzudeckendeMenge = abzudeckendeMenge - LagerInfo.Min;
                    }
                    vorschlag.NettoBestand = new WertEinheit(vorschlag.VkEinheitZuPpsEinheit(abzudeckendeMenge), ppsEinheit);
                }
            }

            // Lageraufträge ohne Bedingung finden
            NichtReferenzierteLageraufträge(Result, OptZusIgn);



            // Aufräumen
            for (int i = Result.Count - 1; i >= 0; i--)
            {
                ProduktionsvorschlagPPS vorschlag = Result[i];
                if (vorschlag.InProduktion == null)
                {
                    // Proposals without any matching manufacturing order get zero totals, so the
                    // subtraction below has values.
                    vorschlag.InProduktion = new WertEinheit(0, vorschlag.PPSEinheit);
                }
                if (vorschlag.InProduktionEingesteuert == null)
                {
                    vorschlag.InProduktionEingesteuert = new WertEinheit(0, vorschlag.PPSEinheit);
                }
                // Production quantity = Verfügt + Reserviert − InProduktion − NettoBestand. For
                // example 50 + 10 − 20 − 15 gives 25; at zero or below the proposal leaves the
                // result, but its conditions are still adjusted.
                vorschlag.ProduktionMenge = new WertEinheit(vorschlag.Verfügt + vorschlag.Reserviert, vorschlag.PPSEinheit) - vorschlag.InProduktion - vorschlag.NettoBestand;
                if (vorschlag.ProduktionMenge.Wert <= 0)
                {
                    Result.RemoveAt(i);
                }

                WertEinheit summedAMT;
                WertEinheit remainder;

                // Adds up the open quantities of all conditions. Any part of the production
                // quantity they do not cover becomes an extra condition without document. For
                // example 25 against conditions 10 and 8 adds one of 7.
                summedAMT = new WertEinheit(0, vorschlag.ProduktionMenge.AktEinheit);

                foreach (ArtikelBestandsbedingung bedingung in vorschlag.ArtikelBestandsbedingungen)
                {
                    if (bedingung.Restmenge != null)
                    {
                        summedAMT += bedingung.Restmenge;
                    }
                }
                remainder = vorschlag.ProduktionMenge - summedAMT;
                if (remainder.Wert > 0)
                {
                    vorschlag.ArtikelBestandsbedingungen.Add(new ArtikelBestandsbedingung(0, 0, null, vorschlag.ArtikelID, remainder, null, null, null, false, 0, 0, BelegTyp.Auftragsbestaetigung_PPS, 0, null));
                }

                // Spreads the production quantity from the last condition backwards. Each
                // condition keeps its open quantity while enough is left, the one where it runs
                // short gets the rest, and conditions left at zero are removed. For example 12
                // over [A 10, B 8]: B keeps 8, A gets 4.
                WertEinheit restmenge = new WertEinheit(vorschlag.ProduktionMenge);

                foreach (ArtikelBestandsbedingung bedingung in Enumerable.Reverse(vorschlag.ArtikelBestandsbedingungen))
                {
                    if (restmenge.Wert == 0 || restmenge < bedingung.Restmenge)
                    {
                        bedingung.Restmenge = new WertEinheit(restmenge);
                        restmenge.Wert = 0;
                    }
                    else
                    {
                        restmenge -= bedingung.Restmenge;
                    }
                    if (bedingung.Restmenge.Wert == 0)
                    {
                        vorschlag.ArtikelBestandsbedingungen.Remove(bedingung);
                    }
                }

            }

            // For each remaining proposal, the first condition without a document and with a
            // positive quantity starts the lookup of manufacturing orders reserving the article
            // (planning type 3 with a material position). Their top-level orders then give the
            // document and customer texts.
            if (OptBgZuordnung)
            {
                foreach (ProduktionsvorschlagPPS vorschlag in Result)
                {
                    SortedList<int, int> merker;
                    // DenMerkerM collects top-level orders; DenMerkerO collects orders whose top
                    // level is still unknown.
                    SortedList<int, int> DenMerkerM = new SortedList<int, int>();
                    SortedList<int, int> DenMerkerO = new SortedList<int, int>();
                    foreach (ArtikelBestandsbedingung b in vorschlag.ArtikelBestandsbedingungen)
                    {
                        if (b.BelegID != 0 || b.ProduktionMenge == null || b.ProduktionMenge.Wert <= 0)
                        {
                            continue;
                        }
                        // Returns each reserving order with its parent and the parent's parent,
                        // counting only orders with status below 6.
                        using (DatabaseLibrary.IDataReaderEx reader = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT fa.auftragid,fa.root,fa2.root AS rootroot FROM lagerplanung lp JOIN fertigungsauftrag fa ON fa.auftragid=lp.fertigungsauftragid AND lp.variantenid=" + b.ArtikelID + " AND lp.matposid IS NOT NULL AND lp.eplanungstyp=3 AND fa.estatus<6 LEFT JOIN fertigungsauftrag fa2 ON fa2.auftragid=fa.root AND fa2.estatus<6"))
                        {
                            while (reader.Read())
                            {
                                int FertigungsAuftragID = reader.GetNullsafeInt("auftragid", 0);
                                int UberAuftragsID = reader.GetNullsafeInt("root", 0);
                                int RootAuftragsID = reader.GetNullsafeInt("rootroot", 0);
                                if (!ElternFA.ContainsKey(FertigungsAuftragID))
                                {
                                    ElternFA.Add(FertigungsAuftragID, UberAuftragsID);
                                }
                                if (UberAuftragsID != 0 && !ElternFA.ContainsKey(UberAuftragsID))
                                {
                                    ElternFA.Add(UberAuftragsID, RootAuftragsID);
                                }
                                // No parent: the order itself is top-level. A parent with no
                                // grandparent: the parent is top-level. Otherwise the grandparent
                                // still needs resolving.
                                if (UberAuftragsID == 0)
                                {
                                    if (!DenMerkerM.ContainsKey(FertigungsAuftragID))
                                    {
                                        DenMerkerM.Add(FertigungsAuftragID, FertigungsAuftragID);
                                    }
                                }
                                else if (RootAuftragsID == 0)
                                {
                                    if (!DenMerkerM.ContainsKey(UberAuftragsID))
                                    {
                                        DenMerkerM.Add(UberAuftragsID, UberAuftragsID);
                                    }
                                }
                                else
                                {
                                    if (!DenMerkerO.ContainsKey(RootAuftragsID))
                                    {
                                        DenMerkerO.Add(RootAuftragsID, RootAuftragsID);
                                    }
                                }
                            }
                        }
                        // Pending orders already in ElternFA are resolved from the map. A result
                        // of -1 (broken chain) is dropped but still removed from the pending list.
                        for (int i = DenMerkerO.Count - 1; i >= 0; i--)
                        {
                            if (ElternFA.ContainsKey(DenMerkerO.Values[i]))
                            {
                                int HauptAuftrag = HauptAuftragID(DenMerkerO.Values[i], ElternFA);
                                if (HauptAuftrag > 0 && !DenMerkerM.ContainsKey(HauptAuftrag))
                                {
                                    DenMerkerM.Add(HauptAuftrag, HauptAuftrag);
                                }
                                DenMerkerO.RemoveAt(i);
                            }
                        }
                        // Climbs one level per pass: queries the pending orders in blocks of 500,
                        // stores their parent links, and moves orders without a parent to
                        // DenMerkerM and parents to the next pending set. The loop ends when no
                        // order is pending.
                        while (DenMerkerO.Count > 0)
                        {
                            merker = DenMerkerO;
                            DenMerkerO = new SortedList<int, int>();
                            string query = "";
                            for (int i = 0; i < merker.Count; i++)
                            {
                                query = query + "," + merker.Values[i];
                                if (i == merker.Count - 1 || i % 500 == 499)
                                {
                                    // Orders with status 6 or higher return no row, so they are
                                    // neither resolved nor pending again.
                                    using (DatabaseLibrary.IDataReaderEx reader = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT auftragid,root FROM fertigungsauftrag WHERE auftragid IN (" + query.Substring(1) + ") AND estatus<6"))
                                    {
                                        while (reader.Read())
                                        {
                                            int Faid = reader.GetNullsafeInt("auftragid", 0);
                                            int par = reader.GetNullsafeInt("root", 0);
                                            if (!ElternFA.ContainsKey(Faid))
                                            {
                                                ElternFA.Add(Faid, par);
                                            }
                                            if (par == 0)
                                            {
                                                if (!DenMerkerM.ContainsKey(Faid))
                                                {
                                                    DenMerkerM.Add(Faid, Faid);
                                                }
                                            }
                                            else
                                            {
                                                if (!DenMerkerO.ContainsKey(par))
                                                {
                                                    DenMerkerO.Add(par, par);
                                                }
                                            }
                                        }
                                    }
                                    query = "";
                                }
                            }
                            for (int i = DenMerkerO.Count - 1; i >= 0; i--)
                            {
                                if (ElternFA.ContainsKey(DenMerkerO.Values[i]))
                                {
                                    int HauptAuftrag = HauptAuftragID(DenMerkerO.Values[i], ElternFA);
                                    if (HauptAuftrag > 0 && !DenMerkerM.ContainsKey(HauptAuftrag))
                                    {
                                        DenMerkerM.Add(HauptAuftrag, HauptAuftrag);
                                    }
                                    DenMerkerO.RemoveAt(i);
                                }
                            }
                        }

                        if (DenMerkerM.Count > 0)
                        {
                            // Writes the joined texts of all top-level orders straight into the
                            // proposal's fields through the out parameters.
                            BaugruppenBelegZuordnungErmitteln(DenMerkerM.Values, BgBelegZuordnungen, out vorschlag.BgBelegBezeichner, out vorschlag.BgKundenBezeichner);
                        }

                        // Leaves the condition loop, so each proposal is resolved through its
                        // first qualifying condition only.
                        break;
                    }
                }
            }

            return Result;
        }
        #endregion
    }
}
