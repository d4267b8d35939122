namespace Daten.Basis.RALVENOR
{
    /// <summary>Art einer Zeitbuchung: Richtung (Kommen/Gehen) bzw. Erfassungsweg.</summary>
    public enum ZeitRecordTyp : byte
    {
        ZerUnset = 0,
        Kommen = 1,
        Gehen = 2,
        Transponder = 3,
        Pin = 4,
        App = 5,
        Automatisch_AppStart = 6,
        ZephirTerminal = 7,
    }
}
