namespace Daten
{
    /// <summary>
    /// Wie ein Fortschrittsdialog erscheint.
    /// </summary>
    public enum ProgressDialogTyp
    {
        /// <summary>Laufband ohne bekannte Länge.</summary>
        Marquee,
        /// <summary>Nur der Fortschrittsbalken.</summary>
        GaugeOnly,
        /// <summary>Im Fenster des Aufrufers.</summary>
        Intern,
        /// <summary>Die Arbeit läuft im GUI-Thread.</summary>
        Synchron,
        /// <summary>Startbild ohne Balken.</summary>
        Splash,
        PostbuchSenden,
        BmpFromExe,
        SinglePhasenProgressbar_ReportLaden,

        // andere Schreibweisen
        Standard = Marquee,
        Progress = GaugeOnly,
        Fortschrittsbalken = GaugeOnly,
        Balken = GaugeOnly,
    }
}
