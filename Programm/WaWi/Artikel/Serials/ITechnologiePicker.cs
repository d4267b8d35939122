namespace WaWi.Artikel.Serials
{
    /// <summary>
    /// The ID serves as a selection filter.
    /// </summary>
    public interface ITechnologiePicker
    {
        /// <summary>
        /// Auswahlfilter, siehe TechnologiefilterPicker-Verwendung.
        /// </summary>
        int TechnologieID { get; set; }
    }
}
