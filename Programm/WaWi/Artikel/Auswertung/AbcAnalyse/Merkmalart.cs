namespace WaWi.Artikel.Auswertung.AbcAnalyse
{
    public enum Merkmalart
    {
        Qualität,
        Termintreue,
        Mengentreue,
        // Kundenbewertung nennt die Qualität (Retouren, Gutschriften) Werktreue
        Werktreue = Qualität
    }
}
