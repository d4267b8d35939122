using System;

namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Ein Datensatz, der neu angelegt, geändert, gespeichert, verworfen und gelöscht werden kann
    /// (aus Datensatz.cs in eine eigene Datei gestellt, damit die Umsetzungen ohne <see cref="Datensatz"/> übersetzt werden).
    /// </summary>
    public interface IDatensatz : IDatenbankZeile
    {
        Boolean IsNew { get; }
        Boolean Modified { get; }
        void Save();
        void Discard();
        void Delete();
        void SetModified();
    }
}
