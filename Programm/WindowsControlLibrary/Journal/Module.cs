namespace WindowsControlLibrary.Journal
{
    /// <summary>
    /// Modul eines Journaltyps (<see cref="JournaltypAttribute"/>); die Nummern sind die Modulnummern
    /// der Formulare (FormularModul.ModulNummer, Personal = 12).
    /// </summary>
    public enum Module
    {
        Personalwesen = 12
    }
}
