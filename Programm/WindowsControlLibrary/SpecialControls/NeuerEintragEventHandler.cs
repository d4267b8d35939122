namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>Ein neuer Eintrag wurde angefragt (Name in den Argumenten, die ID setzt der Empfänger).</summary>
    public delegate void NeuerEintragEventHandler(object sender, NeuerEintragEventArgs e);
}
