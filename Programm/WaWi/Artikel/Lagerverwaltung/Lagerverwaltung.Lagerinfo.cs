/*
 * Reads stock figures, open purchase order quantities and supplier and customer provision stock
 * for articles. Every method builds a SQL string by concatenation, runs it on DbConnection.Current
 * and maps the rows into LagerInfo, LagerInfoMAC, ExtendedLagerInfo or BestellungenInfo objects.
 * The methods keep no shared state, so each call stands alone and can be made in any order.
 * GetLagerInfo with a variant ID string runs three queries in sequence: the first fills a
 * dictionary, and the offer and reservation queries only adjust entries that the first one
 * created. Two private helpers choose the business partner for a stock position and gather
 * customer IDs from a manufacturing order and its root order.
 */
using DatabaseLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.Belege;
using StuecklistenPositionsArt = WaWi.Artikel.Lagerverwaltung.Konsistenzcheck.eStklstPositionsarten;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Misc;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
namespace WaWi.Artikel.Lagerverwaltung
{
    public sealed partial class Lagerverwaltung
    {
        #region Lagerbestandsabfragen

        /// <summary>
        /// Returns the open purchase order positions for an article. An order counts as open when
        /// its document is of type Bestellung and vorgangabgeschlossen is 0. A position qualifies
        /// when its confirmed or promised date falls inside a window of 14 days before the server
        /// date up to 730 days after the upper bound. Its remaining quantity is converted into
        /// sales units, and the results are ordered by the effective delivery date.
        /// </summary>
        public static List<BestellungenInfo> GetBestellungenInfos(int ArtikelID, string ArtikelBezeichnung, int LagerID, DateTime ObereSchranke)
        {
            List<BestellungenInfo> list = new List<BestellungenInfo>();
            // If the server date comes back as DateTime.MinValue, the 14-day shift is skipped and
            // the lower bound stays at MinValue.
            DateTime vonDatum = DbConnection.Current.GetDate();
            if (vonDatum > DateTime.MinValue)
                vonDatum = Util.AddDays(vonDatum, -14d);
            // DateTime.MinValue in ObereSchranke means no bound was given, so the window is
            // measured from the server date. For a server date D and no bound, the window runs
            // from D-14 to D+730.
            DateTime bisDatum = ObereSchranke != DateTime.MinValue ? ObereSchranke : DbConnection.Current.GetDate();
            if (bisDatum > DateTime.MinValue)
                bisDatum = Util.AddDays(bisDatum, 730d);
            // The setup flag decides which document type counts as goods received against an
            // order: Einlagerung or Wareneingang. Only positions of that type are summed into
            // fpMengeAbzug further down.
            int erhaltBelegTyp = WaWiEinrichtung.GetEinrichtung().EinlagerungErzeugen ? BelegTypWrapper.BelegTypAsInt(BelegTyp.Einlagerung) : BelegTypWrapper.BelegTypAsInt(BelegTyp.Wareneingang);
            string lagerplatzFilter = "";
            // This builds the storage-location filter for the given warehouse. If the warehouse
            // has no locations, lagerplatzFilter stays empty and no location filter is applied at all, so
            // every location is included.
            using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx("SELECT LagerplatzID FROM lagerplatz WHERE LagerortID=" + LagerID))
            {
                // The first ID opens the IN list and each later ID adds a comma. For location IDs
                // 3 and 7 the result is "AND p.LagerplatzID IN(3,7) ". The trailing space matters
                // because the filter is joined straight onto the following "JOIN" keyword.
                bool ersteID = true;
                while (dataReaderEx.Read())
                {
                    if (ersteID)
                        lagerplatzFilter = "AND p.LagerplatzID IN(" + dataReaderEx.GetInt32("LagerplatzID").ToString();
                    else
                        lagerplatzFilter = lagerplatzFilter + "," + dataReaderEx.GetInt32("LagerplatzID").ToString();
                    ersteID = false;
                }
                if (lagerplatzFilter != "")
                    lagerplatzFilter += ") ";
            }
            string artikelFilter;
            // Article ID 1 is matched by its text and not by ID. That covers order positions with
            // artikelid 1 and the given aBez1, plus bill-of-materials positions of kind Artikel
            // with artikelid -1 and the same name. Both comparisons use the escaped name.
            if (ArtikelID == 1)
                artikelFilter = "WHERE (p.artikelid = 1 AND p.aBez1 = '" + DbTools.Escape(ArtikelBezeichnung) + "' OR (spos.artikelid = -1 AND spos.art = " + ((int)StuecklistenPositionsArt.Artikel).ToString() + " AND spos.aBezeichnung = '" + DbTools.Escape(ArtikelBezeichnung) + "')) ";
            else
                artikelFilter = "WHERE (p.artikelid = " + ArtikelID + " OR (spos.artikelid = " + ArtikelID + " AND spos.art = " + ((int)StuecklistenPositionsArt.Artikel).ToString() + ") OR (spos.art = " + ((int)StuecklistenPositionsArt.LieferantenartikelStamm).ToString() + " AND spos.artikelid IN (SELECT lieferantenartikelstammid FROM lieferantenartikelstamm WHERE variantenid = " + ArtikelID + "))) ";
            // The inner query groups by order position and sums the matching receipt quantities as
            // fpMengeAbzug. The outer query subtracts that sum from fpMenge, or keeps fpMenge when
            // nothing was received. It picks dateFaellig2 as the delivery date when present,
            // otherwise dateLieferfrist, and sets bestaetigt to 1 only in the first case. It drops
            // positions with nothing left. For example, ordered 10 with receipts of 4 and 6 gives
            // 0, so the position is omitted.
            string SQLStr = "SELECT t.bestellungid, t.bestellungartikelpositionenid, t.LagerplatzID, t.artikelid, t.belegnummer, t.fpfaktorekzuvk, t.faktor2, t.bFaktorVkZuEk, t.bFaktorVkZuEk2, IF (t.fpMengeAbzug IS NULL, t.fpMenge, t.fpMenge - t.fpMengeAbzug) as fpMenge, t.fpMengeSL, IF (t.dateFaellig2 IS NULL, t.dateLieferfrist, t.dateFaellig2) AS dateLiefer, IF (t.dateFaellig2 IS NULL, 0, 1) AS bestaetigt, t.dateFaellig2, dateLieferfrist " + "FROM (SELECT p.bestellungid, p.bestellungartikelpositionenid, p.LagerplatzID, p.artikelid, p.lieferantenartikelstammid, hb.belegnummer, ekf.fpfaktorekzuvk, ekf.bFaktorVkZuEk, ekf2.fpfaktorekzuvk as faktor2, ekf2.bFaktorVkZuEk AS bFaktorVkZuEk2," + "p.fpMenge, spos.fpMenge AS fpMengeSL, SUM(e.fpmenge) AS fpMengeAbzug, p.dateLieferfrist, p.dateFaellig2 " + "FROM bestellungartikelpositionen p JOIN einkaufbeleg hb ON hb.belegid = p.bestellungid AND hb.belegtyp = " + BelegTypWrapper.BelegTypAsInt(BelegTyp.Bestellung).ToString() + " AND hb.bvorgangabgeschlossen = 0" + " AND (p.datefaellig2 > " + DbTools.DateToDBValue(vonDatum) + " OR p.datelieferfrist > " + DbTools.DateToDBValue(vonDatum) + ") AND (p.datefaellig2 < " + DbTools.DateToDBValue(bisDatum) + " OR p.datelieferfrist < " + DbTools.DateToDBValue(bisDatum) + ") " + lagerplatzFilter + "JOIN einkauffaktor ekf ON p.ekfaktorid = ekf.ekfaktorid " + "LEFT JOIN einkaufartikelpositionen e ON e.bestellungartikelpositionenid = p.bestellungartikelpositionenid AND e.belegid IN (SELECT belegid FROM einkaufbeleg WHERE belegtyp = " + erhaltBelegTyp.ToString() + ") " + "LEFT JOIN stuecklisten s on p.stuecklisteid = s.stuecklistenid " + "LEFT JOIN stklst_positionen spos ON s.stuecklistenid = spos.stuecklistenid LEFT JOIN lieferantenartikelstamm l ON l.lieferantenartikelstammid = spos.artikelid AND spos.art = " + ((int)StuecklistenPositionsArt.LieferantenartikelStamm).ToString() + " LEFT JOIN einkauffaktor ekf2 ON l.ekfaktorid = ekf2.ekfaktorid " + artikelFilter + "GROUP BY p.bestellungartikelpositionenid) AS t WHERE fpMenge > 0 " + "ORDER BY dateLiefer";
            using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(SQLStr))
            {
                while (dataReaderEx.Read())
                {
                    BestellungenInfo bestellungenInfo = new BestellungenInfo();
                    bestellungenInfo.BelegID = dataReaderEx.GetInt32("bestellungid");
                    bestellungenInfo.BestellungPositionID = dataReaderEx.GetInt32("bestellungartikelpositionenid");
                    bestellungenInfo.Belegnummer = dataReaderEx.GetInt32("belegnummer");
                    // bestaetigt is 1 only when dateFaellig2 is not null, so DateBestätigt stays
                    // at its default for unconfirmed positions.
                    if (dataReaderEx.GetInt16("bestaetigt") == 1)
                        bestellungenInfo.DateBestätigt = dataReaderEx.GetDateTime("dateFaellig2");
                    // DateLieferdatum always takes the promised date, even when a confirmed date
                    // exists and was used for sorting.
                    bestellungenInfo.DateLieferdatum = dataReaderEx.GetDateTime("dateLieferfrist");
                    bestellungenInfo.WarenrestVKE = dataReaderEx.GetDecimal("fpMenge");
                    // Each flag reverses its factor: when the flag is set, the quantity is divided
                    // by the factor instead of multiplied. A null flag counts as not reversed.
                    bool faktorUmgekehrt = false;
                    bool faktor2Umgekehrt = false;
                    if (!dataReaderEx.IsDBNull("bFaktorVkZuEk"))
                        faktorUmgekehrt = dataReaderEx.GetBoolean("bFaktorVkZuEk");
                    if (!dataReaderEx.IsDBNull("bFaktorVkZuEk2"))
                        faktor2Umgekehrt = dataReaderEx.GetBoolean("bFaktorVkZuEk2");
                    // Factors that are null, zero or negative are skipped, which also rules out
                    // dividing by zero. For example, a remainder of 10 with factor 12 gives 120,
                    // or about 0.833 when the factor is reversed.
                    if (!dataReaderEx.IsDBNull("fpfaktorekzuvk") && dataReaderEx.GetDecimal("fpfaktorekzuvk") > Decimal.Zero)
                        bestellungenInfo.WarenrestVKE *= faktorUmgekehrt ? Decimal.One / dataReaderEx.GetDecimal("fpfaktorekzuvk") : dataReaderEx.GetDecimal("fpfaktorekzuvk");
                    // The second factor comes from the supplier master record of a
                    // bill-of-materials position. It is applied after the first, so 10 × 12 × 2
                    // gives 240.
                    if (!dataReaderEx.IsDBNull("faktor2") && dataReaderEx.GetDecimal("faktor2") > Decimal.Zero)
                        bestellungenInfo.WarenrestVKE *= faktor2Umgekehrt ? Decimal.One / dataReaderEx.GetDecimal("faktor2") : dataReaderEx.GetDecimal("faktor2");
                    // For bill-of-materials positions the result is also multiplied by the
                    // component quantity per list. A null or non-positive quantity leaves the
                    // value unchanged.
                    if (!dataReaderEx.IsDBNull("fpMengeSL") && dataReaderEx.GetDecimal("fpMengeSL") > Decimal.Zero)
                        bestellungenInfo.WarenrestVKE *= dataReaderEx.GetDecimal("fpMengeSL");
                    list.Add(bestellungenInfo);
                }
            }
            return list;
        }

        /// <summary>
        /// Picks the business partner for a stock position, and the order of the checks decides the
        /// result. Customer-provided locations and Lieferschein positions always get GP. Comment
        /// positions, or follow-ups of comment positions, get null. After that, the document type
        /// decides between GP and the follow-up position's supplier.
        /// </summary>
        private static WaWi.Geschäftspartner.Geschäftspartner GetGeschäftspartner(WaWi.Geschäftspartner.Geschäftspartner GP, LagerPlatz LP, string Belegtyp, FolgePositionsObjekt FPO, PositionsTyp PositionsTyp)
        {
            if (LP.IsKundenbeistellung || PositionsTyp == PositionsTyp.Lieferschein)
                return GP;
            // && binds tighter than ||, so FPO is only dereferenced when it is not null.
            if (PositionsTyp == PositionsTyp.Kommentar || FPO != null && FPO.Position.PositionsTyp == PositionsTyp.Kommentar)
                return null;
            bool istEinkaufbeleg = false;
            // Enum.IsDefined with a string checks for an exact, case-sensitive member name. A
            // Belegtyp string that does not match leaves istEinkaufbeleg false and falls through
            // to the supplier of the follow-up position.
            if (Enum.IsDefined(typeof(BelegTyp), Belegtyp))
            {
                BelegTyp typ = (BelegTyp)Enum.Parse(typeof(BelegTyp), Belegtyp, false);
                // An unknown type, or a location equal to the default location of the supplier
                // provision warehouse, yields no partner at all.
                if (typ == BelegTyp.Unknown || LP == Lager.GetLieferantenbeistellLager().DefaultLagerPlatz)
                    return null;
                istEinkaufbeleg = BelegTypen.IstEinkaufbeleg(typ);
            }
            // Non-purchase documents take the supplier from the follow-up position. The result is
            // null when FPO is null.
            if (!istEinkaufbeleg)
                return FPO?.Lieferant;
            return GP;
        }

        /// <summary>
        /// Collects the distinct customer IDs assigned to a manufacturing order. It then walks up
        /// the Root chain to the top order and merges in that order's customers too.
        /// </summary>
        private static int[] GetKundenIDsFürBeistellungen(int FertigungsauftragsID)
        {
            List<int> kundenIDs = new List<int>();
            using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx("SELECT DISTINCT KundenID FROM feauftragbelegzuordnung WHERE FeAuftragID=" + FertigungsauftragsID))
            {
                while (dataReaderEx.Read())
                    kundenIDs.Add(dataReaderEx.GetInt32("KundenID"));
            }
            int FAID = FertigungsauftragsID;
            // Each step reads the Root of the current order, but only if that order is not its own
            // root. A missing row therefore means the top has been reached. A null or zero root
            // ends the walk as well, because GetNullsafeInt maps null to 0. An ID of 0 skips the
            // loop entirely.
            while (FAID != 0)
            {
                using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx("SELECT Root FROM fertigungsauftrag WHERE (NOT AuftragID=root) AND AuftragID=" + FAID))
                {
                    if (!dataReaderEx.Read() || dataReaderEx.GetNullsafeInt("root", 0) == 0)
                        break;
                    FAID = dataReaderEx.GetInt32("root");
                }
            }
            // The second lookup only runs when the walk moved to a different order. Example: order
            // 12 with root 5, and order 5 being its own root. The walk stops at 5, and the
            // customers of 5 are added to those of 12. An order that is its own root skips this
            // step.
            if (FAID != 0 && FAID != FertigungsauftragsID)
            {
                using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx("SELECT DISTINCT KundenID FROM feauftragbelegzuordnung WHERE FeAuftragID=" + FAID))
                {
                    while (dataReaderEx.Read())
                    {
                        // DISTINCT removes duplicates within one query. Contains keeps the merged
                        // list free of IDs that the first query already returned.
                        if (!kundenIDs.Contains(dataReaderEx.GetInt32("KundenID")))
                            kundenIDs.Add(dataReaderEx.GetInt32("KundenID"));
                    }
                }
            }
            return kundenIDs.ToArray();
        }

        /// <summary>
        /// Sums the stock figures of one variant over every manual-selection storage area whose
        /// area lock and warehouse lock are both off. Grouping by variant yields at most one row.
        /// When singleRow is null, the returned object keeps its default values.
        /// </summary>
        public static LagerInfoMAC GetLageInfoImManuLagerwahlLager(int ArtikelID)
        {
            LagerInfoMAC lagerInfoMac = new LagerInfoMAC();
            IList singleRow = DbConnection.Current.getSingleRow("SELECT SUM(lv.fpBestand),SUM(fpBestellt),SUM(fpVerfuegt),SUM(fpMinbestand),SUM(fpMaxbestand),SUM(fpNormbestand),SUM(IFNULL(lv.fpReserviert,0)),SUM(IFNULL(lv.fpRetoureEK,0)),SUM(IFNULL(lv.fpRetoureVK,0)) FROM lagervariante lv JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID JOIN lagerort lo ON lo.lagerortid=lb.lagerortID WHERE lv.VariantenID=" + ArtikelID + " AND lb.eTyp=" + LagerTyp.ManuelleLagerwahl.ID.ToString() + " AND lb.bBereichsperre=0 AND lo.bLagerSperre=0 GROUP BY lv.VariantenID");
            if (singleRow != null)
            {
                // Result columns by position: 0 stock, 1 ordered, 2 committed, 3 min, 4 max, 5
                // norm, 6 reserved, 7 return to supplier (Rückgabe), 8 return from customer
                // (Rücknahme).
                lagerInfoMac.Min = Convert.ToDecimal(singleRow[3]);
                lagerInfoMac.Max = Convert.ToDecimal(singleRow[4]);
                lagerInfoMac.Norm = Convert.ToDecimal(singleRow[5]);
                lagerInfoMac.Bestand = Convert.ToDecimal(singleRow[0]);
                lagerInfoMac.Verfügt = Convert.ToDecimal(singleRow[2]);
                lagerInfoMac.Bestellt = Convert.ToDecimal(singleRow[1]);
                lagerInfoMac.Reserviert = Convert.ToDecimal(singleRow[6]);
                lagerInfoMac.Rückgabe = Convert.ToDecimal(singleRow[7]);
                lagerInfoMac.Rücknahme = Convert.ToDecimal(singleRow[8]);
                // The hypothetical stock starts equal to the real stock.
                lagerInfoMac.BestandHypothetisch = lagerInfoMac.Bestand;
            }
            return lagerInfoMac;
        }

        /// <summary>
        /// Sums the quantities of single stock objects that lie in customer provision areas and
        /// have no FapID, for one variant. A positive LieferantID restricts the sum to that
        /// partner. A positive order ID restricts it to partners that feauftragbelegzuordnung
        /// assigns to the order, matching leo.LieferantID against KundenID. Zero or negative values
        /// switch the corresponding filter off.
        /// </summary>
        public static LagerInfoMAC GetLagerBestandKundenbeistellungen(int ArtikelID, int LieferantID, int FEAutragID)
        {
            LagerInfoMAC lagerInfoMac = new LagerInfoMAC();
            // The outer IF turns the SUM of no rows, which is NULL, into 0, so a matching request
            // with no stock yields 0.
            IList singleRow = DbConnection.Current.getSingleRow_Raw("SELECT IF(fpMenge IS NULL,0,fpMenge) AS fpMenge FROM (SELECT SUM(leo.fpMenge) AS fpMenge FROM lagereinzelobjekte leo JOIN lagerplatz pl ON leo.LagerplatzID=pl.LagerplatzID" + (FEAutragID > 0 ? " JOIN feauftragbelegzuordnung faz ON faz.FeAuftragID=" + FEAutragID + " AND leo.LieferantID=faz.KundenID" : "") + " JOIN lagerbereich lb ON lb.LagerbereichID=pl.LagerbereichID AND lb.eTyp=" + ((int)LagerTyp.Kundenbeistelllager).ToString() + " WHERE leo.FapID IS NULL AND leo.VariantenID=" + ArtikelID + (LieferantID > 0 ? " AND leo.LieferantID=" + LieferantID : "") + ") AS t");
            if (singleRow != null)
            {
                lagerInfoMac.Bestand = Convert.ToDecimal(singleRow[0].ToString());
                lagerInfoMac.BestandHypothetisch = lagerInfoMac.Bestand;
                // Only stock applies to provision stock, so every other figure is set to zero
                // explicitly.
                lagerInfoMac.Bestellt = new Decimal();
                lagerInfoMac.Verfügt = new Decimal();
                lagerInfoMac.Min = new Decimal();
                lagerInfoMac.Max = new Decimal();
                lagerInfoMac.Norm = new Decimal();
                lagerInfoMac.Reserviert = new Decimal();
                lagerInfoMac.Rückgabe = new Decimal();
                lagerInfoMac.Rücknahme = new Decimal();
            }
            return lagerInfoMac;
        }

        /// <summary>
        /// Works like the customer provision method, but for supplier provision areas. Here
        /// KundenID filters the same leo.LieferantID column, so that column holds the partner for
        /// both directions.
        /// </summary>
        public static LagerInfoMAC GetLagerBestandLieferantenbeistellungen(int ArtikelID, int KundenID, int FEAutragID)
        {
            LagerInfoMAC lagerInfoMac = new LagerInfoMAC();
            IList singleRow = DbConnection.Current.getSingleRow_Raw("SELECT IF(fpMenge IS NULL,0,fpMenge) AS fpMenge FROM (SELECT SUM(leo.fpMenge) AS fpMenge  FROM lagereinzelobjekte leo JOIN lagerplatz pl ON leo.LagerplatzID=pl.LagerplatzID" + (FEAutragID > 0 ? " JOIN feauftragbelegzuordnung faz ON faz.FeAuftragID=" + FEAutragID + " AND leo.LieferantID=faz.KundenID" : "") + " JOIN lagerbereich lb ON lb.LagerbereichID=pl.LagerbereichID AND lb.eTyp=" + ((int)LagerTyp.Lieferantenbeistelllager).ToString() + " WHERE leo.FapID IS NULL AND leo.VariantenID=" + ArtikelID + (KundenID > 0 ? " AND leo.LieferantID=" + KundenID : "") + ") AS t");
            if (singleRow != null)
            {
                lagerInfoMac.Bestand = Convert.ToDecimal(singleRow[0].ToString());
                lagerInfoMac.BestandHypothetisch = lagerInfoMac.Bestand;
                lagerInfoMac.Bestellt = new Decimal();
                lagerInfoMac.Verfügt = new Decimal();
                lagerInfoMac.Min = new Decimal();
                lagerInfoMac.Max = new Decimal();
                lagerInfoMac.Norm = new Decimal();
                lagerInfoMac.Reserviert = new Decimal();
                lagerInfoMac.Rückgabe = new Decimal();
                lagerInfoMac.Rücknahme = new Decimal();
            }
            return lagerInfoMac;
        }

        /// <summary>
        /// Builds per-variant stock figures for a comma-separated ID list that is inserted directly
        /// into IN(). The stock query creates the entries. With Angebote, committed stock is then
        /// replaced by the quantity still open on offers, and reservations are deducted. Variants
        /// that have no stock row get no entry, so later corrections for them are dropped.
        /// </summary>
        public static Dictionary<int, LagerInfo> GetLagerInfo(string VariantenIDstring, bool Angebote = false, bool MitAbrufaufträgen = false, ZephirDate DateVon = null, ZephirDate DateBis = null, ZephirDate LieferVon = null, ZephirDate LieferBis = null)
        {
            Dictionary<int, LagerInfo> dictionary = new Dictionary<int, LagerInfo>();

            #region Bestand

            // Locked areas and locked warehouses are excluded, as are the outgoing-goods, customer
            // provision and supplier provision area types. Locks on single storage places are not
            // checked here.
            string SQLStrBest = "SELECT SUM(lv.fpBestand) AS Bestand,SUM(fpBestellt) AS Bestellt,SUM(fpVerfuegt) AS Verfuegt,SUM(fpMinbestand) AS MinBestand,SUM(fpMaxbestand) AS MaxBestand,SUM(fpNormbestand) AS NormBestand,SUM(IFNULL(lv.fpReserviert,0)) AS Reserviert,lv.VariantenID FROM lagervariante lv JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID JOIN lagerort lo ON lo.lagerortid=lb.lagerortID WHERE lv.VariantenID IN (" + VariantenIDstring + ") AND lb.bBereichsperre=0 AND lo.bLagerSperre=0 AND lb.eTyp<>" + LagerTyp.Warenausgangslager.ID.ToString() + " AND lb.eTyp<>" + LagerTyp.Kundenbeistelllager.ID.ToString() + " AND lb.eTyp<>" + LagerTyp.Lieferantenbeistelllager.ID.ToString() + " GROUP BY lv.VariantenID";
            using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(SQLStrBest))
            {
                while (dataReaderEx.Read())
                {
                    int variantenID = dataReaderEx.GetInt32(7);
                    // Grouping by variant yields one row per variant. The guard keeps the first
                    // entry in case an ID repeats.
                    if (!dictionary.ContainsKey(variantenID))
                    {
                        LagerInfo lagerInfo = new LagerInfo();
                        lagerInfo.Bestand = dataReaderEx.GetDecimal("Bestand");
                        lagerInfo.Bestellt = dataReaderEx.GetDecimal("Bestellt");
                        // With Angebote, committed stock starts at zero and is filled in from the
                        // offer query below.
                        lagerInfo.Verfügt = Angebote ? Decimal.Zero : dataReaderEx.GetDecimal("Verfuegt");
                        lagerInfo.Min = dataReaderEx.GetDecimal("MinBestand");
                        lagerInfo.Max = dataReaderEx.GetDecimal("MaxBestand");
                        lagerInfo.Norm = dataReaderEx.GetDecimal("NormBestand");
                        lagerInfo.Reserviert = dataReaderEx.GetDecimal("Reserviert");
                        dictionary.Add(variantenID, lagerInfo);
                    }
                }
            }
            #endregion

            #region Angebote
            if (Angebote)
            {
                // For each offer position, the inner query subtracts the follow-up quantities that
                // are in an Auftrag, and in an AbrufAuftrag as well when MitAbrufaufträgen is set.
                // Follow-ups in other document types fail the ebfolge join and count 0. The outer
                // query sums per article. Example: offers of 10 (followed by 4 and 3) and 5 (no
                // follow-ups) give (10-7)+5 = 8.
                SQLStrBest = "SELECT Mega.ArtikelID, SUM(Menge) - IF(SUM(Folgemenge) IS NULL, 0, SUM(Folgemenge)) AS Verfügt FROM( "
                + "SELECT bapAngebot.ArtikelID, bapAngebot.fpMenge AS Menge, SUM(IF(ebfolge.BelegID IS NULL, 0, bapFolge.fpMenge)) AS Folgemenge "
                + "FROM bestellungartikelpositionen bapAngebot "
                + "JOIN lagerplatz lp ON lp.LagerplatzID = bapAngebot.LagerplatzID "
                + "JOIN lagerbereich lb ON lb.LagerbereichID = lp.LagerbereichID "
                + "JOIN lagerort lo ON lo.lagerortid = lb.lagerortID "
                + "JOIN einkaufbeleg ebangebot ON bapAngebot.BestellungID = ebangebot.BelegID AND ebangebot.Belegtyp = " + ((int)BelegTyp.Angebot).ToString() + " "
                + "LEFT JOIN bestellungartikelpositionen bapFolge ON  bapFolge.VorgaengerArtikelPositionenID = bapAngebot.BestellungArtikelPositionenID "
                + "LEFT JOIN einkaufbeleg ebfolge ON bapFolge.BestellungID = ebfolge.BelegID AND (ebfolge.Belegtyp = " + ((int)BelegTyp.Auftrag).ToString() + (MitAbrufaufträgen ? " OR ebfolge.Belegtyp = " + ((int)BelegTyp.AbrufAuftrag).ToString() : "") + ") "
                + "WHERE bapAngebot.ArtikelID "
                + "IN(" + VariantenIDstring + ") AND "
                + "lb.bBereichsperre = 0 AND lo.bLagerSperre = 0 AND "
                + "lb.eTyp <> " + LagerTyp.Warenausgangslager.ID.ToString() + " AND "
                + "lb.eTyp <> " + LagerTyp.Kundenbeistelllager.ID.ToString() + " AND "
                + "lb.eTyp <> " + LagerTyp.Lieferantenbeistelllager.ID.ToString();
                if (DateVon != null)
                    SQLStrBest += " AND ebangebot.dateAusgang>=" + DbTools.DateToDBValue(DateVon.Datum);
                // The end date is written with 23:59:59 so that offers sent at any time on the
                // last day are included. The other three bounds use DateToDBValue.
                if (DateBis != null)
                    SQLStrBest += " AND ebangebot.dateAusgang<='" + DbConnection.DateTimeToDBString(DateBis.Datum) + " 23:59:59'";
                if (LieferVon != null)
                    SQLStrBest += " AND bapAngebot.dateLieferfrist>=" + DbTools.DateToDBValue(LieferVon.Datum);
                if (LieferBis != null)
                    SQLStrBest += " AND bapAngebot.dateLieferfrist<=" + DbTools.DateToDBValue(LieferBis.Datum);
                SQLStrBest += " GROUP BY bapAngebot.BestellungArtikelPositionenID) AS Mega GROUP BY Mega.ArtikelID";
                using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(SQLStrBest))
                {
                    while (dataReaderEx.Read())
                    {
                        int artikelID = dataReaderEx.GetInt32("ArtikelID");
                        Decimal verfügt = dataReaderEx.GetDecimal("Verfügt");
                        LagerInfo lagerInfo;
                        // Only variants already in the dictionary are updated. A negative open
                        // quantity is clamped to zero.
                        if (dictionary.TryGetValue(artikelID, out lagerInfo))
                            lagerInfo.Verfügt = verfügt > Decimal.Zero ? verfügt : Decimal.Zero;
                    }
                }
            }
            #endregion

            #region Reservierung
            // Sums the reservations in Lagerplanung that belong to offers or orders, per variant
            // and document type, so that the two kinds can be handled differently below.
            SQLStrBest = "SELECT SUM(lp.fpMenge) AS Reserviert, lp.VariantenID, eb.BelegTyp FROM Lagerplanung lp "
            + "JOIN einkaufbeleg eb ON eb.belegid = lp.WaWiBelegID "
            + "WHERE VariantenID IN(" + VariantenIDstring + ") AND lp.ePlanungstyp = " + ((int)Lagerplanung.LagerplanungsTyp.Reserviert).ToString() + " AND eb. BelegTyp IN (";
            SQLStrBest += ((int)BelegTyp.Angebot).ToString() + ", " + ((int)BelegTyp.Auftrag).ToString() + ")";
            SQLStrBest += " GROUP BY lp.VariantenID, eb.BelegTyp";
            using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(SQLStrBest))
            {
                while (dataReaderEx.Read())
                {
                    int variantenID = dataReaderEx.GetInt32("VariantenID");
                    Decimal reserviert = dataReaderEx.GetDecimal("Reserviert");
                    LagerInfo lagerInfo;
                    if (dictionary.TryGetValue(variantenID, out lagerInfo))
                    {
                        BelegTyp belegTyp = (BelegTyp)dataReaderEx.GetInt32("BelegTyp");
                        // && binds tighter than ||. With Angebote, order reservations come off
                        // Reserviert and offer reservations come off Verfügt. Without Angebote,
                        // offer reservations come off Reserviert and order reservations are
                        // ignored. Example: Angebote set, Reserviert 20, order reservation 5 gives
                        // 15; offer reservation 2 on Verfügt 8 gives 6. This subtraction can take
                        // Verfügt below the earlier zero clamp.
                        if (Angebote && belegTyp == BelegTyp.Auftrag || !Angebote && belegTyp == BelegTyp.Angebot)
                            lagerInfo.Reserviert -= reserviert;
                        else if (Angebote)
                            lagerInfo.Verfügt -= reserviert;
                    }
                }
            }
            #endregion

            return dictionary;
        }

        /// <summary>
        /// Returns one entry per storage place, not summed, for the given articles. A null or empty
        /// array returns an empty list without querying.
        /// </summary>
        public static List<ExtendedLagerInfo> GetLagerInfo(int[] ArtikelIDListe)
        {
            List<ExtendedLagerInfo> extendedLagerInfos = new List<ExtendedLagerInfo>();
            if (ArtikelIDListe is null || ArtikelIDListe.Length == 0)
                return extendedLagerInfos;

            // Joins the IDs with ", ", so 3, 8 and 15 give "3, 8, 15" inside IN().
            string ArtikelListStr = ArtikelIDListe[0].ToString();
            for (int i = 1; i < ArtikelIDListe.Length; i++)
            {
                ArtikelListStr += ", " + ArtikelIDListe[i].ToString();
            }

            // Besides the locks and the excluded area types, only warehouses flagged for the
            // requirements list (bBedarfsliste) are included, and locked storage places are
            // skipped.
            string SQLStrBest = "SELECT lv.VariantenID" +
                    ",lo.aBez" +
                    ",lb.aBez AS aBereich" +
                    ",lo.LagerortID" +
                    ",lv.fpBestand" +
                    ",lv.fpBestellt" +
                    ",lv.fpVerfuegt" +
                    ",lv.fpMinbestand" +
                    ",lv.fpMaxbestand" +
                    ",lv.fpNormbestand" +
                    ",lv.fpReserviert" +
                    ",lv.fpRetoureEK" +
                    ",lv.fpRetoureVK" +
                    ",lp.lagerplatzID" +
                    " FROM lagervariante lv" +
                    " JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID" +
                    " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" +
                    " JOIN lagerort lo ON lo.lagerortid=lb.lagerortID" +
                    " WHERE lv.VariantenID IN(" + ArtikelListStr + ")" +
                    " AND lb.eTyp<>" + LagerTyp.Warenausgangslager.ID.ToString() +
                    " AND lo.bBedarfsliste = 1" +
                    " AND lb.eTyp<>" + LagerTyp.Kundenbeistelllager.ID.ToString() +
                    " AND lb.eTyp<>" + LagerTyp.Lieferantenbeistelllager.ID.ToString() +
                    " AND lb.bBereichsperre=0" +
                    " AND lo.bLagerSperre=0 " +
                    " AND lp.bLagerplatzSperre = 0";
            using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(SQLStrBest))
            {
                while (dataReaderEx.Read())
                {
                    ExtendedLagerInfo extendedLagerInfo = new ExtendedLagerInfo();
                    extendedLagerInfo.Bestand = dataReaderEx.GetDecimal("fpBestand");
                    extendedLagerInfo.Bestellt = dataReaderEx.GetDecimal("fpBestellt");
                    extendedLagerInfo.Verfügt = dataReaderEx.GetDecimal("fpVerfuegt");
                    extendedLagerInfo.Min = dataReaderEx.GetDecimal("fpMinbestand");
                    extendedLagerInfo.Max = dataReaderEx.GetDecimal("fpMaxbestand");
                    extendedLagerInfo.Norm = dataReaderEx.GetDecimal("fpNormbestand");
                    // Reserved and the two return columns can be NULL and are read null-safe. The
                    // other figures are read directly.
                    extendedLagerInfo.Reserviert = dataReaderEx.GetNullsafeDecimal("fpReserviert");
                    extendedLagerInfo.Rückgabe = dataReaderEx.GetNullsafeDecimal("fpRetoureEK");
                    extendedLagerInfo.Rücknahme = dataReaderEx.GetNullsafeDecimal("fpRetoureVK");
                    extendedLagerInfo.ArtikelID = dataReaderEx.GetInt32("VariantenID");
                    extendedLagerInfo.LagerID = dataReaderEx.GetInt32("LagerortID");
                    // The display name combines warehouse and area as "warehouse / area".
                    extendedLagerInfo.LagerName = dataReaderEx.GetString("aBez") + " / " + dataReaderEx.GetString("aBereich");
                    extendedLagerInfo.LagerPlatzID = dataReaderEx.GetInt32("lagerplatzID");
                    extendedLagerInfos.Add(extendedLagerInfo);
                }
            }
            return extendedLagerInfos;
        }

        /// <summary>
        /// Sums the stock figures of one variant over every storage place where the place, area and
        /// warehouse locks are all off. The outgoing-goods and both provision area types are
        /// excluded. The variant filter sits in the JOIN condition, and grouping by variant gives
        /// at most one row.
        /// </summary>
        public static LagerInfo GetLagerInfo(int ArtikelID)
        {
            LagerInfo lagerInfo = new LagerInfo();
            IList singleRow = DbConnection.Current.getSingleRow_Raw("SELECT SUM(lv.fpBestand),SUM(fpBestellt),SUM(fpVerfuegt),SUM(fpMinbestand),SUM(fpMaxbestand),SUM(fpNormbestand),SUM(IFNULL(lv.fpReserviert,0)),SUM(IFNULL(lv.fpRetoureEK,0)),SUM(IFNULL(lv.fpRetoureVK,0)) FROM lagervariante lv JOIN Lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID AND lv.VariantenID=" + ArtikelID + " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID JOIN lagerort lo ON lo.lagerortid=lb.lagerortID WHERE lb.bBereichsperre=0 AND lo.bLagerSperre=0  AND lp.bLagerplatzSperre = 0 AND lb.eTyp<>" + LagerTyp.Warenausgangslager.ID.ToString() + " AND lb.eTyp<>" + LagerTyp.Kundenbeistelllager.ID.ToString() + " AND lb.eTyp<>" + LagerTyp.Lieferantenbeistelllager.ID.ToString() + " GROUP BY lv.VariantenID");
            // When singleRow is null, the new LagerInfo is returned with its default values. The
            // column order is the same as in the manual-selection method.
            if (singleRow != null)
            {
                lagerInfo.Min = Convert.ToDecimal(singleRow[3]);
                lagerInfo.Max = Convert.ToDecimal(singleRow[4]);
                lagerInfo.Norm = Convert.ToDecimal(singleRow[5]);
                lagerInfo.Bestand = Convert.ToDecimal(singleRow[0]);
                lagerInfo.Verfügt = Convert.ToDecimal(singleRow[2]);
                lagerInfo.Bestellt = Convert.ToDecimal(singleRow[1]);
                lagerInfo.Reserviert = Convert.ToDecimal(singleRow[6]);
                lagerInfo.Rückgabe = Convert.ToDecimal(singleRow[7]);
                lagerInfo.Rücknahme = Convert.ToDecimal(singleRow[8]);
            }
            return lagerInfo;
        }

        #endregion
    }
}
