/*
 * Translates between ecoDMS identifiers and names and the program's own document kinds. Folders,
 * document types and statuses are fetched from the ecoDMS client on first use and cached in fields
 * for the lifetime of the instance. Lookups then match items by ID or by name, and return null or
 * an empty string when nothing matches.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Daten.Basis.Dms.ecoDMS;
using WindowsControlLibrary.Belege;
using Daten.Basis.Dms.ecoDms.DTOs;
using Daten.Basis.Dms;

namespace Logik.Basis.Dms.ecoDMS
{
    public sealed class EcoDmsIdTranslator
    {
        public IEnumerable<EcoDmsDocumentType> DokumentTypen
        {
            get
            {
                // Fetches the types only once, waiting on the client call through Result. If no
                // client was given, the property returns null.
                if (dokumentTypen == null && ecoDmsClient != null)
                {
                    var task = ecoDmsClient.GetDokumentTypenAsync();
                    dokumentTypen = task.Result;
                }
                return dokumentTypen;
            }
        }

        private readonly EcoDmsClient ecoDmsClient;
        private IEnumerable<EcoDmsFolder> verzeichnisse;
        private IEnumerable<EcoDmsDocumentType> dokumentTypen;
        private IEnumerable<EcoDmsDocumentStatus> dokumentStati;
        private EcoDMSDokumentArtZuordnungen zuordnungen;

        public EcoDmsIdTranslator(EcoDmsClient ECODmsClient )
        {
                ecoDmsClient = ECODmsClient;
        }

        /// <summary>
        /// Finds the mapping for the folder and receipt type, then returns the ecoDMS type with the
        /// same name, or null if none matches. Even though the method is async, it contains no
        /// await, so it runs synchronously.
        /// </summary>
        public async Task<EcoDmsDocumentType> ÜbersetzeZuEcoDmsDokumentArt(DmsOrdnerDatenbank Ordner, BelegTyp BelegTyp)
        {
            if (zuordnungen == null)
            {
                // The mapping object is created once per translator and reused by later calls.
                zuordnungen = new EcoDMSDokumentArtZuordnungen();
                EcoDMSDokumentArtZuordnungen.DokumentArtenZuordnungenLaden();
            }

            var zuordnung = zuordnungen.LadeZuordnung(WindowsControlLibrary.Base.EnumWrapper.GetByID<DmsOrdnerEnum>(Ordner.DMSOrdner.ID), BelegTyp);

            //dokumentarten können beim dms anders benannt werden.
            //also diese anhand der Bezeichnung wiederfinden
            foreach (var dokArt in DokumentTypen)
            {
                // Both names are lowercased before comparing, so "Rechnung" matches "RECHNUNG".
                if (dokArt.Name.ToLower() == zuordnung.Dokumentart.Bezeichnung.ToLower())
                {
                    //die id der zephirarten mit der dms dokumentart assoziieren
                    dokArt.DokArtIDZephir = zuordnung.Dokumentart.ID;
                    // The first matching type is returned, carrying the mapped ID.
                    return dokArt;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches the exact, case-sensitive name against the shared list and returns null if there
        /// is no match.
        /// </summary>
        public async Task<EcoDmsDokumentArt> ÜbersetzeZuZephirDokumentArt(string EcosDmsDokArtBez)
        {
            EcoDmsDokumentArt eda = null;

            foreach (var item in EcoDmsDokumentArten.DokumentArten)
            {
                if (item.Bezeichnung == EcosDmsDokArtBez)
                {
                    eda = item;
                    break;
                }
            }

            return eda;
        }

        public async Task<string> ÜbersetzeOrderzuNamen(string EcoDmsVerzeichnisId)
        {
            //lade die verzeichnisse
            if (verzeichnisse == null)
            {
                var temp = await ecoDmsClient.GetOrdnerAsync();
                verzeichnisse = temp;
            }

            //suche die id
            var verz = verzeichnisse.SingleOrDefault(o => o.ID == EcoDmsVerzeichnisId);

            if (verz == null)
            {
                // An unknown folder ID yields an empty string, not null.
                return string.Empty;
            }

            return verz.Name;
        }

        public async Task<string> ÜbersetzeStatusIdZuName(int StatusId)
        {
            if (dokumentStati == null)
            {
                var temp = await ecoDmsClient.GetDokumentStatiAsync();
                dokumentStati = temp;
            }

            // As with folders, a duplicate status ID throws, and an unknown one falls through to
            // the empty string.
            var status = dokumentStati.SingleOrDefault(s => s.ID == StatusId);

            if (status != null)
            {
                return status.Name;
            }

            return string.Empty;
        }
    }
}
