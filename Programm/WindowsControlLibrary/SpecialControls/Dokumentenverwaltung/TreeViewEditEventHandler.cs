namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
    /// <summary>Ereignis des Verzeichnisbaums: Verzeichnis erstellen, umbenennen oder löschen.</summary>
    public delegate void TreeViewEditEventHandler(object sender, TreeViewEditEventArgs e);

    /// <summary>Ereignis des Verzeichnisbaums: Dateien oder Dokumente wurden auf einen Knoten gezogen.</summary>
    public delegate void TreeViewDropEventHandler(object sender, TreeViewDropEventArgs e);
}
