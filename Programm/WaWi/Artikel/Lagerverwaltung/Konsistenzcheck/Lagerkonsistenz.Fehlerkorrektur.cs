/*
 * Rebuilds the stock-planning table lagerplanung so that it matches the target figures held in
 * temporary tables, then writes those figures into lagervariante. korrektur_FirstMatch first
 * clears CheckTag2 and sets it again on plan rows that a temporary table references. It then
 * inserts plan rows for unreferenced temporary rows (RefLagerplanungID=0) that have a positive
 * target amount, and deletes plan rows left unmarked. It relies on shared instance state: the
 * connection dbConn, the flag ArtikelAnalyse with artikelID to limit statements to one variant,
 * debug, and the result table zdtLVDiff read in the last step. The temporary tables must exist and
 * be filled before the call, and KorrigiereBasisartikel separately overwrites the stock of one
 * variant.
 */
using DatabaseLibrary;

using System;

using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;

using WaWi.Artikel.Lagerverwaltung.Lagerplanung;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    #region Klasse Lagerkonsistenz

    #region Klasse Lagerkonsistenz

    /// <summary>Klasse Lagerkonsistenz.</summary>
    public partial class Lagerkonsistenz
    {
        #region Fehler korrigieren mit FIRST MATCH ALGORITHMUS

        /// <summary>Fehler mit FIRST MATCH ALGORITHMUS korrigieren.</summary>
        /// <returns>True, Lagerstand korrigiert. False, Fehler bei der Konsistenzkorrektur.</returns>
        private bool korrektur_FirstMatch()
        {
            #region zuerst lagerplanung zurücksetzen CheckTag2

            // One query string is reused for every statement; each step overwrites it completely
            // before appending its optional variant filter.
            string q;

            // Every statement gets the same optional filter: with ArtikelAnalyse set, only rows of
            // variant artikelID are touched, e.g. artikelID 4711 appends " WHERE VariantenID =
            // 4711"; otherwise a single space is appended and the whole table is reset. The reset
            // must come first, because the deletes at the end treat CheckTag2=0 as "referenced by
            // no temporary table in this run".
            q = "UPDATE lagerplanung SET CheckTag2=0" + (ArtikelAnalyse ? " WHERE VariantenID = " + artikelID.ToString() : " ");
            dbConn.nonquery(q);

            #endregion

            #region lagerplanung mit CheckTag2 markieren

            // Template with two placeholders: {0} is the temporary table, {1} the mark to set on
            // every plan row whose LagerplanungID that table references. The filter is qualified
            // as p.VariantenID because the temporary tables also have a VariantenID column.
            q = "UPDATE lagerplanung p,{0} x SET CheckTag2={1} WHERE p.LagerplanungID=x.RefLagerplanungID" + (ArtikelAnalyse ? " AND p.VariantenID = " + artikelID.ToString() : " ");

            // The order matters: a plan row referenced by several temporary tables keeps the mark
            // of the last matching update, so InProduktion wins over Reserviert, Reserviert over
            // Verfuegt, and Verfuegt over Bestellt. tmp_retoure takes no part in this marking.
            dbConn.nonquery(string.Format(q, "tmp_bestellt", (int)CheckTag2.Bestellt));
            dbConn.nonquery(string.Format(q, "tmp_verfuegt", (int)CheckTag2.Verfuegt));
            dbConn.nonquery(string.Format(q, "tmp_reserviert", (int)CheckTag2.Reserviert));
            dbConn.nonquery(string.Format(q, "tmp_inproduktion", (int)CheckTag2.InProduktion));

            #endregion

            #region fehlende Posten bei In Produktion

            // LEFT JOINs keep temporary rows that have no purchase document, customer, position or
            // production order; such rows come back with NULL in the joined columns, and a missing
            // customer name becomes an empty string. Only unreferenced rows with a positive
            // fpVerfuegt_Soll and a known variant are selected.
            q = "SELECT tp.*,eb.BelegNummer AS aBelegnummer,eb.BelegTyp,IFNULL(k.aFirm1,'') AS aGeschaeftspartner,eb.dateErstellung,bap.dateLieferfrist,\n fa.aAuftragNummer,fa.eArt,fa.dateEingesteuert\n FROM tmp_inproduktion tp\n LEFT JOIN einkaufbeleg eb ON tp.BestellungID=eb.BelegID\n LEFT JOIN kunden k ON eb.GeschaeftspartnerID=k.KundenID\n LEFT JOIN bestellungartikelpositionen bap ON tp.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID\n LEFT JOIN fertigungsauftrag fa ON tp.FertigungsAuftragID=fa.AuftragID\nWHERE tp.RefLagerplanungID=0 AND tp.fpVerfuegt_Soll>0 AND tp.VariantenID IS NOT NULL";
            q += ArtikelAnalyse ? " AND tp.VariantenID = " + artikelID.ToString() : " ";
            // The query runs once here; the loop walks the result until EOF and must call Next at
            // the end of each pass, or it never ends.
            ZephirDataTable zdt_Q = new ZephirDataTable(dbConn, q);
            while (!zdt_Q.EOF)
            {
                // Declared per row, so IDs of one row never carry over into the next; both IDs
                // stay null for internally produced items and are then written as null WaWiBelegID
                // and WaWiBelegPosID.
                ZephirDate dateErstellt, dateTermin;
                string aBelegnummer;
                object BestellungID = null;
                object BestellungArtikelPositionenID = null;

                #region Lager-Planung aus der Produktion

                // Unterscheidung nach bestellten oder durch interne Fertigung produzierten Artikeln
                if (!zdt_Q.IsDBNull("dateErstellung")) // bestellte Artikel
                {
                    // Belegnummer
                    aBelegnummer = null;

                    // Erstelldatum
                    dateErstellt = zdt_Q.GetZephirDate("dateErstellung");
                    // A non-null dateErstellung means the purchase-document join matched, so the
                    // row counts as a purchased item and its deadline is the delivery date of the
                    // order position.
                    dateTermin = zdt_Q.GetZephirDate("dateLieferfrist");

                    // BelegID's ermitteln
                    BestellungID = zdt_Q.GetInt32("BestellungID");
                    // aBelegnummer stays null in this branch, which makes the insert below take
                    // the raw aBelegnummer column instead of a built number.
                    BestellungArtikelPositionenID = zdt_Q.GetInt32("BestellungArtikelPositionenID");
                }
                else // intern produzierte Artikel
                {
                    // Belegnummer
                    aBelegnummer = zdt_Q.IsDBNull("eArt") ? "" : FertigungsauftragArt.GetAuftragArtKürzel(zdt_Q.GetInt32("eArt")) + " ";
                    // The order number is prefixed with the short code for the production type and
                    // a space; when eArt is NULL only the order number is kept. The deadline then
                    // equals the start date, as internal production has no delivery date here.
                    aBelegnummer += zdt_Q.GetString("aAuftragNummer");

                    // Erstelldatum
                    dateErstellt = zdt_Q.GetZephirDate("dateEingesteuert");

                    // Ersatztermin
                    dateTermin = dateErstellt;
                }

                // Abfangen von NULL-Terminen
                if (dateErstellt == null)
                {
                    // Missing dates are replaced by the current time. In the production branch
                    // both values can be null together, since dateTermin was copied from
                    // dateErstellt, and each then gets its own DateTime.Now reading.
                    dateErstellt = (ZephirDate)DateTime.Now;
                }
                if (dateTermin == null)
                {
                    dateTermin = (ZephirDate)DateTime.Now;
                }

                // nachpflegen fehlender Planposten
                dbConn.InsertValues("lagerplanung",
                    new Parameter("fpMenge", zdt_Q.GetDecimal("fpVerfuegt_Soll")),
                    new Parameter("WaWiBelegID", BestellungID),
                    new Parameter("WaWiBelegPosID", BestellungArtikelPositionenID),
                    new Parameter("VariantenID", zdt_Q.GetInt32("VariantenID")),
                    new Parameter("LagerplatzID", zdt_Q.GetValue("LagerplatzID")),
                    new Parameter("aGeschaeftspartner", zdt_Q.GetString("aGeschaeftspartner")),
                    new Parameter("aBelegnummer", (aBelegnummer == null) ? zdt_Q.GetString("aBelegnummer") : aBelegnummer),
                    new Parameter("dateErstellt", dateErstellt),
                    new Parameter("dateTermin", dateTermin),
                    new Parameter("FertigungsAuftragID", zdt_Q.GetNullsafeInt("FertigungsAuftragID", 0)),
                    new Parameter("ePlanungstyp", (int)LagerplanungsTyp.InProduktion),
                    new Parameter("ePrioritaet", (int)EKarteiPriorität.Normal),
                    new Parameter("CheckTag2", (int)CheckTag2.InProduktion));

                #endregion

                #region Ende

                // Each selected row has produced one insert into lagerplanung with type and mark
                // InProduktion, so the new row survives the final deletes; FertigungsAuftragID is
                // stored as 0 when the temporary row has none.
                zdt_Q.Next();

                #endregion
            }

            #endregion

            #region fehlende Posten bei Bestellt

            // nicht zugewiesene Bestellungen
            q = "SELECT tb.*,eb.BelegNummer AS aBelegnummer,eb.BelegTyp,k.aFirm1 AS aGeschaeftspartner,eb.dateErstellung,bap.dateLieferfrist\n FROM tmp_bestellt tb\n JOIN einkaufbeleg eb ON tb.BestellungID=eb.BelegID\n JOIN kunden k ON eb.GeschaeftspartnerID=k.KundenID\n JOIN bestellungartikelpositionen bap ON tb.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID\n WHERE tb.RefLagerplanungID=0 AND tb.fpBestellt_Soll>0 AND tb.VariantenID IS NOT NULL";
            // Unlike the production query, inner JOINs are used: a temporary row without a
            // matching purchase document, customer or order position is not selected and gets no
            // plan row.
            q += ArtikelAnalyse ? " AND tb.VariantenID = " + artikelID.ToString() : " ";
            zdt_Q = new ZephirDataTable(dbConn, q);
            while (!zdt_Q.EOF)
            {
                // nachpflegen fehlender Planposten
                dbConn.InsertValues("lagerplanung",
                    new Parameter("fpMenge", zdt_Q.GetDecimal("fpBestellt_Soll")),
                    new Parameter("WaWiBelegID", zdt_Q.GetInt32("BestellungID")),
                    new Parameter("WaWiBelegPosID", zdt_Q.GetInt32("BestellungArtikelPositionenID")),
                    new Parameter("VariantenID", zdt_Q.GetInt32("VariantenID")),
                    new Parameter("LagerplatzID", zdt_Q.GetValue("LagerplatzID")),
                    new Parameter("aGeschaeftspartner", zdt_Q.GetString("aGeschaeftspartner")),
                    new Parameter("aBelegnummer", Format_Belegnummer(zdt_Q)),
                    new Parameter("dateErstellt", zdt_Q.GetDateTime("dateErstellung")),
                    new Parameter("dateTermin", zdt_Q.GetDateTime("dateLieferfrist")),
                    new Parameter("ePlanungstyp", (int)LagerplanungsTyp.Bestellt),
                    new Parameter("ePrioritaet", (int)EKarteiPriorität.Normal),
                    new Parameter("CheckTag2", (int)CheckTag2.Bestellt));

                // Each row becomes one Bestellt plan row carrying fpBestellt_Soll as amount and
                // the delivery date as deadline; the document number comes from Format_Belegnummer
                // on the current row.
                zdt_Q.Next();
            }

            #endregion

            // Exceptions from here up to the deletes are caught. A failure in one of these
            // steps skips the remaining inserts and both deletes, and the method then returns
            // false without running the storage-variant correction below.
            try
            {
                #region fehlende Posten bei Verfügbar

                // Diagnose
                if (debug)
                {
                    zdt_Q = new ZephirDataTable(dbConn, "SELECT * FROM tmp_verfuegt");
                }

                // Vernehmung
                q = "SELECT tv.*,COALESCE(StklstPosID2,StklstPosID) AS StklstPosID,eb.BelegNummer AS aBelegnummer,eb.BelegTyp,k.aFirm1 AS aGeschaeftspartner,eb.dateErstellung,bap.dateLieferfrist\n FROM tmp_verfuegt tv\n JOIN einkaufbeleg eb ON tv.BestellungID=eb.BelegID\n JOIN kunden k ON eb.GeschaeftspartnerID=k.KundenID\n JOIN bestellungartikelpositionen bap ON tv.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID\n WHERE tv.RefLagerplanungID=0 AND tv.fpVerfuegt_Soll>0 AND tv.VariantenID IS NOT NULL";
                // COALESCE takes StklstPosID2 when it is set and falls back to StklstPosID, so the
                // stored parts-list position prefers the second column. This first pass reaches
                // the purchase document through BestellungID and the order position.
                q += ArtikelAnalyse ? " AND tv.VariantenID = " + artikelID.ToString() : " ";
                zdt_Q = new ZephirDataTable(dbConn, q);
                while (!zdt_Q.EOF)
                {
                    // nachpflegen fehlender Planposten
                    dbConn.InsertValues("lagerplanung",
                        new Parameter("fpMenge", zdt_Q.GetDecimal("fpVerfuegt_Soll")),
                        new Parameter("WaWiBelegID", zdt_Q.GetInt32("BestellungID")),
                        new Parameter("WaWiBelegPosID", zdt_Q.GetInt32("BestellungArtikelPositionenID")),
                        new Parameter("VariantenID", zdt_Q.GetInt32("VariantenID")),
                        new Parameter("LagerplatzID", zdt_Q.GetValue("LagerplatzID")),
                        new Parameter("StklstPosID", zdt_Q.GetValue("StklstPosID")),
                        new Parameter("aGeschaeftspartner", zdt_Q.GetString("aGeschaeftspartner")),
                        new Parameter("aBelegnummer", Format_Belegnummer(zdt_Q)),
                        new Parameter("dateErstellt", zdt_Q.GetDateTime("dateErstellung")),
                        new Parameter("dateTermin", zdt_Q.GetDateTime("dateLieferfrist")),
                        new Parameter("ePlanungstyp", (int)LagerplanungsTyp.Verfuegt),
                        new Parameter("ePrioritaet", (int)EKarteiPriorität.Normal),
                        new Parameter("CheckTag2", (int)CheckTag2.Verfuegt));

                    // Rows are inserted with type Verfuegt and the order position's delivery date
                    // as deadline.
                    zdt_Q.Next();
                }

                // Verteilung
                q = "SELECT tv.*,COALESCE(StklstPosID2,StklstPosID) AS StklstPosID,eb.BelegNummer AS aBelegnummer,eb.BelegTyp,k.aFirm1 AS aGeschaeftspartner,eb.dateErstellung,eap.dateFaellig1\n FROM tmp_verfuegt tv\n JOIN einkaufbeleg eb ON tv.FolgeBelegID=eb.BelegID\n JOIN kunden k ON eb.GeschaeftspartnerID=k.KundenID\n JOIN einkaufartikelpositionen eap ON tv.FolgePositionsID=eap.EinkaufArtikelPositionenID\n WHERE tv.RefLagerplanungID=0 AND tv.fpVerfuegt_Soll>0 AND tv.VariantenID IS NOT NULL";
                // Second pass over the same temporary rows, this time through the follow-up
                // document FolgeBelegID and its purchase position, with dateFaellig1 as deadline.
                // Both passes filter only on RefLagerplanungID=0, so a row whose two join paths
                // both match gets one plan row from each pass.
                q += ArtikelAnalyse ? " AND tv.VariantenID = " + artikelID.ToString() : " ";
                zdt_Q = new ZephirDataTable(dbConn, q);
                while (!zdt_Q.EOF)
                {
                    // Here the follow-up IDs, not the order IDs, are stored as WaWiBelegID and
                    // WaWiBelegPosID.
                    dbConn.InsertValues("lagerplanung",
                        new Parameter("fpMenge", zdt_Q.GetDecimal("fpVerfuegt_Soll")),
                        new Parameter("WaWiBelegID", zdt_Q.GetInt32("FolgeBelegID")),
                        new Parameter("WaWiBelegPosID", zdt_Q.GetInt32("FolgePositionsID")),
                        new Parameter("VariantenID", zdt_Q.GetInt32("VariantenID")),
                        new Parameter("LagerplatzID", zdt_Q.GetValue("LagerplatzID")),
                        new Parameter("StklstPosID", zdt_Q.GetValue("StklstPosID")),
                        new Parameter("aGeschaeftspartner", zdt_Q.GetString("aGeschaeftspartner")),
                        new Parameter("aBelegnummer", Format_Belegnummer(zdt_Q)),
                        new Parameter("dateErstellt", zdt_Q.GetDateTime("dateErstellung")),
                        new Parameter("dateTermin", zdt_Q.GetDateTime("dateFaellig1")),
                        new Parameter("ePlanungstyp", (int)LagerplanungsTyp.Verfuegt),
                        new Parameter("ePrioritaet", (int)EKarteiPriorität.Normal),
                        new Parameter("CheckTag2", (int)CheckTag2.Verfuegt));

                    zdt_Q.Next();
                }

                #endregion

                #region fehlende Posten bei Reserviert

                // Same LEFT JOIN shape as the production query but on tmp_reserviert, so purchased
                // and internally produced reservations are both returned, with the parts-list
                // position resolved as in the Verfuegt passes.
                q = "SELECT tb.*,COALESCE(StklstPosID2,StklstPosID) AS StklstPosID,eb.BelegNummer AS aBelegnummer,eb.BelegTyp,IFNULL(k.aFirm1,'') AS aGeschaeftspartner,\n eb.dateErstellung,bap.dateLieferfrist,fa.aAuftragNummer,fa.eArt,fa.dateEingesteuert\n FROM tmp_reserviert tb\n LEFT JOIN einkaufbeleg eb ON tb.BestellungID=eb.BelegID\n LEFT JOIN kunden k ON eb.GeschaeftspartnerID=k.KundenID\n LEFT JOIN bestellungartikelpositionen bap ON tb.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID\n LEFT JOIN fertigungsauftrag fa ON tb.FertigungsAuftragID=fa.AuftragID\n WHERE tb.RefLagerplanungID=0 AND tb.fpVerfuegt_Soll>0 AND tb.VariantenID IS NOT NULL";
                q += ArtikelAnalyse ? " AND tb.VariantenID = " + artikelID.ToString() : " ";
                zdt_Q = new ZephirDataTable(dbConn, q);
                while (!zdt_Q.EOF)
                {
                    ZephirDate dateErstellt, dateTermin;
                    string aBelegnummer;
                    object BestellungID = null;
                    object BestellungArtikelPositionenID = null;
                    // fehlererkannt marks an internally produced row that still carries a
                    // BestellungID; anzErsetztePlanposten counts the existing plan rows updated
                    // for it.
                    bool fehlererkannt = false;
                    int anzErsetztePlanposten = 0;

                    #region Lager-Planung aus der Produktion

                    // Unterscheidung nach bestellten oder durch interne Fertigung produzierten Artikeln
                    if (!zdt_Q.IsDBNull("dateErstellung")) // bestellte Artikel
                    {
                        // Belegnummer
                        aBelegnummer = null;

                        // Erstelldatum
                        dateErstellt = zdt_Q.GetZephirDate("dateErstellung");
                        dateTermin = zdt_Q.GetZephirDate("dateLieferfrist");

                        // BelegID's ermitteln
                        BestellungID = zdt_Q.GetInt32("BestellungID");
                        // As in the production loop, a null aBelegnummer signals a purchased item;
                        // here the insert below then uses Format_Belegnummer rather than the raw
                        // column.
                        BestellungArtikelPositionenID = zdt_Q.GetInt32("BestellungArtikelPositionenID");
                    }
                    else // intern produzierte Artikel
                    {
                        // Belegnummer
                        aBelegnummer = zdt_Q.IsDBNull("eArt") ? "" : FertigungsauftragArt.GetAuftragArtKürzel(zdt_Q.GetInt32("eArt")) + " ";
                        aBelegnummer += zdt_Q.GetString("aAuftragNummer");

                        // Erstelldatum
                        dateErstellt = zdt_Q.GetZephirDate("dateEingesteuert");

                        // Ersatztermin
                        dateTermin = dateErstellt;

                        // Reservation aus Bestellung
                        fehlererkannt = (zdt_Q.GetNullsafeInt("BestellungID", 0) != 0);
                    }

                    // Abfangen von NULL-Terminen
                    if (dateErstellt == null)
                    {
                        // Same null-date fallback as in the production loop.
                        dateErstellt = (ZephirDate)DateTime.Now;
                    }
                    if (dateTermin == null)
                    {
                        dateTermin = (ZephirDate)DateTime.Now;
                    }

                    // For such a row, existing Reserviert plan rows are looked up by MatPosID
                    // equal to BestellungID, the same storage place and the same variant, and
                    // their amount and mark are overwritten instead of adding a new row.
                    if (fehlererkannt)
                    {
                        string nSQL = "MatPosID={0} AND LagerplatzID={1} AND VariantenID={2} AND ePlanungstyp={3}";
                        // The values are formatted straight into the condition as integers;
                        // GetInt32 is called on LagerplatzID, so the row needs a storage place
                        // here.
                        nSQL = string.Format(nSQL, zdt_Q.GetInt32("BestellungID"),
                                                   zdt_Q.GetInt32("LagerplatzID"),
                                                   zdt_Q.GetInt32("VariantenID"),
                                                   (int)LagerplanungsTyp.Reserviert);
                        // UpdateValues returns the number of rows changed; every matching row gets
                        // the same fpVerfuegt_Soll amount.
                        anzErsetztePlanposten = dbConn.UpdateValues("lagerplanung", nSQL,
                            new Parameter("fpMenge", zdt_Q.GetDecimal("fpVerfuegt_Soll")),
                            new Parameter("CheckTag2", (int)CheckTag2.Reserviert));
                    }

                    // Inserts unless an update above already replaced at least one plan row.
                    // Example: with fehlererkannt false the insert runs; with fehlererkannt true
                    // and 2 rows updated it is skipped; with fehlererkannt true and 0 rows updated
                    // it runs as a fallback.
                    if (!(fehlererkannt && (anzErsetztePlanposten != 0)))
                    {
                        // nachpflegen fehlender Planposten
                        dbConn.InsertValues("lagerplanung",
                            new Parameter("fpMenge", zdt_Q.GetDecimal("fpVerfuegt_Soll")),
                            new Parameter("WaWiBelegID", BestellungID),
                            new Parameter("WaWiBelegPosID", BestellungArtikelPositionenID),
                            new Parameter("VariantenID", zdt_Q.GetInt32("VariantenID")),
                            new Parameter("LagerplatzID", zdt_Q.GetValue("LagerplatzID")),
                            new Parameter("aGeschaeftspartner", zdt_Q.GetString("aGeschaeftspartner")),
                            new Parameter("aBelegnummer", (aBelegnummer == null) ? Format_Belegnummer(zdt_Q) : aBelegnummer),
                            new Parameter("dateErstellt", dateErstellt),
                            new Parameter("dateTermin", dateTermin),
                            new Parameter("FertigungsAuftragID", (zdt_Q.IsDBNull("FertigungsAuftragID")) ? null : zdt_Q.GetInt32("FertigungsAuftragID")),
                            new Parameter("ePlanungstyp", (int)LagerplanungsTyp.Reserviert),
                            new Parameter("ePrioritaet", (int)EKarteiPriorität.Normal),
                            new Parameter("CheckTag2", (int)CheckTag2.Reserviert));
                    }

                    #endregion

                    #region Ende

                    // Unlike the production loop, a missing FertigungsAuftragID was stored as NULL
                    // rather than 0.
                    zdt_Q.Next();

                    #endregion
                }

                #endregion

                #region fehlende Posten bei Leihbeständen

                // Ersatzlieferungen mit Leihbeständen
                q = "SELECT tb.*,eb.BelegNummer AS aBelegnummer,eb.BelegTyp,k.aFirm1 AS aGeschaeftspartner,eb.dateErstellung,bap.dateLieferfrist\n FROM tmp_bestellt tb\n JOIN einkaufbeleg eb ON tb.BestellungID=eb.BelegID\n JOIN kunden k ON eb.GeschaeftspartnerID=k.KundenID\n JOIN bestellungartikelpositionen bap ON tb.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID\n WHERE tb.RefLagerplanungID=0 AND tb.fpLeih_Soll>0 AND tb.VariantenID IS NOT NULL";
                // Reads tmp_bestellt again but selects by fpLeih_Soll, so one temporary row with
                // both a positive ordered and a positive loan amount yields a Bestellt row earlier
                // and a LeihbestandKunde row here.
                q += ArtikelAnalyse ? " AND tb.VariantenID = " + artikelID.ToString() : " ";
                zdt_Q = new ZephirDataTable(dbConn, q);
                while (!zdt_Q.EOF)
                {
                    // nachpflegen fehlender Planposten
                    dbConn.InsertValues("lagerplanung",
                        new Parameter("fpMenge", zdt_Q.GetDecimal("fpLeih_Soll")),
                        new Parameter("WaWiBelegID", zdt_Q.GetInt32("BestellungID")),
                        new Parameter("WaWiBelegPosID", zdt_Q.GetInt32("BestellungArtikelPositionenID")),
                        new Parameter("VariantenID", zdt_Q.GetInt32("VariantenID")),
                        new Parameter("LagerplatzID", zdt_Q.GetValue("LagerplatzID")),
                        new Parameter("aGeschaeftspartner", zdt_Q.GetString("aGeschaeftspartner")),
                        new Parameter("aBelegnummer", Format_Belegnummer(zdt_Q)),
                        new Parameter("dateErstellt", zdt_Q.GetDateTime("dateErstellung")),
                        new Parameter("dateTermin", zdt_Q.GetDateTime("dateLieferfrist")),
                        new Parameter("ePlanungstyp", (int)LagerplanungsTyp.LeihbestandKunde),
                        new Parameter("ePrioritaet", (int)EKarteiPriorität.Normal),
                        new Parameter("CheckTag2", (int)CheckTag2.LeihbestandKunde));

                    // The loan amount fpLeih_Soll became the plan amount, typed and marked
                    // LeihbestandKunde.
                    zdt_Q.Next();
                }

                #endregion

                #region fehlende Posten bei Retouren

                // Retouren von Kunden
                q = "SELECT tb.*,COALESCE(StklstPosID2,StklstPosID) AS StklstPosID,eb.BelegNummer AS aBelegnummer,eb.BelegTyp,k.aFirm1 AS aGeschaeftspartner,eb.dateErstellung,bap.dateLieferfrist\n FROM tmp_retoure tb\n JOIN einkaufbeleg eb ON tb.BestellungID=eb.BelegID\n JOIN kunden k ON eb.GeschaeftspartnerID=k.KundenID\n JOIN bestellungartikelpositionen bap ON tb.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID\n WHERE tb.RefLagerplanungID=0 AND tb.fpBestellt_Soll>0 AND tb.VariantenID IS NOT NULL";
                // tmp_retoure feeds two passes that differ only in which amount column must be
                // positive: fpBestellt_Soll gives customer returns here, fpVerfuegt_Soll gives
                // supplier returns below.
                q += ArtikelAnalyse ? " AND tb.VariantenID = " + artikelID.ToString() : " ";
                zdt_Q = new ZephirDataTable(dbConn, q);
                while (!zdt_Q.EOF)
                {
                    // nachpflegen fehlender Planposten
                    dbConn.InsertValues("lagerplanung",
                        new Parameter("fpMenge", zdt_Q.GetDecimal("fpBestellt_Soll")),
                        new Parameter("WaWiBelegID", zdt_Q.GetInt32("BestellungID")),
                        new Parameter("WaWiBelegPosID", zdt_Q.GetInt32("BestellungArtikelPositionenID")),
                        new Parameter("VariantenID", zdt_Q.GetInt32("VariantenID")),
                        new Parameter("LagerplatzID", zdt_Q.GetValue("LagerplatzID")),
                        new Parameter("StklstPosID", zdt_Q.GetValue("StklstPosID")),
                        new Parameter("aGeschaeftspartner", zdt_Q.GetString("aGeschaeftspartner")),
                        new Parameter("aBelegnummer", Format_Belegnummer(zdt_Q)),
                        new Parameter("dateErstellt", zdt_Q.GetDateTime("dateErstellung")),
                        new Parameter("dateTermin", zdt_Q.GetDateTime("dateLieferfrist")),
                        new Parameter("ePlanungstyp", (int)LagerplanungsTyp.RetoureKunde),
                        new Parameter("ePrioritaet", (int)EKarteiPriorität.Normal),
                        new Parameter("CheckTag2", (int)CheckTag2.RetoureKunde));

                    // Customer returns are stored with type and mark RetoureKunde.
                    zdt_Q.Next();
                }

                // Retouren von Lieferanten
                q = "SELECT tb.*,COALESCE(StklstPosID2,StklstPosID) AS StklstPosID,eb.BelegNummer AS aBelegnummer,eb.BelegTyp,k.aFirm1 AS aGeschaeftspartner,eb.dateErstellung,bap.dateLieferfrist\n FROM tmp_retoure tb\n JOIN einkaufbeleg eb ON tb.BestellungID=eb.BelegID\n JOIN kunden k ON eb.GeschaeftspartnerID=k.KundenID\n JOIN bestellungartikelpositionen bap ON tb.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID\n WHERE tb.RefLagerplanungID=0 AND tb.fpVerfuegt_Soll>0 AND tb.VariantenID IS NOT NULL";
                // A row positive in both amount columns yields one customer and one supplier
                // return row.
                q += ArtikelAnalyse ? " AND tb.VariantenID = " + artikelID.ToString() : " ";
                zdt_Q = new ZephirDataTable(dbConn, q);
                while (!zdt_Q.EOF)
                {
                    // nachpflegen fehlender Planposten
                    dbConn.InsertValues("lagerplanung",
                        new Parameter("fpMenge", zdt_Q.GetDecimal("fpVerfuegt_Soll")),
                        new Parameter("WaWiBelegID", zdt_Q.GetInt32("BestellungID")),
                        new Parameter("WaWiBelegPosID", zdt_Q.GetInt32("BestellungArtikelPositionenID")),
                        new Parameter("VariantenID", zdt_Q.GetInt32("VariantenID")),
                        new Parameter("LagerplatzID", zdt_Q.GetValue("LagerplatzID")),
                        new Parameter("StklstPosID", zdt_Q.GetValue("StklstPosID")),
                        new Parameter("aGeschaeftspartner", zdt_Q.GetString("aGeschaeftspartner")),
                        new Parameter("aBelegnummer", Format_Belegnummer(zdt_Q)),
                        new Parameter("dateErstellt", zdt_Q.GetDateTime("dateErstellung")),
                        new Parameter("dateTermin", zdt_Q.GetDateTime("dateLieferfrist")),
                        new Parameter("ePlanungstyp", (int)LagerplanungsTyp.RetoureLieferant),
                        new Parameter("ePrioritaet", (int)EKarteiPriorität.Normal),
                        new Parameter("CheckTag2", (int)CheckTag2.RetoureLieferant));

                    // Supplier returns use fpVerfuegt_Soll as amount and RetoureLieferant as type
                    // and mark.
                    zdt_Q.Next();
                }

                #endregion

                #region lagerplanung korrigieren

                // nicht zugeordnete Planposten löschen
                q = "DELETE FROM lagerplanung WHERE CheckTag=0 AND CheckTag2=0" + (ArtikelAnalyse ? " AND VariantenID = " + artikelID.ToString() : " ");
                // Deletes plan rows that carry no CheckTag and got no CheckTag2 in this run. The
                // deletes must follow all inserts and marks, because only rows touched by the
                // steps above are kept.
                dbConn.nonquery(q);

                // nicht zugeordnete verfügte und reservierte Planposten löschen
                q = "DELETE FROM lagerplanung WHERE ePlanungsTyp IN (2,3) AND CheckTag2=0" + (ArtikelAnalyse ? " AND VariantenID = " + artikelID.ToString() : " ");
                // For plan types 2 and 3 a missing CheckTag2 alone is enough for deletion, even
                // when CheckTag is set.
                dbConn.nonquery(q);

                #endregion
            }
            catch (Exception)
            {
                // Signals failure to the caller; lagervariante and the inventory flags are then
                // left as they were.
                return false;
            }

            #region lagervariante ergänzen oder korregieren - sowie Inventarkz nachpflegen

            // zdtLVDiff is shared instance state; First rewinds it so every row is visited even
            // when it was read before.
            zdtLVDiff.First();
            while (!zdtLVDiff.EOF)
            {
                // Bei NULL LagerplatzID keine Lagervariante nachpflegen
                if (zdtLVDiff.IsDBNull("LagerplatzID") || zdtLVDiff.GetInt32("LagerplatzID") == 0)
                {
                    // Rows with a storage place of 0 are skipped as well; Next must be called
                    // before continue, or the loop would repeat the same row.
                    zdtLVDiff.Next();
                    continue;
                }

                // Lagervariante
                ParameterArray PA_LV = new ParameterArray(
                    new Parameter("fpBestellt", zdtLVDiff.GetNullsafeDecimal("fpBestellt_Soll")),
                    new Parameter("fpVerfuegt", zdtLVDiff.GetNullsafeDecimal("fpVerfuegt_Soll")),
                    new Parameter("fpInProduktion", zdtLVDiff.GetNullsafeDecimal("fpInProduktion_Soll")),
                    new Parameter("fpReserviert", (zdtLVDiff.GetNullsafeDecimal("fpReserviert_Soll") == 0) ? null : zdtLVDiff.GetValue("fpReserviert_Soll")),
                    new Parameter("fpRetoureEK", (zdtLVDiff.GetNullsafeDecimal("fpRetoureEK_Soll") == 0) ? null : zdtLVDiff.GetValue("fpRetoureEK_Soll")),
                    new Parameter("fpRetoureVK", (zdtLVDiff.GetNullsafeDecimal("fpRetoureVK_Soll") == 0) ? null : zdtLVDiff.GetValue("fpRetoureVK_Soll"))
                );

                // Ordered, disposed and in-production amounts are written as numbers, while
                // reserved and both return amounts become NULL when GetNullsafeDecimal yields 0;
                // e.g. fpReserviert_Soll 0 gives NULL, 3.5 gives 3.5. A NULL LagervarianteID marks
                // a place-and-variant pair that has no lagervariante row yet.
                if (zdtLVDiff.IsDBNull("LagervarianteID"))
                {
                    PA_LV.AddRange(
                        new Parameter("LagerplatzID", zdtLVDiff.GetValue("LagerplatzID")),
                        new Parameter("VariantenID", zdtLVDiff.GetInt32("VariantenID")),
                        new Parameter("fpMinBestand", 0), new Parameter("fpNormBestand", 0), new Parameter("fpMaxBestand", 0), new Parameter("fpBestand", 0),
                        new Parameter("aBemerkung", ""), new Parameter("bInventur", 0), new Parameter("bGesperrt", 0));
                    // New rows get storage place and variant, zero min, norm, max and current
                    // stock, an empty remark and both flags cleared, on top of the six amounts.
                    dbConn.InsertValues("lagervariante", PA_LV.ToArray());
                }
                else
                {
                    // Existing rows are matched by their ID and only the six amounts change;
                    // stock, limits and flags stay as they are.
                    dbConn.UpdateValues("lagervariante", "LagervarianteID=" + zdtLVDiff.GetInt32("LagervarianteID").ToString(), PA_LV.ToArray());
                }

                // Advancing here is required for the loop to reach EOF.
                zdtLVDiff.Next();
            }

            // Inventurkennzeichen pflegen
            q = "UPDATE lagervariante lv, inventurvariante iv, inventur i\n SET lv.bInventur=IF(i.eStatus=1,1,0)\n WHERE lv.VariantenID=iv.VariantenID AND iv.InventurID=i.InventurID";
            q += ArtikelAnalyse ? " AND lv.VariantenID = " + artikelID.ToString() : " ";
            dbConn.nonquery(q);

            #endregion

            // Reached only when the planning steps above succeeded. The value is then true.
            return true;
        }

        #endregion

        #region KorrigiereBasisartikel

        /// <summary>Diese Klasse korrigiert Basisartikel.</summary>
        /// <param name="ID">Die Varianten-ID für den Basisartikel.</param>
        /// <param name="Menge">Der neue Bestand für diesen Basisartikel.</param>
        private void KorrigiereBasisartikel(int ID, decimal Menge)
        {
            string fpBestand;

            // Menge is turned into a decimal SQL literal by DbTools and concatenated into the
            // statement together with ID.
            fpBestand = DbTools.ValueToDBValue(Menge, System.Data.Odbc.OdbcType.Decimal);

            // Only varianten.fpBestand of the row with this ID changes; when no row has the ID
            // nothing is updated, and no result is reported back.
            dbConn.nonquery("UPDATE varianten SET fpBestand=" + fpBestand + " WHERE variantenid=" + ID.ToString());
        }

        #endregion
    }

    #endregion

    #endregion
}
