/*
 * Builds stock search results for article variants by composing one SQL aggregate query from the
 * filter arguments, grouping it by the chosen display mode, and turning each returned row into a
 * LagerObjekt. The constructor does all the work: it builds and runs the query, fills each
 * object's fields, derives a location label, and appends it to a list that SuchergebnisObjekte
 * hands out as an array. With Datum set, stock is rebuilt from movement history up to the end of
 * that day and the four planning columns come back as NULL. Without Datum, current single-object
 * quantities and planning sums are used.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using Lagerplanung = WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;

#endregion

namespace WaWi.Artikel.Serials
{
    public class LagerObjektGenerator
    {
        /// <summary>
        /// Filled only by the constructor, in the order the reader returns rows.
        /// </summary>
        private List<SuchergebnisObjekt> list;
        #region Konstruktion
        public LagerObjektGenerator(Variante Artikel, Kategorie Kategorie, LagerPlatz LagerPlatz, LagerObjekteDarstellung LagerObjekteDarstellung, ArtikelTyp Typ, bool LagerAusschliessen, LagerBereich LagerBereich, DateTime? Datum, Lager Lager)
        {
            list = new List<SuchergebnisObjekt>();
            // today is used only as the reference date for LetzterVKP when Datum is null. With
            // Datum set, every history cutoff is the following midnight, so Datum 10 March
            // includes all movements and invoices of 10 March.
            DateTime today = DatabaseLibrary.DbConnection.Current.GetDate();

            // The three distinct counts per group drive the label logic further down. In date
            // mode, Gesamtmenge takes the newest movement before the cutoff (ties broken by the
            // higher LagerbewegungID). If bBewegungTyp > 0 it adds the movement to the prior
            // quantity, otherwise it subtracts it. For example, fpMengeBefore 5 and fpMenge 3 give
            // 8 for an inbound movement and 2 for an outbound one. MAX(p.LagerplatzID) and
            // MAX(p.lagerbereichID) pick one representative id when a group spans several places.
            // LetzterPreis is unit price over purchase factor from the newest incoming invoice.
            string LagerObjekteQuery = "SELECT COUNT(DISTINCT b.lagerortID) AS lageranzahl, COUNT(DISTINCT b.lagerbereichID) AS bereichsAnzahl, COUNT(DISTINCT p.lagerplatzID) AS lagerplatzAnzahl," +
                (Datum == null ? "SUM(COALESCE(( SELECT SUM(lp.fpMenge) FROM lagerplanung lp WHERE lp.variantenID=v.variantenID AND lp.LagerplatzID=p.lagerplatzID AND lp.ePlanungstyp=" + (long)Lagerplanung.LagerplanungsTyp.Verfügt + "), 0))" : " NULL") + " AS Verfuegt," +
                (Datum == null ? "SUM(COALESCE(( SELECT SUM(lp.fpMenge) FROM lagerplanung lp WHERE lp.variantenID=v.variantenID AND lp.LagerplatzID=p.lagerplatzID AND lp.ePlanungstyp=" + (long)Lagerplanung.LagerplanungsTyp.Produziert + "), 0))" : " NULL") + " AS InProduktion," +
                (Datum == null ? "SUM(COALESCE(( SELECT SUM(lp.fpMenge) FROM lagerplanung lp WHERE lp.variantenID=v.variantenID AND lp.LagerplatzID=p.lagerplatzID AND lp.ePlanungstyp=" + (long)Lagerplanung.LagerplanungsTyp.Bestellt + "), 0))" : " NULL") + " AS Bestellt," +
                (Datum == null ? "SUM(COALESCE(( SELECT SUM(lp.fpMenge) FROM lagerplanung lp WHERE lp.variantenID=v.variantenID AND lp.LagerplatzID=p.lagerplatzID AND lp.ePlanungstyp=" + (long)Lagerplanung.LagerplanungsTyp.Reserviert + "), 0))" : " NULL") + " AS Reserviert," +
                (Datum == null ? "SUM(COALESCE(( SELECT SUM(leo.fpMenge) FROM LagerEinzelobjekte leo  WHERE leo.LagerplatzID=p.lagerplatzID" +
                                 " AND leo.variantenID=v.variantenID AND leo.fapid is null)," +
                                 " 0))"
                    : "SUM(COALESCE(( SELECT IF(bBewegungTyp>0,fpMenge+fpMengeBefore,fpMengeBefore-fpMenge) " +
                    "FROM lagerbewegung lb WHERE lb.dateBewegdatum < " + DatabaseLibrary.DbTools.DateTimeToDBValueApostr(((DateTime)Datum).Date.AddDays(1)) +
                    " AND lb.LagerPlatzID = p.LagerplatzID AND lb.variantenID = v.variantenID ORDER BY dateBewegdatum DESC, LagerbewegungID DESC LIMIT 1)" +
                    ", 0))") +
                " AS Gesamtmenge, " +
                "v.VariantenID, v.aArtikelnummer, v.aBez, v.aBeschr, v.fpInventurwert / ba.fpVKMenge AS Inventurwert, " +
                "v.dateInventurAbschluss AS Abschlussdatum, ba.fpVKMenge, " +
                "MAX(p.lagerbereichID) AS LagerbereichID, " +
                "MAX(p.LagerplatzID) AS LagerplatzID, " +
                "MAX((SELECT lb.dateBewegdatum FROM lagerbewegung lb WHERE lb.dateBewegdatum < " + DatabaseLibrary.DbTools.DateTimeToDBValueApostr(Datum == null ? DateTime.MaxValue : ((DateTime)Datum).Date.AddDays(1)) + " AND lb.LagerPlatzID = p.LagerplatzID AND lb.variantenID = v.variantenID ORDER BY lb.dateBewegdatum DESC LIMIT 1)) AS LetztesBewegdatum, " +
                " MAX(( SELECT p.fpeinzelpreis/ekf.fpekmenge FROM einkaufartikelpositionen e " +
                " JOIN bestellungartikelpositionen p ON e.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID " +
                " JOIN einkaufbeleg eb ON eb.BelegID=e.BelegID " +
                " JOIN einkauffaktor ekf ON p.EKFaktorID=ekf.EKFaktorID " +
                " WHERE e.fpMenge>0 AND p.ArtikelID=v.VariantenID AND eb.BelegTyp=" + (int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung + " AND dateAusgang < " + DatabaseLibrary.DbTools.DateTimeToDBValueApostr(Datum == null ? DateTime.MaxValue : ((DateTime)Datum).Date.AddDays(1)) + " ORDER BY eb.dateAusgang DESC, eb.BelegNummer DESC " +
                " LIMIT 1)) AS LetzterPreis, " +
                " MAX(( SELECT r.fppl1 FROM rabatte r WHERE r.variantenID = v.VariantenID AND r.dateVon <= " + DatabaseLibrary.DbTools.DateTimeToDBValueApostr(Datum ?? today) +
                " AND (r.dateBis IS NULL || r.dateBis >= " + DatabaseLibrary.DbTools.DateTimeToDBValueApostr(Datum ?? today) + ") AND r.KundenID IS NOT NULL ORDER BY r.rabattid DESC LIMIT 1)) AS LetzterVKP " +
                " FROM varianten v" +
                " JOIN basisartikel ba ON ba.BasisartikelID=v.BasisartikelID" +
                " JOIN einkauffaktor faktor ON faktor.EKFaktorID = ba.EKFaktorID" +
                " JOIN lagervariante lv ON v.VariantenID=lv.VariantenID" +
                " JOIN lagerplatz p ON lv.LagerplatzID=p.LagerplatzID" +
                " JOIN lagerbereich b ON b.LagerbereichID=p.LagerBereichID ";

            // The kt alias exists only through this join, so it must use the same SubPath
            // condition as the category filter below.
            if (Kategorie != null && Kategorie.SubPath != "")
                LagerObjekteQuery += "\n JOIN artikelkategorienzuordnung ak ON ba.BasisArtikelID=ak.BasisArtikelID\n" +
                    " JOIN kategorien kt ON ak.KategorienID=kt.KategorienID\n";

            String Filter = "";

            if (Kategorie != null)
            {
                if (Kategorie.SubPath != "")
                {
                    // Nested-set range: lft/rgt bounds match the category itself and all of its
                    // descendants.
                    Filter = " AND kt.lft>=" + Kategorie.Left + " AND kt.rgt<=" + Kategorie.Right;
                }
            }

            if (LagerPlatz != null)
            {
                // LagerAusschliessen turns the place argument into an exclusion instead of a
                // restriction.
                if (LagerAusschliessen)
                    Filter += " AND p.LagerplatzID<>" + LagerPlatz.ID.ToString();
                else
                    Filter += " AND p.LagerplatzID=" + LagerPlatz.ID.ToString();
            }

            if (LagerBereich != null)
            {
                // A default area stands for its whole warehouse, so the filter widens to the
                // warehouse location rather than the area id.
                if (LagerBereich.IsDefault)
                    Filter += " AND b.LagerOrtID=" + LagerBereich.Lager.ID.ToString();
                else
                    Filter += " AND p.LagerbereichID=" + LagerBereich.ID.ToString();
            }

            if (Lager != null)
            {
                // All filters are ANDed, so a Lager filter combined with a LagerBereich filter
                // must agree, or no rows result.
                Filter += " AND b.LagerOrtID=" + Lager.ID.ToString();
            }

            if (Artikel != null)
            {
                Filter += " AND v.VariantenID=" + Artikel.ID.ToString();
            }

            if (Typ != null)
            {
                Filter += " AND ba.eArtikeltyp=" + Typ.ID.ToString();
            }


            // The 1=1 prefix lets every filter fragment start with AND. With no filters at all, no
            // WHERE clause is appended.
            if (Filter != "")
                LagerObjekteQuery += " WHERE 1=1 " + Filter;


            // The grouping decides what one result row means: one per variant, per variant and
            // warehouse, per variant and area, or per variant and place. Any other mode throws
            // before the query runs.
            switch (LagerObjekteDarstellung)
            {
                case LagerObjekteDarstellung.ArtikelZusammenfassen:
                    LagerObjekteQuery += " GROUP BY lv.variantenID";
                    break;
                case LagerObjekteDarstellung.LagerorteZusammenfassen:
                    LagerObjekteQuery += " GROUP BY lv.variantenID, b.LagerOrtID";
                    break;
                case LagerObjekteDarstellung.LagerbereicheZusammenfassen:
                    LagerObjekteQuery += " GROUP BY lv.variantenID, b.LagerbereichID";
                    break;
                case LagerObjekteDarstellung.LagerplätzeEinzeln:
                    LagerObjekteQuery += " GROUP BY lv.variantenID, p.LagerplatzID";
                    break;
                default:
                    throw new ArgumentException();
            }

            using (DatabaseLibrary.IDataReaderEx ir = DatabaseLibrary.DbConnection.Current.getResultReaderEx(LagerObjekteQuery))
            {
                // Area lookups are cached only for this read loop, so rows sharing an area hit
                // LagerManager once.
                Dictionary<int, LagerBereich> LagerBereicheBufferCache = new Dictionary<int, LagerBereich>();

                while (ir.Read())
                {
                    int lageranzahl = ir.GetInt32("lageranzahl");

                    // Rows with no counted warehouse are skipped and produce no result object.
                    if (lageranzahl != 0)
                    {
                        #region Objekt erstellen
                        LagerObjekt o = new LagerObjekt();
                        o.SerialSuchOrt = SerialSuchOrt.Lager;
                        o.ArtikelID = ir.GetInt32("VariantenID");
                        o.Artikelnummer = ir.GetString("aArtikelnummer");
                        o.Artikelbez = ir.GetString("aBez");
                        o.Artikelbez2 = ir.GetString("aBeschr");
                        // Gesamtmenge is COALESCEd to 0 and read as non-null. The planning columns
                        // may be NULL in date mode and are read as nullable.
                        o.Bestandlagereinheit = ir.GetDecimal("Gesamtmenge");
                        o.Bestellt = ir.GetNullableDecimal("Bestellt");
                        o.Verfügt = ir.GetNullableDecimal("Verfuegt");
                        o.Reserviert = ir.GetNullableDecimal("Reserviert");
                        o.InProduktion = ir.GetNullableDecimal("InProduktion");
                        o.InventurAbschluss = ir.GetZephirDate("Abschlussdatum");
                        o.Inventurwert = ir.GetDecimal("Inventurwert");
                        o.VkPreisPro = ir.GetDecimal("fpVkMenge");
                        o.LetztesBewegdatum = ir.GetNullableDateTime("LetztesBewegdatum");
                        o.LetzterPreis = ir.GetNullsafeDecimal("LetzterPreis");
                        o.LetzterVKP = ir.GetNullsafeDecimal("letzterVKP");

                        // A place given as a positive filter is reused as-is. Otherwise the object
                        // gets the representative place id from the row.
                        if (LagerPlatz == null || LagerAusschliessen)
                            o.LagerPlatz = LagerManager.GetLagerPlatz(ir.GetInt32("LagerplatzID"));
                        else
                            o.LagerPlatz = LagerPlatz;
                        #endregion

                        #region Bezeichnung der Lagerstelle erstellen
                        int LagerbereicheAnzahl = ir.GetInt32("bereichsAnzahl");
                        int LagerplatzAnzahl = ir.GetInt32("lagerplatzAnzahl");

                        switch (LagerObjekteDarstellung)
                        {
                            case LagerObjekteDarstellung.ArtikelZusammenfassen:
                            case LagerObjekteDarstellung.Automatisch:
                                // One warehouse with several areas is labelled with the warehouse
                                // name, and one warehouse with one area with the area name.
                                // Anything else gets a count label, e.g. three warehouses give the
                                // translated "In 3 Lagern".
                                if (lageranzahl == 1 & LagerbereicheAnzahl != 1)
                                    o.FundOrtBez = GetLagerbereich(ir.GetInt32("LagerbereichID"), LagerBereicheBufferCache).Lager.ToString();
                                else if (lageranzahl == 1 & LagerbereicheAnzahl == 1)
                                    o.FundOrtBez = GetLagerbereich(ir.GetInt32("LagerbereichID"), LagerBereicheBufferCache).ToString();
                                else if (lageranzahl == 1 & LagerbereicheAnzahl == 1 && LagerplatzAnzahl == 1)
                                {
                                    // Unlike the branches above, this one also replaces the place
                                    // with the row's place.
                                    o.FundOrtBez = GetLagerbereich(ir.GetInt32("LagerbereichID"), LagerBereicheBufferCache).ToString(); ;
                                    o.LagerPlatz = LagerManager.GetLagerPlatz(ir.GetInt32("LagerplatzID"));
                                }
                                else
                                {
                                    o.FundOrtBez = Sprachtools.Translate("In") + " " + lageranzahl + " " + Sprachtools.Translate("Lagern");
                                }
                                break;
                            case LagerObjekteDarstellung.LagerorteZusammenfassen:
                                // Each row is one warehouse here, so the representative area's
                                // warehouse gives the label.
                                o.FundOrtBez = GetLagerbereich(ir.GetInt32("LagerbereichID"), LagerBereicheBufferCache).Lager.ToString();
                                break;
                            case LagerObjekteDarstellung.LagerbereicheZusammenfassen:
                                // Each row is one area here, so the area itself is the label.
                                o.FundOrtBez = GetLagerbereich(ir.GetInt32("LagerbereichID"), LagerBereicheBufferCache).ToString();
                                break;
                            case LagerObjekteDarstellung.LagerplätzeEinzeln:
                                // Each row is one place, so the place is always taken from the
                                // row, overriding the filter-passed place set earlier.
                                o.FundOrtBez = GetLagerbereich(ir.GetInt32("LagerbereichID"), LagerBereicheBufferCache).ToString();
                                o.LagerPlatz = LagerManager.GetLagerPlatz(ir.GetInt32("LagerplatzID"));
                                break;
                            default:
                                // Unreachable for modes rejected by the GROUP BY switch, which
                                // throws first.
                                throw new System.InvalidOperationException(Sprachtools.Translate("Ungültige 'lagerObjekteDarstellung'."));
                        }
                        #endregion

                        // Objects are added in reader order; no sorting happens here.
                        list.Add(o);
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Each get returns a new array, so callers cannot change the internal list through it.
        /// </summary>
        public SuchergebnisObjekt[] SuchergebnisObjekte
        {
            get
            {
                return list.ToArray();
            }
        }

        /// <summary>
        /// Looks the area up in the caller-supplied cache, falls back to LagerManager and stores
        /// the result under its id. It therefore fetches once per distinct id for the cache's
        /// lifetime.
        /// </summary>
        private LagerBereich GetLagerbereich(int ID, Dictionary<int, LagerBereich> Cache)
        {
            if (Cache.ContainsKey(ID))
                return Cache[ID];
            else
            {
                LagerBereich lb = LagerManager.GetLagerBereich(ID);
                Cache.Add(ID, lb);
                return lb;
            }
        }
    }
}
