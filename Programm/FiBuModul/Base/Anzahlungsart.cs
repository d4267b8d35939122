namespace FiBuModul.Base
{
    /// <summary>
    /// Art einer Buchung in Bezug auf Anzahlungen (Spalte eAnzahlungsArt der Tabelle buchung); die
    /// Umsatzsteuer-Voranmeldung wählt danach aus, in welchem Zeitraum ein Betrag zählt.
    /// </summary>
    public enum Anzahlungsart
    {
        /// <summary>gewöhnliche Buchung ohne Anzahlung</summary>
        Normal = 0,
        Keine = Normal,
        /// <summary>Buchung ohne Belegposition</summary>
        KeinePosition = 1,
        /// <summary>Anzahlungsrechnung (Proforma)</summary>
        Proformarechnung = 2,
        /// <summary>Anzahlung, die bei Rechnungsstellung versteuert wird</summary>
        Versteuerung = 3,
        /// <summary>Anzahlung, die bei Vereinnahmung versteuert wird</summary>
        Vereinnahmung = 4,
        /// <summary>Zahlung auf eine Anzahlung</summary>
        Zahlung = 5,
        /// <summary>Zahlung auf eine Anzahlung im EU-Geschäft</summary>
        ZahlungEU = 6,
        /// <summary>Abschlag, der bereits versteuert ist (Kassenbuch)</summary>
        Abschlagsbesteuert = 7,
        /// <summary>Abschlag aus dem Kassenbuch ohne Versteuerung</summary>
        Standard = 8,
        /// <summary>Anzahlung der laufenden Kassenbuchung</summary>
        Aktuell = 9,
        /// <summary>Ausbuchung einer Anzahlung</summary>
        Löschung = 10
    }
}
