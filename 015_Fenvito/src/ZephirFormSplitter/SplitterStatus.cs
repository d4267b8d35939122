namespace ZephirFormSplitter
{
    /// <summary>
    /// Zustand der Teiler eines Fensters (Suchpanel/Detailpanel), als Byte in profilwindows gespeichert.
    /// </summary>
    public enum SplitterStatus : byte
    {
        Normal = 0,
        MinSuchPanel = 1,
        PatMin = 2,
        SasMin = 3,
        PatInvisible = 4,
        Maximized = 5,
        Collapsed = 6,
        Closed = 7,
        ClosedByForm = 8,
        HideDetailPanelAndToolbar = 9,
        InRestrictedModus = 10,
    }
}
