namespace ZephirFormSplitter
{
    /// <summary>
    /// Zustand des Splitters zwischen Such-/Bearbeitungsbereich und Detailbereich eines Splitter-Fensters.
    /// Wird als Byte in profilwindows (eNormalSplitterStatus/eMaximizedSplitterStatus) gespeichert.
    /// </summary>
    public enum SplitterStatus : byte
    {
        Normal = 0,
        /// <summary>Detailbereich auf Mindestbreite</summary>
        PatMin,
        /// <summary>Such-/Bearbeitungsbereich auf Mindestbreite</summary>
        SasMin,
        /// <summary>Detailbereich ausgeblendet</summary>
        PatInvisible,
        InRestrictedModus,
        HideDetailPanelAndToolbar,
        MinSuchPanel,
        Maximized,
        Collapsed,
        /// <summary>vom Benutzer geschlossen</summary>
        Closed,
        /// <summary>vom Fenster selbst geschlossen</summary>
        ClosedByForm
    }
}
