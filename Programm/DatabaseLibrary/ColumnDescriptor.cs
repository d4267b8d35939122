namespace DatabaseLibrary
{
    /// <summary>
    /// Beschreibt eine Spalte einer <see cref="ZephirDataTable"/>. Steht die Spalte nicht in der Abfrage,
    /// wird sie als Hilfsspalte angehängt (z.B. "object" für das Objekt zur Zeile); Hilfsspalten werden nie gespeichert.
    /// </summary>
    public class ColumnDescriptor
    {
        public ColumnDescriptor(string Name, string Typ = null)
        {
            this.Name = Name;
            this.Typ = Typ;
        }

        public string Name { get; }

        /// <summary>SQL-Typname, z.B. "int", "decimal", "medium blob" (nur zur Beschreibung).</summary>
        public string Typ { get; }

        public override string ToString() => Name;
    }
}
