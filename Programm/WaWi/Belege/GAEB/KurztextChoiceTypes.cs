namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Auswahlkennung (XmlChoiceIdentifier) der GAEB-Elemente: der Elementname je Eintrag.
    /// </summary>
    public enum KurztextChoiceTypes
    {
        TextOutlTxt,
        TextComplement,
    }
}
