namespace DatabaseLibrary.Base
{
    /// <summary>Sperrt mehrere Zeilen (auch verschiedener Tabellen) gemeinsam, siehe <see cref="IMultiRowLockerSupport"/>.</summary>
    public interface IMultiRowLocker
    {
        bool QueryEditMode();

        void LeaveEditMode();
    }
}
