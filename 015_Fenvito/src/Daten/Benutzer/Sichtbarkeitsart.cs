namespace Daten.Benutzer
{
    /// <summary>
    /// Explicit values. Verträge = 0 is what default(Sichtbarkeitsart) yields.
    /// </summary>
    public enum Sichtbarkeitsart
    {
        Verträge = 0,
        WiederkehrendeBuchung = 1,
    }
    
    

}
