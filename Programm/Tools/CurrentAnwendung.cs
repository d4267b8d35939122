namespace Tools {
    using System;

    /// <summary>
    /// Die laufende Anwendung; wird beim Start gesetzt.
    /// </summary>
    public static class CurrentAnwendung {

        /// <summary>Die Programmversion (die der Mandant in aZephirVersion haben muss).</summary>
        public static Version Version { get; set; } = VersionHelper.NullVersion;

        public static ZephirPaket ZephirPaket { get; set; }

        /// <summary>Gesetzt, wenn die Anwendung als Dienst läuft.</summary>
        public static ZephirServiceTyp ZephirServiceTyp { get; set; }

        /// <summary>Die Anwendung läuft im Designer (keine Datenbank).</summary>
        public static bool DesignMode { get; set; }

        /// <summary>Nur Personal-Zeiterfassung (Ralvenor) ohne die übrigen Module.</summary>
        public static bool RalvenorStandloneModus { get; set; }
    }
}
