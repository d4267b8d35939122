namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Datensatz, der vor dem Bearbeiten gesperrt wird (siehe DataRowLocker); <see cref="Editiermodus"/>
    /// ist wahr, solange dieser Benutzer die Sperre hält (oder der Datensatz neu ist).
    /// </summary>
    public interface ILockableDatensatz : IDatensatz
    {
        bool Editiermodus { get; }

        /// <summary>Sperrt den Datensatz zum Bearbeiten; falsch, wenn das nicht möglich ist.</summary>
        bool QueryEditmode();

        /// <summary>Gibt die Sperre wieder frei.</summary>
        void LeaveEditmode();
    }
}
