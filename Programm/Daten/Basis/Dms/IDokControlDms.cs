/*
 * Declares the contract for a control that files documents into a document-management folder. Init
 * binds the control to a folder and a parent form, and optionally to a document and a
 * synchronisation structure. ArchiviereNeueDokumente then archives new documents and reports
 * progress through the dialog it receives.
 */
using System.Windows.Forms;
using WaWi.Belege.Interfaces;
using System.Collections.Generic;


namespace Daten.Basis.Dms
{
    public interface IDokControlDms
    {
        IBeleg AktuellerBeleg { get; set; }
        DmsOrdnerEnum DmsOrdner { get; set; }
        int? DatensatzID { get; set;}
        int OrdnerID { get; set; }
        string DatensatzNummer { get; set;}

        void Init(DmsOrdnerEnum DmsOrdner, Form Parent, IBeleg Beleg = null, Dictionary<DmsOrdnerEnum, List<int>> SynchroStruktur = null);
        void ArchiviereNeueDokumente(bool Anzeigen, bool Löschen, DmsOrdnerEnum Ordner, ecoDMS.EcoDmsDokument Ecodok, List<System.Tuple<int, string>> OrdnerDokPfade, bool ERechnung, IProgressDialog ProgressDialog);
        void Dispose();
    }
}
