/*
 * Keeps links between AU and BE positions in a table whose name is found once, on first use, by
 * matching '%bedarfsliste_zuo'. Every method first checks that a table was found. Without a table,
 * or on any database exception, each method returns a neutral value (false, null or 0) instead of
 * throwing. The methods insert or update links, list or count the partners of one side, repoint
 * links to new positions, and compute a remaining quantity for an AU position. Each query runs on
 * DbConnection.Current after enabling exceptions, so failures reach the local catch.
 */
using System;
using System.Collections.Generic;
using Button = System.Windows.Forms.Button;
using Control = System.Windows.Forms.Control;
using Cursors = System.Windows.Forms.Cursors;
using DataGridView = System.Windows.Forms.DataGridView;
using DataGridViewCellEventArgs = System.Windows.Forms.DataGridViewCellEventArgs;
using Form = System.Windows.Forms.Form;
using MsgBox = System.Windows.Forms.MessageBox;
using Screen = System.Windows.Forms.Screen;

using DatabaseLibrary;


using Tools;

using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

using WaWi.Artikel.Artikelstamm;
using WaWi.Belege.Verkauf;

namespace WaWi.Belege.Bedarfsliste
{
    public static class EkVkKoppler
    {
        /// <summary>
        /// The name of the table that was found, or null. Null turns every method below into a
        /// no-op.
        /// </summary>
        private static string bedarfsliste_zuo_table;

        /// <summary>
        /// A static constructor runs only once, so a table created later is not picked up in the
        /// same process.
        /// </summary>
        static EkVkKoppler() { bedarfsliste_zuo_table = DbConnection.Current.getScalar("SHOW TABLES LIKE '%bedarfsliste_zuo'")?.ToString(); }

        public static string Bedarfsliste_Zuo_Table { get { return bedarfsliste_zuo_table; } }

        /// <summary>
        /// Flag values. WE_komplett is 0x03 (Bestellt plus Teil_WE). LS_komplett is 0x30, which
        /// sets both the Teil_LS and Dummy bits, so a Dummy test is also true for it.
        /// </summary>
        [Flags]
        public enum Zuo_Status
        {
            Leer = 0,
            Bestellt = 0x01,
            Teil_WE = 0x02,
            WE_komplett = 0x02 | Bestellt,
            Dummy = 0x10,
            Teil_LS = 0x20,
            LS_komplett = 0x30,
            /// <summary>
            /// Ungültige Kopplung (die Bestellvorschläge lassen sie aus); ein eigenes Bit neben den gespeicherten Werten
            /// 0x00–0x03 und 0x10–0x30.
            /// </summary>
            Ungültig = 0x80,
        }

        /// <summary>
        /// Inserts a link with the given status. If the row collides with an existing unique key,
        /// only Status is overwritten. Returns true on success, and false when there is no table or
        /// the statement throws.
        /// </summary>
        public static bool AU_BE_Verknüpfer(int AU_BapID, int BE_BapID, int AU_BlgID, int BE_BlgID, Zuo_Status Status = Zuo_Status.Bestellt)
        {
            if (bedarfsliste_zuo_table != null)
            {
                try
                {
                    DbConnection cn = DbConnection.Current;

                    // Enabling exceptions lets database errors land in the catch below, which
                    // turns them into the false result.
                    cn.EnableExceptions();

                    cn.nonquery($"INSERT INTO {bedarfsliste_zuo_table} (AU_BAP,BE_BAP,AU_BID,BE_BID,Status)" +
                        $" VALUES({AU_BapID},{BE_BapID},{AU_BlgID},{BE_BlgID},{(int)Status})" +
                        " ON DUPLICATE KEY UPDATE Status=VALUES(Status)");

                    return true;
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Returns the BE_BAP IDs linked to one AU position. Null means that there is no table or
        /// that the query failed.
        /// </summary>
        public static List<int> AU_Verknüpfer_Finder(int AU_BapID)
        {
            if (bedarfsliste_zuo_table != null)
            {
                try
                {
                    DbConnection cn = DbConnection.Current;

                    cn.EnableExceptions();

                    return cn.getSingleColumn_Int32($"SELECT BE_BAP FROM {bedarfsliste_zuo_table} WHERE AU_BAP={AU_BapID}");
                }
                catch { }
            }

            return null;
        }

        /// <summary>
        /// Counts the links of an AU position. The result is 0 both when there are no links and
        /// when the query fails.
        /// </summary>
        public static int AU_Verknüpfer_Finder_Counter(int AU_BapID)
        {
            if (bedarfsliste_zuo_table != null)
            {
                try
                {
                    DbConnection cn = DbConnection.Current;

                    cn.EnableExceptions();

                    return Convert.ToInt32(cn.getScalar($"SELECT COUNT(*) FROM {bedarfsliste_zuo_table} WHERE AU_BAP={AU_BapID}"));
                }
                catch { }
            }

            return 0;
        }

        /// <summary>
        /// Returns the AU_BAP IDs linked to one BE position. Null means that there is no table or
        /// that the query failed.
        /// </summary>
        public static List<int> BE_Verknüpfer_Finder(int BE_BapID)
        {
            if (bedarfsliste_zuo_table != null)
            {
                try
                {
                    DbConnection cn = DbConnection.Current;

                    cn.EnableExceptions();

                    return cn.getSingleColumn_Int32($"SELECT AU_BAP FROM {bedarfsliste_zuo_table} WHERE BE_BAP={BE_BapID}");
                }
                catch { }
            }

            return null;
        }

        /// <summary>
        /// Returns pairs for the AU side of each link to this BE position: Item1 is AU_BID and
        /// Item2 is AU_BAP.
        /// </summary>
        public static List<Tuple<int, int>> BE_Verknüpfer_Finder2(int BE_BapID)
        {
            if (bedarfsliste_zuo_table != null)
            {
                try
                {
                    DbConnection cn = DbConnection.Current;
                    
                    cn.EnableExceptions();

                    List<Tuple<int, int>> liste = new List<Tuple<int, int>>();

                    using (DataReaderEx reader = cn.getResultReaderEx($"SELECT AU_BID,AU_BAP FROM {bedarfsliste_zuo_table} WHERE BE_BAP={BE_BapID}"))
                        while (reader.Read())
                            liste.Add(new Tuple<int, int>(reader.GetInt32(0), reader.GetInt32(1)));

                    return liste;
                }
                catch { }
            }

            return null;
        }

        /// <summary>
        /// Counts the links of a BE position. The result is 0 both when there are no links and when
        /// the query fails.
        /// </summary>
        public static int BE_Verknüpfer_Finder_Counter(int BE_BapID)
        {
            if (bedarfsliste_zuo_table != null)
            {
                try
                {
                    DbConnection cn = DbConnection.Current;

                    cn.EnableExceptions();

                    return Convert.ToInt32(cn.getScalar($"SELECT COUNT(*) FROM {bedarfsliste_zuo_table} WHERE BE_BAP={BE_BapID}"));
                }
                catch { }
            }

            return 0;
        }

        /// <summary>
        /// Verkauf selects the AU or BE columns. Example: Verkauf=true with old 10/1 and new 20/2
        /// sets AU_BAP=20 and AU_BID=2 where AU_BAP=10 and AU_BID=1. Both position IDs must be
        /// nonzero. Returns true only if at least one row changed.
        /// </summary>
        public static bool Verknüpfungs_Tauscher(int BapID_Alt, int BapID_Neu, int BlgID_Alt, int BlgID_Neu, bool Verkauf)
        {
            int count = 0;

            if (bedarfsliste_zuo_table != null && BapID_Alt != 0 && BapID_Neu != 0)
            {
                try
                {
                    DbConnection cn = DbConnection.Current;

                    cn.EnableExceptions();

                    string Feld = Verkauf ? "AU" : "BE";

                    count = cn.nonquery($"UPDATE {bedarfsliste_zuo_table}" +
                        $" SET {Feld}_BAP={BapID_Neu},{Feld}_BID={BlgID_Neu}" +
                        $" WHERE {Feld}_BAP={BapID_Alt} AND {Feld}_BID={BlgID_Alt}");
                }
                catch { count = 0; }
            }

            return count != 0;
        }

        /// <summary>
        /// The inner query adds up fpAbgerufeneMenge over all linked BE positions and reads fpMenge
        /// and fpAbgerufeneMenge of the AU position. The outer query caps the sum at the AU
        /// quantity, subtracts the AU called-off quantity, and floors the result at 0. Example:
        /// 8+5=13, capped at 10, minus 4 gives 6.
        /// </summary>
        public static decimal WE_Restmenge_Summe_Finder(int AU_BapID)
        {
            if (bedarfsliste_zuo_table != null)
            {
                try
                {
                    DbConnection cn = DbConnection.Current;

                    cn.EnableExceptions();

                    string sql = "SELECT GREATEST(LEAST(SUM_WE_Menge,AU_Menge)-LS_Menge,0) FROM" +
                        $" (SELECT SUM(bapBE.fpAbgerufeneMenge) AS SUM_WE_Menge,bapAU.fpMenge AS AU_Menge,bapAU.fpAbgerufeneMenge AS LS_Menge" +
                        $" FROM {bedarfsliste_zuo_table} zuo" +
                        " JOIN bestellungartikelpositionen bapBE ON bapBE.BestellungArtikelPositionenID=zuo.BE_BAP" +
                        " JOIN bestellungartikelpositionen bapAU ON bapAU.BestellungArtikelPositionenID=zuo.AU_BAP" +
                        $" WHERE zuo.AU_BAP={AU_BapID}" +
                        " GROUP BY zuo.AU_BAP) a";

                    decimal WEMenge = Convert.ToDecimal(cn.getScalar(sql));

                    decimal RetourenMenge = 0;

                    // Return quantities are only looked up when a positive quantity remains.
                    if (WEMenge > 0)
                    {
                        // Builds a comma-separated list of the linked BE_BAP IDs for the IN
                        // clause.
                        sql = "SELECT BE_BAP FROM " + bedarfsliste_zuo_table +
                            " WHERE AU_BAP = " + AU_BapID.ToString() +
                            " AND BE_BAP IS NOT NULL";

                        string sqllist = "";

                        using (IDataReaderEx reader = cn.getResultReaderEx(sql))
                        {
                            while (reader.Read())
                            {
                                sqllist += reader.GetInt32("BE_BAP").ToString() + ",";
                            }
                        }

                        if (sqllist.Length > 0)
                        {
                            // Drops the trailing comma. The length check above ensures at least
                            // one ID exists, so the IN list is never empty.
                            sqllist = sqllist.Substring(0, sqllist.Length - 1);

                            // Sums the open quantity (fpMenge minus fpAbgerufeneMenge) of purchase
                            // positions on documents of type RückgabeauftragFB that belong to the
                            // linked BE positions.
                            sql = " SELECT SUM(eap.fpMenge - eap.fpAbgerufeneMenge)" +
                                " FROM bestellungartikelpositionen bap" +
                                " JOIN einkaufartikelpositionen eap ON bap.BestellungArtikelPositionenID = eap.BestellungArtikelPositionenID" +
                                " JOIN einkaufbeleg eb ON eap.BelegID = eb.BelegID" +
                                " WHERE bap.BestellungArtikelPositionenID IN (" + sqllist + ")" +
                                       " AND eb.BelegTyp =" + ((int)WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragFB).ToString();

                            RetourenMenge = Convert.ToDecimal(cn.getScalar(sql));
                        }
                    }
                    
                    
                    // The floor at 0 applies only before returns are subtracted, so the result can
                    // drop below zero. Example: 6 minus 8 gives -2.
                    return WEMenge - RetourenMenge;
                }
                catch { }
            }
            // No table or a failed query yields 0.
            return 0;
        }
    }
}
