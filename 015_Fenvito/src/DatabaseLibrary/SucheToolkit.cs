using System;
using System.Linq;

namespace DatabaseLibrary
{
    /// <summary>
    /// Baut aus einem Suchtext die SQL-Bedingung über mehrere Felder. Jedes Wort des Suchtexts muss in
    /// einem der Felder vorkommen (Wörter mit AND, Felder mit OR verknüpft). "*" ist Platzhalter; ein
    /// Wort mit "*" oder mit führendem "+" wird nicht mehr beidseitig offen gesucht, sondern genau so
    /// (ohne "*" als Gleichheit). Leerer Suchtext ergibt "1=1", damit die Bedingung immer vollständig ist.
    /// </summary>
    public static class SucheToolkit
    {
        public static string GetSuchString(string[] Felder, string Suchbegriffe)
        {
            var wörter = (Suchbegriffe ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (wörter.Length == 0 || Felder == null || Felder.Length == 0)
                return "1=1";
            return string.Join(" AND ", wörter.Select(w => "(" + string.Join(" OR ", Felder.Select(f => GetBedingung(f, w))) + ")"));
        }

        private static string GetBedingung(string Feld, string Wort)
        {
            bool genau = Wort.StartsWith("+");
            if (genau)
                Wort = Wort.Substring(1);
            // % und _ des Suchtexts gelten wörtlich, nur * ist Platzhalter.
            string muster = DbTools.Escape(Wort).Replace("%", "\\%").Replace("_", "\\_").Replace("*", "%");
            if (!genau && !Wort.Contains("*"))
                return Feld + " LIKE '%" + muster + "%'";
            return Wort.Contains("*") ? Feld + " LIKE '" + muster + "'" : Feld + "='" + DbTools.Escape(Wort) + "'";
        }
    }
}
