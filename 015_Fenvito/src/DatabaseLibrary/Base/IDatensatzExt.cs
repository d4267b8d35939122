namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Ein Datensatz, der auch dann als geändert markiert werden kann, wenn er es schon ist
    /// (SetModifiedExt meldet die Änderung der Sperre jedes Mal, anders als SetModified).
    /// </summary>
    public interface IDatensatzExt : IDatensatz
    {
        void SetModifiedExt();
    }
}
