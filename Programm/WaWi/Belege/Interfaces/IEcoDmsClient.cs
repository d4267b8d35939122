/*
 * Declares a client for archiving files into DMS folders and linking existing DMS documents to a
 * record. ArchiviereNeueDokumente takes a list of (int, string) file entries, while
 * ArchiviereDokument takes a single entry and returns the resulting DokDokument; both carry the
 * IBeleg, record ID and number, the Dokumente collection and the SynchroStruktur map.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daten;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;
using Daten.Basis.Dms.ecoDms.DTOs;
using Daten.Basis.Dms.ecoDMS.Ordner;
using Daten.Dokumentenverwaltung;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Interfaces
{
    public interface IEcoDmsClient
    {
        void ArchiviereNeueDokumente(IProgressIncrement Progress, bool Anzeigen, bool Löschen, DmsOrdnerEnum Ordner,
            EcoDmsDokument Ecodok, List<System.Tuple<int, string>> DateienMitOrdnerID, IDmsFormularController Controller,
            IBeleg AktuellerBeleg, BelegTyp Belegtyp, int? DatensatzID, string DatensatzNummer,
            ObservableCollection<DokDokument> Dokumente, bool ERechnung, Dictionary<DmsOrdnerEnum, List<int>> SynchroStruktur);

        /// <summary>
        /// DatensatzID is nullable, and HistorieEintrag (false) and Ecodok (null) are optional, so
        /// callers may omit both.
        /// </summary>
        DokDokument ArchiviereDokument(System.Tuple<int, string> DateiMitOrdnerID, EcoDmsOrdner DmsOrdnerZephir,
            EcoDmsOrdnerAPI EcodmsOrdner, EcoDmsDokumentType DokumentTypId, DmsOrdnerEnum DmsOrdner, int? DatensatzID,
            IBeleg AktuellerBeleg, string DatensatzNummer, ObservableCollection<DokDokument> Dokumente, bool ERechnung,
            Dictionary<DmsOrdnerEnum, List<int>> SynchroStruktur, bool HistorieEintrag = false, EcoDmsDokument Ecodok = null);

        /// <summary>
        /// HistorieID defaults to 0; ObjektID is a plain int, unlike the nullable DatensatzID of
        /// the archiving methods.
        /// </summary>
        List<DokDokument> VerknüpfeDoks(bool AnzeigeDialog, List<WindowsControlLibrary.Interfaces.IEcoDmsDokument> Dokumente, int ObjektID,
            DmsOrdnerEnum Ordner, bool OrdnerÜbernahme, int HistorieID = 0);
    }
}
