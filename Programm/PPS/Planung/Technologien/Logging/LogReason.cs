namespace PPS.Planung.Technologien.Logging
{
    /// <summary>
    /// Enum das angibt, warum ein Element-Log geloggt wird
    /// </summary>
    public enum LogReason
    {
        /// <summary>
        /// Values start at 1, so default(LogReason) is not a named reason.
        /// </summary>
        wurdeAngelegt = 1,
        wurdeVerändert = 2,
        wurdeGelöscht = 3
    }
}
