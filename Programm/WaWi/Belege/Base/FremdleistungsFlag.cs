namespace WaWi.Belege.Base
{
    /// <summary>
    /// Werte des Fremdleistungskennzeichens einer Artikelposition (BasisArtikelPosition.FremdleistungFlag).
    /// Jede Position beginnt als gewöhnlicher Artikel (0); so setzen es alle Konstruktoren.
    /// </summary>
    public static class FremdleistungsFlag
    {
        public const int Artikel = 0;
    }
}
