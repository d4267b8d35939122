/*
 * Provides a progress display that does nothing. A single shared instance serves as both the
 * dialog and the increment, and it ignores every setter. HasAborted is always false, so loops that
 * check it run to the end.
 */
namespace Daten
{
    /// <summary>
    /// Fortschrittsanzeige, die nichts anzeigt (für Dienste, Konsole und Aufrufe ohne Oberfläche).
    /// </summary>
    public sealed class ProgressDialogNone : IProgressDialog, IProgressIncrement
    {
        public static readonly ProgressDialogNone Instanz = new ProgressDialogNone();

        private ProgressDialogNone() { }

        public bool HasAborted => false;

        /// <summary>
        /// Returns the same instance, so all later calls also do nothing.
        /// </summary>
        public IProgressIncrement UseIndefinit(string Text) => this;

        public IProgressIncrement UseIncrement(int Anzahl, string Einheit, string Text, int Start = 0) => this;

        public void BeginIncrement() { }

        public void BeginIncrement(string Untertext) { }

        public void SetIncrementValue(int Wert, string Untertext) { }

        public void SetText(string Text, bool Untertext = false) { }

        public void Dispose() { }
    }
}
