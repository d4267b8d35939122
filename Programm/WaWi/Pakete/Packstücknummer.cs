/*
 * Static helpers for Packstück numbers of shipment positions. They propose the next free number of
 * a shipment from its positions' psnBis ranges, record printed numbers in packstuecknummer without
 * duplicates, report packaging positions whose range overlaps a given one, and load the recorded
 * numbers of a loading. Each method runs its own query on DbConnection.Current and keeps no state.
 */
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace WaWi.Pakete
{
    public class Packstücknummer
    {
        /// <summary>
        /// The result is the highest psnBis of the shipment's positions plus 1, so 43 when the
        /// highest is 42. It is 1 when no position row matches or all psnBis values are NULL.
        /// </summary>
        public static int GetNächsteFreieNummer(Sendung3 Sendung)
        {
            string sql = "SELECT MAX(sp.psnBis) AS nummer FROM sendung3position sp JOIN sendung3 s ON sp.sendung3id=s.sendung3id JOIN verladung v ON s.verladungid=v.verladungid AND s.sendung3id=" + Sendung.ID;

                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
                {

                if (reader.Read())
                {
                    if (reader.IsDBNull("nummer"))
                        return 1;
                    else return reader.GetInt32("nummer") + 1;
                }
                return 1;
            }
        }

        public static void Save(int ID, int Nummer)
        {
            // The insert runs only when this pair is not stored yet, so saving the same number
            // twice keeps one row.
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT nummer FROM packstuecknummer WHERE sendung3positionid=" + ID + " AND nummer=" + Nummer))
            {
                if (!reader.Read())
                    DbConnection.Current.nonquery("INSERT INTO packstuecknummer (sendung3positionid,nummer) VALUES (" + ID + "," + Nummer + ")");
            }
        }

        /// <summary>
        /// Lists the packaging positions of the same shipment, other than Pos, whose psnVon..psnBis
        /// range overlaps Von..Bis, one text line per position. An empty string means no overlap.
        /// Example: 10–20 collides with 18–25 but not with 21–30.
        /// </summary>
        public static string Kollidiert(Sendung3Position Pos, int Von, int Bis)
        {
            // An inverted range or an unsaved position (ID 0 or less) is reported as no collision.
            if (Von > Bis || Pos.ID <= 0)
                return "";

            string sql = "SELECT sp.avolleposition,sp.aartikelnummer,v.nummer FROM sendung3position sp JOIN sendung3 s ON sp.sendung3id=s.sendung3id AND sp.psnBis>=" + Von + " AND sp.psnVon<=" + Bis + " AND NOT sp.sendung3positionid=" + Pos.ID + " JOIN verladung v ON s.verladungid=v.verladungid AND s.sendung3id=" + Pos.Sendung.ID + " WHERE sp.etyp =" + (int)Sendung3PositionTyp.Verpackung;

            string ret = "";
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
            {

                while (reader.Read())
                {
                    ret += Sprachtools.Translate("Verladung") + " " + reader.GetInt64("nummer") + ", " + Sprachtools.Translate("Position") + " " + reader.GetNullsafeString("avolleposition") + " " + reader.GetNullsafeString("aartikelnummer") + "\r\n";
                }
            }
            return ret;
        }

        public static SortedList<int, int> LadeGedruckteNummern(int VerladungID)
        {
            SortedList<int, int> ret = new SortedList<int, int>();

            // DISTINCT keeps each number once, so SortedList.Add never sees a duplicate key; the
            // key and the value are the same number.
            string sql = "SELECT DISTINCT p.nummer FROM sendung3 s JOIN sendung3position sp ON s.verladungid=" + VerladungID + " AND sp.sendung3id=s.sendung3id JOIN packstuecknummer p ON p.sendung3positionid=sp.sendung3positionid ORDER BY p.nummer";
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
            {
                while (reader.Read())
                {
                    ret.Add(reader.GetInt32("nummer"), reader.GetInt32("nummer"));
                }
            }

            return ret;
        }
    }
}
