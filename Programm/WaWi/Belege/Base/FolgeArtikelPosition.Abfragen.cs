/*
 * Static helpers that start from a follow-up position, a row of einkaufartikelpositionen, and
 * trace it back to the order position in bestellungartikelpositionen that it refers to. LoadInfo
 * returns the type, number, position number and ID of both the follow-up document and the order.
 * LoadStammartikelMenge converts the position quantity with the purchase factor of the supplier
 * article. Each of these methods runs one query on DbConnection.Current and reads at most one row.
 * A further method sets a static flag and accepts only import databases.
 */
using System;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;

using WaWi.Belege.Base;
using WindowsControlLibrary.Belege;

using Fenvito.Dal;
using Fenvito.Dal.Schema;

using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Base
{
    public partial class FolgeArtikelPosition : IArtikelPosition
    {
        public static void LoadInfo(int FolgeArtikelPositionID, 
            out BelegTyp FBTyp, out long FBNummer, out int FBPosNum, out int FBPosID,
            out BelegTyp HBTyp, out long HBNummer, out string HBNummer2, out int HBPosNum, out int HBPosID)
        {
            // Anfangswerte für den Fall des Falles
            FBTyp = BelegTyp.Lieferavis;
            FBNummer = 0;
            FBPosNum = 0;
            FBPosID = 0;
            HBTyp = BelegTyp.Bestellung;
            HBNummer = 0;
            HBNummer2 = "";
            HBPosNum = 0;
            HBPosID = 0;
            // e is the follow-up position and p the order position it refers to. b is the order
            // document of p and fb is the document holding e, so both documents come back in one
            // row.
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(
                "SELECT " +
                "b.Belegtyp," + 
                "fb.Belegtyp AS fbBelegtyp," +
                "e.Belegposition AS fbPosition," +
                "p.Belegposition," +
                "b.Belegnummer," +
                "fb.Belegnummer AS fbNummer," +
                "b.Belegnummer2," +
                "p.Bestellungartikelpositionenid," +
                "e.einkaufartikelpositionenid " +
                "FROM einkaufartikelpositionen e " +
                "JOIN bestellungartikelpositionen p ON p.BestellungartikelpositionenID=e.BestellungartikelpositionenID " +
                "JOIN einkaufbeleg b ON b.BelegID=p.BestellungID " +
                "JOIN einkaufbeleg fb ON fb.BelegID=e.BelegID " +
                "WHERE e.einkaufartikelpositionenid=" + FolgeArtikelPositionID.ToString()))
            {
                // Only the first row is read, and with no row the defaults stay.
                if (reader.Read())
                {
                    FBNummer = reader.GetInt64("fbNummer");
                    FBPosNum = reader.GetInt32("fbPosition");
                    FBPosID = reader.GetInt32("EinkaufartikelpositionenID");
                    FBTyp = (BelegTyp)reader.GetInt32("fbBelegtyp");

                    HBTyp = BelegTyp.Bestellung;
                    HBNummer = reader.GetInt64("Belegnummer");
                    HBNummer2 = reader.GetNullsafeString("Belegnummer2");
                    HBPosID = reader.GetInt32("BestellungartikelpositionenID");
                    HBPosNum = reader.GetInt32("Belegposition"); 
                }
            }
        }

        /// <summary>
        /// Liefert die Menge des Stammartikels
        /// </summary>
        /// <param name="FolgeArtikelPositionID"></param>
        /// <returns></returns>
        public static decimal LoadStammartikelMenge(int FolgeArtikelPositionID)
        {
            // An ID of 0 returns 0 without a query, and a missing row also ends in 0 further down.
            if (FolgeArtikelPositionID == 0)
                return 0m;

            // The left joins keep the row when the order position has no supplier article, or when
            // that article has no purchase factor.
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(
                "SELECT " +
                "e.fpMenge," +
                "ekf.fpFaktorEKzuVK," +
                "ekf.bFaktorVkZuEk " +
                "FROM einkaufartikelpositionen e " +
                "JOIN bestellungartikelpositionen p ON p.BestellungartikelPositionenID=e.BestellungartikelPositionenID " +
                "LEFT JOIN lieferantenartikelstamm las ON las.LieferantenartikelstammID=p.LieferantenartikelstammID " +
                "LEFT JOIN einkauffaktor ekf ON ekf.EKFaktorID=las.EKFaktorID " +
                "WHERE e.EinkaufartikelpositionenID=" + FolgeArtikelPositionID.ToString()))
            {
                if (reader.Read())
                {
                    decimal Faktor = reader.GetNullsafeDecimal("fpFaktorEKzuVK");
                    // A NULL flag counts as not inverse.
                    bool Faktor_invers = !reader.IsDBNull("bFaktorVkZuEk") && reader.GetBoolean("bFaktorVkZuEk");

                    // A factor of zero or below becomes 1, so the quantity passes through
                    // unchanged.
                    if (Faktor <= 0)
                        Faktor = 1;
                    // Example: fpMenge 12 with factor 4 gives 12 × 4 = 48, or 12 × 0.25 = 3 when
                    // bFaktorVkZuEk is true.
                    if (Faktor > 0 && Faktor_invers)
                        Faktor = 1 / Faktor;

                    return Faktor * reader.GetDecimal("fpMenge");
                }
            }
            return 0;
        }


        static readonly BestellungartikelpositionenTable hauptBelegTable = new BestellungartikelpositionenTable("bap");

        public static void Only4Import_SetIgnoreTransferMenge(bool Set, string Datenbank)
        {
            // The call is refused unless the database name contains hema in any letter case. The
            // check runs before the assignment, so a refused call leaves IgnoreTransferMenge
            // unchanged.
            if (Datenbank.IndexOf("hema", StringComparison.OrdinalIgnoreCase) < 0)
                throw new ArgumentException("Diese Methode ist nur für den Datenbankimport vorgesehen.".Translate());

            // IgnoreTransferMenge is static, so the setting applies to every FolgeArtikelPosition
            // and not to one instance.
            IgnoreTransferMenge = Set;
        }
    }
}
