namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Ein sperrbarer Datensatz, der auch dann als geändert markiert werden kann, wenn er es schon ist
    /// (SetModifiedExt meldet die Änderung der Sperre jedes Mal, anders als SetModified).
    /// </summary>
    public interface IDatensatzExt : ILockableDatensatz2
    {
        void SetModifiedExt();

        /// <summary>1: dieser Benutzer hält die Sperre, -1: ein anderer angemeldeter Benutzer, 0: frei.</summary>
        sbyte CheckEditmode();
    }
}
