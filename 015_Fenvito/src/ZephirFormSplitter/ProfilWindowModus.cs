namespace ZephirFormSplitter
{
    /// <summary>
    /// Art, in der ein Fenster geöffnet wurde; jede Art hat ihr eigenes Layout (profilwindows.eModus).
    /// </summary>
    public enum ProfilWindowModus : byte
    {
        Standard = 0,
        Sonderstatus = 1,
        SINGLEWINDOW = 2,
        MANUELL = 3,
    }
}
