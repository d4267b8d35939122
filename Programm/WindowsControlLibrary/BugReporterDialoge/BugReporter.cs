using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Daten;
using Tools;

namespace WindowsControlLibrary.BugReporterDialoge
{
    /// <summary>
    /// Ein Bug-Report oder Vorschlag: die Nachricht, die Angaben des Benutzers und die Informationen
    /// über Anwendung und System. Versendet wird er mit <see cref="BugSender"/>.
    /// </summary>
    public class BugReporter
    {
        /// <param name="Typ">Bug, Vorschlag oder Server (Meldung eines Dienstes ohne Oberfläche).</param>
        /// <param name="Nachricht">Die Nachricht, die den Report auslöst (null bei einem Vorschlag).</param>
        public BugReporter(ReportTyp Typ, ZephirMessage Nachricht)
        {
            this.Typ = Typ;
            this.Nachricht = Nachricht;
            Zeitpunkt = DateTime.Now;

            // Der Bildschirm wird beim Entstehen des Reports festgehalten, solange er noch den
            // Zustand des Fehlers zeigt; ein Dienst hat keinen.
            if (Typ != ReportTyp.Server)
                Screenshot = ErstelleScreenshot();
        }

        public ReportTyp Typ { get; }

        public ZephirMessage Nachricht { get; }

        public DateTime Zeitpunkt { get; }

        /// <summary>Die Betreffzeile des Reports.</summary>
        public string KurzBeschreibung { get; set; }

        /// <summary>Die Priorität als angezeigter Text (z. B. "Hoch"); leer ohne Angabe.</summary>
        public string Priority { get; set; }

        /// <summary>Die Beschreibung, die der Benutzer eingegeben hat.</summary>
        public string BenutzerBeschreibung { get; set; }

        /// <summary>Pfad einer Datei, die mitgeschickt wird.</summary>
        public string Dateianhang { get; set; }

        /// <summary>Pfad des Bildschirmfotos (PNG im Temp-Ordner), null wenn keins gemacht werden konnte.</summary>
        public string Screenshot { get; }

        /// <summary>
        /// Der Text des Reports: Art, Beschreibungen, Nachricht (mit Aufrufstapel und Ausnahme) und
        /// die Informationen über Anwendung und System.
        /// </summary>
        public string GetBody()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"Report: {Typ}, {Zeitpunkt:dd.MM.yyyy HH:mm:ss}");
            if (!string.IsNullOrEmpty(Priority))
                sb.AppendLine($"Priorität: {Priority}");
            if (!string.IsNullOrEmpty(KurzBeschreibung))
                sb.AppendLine($"Kurzbeschreibung: {KurzBeschreibung}");
            if (!string.IsNullOrEmpty(BenutzerBeschreibung))
            {
                sb.AppendLine();
                sb.AppendLine("Beschreibung:");
                sb.AppendLine(BenutzerBeschreibung);
            }
            sb.AppendLine();

            // Die Nachricht bringt die Report-Informationen selbst mit, wenn sie ein Fehler ist.
            if (Nachricht != null)
            {
                sb.AppendLine(Nachricht.ToString(false));
                sb.AppendLine();
            }
            sb.Append(Nachricht?.ErrorReportInfo ?? GetReportInfo());

            return sb.ToString();
        }

        /// <summary>
        /// Anwendung, Version, Rechner und System, dazu was der aktuelle <see cref="VerweisManager"/>
        /// über die Anwendung weiß (z. B. die offenen Fenster).
        /// </summary>
        public static string GetReportInfo()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"Anwendung: {CurrentAnwendung.ZephirPaket?.Bezeichnung} {VersionHelper.Format(CurrentAnwendung.Version, true)}");
            sb.AppendLine($"Rechner: {Environment.MachineName}, Windows-Benutzer: {Environment.UserName}");
            sb.AppendLine($"Betriebssystem: {Environment.OSVersion} ({(Environment.Is64BitProcess ? 64 : 32)} Bit), CLR {Environment.Version}");
            sb.AppendLine($"Prozess: {Process.GetCurrentProcess().Id}, Arbeitsspeicher: {Environment.WorkingSet / (1024 * 1024):N0} MB");

            try
            {
                string info = VerweisManager.Instanz?.LadeBugReporterAnwendungsinformationen();
                if (!string.IsNullOrEmpty(info))
                {
                    sb.AppendLine();
                    sb.Append(info);
                }
            }
            catch (Exception ex)
            {
                sb.AppendLine($"Anwendungsinformationen nicht lesbar: {ex.Message}");
            }
            return sb.ToString();
        }

        private static string ErstelleScreenshot()
        {
            try
            {
                Rectangle bereich = SystemInformation.VirtualScreen;
                if (bereich.Width <= 0 || bereich.Height <= 0)
                    return null;

                string pfad = Path.Combine(Path.GetTempPath(), $"Screenshot_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.png");
                using (Bitmap bild = new Bitmap(bereich.Width, bereich.Height))
                {
                    using (Graphics g = Graphics.FromImage(bild))
                        g.CopyFromScreen(bereich.Location, Point.Empty, bereich.Size);
                    bild.Save(pfad, ImageFormat.Png);
                }
                return pfad;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Kein Bildschirmfoto für den Bug-Report: {ex.Message}");
                return null;
            }
        }
    }
}
