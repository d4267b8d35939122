namespace DatabaseLibrary.Base
{
    /// <summary>
    /// Sperrbarer Datensatz, der gemeinsam mit anderen über einen <see cref="IMultiRowLocker"/> gesperrt wird:
    /// der Editiermodus wird dann nur vorübergehend gesetzt, eine geänderte Version erzwingt ein Neuladen.
    /// </summary>
    public interface ILockableDatensatz3 : ILockableDatensatz
    {
        bool VersionChanged { get; }

        void Reload();

        void SetTempEditiermodus(bool on);

        void SetTempEditiermodus(bool on, int Version);
    }
}
