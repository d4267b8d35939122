namespace WaWi.Artikel.Artikelstamm
{
    /// <summary>
    /// Ein Gegenstand, der nach einem Prüfplan geprüft werden kann (Spalte prueflingID der Prüfaufträge).
    /// </summary>
    public interface IPrüfling
    {
        int ID { get; }

        int PrüflingTypID { get; }

        int PrüfplanID { get; set; }
    }
}
