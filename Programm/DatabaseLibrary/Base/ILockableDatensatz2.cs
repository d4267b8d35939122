namespace DatabaseLibrary.Base
{
    /// <summary>Sperrbarer Datensatz, dessen Sperre über ein Token (DataRowLocker) mit anderen Datensätzen geteilt werden kann.</summary>
    public interface ILockableDatensatz2 : ILockableDatensatz
    {
    }
}
