namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>Ereignis der bearbeitbaren virtuellen Liste (Hinzufügen, Bearbeiten, Löschen eines Eintrags).</summary>
    public delegate void VirtualListViewEditEventHandler(object sender, VirtualListViewEditEventArgs e);
}
