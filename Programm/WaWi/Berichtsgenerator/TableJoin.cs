/*
 * Loads, saves and checks one stored join of a report's table list: a table under an alias, a join
 * type, the column to join on and the other join it links to. On load, the stored table ID is
 * turned into a table name, which is mapped by reflection to a static schema field of Tables or
 * TmpTables and wrapped under the stored alias. The join column and the joined table are kept only
 * as IDs at that point. The getters turn those IDs into objects on first access, searching the
 * owning report's joins and the bound fields. TableJoinCollection lets callers find a join by
 * alias and ignores duplicate inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using Fenvito.Dal.Schema;

namespace WaWi.Berichtsgenerator
{
    /// <summary>
    /// Parameter zum Verknüpfen von Tabellen
    /// </summary>
    public class TableJoin : Datensatz
    {
        /// <summary>
        /// Schema whose columns name the parameters written on save and the reader columns read on
        /// load.
        /// </summary>
        private readonly TablejoinTable table = Tables.Tablejoin;

        public override TableDefinition TableDefinition { get; } = new TableDefinition(Tables.Tablejoin, "Tablejoin");
        /// <summary>
        /// Owning report: its TableJoins are searched to resolve joinTableID, and it is stored as
        /// BenutzerReportID.
        /// </summary>
        private readonly BenutzerReport suchvoreinstellungen;

        public TableJoin(BenutzerReport Suchvoreinstellungen) : base(Suchvoreinstellungen)
        {
            this.suchvoreinstellungen = Suchvoreinstellungen;
        }

        /// <summary>
        /// Row constructor used by GetJoinsFürBericht, once for each row of the report's joins,
        /// with the row's TableJoinID.
        /// </summary>
        public TableJoin(BenutzerReport Suchvoreinstellungen, IDataReaderEx RD, int ID) : base(RD, ID, Suchvoreinstellungen)
        {
            this.suchvoreinstellungen = Suchvoreinstellungen;
        }

        /// <summary>
        /// Default join type; SavePrä then demands that both JoinColumn and JoinTabelle stay null.
        /// </summary>
        private JoinType joinType = JoinType.Disjoint;
        public JoinType JoinType
        {
            get
            {
                return joinType;
            }
            set
            {
                joinType = value ?? throw new ArgumentNullException(Sprachtools.Translate("Bitte eine Verknüpfungsart festlegen"));
            }
        }

        private BenutzerlistenTabelle tabelle;
        public BenutzerlistenTabelle Tabelle
        {
            get
            {
                return tabelle;
            }
            set
            {
                tabelle = value ?? throw new ArgumentNullException(Sprachtools.Translate("Bitte eine Tabelle festlegen"));
            }
        }

        /// <summary>
        /// Schlicht, aber ergreifend eine innere Tabelle für us PIVOT-Tabellen
        /// </summary>
        public int Level = -1;
        /// <summary>
        /// Nochmehr Schlichtheit
        /// </summary>
        public string Tag = "";

        private TableJoin joinTable;
        public TableJoin JoinTabelle
        {
            get
            {
                // Lazy lookup, run only while nothing is cached and a non-zero ID was loaded. The
                // first of the report's joins with that ID wins. If none matches, null is returned
                // and the search runs again on the next access.
                if (joinTable == null && joinTableID != 0)
                {
                    foreach (TableJoin j in suchvoreinstellungen.TableJoins)
                        if (j.ID == joinTableID)
                        {
                            joinTable = j;
                            break;
                        }
                }
                return joinTable;
            }
            set
            {
                // The check compares the value with this instance, so a join cannot point at
                // itself.
                if (value == this)
                    throw new ArgumentException(Sprachtools.Translate("Tabelle darf nicht mit sich selbst mit gleichem Alias verjoint werden"));
                joinTable = value;
                // The ID is kept in step with the object, so saving and any later lazy lookup
                // agree.
                joinTableID = value.GetNullSafeID();
            }
        }

        private BoundBenutzerlistenFeld joinColumn;
        /// <summary>
        /// Benutzerlistenfeld für die Verknüfpung
        /// </summary>
        public BoundBenutzerlistenFeld JoinColumn
        {
            get
            {
                // The ID is searched first among the bound fields of this join's own table, then
                // among those of the joined table. A match there replaces one found in the own
                // table.
                if (joinColumn == null && joinColumnID != 0)
                {
                    foreach (BenutzerlistenFeld f in BenutzerlistenFeld.ListBoundFields(this))
                    {
                        var bf = f as BoundBenutzerlistenFeld;
                        if (bf?.ID == joinColumnID)
                        {
                            joinColumn = bf;
                            break;
                        }
                    }
                    // The second search is skipped when both joins use the same table ID, since it
                    // would scan the same fields again.
                    if (JoinTabelle != null && Tabelle.ID != JoinTabelle.Tabelle.ID)
                    {
                        foreach (BenutzerlistenFeld f in BenutzerlistenFeld.ListBoundFields(JoinTabelle))
                        {
                            var bf = f as BoundBenutzerlistenFeld;
                            if (bf?.ID == joinColumnID)
                            {
                                joinColumn = bf;
                                break;
                            }
                        }
                    }
                }
                return joinColumn;
            }
            set
            {
                joinColumn = value;
                joinColumnID = value.GetNullSafeID();
            }
        }

        /// <summary>
        /// Stored IDs from LoadFieldsRaw; the getters treat zero as "nothing to resolve".
        /// </summary>
        int joinColumnID, joinTableID;
        /// <summary>
        /// Returns the bound field of this join whose column name matches Col, ignoring case.
        /// Non-bound entries give null through bf?. and never match. When nothing matches, a new
        /// BoundBenutzerlistenFeld is built for Col and returned without being stored.
        /// </summary>
        public BoundBenutzerlistenFeld GetBoundBenutzerlistenFeld(TableColumn Col)
        {
            foreach (BenutzerlistenFeld f in BenutzerlistenFeld.ListBoundFields(this))
            {
                var bf = f as BoundBenutzerlistenFeld;
                if (String.Compare(bf?.TableColumn?.ColumnName, Col.ColumnName, true) == 0) return bf;
            }
            return new BoundBenutzerlistenFeld(this, Col);
        }

        /// <summary>
        /// Passes the JoinColumn and JoinTabelle getters, so lazily held IDs are resolved before
        /// saving. tabelle must already be set, since its alias and ID are read directly.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]
            {
                new Parameter(table.aAlias, tabelle.Table.Alias),
                new Parameter(table.TabelleID, tabelle.ID),
                new Parameter(table.eJoinType, JoinType),
                new Parameter(table.JoinColumnID, JoinColumn),
                new Parameter(table.JoinTableID, JoinTabelle),
                new Parameter(table.BenutzerReportID, suchvoreinstellungen)
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            try
            {
                int TabelleID = RD.GetInt32(table.TabelleID.ColumnName);
                string aAlias = RD.GetString(table.aAlias.ColumnName);
                TabelleTable tt = Tables.Tabelle;
                SelectQuery query = new SelectQuery();
                query.Select(tt.aTabellenName);
                query.SQL_Cache();
                query.From(tt);
                query.Where(tt.TabelleID == TabelleID);
                // Looks up the plain table name for the stored table ID.
                string TableName = DbConnection.Current.gettext(query.QueryString);
                System.Reflection.FieldInfo fi;
                // The name is matched to a static field with underscores removed and case ignored.
                // For example, "tmp_summen_an_au" becomes "tmpsummenanau", which matches
                // TmpTables.TMPSummenAnAu. Names without the "tmp_" prefix are searched in Tables.
                if (TableName.StartsWith("tmp_"))
                    fi = typeof(TmpTables).GetField(TableName.Replace("_", ""), BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                else
                    fi = typeof(Tables).GetField(TableName.Replace("_", ""), BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                // CreateAlias puts the shared schema table under this join's own alias, so the
                // same table can appear in a report several times.
                this.tabelle = BenutzerlistenTabelle.GetBenutzerlistenTabelle(fi.GetValue(null) as Table).CreateAlias(aAlias);
                this.joinType = JoinType.GetByID(RD.GetInt32(table.eJoinType.ColumnName));
                // Only the IDs are kept here; the JoinColumn and JoinTabelle getters resolve them
                // on first use.
                this.joinColumnID = RD.GetNullsafeInt(table.JoinColumnID.ColumnName);
                this.joinTableID = RD.GetNullsafeInt(table.JoinTableID.ColumnName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override string ToString()
        {
            return Sprachtools.TranslateVar(Tabelle.FriendlyName) + " (" + Tabelle.Table.Alias + ")";
        }

        protected override void SavePrä(bool OnlyIfModified)
        {
            // As a C# expression this parses as (JoinColumn == null) != (JoinType is Disjoint).
            // For Disjoint both the join column and the join table must be null; for any other
            // type both must be set, otherwise saving is refused. Reading the getters also runs
            // their lazy lookups.
            if ((this.JoinColumn == null != (this.JoinType == JoinType.Disjoint) || (JoinTabelle == null) != (this.JoinType == JoinType.Disjoint)))
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Wenn eine Verknüpfung angeben wurde, müssen Sie Tabelle und Feld für die Verknüpfung auswählen."));
        }

        /// <summary>
        /// Reads every join row whose BenutzerReportID equals the report's ID and builds one
        /// TableJoin per row, in reader order.
        /// </summary>
        public static TableJoin[] GetJoinsFürBericht(BenutzerReport Bericht)
        {
            try
            {
                List<TableJoin> Liste = new List<TableJoin>();
                TablejoinTable ttable = Tables.Tablejoin;
                SelectQuery Query = new SelectQuery();
                Query.Select(ttable.All);
                Query.From(ttable);
                Query.Where(ttable.BenutzerReportID == Bericht.ID);
                using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(Query.QueryString))
                {
                    while (rd.Read())
                    {
                        var item = new TableJoin(Bericht, rd, rd.GetInt32(Tables.Tablejoin.TableJoinID.ColumnName));
                        Liste.Add(item);
                    }
                }
                return Liste.ToArray();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// Schlicht, aber ergreifend ein Vektor <see cref="TableJoin"/>s
    /// </summary>
    public class TableJoinCollection : System.Collections.ObjectModel.Collection<TableJoin>
    {
        /// <summary>
        /// Collection&lt;T&gt; wraps the given list rather than copying it, so changes go through
        /// to that list.
        /// </summary>
        public TableJoinCollection(IList<TableJoin> list) : base(list)
        {
        }

        /// <summary>
        /// Eine Tabelle per <paramref name="alias"/>
        /// </summary>
        public TableJoin this[string alias]
        {
            get
            {
                // Exact, case-sensitive alias comparison. First throws InvalidOperationException
                // when no join has that alias.
                return this.First(tj => tj.Tabelle.Table.Alias == alias);
            }
        }

        protected override void InsertItem(int index, TableJoin item)
        {
            // Add and Insert both come through here. An item already present by IndexOf (Equals)
            // is dropped silently instead of being added twice.
            if (IndexOf(item) != -1) return;
            base.InsertItem(index, item);
        }
    }
}
