/*
 * Builds the data for a report on unfinished production orders that have at least one machine pool
 * position. LoadFAs runs one grouped SQL query over each order, its main position, technology
 * article, parent order, linked purchase documents, machine pools, materials and Kardex stock. It
 * then reads each result row into a FaMaschinenpoolData object. The status and position-type IDs
 * are written into the SQL text from FertigungsauftragStatus and FapTyp, so the filter follows
 * those constants. The database connection _dbConn is not declared here and comes from the base
 * class.
 */
using DatabaseLibrary;
using PPS.Fertigungsaufträge;
using System;
using System.Collections.Generic;
using System.Linq;
using WaWi.Berichtsgenerator.SpezialBerichte;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Daten.Pps.Berichte.Spezialberichte
{
    public class FaMaschinenpoolBericht : Spezialbericht
    {
        /// <summary>
        /// Registers this report with the base class under SpezialberichtTyp.FaMaschinenpoolBericht
        /// and sets up no other state.
        /// </summary>
        public FaMaschinenpoolBericht() : base(SpezialberichtTyp.FaMaschinenpoolBericht)
        {
        }

        protected override void SaveReport()
        {
        }

        protected override void DeleteReport()
        {
        }
        /// <summary>
        /// Returns one entry per result row, in the order the reader yields the rows. The query has
        /// no ORDER BY, so that order is whatever the database returns. An empty result gives an
        /// empty list, not null.
        /// </summary>
        public List<FaMaschinenpoolData> LoadFAs()
        {
            // Starts empty and stays empty when no order qualifies, for example when every order
            // is finished or none has a machine pool position.
            var data = new List<FaMaschinenpoolData>();

            // One row per unfinished order (GROUP BY f.AuftragID). The joins fan out per pool,
            // material and document, so per-order values are folded with GROUP_CONCAT DISTINCT or
            // MIN; the Kardex stock is summed per article before it is joined. The machine pool
            // join is an inner join, so orders without a machine pool position never appear.
            // fertigZu is (Istmenge + Mehrarbeit) / Sollmenge of the main position, and 0 when
            // Sollmenge is 0; for example, (80 + 20) / 200 = 0.5.
            // Material names count only when a storage place is in 'Materiallager', and stock
            // counts only in area 'Kardex' of 'Artikellager'. Delivery dates are the earliest
            // across all linked order positions.
            var sql = $@"SELECT 
	f.AuftragID, 
	f.eArt, 
	f.eStatus, 
	f.bFertigungsauftragTyp,
	f.aAuftragnummer, 
	f.dateEingesteuert, 
	f.fpSollmenge, f.fpSollmengeWE, 
	f.fpZusatzmenge, f.fpZusatzmengeWE, 
	parent.aAuftragNummer as parent_aAuftragNummer, 
	parent.eArt as parent_eArt,
	v.aArtikelNummer,
	v.aArtikelNummer2,
	v.aBez,
	v.aBeschr,
	ba.VkEinheitID,
	ba.eVkEinheitModus,
	GROUP_CONCAT(DISTINCT kd.aFirm1 SEPARATOR '; ') as aFirm1,
	GROUP_CONCAT(DISTINCT kd.Nummer SEPARATOR '; ') as kd_Nummer,
	min(bap.dateLieferfrist) as minDateLieferfrist,
	min(bap.dateFaellig2) as minDateFaellig2,
	fapHauptpos.fpIstmenge, fapHauptpos.fpIstmengeWE,
	fapHauptpos.fpMehrarbeit, fapHauptpos.fpMehrarbeitWE,
	IF(
		fapHauptpos.fpSollmenge = 0,
		0,
		COALESCE(((fapHauptpos.fpIstmenge + fapHauptpos.fpMehrarbeit) / fapHauptpos.fpSollmenge), 0)
		) AS fertigZu,
	GROUP_CONCAT(DISTINCT fapMaschPool.KomponentenID SEPARATOR ';') AS MaschinenpoolIDs,
	GROUP_CONCAT(DISTINCT CASE WHEN loMaterial.LagerOrtID IS NULL   THEN NULL ELSE vMaterial.aBez             END SEPARATOR '; ') AS MaterialBez1AusMateriallager,
	GROUP_CONCAT(DISTINCT CASE WHEN loMaterial.LagerOrtID IS NULL   THEN NULL ELSE vMaterial.aBeschr          END SEPARATOR '; ') AS MaterialBez2AusMateriallager,
	GROUP_CONCAT(DISTINCT CASE WHEN agMaschPool.aReferenzdaten = '' THEN NULL ELSE agMaschPool.aReferenzdaten END SEPARATOR '; ') AS AgReferenzdaten,
	MIN(kardex.fpBestand)				 AS BestandKardex
				
FROM fertigungsauftrag f
JOIN fertigungsauftragsposition fapHauptpos ON fapHauptpos.AuftragID = f.AuftragID AND fapHauptpos.OberpositionID IS NULL
JOIN technologie t ON f.TechnologieID = t.TechnologieID
LEFT JOIN fertigungsauftrag parent ON f.root = parent.AuftragID
LEFT JOIN varianten v ON v.aartikelnummer = t.atechnologienummer 
LEFT JOIN basisartikel ba ON ba.BasisArtikelID = v.BasisArtikelID

# Bestand im Lagerbereich 'Kardex'
LEFT JOIN (SELECT lagervariante.VariantenID, SUM(lagervariante.fpBestand) AS fpBestand
	FROM lagervariante
	JOIN lagerplatz ON lagerplatz.LagerplatzID = lagervariante.LagerplatzID
	JOIN lagerbereich ON lagerbereich.LagerbereichID = lagerplatz.LagerbereichID AND lagerbereich.aBez = 'Kardex'
	JOIN lagerort ON lagerort.LagerortID = lagerbereich.LagerortID AND lagerort.aBez = 'Artikellager'
	GROUP BY lagervariante.VariantenID) kardex ON kardex.VariantenID = v.VariantenID
												
# WAWI-Beleg
LEFT JOIN feauftragbelegzuordnung fabz ON fabz.FeAuftragID=f.AuftragID 
LEFT JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID = fabz.BestellungArtikelPositionenID 
LEFT JOIN einkaufbeleg eb ON fabz.wawibelegid= eb.belegID  
LEFT JOIN kunden kd ON eb.geschaeftspartnerID=kd.kundenID  

# Maschinenpools
# (kein LEFT JOIN, sondern alle FAs ohne Maschinen-Pools ignorieren)
JOIN fertigungsauftragsposition fapMaschPool ON fapMaschPool.AuftragID = f.AuftragID AND fapMaschPool.eTyp = {FapTyp.Maschinenpool.ID}
LEFT JOIN techposition techposMaschPool ON techposMaschPool.PositionID = fapMaschPool.TechPosID
LEFT JOIN arbeitsgang agMaschPool ON agMaschPool.ArbeitsgangID = techposMaschPool.KomponentID
				
# Material aus 'Materiallager'
LEFT JOIN fertigungsauftragsposition fapMaterial ON fapMaterial.AuftragID = f.AuftragID AND fapMaterial.eTyp = {FapTyp.Material.ID}
LEFT JOIN varianten vMaterial ON vMaterial.VariantenID = fapMaterial.KomponentenID
LEFT JOIN lagervariante lvMaterial ON lvMaterial.VariantenID = vMaterial.VariantenID 
LEFT JOIN lagerplatz lpMaterial ON lpMaterial.LagerplatzID = lvMaterial.LagerplatzID
LEFT JOIN lagerort loMaterial ON loMaterial.LagerOrtID = lpMaterial.LagerOrtID AND loMaterial.aBez = 'Materiallager'

WHERE f.eStatus != {FertigungsauftragStatus.Abgeschlossen.ID}

GROUP BY f.AuftragID";

            // Each row read becomes one list entry. An exception while converting any row leaves
            // the method without returning the rows already read.
            using (var rd = _dbConn.getResultReaderEx(sql))
            {
                while (rd.Read())
                {
                    // Reads the delivery dates for the current row. Only expectedDate is passed
                    // on, as the row object's delivery date argument.
                    Fertigungsauftrag.LoadLiefertermin(rd, out DateTime? expectedDate, out DateTime? changeDate);

                    // The arguments are positional, so the column reads must match the
                    // constructor's parameter order, and adding a column means changing both in
                    // step. Parent values are null when f.root finds no parent order, because that
                    // join is a LEFT JOIN. The sale unit is built only when VkEinheitID is not
                    // NULL, by combining the unit from EinheitenTabelle with the mode cast to
                    // WaWiEinheitModus. The pool ID string is split on ';' with empty pieces
                    // dropped, so '12;15' gives [12, 15]. A piece that is not an integer makes
                    // int.Parse throw.
                    var fa = new FaMaschinenpoolData(
                        rd.GetInt32("AuftragID"),
                        FertigungsauftragArt.GetByID(rd.GetInt32("eArt")),
                        FertigungsauftragStatus.GetByID(rd.GetInt32("eStatus")),
                        rd.GetInt32("aAuftragnummer"),
                        rd.IsDBNull("parent_eArt") ? null
                          : FertigungsauftragArt.GetByID(rd.GetInt32("parent_eArt")),
                        rd.GetNullableInt("parent_aAuftragnummer"),
                        rd.GetString("aArtikelNummer"),
                        rd.GetString("aArtikelnummer2"),
                        rd.GetString("aBez"),
                        rd.GetString("aBeschr"),
                        rd.GetString("kd_Nummer"),
                        rd.GetString("aFirm1"),
                        expectedDate,
                        rd.GetNullableDateTime("dateEingesteuert"),
                        WE.GetWertEinheit(rd, "fpSollmenge"),
                        WE.GetWertEinheit(rd, "fpZusatzmenge"),
                        WE.GetWertEinheit(rd, "fpIstmenge"),
                        WE.GetWertEinheit(rd, "fpMehrarbeit"),
                        rd.GetDecimal("fertigZu"),
                        rd.GetString("AgReferenzdaten"),
                        rd.GetString("MaterialBez1AusMateriallager"),
                        rd.GetString("MaterialBez2AusMateriallager"),
                        rd.GetNullsafeDecimal("BestandKardex"),
                        rd.IsDBNull("VkEinheitID")
                           ? null
                           : new WaWiEinheit(EinheitenTabelle.GetEinheitByID(rd.GetInt32("VkEinheitID")), (WaWiEinheitModus)rd.GetInt32("eVkEinheitModus")),
                        rd
                            .GetNullsafeString("MaschinenpoolIDs")
                            .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => int.Parse(s))
                            .ToArray()
                    );

                    data.Add(fa);
                }

                // Returning from inside the using block still disposes the reader before the list
                // reaches the caller.
                return data;
            }
        }
    }
}
