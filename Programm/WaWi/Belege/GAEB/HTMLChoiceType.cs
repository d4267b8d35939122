namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Auswahlkennung der GAEB-Textelemente (XmlChoiceIdentifier): der Elementname je Eintrag.
    /// </summary>
    public enum HTMLChoiceType
    {
        p,
        div,
        span,
        br,
        ul,
        ol,
        table,
        page,
        Image,
        TextComplement,
    }
}
