namespace PersonalModul.Schlüsselverwaltung
{
    /// <summary>Art der Objektnummer eines Schlüssels im Lager: keine, Seriennummer, Charge oder beides.</summary>
    public enum ObjektnummerArt
    {
        Keine = 0,
        Serial = 1,
        Charge = 2,
        SerialCharge = 3
    }
}
