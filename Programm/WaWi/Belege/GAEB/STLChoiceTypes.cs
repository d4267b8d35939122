namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Art des Standardleistungsbuch-Verweises einer Bemerkung; vom Serialisierer nicht belegt (XmlIgnore).
    /// </summary>
    public enum STLChoiceTypes
    {
        Keine,
    }
}
