namespace FiBuModul.Base
{
    /// <summary>
    /// Wie ein Restbetrag beim Ausgleich eines offenen Postens behandelt wird.
    /// </summary>
    public enum RestbetragDialogResult
    {
        /// <summary>noch nicht entschieden</summary>
        DoNotKnow = 0,
        /// <summary>Betrag wie angegeben übernehmen</summary>
        Aktuall = 1,
        /// <summary>Restbetrag ausbuchen</summary>
        AufNull = 2,
        /// <summary>für den Restbetrag einen neuen offenen Posten anlegen</summary>
        OPanlegen = 3,
        /// <summary>Zahlung über mehrere offene Posten</summary>
        Sammelzahlung = 4
    }
}
