namespace WaWi.Belege.Interfaces
{
    /// <summary>
    /// Labelkennung eines Packstücks nach VDA 4902: Single-, Master- oder gemischtes Label.
    /// </summary>
    public enum EnumLabelkennung : short
    {
        None = 0,
        S = 1,
        M = 2,
        G = 3,
    }
}
