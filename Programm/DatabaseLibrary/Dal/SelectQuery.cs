/*
 * Fluent builder for a SELECT statement: each method appends text fragments rendered by Expression
 * and Table objects to its own list and returns the same instance. QueryString assembles the lists
 * in a fixed clause order, so the order of the calls only matters within one list. The fragments
 * are joined verbatim as the Expression and Table objects render them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DatabaseLibrary.Dal
{
    /// <summary>
    /// Baut eine SELECT-Anweisung aus Schema-Tabellen und Ausdrücken; <see cref="QueryString"/> liefert den Text.
    /// Mehrere Where-Aufrufe werden mit AND verknüpft. Ohne Select werden alle Spalten gewählt.
    /// </summary>
    public class SelectQuery
    {
        private readonly List<string> auswahl = new List<string>();
        private readonly List<string> von = new List<string>();
        private readonly List<string> joins = new List<string>();
        private readonly List<string> bedingungen = new List<string>();
        private readonly List<string> sortierung = new List<string>();
        /// <summary>
        /// These flags only add keywords, written right after SELECT with DISTINCT first and then
        /// SQL_CACHE.
        /// </summary>
        private bool sqlCache;
        private bool distinct;

        public Functions Functions { get; } = new Functions();

        public SelectQuery SQL_Cache()
        {
            sqlCache = true;
            return this;
        }

        /// <summary>Gleiche Ergebniszeilen nur einmal (SELECT DISTINCT).</summary>
        public SelectQuery Distinct()
        {
            distinct = true;
            return this;
        }

        public SelectQuery Select(params Expression[] Ausdrücke)
        {
            auswahl.AddRange(Ausdrücke.Select(a => a.ExpressionString));
            return this;
        }

        public SelectQuery From(params Table[] Tabellen)
        {
            von.AddRange(Tabellen.Select(t => t.FromString));
            return this;
        }

        public SelectQuery Join(Table Tabelle, Expression Bedingung)
        {
            // Each join string carries its own leading space and is appended after the FROM list
            // in call order.
            joins.Add(" JOIN " + Tabelle.FromString + " ON " + Bedingung.ExpressionString);
            return this;
        }

        public SelectQuery LeftJoin(Table Tabelle, Expression Bedingung)
        {
            joins.Add(" LEFT JOIN " + Tabelle.FromString + " ON " + Bedingung.ExpressionString);
            return this;
        }

        public SelectQuery Where(Expression Bedingung)
        {
            bedingungen.Add(Bedingung.ExpressionString);
            return this;
        }

        public SelectQuery OrderBy(Expression Ausdruck, SortOrder Reihenfolge = SortOrder.Ascending)
        {
            sortierung.Add(Ausdruck.ExpressionString + (Reihenfolge == SortOrder.Descending ? " DESC" : " ASC"));
            return this;
        }

        public string QueryString
        {
            get
            {
                var sb = new StringBuilder("SELECT ");
                if (distinct) sb.Append("DISTINCT ");
                if (sqlCache) sb.Append("SQL_CACHE ");
                // Example: Select(a, b), From(t), Where(x), Where(y) gives 'SELECT a,b FROM t
                // WHERE x AND y'.
                sb.Append(auswahl.Count == 0 ? "*" : string.Join(",", auswahl));
                if (von.Count > 0) sb.Append(" FROM ").Append(string.Join(",", von));
                foreach (var j in joins) sb.Append(j);
                if (bedingungen.Count > 0) sb.Append(" WHERE ").Append(string.Join(" AND ", bedingungen));
                // Each sort term already ends in ASC or DESC, so the terms are only comma-joined;
                // with no From call the statement has no FROM clause at all.
                if (sortierung.Count > 0) sb.Append(" ORDER BY ").Append(string.Join(",", sortierung));
                return sb.ToString();
            }
        }

        public override string ToString() => QueryString;
    }
}
