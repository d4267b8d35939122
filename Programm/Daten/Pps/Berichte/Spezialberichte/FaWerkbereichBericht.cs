/*
 * Saves, reloads and deletes the filter settings of a special report about production orders, then
 * loads the matching orders with a progress value for each work area. The settings are a progress
 * range, a delivery-date range and lists of customers, articles and work-area IDs. They live in
 * one parent row plus three child tables, all keyed by the report ID. A report is built either
 * from values the caller supplies or from a stored ID, which reads the filters back. LoadFAs runs
 * one query for the orders and then one more query per order to average operation progress by work
 * area. The static FilterNachFortschritt keeps the orders that fall in a progress range in at
 * least one chosen work area.
 */
using DatabaseLibrary;
using Mainproject.Stammdaten;
using PPS.Fertigungsaufträge;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using WaWi.Berichtsgenerator.SpezialBerichte;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using Daten;

namespace Daten.Pps.Berichte.Spezialberichte
{
    /// <summary>
    /// Spezialbericht nach offenen Fertigungsaufträgen gefiltert
    /// Fortschritt in %
    /// Lieferstart
    /// Werkbereich    
    /// </summary>
    public class FaWerkbereichBericht : Spezialbericht
    {
        /// <summary>
        /// Customers saved with the report. Reloading by ID appends to this list, so it starts
        /// non-null for that path.
        /// </summary>
        public List<LightweightKunde> Kunden { get; set; } = new List<LightweightKunde>();

        /// <summary>
        /// Articles saved with the report. On reload, an article with several variant rows gives
        /// one entry per row.
        /// </summary>
        public List<LightweightArtikel> Artikel { get; set; } = new List<LightweightArtikel>();

        /// <summary>
        /// Work-area IDs saved with the report, each written as its own child row.
        /// </summary>
        public List<int> WerkbereichIds { get; set; } = new List<int>();

        /// <summary>
        /// Current facility record. Only the constructor that takes filter values sets it.
        /// </summary>
        private StammEinrichtung einrichtung;

        /// <summary>
        /// True when the facility's running number described as "Artikel" is not alpha. LoadFAs
        /// then parses each article number as an integer. It stays false when no such entry exists,
        /// and also for reports loaded by ID.
        /// </summary>
        public bool ArtikelnummerIstZahl;

        /// <summary>
        /// Builds a new report from filter values. The lists are stored as given, not copied.
        /// </summary>
        public FaWerkbereichBericht(
            int fortschrittVon,
            int fortschrittBis,
            DateTime? lieferterminVon,
            DateTime? lieferterminBis,
            List<LightweightKunde> kunden,
            List<LightweightArtikel> artikel,
            List<int> werkbereiche) : base(SpezialberichtTyp.FaWerkbereichBericht)
        {
            FortschrittVon = fortschrittVon;
            FortschrittBis = fortschrittBis;
            LieferterminVon = lieferterminVon;
            LieferterminBis = lieferterminBis;
            Kunden = kunden;
            Artikel = artikel;
            WerkbereichIds = werkbereiche;

            einrichtung = StammEinrichtung.GetAktuelleEinrichtung();
            // Only the first running number described as "Artikel" is used. The loop stops there.
            foreach (var item in einrichtung.LaufendeNummern)
            {
                if (item.Beschreibung == "Artikel")
                {
                    ArtikelnummerIstZahl = !item.Alpha;
                    break;
                }
            }
        }

        /// <summary>
        /// Loads a stored report. It throws ArgumentException when the stored type is not this
        /// report type, before any filter data is read.
        /// </summary>
        public FaWerkbereichBericht(int spezialberichtId) : base(spezialberichtId)
        {
            if (SpezialberichtTyp != SpezialberichtTyp.FaWerkbereichBericht)
                throw new ArgumentException(nameof(spezialberichtId));

            LoadBerichtFilterdaten(spezialberichtId);
        }

        /// <summary>
        /// Progress bounds stored with the report. LoadFAs does not apply them; they are kept for
        /// the caller.
        /// </summary>
        public int FortschrittVon { get; set; }
        public int FortschrittBis { get; set; }
        /// <summary>
        /// Optional delivery-date bounds, saved as nullable date columns.
        /// </summary>
        public DateTime? LieferterminVon { get; set; }
        public DateTime? LieferterminBis { get; set; }

        protected override void SaveReport()
        {
            SaveBerichtFilterdaten();
        }

        /// <summary>
        /// Removes the parent filter row for this report ID.
        /// </summary>
        protected override void DeleteReport()
        {
            var sql = $@"DELETE FROM fertigungsauftragfortschrittberichte 
WHERE BerichtID = ?";
            _dbConn.nonquery(sql, new Parameter("BerichtID", ID));
        }

        /// <summary>
        /// Reads the parent row and the three child lists for one report ID. All four queries bind
        /// the same BerichtID parameter.
        /// </summary>
        private void LoadBerichtFilterdaten(int spezialberichtId)
        {
            // Stays true until a parent row is read. It is false once a row exists, which is the
            // opposite of what its name suggests.
            bool hasResult = true;
            var param = new Parameter("BerichtID", spezialberichtId);

            var bericht = @"SELECT * 
FROM fertigungsauftragfortschrittberichte 
WHERE BerichtID = ?";
            var kunden = @"SELECT fa.*, k.Nummer, k.aFirm1
FROM fertigungsauftragfortschrittberichtkunden fa
JOIN kunden k ON k.KundenID = fa.KundenID
WHERE fa.BerichtID = ?;";
            var artikel = @"SELECT fa.*, v.aArtikelNummer, v.aHerstellerNummer, v.aBez 
FROM fertigungsauftragfortschrittberichtartikel fa
JOIN basisartikel ba ON fa.ArtikelID = ba.BasisArtikelID
JOIN varianten v ON v.BasisArtikelID = ba.BasisArtikelID
WHERE fa.BerichtID = ?;";
            var werkbereiche = @"SELECT WerkbereichID
FROM fertigungsauftragfortschrittberichtwerkbereiche
WHERE BerichtID = ?;";
            using (var dr = _dbConn.getResultReaderEx(bericht, param))
            using (var drKunden = _dbConn.getResultReaderEx(kunden, param))
            using (var drArtikel = _dbConn.getResultReaderEx(artikel, param))
            using (var drWerkbereiche = _dbConn.getResultReaderEx(werkbereiche, param))
            {
                // If several parent rows match, the last one read wins.
                while (dr.Read())
                {
                    FortschrittVon = dr.GetInt32("FortschrittVon");
                    FortschrittBis = dr.GetInt32("FortschrittBis");
                    LieferterminVon = dr.GetNullableDateTime("dateLieferterminVon");
                    LieferterminBis = dr.GetNullableDateTime("dateLieferterminBis");
                    hasResult = false;
                }
                // A report ID with no parent row throws, so an empty filter set is never returned.
                if (hasResult) throw new ApplicationException("Datensatz nicht gefunden.");

                while (drKunden.Read()) 
                {
                    var kundenId = drKunden.GetInt32("KundenID");
                    var nummer = drKunden.GetString("Nummer");
                    var name = drKunden.GetString("aFirm1");
                    Kunden.Add(new LightweightKunde(kundenId, nummer, name));
                }

                // The name goes to the second constructor argument and the number to the third,
                // the reverse of the SELECT column order.
                while (drArtikel.Read())
                {
                    var artikelId = drArtikel.GetInt32("ArtikelID");
                    var nummer = drArtikel.GetString("aArtikelNummer");
                    var bezeichnung = drArtikel.GetString("aBez");
                    Artikel.Add(new LightweightArtikel(artikelId, bezeichnung, nummer));
                }

                // Work-area IDs come from a separate single-column read of the same query.
                WerkbereichIds.AddRange(_dbConn.getSingleColumn_Int32(werkbereiche, param));
            }
        }

        /// <summary>
        /// Writes the parent row, then one multi-row INSERT per non-empty list. Any exception is
        /// caught and shown as an error message, so SaveReport returns normally.
        /// </summary>
        private void SaveBerichtFilterdaten()
        {
            try
            {
                _dbConn.InsertValues("fertigungsauftragfortschrittberichte", 
                    new Parameter("BerichtID", ID),
                    new Parameter("FortschrittVon", FortschrittVon),
                    new Parameter("FortschrittBis", FortschrittBis),
                    new Parameter("dateLieferterminVon", LieferterminVon),
                    new Parameter("dateLieferterminBis", LieferterminBis));

                // An empty list is skipped because VALUES with no tuples is not valid SQL. For
                // example, ID 12 with customers 7 and 9 yields "VALUES (12,7), (12,9)".
                if (Kunden.Count > 0)
                {
                    var kunden = @$"INSERT INTO fertigungsauftragfortschrittberichtkunden (BerichtID, KundenID)
VALUES {string.Join(", ", Kunden.Select(k => $"({ID},{k.ID})"))}";
                    _dbConn.nonquery(kunden);
                }

                if (Artikel.Count > 0)
                {
                    var artikel = @$"INSERT INTO fertigungsauftragfortschrittberichtartikel (BerichtID, ArtikelID)
VALUES {string.Join(", ", Artikel.Select(a => $"({ID},{a.ID})"))}";
                    _dbConn.nonquery(artikel);
                }

                if (WerkbereichIds.Count > 0)
                {
                    var werkbereiche = @$"INSERT INTO fertigungsauftragfortschrittberichtwerkbereiche (BerichtID, WerkbereichID)
VALUES {string.Join(", ", WerkbereichIds.Select(w => $"({ID},{w})"))}";
                    _dbConn.nonquery(werkbereiche);
                }
            }
            catch (Exception)
            {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Beim Speichern der Berichtfilter ist ein Fehler aufgetreten."), Sprachtools.S_Fehler, MessageType.Error);
            }
        }

        /// <summary>
        /// Loads the production orders that match the fixed WHERE conditions. Each order is mapped
        /// to FaWerkbereichData and given its per-work-area progress through one extra query.
        /// </summary>
        public List<FaWerkbereichData> LoadFAs()
        {
            var data = new List<FaWerkbereichData>();

            // fertigZu is the main position's (Ist + Mehrarbeit) / Soll and is 0 when Soll is 0.
            // For example, 30 + 10 over 80 gives 0.5. GROUP BY AuftragID folds the joined order
            // lines into one row per order. The MIN columns take the earliest dates across them.
            var sql = $@"SELECT 
	f.AuftragID, 
	f.eArt, 
	f.bFertigungsauftragTyp,
	f.aAuftragnummer, 
	f.fpSollmenge, f.fpSollmengeWE, 
	f.fpZusatzmenge, f.fpZusatzmengeWE, 
	f.dateEingesteuert, 
	t.aBezeichnung, 
	v.aArtikelNummer, 
	v.aArtikelNummer2,
	IF(
		fapHauptpos.fpSollmenge = 0,
		0,
		COALESCE(((fapHauptpos.fpIstmenge + fapHauptpos.fpMehrarbeit) / fapHauptpos.fpSollmenge), 0)
		) AS fertigZu, 
	min(bap.dateLieferfrist) as minDateLieferfrist,
	min(bap.dateFaellig2) as minDateFaellig2,
	kd.aFirm1 AS Kundenbezeichnung, 
	fapHauptpos.fpfortschritt AS fortschrittAnarbeitung, 
	fapHauptpos.fpIstmenge, fapHauptpos.fpIstmengeWE, 
	fapHauptpos.fpMehrarbeit, fapHauptpos.fpMehrarbeitWE, 
	auftragspreise.Gesamtpreis AS AuftragsGesamtpreis, 
	lieferscheinpreise.Gesamtpreis AS LieferscheinGesamtpreis, 
	fabz.fpMenge AS GelieferteMenge, 
	f.dateEingesteuert
FROM fertigungsauftrag f 
JOIN fertigungsauftragsposition fapHauptpos ON fapHauptpos.AuftragID = f.AuftragID AND fapHauptpos.OberpositionID IS NULL
JOIN technologie t ON f.TechnologieID = t.TechnologieID 
LEFT JOIN werkbereich wb ON f.WerkbereichID = wb.WerkbereichID 
LEFT JOIN bereiche b ON b.WerkbereichID = wb.WERKBEREICHID AND t.bArchiv = 0  
LEFT JOIN USER uBea ON uBea.UserID=f.Bearbeiter 
LEFT JOIN USER uErst ON uErst.UserID=f.ErstelltVon 
LEFT JOIN varianten v ON v.aartikelnummer = t.atechnologienummer 
LEFT JOIN feauftragbelegzuordnung fabz ON fabz.FeAuftragID=f.AuftragID 
LEFT JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID = fabz.BestellungArtikelPositionenID 
LEFT JOIN fertigungsauftragsposition fap ON f.AuftragID=fap.AuftragID AND fap.etyp = 1 AND fap.fapgeloeschtid IS NULL 
LEFT JOIN einkaufbeleg eb ON fabz.wawibelegid= eb.belegID  
LEFT JOIN kunden kd ON eb.geschaeftspartnerID=kd.kundenID  
LEFT JOIN arbeitsgang ag ON ag.ArbeitsgangID = fap.komponentenid  
LEFT JOIN (SELECT fabz.FeAuftragID, eb.BelegTyp, SUM(fpGesamtpreis) AS Gesamtpreis
	FROM feauftragbelegzuordnung fabz
	JOIN bestellungartikelpositionen bap ON fabz.BestellungArtikelPositionenID = bap.BestellungArtikelPositionenID
	JOIN einkaufbeleg eb ON fabz.WaWiBelegID = eb.BelegID
	WHERE eb.BelegTyp = -2147483646
	GROUP BY fabz.FeAuftragID) auftragspreise ON auftragspreise.FeAuftragID = fabz.FeAuftragID
LEFT JOIN (SELECT fabz.FeAuftragID, eb.BelegTyp, SUM(fpGesamtpreis) AS Gesamtpreis
	FROM feauftragbelegzuordnung fabz
	JOIN bestellungartikelpositionen bap ON fabz.BestellungArtikelPositionenID = bap.BestellungArtikelPositionenID
	JOIN einkaufbeleg eb ON fabz.WaWiBelegID = eb.BelegID
	WHERE eb.BelegTyp = 4
	GROUP BY fabz.FeAuftragID) AS lieferscheinpreise ON lieferscheinpreise.FeAuftragID = fabz.FeAuftragID
WHERE 
    t.kopienummer > 0 AND f.barchiv = 0 
    AND fapHauptpos.barchiv = 0
    AND f.eStatus != 6 
    AND f.bFertigungsauftragTyp = 1
GROUP BY f.AuftragID";

            using var dr = _dbConn.getResultReaderEx(sql);
            while (dr.Read()) 
            {
                int auftragsnummer = dr.GetInt32("AuftragID");
                var art = FertigungsauftragArt.GetByID(dr.GetInt32("eArt"));
                int faNr = dr.GetInt32("aAuftragnummer");
                string faBezeichnung = dr.GetString("aBezeichnung");
                string artNr = dr.GetString("aArtikelNummer");
                string hersNr = dr.GetString("aArtikelnummer2");
                // This is the ratio from the query, not a percentage.
                decimal zuFertigen = dr.GetDecimal("fertigZu");
                var sollMenge = dr.GetWertEinheit("fpSollmenge");
                var sollMengeZusatz = dr.GetWertEinheit("fpZusatzmenge");
                var istMenge = dr.GetWertEinheit("fpIstmenge");
                var mehrarbeit = dr.GetWertEinheit("fpMehrarbeit");
                // Orders with no order-line assignment get a delivered quantity of 0.
                decimal geliefert = dr.GetNullableDecimal("GelieferteMenge") ?? 0;
                DateTime? eingesteuert = dr.GetNullableDateTime("dateEingesteuert");
                // The start of delivery is read from the current row. It feeds the item and its
                // calendar week.
                Fertigungsauftrag.LoadLiefertermin(dr, out var lieferstart, out var dateLiefertermin);

                string kundenBezeichnung = dr.GetString("Kundenbezeichnung");

                decimal fsFortschrittArbeitsgang = dr.GetDecimal("fortschrittAnarbeitung");

                // Missing totals count as 0. The value passed on is the order total minus the
                // delivery-note total.
                decimal auftragsPosWaPrice = dr.GetNullableDecimal("AuftragsGesamtpreis") ?? 0;
                decimal lieferscheinWaPrice = dr.GetNullableDecimal("LieferscheinGesamtpreis") ?? 0;

                DateTime? createDate = dr.GetNullableDateTime("dateEingesteuert");

                // Both calendar weeks are 0 when their date is null. The numeric article number is
                // 0 unless ArtikelnummerIstZahl is set.
                var item = new FaWerkbereichData(
                    auftragsnummer, art, faNr, faBezeichnung, artNr, hersNr, fsFortschrittArbeitsgang,
                    sollMenge, sollMengeZusatz, istMenge, mehrarbeit, istMenge + mehrarbeit, geliefert,
                    eingesteuert, lieferstart, kundenBezeichnung, zuFertigen, (auftragsPosWaPrice - lieferscheinWaPrice),
                    new Dictionary<int, decimal>(),
                    createDate == null ? 0 : Util.CalendarWeek(createDate.Value),
                    lieferstart == null ? 0 : Util.CalendarWeek(lieferstart.Value),
                    ArtikelnummerIstZahl ? Convert.ToInt32(artNr) : 0);

                // The item's dictionary must be empty here, because the method adds one key per
                // work area.
                CalculateArbeitsgangFortschritt(item);
                data.Add(item);
            }

            return data;
        }

        /// <summary>
        /// Fills data.WerkbereichsFortschritte with the mean progress of each work area, taken from
        /// the order's type-1 sub-positions.
        /// </summary>
        private void CalculateArbeitsgangFortschritt(FaWerkbereichData data)
        {
            // Progress is (Ist + Mehrarbeit) / Soll * 100, clamped to 0..100. For example, 45 + 5
            // over 40 gives 125, which becomes 100. Positions whose number contains 999999 are
            // excluded.
            var sql = $@"SELECT fap.AuftragID, fap.KomponentenID AS ArbeitsgangID, ag.WerkbereichID, 
IF( ((fap.fpIstMenge + fap.fpMehrarbeit) / fap.fpSollMenge) * 100 < 0, 0, IF( ((fap.fpIstMenge + fap.fpMehrarbeit) / fap.fpSollMenge) * 100 > 100, 100, ((fap.fpIstMenge + fap.fpMehrarbeit) / fap.fpSollMenge) * 100 ) ) AS Fortschritt
FROM fertigungsauftragsposition fap
JOIN arbeitsgang ag 
    ON fap.KomponentenID = ag.ArbeitsgangID 
    AND fap.eTyp = 1 AND aPositionsNummer NOT LIKE '%999999%' 
WHERE fap.OberpositionID IS NOT NULL AND AuftragID = ?;";
            using var dr = DbConnection.Current.getResultReaderEx(sql, new Parameter("AuftragID", data.AuftragID));
            // Groups progress values by work area before averaging. Null values are kept in the
            // lists.
            Dictionary<int, List<decimal?>> fortschrittList = new Dictionary<int, List<decimal?>>();
            while (dr.Read())
            {
                // Operations without a work area are ignored.
                int? werkbereichID = dr.GetNullableInt("WerkbereichID");
                if (werkbereichID != null)
                {
                    decimal? fortschritt = dr.GetNullableDecimal("Fortschritt");
                    if(fortschrittList.ContainsKey(werkbereichID.Value))
                    {
                        fortschrittList[werkbereichID.Value].Add(fortschritt);
                    }
                    else
                    {
                        fortschrittList.Add(werkbereichID.Value, new List<decimal?> { fortschritt });
                    }
                }
            }

            // Average over nullable decimals skips nulls and returns null only when every value is
            // null, which then becomes 0. For example, 50 and 100 in work area 3 give 75. Keys are
            // unique from the grouping, so Add cannot collide.
            foreach (var (werkbereichId, fortschritt) in fortschrittList )
            {
                data.WerkbereichsFortschritte.Add(werkbereichId, fortschritt.Average() ?? 0);
            }
        }

        /// <summary>
        /// Returns each item at most once if any of its work areas is in CheckedWerkbereiche and
        /// its average lies within the inclusive range. For example, with range 20–80, item areas
        /// {2: 10, 5: 60} and checked {5}, the item is kept. An empty checked list or an item with
        /// no work-area progress yields no match.
        /// </summary>
        public static List<FaWerkbereichData> FilterNachFortschritt(IEnumerable<FaWerkbereichData> Liste, decimal VonFortschritt, decimal BisFortschritt, List<int> CheckedWerkbereiche)
        {
            var result = new List<FaWerkbereichData>();
            foreach (var item in Liste)
            {
                foreach (var (id, fortschritt) in item.WerkbereichsFortschritte)
                {
                    if (CheckedWerkbereiche.Contains(id)
                        && fortschritt >= VonFortschritt
                        && fortschritt <= BisFortschritt)
                    {
                        result.Add(item);
                        // Stops after the first matching work area, so one item is not added
                        // several times.
                        break;
                    }
                }
            }

            return result;
        }
    }
}
