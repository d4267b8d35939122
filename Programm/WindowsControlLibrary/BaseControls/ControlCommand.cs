namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Befehle der Symbolleiste, die ein ICommandableControl (z.B. eine bearbeitbare Liste) selbst ausführen kann.
    /// </summary>
    public enum ControlCommand
    {
        Neu,
        Bearbeiten,
        Löschen,
        Duplizieren,
        FürAlleÜbernehmen
    }
}
