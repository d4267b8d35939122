using System.Threading.Tasks;
using System.Windows.Forms;
using Daten.Basis.Dms.ecoDMS;
using Daten.Dokumentenverwaltung;
using Logik.Basis.Dms.ecoDMS;

namespace Logik.Basis.Dms
{
    /// <summary>
    /// Lädt ein ecoDMS-Dokument der Auswahldialoge herunter und zeigt es mit dem Standardprogramm an;
    /// Download, temporäre Datei und ihr Aufräumen wie beim <see cref="DmsFormularController"/>.
    /// </summary>
    public class DmsDokumentLoader : DmsFormularController
    {
        public DmsDokumentLoader(EcoDmsClient Client, Form Elter) : base(Client, Elter)
        {
        }

        /// <summary>
        /// Zeigt das Dokument an; ohne Dokument geschieht nichts.
        /// </summary>
        public Task ShowDokument(EcoDmsDocument Dok)
        {
            if (Dok == null)
                return Task.CompletedTask;

            return ZeigeDokument(new DokDokument(Dok));
        }
    }
}
