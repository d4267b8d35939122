namespace Daten.Benutzer
{
    /// <summary>
    /// Explicit values. Verträge = 0 is what default(Sichtbarkeitsart) yields.
    /// </summary>
    public enum Sichtbarkeitsart
    {
        Verträge = 0,
        WiederkehrendeBuchung = 1,
        // Namen derselben Arten, wie Vertrag und WiederkehrendeBuchung (ReWe) sie nennen
        Vertrag = Verträge,
        Buchung = WiederkehrendeBuchung,
    }
    
    

}
