using System;

using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Misc;

using Tools;

using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Interfaces;

namespace Daten.Wawi.Artikel.Artikelstamm
{

    /// <summary>
    /// Hilfsklasse zum Anzeigen / Einfügen elemente im Produktionsartikel Zuordnung
    /// </summary>
    public class ProduktionsartikelLagerInfo
    {
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel DateErstellt
        /// </summary>
        public DateTime DateErstellt;

        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Bestand
        /// </summary>
        public decimal Bestand;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel bestellt
        /// </summary>
        public decimal Bestellt;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel bestelltabruf
        /// </summary>
        public decimal BestelltAbruf;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel FaktorLagerZuPPS
        /// </summary>
        public decimal FaktorLagerZuPPS;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel InProduktionGesamt
        /// </summary>
        public decimal InProduktionGesamt;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Max
        /// </summary>
        public decimal Max;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Min
        /// </summary>
        public decimal Min;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Norm
        /// </summary>
        public decimal Norm;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Reserviert
        /// </summary>
        public decimal Reserviert;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Verfügt
        /// </summary>
        public decimal Verfügt;

        /// <summary>
        /// Hilfstabelle für den Produktionsartikel verfügt/Abruf
        /// </summary>
        public decimal VerfügtAbruf;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Zuordnung
        /// </summary>
        private int zuordnung;

        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Begründung
        /// </summary>
        public string Begründung;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel Nutzer
        /// </summary>
        public string Nutzer;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel EinheitString
        /// </summary>
        public string PPSEinheitString;
        /// <summary>
        /// Hilfstabelle für den Produktionsartikel VKEinheitString
        /// </summary>
        public string VKEinheitString;

        public const int PRODUKTIONSARTIKEL_IN_BEDARFSSLISTE = 0;
        public const int PRODUKTIONSARTIKEL_IN_PRODUKTIONSLISTE = 1;
        public const int PRODUKTIONSARTIKEL_NICHT_ZUGEWIESEN = 2;

        /// <summary>
        /// Produktionsartikel Lager Info
        /// </summary>
        public ProduktionsartikelLagerInfo()
        {

        }

        /// <summary>
        /// Lagerinfo Zuteilung
        /// </summary>
        /// <param name="ArtikelID"></param>
        internal ProduktionsartikelLagerInfo(int ArtikelID)
        {
            LagerInfo lStatus = WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.GetLagerInfo(ArtikelID);
            Verfügt = lStatus.Verfügt;
            Bestand = lStatus.Bestand;
            Bestellt = lStatus.Bestellt;
            Reserviert = lStatus.Reserviert;
            Norm = lStatus.Norm;
            Min = lStatus.Min;
            Max = lStatus.Max;

            // The quantities are summed per document type, so each type gives at most one row and
            // one value below.
            string SqlAbrufe = "SELECT SUM(lp.fpMenge) AS menge, beleg.BelegTyp FROM " +
                "lagerplanung lp " +
                "JOIN einkaufbeleg beleg ON lp.WaWiBelegID = beleg.BelegID " +
                "WHERE lp.VariantenID = " + ArtikelID +
                " AND (beleg.BelegTyp = " + ((int)WindowsControlLibrary.Belege.BelegTyp.Auftrags_Abrufbestellung_PPS) +
                " OR beleg.BelegTyp = " + ((int)WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung) + ") GROUP BY beleg.BelegTyp";

            using (IDataReaderEx abrufeDataReader = DbConnection.Current.getResultReaderEx(SqlAbrufe, null))
            {
                while (abrufeDataReader.Read())
                {
                    if (abrufeDataReader.GetInt32("BelegTyp") == (int)WindowsControlLibrary.Belege.BelegTyp.Auftrags_Abrufbestellung_PPS)
                    {
                        // The sum is read as decimal, like the summed fpMenge and the field;
                        // when no row exists the value stays 0.
                        VerfügtAbruf = abrufeDataReader.GetDecimal("menge");
                    }
                    else if (abrufeDataReader.GetInt32("BelegTyp") == (int)WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung)
                    {
                        BestelltAbruf = abrufeDataReader.GetDecimal("menge");
                    }
                }
            }

            WertEinheit FListe = null;

            // Inproduktion 
            string sql = "SELECT ba.fpFaktorVKzuPPS, ba.ppsEinheitID, fe.fpSollMenge AS FASollMenge, " +
                                    "fe.fpSollMengeWE AS FASollMengeWE, fe.fpZusatzMenge AS FAZusatzMenge, fe.fpZusatzMengeWE AS FAZusatzMengeWE, " +
                                    "fap.fpEingelagert, fap.fpEingelagertWE " +
                             "FROM fertigungsauftrag fe JOIN " +
                             "varianten v ON v.TechnologieID = fe.OriginalTechnologieID JOIN " +
                             "Basisartikel ba ON v.BasisartikelID = ba.BasisartikelID JOIN " +
                             "fertigungsauftragsposition fap ON fap.barchiv=0 AND (fap.oberpositionID IS NULL) AND fe.AuftragID = fap.AuftragID " +
                             "WHERE v.VariantenID = " + ArtikelID + " AND " +
                             $"(NOT (fe.eStatus ={((int)WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Abgeschlossen)})) " +
                             "AND fe.bFertigungsauftragTyp = 1";

            using (IDataReaderEx zeile = DbConnection.Current.getResultReaderEx(sql))
            {
                try
                {
                    decimal umrechnung = 0;
                    while (zeile.Read())
                    {
                        // The factor is taken from the first row with a non-zero value; all rows
                        // belong to the same article, so one factor applies.
                        if (umrechnung == 0)
                        {
                            umrechnung = zeile.GetDecimal("fpFaktorVKzuPPS");
                        }
                        if (FListe == null)
                        {
                            // The total starts at 0 in the PPS unit of the first row, so the
                            // additions below are made in that unit.
                            FListe = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(zeile.GetInt32("ppsEinheitID")));
                        }

                        WertEinheit fa_we = WE.GetWertEinheit(zeile, "FASollMenge");
                        if (fa_we != null)
                        {
                            // Open quantity = target + extra − stored, e.g. 100 + 10 − 30 = 80.
                            fa_we += WE.GetWertEinheit(zeile, "FAZusatzMenge");
                            fa_we -= WE.GetWertEinheit(zeile, "fpEingelagert");
                            // Orders already fully or over-stored add nothing; negative remainders
                            // do not reduce the total.
                            if (fa_we.Wert > 0)
                            {
                                FListe += fa_we;
                            }
                        }
                    }

                    if (umrechnung == 0)
                    {
                        // With no rows or a factor of 0, the factor becomes 1, so the division
                        // below never divides by zero.
                        umrechnung = 1;
                    }

                    if (FListe != null)
                    {
                        // Converts from the PPS unit back to the stock unit, e.g. 80 at factor 4
                        // gives 20.
                        InProduktionGesamt = FListe.Wert / umrechnung;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only reported; the figures computed up to the error point are
                    // kept, and InProduktionGesamt can stay 0.
                    global::Daten.VerweisManager.SendException(ex);
                }
            }
        }


        /// <summary>
        /// Mindestbestand abzüglich Bestand und bestellter besonders und verfügter besonders
        /// </summary>
        public decimal BedarfMindestbestand
        {
            // Example: Min 10, zero-stock demand −3 gives 7.
            get { return Min + BedarfNullbestand; }
        }

        /// <summary>
        /// Normbestand abzüglich Bestand und bestellter besonders und verfügter besonders
        /// </summary>
        public decimal BedarfNormbestand
        {
            // Norm is never used below Min: Min 10, Norm 5 uses 10.
            get { return Math.Max(Min, Norm) + BedarfNullbestand; }
        }

        /// <summary>
        /// Nullbestand abzüglich Bestand und bestellter besonders und verfügter besonders
        /// </summary>
        public decimal BedarfNullbestand
        {
            // Positive means a shortfall: committed 5 + reserved 2 − stock 3 − ordered 1 − in
            // production 1 = 2.
            get { return Verfügt + Reserviert - Bestand - Bestellt - InProduktionGesamt; }
        }

        /// <summary>
        /// Zugeöhe der Produktionsartikel Zuordnung
        /// </summary>
        public int Zuordnung
        {
            get { return zuordnung; }
            set
            {
                // Any value other than the two list constants is stored as "not assigned", so the
                // field only ever holds 0, 1 or 2.
                zuordnung =
                    value == PRODUKTIONSARTIKEL_IN_BEDARFSSLISTE || value == PRODUKTIONSARTIKEL_IN_PRODUKTIONSLISTE
                    ? value : PRODUKTIONSARTIKEL_NICHT_ZUGEWIESEN;
            }
        }
    }

}
