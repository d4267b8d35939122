namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Ein Datensatz, der auch dann als geändert markiert werden kann, wenn er es schon ist
    /// (SetModifiedExt meldet die Änderung der Sperre jedes Mal, anders als SetModified). Er ist sperrbar: die Belege
    /// (IBeleg) werden über diese Schnittstelle gesperrt, freigegeben und auf ihre Sperre geprüft.
    /// </summary>
    public interface IDatensatzExt : IDatensatz, ILockableDatensatz2
    {
        void SetModifiedExt();

        /// <summary>Prüft die Sperre in der Datenbank (wie DataRowLocker): 1 hält dieser Benutzer, -1 ein anderer angemeldeter, 0 niemand.</summary>
        sbyte CheckEditmode();
    }
}
