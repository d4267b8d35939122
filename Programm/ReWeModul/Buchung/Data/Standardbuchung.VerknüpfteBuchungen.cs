/*
 * Collects the bookings linked to one booking by running two UNION queries against the buchung
 * table and sorting each returned ID into one of four output lists. The first query gathers rows
 * that reference the booking as OP or cancellation origin, plus the booking the given one names as
 * its EU booking. The second gathers rows that name the booking as their EU booking, plus the
 * booking's own OP, cancellation-origin and recurring-booking references. In both read loops only
 * the EUBuchung flag decides the target list, and a Contains check keeps each list free of
 * duplicate IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;

using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace ReWeModul.Buchung.Data
{
    /// <summary>
    /// Beschreibt eine Standardbuchung in der REWE
    /// </summary>
    public partial class Standardbuchung : DatabaseLibrary.Base.ILockableDatensatz, WindowsControlLibrary.Interfaces.IStandardbuchung
    {
        #region Methoden

        /// <summary>
        /// Ermittelt verknüpfte Buchungen (Ursprungsbuchungen, Folgebuchungen)
        /// </summary>
        /// <param name="User">Das User-Objekt, über welches die Datenbankverbindung, die Rechte und die Konfiguration abgewickelt werden</param>
        /// <param name="Buchung">Die zu überprüfende Buchung</param>
        /// <param name="UrsprungsBuchungen">Gibt die BuchungIDs zurück, von der die Buchung abgeleitet wurde</param>
        /// <param name="UrsprungsEUBuchungen">Gibt die BuchungIDs zurück, von denen die Buchung als EUBuchung abgeleitet wurde</param>
        /// <param name="FolgeBuchungen">Gibt die BuchungIDs zurück, welche von der Buchung abgeleitet wurden</param>
        /// <param name="FolgeEUBuchungen">Gibt die BuchungIDs zurück, welche die Buchung als EU-Buchung verwenden</param>
        public static void VerknüpfteBuchungenFinden(User User, Standardbuchung Buchung, out List<int> UrsprungsBuchungen, out List<int> UrsprungsEUBuchungen, out List<int> FolgeBuchungen, out List<int> FolgeEUBuchungen)
        {
            // All four lists are created before any query runs, so the out parameters are assigned
            // even when a query returns no rows, and callers get empty lists in that case.
            UrsprungsBuchungen = new List<int>();
            UrsprungsEUBuchungen = new List<int>();
            FolgeBuchungen = new List<int>();
            FolgeEUBuchungen = new List<int>();
            // Shared by both read loops; holds the ID of the current result row.
            int BuchungID;

            // Each branch filters on Buchung.ID and excludes that same ID, so a booking that
            // points to itself never appears among its own linked bookings. The constant 0/1
            // columns tag which relation produced a row. Because UNION compares whole rows, an ID
            // reached through two branches comes back twice, once per flag combination: for
            // example, ID 57 being both an OP and a cancellation follow-up.
            string Select =
                "SELECT DISTINCT eub.BuchungID, " +
                    "1 AS EUBuchung, " +
                    "0 AS OPBuchung, " +
                    "0 AS StornoBuchung " +
                "FROM buchung b " +
                "JOIN buchung eub ON b.EUBuchungID = eub.BuchungID " +
                    "WHERE b.buchungid =" + Buchung.ID.ToString() + " " +
                        "AND eub.BuchungID <>" + Buchung.ID.ToString() + " " +

                "UNION " +

                "SELECT DISTINCT opb.BuchungID, " +
                    "0 AS EUBuchung, " +
                    "1 AS OPBuchung, " +
                    "0 AS StornoBuchung " +
                "FROM buchung b " +
                "JOIN buchung opb ON b.BuchungID = opb.OPBuchungID " +
                    "WHERE b.buchungid =" + Buchung.ID.ToString() + " " +
                        "AND opb.BuchungID <>" + Buchung.ID.ToString() + " " +

                "UNION " +

                "SELECT DISTINCT stb.BuchungID, " +
                    "0 AS EUBuchung, " +
                    "0 AS OPBuchung, " +
                    "1 AS StornoBuchung " +
                "FROM buchung b " +
                "JOIN buchung stb ON b.BuchungID = stb.StornierungsUrBuchungID " +
                "WHERE b.buchungid = " + Buchung.ID.ToString() + " " +
                    "AND stb.BuchungID <>" + Buchung.ID.ToString();

            // Same shape as the first query, with an extra WiederkehrendeBuchung flag column. Only
            // the first branch reads other rows, those whose EUBuchungID is this booking. The
            // other three read the booking's own reference columns, skipping NULL references and
            // self-references. The result column is named BuchungID because a UNION takes its
            // column names from the first SELECT, which lets the read loop address every branch's
            // value by that name.
            string Select2 = "SELECT DISTINCT b.BuchungID, " +
                        "1 AS EUBuchung, " +
                        "0 AS OPBuchung, " +
                        "0 AS StornoBuchung, " +
                        "0 AS WiederkehrendeBuchung " +
                    "FROM buchung b " +
                    "WHERE b.EUBuchungID = " + Buchung.ID.ToString() + " " +
                    "AND b.BuchungID <>" + Buchung.ID.ToString() + " " +

                "UNION " +

                "SELECT DISTINCT b.OPBuchungID, " +
                    "0 AS EUBuchung, " +
                    "1 AS OPBuchung, " +
                    "0 AS StornoBuchung, " +
                    "0 AS WiederkehrendeBuchung " +
                "FROM buchung b " +
                "WHERE b.BuchungID = " + Buchung.ID.ToString() + " " +
                    "AND b.OPBuchungID IS NOT NULL " +
                    "AND b.OPBuchungID <>" + Buchung.ID.ToString() + " " +

                "UNION " +

                "SELECT DISTINCT b.StornierungsUrBuchungID, " +
                    "0 AS EUBuchung, " +
                    "0 AS OPBuchung, " +
                    "1 AS StornoBuchung, " +
                    "0 AS WiederkehrendeBuchung " +
                "FROM buchung b " +
                "WHERE b.buchungid = " + Buchung.ID.ToString() + " " +
                    "AND b.StornierungsUrBuchungID IS NOT NULL " +
                    "AND b.StornierungsUrBuchungID <>" + Buchung.ID.ToString() + " " +

                "UNION " +

                "SELECT DISTINCT b.WiederkehrendeBuchungID, " +
                    "0 AS EUBuchung, " +
                    "0 AS OPBuchung, " +
                    "0 AS StornoBuchung, " +
                    "1 AS WiederkehrendeBuchung " +
                "FROM buchung b " +
                "WHERE b.buchungid = " + Buchung.ID.ToString() + " " +
                "AND WiederkehrendeBuchungID IS NOT NULL " +
                    "AND b.WiederkehrendeBuchungID <>" + Buchung.ID.ToString();

            // The using block disposes this reader before the second query is opened, so the two
            // result sets are never read at the same time.
            using (var Liste = User.Datenbankverbindung.getResultReaderEx(Select))
            {
                while (Liste.Read())
                {
                    BuchungID = Liste.GetInt32("BuchungID");
                    bool EUBuchung = Liste.GetBoolean("EUBuchung");
                    bool OPBuchung = Liste.GetBoolean("OPBuchung");
                    bool StornoBuchung = Liste.GetBoolean("StornoBuchung");

                    // Routing looks only at the EUBuchung flag: OP and cancellation rows both go
                    // to FolgeBuchungen, while the row from the EU join goes to FolgeEUBuchungen.
                    if (!EUBuchung)
                    {
                        // Collapses the duplicate rows the UNION can produce; with ID 57 returned
                        // once as an OP row and once as a Storno row, it is added only once.
                        if (!FolgeBuchungen.Contains(BuchungID))
                        {
                            FolgeBuchungen.Add(BuchungID);
                        }
                    }
                    else
                    {
                        if (!FolgeEUBuchungen.Contains(BuchungID))
                        {
                            FolgeEUBuchungen.Add(BuchungID);
                        }
                    }
                }
            }

            using (var Liste = User.Datenbankverbindung.getResultReaderEx(Select2))
            {
                while (Liste.Read())
                {
                    BuchungID = Liste.GetInt32("BuchungID");
                    bool EUBuchung = Liste.GetBoolean("EUBuchung");
                    bool OPBuchung = Liste.GetBoolean("OPBuchung");
                    bool StornoBuchung = Liste.GetBoolean("StornoBuchung");
                    bool WiederkehrendeBuchung = Liste.GetBoolean("WiederkehrendeBuchung");

                    // Rows from the OP, cancellation and recurring branches all land in
                    // UrsprungsBuchungen, even when the same ID arrives under several flags; rows
                    // whose EUBuchungID points to this booking land in UrsprungsEUBuchungen.
                    if (!EUBuchung)
                    {
                        if (!UrsprungsBuchungen.Contains(BuchungID))
                        {
                            UrsprungsBuchungen.Add(BuchungID);
                        }
                    }
                    else
                    {
                        if (!UrsprungsEUBuchungen.Contains(BuchungID))
                        {
                            UrsprungsEUBuchungen.Add(BuchungID);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
