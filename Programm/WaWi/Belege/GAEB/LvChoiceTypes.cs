namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Auswahlkennung (XmlChoiceIdentifier) der GAEB-Elemente: der Elementname je Eintrag.
    /// </summary>
    public enum LvChoiceTypes
    {
        Remark,
        PerfDescr,
        BoQCtgy,
    }
}
