namespace DatabaseLibrary
{
    /// <summary>
    /// Objekt, das einer Zeile einer Datenbanktabelle mit ganzzahligem Primärschlüssel entspricht.
    /// </summary>
    public interface IDatabaseRow
    {
        int ID { get; }
    }
}
