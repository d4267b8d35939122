namespace WaWi.Belege.Base
{
    /// <summary>
    /// Art eines Konsistenzfehlers eines Belegs.
    /// </summary>
    public enum KonsistenzFehlerTyp
    {
        KeineFehler = 0,
        Fehlerfrei = KeineFehler,
        OK = KeineFehler,
        Neu,
        Rundungsfehler,
        Rohgewinn,
        Anderes,
    }
}
