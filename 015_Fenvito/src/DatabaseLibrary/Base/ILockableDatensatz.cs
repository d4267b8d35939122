namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Datensatz, der vor dem Bearbeiten gesperrt wird (siehe DataRowLocker); <see cref="Editiermodus"/>
    /// ist wahr, solange dieser Benutzer die Sperre hält (oder der Datensatz neu ist).
    /// </summary>
    public interface ILockableDatensatz
    {
        bool Editiermodus { get; }
    }
}
