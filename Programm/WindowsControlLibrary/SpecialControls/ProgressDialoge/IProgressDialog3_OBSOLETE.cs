namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
    /// <summary>
    /// Alte Fortschrittsanzeige mit Schrittweite (ersetzt durch <see cref="Daten.IProgressDialog"/>).
    /// </summary>
    public interface IProgressDialog3_OBSOLETE
    {
        void PerformStep();

        void SetMaximum(int Val);

        void SetMinimum(int Val);

        void SetStep(int Val);
    }
}
