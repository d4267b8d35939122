using System.Data;

namespace DatabaseLibrary
{
    /// <summary>
    /// Ergebnis einer Abfrage (<see cref="DbConnection.getResultReaderEx(string, Parameter[])"/>), zeilenweise mit Read() zu lesen.
    /// </summary>
    public interface IDataReaderEx : IDataReader, IDataRecordEx
    {
        /// <summary>Anzahl der Zeilen des Ergebnisses.</summary>
        int Rows { get; }
    }
}
