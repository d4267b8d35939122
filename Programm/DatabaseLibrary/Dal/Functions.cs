using System.Linq;

namespace DatabaseLibrary.Dal
{
    /// <summary>
    /// SQL-Funktionen des Servers (MariaDB/MySQL) als Ausdrücke.
    /// </summary>
    public class Functions
    {
        /// <summary>Hinweis an den Server, das Ergebnis zwischenzuspeichern (nach SELECT einzusetzen).</summary>
        public Expression SQL_Cache => new Expression("SQL_CACHE");

        public Expression DateAndTime => new Expression("NOW()");
        public Expression Date => new Expression("CURDATE()");
        public Expression Time => new Expression("CURTIME()");

        /// <summary>Vergleichsoperator für LIKE ohne Beachtung der Groß-/Kleinschreibung.</summary>
        public Expression Like_CI => new Expression("LIKE");

        public Expression Count() => new Expression("COUNT(*)");
        public Expression Sum(object Wert) => new Expression("SUM(" + Expression.Sql(Wert) + ")");
        public Expression Trim(object Wert) => new Expression("TRIM(" + Expression.Sql(Wert) + ")");
        public Expression Concat(params object[] Werte) => new Expression("CONCAT(" + string.Join(",", Werte.Select(Expression.Sql)) + ")");
        public Expression Coalesce(params object[] Werte) => new Expression("COALESCE(" + string.Join(",", Werte.Select(Expression.Sql)) + ")");

        /// <summary>LIMIT-Klausel für <paramref name="Anzahl"/> Zeilen ab Zeile <paramref name="Ab"/> (0-basiert).</summary>
        public string Limit(int Ab, int Anzahl) => " LIMIT " + Ab + "," + Anzahl;
    }
}
