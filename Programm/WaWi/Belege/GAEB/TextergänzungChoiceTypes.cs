namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Auswahlkennung (XmlChoiceIdentifier) der GAEB-Elemente: der Elementname je Eintrag.
    /// </summary>
    public enum TextergänzungChoiceTypes
    {
        ComplBodyDec,
        ComplBodyInt,
    }
}
