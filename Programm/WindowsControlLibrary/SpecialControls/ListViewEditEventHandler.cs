namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>Ereignis einer bearbeitbaren Liste (Hinzufügen, Bearbeiten, Löschen eines Eintrags).</summary>
    public delegate void ListViewEditEventHandler(object sender, ListViewEditEventArgs e);
}
