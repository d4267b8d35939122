/*
 * Blocking versions of the client's async ecoDMS calls. Each one starts the async method on a
 * thread-pool thread with Task.Run and then waits for its result. A continuation therefore never
 * needs the caller's blocked synchronization context.
 */
using Daten.Basis.Dms.ecoDms.DTOs;
using Daten.Basis.Dms.ecoDMS.DTOs;
using System.Threading.Tasks;

namespace Logik.Basis.Dms.ecoDMS
{
    /// <summary>
    /// Synchrone Aufrufe für die Aufrufer, die nicht warten können (Mandanteneinrichtung, E-Mail, Dokumentdialog):
    /// jeder läuft auf einem Pool-Thread, damit der UI-Thread nicht in seinem eigenen Kontext hängen bleibt.
    /// </summary>
    public partial class EcoDmsClient
    {
        /// <summary>
        /// Shared helper for every call that returns a value. GetAwaiter().GetResult() rethrows the
        /// original exception instead of wrapping it in an AggregateException.
        /// </summary>
        private static T Warte<T>(System.Func<Task<T>> Aufruf) => Task.Run(Aufruf).GetAwaiter().GetResult();

        /// <summary>
        /// This call returns no value, so it uses Task.Run directly instead of Warte.
        /// </summary>
        public void TesteVerbindung() => Task.Run(TesteVerbindungAsync).GetAwaiter().GetResult();
        public string[] GetLizenzInfos() => Warte(GetLizenzInfosAsync);
        public EcoDmsVersion GetServerVersion() => Warte(GetServerVersionAsync);
        public EcoDmsStatistics GetStatistiken() => Warte(GetStatistikenAsync);
        /// <summary>
        /// AsTask turns the value returned by these methods into the Task&lt;T&gt; that Warte
        /// expects.
        /// </summary>
        public EcoDmsDocumentStatus[] GetDokumentStati() => Warte(() => GetDokumentStatiAsync().AsTask());
        public EcoDmsDocumentType[] GetDokumentTypen() => Warte(() => GetDokumentTypenAsync().AsTask());
        public EcoDmsClassificationDetails[] GetDetailierteKlassifizierteAttribute() => Warte(() => GetDetailierteKlassifizierteAttributeAsync().AsTask());
        public EcoDmsDocumentInfo GetDokumentInfo(int DokID, int KlassifizierungsID) => Warte(() => GetDokumentInfoAsync(DokID, KlassifizierungsID));
        public (string Dateiname, byte[] DateiBytes) DownloadDokumentMitDateinamen(int DokID) => Warte(() => DownloadDokumentMitDateinamenAsync(DokID));
        public bool LöscheDokument(int DokID, int KlassifizierungsdokumentID) => Warte(() => LöscheDokumentAsync(DokID, KlassifizierungsdokumentID));
    }
}
