/*
 * A base table for report temporary tables that changes the names it reports according to its
 * mode. In Create mode Alias returns the internal alias, and in Query mode TableName returns a
 * unique per-instance name. Create(FCC) collects the filter conditions on this table and renders
 * them into one or two WHERE strings while the tables are in Create mode. It marks those
 * conditions inactive, hands the strings to the overridable Create overload, and in a finally
 * block sets the touched tables back to Design mode. The static column lists l1, l2, lExclude and
 * fields are shared by every instance and steer how conditions on tmp_belege_an_au are split. Drop
 * removes the table again if it was created.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Threading;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using WaWi.Geschäftspartner;

namespace WaWi.Berichtsgenerator
{
    public class TmpTable : DatabaseLibrary.Dal.Table
    {
        public TmpTable(string TableName, string Alias) : base(TableName, Alias)
        {
            // Each instance gets its own physical name from a process-wide counter. For example,
            // the first instance of "tmp_summen_an_au" is named "tmp_summen_an_au_X001", the next
            // of any table takes X002.
            this.internalName = TableName + "_X" + Interlocked.Increment(ref safeCounter).ToString("X3");
        }

        private OpMode opMode;
        public OpMode opmode
        {
            get
            {
                return opMode;
            }
            set
            {
                this.opMode = value;
            }
        }

        public override string Alias
        {
            get
            {
                // In Create mode the internal alias is reported, so the WHERE text rendered then
                // uses the prefix that subclasses rewrite to raw column names.
                if (this.opmode == OpMode.Create) return this.internalAlias;
                else return base.Alias;
            }
        }

        public override string TableName
        {
            get
            {
                // In Query mode the unique physical name is reported, so queries hit this
                // instance's temporary table.
                if (this.opmode == OpMode.Query) return this.internalName;
                else return base.TableName;
            }
        }

        protected string internalAlias = "", internalName = "";
        /// <summary>
        /// Shared by all instances and threads: l1[t] and l2[t] name the columns held back from
        /// pass t, and lExclude names columns never moved into the temp table. Both are used only
        /// for tmp_belege_an_au.
        /// </summary>
        internal static List<string> l1 = new List<string>(), l2 = new List<string>(), lExclude = new List<string>();
        /// <summary>
        /// Columns of tmp_belege_an_au; a condition on any of them switches Create to the two-pass
        /// split.
        /// </summary>
        internal static List<string> fields = new List<string>();
        /// <summary>
        /// Set only from the result of the overload; it makes Create return at once and gates Drop.
        /// </summary>
        bool created;

        public const string tempKeyword = "TEMPORARY";
        private static int safeCounter = 0;

        public bool Create(FilterConditionCollection FCC)
        {
            Trace.WriteLine(TableName + " created=" + created, "TEMP-TABLE");
            // An existing table is reused; conditions are not processed again.
            if (created) return true;
            List<FilterCondition> c = new List<FilterCondition>();
            try
            {
                BoundBenutzerlistenFeld bbf;
                // Two-part mode is the default; one condition on a column in fields for
                // tmp_belege_an_au turns it off.
                var useTwoParts = true;
                for (int i = 0; i < FCC.Count; i++)
                {
                    bbf = FCC[i].BenutzerlistenFeld;
                    if (bbf != null && bbf.Tabelle.Table.TableName == this.TableName && bbf.Tabelle.Table.TableName == "tmp_belege_an_au")
                    {
                        if (fields.Contains(bbf.TableColumn.ColumnName))
                        {
                            useTwoParts = false;    // bei Bedingung auf ANZ -> alles im where
                            break;  // das reicht, wir  brauchen nicht mehr weitersuchen
                        }
                    }
                }
                StringBuilder W, W2;
                W = new StringBuilder();
                W2 = new StringBuilder();
                if (useTwoParts)
                {
                    for (int i = 0; i < FCC.Count; i++)
                    {
                        bbf = FCC[i].BenutzerlistenFeld;
                        // Every condition on this table is taken. The tables of its join and of
                        // its column go to Create mode so WhereBuilder renders the internal alias.
                        if (bbf != null && bbf.Tabelle.Table.TableName == this.TableName)
                        {
                            c.Add(FCC[i]);
                            var tmp = bbf.TableJoin.Tabelle.Table as TmpTable;
                            tmp.opmode = OpMode.Create;
                            tmp = bbf.TableColumn.Table as TmpTable;
                            if (tmp.opmode != OpMode.Create) tmp.opmode = OpMode.Create;
                        }
                    }
                    if (c.Count > 0)
                    {
                        List<FilterCondition> c2 = new List<FilterCondition>();
                        foreach (FilterCondition fc in c)
                        {
                            // A dateErstellung condition on tmp_kundenletzterbeleg_anaure is moved
                            // out of the first WHERE and rendered alone into W2.
                            if (fc.BenutzerlistenFeld.Tabelle.Table.TableName == "tmp_kundenletzterbeleg_anaure" && fc.BenutzerlistenFeld.TableColumn.ColumnName == "dateErstellung")
                                c2.Add(fc);
                        }
                        foreach (FilterCondition fc in c2)
                            c.Remove(fc);
                        Querygenerator.WhereBuilder(c, ref W);
                        if (c2.Count > 0)
                        {
                            Querygenerator.WhereBuilder(c2, ref W2);
                            // The moved conditions are added back so they are also marked inactive
                            // and have their modes reset in the finally block.
                            c.AddRange(c2);
                        }
                        foreach (FilterCondition fc in c)
                            fc.Aktiv = false;
                    }
                }
                else  // only one part
                {
                    // Two passes build W (t = 0) and W2 (t = 1). For tmp_belege_an_au each pass
                    // leaves out lExclude columns and that pass's l1[t] and l2[t], so both lists
                    // need at least two entries. Other tables take every condition in both passes.
                    for (int t = 0; t < 2; t++)
                    {
                        var cp = new List<FilterCondition>();
                        for (int i = 0; i < FCC.Count; i++)
                        {
                            bbf = FCC[i].BenutzerlistenFeld;
                            if (bbf != null && bbf.Tabelle.Table.TableName == this.TableName)
                            {
                                if (bbf.Tabelle.Table.TableName != "tmp_belege_an_au"
                                    || (!lExclude.Contains(bbf.TableColumn.ColumnName) && (bbf.TableColumn.ColumnName != l1[t]) && (bbf.TableColumn.ColumnName != l2[t])))    // nur bei Tabelle relevant
                                {
                                    cp.Add(FCC[i]);
                                    c.Add(FCC[i]);
                                    var tmp = bbf.TableJoin.Tabelle.Table as TmpTable;
                                    tmp.opmode = OpMode.Create;
                                    tmp = bbf.TableColumn.Table as TmpTable;
                                    if (tmp.opmode != OpMode.Create) tmp.opmode = OpMode.Create;
                                }
                            }
                        }
                        if (cp.Count > 0)
                        {
                            if (t == 0)
                                Querygenerator.WhereBuilder(cp, ref W);
                            else
                                Querygenerator.WhereBuilder(cp, ref W2);
                        }
                    }
                    // Every condition on this table is switched off except those on lExclude
                    // columns, which stay active outside the temp table.
                    for (int i = 0; i < FCC.Count; i++)
                    {
                        bbf = FCC[i].BenutzerlistenFeld;
                        if (bbf?.Tabelle.Table.TableName == this.TableName && !lExclude.Contains(bbf.TableColumn.ColumnName))
                        {
                            FCC[i].Aktiv = false;
                        }
                    }
                }
                // The overload decides; the base overload returns false, so a plain TmpTable never
                // counts as created. The RestLimits it returns are thrown away.
                created = Create(DbConnection.Current, W.ToString(), W2.ToString(), out _);
            }
            catch (System.Exception ex)
            {
                // Errors are only traced, and the method then returns false, or true if created
                // was already set.
                Trace.WriteLine(ex.Message, "TempTable::Create");
            }
            finally
            {
                // Each affected table goes back to Design mode. Each reset is guarded on its own,
                // so one failure does not stop the others.
                if (c != null)
                {
                    BoundBenutzerlistenFeld bbf;
                    for (int i = 0; i < c.Count; i++)
                    {
                        bbf = c[i].BenutzerlistenFeld;
                        try
                        {
                            var tmp = bbf.TableJoin.Tabelle.Table as TmpTable;
                            tmp.opmode = OpMode.Design;
                        }
                        catch { }
                        try
                        {
                            var tmp = bbf.TableColumn.Table as TmpTable;
                            if (tmp.opmode != OpMode.Design) tmp.opmode = OpMode.Design;
                        }
                        catch { }
                    }
                }
            }
            return created;
        }

        /// <summary>
        /// Runs no SQL and reports failure. Subclasses build the table under internalName from the
        /// Where and Where2 texts.
        /// </summary>
        protected virtual bool Create(DbConnection DBConn, string Where, string Where2, out List<RestLimit> RestLimits)
        {
            RestLimits = new List<RestLimit>();
            return false;
        }

        /// <summary>
        /// Drops only a table this instance created. Errors are swallowed, and true is returned in
        /// every case.
        /// </summary>
        public bool Drop()
        {
            if (created)
            {
                try
                {
                    var conn = DbConnection.Current;
                    conn.EnableExceptions();
                    // With a closed connection nothing is dropped, but created is still cleared.
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + this.internalName);
                    }
                    created = false;
                }
                catch { }
            }
            return true;
        }
    }
}
