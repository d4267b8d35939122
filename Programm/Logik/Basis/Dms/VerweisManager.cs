/*
 * Abstract layer over the data-side VerweisManager that adds a document selection dialog for a
 * given client, status and type lookups, and documents.
 */
using Logik.Basis.Dms.ecoDMS;
using Daten.Basis.Dms.ecoDms.DTOs;
using System.Collections.Generic;
using Daten.Basis.Dms.ecoDMS;
using Daten.Basis.Dms;


namespace Logik.Basis.Dms
{
    public abstract class VerweisManager : Daten.Basis.Dms.VerweisManager
    {
        #region Interface
        /// <summary>
        /// This casts the base Instanz. A non-null instance of another type throws
        /// InvalidCastException, and null stays null.
        /// </summary>
        public static new VerweisManager Instanz => (VerweisManager)Daten.Basis.Dms.VerweisManager.Instanz;
        public abstract List<EcoDmsDocument> ShowDmsDokumentAuswahlDialog(EcoDmsClient DMSClient, IReadOnlyDictionary<int, EcoDmsDocumentStatus> Status, IReadOnlyDictionary<int, EcoDmsDocumentType> Dokumenttypen, IEnumerable<EcoDmsDocument> Doks, bool Belegaufruf = true);


        #endregion

        protected VerweisManager()
        {
        }
    }
}
