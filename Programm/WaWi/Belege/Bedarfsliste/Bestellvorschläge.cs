/*
 * Builds the purchase-suggestion list for the needs list from several database sources and returns
 * only the entries that still need ordering. BestellvorschlägeLaden first copies its filter flags
 * into fields that every private loader reads, so the loaders are only meaningful after it has set
 * them. The loaders then append to one working list: stored needs-list rows, stock planning
 * entries, articles under their stock threshold, free-text and catalog positions, production
 * material, and open production quantities. Entries are grouped by article and storage place, or
 * by article alone through the placeholder place -1. Stock figures are added in one batch, and the
 * order quantity decides which entries are netted against the permanent suggestions and returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Tools.Basis;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.WaWiEinrichtung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using CallaTia;
using CallaTia.Basis;
using LagerplanungsTyp = WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp;
using Status = WaWi.Belege.Bedarfsliste.EkVkKoppler.Zuo_Status;

namespace WaWi.Belege.Bedarfsliste
{
    /// <summary>
    /// Einkaufsvorschlag zur Erstellung der Bedarfsarikelliste;
    /// </summary>
    public class Bestellvorschläge
    {
        /// <summary>
        /// Plain list type that is returned by BestellvorschlägeLaden and that each private loader
        /// appends its suggestions to.
        /// </summary>
        public class EinkaufsvorschlägeListe : List<Einkaufsvorschlag>
        {
            public EinkaufsvorschlägeListe() : base()
            {
            }
        }

        /// <summary>
        /// Copied into every suggestion that is created, and it selects the stock comparison in
        /// StammartikelUnterMindestBestandLaden.
        /// </summary>
        private ArtikelBedarfsAlgorithmus ArtikelBedarfsAlgorithmus;
        private Kategorie artikelkategorie;
        /// <summary>
        /// When false, LagerplanungenLaden skips rows whose base article has no stock keeping
        /// (bBestandfuehrung is false).
        /// </summary>
        private bool ArtikelOhneLagerpflege;
        /// <summary>
        /// When true, the planning, stored-needs-list and under-minimum queries add the condition
        /// v.eABCTyp='C'.
        /// </summary>
        private bool cArtikelAnzeigen;
        /// <summary>
        /// DateTime.MinValue means the database date has not been read yet; see AktDatum.
        /// </summary>
        private DateTime aktDatum = DateTime.MinValue;
        /// <summary>
        /// True only when hiding was requested and a PPS license exists; greyed-out production
        /// articles are then skipped by the loaders.
        /// </summary>
        private bool delegierteAusblenden;
        /// <summary>
        /// Decides whether suggestions are kept per storage place (true) or merged per article
        /// across all places (false).
        /// </summary>
        private bool lagersplitten;
        /// <summary>
        /// Key used instead of a real storage place ID when lagersplitten is false, so every place
        /// of one article falls into the same dictionary slot.
        /// </summary>
        private readonly int lagerplatzdummy = -1;
        /// <summary>
        /// When true, each stock-movement-order planning row gets its own suggestion, and
        /// BestellvorschlägeLaden later copies the article's stock figures onto it.
        /// </summary>
        private bool LBSanzeigen;
        private bool mitAbrufAufträgen;
        private bool mitAbrufBestellungen;
        /// <summary>
        /// True when at least one PPS license exists; it adds the PPS columns and joins to several
        /// queries.
        /// </summary>
        private bool PPSLizenz;
        private bool produktionsartikelAnzeigen;
        /// <summary>
        /// Default for ausgegraut on production articles whose produktionsartikelzuordnung value is
        /// NULL: ausgegraut becomes !prodArtikelInBedarfsliste.
        /// </summary>
        private bool prodArtikelInBedarfsliste;
        /// <summary>
        /// Number of days subtracted from due dates before they are compared or stored; never
        /// negative because of the clamp in the constructor.
        /// </summary>
        private int lieferzeitpuffer;
        /// <summary>
        /// -1 turns the due-date filter off; any other value is added to today plus the lead time
        /// to get the cutoff date.
        /// </summary>
        private int TageVorVorlauf;
        /// <summary>
        /// An empty string means no search filter; the loaders only add a search condition when it
        /// is not "".
        /// </summary>
        private string suchstring;
        /// <summary>
        /// Cache of catalog lead times per variant ID, filled by GetVorlaufZeitLieferantenartikel
        /// and emptied at the start of each BestellvorschlägeLaden call.
        /// </summary>
        private readonly SortedList<int, decimal> vorlaufzeitLieferantenartikel = new SortedList<int, decimal>();

        /// <summary>
        /// Ermittelt für eine Liste von als Eingang auf dem Lager verbuchten Artikeln die Einkaufsvorschläge entsprechend der im LBS angegebenen
        /// Parameter(Mindestbestand, Normbestand, Maximalbestand, nur aufträge, auf Basis Lieferzeit) usw.
        /// </summary>
        public Bestellvorschläge()
        {
            // Negative configured buffers are raised to 0. Example: a buffer of 3 moves a due date
            // of the 20th to the 17th wherever it is applied.
            lieferzeitpuffer = FMath.Clamp(WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Lieferpufferzeit, 0, int.MaxValue);
        }

        /// <summary>
        /// Reads the database date on first use and keeps it for the life of this object, so
        /// repeated loads on the same instance compare against the same day.
        /// </summary>
        private DateTime AktDatum
        {
            get
            {
                // MinValue serves as the "not loaded" marker, so only one database round trip is
                // made per instance.
                if (aktDatum == DateTime.MinValue)
                    aktDatum = DbConnection.Current.GetDate();
                return aktDatum;
            }
        }

        /// <summary>
        /// Lädt die Vorschläge an Einkaufpositionen;
        /// </summary>
        public EinkaufsvorschlägeListe BestellvorschlägeLaden(ArtikelBedarfsAlgorithmus Alg, bool MitAbrufAufträgen, bool MitAbrufBestellungen, bool StücklistenAnzeigen, bool DirektArtikelAnzeigen,
            bool ArtikelOhneLagerpflege, bool ProduktionsartikelAnzeigen, bool LBSanzeigen, bool DelegierteAusblenden, bool MitBestandsLimit, bool Nur_C_ArtikelAnzeigen, Kategorie AusgewählteKategorie,
            int TageVorVorlauf,
            int ArtID, bool IstLSB, int Lagerplanungid, string Suchstring, bool Lagersplitten)
        {
            // Emptied so that lead times are read again on every load rather than taken from an
            // earlier call.
            vorlaufzeitLieferantenartikel.Clear();
            //Daten für Eigenschaften der Klasse zwischenspeichern
            this.ArtikelOhneLagerpflege = ArtikelOhneLagerpflege;
            ArtikelBedarfsAlgorithmus = Alg;
            this.TageVorVorlauf = TageVorVorlauf;
            produktionsartikelAnzeigen = ProduktionsartikelAnzeigen;
            // Separate stock-movement-order rows are shown only if production articles are shown
            // and the DelegierteAusblenden parameter is false.
            this.LBSanzeigen = LBSanzeigen && produktionsartikelAnzeigen && !DelegierteAusblenden;
            mitAbrufAufträgen = MitAbrufAufträgen;
            mitAbrufBestellungen = MitAbrufBestellungen;
            cArtikelAnzeigen = Nur_C_ArtikelAnzeigen;
            // Evaluated once per load; every loader reads the field instead of asking the license
            // again.
            PPSLizenz = Lizenzen.GetLicenseCount(LizenzTyp.PPS) > 0;
            // Negation of the PPS setting; used as the fallback when an article has no own
            // produktionsartikelzuordnung value.
            prodArtikelInBedarfsliste = !WaWi.Artikel.Artikelstamm.Variante.PPSEinrichtungProduktionsartikelInProduktionsliste();
            // Hiding delegated production articles has an effect only with a PPS license.
            delegierteAusblenden = DelegierteAusblenden && PPSLizenz;
            artikelkategorie = AusgewählteKategorie;
            this.lagersplitten = Lagersplitten;
            suchstring = Suchstring;
            // result is the returned list; ergebnisListe collects raw suggestions that still have
            // to pass the order-quantity check.
            EinkaufsvorschlägeListe result = new EinkaufsvorschlägeListe();
            var ergebnisListe = new EinkaufsvorschlägeListe();
            Dictionary<Einkaufsvorschlag, decimal> permanentMengen = new Dictionary<Einkaufsvorschlag, decimal>();
            // Replaces the empty dictionary; the stored needs-list rows are appended straight to
            // result, so they are returned whatever their quantity.
            permanentMengen = PermanenteEinkaufsvorschlägeLaden(result, ArtID);
            // Planning entries are loaded first. The under-minimum loader builds its lookup from
            // ergebnisListe and reuses these entries instead of adding a second one for the same
            // key.
            LagerplanungenLaden(ergebnisListe, ArtID, Lagerplanungid, IstLSB);
            // Besides adding articles under their threshold, this call also sets the purchase
            // price of non-permanent entries without a catalog article, including those added by
            // LagerplanungenLaden.
            StammartikelUnterMindestBestandLaden(ArtikelBedarfsAlgorithmus, ergebnisListe, ArtID, produktionsartikelAnzeigen);
            ZDictionary<int, ZDictionary<int, Einkaufsvorschlag>> einkaufsvorschlägeVarianten2;

            // Free-text positions and production material are loaded only for a full list, not
            // when a single article (ArtID != 0) is requested.
            if (DirektArtikelAnzeigen && ArtID == 0)
            {
                // Shared by both loaders below, so a free-text position and a material line with
                // the same descriptions, unit category and supplier merge into one suggestion.
                ZDictionary<HashKeyGenerator, Einkaufsvorschlag> direktArtikel = new ZDictionary<HashKeyGenerator, Einkaufsvorschlag>();
                DirektArtikelUndKatalogartikelLaden(ergebnisListe, direktArtikel, DirektArtikelAnzeigen, ArtikelOhneLagerpflege);
                DirektMaterialLaden(ergebnisListe, direktArtikel);
            }
            //Mengen für Arbeitsgänge in Projektion berücksichtigen
            if (produktionsartikelAnzeigen)
                ProduktionsMengenBerücksichtigen(ergebnisListe);

            // Lookup from article ID to storage place key to suggestion; it maps the batched stock
            // rows below back onto the suggestions.
            einkaufsvorschlägeVarianten2 = new ZDictionary<int, ZDictionary<int, Einkaufsvorschlag>>();
            var ArtikelIDList = new System.Collections.Generic.List<int>();
            foreach (Einkaufsvorschlag ekv in ergebnisListe)
            {
                // The article ID is used if it is valid, otherwise the variant of the catalog
                // article, otherwise 0. Entries with no usable ID, such as pure free-text lines,
                // receive no stock data.
                int id = ekv.ArtikelID.IsValidID() ? ekv.ArtikelID : ekv.Lieferantenartikel != null ? ekv.Lieferantenartikel.VariantenID : 0;
                if (id.IsValidID())
                {
                    // With splitting, an entry without storage place gets key 0; without
                    // splitting, every entry gets the placeholder -1.
                    int LagerplatzID = lagersplitten ? (ekv.Lager == null ? 0 : ekv.Lager.ID) : lagerplatzdummy;

                    // For a key that is already present, the first entry in list order is kept
                    // unless the replacement rule in the comment below applies.
                    if (einkaufsvorschlägeVarianten2.ContainsKey(id))
                    {
                        if (!einkaufsvorschlägeVarianten2[id].ContainsKey(LagerplatzID))
                            einkaufsvorschlägeVarianten2[id].Add(LagerplatzID, ekv);
                        else
                        {
                            // An entry that has a real place takes precedence over one that only
                            // fell back to the standard store. The entry for this place is
                            // replaced by this entry.
                            if (einkaufsvorschlägeVarianten2[id][LagerplatzID].LeeresLager && !ekv.LeeresLager)
                            {
                                einkaufsvorschlägeVarianten2[id].Remove(LagerplatzID);
                                einkaufsvorschlägeVarianten2[id].Add(LagerplatzID, ekv);
                            }
                        }
                    }
                    else
                        einkaufsvorschlägeVarianten2.Add(id, new ZDictionary<int, Einkaufsvorschlag>() { { LagerplatzID, ekv } });

                    // Collects each ID once, so GetLagerInfo is called once for all articles.
                    if (!ArtikelIDList.Contains(id))
                        ArtikelIDList.Add(id);
                }
            }

            // One batch call returns stock rows, each carrying an article ID and a storage place
            // ID, for all collected articles.
            ExtendedLagerInfo[] exteLagerArt = Lagerverwaltung.GetLagerInfo(ArtikelIDList.ToArray()).ToArray();

            foreach (var lagerART in exteLagerArt)
            {
                // Uses the same key rule as the lookup. Stock rows for an article or place that
                // has no suggestion are ignored.
                int LagerplatzID = lagersplitten ? lagerART.LagerPlatzID : lagerplatzdummy;
                Einkaufsvorschlag ekv = einkaufsvorschlägeVarianten2.ContainsKey(lagerART.ArtikelID) && einkaufsvorschlägeVarianten2[lagerART.ArtikelID].ContainsKey(LagerplatzID) ? einkaufsvorschlägeVarianten2[lagerART.ArtikelID][LagerplatzID] : null;
                if (ekv != null)
                {
                    // On the first stock row of a suggestion, the "before" values are 0, so the
                    // whole Bestellt and Verfügt values are passed on to the stock-movement
                    // entries. On later rows only the change made by this row is passed. Example:
                    // Bestellt 10, first row subtracts 2 → 8, delta 8; second row subtracts 3 → 5,
                    // delta -3.
                    bool ersteZeile = ekv.ExtendedLagerInfos.Count == 0;
                    decimal bestelltVorher = ersteZeile ? 0 : ekv.Bestellt;
                    decimal verfügtVorher = ersteZeile ? 0 : ekv.Verfügt;
                    // Stock, minimum, maximum and norm are summed over every storage row that maps
                    // to this suggestion.
                    ekv.Bestand += lagerART.Bestand;
                    ekv.MinBestand += lagerART.Min;
                    ekv.MaxBestand += lagerART.Max;
                    ekv.NormBestand += lagerART.Norm;
                    ekv.ExtendedLagerInfos.Add(lagerART);

                    // Runs when at least one call-off type is excluded. It sums the planned
                    // quantities of this article and place per document type, only for locations
                    // flagged for the needs list.
                    if (!mitAbrufAufträgen || !mitAbrufBestellungen)
                    {
                        string sql = "SELECT SUM(lp.fpMenge) AS Menge, beleg.BelegTyp FROM lagerplanung lp " +
                                     "JOIN lagerplatz lz ON lp.LagerplatzID = lz.LagerplatzID AND lz.LagerplatzID =" + lagerART.LagerPlatzID.ToString() +
                                     " JOIN lagerort lo ON lo.LagerOrtID = lz.LagerOrtID " +
                                     " JOIN einkaufbeleg beleg ON lp.WaWiBelegID=beleg.BelegID " +
                                     " WHERE lp.VariantenID = " + ekv.ArtikelID.ToString() +
                                     " AND lo.bBedarfsliste = 1 AND (beleg.BelegTyp = " + ((int)BelegTyp.Bestellung).ToString() +
                                     " OR beleg.BelegTyp = " + ((int)BelegTyp.AbrufAuftrag).ToString() + ") GROUP BY beleg.BelegTyp";
                        using (IDataReaderEx rec = DbConnection.Current.getResultReaderEx(sql))
                        {
                            while (rec.Read())
                            {
                                // Only the excluded type is taken off: call-off orders reduce
                                // Verfügt, and purchase orders reduce Bestellt.
                                if (!mitAbrufAufträgen && rec.GetInt32("BelegTyp") == (int)BelegTyp.AbrufAuftrag) //auftrag
                                    ekv.Verfügt -= rec.GetInt32("Menge");
                                if (!mitAbrufBestellungen && rec.GetInt32("BelegTyp") == (int)BelegTyp.Bestellung) //bestellungen
                                    ekv.Bestellt -= rec.GetInt32("Menge");
                            }
                        }
                    }

                    // Stock-movement-order entries of the same article receive the same stock
                    // figures and the change in Bestellt and Verfügt. Reserviert is copied only
                    // once, on the first stock row.
                    if (LBSanzeigen)
                    {
                        foreach (Einkaufsvorschlag e in ergebnisListe)
                        {
                            if (e.ArtikelID == ekv.ArtikelID && e.postyp == PositionsTyp.LagerBewegungsauftrag)
                            {
                                // Without splitting, every stock-movement entry of the article
                                // matches. With splitting, it matches only if both have the same
                                // storage place ID or both have none.
                                if (!lagersplitten ||
                                    (lagersplitten && ((e.Lager == null && ekv.Lager == null) ||
                                                        (e.Lager != null && ekv.Lager != null && e.Lager.ID == ekv.Lager.ID))))
                                {
                                    e.Bestellt += ekv.Bestellt - bestelltVorher;
                                    e.Verfügt += ekv.Verfügt - verfügtVorher;
                                    if (ersteZeile)
                                        e.Reserviert += ekv.Reserviert;
                                    e.Bestand += lagerART.Bestand;
                                    e.MinBestand += lagerART.Min;
                                    e.MaxBestand += lagerART.Max;
                                    e.NormBestand += lagerART.Norm;
                                    e.ExtendedLagerInfos.Add(lagerART);
                                }
                            }
                        }
                    }
                }
            }

            // Entries whose suggested quantity, computed with the stock limit flag, is not above 0
            // are dropped here and never reach result.
            foreach (Einkaufsvorschlag e in ergebnisListe)
            {
                if (e.BestellMengenVorschlagBerechnen(MitBestandsLimit) > 0)
                {
                    // MengeVK uses the calculation without limit, floored at 0; MengeVKMitSchranke
                    // keeps the value with the caller's limit setting.
                    e.MengeVK = Math.Max(0, e.BestellMengenVorschlagBerechnen(false));
                    e.MengeVKMitSchranke = e.BestellMengenVorschlagBerechnen(MitBestandsLimit);
                    // The entry is netted against the matching permanent suggestions and may be
                    // deleted instead of added.
                    ZuListeHinzufügen(result, permanentMengen, e);
                }
            }
            return result;
        }
        /// <summary>
        /// Loads open document positions that have no article master: free-text and article-number
        /// positions, plus free-text lines from their bills of materials one and two levels deep.
        /// Purchase quantities already coupled to sales positions are then offset, and the
        /// remaining rows are merged into suggestions keyed by catalog article and supplier, or by
        /// descriptions, unit category and supplier.
        /// </summary>
        private void DirektArtikelUndKatalogartikelLaden(EinkaufsvorschlägeListe Ergebnisliste, ZDictionary<HashKeyGenerator, Einkaufsvorschlag> DirektArtikel, bool DirektArtikelAnzeigen, bool ArtikelOhneLagerpflege)
        {
            // Local to this call: one suggestion per catalog article ID and supplier pair.
            ZDictionary<HashKeyGenerator, Einkaufsvorschlag> Aktualliste = new ZDictionary<HashKeyGenerator, Einkaufsvorschlag>();
            // The type lists open a parenthesis here; optional call-off types are appended below
            // before it is closed.
            string belegtypen = string.Format("(b.BelegTyp={0} OR b.BelegTyp={1}", (int)BelegTyp.Auftrag, (int)BelegTyp.Bestellung);
            string belegtypen2 = string.Format("(b.BelegTyp={0}", (int)BelegTyp.Bestellung);
            if (mitAbrufAufträgen)
                belegtypen += string.Format(" OR b.BelegTyp={0}", (int)BelegTyp.AbrufAuftrag);
            if (mitAbrufBestellungen)
            {
                belegtypen += string.Format(" OR b.BelegTyp={0}", (int)BelegTyp.Bestellung);
                belegtypen2 += string.Format(" OR b.BelegTyp={0}", (int)BelegTyp.Bestellung);
            }
            // Closes the parenthesis opened in the format strings above.
            belegtypen += ")";
            belegtypen2 += ")";

            // Shared column head for all three UNION ALL branches. Ignorieren starts at 0 and is
            // set to 1 in memory for rows that are offset by the coupler pass. The trailing comma
            // lets each branch append its own columns.
            string selStr1 =
            "SELECT \r\n" +
            "0 AS Ignorieren,\r\n" +
            "b.BelegID,\r\n" +
            "b.Belegnummer,\r\n" +
            "p.BestellungArtikelPositionenID AS BapID,\r\n" +
            "p.fpEKP,\r\n" +
            "p.aLieferantennummer,\r\n" +
            "p.dateLieferfrist AS lieferfrist,\r\n" +
            "p.zugeordneterGeschaeftspartnerID AS LieferantID,\r\n" +
            "k.aFirm1,\r\n" +
            "w.aKuerzel,\r\n" +
            "b.belegtyp AS belegtyp,\r\n" +
            "b.GeschaeftspartnerID AS KundenID,\r\n" +
            "p.LagerplatzID,\r\n" +
            "b.aLieferantenBez AS GPbez,";
            //Exakte Bezeichnung des Belegkopfes nehmen.

            string joinStr1 = "FROM einkaufbeleg b \r\n" +
            "JOIN bestellungartikelpositionen p ON p.BestellungID=b.BelegID \r\n" +
            "LEFT JOIN kunden k ON k.KundenID = p.zugeordneterGeschaeftspartnerID\r\n" +
            "LEFT JOIN waehrung w ON w.waehrungID = k.WaehrungID ";
            // Filter for direct positions: not booked, not archived, purchase flag set, quantity
            // still open. It accepts either listed types that are neither closed nor received, or
            // free-text positions of the types in belegtypen2.
            string joinStr2 = $"WHERE b.bVerbucht=0 AND b.bArchiv=0 AND p.bEinkauf=1 \r\n" +
            $"AND (({belegtypen} AND b.bVorgangabgeschlossen=0 AND b.bWareErhalten=0 AND p.fpAbgerufeneMenge<p.fpMenge) \r\n" +
            $"OR ({belegtypen2} AND p.fpAbgerufeneMenge<p.fpMenge AND ePositionsTyp={(int)PositionsTyp.Zusatzposition}))";
            // Filter for the bill-of-materials branches: same document conditions but without the
            // purchase flag and without the separate free-text clause.
            string joinStr3 = $"WHERE b.bVerbucht=0 AND b.bArchiv=0 \r\n" +
                $"AND ({belegtypen} AND b.bVorgangabgeschlossen=0 AND b.bWareErhalten=0 AND p.fpAbgerufeneMenge<p.fpMenge) ";

            // First branch: positions without article ID of type free-text or article-number.
            // Menge is the open remainder; example: 10 ordered, 4 called off → Menge 6.
            string selStr = selStr1 +
            "p.aArtikelnummer AS Artikelnummer, p.aBez1 AS Bezeichnung1, p.aBez2 AS Bezeichnung2, p.fpMenge-p.fpAbgerufeneMenge AS Menge, p.fpAbgerufeneMenge  AS Abrufmenge, ekf.EkEinheitID AS EinheitID," +
            "p.ePositionsTyp AS PositionsTyp, p.LieferantenArtikelstammID AS katalogartikelID,p.bKonditionsartikel, p.fpEinzelpreis , p.fpEKRabatt, p.fpRabatt " +
            joinStr1 +
            "JOIN einkauffaktor ekf ON ekf.EKFaktorID=p.EKFaktorID " +
            joinStr2 + " AND p.ArtikelID IS NULL AND ePositionsTyp IN(" + (int)PositionsTyp.Zusatzposition + "," + (int)PositionsTyp.Artikelnummerposition + ")";
            // Each search condition is appended before the next UNION ALL, so it filters only its
            // own branch and uses that branch's column names.
            if (suchstring != "")
                selStr += " AND " + SucheToolkit.GetSuchString(new string[] { "p.aArtikelnummer", "p.aBez1" }, suchstring) + " ";
            // Second branch: free-text lines of the bill of materials attached to the position.
            // The price column comes from the BOM line, and quantities are multiplied by the BOM
            // quantity; example: 2 per unit × 6 open → 12.
            selStr += " UNION ALL " +
            selStr1.Replace("p.fpEKP", "sp1.fpEK AS fpEKP") +
            "sp1.aArtikelnummer AS Artikelnummer, sp1.aBezeichnung AS Bezeichnung1, sp1.aBeschreibung AS Bezeichnung2, sp1.fpMenge * (p.fpMenge-p.fpAbgerufeneMenge) AS Menge, sp1.fpMenge * p.fpAbgerufeneMenge  AS Abrufmenge, ekf.EkEinheitID AS EinheitID," +
            "sp1.Art AS PositionsTyp, sp1.ArtikelID AS katalogartikelID, p.bKonditionsartikel, p.fpEinzelpreis, p.fpEKRabatt, p.fpRabatt " +
            joinStr1 +
            "JOIN stklst_positionen sp1 ON sp1.StuecklistenID=p.StuecklisteID AND sp1.art=" + (int)PositionsTyp.Zusatzposition +
            " JOIN einkauffaktor ekf ON ekf.EkFaktorID=sp1.EkFaktorID " + joinStr3 + " AND IFNULL(sp1.ArtikelID,0)=0";
            if (suchstring != "")
                selStr += " AND " + SucheToolkit.GetSuchString(new string[] { "sp1.aArtikelnummer", "sp1.aBezeichnung" }, suchstring) + " ";
            // Third branch: a production article in the position's BOM and the free-text lines of
            // its own BOM; both BOM quantities multiply. Example: 2 × 3 × 6 open → 36.
            selStr += " UNION ALL " +
                  selStr1.Replace("p.fpEKP", "sp1.fpEK AS fpEKP") +
                  "sp2.aArtikelNummer aS Artikelnummer, sp2.aBezeichnung aS Bezeichnung1, sp2.aBeschreibung AS Bezeichnung2, sp1.fpMenge * sp2.fpmenge * (p.fpMenge-p.fpAbgerufeneMenge) AS Menge, sp1.fpMenge * sp2.fpmenge * (p.fpAbgerufeneMenge) AS Abrufmenge, ekf.EkEinheitID AS EinheitID,"
                + "sp2.Art AS PositionsTyp, sp2.ArtikelID AS katalogartikelID,p.bKonditionsartikel, p.fpEinzelpreis, p.fpEKRabatt, p.fpRabatt " +
                  joinStr1 +
                  "JOIN stklst_positionen sp1 ON sp1.StuecklistenID=p.StuecklisteID AND sp1.Art=" + (int)PositionsTyp.Produktionsartikel +
                  " JOIN stklst_positionen sp2 ON sp2.StuecklistenID=sp1.artikelID AND sp2.Art=" + (int)PositionsTyp.Zusatzposition +
                  " JOIN einkauffaktor ekf ON ekf.EkFaktorID=sp2.EkFaktorID " + joinStr3 + " AND IFNULL(sp2.ArtikelID,0)=0";
            if (suchstring != "")
                selStr += " AND " + SucheToolkit.GetSuchString(new string[] { "sp2.aArtikelnummer", "sp2.aBezeichnung" }, suchstring);
            // Coupler rows link a sales position (AU_BAP) to a purchase position (BE_BAP). Invalid
            // ones and sales positions with no open quantity are left out; the rows are ordered by
            // AU_BAP.
            string selStr2 = "SELECT zuo.*,bapAU.fpMenge AS auMenge,bapBE.fpMenge AS beMenge FROM " + EkVkKoppler.Bedarfsliste_Zuo_Table +
                " zuo JOIN bestellungartikelpositionen bapAU ON zuo.AU_BAP=bapAU.BestellungArtikelPositionenID " +
                "JOIN bestellungartikelpositionen bapBE ON zuo.BE_BAP=bapBE.BestellungArtikelPositionenID" +
                string.Format(" WHERE zuo.Status<>{0} AND bapAU.fpMenge>0 AND bapAU.fpAbgerufeneMenge<bapAU.fpMenge", (int)Status.Ungültig) +
                " ORDER BY zuo.AU_BAP";
            ZephirDataTable Koppler = new ZephirDataTable(DbConnection.Current, selStr2);
            // Held in memory so that rows can be located, changed and marked before the second
            // pass reads them.
            ZephirDataTable Bedarfsliste = new ZephirDataTable(DbConnection.Current, selStr);
            Bedarfsliste.First();
            // Per sales position, the purchase quantity already accounted for by earlier coupler
            // rows.
            Dictionary<int, decimal> xy = new Dictionary<int, decimal>();
            // The coupler is only walked when there is something to offset.
            if (Bedarfsliste.RowCount > 0)
            {
                Koppler.First();
                while (!Koppler.EOF)
                {
                    int AU_BAP = Koppler.GetInt32("AU_BAP");
                    int BE_BAP = Koppler.GetInt32("BE_BAP");
                    string AU_BAP_Str = AU_BAP.ToString();
                    string BE_BAP_Str = BE_BAP.ToString();
                    int NormalID = -1;
                    int PermanentID = -1;
                    decimal AU_Menge = Koppler.GetDecimal("auMenge");
                    decimal BE_Menge = Koppler.GetDecimal("beMenge");
                    // Locate moves the cursor onto the sales position row. Its open need is the
                    // sales quantity minus what has already been called off.
                    if (Bedarfsliste.Locate("BapID", AU_BAP_Str))
                    {
                        NormalID = Bedarfsliste.Cursor;
                        AU_Menge -= (decimal)Bedarfsliste["Abrufmenge"];
                        // The second Locate moves the cursor to the purchase row. That is why
                        // MoveTo is used below to get back to the sales row before writing.
                        if (Bedarfsliste.Locate("BapID", BE_BAP_Str))
                        {
                            PermanentID = Bedarfsliste.Cursor;
                            //letzte Bestellung
                            if (xy.ContainsKey(AU_BAP))
                            {
                                BE_Menge += xy[AU_BAP];
                                xy[AU_BAP] = BE_Menge;
                            }
                            decimal dif = AU_Menge - BE_Menge;
                            // If purchases cover the need, both rows are skipped in the second
                            // pass; otherwise only the sales row's Menge is lowered to the
                            // remaining difference.
                            if (dif <= 0)
                            {
                                Bedarfsliste.MoveTo(NormalID);
                                Bedarfsliste["Ignorieren"] = 1;
                                Bedarfsliste.MoveTo(PermanentID);
                                Bedarfsliste["Ignorieren"] = 1;
                            }
                            else
                            {
                                Bedarfsliste.MoveTo(NormalID);
                                Bedarfsliste["Menge"] = dif;
                            }
                            // Only the first coupler row of a sales position creates the running
                            // total; later rows update it above.
                            if (!xy.ContainsKey(AU_BAP))
                                xy.Add(AU_BAP, BE_Menge);
                        }
                        else
                        {
                            //normale Bestellung fehlt noch
                            if (AU_Menge == BE_Menge)
                                Bedarfsliste["Ignorieren"] = 1;
                        }
                    }
                    Koppler.Next();
                }
            }
            // Second pass: every row that is not marked Ignorieren becomes part of a suggestion.
            Bedarfsliste.First();
            while (!Bedarfsliste.EOF)
            {
                if (Bedarfsliste.GetBoolean("Ignorieren"))
                {
                    Bedarfsliste.Next();
                    continue;
                }
                // Only article-number positions supply a catalog article ID. Every other type
                // takes the description path below with lfaID 0.
                int lfaID = Bedarfsliste.GetInt32("positionstyp") == (int)(PositionsTyp.Artikelnummerposition) ? Bedarfsliste.GetNullsafeInt("katalogartikelID", 0) : 0;
                string bestellnummer = Bedarfsliste.GetString("Artikelnummer");
                string bez1 = Bedarfsliste.GetString("Bezeichnung1");
                string bez2 = Bedarfsliste.GetString("Bezeichnung2");
                string lfanr = Bedarfsliste.GetString("aLieferantennummer");
                int LieferantID = Bedarfsliste.GetNullsafeInt("LieferantID", 0);

                // Falls back to the unit with ID 32 when the row's unit ID is not found.
                Einheit e = EinheitenTabelle.GetEinheitByID(Bedarfsliste.GetInt32("EinheitID")) ?? EinheitenTabelle.GetEinheitByID(32);

                Einkaufsvorschlag einkaufsvorschlag;
                if (lfaID.IsValidID())
                {
                    // The code treats a null from the ZDictionary indexer as "no entry yet" and
                    // then creates the suggestion and adds it to the working list.
                    einkaufsvorschlag = Aktualliste[new HashKeyGenerator(lfaID, LieferantID)];
                    if (einkaufsvorschlag == null)
                    {
                        einkaufsvorschlag = new Einkaufsvorschlag(false, lagersplitten) { ArtikelBedarfsAlgorithmus = this.ArtikelBedarfsAlgorithmus };
                        Aktualliste.Add(new HashKeyGenerator(lfaID, LieferantID), einkaufsvorschlag);
                        Ergebnisliste.Add(einkaufsvorschlag);
                    }
                }
                else
                {
                    // Rows whose article number is "*" are never merged: each one gets its own
                    // suggestion that is not stored in DirektArtikel.
                    if (bestellnummer == "*")
                        einkaufsvorschlag = null;
                    else
                        einkaufsvorschlag = DirektArtikel[new HashKeyGenerator(new HashKeyGenerator(new HashKeyGenerator(bez1, bez2), e.Kategorie), LieferantID)];
                    if (einkaufsvorschlag == null)
                    {
                        einkaufsvorschlag = new Einkaufsvorschlag(false, lagersplitten);
                        einkaufsvorschlag.ArtikelBedarfsAlgorithmus = this.ArtikelBedarfsAlgorithmus;
                        if (bestellnummer != "*")
                            DirektArtikel.Add(new HashKeyGenerator(new HashKeyGenerator(new HashKeyGenerator(bez1, bez2), e.Kategorie), LieferantID), einkaufsvorschlag);
                        Ergebnisliste.Add(einkaufsvorschlag);
                    }
                }
                // Descriptions, supplier, price and storage place are overwritten by every row
                // that maps to the suggestion, so the last row read wins.
                einkaufsvorschlag.Bez1 = bez1;
                einkaufsvorschlag.Bez2 = bez2;
                einkaufsvorschlag.Einheit = e.Bezeichnung;
                einkaufsvorschlag.BestellNr = lfanr;
                BelegTyp AuftragOder = (BelegTyp)Bedarfsliste.GetInt32("Belegtyp");
                // A customer is recorded only when the row comes from a sales document type.
                if (BelegTypen.IstVerkaufbeleg(AuftragOder))
                    einkaufsvorschlag.KundenID = Bedarfsliste.GetNullsafeInt("KundenID", 0);
                einkaufsvorschlag.LieferantID = LieferantID;
                einkaufsvorschlag.Lieferantenbez = Bedarfsliste.GetNullsafeString("aFirm1");
                string wk = Bedarfsliste.GetNullsafeString("aKuerzel");

                // Without a currency on the supplier, the currency of the current client is used.
                einkaufsvorschlag.währungskürzel = string.IsNullOrEmpty(wk) ? Mandant.Current.Währung.Kurzbez : wk;
                einkaufsvorschlag.LieferantenartikelID = lfaID;
                einkaufsvorschlag.BestellungpositionID = Bedarfsliste.GetInt32("BapID");
                // Every contributing position is kept with its ID, its possibly offset quantity
                // and its document ID.
                einkaufsvorschlag.BestellungpositionIDs.Add(new Tuple<int, decimal, int>(Bedarfsliste.GetInt32("BapID"), Bedarfsliste.GetDecimal("Menge"), Bedarfsliste.GetInt32("BelegID")));
                einkaufsvorschlag.KonditionsArtikel = Bedarfsliste.GetBoolean("bKonditionsartikel");
                // Condition articles without an article master take the single price; all others
                // take the purchase price column.
                einkaufsvorschlag.EKP = einkaufsvorschlag.Artikel == null && einkaufsvorschlag.KonditionsArtikel ? Bedarfsliste.GetDecimal("fpEinzelpreis") : Bedarfsliste.GetDecimal("fpEKP");
                einkaufsvorschlag.Lieferantenrabatt = einkaufsvorschlag.KonditionsArtikel ? Bedarfsliste.GetDecimal("fpEKRabatt") : 0;
                einkaufsvorschlag.Rabatt = Bedarfsliste.GetDecimal("fpRabatt");
                // A supplier discount of exactly 100 sets the purchase price to 0.
                if (einkaufsvorschlag.Lieferantenrabatt == 100) einkaufsvorschlag.EKP = 0;
                einkaufsvorschlag.Artikelnummer = "*";
                // A storage place is taken only if its storage is flagged for the needs list;
                // otherwise Lager keeps its earlier value.
                if (!Bedarfsliste.IsDBNull("LagerplatzID"))
                {
                    LagerPlatz l = LagerManager.GetLagerPlatz(Bedarfsliste.GetInt32("LagerplatzID"));
                    if (l.Lager.Bedarfsliste)
                        einkaufsvorschlag.Lager = l;
                }
                //Vorlaufzeit Berücksichtigung bei Kunden / Lieferantenartikeln
                DateTime lieferfrist = Bedarfsliste.GetDateTime("Lieferfrist");
                // If the shift throws, the suggestion's Lieferfrist is left unchanged and the
                // local date stays unshifted for the filter and the demand entry below.
                try
                {
                    if (lieferfrist != DateTime.MinValue)
                    {
                        lieferfrist = Util.AddDays(lieferfrist, -lieferzeitpuffer);
                        einkaufsvorschlag.Lieferfrist = (ZephirDate)lieferfrist;
                    }
                }
                catch { }
                //Prüfung auf die Vorlaufzeitberücksichtigung Bst.Min,Bst.Norm,Bst.Max
                int belegid = Bedarfsliste.GetNullsafeInt("BelegID", 0);
                // Skips rows whose due date lies after today plus the configured lead time
                // (negative counts as 0) plus TageVorVorlauf. Example: today the 1st, lead time 5,
                // TageVorVorlauf 10 → cutoff the 16th, so a due date of the 20th is skipped. The
                // suggestion was already filled above; only this demand entry is left out.
                if (TageVorVorlauf != -1 && lieferfrist != DateTime.MinValue)
                {
                    decimal lz = (WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Liefervorlaufzeit > 0 ? WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Liefervorlaufzeit : 0);
                    if (Util.AddDays(AktDatum, (double)(lz + TageVorVorlauf)) < lieferfrist.Date)
                    {
                        Bedarfsliste.Next();
                        continue;
                    }
                }

                // The demand entry carries the document partner, the open quantity and the shifted
                // due date. Purchase orders go to Bestellungen, and every other type goes to
                // Aufträge.
                ArtikelBestandsbedingung artikelBestandsbedingung = new ArtikelBestandsbedingung(Bedarfsliste.GetString("GPbez"), Bedarfsliste.GetNullsafeInt("KundenID", 0), 0, Bedarfsliste.GetDecimal("Menge"),
                    (ZephirDate)lieferfrist, Bedarfsliste.GetString("Belegnummer"), belegid, 0);
                artikelBestandsbedingung.BelegPosID = Bedarfsliste.GetNullsafeInt("BapID", 0);
                if (AuftragOder == BelegTyp.Bestellung)
                    einkaufsvorschlag.Bestellungen.Add(artikelBestandsbedingung);
                else
                    einkaufsvorschlag.Aufträge.Add(artikelBestandsbedingung);
                Bedarfsliste.Next();
            }
        }
        /// <summary>
        /// Adds the remaining material need of production orders that have a selected status. Each
        /// line's need is its variable (or target) quantity plus the fixed quantity, minus the
        /// amount already taken, and it is merged into DirektArtikel by descriptions, unit category
        /// and supplier.
        /// </summary>
        private void DirektMaterialLaden(EinkaufsvorschlägeListe Ergebnisliste, ZDictionary<HashKeyGenerator, Einkaufsvorschlag> DirektArtikel)
        {
            // Reads order-level positions of production orders with status Eingesteuert,
            // Ausgesteuert or Disponiert, together with the material lines of their technology.
            // The order's own position, if any, and the linked document are joined for quantities
            // and numbers.
            string sqlstring = "SELECT b.belegID AS belegID," +
                               "COALESCE(b.belegnummer,f.aAuftragNummer) AS Belegnummer, " +
                               "tpmz.fpEKP AS fpEKP" +
                               ",f.dateWunschStart AS lieferfrist" +
                               ",b.aLieferantenBez AS GPbez" +
                               ", fap2.LieferantenID AS lieferantID" +
                               ",b.GeschaeftspartnerID AS KundenID" +
                               ",fap2.LagerplatzID" +
                               ", fap.fpSollmenge AS FapSollmenge" +
                               ",fap.fpSollmengeWE AS FapSollmengeWE" +
                               ", tpmz.aArtikelbezeichnung AS Bezeichnung1" +
                               ",f.AuftragID" +
                               ", tpmz.aBemerkung AS Bezeichnung2" +
                               ", tpmz.fpMengeVar" +
                               ",tpmz.fpMengeVarWE" +
                               ", tpmz.fpMengeFix" +
                               ",tpmz.fpMengeFixWE" +
                               ", tpmz.fpEntnommen" +
                               ",tpmz.fpEntnommenWE" +
                               ", k.aFirm1, w.aKuerzel" +
                               " FROM fertigungsauftrag f" +
                               " JOIN fertigungsauftragsposition fap2 ON f.barchiv=0 AND fap2.barchiv=0 AND f.AuftragID=fap2.AuftragID AND f.bFertigungsauftragTyp=1" +
                               " AND fap2.FapGeloeschtID IS NULL " +
                               "JOIN techposmatzuordnung tpmz ON tpmz.OberTechnologieID=f.TechnologieID" +
                               " LEFT JOIN kunden k ON k.KundenID = fap2.LieferantenID " +
                               " LEFT JOIN waehrung w ON w.waehrungID = k.WaehrungID " +
                               " LEFT JOIN fertigungsauftragsposition fap ON fap.barchiv=0 AND tpmz.TechPosMatZuordnungID=fap.TechPosMatID AND fap.fapgeloeschtid IS NULL" +
                               " LEFT JOIN feauftragbelegzuordnung fabz ON fabz.feAuftragID=f.auftragID" +
                               " LEFT JOIN einkaufbeleg b ON b.belegID=fabz.wawiBelegID" +
                               " WHERE tpmz.VariantenID<=1 AND fap2.OberpositionID IS NULL AND f.eStatus IN(" + FertigungsauftragStatus.Eingesteuert.ID.ToString() + "," + FertigungsauftragStatus.Ausgesteuert.ID.ToString() + "," + FertigungsauftragStatus.Disponiert.ID.ToString() + ")";
            if (suchstring != "")
            {
                sqlstring = sqlstring + " AND " + SucheToolkit.GetSuchString(new string[] { "tpmz.aArtikelbezeichnung" }, suchstring);
            }
            using (IDataReaderEx rec = DbConnection.Current.getResultReaderEx(sqlstring))
            while (rec.Read())
            {
                string BezeichnungOrginal1 = rec.GetString("Bezeichnung1");
                string BezeichnungOrginal2 = rec.GetString("Bezeichnung2");
                int LieferantenID = rec.GetNullsafeInt("LieferantID", 0);
                //Benötigte Menge ermitteln(Fix+Vari aus Materialien und Fertigstellungen
                WertEinheit wevar = WE.GetWertEinheit(rec, "fpMengeVar");
                // When an order position exists for the material line, its target quantity
                // replaces the variable quantity from the material assignment.
                if (!rec.IsDBNull("FapSollmenge"))
                {
                    wevar = WE.GetWertEinheit(rec, "FapSollmenge");
                }
                WertEinheit wefix = WE.GetWertEinheit(rec, "fpMengeFix");
                WertEinheit weentnommen = WE.GetWertEinheit(rec, "fpEntnommen");
                // The amount taken is subtracted only when both values have units of the same,
                // non-null category. Otherwise weErg stays 0 and the line is skipped. Example: 8
                // variable + 2 fixed − 3 taken → 7.
                WertEinheit weges = wevar + wefix;
                WertEinheit weErg = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(32));
                if (weges.AktEinheit != null && weges.AktEinheit.Kategorie != null && weentnommen.AktEinheit != null && weentnommen.AktEinheit.Kategorie != null && weges.AktEinheit.Kategorie == weentnommen.AktEinheit.Kategorie)
                {
                    weErg = weges - weentnommen;
                }
                // Lines with nothing left to supply create no suggestion.
                if (weErg.Wert <= 0)
                    continue;
                // The unit category of the remaining quantity is part of the key, so the same
                // material in different unit categories stays separate.
                Einkaufsvorschlag einkaufsvorschlag = DirektArtikel[new HashKeyGenerator(new HashKeyGenerator(new HashKeyGenerator(BezeichnungOrginal1, BezeichnungOrginal2), weErg.AktEinheit.Kategorie), LieferantenID)];
                if (einkaufsvorschlag == null)
                {
                    einkaufsvorschlag = new Einkaufsvorschlag(false, lagersplitten);
                    einkaufsvorschlag.ArtikelBedarfsAlgorithmus = this.ArtikelBedarfsAlgorithmus;
                    DirektArtikel.Add(new HashKeyGenerator(new HashKeyGenerator(new HashKeyGenerator(BezeichnungOrginal1, BezeichnungOrginal2), weErg.AktEinheit.Kategorie), LieferantenID), einkaufsvorschlag);
                    Ergebnisliste.Add(einkaufsvorschlag);
                }
                // As in DirektArtikelUndKatalogartikelLaden, the descriptive fields and price are
                // overwritten by each line that maps here.
                einkaufsvorschlag.Einheit = weErg.AktEinheit.Bezeichnung;
                einkaufsvorschlag.Bez1 = BezeichnungOrginal1;
                einkaufsvorschlag.Bez2 = BezeichnungOrginal2;
                einkaufsvorschlag.LieferantID = LieferantenID;
                einkaufsvorschlag.Lieferantenbez = rec.GetNullsafeString("aFirm1");
                string wk = rec.GetNullsafeString("aKuerzel");

                einkaufsvorschlag.währungskürzel = string.IsNullOrEmpty(wk) ? Mandant.Current.Währung.Kurzbez : wk;
                einkaufsvorschlag.EKP = rec.GetDecimal("fpEKP");
                einkaufsvorschlag.Artikelnummer = "*";
                if (!rec.IsDBNull("LagerplatzID"))
                {
                    LagerPlatz l = LagerManager.GetLagerPlatz(rec.GetInt32("LagerplatzID"));
                    if (l.Lager.Bedarfsliste)
                        einkaufsvorschlag.Lager = l;
                }
                //Vorlaufzeit Berücksichtigung bei Kunden / Lieferantenartikeln
                ZephirDate zd = rec.GetZephirDate("Lieferfrist");
                //Prüfung auf die Vorlaufzeitberücksichtigung Bst.Min,Bst.Norm,Bst.Max
                if (TageVorVorlauf != -1)
                {
                    // The buffer shift and the date check happen only when the filter is on, so
                    // with TageVorVorlauf -1 the demand entry gets the unshifted start date. A
                    // line without a start date is never filtered out.
                    if (zd != null)
                    {
                        zd = zd.AddDays(-lieferzeitpuffer);
                        decimal lz = (WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Liefervorlaufzeit > 0 ? WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Liefervorlaufzeit : 0);
                        // Same cutoff rule as for free-text positions: today + lead time +
                        // TageVorVorlauf. Here `continue` also skips the demand entry for a
                        // suggestion that has already been filled.
                        if (Util.AddDays(AktDatum, (double)(lz + TageVorVorlauf)) < zd.Datum)
                            continue;
                    }
                }

                int belegid = rec.GetNullsafeInt("BelegID", 0);
                // The production order ID goes into the demand entry; the partner text comes from
                // the linked document, if any.
                ArtikelBestandsbedingung artikelBestandsbedingung = new ArtikelBestandsbedingung(rec.GetString("GpBez"), rec.GetNullsafeInt("KundenID", 0), 0, weErg.Wert, zd, rec.GetString("Belegnummer"), belegid, rec.GetNullsafeInt("AuftragID", 0));
                einkaufsvorschlag.Aufträge.Add(artikelBestandsbedingung);
            }
        }
        /// <summary>
        /// Returns the catalog lead time of a variant, converted to the unit with ID 14, and caches
        /// it per variant. ID 0 returns 0 without touching the cache.
        /// </summary>
        private decimal GetVorlaufZeitLieferantenartikel(int VariantenID)
        {
            if (VariantenID == 0) return 0;
            else
            {
                decimal vorlaufzeit;
                // A cached value, including 0, is returned without a new query.
                if (!this.vorlaufzeitLieferantenartikel.TryGetValue(VariantenID, out vorlaufzeit))
                {
                    vorlaufzeit = decimal.MaxValue;
                    bool bHaupt = false;
                    // Only catalog rows with a positive lead time are read. BasisArtikelID is
                    // non-null when the row's supplier is the default supplier in basisartikel.
                    using (IDataReaderEx rec = DbConnection.Current.getResultReaderEx("SELECT l.fpLieferzeit,l.fpLieferzeitWE,ba.BasisArtikelID FROM lieferantenartikelstamm l LEFT JOIN basisartikel ba ON ba.DefaultLieferantID=l.LieferantID WHERE l.fpLieferzeit>0 AND l.VariantenID=" + VariantenID.ToString()))
                        while (rec.Read())
                        {
                            // Once a default-supplier row has been seen, only further
                            // default-supplier rows can lower the value.
                            if (bHaupt)
                            {
                                if (!rec.IsDBNull("BasisArtikelID"))
                                {
                                    WertEinheit lf = WE.GetWertEinheit(rec, "fpLieferzeit");
                                    if (lf.AktEinheit.Kategorie == EinheitKategorie.Zeit)
                                    {
                                        lf.ConvertTo(EinheitenTabelle.GetEinheitByID(14));
                                        if (lf.Wert < vorlaufzeit)
                                            vorlaufzeit = lf.Wert;
                                    }
                                }
                            }
                            else
                            {
                                WertEinheit lf = WE.GetWertEinheit(rec, "fpLieferzeit");
                                if (lf.AktEinheit.Kategorie == EinheitKategorie.Zeit)
                                {
                                    lf.ConvertTo(EinheitenTabelle.GetEinheitByID(14));
                                    if (!rec.IsDBNull("BasisartikelID"))
                                        bHaupt = true;
                                    // Before that, the smallest time value wins. The first
                                    // default-supplier row overrides it whatever its size.
                                    // Example: 10, 7, then default 12 → 12, then default 9 → 9.
                                    // The result depends on the order of the rows.
                                    if (lf.Wert < vorlaufzeit | bHaupt)
                                        vorlaufzeit = lf.Wert;
                                }
                            }
                        }
                    // No usable time row leaves the MaxValue marker, which is stored as 0.
                    if (vorlaufzeit == decimal.MaxValue)
                        vorlaufzeit = 0;
                    this.vorlaufzeitLieferantenartikel.Add(VariantenID, vorlaufzeit);
                }
                return vorlaufzeit;
            }
        }
        /// <summary>
        /// Lädt Lagerplanungen Bestellt,Reserviert,Verfügt,InProduktion
        /// </summary>
        private void LagerplanungenLaden(EinkaufsvorschlägeListe ErgebnisListe, int ArtID, int Lagerplanungid, bool IstLBS)
        {
            // Loads stock planning rows (ordered, produced, reserved, returns, committed) with
            // article, supplier and document data. Rows are merged into one suggestion per variant
            // and storage place key; with LBSanzeigen, stock-movement-order rows each stay
            // separate.
            ZDictionary<int, ZDictionary<int, Einkaufsvorschlag>> Einkaufsvorschläge = new ZDictionary<int, ZDictionary<int, Einkaufsvorschlag>>();
            //hier werden alle LagerplanungenEintragungen nach Lieferanten,Artikel geladen
            string sql = "SELECT DISTINCT(lp.Lagerplanungid), lp.fpMenge,lp.VariantenID,lp.aGeschaeftspartner,lp.lagerplatzID,lp.ePlanungsTyp,"
                         + "lp.WaWiBelegID,lp.dateTermin,lp.aBelegnummer,lp.WaWiBelegPosID,lp.LagerplanungID,lp.FertigungsauftragID,ba.DefaultLieferantID,ba.bBestandfuehrung,ba.eArtikelTyp,"
                         + "IFNULL(ELT(ba.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVKEinheit," +
                         "v.aBez,v.aBeschr,v.aArtikelNummer,v.fpOffsetBestell,v.fpOffsetBestellWE," +
                         "beleg.BelegTyp,bap.ePositionsTyp,bap.bKonditionsartikel, bap.fpRabatt, bap.fpEKRabatt, b.GeschaeftspartnerID AS KundenID," +
                         "IF(k.eTyp=2, k.aFirm1, NULL) AS aFirm1,kDefault.aFirm1 AS aFirm1Default,w.aKuerzel," +
                         "IF(k.eTyp=2, bap.ZugeordneterGeschaeftspartnerID, NULL) AS LieferantID,bap.ProjektID"
                         + (PPSLizenz ? ",zu.bPPSArtikelInProduktionsliste,tpmz.fpEKP" : "") +
                         " FROM lagerplanung lp " +
                         "JOIN varianten v ON v.VariantenID=lp.VariantenID " +
                         "LEFT JOIN basisartikel ba ON ba.BasisartikelID=v.BasisartikelID{0} " +
                         "LEFT JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=lp.WaWiBelegPosID " +
                         "LEFT JOIN kunden kDefault ON kDefault.KundenID = ba.DefaultLieferantID " +
                         "LEFT JOIN kunden k ON k.KundenID = bap.ZugeordneterGeschaeftspartnerID " +
                         "LEFT JOIN waehrung w ON w.waehrungID = k.WaehrungID " +
                         "LEFT JOIN ppseinheit eh ON eh.EinheitID=ba.VkEinheitID " +
                         "LEFT JOIN lagerplatz lapl ON lp.LagerplatzID=lapl.LagerplatzID " +
                         "LEFT JOIN lagerbereich labe ON labe.LagerbereichID=lapl.LagerbereichID AND labe.etyp<>" + (int)LagerTyp.Kundenbeistelllager +
                         " LEFT JOIN lagerort lo ON lo.LagerOrtID = lapl.LagerOrtID AND lo.bBedarfsliste = 1";
            // Adds the columns that the PPS part of the select list refers to; without a license
            // those columns are not selected.
            if (PPSLizenz)
                sql = sql + " LEFT JOIN produktionsartikelzuordnung zu ON zu.VariantenID=v.VariantenID LEFT JOIN techposmatzuordnung tpmz ON tpmz.techposmatzuordnungid=lp.matposid";
            sql += " LEFT JOIN einkaufbeleg b ON bap.BestellungID=b.BelegID";

            sql = sql + " LEFT JOIN einkaufbeleg beleg ON lp.WaWiBelegID=beleg.BelegID" +
                         " WHERE lp.ePlanungstyp IN(1,2,3,4) AND IFNULL(ba.bArtikelsperreEK,0)=0"
                         + " AND {1}";
            // Single-article mode. With stock-movement rows shown, IstLBS limits the query to the
            // given planning entry; otherwise stock-movement positions are left out.
            if (ArtID != 0)
            {
                sql = sql + " AND v.VariantenID=" + ArtID.ToString();
                if (LBSanzeigen)
                    sql += IstLBS ? " AND lp.LagerplanungID=" + Lagerplanungid.ToString() : " AND (bap.ePositionsTyp<>" + (int)PositionsTyp.LagerBewegungsauftrag + " OR bap.ePositionsTyp IS NULL)";
            }
            sql += " AND ba.bArchiv=0";
            if (cArtikelAnzeigen) sql += " AND v.eABCTyp='C'";
            if (!produktionsartikelAnzeigen)
                sql = sql + " AND (NOT(ba.eArtikelTyp=" + ((int)ArtikelTyp.Produktionsartikel).ToString() + "))";
            // The search filter applies only when no single article is requested.
            if (ArtID == 0 && suchstring != "")
                sql = sql + " AND " + SucheToolkit.GetSuchString(new string[] { "v.aArtikelnummer", "v.aBez" }, suchstring);
            // Nested-set check: lft >= Left and rgt <= Right selects the chosen category and all
            // its subcategories within the same root. For the root or no category, the condition
            // becomes 1=1.
            if (artikelkategorie != null && !artikelkategorie.IsRoot)
                sql = string.Format(sql, " JOIN ArtikelKategorienzuordnung agz ON v.BasisArtikelID=agz.BasisArtikelID JOIN Kategorien ka ON agz.KategorienID=ka.KategorienID",
                           " ka.lft>=" + artikelkategorie.Left.ToString() + " AND ka.rgt<=" + artikelkategorie.Right.ToString() + " AND ka.root =" + artikelkategorie.KategorieTyp.ID.ToString());
            else
                sql = string.Format(sql, "", "1=1");
            // Together with DISTINCT, this yields one row per planning entry even when joins
            // multiply rows.
            sql += " GROUP BY lp.LagerplanungID";
            // The user's ISO code picks the language from the JSON unit name below.
            IsoCode LieferantenIso = User.Current.IsoCode;
            using (IDataReaderEx rec = DbConnection.Current.getResultReaderEx(sql))
                while (rec.Read())
                {
                    ArtikelTyp AType = ArtikelTyp.GetByID(rec.GetInt32("eArtikelTyp"));
                    bool ausgegraut = false;
                    int LagerplatzID = rec.GetNullsafeInt("LagerplatzID", 0);
                    // Production articles under a PPS license are greyed out by their own flag, or
                    // by the inverted PPS setting when the flag is NULL.
                    if (PPSLizenz && AType == ArtikelTyp.Produktionsartikel)
                        ausgegraut = rec.IsDBNull("bPPSArtikelInProduktionsliste") ? !prodArtikelInBedarfsliste : rec.GetInt16("bPPSArtikelInProduktionsliste") != 0;
                    if (ausgegraut && delegierteAusblenden)
                        continue;
                    // Articles without stock keeping are taken only when ArtikelOhneLagerpflege is
                    // set.
                    if ((!rec.GetBoolean("bBestandfuehrung")) && !ArtikelOhneLagerpflege)
                        continue;
                    int VariaKey = rec.GetInt32("VariantenID");

                    // The storage place key follows lagersplitten, as in BestellvorschlägeLaden.
                    Einkaufsvorschlag result = Einkaufsvorschläge[VariaKey] == null ? null: Einkaufsvorschläge[VariaKey][lagersplitten ? LagerplatzID : lagerplatzdummy];


                    PositionsTyp rPostype = PositionsTyp.Position;
                    rPostype = (PositionsTyp)(rec.GetNullsafeInt("ePositionsTyp", 0));

                    // With LBSanzeigen, a stock-movement row always gets a fresh suggestion and is
                    // not registered in the lookup, so every such planning entry stays a row of
                    // its own.
                    if (LBSanzeigen && rPostype == PositionsTyp.LagerBewegungsauftrag)
                        result = null;



                    // New suggestions are added to the working list at once, even if the due-date
                    // filter below later skips this row's quantities.
                    if (result == null)
                    {

                        result = new Einkaufsvorschlag(false, lagersplitten);
                        if (LBSanzeigen)
                        {
                            result.LagerplanungID = rec.GetInt32("LagerplanungID");
                            result.postyp = rPostype;
                        }
                        result.ArtikelBedarfsAlgorithmus = this.ArtikelBedarfsAlgorithmus;
                        ErgebnisListe.Add(result);
                        if (!(LBSanzeigen && rPostype == PositionsTyp.LagerBewegungsauftrag))
                        {
                            if (Einkaufsvorschläge.ContainsKey(VariaKey))
                                Einkaufsvorschläge[VariaKey].Add(lagersplitten ? LagerplatzID : lagerplatzdummy, result);
                            else
                                Einkaufsvorschläge.Add(VariaKey, new ZDictionary<int, Einkaufsvorschlag>() { { lagersplitten ? LagerplatzID : lagerplatzdummy, result } });
                        }
                    }
                    else
                    {
                        // A reused entry takes the planning ID and position type of the latest
                        // row.
                        result.LagerplanungID = rec.GetInt32("LagerplanungID");
                        result.postyp = rPostype;
                    }

                    // Article, supplier, descriptions, unit and article number are set again from
                    // every row; the last row read for a key wins.
                    result.ArtikelID = VariaKey;
                    result.Ausgegraut = ausgegraut;
                    result.ProjektID = rec.GetNullableInt("ProjektID");
                    int lfaID = rec.GetNullsafeInt("DefaultLieferantID", 0);
                    // A supplier on the document position takes precedence over the article's
                    // default supplier.
                    int lf2AID = rec.GetNullsafeInt("LieferantID", 0);
                    if (lf2AID == 0)
                        result.LieferantID = lfaID;
                    else
                        result.LieferantID = lf2AID;
                    if (string.IsNullOrEmpty(rec.GetNullsafeString("aFirm1")))
                        result.Lieferantenbez = rec.GetNullsafeString("aFirm1Default");
                    else
                        result.Lieferantenbez = rec.GetNullsafeString("aFirm1");

                    string wk = rec.GetNullsafeString("aKuerzel");

                    result.währungskürzel = string.IsNullOrEmpty(wk) ? Mandant.Current.Währung.Kurzbez : wk;
                    result.BestellungpositionID = rec.GetNullsafeInt("WaWiBelegPosID", 0);
                    result.Bez1 = rec.GetString("aBez");
                    result.Bez2 = rec.GetString("aBeschr");
                    result.Einheit = new ZJson(LieferantenIso, rec.GetString("aVKEinheit")).GetString();
                    result.Artikelnummer = rec.GetString("aArtikelNummer");

                    // Without a storage place, the standard storage is used and LeeresLager is
                    // set; BestellvorschlägeLaden lets an entry with a real place replace such an
                    // entry.
                    if (LagerplatzID > 0)
                        result.Lager = LagerManager.GetLagerPlatz(LagerplatzID);
                    else
                    {
                        result.Lager = LagerEinrichtung.GetEinrichtung().Standardlager;
                        result.LeeresLager = true;
                    }

                    // Variant-specific order offset; when it is non-zero it replaces the
                    // configured lead time below.
                    WertEinheit dlzoff = WE.GetWertEinheit(rec, "fpOffsetBestell");
                    ZephirDate Termin = (ZephirDate)rec.GetDateTime("dateTermin");
                    if (Termin != null)
                    {
                        if (!DateTime.MinValue.Equals(Termin.Datum))
                        {
                            // The buffer moves real due dates earlier; a MinValue date is left as
                            // it is.
                            Termin = Termin.AddDays(-lieferzeitpuffer);
                        }
                    }


                    // Rows of articles with a valid ID are skipped when the shifted date lies
                    // after today + lead time + catalog lead time + TageVorVorlauf. Example:
                    // offset 0, configured 3, catalog 7, TageVorVorlauf 5 → cutoff today + 15.
                    if (TageVorVorlauf != -1)
                    {
                        if (Termin != null && result.ArtikelID.IsValidID())
                        {
                            decimal vlz;
                            if (dlzoff != null && dlzoff.Wert != 0)
                                vlz = dlzoff.Convert(EinheitenTabelle.GetEinheitByID(14)).Wert;
                            else
                            {
                                vlz = (WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Liefervorlaufzeit > 0 ? WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().Liefervorlaufzeit : 0);
                            }
                            vlz += GetVorlaufZeitLieferantenartikel(VariaKey);
                            if (Util.AddDays(AktDatum, (double)(vlz + TageVorVorlauf)) < Termin.Datum)
                                continue;
                        }
                    }



                    LagerplanungsTyp Ltyp = LagerplanungsTyp.GetByID(rec.GetInt32("ePlanungsTyp"));
                    decimal menge = rec.GetDecimal("fpMenge");
                    // The row's quantity is added to the total of its planning type; types not
                    // listed here add nothing.
                    if (Ltyp == LagerplanungsTyp.Bestellt)
                        result.Bestellt += menge;
                    else if (Ltyp == LagerplanungsTyp.Produziert)
                        result.Produziert += menge;
                    else if (Ltyp == LagerplanungsTyp.Reserviert)
                        result.Reserviert += menge;
                    else if (Ltyp == LagerplanungsTyp.Rückgabe)
                        result.Rückgabe += menge;
                    else if (Ltyp == LagerplanungsTyp.Rücknahme)
                        result.Rücknahme += menge;
                    else if (Ltyp == LagerplanungsTyp.Verfügt)
                        result.Verfügt += menge;
                    // Overwritten by every row: without PPS it is 0. The catalog lookup or the
                    // under-minimum loader can set it again later.
                    result.EKP = PPSLizenz ? rec.GetNullsafeDecimal("fpEKP") : 0;
                    // Committed and return-taking rows from sales documents set the customer of
                    // the suggestion.
                    if (Ltyp == LagerplanungsTyp.Verfügt || Ltyp == LagerplanungsTyp.Rücknahme)
                    {
                        if (!rec.IsDBNull("BelegTyp") && BelegTypen.IstVerkaufbeleg((BelegTyp)rec.GetInt32("BelegTyp")))
                        {
                            result.KundenID = rec.GetNullsafeInt("KundenID", 0);
                        }
                    }

                    // Once a row has marked the entry as a condition article, the flag stays set
                    // for the rest of the load.
                    result.KonditionsArtikel = result.KonditionsArtikel || rec.GetNullsafeBoolean("bKonditionsartikel");
                    if (result.KonditionsArtikel)
                    {
                        // A failure while reading the discount columns is ignored and keeps the
                        // earlier discounts.
                        try
                        {
                            decimal? fpRabatt = rec.GetNullableDecimal("fpRabatt");
                            decimal? fpEKrabatt = rec.GetNullableDecimal("fpEKRabatt");
                            if (fpRabatt.HasValue)
                            { result.Rabatt = fpRabatt.Value; }
                            if (fpEKrabatt.HasValue)
                            { result.lieferantenrabatt = rec.GetDecimal("fpEKRabatt"); }
                        }
                        catch
                        {
                            //Keine Position
                        }
                    }


                    // The demand entry has no customer ID but carries the planning type, document
                    // and production order references.
                    ArtikelBestandsbedingung artikelbestandsbedingung = new ArtikelBestandsbedingung(rec.GetString("aGeschaeftspartner"), 0, VariaKey,
                        menge, Termin, rec.GetString("aBelegnummer"),
                        rec.GetNullsafeInt("WaWiBelegID", 0), rec.GetNullsafeInt("FertigungsauftragID", 0), Ltyp);
                    artikelbestandsbedingung.BelegPosID = rec.GetNullsafeInt("WaWiBelegPosID", 0);
                    artikelbestandsbedingung.LagerplanungID = rec.GetInt32("LagerplanungID");
                    // The entry is listed unless it comes from a call-off type that is excluded.
                    // Example: mitAbrufAufträgen false and type AbrufAuftrag → not listed. The
                    // quantity totals above include such rows; BestellvorschlägeLaden subtracts
                    // them per storage place later.
                    if ((mitAbrufAufträgen && mitAbrufBestellungen) || rec.IsDBNull("BelegTyp") ||
                        ((mitAbrufAufträgen || rec.GetInt32("BelegTyp") != (int)BelegTyp.AbrufAuftrag) &&
                         (mitAbrufBestellungen || rec.GetInt32("BelegTyp") != (int)BelegTyp.Bestellung)))
                    {
                        // Production rows go to Fertigungsaufträge, purchase rows to Bestellungen
                        // and all others to Aufträge; after that the catalog lookup runs for the
                        // suggestion.
                        if (Ltyp == LagerplanungsTyp.Bestellt)
                            result.Bestellungen.Add(artikelbestandsbedingung);
                        else if (Ltyp == LagerplanungsTyp.Produziert)
                            result.Fertigungsaufträge.Add(artikelbestandsbedingung);
                        else
                            result.Aufträge.Add(artikelbestandsbedingung);
                        //bei jedem Artikel den Lieferantenkatalog laden
                        result = Lieferantenkatalogladen(result);
                    }
                }
        }

        /// <summary>
        /// lädt den EKP aus dem Lieferantenkatalog und prüft auf Eindeutigkeit
        /// </summary>
        private Einkaufsvorschlag Lieferantenkatalogladen(Einkaufsvorschlag Vorschlag)
        {
            // Fills the catalog data and price only when exactly one catalog entry exists for the
            // article (and for the supplier, when one is known). The check runs at most once per
            // suggestion because of the LieferantenartikelkatalogGeprüft flag.
            Lieferantenkatalog lav = null;
            if (Vorschlag.ArtikelID.IsValidID() && Vorschlag.Lieferantenartikel == null && !Vorschlag.LieferantenartikelkatalogGeprüft)
            {
                // Grouping by variant with both counts equal to 1 returns a row only when the
                // match is unique; several suppliers or entries give no row.
                string selStr = "SELECT l.LieferantenArtikelstammID, l.LieferantID, l.variantenID, k.afirm1, l.fpRabatt FROM lieferantenartikelstamm l " +
                                " JOIN kunden k ON k.kundenID = l.LieferantID " +
                                "WHERE l.VariantenID=" + Vorschlag.ArtikelID.ToString() + (Vorschlag.LieferantID.IsValidID() ? " AND l.LieferantID =" + Vorschlag.LieferantID.ToString() : "") + " GROUP BY variantenID HAVING COUNT(LieferantID) = 1 AND COUNT(l.LieferantenArtikelstammID) = 1";

                using (IDataReaderEx rec = DbConnection.Current.getResultReaderEx(selStr))
                {
                    //nur wenn genau ein Datensatz vorhanden wird der EKP aus dem KAtalog gezogen
                    if (rec.Read())
                    {
                        lav = new Lieferantenkatalog(rec.GetInt32("LieferantenArtikelstammID"));
                        // Price per unit is list price divided by quantity per price. Example: 50
                        // per 10 → 5.
                        Vorschlag.EKP = (lav.Listenpreis / lav.MengeProPreis);
                        Vorschlag.Rabatt = lav.Rabattgruppe;
                        Vorschlag.Lieferantenrabatt = rec.GetDecimal("fpRabatt");
                        Vorschlag.Lieferantenartikel = lav;
                        Vorschlag.BestellNr = lav.Bestellnummer;
                        Vorschlag.Artikelnummer = lav.Artikel.Artikelnummer;
                        // The catalog supplier fills in only when the suggestion has no valid
                        // supplier yet.
                        if (!Vorschlag.LieferantID.IsValidID())
                        {
                            Vorschlag.LieferantID = rec.GetInt32("LieferantID");
                            Vorschlag.Lieferantenbez = rec.GetNullsafeString("afirm1");
                        }
                    }
                    // Set even when no unique entry was found, so later calls for this suggestion
                    // skip the query.
                    Vorschlag.LieferantenartikelkatalogGeprüft = true;
                }
            }
            return Vorschlag;
        }
        /// <summary>
        /// Lädt die permanenten Einkaufsvorschläge der Bedarfsliste
        /// </summary>
        private Dictionary<Einkaufsvorschlag, decimal> PermanenteEinkaufsvorschlägeLaden(EinkaufsvorschlägeListe Einkaufsvorschläge, int ArtID)
        {
            // Loads stored needs-list rows that have no external-service record. The UNION has
            // three parts: rows linked to a variant, rows linked to a catalog article, and rows
            // linked to neither. Each row becomes a suggestion that is appended to the given list,
            // and the returned dictionary maps each suggestion to its summed MengeVK.
            Dictionary<Einkaufsvorschlag, decimal> permanentMengen = new Dictionary<Einkaufsvorschlag, decimal>();
            // The three selects must have the same number of columns; the linked part supplies the
            // article type and the others a constant 0.
            string sqlVerknüpft =
                "SELECT b.BedarfslisteID,ba.eArtikelTyp,fl.FlID";
            string sqlLieferant =
                "SELECT b.BedarfslisteID,0,fl.FlID";
            string sqlFremd =
                "SELECT b.BedarfslisteID,0,fl.FlID";
            // The PPS column is added to all three parts so that the UNION stays aligned.
            if (PPSLizenz)
            {
                sqlVerknüpft += ",zu.bPPSArtikelInProduktionsliste ";
                sqlLieferant += ",0";
                sqlFremd += ",0";
            }
            sqlVerknüpft += " FROM bedarfsliste b JOIN varianten v ON v.VariantenID=b.VariantenID JOIN basisartikel ba ON ba.BasisartikelID=v.BasisartikelID {0} " +
                            "LEFT JOIN fremdleistung fl ON fl.einkaufvorschlagid=b.bedarfslisteid";
            sqlLieferant += " FROM bedarfsliste b " +
                            "LEFT JOIN lieferantenartikelstamm lak ON lak.LieferantenArtikelstammID=b.LieferantenArtikelstammID {0} " +
                            "LEFT JOIN fremdleistung fl ON fl.einkaufvorschlagid=b.bedarfslisteid";
            // This part has no placeholders and no string.Format is applied to it; it takes only
            // rows without variant, catalog article and external service.
            sqlFremd += " FROM bedarfsliste b " +
                            "LEFT JOIN fremdleistung fl ON fl.einkaufvorschlagid=b.bedarfslisteid " +
                            "WHERE b.variantenID IS NULL AND b.LieferantenartikelstammID IS NULL AND fl.FlID IS NULL GROUP BY BedarfslisteID";

            if (PPSLizenz)
                sqlVerknüpft += " LEFT JOIN produktionsartikelzuordnung zu ON zu.variantenID = b.variantenID";

            sqlVerknüpft += " WHERE (fl.flid IS NULL) AND {1}";
            sqlLieferant += " WHERE (fl.flid IS NULL) AND {1}";
            sqlVerknüpft += " AND ba.bArchiv=0";
            // Archived variants or catalog entries exclude their rows.
            sqlLieferant += " AND lak.bArchiv=0";

            // The C-article filter applies only to the variant-linked part.
            if (cArtikelAnzeigen) sqlVerknüpft += " AND v.eABCTyp='C'";
            if (ArtID != 0)
            {
                sqlVerknüpft = sqlVerknüpft + " AND b.VariantenID=" + ArtID.ToString();
                sqlLieferant = sqlLieferant + " AND lak.VariantenID=" + ArtID.ToString();
            }
            else
            {

                // The local name hides the field. A result of "(1=1)" means no search filter and
                // is not appended.
                string suchstring = SucheToolkit.GetSuchString(new string[] { "v.aArtikelnummer", "v.aBez", "b.abez1" }, this.suchstring);
                if (suchstring != "(1=1)") sqlVerknüpft = sqlVerknüpft + " AND " + suchstring;
                suchstring = SucheToolkit.GetSuchString(new string[] { "lak.aBestellnummer", "lak.aBezeichnung1", "lak.aBezeichnung2" }, this.suchstring);
                if (suchstring != "(1=1)") sqlLieferant = sqlLieferant + " AND " + suchstring;
            }
            // Variant-linked rows use the article category assignment, and catalog-linked rows use
            // the catalog category assignment, with the same nested-set bounds.
            if (artikelkategorie != null && !artikelkategorie.IsRoot)
            {
                sqlVerknüpft = string.Format(sqlVerknüpft, " JOIN ArtikelKategorienzuordnung agz ON v.BasisArtikelID=agz.BasisArtikelID JOIN Kategorien ka ON agz.KategorienID=ka.KategorienID",
                                            " ka.lft>=" + artikelkategorie.Left.ToString() + " AND ka.rgt<=" + artikelkategorie.Right.ToString() + " AND ka.root =" + artikelkategorie.KategorieTyp.ID.ToString());

                sqlLieferant = string.Format(sqlLieferant, " JOIN lieferantenartikelkategorienzuordnung lgz ON lak.LieferantenArtikelstammID=lgz.LieferantenArtikelstammID JOIN Kategorien ka ON lgz.KategorienID=ka.KategorienID",
                                            " ka.lft>=" + artikelkategorie.Left.ToString() + " AND ka.rgt<=" + artikelkategorie.Right.ToString() + " AND ka.root =" + artikelkategorie.KategorieTyp.ID.ToString());
            }
            else
            {
                sqlVerknüpft = string.Format(sqlVerknüpft, "", "1=1");
                sqlLieferant = string.Format(sqlLieferant, "", "1=1");
            }
            // Column names come from the first select, so eArtikelTyp can be read for every row.
            // UNION removes identical rows.
            string sqlString = sqlVerknüpft + " UNION " + sqlLieferant + " UNION " + sqlFremd;
            using (DataReaderEx rec = DbConnection.Current.getResultReaderEx(sqlString))
            {
                while (rec.Read())
                {
                    // The suggestion is built from its stored needs-list ID.
                    Einkaufsvorschlag einkäufe = new Einkaufsvorschlag(rec.GetInt32("BedarfslisteID"), lagersplitten);
                    ArtikelTyp AType = ArtikelTyp.GetByID(rec.GetInt32("eArtikelTyp"));
                    bool ausgegraut = false;

                    // Catalog-linked and free rows return 0 as article type.
                    if (PPSLizenz && AType == ArtikelTyp.Produktionsartikel)
                    {
                        if (rec.IsDBNull("bPPSArtikelInProduktionsliste"))
                            ausgegraut = !prodArtikelInBedarfsliste;
                        else
                            ausgegraut = rec.GetInt16("bPPSArtikelInProduktionsliste") != 0;
                    }
                    einkäufe.ArtikelBedarfsAlgorithmus = this.ArtikelBedarfsAlgorithmus;
                    einkäufe.Ausgegraut = ausgegraut;
                    // Appended directly to the returned result list; the dictionary adds MengeVK
                    // when the key is already present.
                    Einkaufsvorschläge.Add(einkäufe);
                    //Dictionary permanentMengen --> wird weiter unten für ZuListeHinzufügen benötigt
                    if (!permanentMengen.ContainsKey(einkäufe))
                        permanentMengen.Add(einkäufe, einkäufe.MengeVK);
                    else
                        permanentMengen[einkäufe] = permanentMengen[einkäufe] + einkäufe.MengeVK;

                }
            }
            return permanentMengen;
        }
        /// <summary>
        /// Adds open production quantities for articles in the working list. It reads unfinished
        /// production orders of each article's technology and, for each order, adds target plus
        /// extra quantity minus stored quantity, converted from the PPS unit to the sales unit, to
        /// InProduktion.
        /// </summary>
        private void ProduktionsMengenBerücksichtigen(EinkaufsvorschlägeListe ErgebnisListe)
        {
            // Article IDs are added once per new key; with splitting, an article can appear once
            // for each storage place.
            System.Collections.ArrayList varianten = new System.Collections.ArrayList();
            System.Collections.ArrayList Lagerplatz = new System.Collections.ArrayList();
            ZDictionary<int, ZDictionary<int, Einkaufsvorschlag>> result = new ZDictionary<int, ZDictionary<int, Einkaufsvorschlag>>();

            foreach (Einkaufsvorschlag ekv in ErgebnisListe)
            {
                if (ekv.ArtikelID.IsValidID())
                {
                    int LagerplatzID = lagersplitten ? (ekv.Lager == null ? 0 : ekv.Lager.ID) : lagerplatzdummy;

                    if (ekv.ArtikelID.IsValidID())
                    {
                        if (!result.ContainsKey(ekv.ArtikelID) || !result[ekv.ArtikelID].ContainsKey(LagerplatzID))
                        {
                            varianten.Add(ekv.ArtikelID);
                            if (!result.ContainsKey(ekv.ArtikelID))
                                result.Add(ekv.ArtikelID, new ZDictionary<int, Einkaufsvorschlag>() { { LagerplatzID, ekv } });
                            else
                                result[ekv.ArtikelID].Add(LagerplatzID, ekv);
                            // Storage place IDs for the optional place filter, collected only when
                            // splitting.
                            if (lagersplitten && !Lagerplatz.Contains(LagerplatzID))
                                Lagerplatz.Add(LagerplatzID);
                        }
                    }
                }
            }
            // Without any article, an empty IN list would be built, so the method returns early.
            if (varianten.Count == 0)
            {
                return;
            }
            string sqlString = "SELECT ba.eArtikeltyp, v.VariantenID, ba.fpFaktorVKzuPPS, ba.ppsEinheitID, fe.fpSollMenge AS FASollMenge, fe.fpSollMengeWE AS FASollMengeWE, fe.fpZusatzMenge AS FAZusatzMenge, fe.fpZusatzMengeWE AS FAZusatzMengeWE, fe.eStatus, fe.eArt, fe.aAuftragnummer, fap.fpEingelagert,fap.fpEingelagertWE, fe.AuftragID,lz.lagerplatzID";
            if (PPSLizenz) sqlString += ", zu.bPPSArtikelInProduktionsliste";
            sqlString += " FROM varianten v"
                       + " JOIN fertigungsauftrag fe ON fe.barchiv=0 AND v.TechnologieID = fe.OriginalTechnologieID AND fe.bFertigungsauftragTyp = 1"
                       + " JOIN fertigungsauftragsposition fap ON fap.barchiv=0 AND (fap.oberpositionID IS NULL) AND fe.AuftragID = fap.AuftragID"
                       + " LEFT JOIN lagerplatz lz ON fap.lagerplatzID=lz.lagerplatzID";
            // The place list is appended to the join condition on lagerplatz, because the
            // following inner join on lagerort comes after it.
            if (lagersplitten && Lagerplatz.Count > 0)
            {
                sqlString = sqlString + " AND lz.lagerplatzID IN (" + ((int)Lagerplatz[0]).ToString();
                for (int i = 1; i < Lagerplatz.Count; i++)
                {
                    sqlString = sqlString + ", " + ((int)Lagerplatz[i]).ToString();
                }
                sqlString += ")";
            }
            sqlString += " JOIN lagerort lo ON lo.LagerOrtID = lz.LagerOrtID AND lo.bBedarfsliste = 1"
                       + " JOIN Basisartikel ba ON v.BasisartikelID = ba.BasisartikelID";
            if (PPSLizenz) sqlString += " LEFT JOIN produktionsartikelzuordnung zu ON zu.variantenID = v.variantenID";
            sqlString = sqlString + " WHERE v.VariantenID IN (" + ((int)varianten[0]).ToString();
            for (int i = 1; i < varianten.Count; i++)
                sqlString = sqlString + ", " + ((int)varianten[i]).ToString();
            // Completed production orders are left out; all other statuses count.
            sqlString = sqlString + ") AND ba.bArchiv=0 AND NOT (fe.eStatus =" + ((int)FertigungsauftragStatus.Abgeschlossen).ToString() + ")";

            if (suchstring != "")
                sqlString = sqlString + " AND " + SucheToolkit.GetSuchString(new string[] { "v.aArtikelnummer", "v.aBez" }, suchstring) + " ";
            using (IDataReaderEx rec = DbConnection.Current.getResultReaderEx(sqlString))
                while (rec.Read())
                {
                    ArtikelTyp AType = ArtikelTyp.GetByID(rec.GetInt32("eArtikelTyp"));
                    bool ausgegraut = false;
                    if (PPSLizenz && AType == ArtikelTyp.Produktionsartikel)
                    {
                        if (rec.IsDBNull("bPPSArtikelInProduktionsliste"))
                            ausgegraut = !prodArtikelInBedarfsliste;
                        else
                            ausgegraut = rec.GetInt16("bPPSArtikelInProduktionsliste") != 0;
                    }
                    // Greyed-out production articles are skipped only when delegated articles are
                    // hidden.
                    if (ausgegraut && delegierteAusblenden)
                        continue;
                    int VariantenID = rec.GetInt32("VariantenID");
                    int LagerplatzID = rec.GetNullsafeInt("lagerplatzID", 0);
                    // With splitting, rows whose place has no suggestion are ignored.
                    Einkaufsvorschlag einkaufsvorschlag = result[VariantenID]==null?null : result[VariantenID][lagersplitten?LagerplatzID : lagerplatzdummy];
                                if (einkaufsvorschlag != null)
                                {
                                    // Target and extra quantity are added to zero in the article's
                                    // PPS unit, and stored quantity is subtracted; each step is
                                    // taken only when the unit category matches.
                                    WertEinheit pps = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(rec.GetInt32("ppsEinheitID")));
                                    WertEinheit sollmenge = WE.GetWertEinheit(rec, "FASollMenge");
                                    WertEinheit zusatzmenge = WE.GetWertEinheit(rec, "FAZusatzMenge");
                                    WertEinheit gefertigt = WE.GetWertEinheit(rec, "fpEingelagert");
                                    if (sollmenge.AktEinheit.Kategorie == pps.AktEinheit.Kategorie)
                                        pps += sollmenge;
                                    if (zusatzmenge.AktEinheit.Kategorie == pps.AktEinheit.Kategorie)
                                        pps += zusatzmenge;
                                    if (gefertigt.AktEinheit.Kategorie == pps.AktEinheit.Kategorie)
                                        pps -= gefertigt;
                                    decimal pFaktorVK2pps = rec.GetDecimal("fpFaktorVKzuPPS");
                                    if (pFaktorVK2pps == 0) pFaktorVK2pps = 1;

                                    // A factor of 0 counts as 1. Example: 100 target + 10 extra −
                                    // 30 stored = 80, factor 4 → 20 in the sales unit.
                                    decimal Menge = pps.Wert / pFaktorVK2pps;
                                    //Nur bei Nicht UngültigenAuftrag eintragen   Damit Ungültige nicht zu muss sind.
                                    if (rec.GetInt32("eStatus") != (int)FertigungsauftragStatus.Eingesteuert)
                                        einkaufsvorschlag.Fertigungsaufträge.Add(new ArtikelBestandsbedingung("", 0, VariantenID, Menge, null, FertigungsauftragArt.GetAuftragArtKürzel(rec.GetInt32("eArt")) + rec.GetString("aAuftragnummer"), 0, rec.GetNullsafeInt("AuftragID", 0)));
                                    // Only positive remaining quantities raise InProduktion; the
                                    // order itself is listed above even when its quantity is 0 or
                                    // negative.
                                    if (Menge > 0)
                                        einkaufsvorschlag.InProduktion += Menge;
                                    // Overwritten for each order row of the suggestion.
                                    einkaufsvorschlag.Ausgegraut = ausgegraut;
                                }
                }
        }

        private void StammartikelUnterMindestBestandLaden(ArtikelBedarfsAlgorithmus Alg, EinkaufsvorschlägeListe ErgebnisListe, int ArtID, bool ProduktionsartikelAnzeigen)
        {
            //Benutzer IsoCode holen für evtl Lieferanten Firmen Name;
            IsoCode LieferantenIso = User.Current.IsoCode;
            //Vorgänger aus DB holen da er ggf nicht neu gelesen wird (nurbei Kategorie Wechsel UnterArtikel);
            int VariaKey = ArtID;

            // Lookup from the current working list; for each article and place key, the first
            // entry found is reused.
            Dictionary<int, Dictionary<int, Einkaufsvorschlag>> einkaufsvorschlägeVarianten = new Dictionary<int, Dictionary<int, Einkaufsvorschlag>>();
            foreach (Einkaufsvorschlag  e in ErgebnisListe)
            {
                int LagerplatzID = lagersplitten ? (e.Lager == null ? 0 : e.Lager.ID) : lagerplatzdummy;

                if (e.ArtikelID.IsValidID())
                {
                    if (einkaufsvorschlägeVarianten.ContainsKey(e.ArtikelID))
                    {
                        if (!einkaufsvorschlägeVarianten[e.ArtikelID].ContainsKey(LagerplatzID))
                            einkaufsvorschlägeVarianten[e.ArtikelID].Add(LagerplatzID, e);
                    }
                    else
                        einkaufsvorschlägeVarianten.Add(e.ArtikelID, new System.Collections.Generic.Dictionary<int, Einkaufsvorschlag>() { { LagerplatzID, e } });
                }
            }

            string bestandsCheck;
            // Minimum and min/max use stock < minimum. Norm uses stock < the larger of norm and
            // minimum; example: norm 5, minimum 8 → compared with 8. Zero stock uses stock < 0.
            if (Alg == ArtikelBedarfsAlgorithmus.MinBestand || Alg == ArtikelBedarfsAlgorithmus.MinMaxBestand)
                bestandsCheck = "lv.fpBestand<lv.fpMinBestand ";
            else if (Alg == ArtikelBedarfsAlgorithmus.NormBestand)
                bestandsCheck = "lv.fpBestand<IF(lv.fpNormBestand<lv.fpMinBestand,lv.fpMinBestand,lv.fpNormBestand) ";
            else if (Alg == ArtikelBedarfsAlgorithmus.NullBestand)
                bestandsCheck = "lv.fpBestand<0 ";
            else if (Alg == ArtikelBedarfsAlgorithmus.NurNachAufträgen)
                return; //keine Behandlung der Mindestbestände wenn "nur nach Aufträgen" vorgewählt
            else
                throw new InvalidOperationException(); //unbekannter Enum-Wert

            // Sums stock and thresholds per place and variant for locations flagged for the needs
            // list. It excludes the goods-out storage area, locked locations and areas, and places
            // that still have ordered, committed or reserved quantities.
            string sqlstr = "SELECT b.eArtikeltyp,l.kundenID AS lieferantID,v.aBez AS artikelbez,l.aFirm1 AS lieferantenbez," +
                            "v.aArtikelnummer,lv.VariantenID,lv.LagerplatzID," +
                            "IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEinheit," +
                            "SUM(lv.fpBestand) AS bestand,SUM(lv.fpNormbestand) AS norm,SUM(lv.fpMinBestand) AS minbestand,SUM(lv.fpMaxBestand) AS maxbestand, " +
                                "v.DefaultLagerplatzID,l.aFirm1,w.aKuerzel "
                                + (PPSLizenz ? ",zu.bPPSArtikelInProduktionsliste " : "") +
                                "FROM lagervariante lv LEFT JOIN varianten v ON lv.VariantenID=v.VariantenID LEFT JOIN basisartikel b ON b.BasisartikelID=v.BasisartikelID "
                                + "LEFT JOIN lagerplatz lp ON lv.LagerplatzID=lp.LagerplatzID "
                                + "LEFT JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID "
                                + "JOIN lagerort lo ON lo.LagerOrtID=lp.LagerOrtID AND lo.bBedarfsliste=1 "
                                + "JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID "
                                + "LEFT JOIN kunden l ON b.defaultlieferantID=l.kundenID{0} " +
                                "LEFT JOIN waehrung w ON w.waehrungID = l.WaehrungID" + (PPSLizenz ? " LEFT JOIN produktionsartikelzuordnung zu ON zu.VariantenID=v.VariantenID" : "")
                                + " WHERE {1} AND IFNULL(b.bArtikelsperreEK,0)=0 AND lp.LagerbereichID<>" + Lager.GetWarenausgangsLager().ID.ToString()
                                + " AND lo.bLagerSperre=0 AND lb.bBereichsperre=0 AND " + bestandsCheck
                                + "AND lv.fpBestellt=0 AND lv.fpVerfuegt=0 AND IFNULL(lv.fpReserviert,0)=0";
            // A single article overrides the search filter.
            if (ArtID != 0)
                sqlstr = sqlstr + " AND v.variantenID=" + ArtID.ToString();
            else if (suchstring != "")
                sqlstr = sqlstr + " AND " + SucheToolkit.GetSuchString(new string[] { "v.aArtikelnummer", "v.aBez" }, suchstring);
            sqlstr += " AND b.bArchiv=0";
            if (!ProduktionsartikelAnzeigen)
                sqlstr = sqlstr + " AND b.eArtikelTyp<>" + ((int)ArtikelTyp.Produktionsartikel).ToString();
            if (artikelkategorie != null && !artikelkategorie.IsRoot)
                sqlstr = string.Format(sqlstr, " JOIN ArtikelKategorienzuordnung agz ON v.BasisArtikelID=agz.BasisArtikelID JOIN Kategorien ka ON agz.KategorienID=ka.KategorienID",
                                               " ka.lft>=" + artikelkategorie.Left.ToString() + " AND ka.rgt<=" + artikelkategorie.Right.ToString() + " AND ka.root =" + artikelkategorie.KategorieTyp.ID.ToString());
            else
                sqlstr = string.Format(sqlstr, "", " 1=1");
            if (cArtikelAnzeigen) sqlstr += " AND v.eABCTyp='C'";

            // One row per storage place and variant, even when splitting is off; those rows then
            // share the placeholder key.
            sqlstr += " GROUP BY lp.LagerplatzID,lv.VariantenID";

            LagerPlatz standardlager = LagerEinrichtung.GetEinrichtung().Standardlager;
            using (IDataReaderEx rec = DbConnection.Current.getResultReaderEx(sqlstr))
            while (rec.Read())
            {
                    ArtikelTyp AType = ArtikelTyp.GetByID(rec.GetInt32("eArtikelTyp"));
                    bool ausgegraut = false;
                    if (PPSLizenz && AType == ArtikelTyp.Produktionsartikel)
                    {
                        if (rec.IsDBNull("bPPSArtikelInProduktionsliste"))
                            ausgegraut = !prodArtikelInBedarfsliste;
                        else
                            ausgegraut = rec.GetInt16("bPPSArtikelInProduktionsliste") != 0;
                    }

                    if (ausgegraut && delegierteAusblenden)
                        continue;

                    // Stock numbers from this query are not stored on the suggestion; the stock is
                    // added later by BestellvorschlägeLaden.
                    VariaKey = rec.GetInt32("VariantenID");
                    int LagerplatzID = rec.GetInt32("LagerplatzID");

                    int LP = lagersplitten ? LagerplatzID : lagerplatzdummy;
                    // With splitting off, every place of a variant maps to the placeholder key, so
                    // only the first row creates a suggestion.
                    Einkaufsvorschlag result = !einkaufsvorschlägeVarianten.ContainsKey(VariaKey) || !einkaufsvorschlägeVarianten[VariaKey].ContainsKey(LP) ? null : einkaufsvorschlägeVarianten[VariaKey][LP];

                    if (result == null)
                    {
                        result = new Einkaufsvorschlag(false, lagersplitten);
                        ErgebnisListe.Add(result);
                        if (einkaufsvorschlägeVarianten.ContainsKey(VariaKey))
                        {
                            if (!einkaufsvorschlägeVarianten[VariaKey].ContainsKey(LP))
                                einkaufsvorschlägeVarianten[VariaKey].Add(LP, result);
                        }
                        else
                            einkaufsvorschlägeVarianten.Add(VariaKey, new System.Collections.Generic.Dictionary<int, Einkaufsvorschlag>() { { LP, result } });

                        result.ArtikelID = VariaKey;
                        result.Ausgegraut = ausgegraut;
                        if (!lagersplitten)
                        {
                            // Without splitting, the variant's default place is used when it is
                            // set, otherwise the row's place. If no place is found, Lager stays
                            // null and is filled in the price loop below.
                            int lagerplatz = rec.GetNullsafeInt("DefaultLagerplatzID", 0);
                            LagerPlatz l = LagerManager.GetLagerPlatzEx(lagerplatz > 0? lagerplatz:LagerplatzID);
                            if (l != null)
                            {
                                result.Lager = l;
                            }
                        }
                        else
                        {
                            LagerPlatz l = LagerManager.GetLagerPlatzEx(LagerplatzID);
                            if (l != null)
                            {
                                result.Lager = l;
                            }
                        }
                    }
                    // Also set on entries created by other loaders that match this row.
                    result.ArtikelBedarfsAlgorithmus = this.ArtikelBedarfsAlgorithmus;
                    if (ProduktionsartikelAnzeigen || AType != ArtikelTyp.Produktionsartikel)
                    {
                        //Nur Bestellliste aktualisieren wenn noch nichts ausgegraut wurde (pps)
                        result.Bez1 = rec.GetString("Artikelbez");
                        // Existing entries are given the article master's descriptions and default
                        // supplier, and then the unique catalog entry if there is one.
                        result.Artikelnummer = rec.GetString("aArtikelnummer");
                        result.LieferantID = rec.GetNullsafeInt("LieferantID", 0);
                        result.Lieferantenbez = rec.GetNullsafeString("aFirm1");
                        string wk = rec.GetNullsafeString("aKuerzel");

                        result.währungskürzel = string.IsNullOrEmpty(wk) ? Mandant.Current.Währung.Kurzbez : wk;
                        result.Einheit = new ZJson(LieferantenIso, rec.GetString("aEinheit")).GetString();
                        result = Lieferantenkatalogladen(result);
                    }
            }

            // Runs over every entry in the working list, not only those from this method. It
            // prices non-permanent entries that have an article but no catalog article.
            foreach (Einkaufsvorschlag einkaufsvorschlag in ErgebnisListe)
            {
                if (!einkaufsvorschlag.Permanent && einkaufsvorschlag.Artikel != null && einkaufsvorschlag.Lieferantenartikel == null)
                {
                    decimal EK;
                    EK = 0;
                    einkaufsvorschlag.Artikel.BasisArtikel.CacheEKP = true;
                    // An entry without a place gets the article's default storage place, or the
                    // standard storage.
                    if (einkaufsvorschlag.Lager == null)
                    {
                        LagerPlatz lgr = einkaufsvorschlag.Artikel.BasisArtikel.DefaultLager;
                        einkaufsvorschlag.Lager = lgr == null ? standardlager : lgr;
                    }
                    try
                    {
                        // Price per stock unit: EKP divided by purchase quantity and by the
                        // purchase-to-stock factor. Example: 12 / 4 / 3 → 1. If the division
                        // throws, for example on a zero divisor, the plain EKP is used.
                        EK = einkaufsvorschlag.Artikel.EKP / einkaufsvorschlag.Artikel.BasisArtikel.EKMenge / einkaufsvorschlag.Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung;
                    }
                    catch (Exception)
                    {
                        EK = einkaufsvorschlag.Artikel.EKP;
                    }
                    einkaufsvorschlag.EKP = EK;
                }
            }
        }

        /// <summary>
        /// Fügt einen Einkaufsvorschlag der Ergebnisliste hinzu, sofern die passenden
        /// permanenten Einkaufsvorschläge den Bedarf nicht bereits decken.
        /// </summary>
        private void ZuListeHinzufügen(EinkaufsvorschlägeListe ErgebnisListe, Dictionary<Einkaufsvorschlag, decimal> PermanentMengen, Einkaufsvorschlag EinkaufVorschlag)
        {
            // Compares the suggestion with every permanent suggestion. Only the keys are read; the
            // quantity subtracted is the permanent suggestion's own MengeVK.
            foreach (Einkaufsvorschlag ekv in PermanentMengen.Keys)
            {
                bool isequal = false;
                if (ekv.ArtikelID.IsValidID())
                {
                    // Permanent entries with an article match on the same article and, with
                    // splitting, the same storage place or both without one.
                    isequal = ekv.ArtikelID == EinkaufVorschlag.ArtikelID && (!lagersplitten || ((ekv.Lager == null && EinkaufVorschlag.Lager == null) ||
                                                                               (ekv.Lager != null && EinkaufVorschlag.Lager != null && ekv.Lager.ID == EinkaufVorschlag.Lager.ID)));
                    }
                else if (ekv.LieferantenartikelID.IsValidID())
                {
                    // Permanent entries linked to a catalog article match on catalog ID, with the
                    // same storage place rule.
                    isequal = ekv.LieferantenartikelID == EinkaufVorschlag.LieferantenartikelID && (!lagersplitten || ((ekv.Lager == null && EinkaufVorschlag.Lager == null) ||
                                                                               (ekv.Lager != null && EinkaufVorschlag.Lager != null && ekv.Lager.ID == EinkaufVorschlag.Lager.ID)));
                    }
                else
                    isequal = ekv.Bez1 == EinkaufVorschlag.Bez1;
                if (isequal)
                {
                    // The permanent quantity covers part of the need, and the demand entries move
                    // onto the permanent suggestion so that they are shown there.
                    EinkaufVorschlag.MengeVK -= ekv.MengeVK;
                    //Bestellungsanzeige aus der Stamm auf die Permanente Vorschläge
                    foreach (ArtikelBestandsbedingung besel in EinkaufVorschlag.Bestellungen)
                        ekv.Bestellungen.Add(besel);
                    foreach (ArtikelBestandsbedingung prod in EinkaufVorschlag.Fertigungsaufträge)
                        ekv.Fertigungsaufträge.Add(prod);
                    foreach (ArtikelBestandsbedingung auf in EinkaufVorschlag.Aufträge)
                        ekv.Aufträge.Add(auf);
                }
                // Checked after every permanent key, whether it matched or not. Example: need 10,
                // permanent 4 → 6 remains and the suggestion is added; permanent 12 → −2, so it is
                // deleted and not added.
                if (EinkaufVorschlag.MengeVK <= 0)
                {
                    EinkaufVorschlag.Delete();
                    return;
                }
            }
            // Reached only when no permanent key brought MengeVK to 0 or below, including when
            // there are no permanent suggestions.
            ErgebnisListe.Add(EinkaufVorschlag);
        }
    }
}
