namespace DatabaseLibrary
{
    /// <summary>
    /// Basis der nur lesbaren Sammlungen, deren Einträge in den Zeilen einer <see cref="ZephirDataTable"/> liegen
    /// (aufgezählt mit <see cref="ZephirEnumerator"/>); Zugriff und Speichern legen die abgeleiteten Sammlungen fest.
    /// </summary>
    public abstract class ZephirReadOnlyCollection
    {
    }
}
