namespace Tools {
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Programmversionen als Text und als Zahl (zum Vergleich in SQL). Ohne Revision haben
    /// Versionen drei Stellen (4.2.1), mit Revision vier (4.2.1.7).
    /// </summary>
    public static class VersionHelper {

        public static readonly Version NullVersion = new Version(0, 0, 0, 0);

        /// <summary>Die Version als Text; ohne Angabe ohne Revision (wie Datenbankversionen).</summary>
        public static string Format(this Version Version, bool MitRevision = false, char Trennzeichen = '.') {
            if (Version == null)
                return null;
            var t = Trennzeichen;
            return MitRevision
                ? $"{Version.Major}{t}{Version.Minor}{t}{Math.Max(Version.Build, 0)}{t}{Math.Max(Version.Revision, 0)}"
                : $"{Version.Major}{t}{Version.Minor}{t}{Math.Max(Version.Build, 0)}";
        }

        /// <summary>Die Hauptversion ohne Revision (drei Stellen), zum Vergleich von Paket- und Datenbankversionen.</summary>
        public static Version Convert(this Version Version) {
            if (Version == null)
                return null;
            return new Version(Version.Major, Version.Minor, Math.Max(Version.Build, 0));
        }

        /// <summary>Die Version mit der Revision ersetzt (fehlende Stellen werden 0).</summary>
        public static Version Convert(this Version Version, int Revision) {
            if (Version == null)
                return null;
            return new Version(Version.Major, Version.Minor, Math.Max(Version.Build, 0), Revision);
        }

        /// <summary>Die Version aus dem Text, oder null wenn er keine ist.</summary>
        public static Version TryParse(this string Text, bool MitRevision = false) {
            if (string.IsNullOrWhiteSpace(Text) || !Version.TryParse(Text.Trim(), out var v))
                return null;
            return MitRevision ? Convert(v, Math.Max(v.Revision, 0)) : new Version(v.Major, v.Minor, Math.Max(v.Build, 0));
        }

        public static Version Parse(string Text, bool MitRevision)
            => TryParse(Text, MitRevision) ?? throw new FormatException($"'{Text}' ist keine Version.");

        /// <summary>Die Version am Anfang des Textes (z. B. "4.2.1.0 beta"), oder null.</summary>
        public static Version TryParseBegin(string Text, bool MitRevision) {
            var m = Regex.Match(Text ?? string.Empty, @"^\s*\d+(\.\d+){1,3}");
            return m.Success ? TryParse(m.Value, MitRevision) : null;
        }

        /// <summary>Die Version als Zahl: Major*1000000 + Minor*10000 + Build*100 (+ Revision).</summary>
        public static int ConvertToInt(Version Version, bool MitRevision) {
            if (Version == null)
                return 0;
            return Version.Major * 1000000 + Version.Minor * 10000 + Math.Max(Version.Build, 0) * 100
                + (MitRevision ? Math.Max(Version.Revision, 0) : 0);
        }

        public static Version ConvertFromInt(int Wert, bool MitRevision) {
            var v = new Version(Wert / 1000000, Wert / 10000 % 100, Wert / 100 % 100, Wert % 100);
            return MitRevision ? v : new Version(v.Major, v.Minor, v.Build);
        }

        /// <summary>Die Version als Zahl mit je vier Ziffern für Minor, Build und Revision.</summary>
        public static long ConvertToLong(Version Version, bool MitRevision) {
            if (Version == null)
                return 0;
            return Version.Major * 1000000000000L + Version.Minor * 100000000L + Math.Max(Version.Build, 0) * 10000L
                + (MitRevision ? Math.Max(Version.Revision, 0) : 0);
        }
    }
}
