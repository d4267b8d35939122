namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Auswahlkennung (XmlChoiceIdentifier) der GAEB-Elemente: der Elementname je Eintrag.
    /// </summary>
    public enum RahmenvertragItemChoiceTypes
    {
        HourItem,
        MaterialItem,
        MarkupItemOWN,
        MarkupItemCTR,
    }
}
