/*
 * Provides a running number for a new record, taken from a counter row in laufendenummern, from
 * the column's maximum, or from a gap after an old number, and steps it past values already
 * stored. Instances built from a counter label advance that counter in Save. Instances built with
 * a condition can rename their number in the table through VersuchenummerÄnderung. The static
 * Minimum switch is shared by all instances.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.LaufendeNummern
{
    public class LaufendeNummer
    {
        private readonly DbConnection dbConn;
        private bool isAlphaNumeric;
        private bool isnew;
        /// <summary>
        /// Read only by the constructor that receives an old number, where it selects the gap
        /// search.
        /// </summary>
        public static bool Minimum;
        readonly string column;
        readonly string cond;
        readonly string mandColumnName;
        readonly string originalnummer;
        readonly string table;
        /// <summary>
        /// There is no connection here, so VersuchenummerÄnderung always returns false.
        /// </summary>
        public LaufendeNummer(string Nummer)
        {
            this.Nummer = Nummer;
        }
        public LaufendeNummer(DbConnection DBConn, string MandColumnName, string Table, string Column)
        {
            dbConn = DBConn;
            mandColumnName = MandColumnName;
            table = Table;
            column = Column;
            GetNummer(mandColumnName);
            // This loop steps past values already in the column; Save later stores the value after
            // the chosen one.
            while (!NummerIstFrei(table, column, Nummer))
                Nummer = Laufnummer.Increment(Nummer);
            isnew = true;
            originalnummer = Nummer;
        }
        /// <summary>
        /// "1=1" matches every row, so the WHERE clause built from it stays valid.
        /// </summary>
        public LaufendeNummer(DbConnection DBConn, bool ISAlphaNumeric, string Table, string Column, bool Nummernprüfung) : this(DBConn, ISAlphaNumeric, Table, Column, "1=1", Nummernprüfung)
        {
        }
        public LaufendeNummer(DbConnection DBConn, string MandColumnName, string Table, string Column, string Nummer)
        {
            dbConn = DBConn;
            mandColumnName = MandColumnName;
            table = Table;
            column = Column;
            // The counter row is read or created, but the given number replaces its value, and
            // isnew stays false, so Save writes nothing.
            GetNummer(MandColumnName);
            this.Nummer = Nummer;
        }
        public LaufendeNummer(DbConnection DBConn, bool ISAlphaNumeric, string Table, string Column, string Cond, bool Nummernprüfung) : this(DBConn, ISAlphaNumeric, Table, Column, Cond, Nummernprüfung, "")
        {
        }

        public LaufendeNummer(DbConnection DBConn, bool ISAlphaNumeric, string Table, string Column, string Cond, string Nummer)
        {
            dbConn = DBConn;
            isAlphaNumeric = ISAlphaNumeric;
            this.Nummer = Nummer;
            table = Table;
            column = Column;
            cond = Cond;
        }
        public LaufendeNummer(DbConnection DBConn, bool ISAlphaNumeric, string Table, string Column, string Cond, bool Nummernprüfung, string Altenummer)
        {
            dbConn = DBConn;
            isAlphaNumeric = ISAlphaNumeric;
            if (string.IsNullOrEmpty(Altenummer))
            {
                // Alphanumeric columns are cast to integers so the maximum is numeric, not
                // textual.
                string sql2 = "SELECT MAX(" + (ISAlphaNumeric ? "CAST(" + Column + " AS SIGNED INTEGER)" : Column) + ") FROM " + Table ;
                Nummer = Laufnummer.Increment(dbConn.gettext((sql2 + " WHERE " + Cond)));
            }
            else
            {
                if (Minimum)
                {
                    // One past the end of the run of used values at or above the old number: with
                    // 5, 6, 9 stored and old number 5 this yields 7.
                    string val = dbConn.gettext("SELECT MIN(t1." + Column + ") +1 FROM " + Table + " AS t1 LEFT JOIN " + Table + " AS t2 ON t2." + Column + "=t1." + Column + "+1  WHERE t1." + Column + ">=? " + Cond + " AND  t2." + Column + " IS NULL", new Parameter("Altenummer", Altenummer));
                    Nummer = val;
                }
                else
                {
                    Nummer = Laufnummer.Increment(Altenummer);
                }
            }
            // The check ignores Cond and looks at the whole column.
            if (Nummernprüfung)
                while (!NummerIstFrei(Table, Column, Nummer))
                    Nummer = Laufnummer.Increment(Nummer);
            // isnew stays false, so Save never writes a counter for these instances.
            table = Table;
            column = Column;
            cond = Cond;
        }
        public string Nummer { get; set; }
        public bool Außerhalb(string Num)
        {
            return Num != Nummer;
        }
        void GetNummer(string Bez)
        {
            System.Collections.IList s =
            dbConn.getSingleRow("SELECT aWert,bAlpha FROM laufendenummern WHERE aBez=" + DbTools.ValueToDBValue(Bez));
            if (s == null)
            {
                Nummer = "1";
                isAlphaNumeric = false;
                dbConn.nonquery("INSERT INTO laufendenummern (aBez,aWert,bAlpha) VALUES (?,?,?)", new Parameter("aBez", Bez), new Parameter("aWert", Nummer), new Parameter("bAlpha", isAlphaNumeric));
            }
            else
            {
                Nummer = s[0].ToString();
                // Equals on the boxed value is true only when the column arrives as an int equal
                // to 1.
                isAlphaNumeric = s[1].Equals(1);
            }
        }
        bool NummerIstFrei(string Table, string Column, string Num)
        {
            // A null result is taken to mean no row holds Num.
            return dbConn.gettext("SELECT " + Column + " FROM " + Table + " WHERE " + Column + "=" + DbTools.ValueToDBValue(Num)) == null;
        }
        public void Save()
        {
            // Only counter-label instances write, and only on the first call.
            if (isnew)
            {
                SetNummer(Laufnummer.Increment(Nummer));
                isnew = false;
            }
        }
        void SetNummer(string Nummer)
        {
            // mandColumnName is the counter label; it is null for the constructors that take a
            // condition.
            dbConn.nonquery("UPDATE laufendenummern SET aWert=? WHERE aBez=?", new Parameter("aWert", Nummer), new Parameter("aBez", mandColumnName));
        }
        public override string ToString()
        {
            return Nummer;
        }
        public bool VersuchenummerÄnderung(string Num)
        {
            if (dbConn == null)
                return false;
            if (Nummer == Num)
                return true;
            bool erfolg;
            if (cond != null)
            {
                try
                {
                    // This renames the row holding the current number within cond; a
                    // duplicate-entry exception returns false and leaves Nummer unchanged.
                    dbConn.nonquery("UPDATE " + table + " SET " + column + "=" + DbTools.ValueToDBValue(Num) + " WHERE (" + cond + ") AND " + column + "=" + DbTools.ValueToDBValue(Nummer));
                    Nummer = Num;
                    erfolg = true;
                }
                catch (ZephirDuplicateEntryException)
                {
                    erfolg = false;
                }
            }
            else
            {
                // Without a condition, nothing is renamed and Nummer keeps its value; returning to
                // the original number only advances the counter.
                if (Num == originalnummer)
                    Save();
                return true;
            }
            return erfolg;
        }

        public static int MaxLength(string Bezeichnung)
        {
            return System.Convert.ToInt32(DbConnection.Current.getScalar("SELECT maxLen FROM laufendenummern WHERE aBez=" + DbTools.ValueToDBValue(Bezeichnung)));
        }
    }
}
