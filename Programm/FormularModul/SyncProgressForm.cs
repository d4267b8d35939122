using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FormularModul
{
    /// <summary>Worauf <see cref="SyncProgressForm"/> wartet.</summary>
    public enum SyncModus
    {
        /// <summary>bis die Datei Filename fertig geschrieben ist</summary>
        Wait4File = 1,
        /// <summary>bis der PDF-Drucker frei ist (SyncPDF-Mutex)</summary>
        LockMutex = 2,
    }

    /// <summary>
    /// Wartet beim PDF-Export über den PDF-Drucker: mit LockMutex bis der PDF-Drucker frei ist
    /// (SyncPDF-Mutex), mit Wait4File bis die Datei Filename fertig geschrieben ist. Abbrechen beendet mit
    /// Cancel und einem Grund in SyncError.
    /// </summary>
    public class SyncProgressForm : Form
    {
        public SyncModus Modus { get; set; }
        public string Filename { get; set; }
        public string SyncError { get; private set; }

        private readonly Timer timer = new Timer { Interval = 250 };

        public SyncProgressForm()
        {
            Text = "PDF-Erstellung";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(320, 100);
            var hinweis = new Label { Location = new Point(12, 12), AutoSize = true };
            var fortschritt = new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 36), Width = 296 };
            var btAbbrechen = new Button { Text = "Abbrechen", Location = new Point(222, 66) };
            btAbbrechen.Click += (s, e) =>
            {
                SyncError = "Abgebrochen";
                DialogResult = DialogResult.Cancel;
            };
            Controls.AddRange(new Control[] { hinweis, fortschritt, btAbbrechen });
            CancelButton = btAbbrechen;
            Load += (s, e) =>
            {
                hinweis.Text = Modus == SyncModus.LockMutex ? "Warte auf den PDF-Drucker …" : "Warte auf die PDF-Datei …";
                timer.Start();
            };
            timer.Tick += (s, e) =>
            {
                if (Modus == SyncModus.LockMutex ? FormularModul.SyncPDF.SyncPDF.GetMutex() : DateiFertig())
                {
                    timer.Stop();
                    DialogResult = DialogResult.OK;
                }
            };
            FormClosed += (s, e) => timer.Dispose();
        }

        /// <summary>
        /// Die Datei ist fertig, sobald sie besteht, nicht leer ist und exklusiv geöffnet werden kann.
        /// </summary>
        private bool DateiFertig()
        {
            try
            {
                if (!File.Exists(Filename))
                    return false;
                using (var fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.None))
                    return fs.Length > 0;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
