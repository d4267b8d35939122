namespace Daten._Verweise.ProgressManager
{
    /// <summary>
    /// Alte Fortschrittsanzeige mit Gesamt- und Einzelbalken (ersetzt durch <see cref="IProgressDialog"/>).
    /// </summary>
    public interface IProgressDialog4_OBSOLETE
    {
        /// <summary>Wird beim Start der Arbeit im Thread des Dialogs ausgelöst.</summary>
        delegate void OnStartThread(object Sender, ProgressDialog4StartEvent_OBSOLETE E);

        bool Aborted { get; }

        void IncrementEinzel(int Val);

        void IncrementGesamt(int Val);

        void ResetEinzelProgress();

        void SetEinzelCaption(string Val);

        void SetEinzelMaximum(int Val);

        void SetEinzelMinimum(int Val);
    }
}
