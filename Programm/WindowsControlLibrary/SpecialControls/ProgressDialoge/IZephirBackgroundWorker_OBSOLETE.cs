using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
    /// <summary>
    /// Alte Hintergrundarbeit mit Fortschrittsanzeige (ersetzt durch <see cref="Daten.IProgressDialog"/>).
    /// </summary>
    public interface IZephirBackgroundWorker_OBSOLETE
    {
        bool Aborted { get; }

        /// <summary>Die Arbeit wurde abgebrochen (im Ergebnis der Hintergrundarbeit).</summary>
        bool Cancel { get; set; }

        object Result { get; set; }

        void HideMe();

        void Increment(int Val);

        void SetMaximum(int Val);

        void SetMinimum(int Val);

        void SetText(string Text);

        void SetValue(int Val);

        void ShowMessageBox(string Text, string Caption, MessageBoxIcon Icon);
    }
}
