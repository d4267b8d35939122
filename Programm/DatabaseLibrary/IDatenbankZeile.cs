namespace DatabaseLibrary
{
    /// <summary>
    /// Deutscher Name von <see cref="IDatabaseRow"/>: Zeile einer Datenbanktabelle mit ganzzahligem Primärschlüssel.
    /// </summary>
    public interface IDatenbankZeile : IDatabaseRow
    {
    }
}
