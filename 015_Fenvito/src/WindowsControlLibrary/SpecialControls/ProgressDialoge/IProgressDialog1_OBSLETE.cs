namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
    /// <summary>
    /// Fortschrittsanzeige mit einem Balken und einem Text; ein Dialog oder ein BackgroundWorker, der sie weiterreicht.
    /// Der Abbruch durch den Anwender steht in Aborted.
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
        void SetText(string Val);
    }
}
