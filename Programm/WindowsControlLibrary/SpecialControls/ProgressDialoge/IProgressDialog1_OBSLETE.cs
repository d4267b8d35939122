namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
    /// <summary>
    /// Alte Fortschrittsanzeige mit einem Balken (ersetzt durch <see cref="Daten.IProgressDialog"/>).
    /// </summary>
    public interface IProgressDialog1_OBSLETE
    {
        bool Aborted { get; }

        void CloseDialog(bool Aborted);

        void Increment(int Val);

        void PerformStep();

        void SetMaximum(int Val);

        void SetMinimum(int Val);

        void SetStep(int Val);

        void SetText(string Text);
    }
}
