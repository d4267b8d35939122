using System.ComponentModel;

namespace Daten.Geraete.WIA
{
    /// <summary>Enthällt für die WiaErrors Codes mit einer Beschreibung in Deutsch versehen wurden die meisten allgemeineren 
    /// Wia-ErrorCodes sind hier zwar enthalten für Details besuchen Sie bitte die MSDN. MSDN  https://learn.microsoft.com/de-de/windows/win32/wia/-wia-error-codes</summary>
    public enum WiaError : uint
    {
        /// <summary>Der Scanner ist momentan in Benutzung. Bitte versuchen Sie es zu einem späteren Zeitpunkt nocheinmal.</summary>
        [Description("Der Scanner ist momentan in Benutzung. Bitte versuchen Sie es zu einem späteren Zeitpunkt nocheinmal.")]
        WIA_ERROR_BUSY = 0x80210006,

        /// <summary>Der Scanner meldet, dass eine oder mehrere Abdeckungen geöffnet sind. Bitte schließen Sie diese und versuchen es dann erneut.</summary>
        [Description("Der Scanner meldet, dass eine oder mehrere Abdeckungen geöffnet sind. Bitte schließen Sie diese und versuchen es dann erneut.")]
        WIA_ERROR_COVER_OPEN = 0x80210016,

        /// <summary>Es konnte nicht mit dem Scanner kommuniziert werden. Bitte überprüfen Sie die Verbindung zu Ihrem Scanner.</summary>
        [Description("Es konnte nicht mit dem Scanner kommuniziert werden. Bitte überprüfen Sie die Verbindung zu Ihrem Scanner.")]
        WIA_ERROR_DEVICE_COMMUNICATION = 0x8021000A,

        /// <summary>Der Scanner wird derzeit von einer anderen Anwendung blockiert. Bitte schließen Sie etwaige Anwendungen und versuchen es dann erneut.</summary>
        [Description("Der Scanner wird derzeit von einer anderen Anwendung blockiert. Bitte schließen Sie etwaige Anwendungen und versuchen es dann erneut.")]
        WIA_ERROR_DEVICE_LOCKED = 0x8021000D,

        /// <summary>Der Treiber hat einen Fehler zurückgemeldet. Bitte überprüfen Sie Ihre Treiberinstallation und versuchen es dann erneut.</summary>
        [Description("Der Treiber hat einen Fehler zurückgemeldet. Bitte überprüfen Sie Ihre Treiberinstallation und versuchen es dann erneut.")]
        WIA_ERROR_EXCEPTION_IN_DRIVER = 0x8021000E,

        /// <summary>Ein unbekannter Fehler ist beim Scanner aufgetreten.</summary>
        [Description("Ein unbekannter Fehler ist beim Scanner aufgetreten.")]
        WIA_ERROR_GENERAL_ERROR = 0x80210001,

        /// <summary>Eine oder mehrere Einstellungen Ihres Scanners sind inkorrekt. Bitte überprüfen Sie Ihre Scannereinstellungen und versuchen es dann erneut.</summary>
        [Description("Eine oder mehrere Einstellungen Ihres Scanners sind inkorrekt. Bitte überprüfen Sie Ihre Scannereinstellungen und versuchen es dann erneut.")]
        WIA_ERROR_INCORRECT_HARDWARE_SETTING = 0x8021000C,

        /// <summary>Der an den Scanner gesendete Befehl wird nicht unterstützt.</summary>
        [Description("Der an den Scanner gesendete Befehl wird nicht unterstützt.")]
        WIA_ERROR_INVALID_COMMAND = 0x8021000B,

        /// <summary>Die Antwort des Scannertreibers ist ungültig. Bitte überprüfen Sie Ihre Treiberinstallation und versuchen es dann erneut.</summary>
        [Description("Die Antwort des Scannertreibers ist ungültig. Bitte überprüfen Sie Ihre Treiberinstallation und versuchen es dann erneut.")]
        WIA_ERROR_INVALID_DRIVER_RESPONSE = 0x8021000F,

        /// <summary>Ihr Scanner ist nicht länger in den Geräteeinstellungen registriert. Bitte überprüfen Sie Ihre Windows-Geräteeinstellungen und versuchen es dann erneut.</summary>
        [Description("Ihr Scanner ist nicht länger in den Geräteeinstellungen registriert. Bitte überprüfen Sie Ihre Windows-Geräteeinstellungen und versuchen es dann erneut.")]
        WIA_ERROR_ITEM_DELETED = 0x80210009,

        /// <summary>Der Scanner meldet, dass die Lampe des Scanners noch ausgeschaltet ist.</summary>
        [Description("Der Scanner meldet, dass die Lampe des Scanners noch ausgeschaltet ist.")]
        WIA_ERROR_LAMP_OFF = 0x80210017,

        /// <summary>Der Scan wurde unterbrochen, da der maximale Wert für ENDORSER_COUNTER erreicht worden ist.</summary>
        [Description("Der Scan wurde unterbrochen, da der maximale Wert für ENDORSER_COUNTER erreicht worden ist.")]
        WIA_ERROR_MAXIMUM_PRINTER_ENDORSER_COUNTER = 0x80210021,

        /// <summary>Es wurden mehrere Dokumente gleichzeitig vom Scanner eingezogen.</summary>
        [Description("Es wurden mehrere Dokumente gleichzeitig vom Scanner eingezogen.")]
        WIA_ERROR_MULTI_FEED = 0x80210020,

        /// <summary>Es wurde kein Dokument zum Scannen gefunden. Bitte legen Sie ein Dokument ein und versuchen es dann erneut.</summary>
        [Description("Es wurde kein Dokument zum Scannen gefunden. Bitte legen Sie ein Dokument ein und versuchen es dann erneut.")]
        WIA_ERROR_PAPER_EMPTY = 0x80210003,

        /// <summary>Ihr Scanner konnte nicht gefunden werden. Bitte überprüfen Sie die Verbindung zu Ihrem Scanner und versuchen es dann erneut.</summary>
        [Description("Ihr Scanner konnte nicht gefunden werden. Bitte überprüfen Sie die Verbindung zu Ihrem Scanner und versuchen es dann erneut.")]
        WIA_ERROR_OFFLINE = 0x80210005,

        /// <summary>Ihr Scanner meldet einen Papierstau. Bitte überprüfen Sie den Papiereingang und versuchen es dann erneut.</summary>
        [Description("Ihr Scanner meldet einen Papierstau. Bitte überprüfen Sie den Papiereingang und versuchen es dann erneut.")]
        WIA_ERROR_PAPER_JAM = 0x80210002,

        /// <summary>Der Scanner ist noch nicht vollständig einsatzbereit. Bitte warten Sie einen Augenblick und versuchen es dann erneut.</summary>
        [Description("Der Scanner ist noch nicht vollständig einsatzbereit. Bitte warten Sie einen Augenblick und versuchen es dann erneut.")]
        WIA_ERROR_WARMING_UP = 0x80210007,

        /// <summary>Der Scanner meldet ein allgemeines Problem. Bitte überprüfen Sie alle Kabel und die Verbindung zu Ihrem Scanner und versuchen es dann erneut.</summary>
        [Description("Der Scanner meldet ein allgemeines Problem. Bitte überprüfen Sie alle Kabel und die Verbindung zu Ihrem Scanner und versuchen es dann erneut.")]
        WIA_ERROR_USER_INTERVENTION = 0x80210008,

        /// <summary>Der Scanner konnte nicht gefunden werden. Bitte stellen Sie sicher, dass Ihr Scanner mit Ihrem PC verbunden ist und alle Treiber ordnungsgemäß installiert worden sind.</summary>
        [Description("Der Scanner konnte nicht gefunden werden. Bitte stellen Sie sicher, dass Ihr Scanner mit Ihrem PC verbunden ist und alle Treiber ordnungsgemäß installiert worden sind.")]
        WIA_S_NO_DEVICE_AVAILABLE = 0x80210015
    }

}
