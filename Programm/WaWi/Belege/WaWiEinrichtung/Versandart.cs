namespace WaWi.Belege.WaWiEinrichtung
{
    /// <summary>
    /// Versandart der elektronischen Rechnung (UBL-XML), gespeichert als Zahl in wawieinrichtung.UBLXMLeVersandart.
    /// </summary>
    public enum Versandart
    {
        Keine = 0,
    }
}
