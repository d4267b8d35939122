namespace WaWi.Artikel.Auswertung.AbcAnalyse
{
    public enum Merkmalart
    {
        Qualität,
        Termintreue,
        Mengentreue
    }
}
