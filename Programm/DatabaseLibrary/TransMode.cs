namespace DatabaseLibrary
{
    /// <summary>
    /// Wie <see cref="ZephirDataTable.Update(TransMode)"/> mit Transaktionen umgeht.
    /// </summary>
    public enum TransMode
    {
        /// <summary>Ohne eigene Transaktion.</summary>
        None = 0,
        /// <summary>In der laufenden Transaktion des Aufrufers, die er selbst bestätigt oder verwirft.</summary>
        DontApply = 1,
    }
}
