namespace ZephirFormSplitter
{
    /// <summary>
    /// Art, in der ein Fenster geöffnet wurde; je Modus wird eine eigene Fensteranordnung gespeichert (profilwindows.eModus).
    /// </summary>
    public enum ProfilWindowModus
    {
        Standard = 0,
        /// <summary>als einzelnes, nicht eingebettetes Fenster geöffnet</summary>
        SINGLEWINDOW,
        /// <summary>Lage und Größe vom Aufrufer bestimmt</summary>
        MANUELL,
        Sonderstatus
    }
}
