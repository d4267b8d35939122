namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Was das Aktivieren (Doppelklick/Enter) eines Eintrags der bearbeitbaren virtuellen Liste tut.
    /// </summary>
    public enum VirtualItemActivateAktion
    {
        /// <summary>nichts (nur der Platzhalter für einen neuen Eintrag legt weiter an)</summary>
        Keine,
        /// <summary>der Eintrag wird bearbeitet (ItemBearbeiten); so steht es der Liste vor</summary>
        Beabeiten
    }
}
