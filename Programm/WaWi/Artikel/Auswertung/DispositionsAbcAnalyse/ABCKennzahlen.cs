namespace WaWi.Artikel.Auswertung.DispositionsAbcAnalyse
{
    /// <summary>
    /// A und B entsprechen hier besonderen Ausnahmen.
    /// </summary>
    public enum ABCKennzahlen
    {
        /// <summary>
        /// ND is 0, the default value, and comes before A, B and C.
        /// </summary>
        ND = 0,
        A = 1,
        B = 2,
        C = 3,
    } 
}
