namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Auswahlkennung (XmlChoiceIdentifier) der GAEB-Elemente: der Elementname je Eintrag.
    /// </summary>
    public enum ItemBidChoiceTypes
    {
        BidUpDownReq,
        BidUpDownPct,
    }
}
