using Daten;
using WindowsControlLibrary.Benutzerverwaltung;
using WaWi.ImportExport.Kardex;

namespace Dienst
{
    /// <summary>
    /// Abprüfservice
    /// </summary>
    public class KardexServiceTask : ServiceTask
    {
        /// <summary>
        /// die Einrichtung fürs Kardex
        /// </summary>
        private MsSQLEinrichtung einrichtung;

        /// <summary>
        /// Only the first sync after start passes true to KardexAbgleich; every later run passes
        /// false.
        /// </summary>
        private bool ersterDurchlauf = true;

        public KardexServiceTask() : base(Tools.ZephirServiceTyp.KardexService)
        {
        }

        /// <summary>
        /// Prüft ob in der MES-Datenbank Eintägerungen existieren
        /// Wenn ja werden sie versendet
        /// </summary>
        protected override bool Run()
        {
            // Every run reports the sync messages and returns true; failure is never reported
            // through the return value.
            VerweisManager.SendMessage(new KardexAbgleich(ProgressDialogNone.Instanz, User.Current, KardexAbgleichsart.normal, ersterDurchlauf).MeldungenAbgleich.ToString());
            ersterDurchlauf = false;
            return true;
        }

        /// <summary>
        /// Funktion zum setzen des Intervalls
        /// </summary>
        protected override void SetIntervallMinuten()
        {
            // The setup is reread each time the interval is set, so the sync period follows the
            // stored AbgleichZeit, truncated to whole minutes.
            einrichtung = new MsSQLEinrichtung(User.Current);
            IntervallMinuten = (int)einrichtung.AbgleichZeit.TotalMinutes;
        }
    }
}
