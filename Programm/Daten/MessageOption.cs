namespace Daten
{
    /// <summary>
    /// Die Antwort auf eine Nachricht (die gewählte Schaltfläche).
    /// </summary>
    public enum MessageOption
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
        Save = 8,
        SaveActive = 9,
        /// <summary>Der Dialog konnte nicht angezeigt werden.</summary>
        DialogInactive = 10,

        // andere Schreibweisen
        Ok = OK,
        Ja = Yes,
        Nein = No,
    }
}
