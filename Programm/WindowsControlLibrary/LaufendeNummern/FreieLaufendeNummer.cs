/*
 * Finds the next unused number in a table column, starting from a per-label counter in
 * laufendenummern, and moves that counter forward once a number is taken. The constructor reads or
 * creates the counter row and runs the static gap search from it. Save repeats that search from
 * the chosen number to decide the new counter value.
 */
using System;
using DatabaseLibrary;

namespace WindowsControlLibrary.LaufendeNummern
{
    public class FreieLaufendeNummer
    {
        /// <summary>
        /// Optional condition text that the join prefixes with "t1." and "t2.", so it has to begin
        /// with a column name.
        /// </summary>
        readonly string cond;
        readonly string laufendenummer;
        /// <summary>
        /// Current candidate number as text; it stays null if the constructor fails before the
        /// search.
        /// </summary>
        string nummer;
        readonly string nummernbez;
        readonly string spalte;
        readonly string tabelle;
        public FreieLaufendeNummer(string Nummerbezeichnung, string Table, string Column) : this(Nummerbezeichnung, Table, Column, null)
        {
        }
        public FreieLaufendeNummer(string Nummerbezeichnung, string Table, string Column, string Cond)
        {
            nummernbez = Nummerbezeichnung;
            tabelle = Table;
            spalte = Column;
            cond = Cond;
            using (Transaction trans = Transaction.Wrap(DbConnection.Current))
            {
                DbConnection conn = DbConnection.Current;
                try
                {
                    // Prüfen, ob die Laufendenummer im System hinterlegt ist oder nicht
                    System.Collections.IList list = conn.getSingleRow("select aWert from laufendenummern where abez=?", new Parameter("aBez", Nummerbezeichnung));
                    // There is no counter row for this label yet, so counting starts at 1 and the
                    // label doubles as the row's description.
                    if (list == null)
                    {
                        laufendenummer = "1";
                        conn.nonquery("insert into laufendenummern (aBez,aBeschreibung,aWert,bAlpha)" +
                        "values(?,?,?,?)", new Parameter("aBez", Nummerbezeichnung), new Parameter("aBeschreibung", Nummerbezeichnung), new Parameter("aWert", laufendenummer), new Parameter("bAlpha", 0));
                    }
                    else
                        laufendenummer = list[0].ToString();
                    HoleFreieLaufendeNummer(nummernbez, tabelle, spalte, cond);
                }
                catch
                {
                    // Any failure rolls back and is swallowed, so the object still exists and
                    // reading Nummer can then throw on a null string.
                    trans.Rollback();
                }
            }
        }

        public long Nummer
        {
            get { return long.Parse(nummer); }
            set { nummer = value.ToString(); }
        }

        void HoleFreieLaufendeNummer(string Nummernbezeichnung, string Table, string Column, string Cond)
        {
            string val = laufendenummer;
            nummer = Convert.ToString(HoleFreieLaufendeNummer(Nummernbezeichnung, Table, Column, long.Parse(val), Cond));
        }

        public void Save()
        {
            string val = nummer;
            // The result equals nummer while that number is still free, or is one past the end of
            // the run of used numbers starting at it.
            long laufNrNeu = HoleFreieLaufendeNummer(nummernbez, tabelle, spalte, long.Parse(val), cond);
            // With only 5 stored and nummer 5, laufNrNeu is 6, so the counter becomes 6.
            if (long.Parse(val) == laufNrNeu - 1)
                SetzeLaufendeNummer(long.Parse(val), nummernbez);
            // With 5, 6, 7 stored and nummer 5, laufNrNeu is 8, so the counter becomes 8; an
            // unstored nummer leaves the counter as it is.
            if (long.Parse(val) < laufNrNeu - 2)
                SetzeLaufendeNummer(laufNrNeu - 1, nummernbez);
        }

        static long HoleFreieLaufendeNummer(string Nummernbezeichnung, string Table, string Column, long Von, string Cond)
        {
            string mandCond1 = "";
            string mandCond2 = "";
            if (Cond != null)
            {
                mandCond1 = Cond;
                mandCond2 = "AND (t1." + Cond + ")";
                mandCond1 = @"AND (t1." + mandCond1 + " AND t2." + mandCond1 + ")";
            }
            DbConnection conn = DbConnection.Current;
            string str;
            string strlead;
            // The self-join yields the smallest used value at or above Von whose successor is
            // unused, which is the end of a run; with 5, 6, 7, 10 stored and Von 5 it returns 7.
            string val = conn.gettext("SELECT MIN(t1." + Column + ") FROM " + Table + " AS t1 LEFT JOIN " + Table + " AS t2 ON t2." + Column + "=t1." + Column + "+1 " + mandCond1 + " WHERE t1." + Column + ">=" + Von.ToString() + " " + mandCond2 + " AND t2." + Column + " IS NULL");

            if (val == null) // in Tabelle steht noch nichts drin
                return Von;

            if (Von < long.Parse(val)) // der User möchte eine schon vergebene Nummer benutzen -> die letzte freie Num. zurückgeben
            {
                if (Cond != null)
                    str = conn.gettext("SELECT " + Column + " FROM " + Table + " WHERE " + Von.ToString() + "=" + Column + " AND " + Cond + " LIMIT 1");
                else
                    str = conn.gettext("SELECT " + Column + " FROM " + Table + " WHERE " + Von.ToString() + "=" + Column + " LIMIT 1");

                // Von itself is unused, so it is returned even though higher values are taken: Von
                // 8 with 5, 6, 7, 10 stored gives 8.
                if (str == null)
                    return Von;

                if (Cond != null)
                {
                    // Von is taken, so the search finds the end of its run and returns the next
                    // value: Von 5 leads to 7 and returns 8.
                    strlead = conn.gettext("SELECT MIN(t1." + Column + ") FROM " + Table + " AS t1 LEFT JOIN " + Table + " AS t2 ON t2." + Column + "=t1." + Column + "+1 " + mandCond1 + " WHERE t1." + Column + ">=" + str + " AND t1." + Cond + " AND t2." + Column + " IS NULL");
                    if (strlead == null)
                        return 1 + long.Parse(str);
                    return 1 + long.Parse(strlead);
                }
                strlead = conn.gettext("SELECT MIN(t1." + Column + ") FROM " + Table + " AS t1 LEFT JOIN " + Table + " AS t2 ON t2." + Column + "=t1." + Column + "+1 WHERE t1." + Column + ">=" + str + " AND t2." + Column + " IS NULL");
                return 1 + long.Parse(strlead);
            }
            // Von is the last value of its run, so the value after it is free: Von 7 gives 8.
            return 1 + long.Parse(val);
        }
        static void SetzeLaufendeNummer(long Nummer, string Nummerbezeichnung)
        {
            // The stored value is one past Nummer, so the counter points at the next number to
            // try.
            Nummer = Nummer + 1;
            DbConnection.Current.nonquery("update laufendenummern set aWert=? where aBez=?", new Parameter("aWert", Nummer), new Parameter("aBez", Nummerbezeichnung));
        }
    }
}
