using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Daten.Basis.Dms.ecoDms.DTOs;
using Daten.Basis.Dms.ecoDMS;
using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;

namespace Forms.Basis.Dms
{
    /// <summary>
    /// Die Verweise der Dokumentenverwaltung auf die Oberfläche: ob ecoDMS eingestellt ist, und die Auswahl
    /// vorhandener Dokumente im <see cref="DmsDokumentAuswahlDialog"/>.
    /// </summary>
    public class VerweisManager : Logik.Basis.Dms.VerweisManager
    {
        public override bool EcoDMSEingestellt => DmsManager.EcoDMSEingestellt;

        /// <summary>Die im Dialog gewählten Dokumente; null, wenn er abgebrochen wird.</summary>
        public override List<EcoDmsDocument> ShowDmsDokumentAuswahlDialog(EcoDmsClient DMSClient, IReadOnlyDictionary<int, EcoDmsDocumentStatus> Status,
            IReadOnlyDictionary<int, EcoDmsDocumentType> Dokumenttypen, IEnumerable<EcoDmsDocument> Doks, bool Belegaufruf = true)
        {
            using (var dialog = new DmsDokumentAuswahlDialog(DMSClient, Status, Dokumenttypen, Doks, Belegaufruf))
                return dialog.ShowDialog() == DialogResult.OK ? dialog.AusgewählteDokumente : null;
        }
    }
}
