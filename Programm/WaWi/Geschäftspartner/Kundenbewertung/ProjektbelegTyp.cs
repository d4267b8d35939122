namespace WaWi.Geschäftspartner.Kundenbewertung
{
    /// <summary>
    /// Belegtyp eines Projekts als Folgebeleg einer Bestellung (Kundenbewertung, einkaufbeleg.BelegTyp).
    /// Der Wert liegt neben den Hauptbelegen des Vertriebs (0x80000000 | laufende Nummer) und ist mit keinem
    /// Wert von <see cref="WindowsControlLibrary.Belege.BelegTyp"/> belegt.
    /// </summary>
    public enum ProjektbelegTyp
    {
        Projekt = -2147483628
    }
}
