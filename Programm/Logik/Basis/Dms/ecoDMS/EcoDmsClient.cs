/*
 * Wraps the DMS server's REST API in a client derived from DmsBaseClient. The constructor sets
 * HTTP Basic credentials once, and the methods send requests by relative path for folders,
 * document types, statuses, roles, documents, thumbnails and links. Lookups that rarely change are
 * kept in the inherited anfrageCache under string keys until AnfrageCacheNeustarten or
 * ErzeugeGgfDMSOrdner clears it. ErzeugeGgfDMSstruktur runs the private ErzeugeGgf… steps in a
 * fixed order to match local folder, type, status and assignment records to the server and to
 * create missing server folders, then prepares the temp directory. Upload, search, delete and link
 * methods combine server calls with local EcoDmsDocument and DokDokument records, several of them
 * waiting synchronously on async calls and retrying after cache resets.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDms.DTOs;
using Daten.Basis.Dms.ecoDMS;
using Daten.Basis.DMS.ecoDMS;
using Daten.Basis.Dms.ecoDMS.DTOs;
using Daten.Dokumentenverwaltung;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Logik.Basis.Dms.ecoDMS
{
    public partial class EcoDmsClient : DmsBaseClient
    {
        public int ZephirstatusID;
        /// <summary>
        /// ErzeugeGgfDMSOrdner looks for the top-level folder among the server's folders by this
        /// exact, case-sensitive name, and uses the same name when it has to create that folder.
        /// </summary>
        protected const string DMS_HAUPTORDNER_NAME = "ZEPHIR Avenue";
        /// <summary>
        /// The constructor sets this to a fixed subfolder of the user's temp directory.
        /// LeereTempVerzeichnisOrdner creates it when it is absent and otherwise deletes the files
        /// directly inside it.
        /// </summary>
        public string TempVerzeichnispfad;
        /// <summary>
        /// In this class only RollenZuweisen fills this list, and it only appends.
        /// AnfrageCacheNeustarten calls RollenZuweisen each time, so a role can appear more than
        /// once; EnthältRolle tolerates that because it only looks for any match.
        /// </summary>
        private List<string> customrollen = new List<string>();

        /// <summary>
        /// Returns the list itself, not a copy, so a caller that changes it changes what
        /// EnthältRolle checks.
        /// </summary>
        public List<string> Customrollen
        {
            get
            {
                return customrollen;
            }
        }

        /// <summary>
        /// Passes a null file system on to the four-argument constructor, which does all the setup,
        /// including the authentication header.
        /// </summary>
        public EcoDmsClient(HttpClient Client, String Username, String Passwort)
            : this(Client, null, Username, Passwort)
        {
        }

        public EcoDmsClient(HttpClient Client, System.IO.Abstractions.IFileSystem DateiSystem, String Username, String Passwort)
            : base(Client, DateiSystem)
        {
            // User name and password are joined with a colon, encoded as UTF-8 and then as Base64,
            // as the HTTP Basic scheme expects. For example, user "user" with password "pw" gives
            // "user:pw" and the header value "dXNlcjpwdw==". A colon inside the user name could
            // not be told apart from the separator.
            string Basis64LoginString = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Username + ":" + Passwort));
            // The header is set on httpClient's default headers, so every later request sent
            // through that instance carries these credentials.
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Basis64LoginString);
            TempVerzeichnispfad = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ZephirAnzeigeDMS");
        }

        /// <summary>
        /// Diese Methode Cacht alle benötigten Anfragen der Klassen DmsOrdnerListe und EcoDmsOrdnerlisteStruktur.
        /// </summary>
        public async Task AnfrageCacheNeustarten()
        {
            // Clearing everything first makes each following Get… call miss the cache and fetch
            // from the server, which refills userRoles, types, status and folders. Entries such as
            // classifyAttributes and folderRoles/… are only removed here; they are fetched again
            // on their next use.
            anfrageCache.ClearAll();
            await RollenZuweisen();
            await GetDokumentTypenAsync();
            await GetDokumentStatiAsync();
            await GetOrdnerAsync();
        }

        public async Task BearbeiteOrdnerAsync(EcoDmsFolder Ordner)
        {
            // The reply text from PostObjektAlsJsonAsync is discarded and the cached folder list
            // is not cleared. GetOrdnerAsync therefore keeps returning the earlier folder data
            // until the cache is reset.
            await PostObjektAlsJsonAsync("editFolder", Ordner);
        }

        public async Task<byte[]> DownloadDokumentAsync(DmsDocumentIdentifier<int> DokId)
        {
            // Only the document ID goes into the path. The whole file comes back as one byte array
            // without a file name; DownloadDokumentMitDateinamenAsync uses the same path when the
            // name is also needed.
            return await GetBytesAsync($"document/{DokId.ID}");
        }

        /// <summary>
        /// Die DokID des Dokuments in ecoDMS, das heruntergeladen werden soll.
        /// </summary>
        /// <param name="DokID">Die DokID in ecoDMS des Dokuments, das heruntergeladen werden soll.</param>
        public async Task<(string Dateiname, byte[] DateiBytes)> DownloadDokumentMitDateinamenAsync(int DokID)
        {

            string dateiname;
            // Get returns the raw response instead of a DTO, so the file name can be read from its
            // headers as well as the body.
            var response = await Get($"document/{DokID}");
            AntwortAuswerten(response);

            // The typed ContentDisposition property is used when the header could be parsed.
            // Otherwise the raw header value is searched by hand.
            if (response.Content.Headers.ContentDisposition != null)
            {
                dateiname = response.Content.Headers.ContentDisposition.FileName;
            }
            else
            {
                response.Content.Headers.TryGetValues("Content-Disposition", out var Headers);
                dateiname = Headers.FirstOrDefault();
                // Worked example: for the raw value "attachment; filename=Bericht.pdf",
                // LastIndexOf finds "filename=" at 12. The substring starts at 21 and has length
                // 32 - 12 - 9 = 11, giving "Bericht.pdf". If "filename=" is absent, the whole
                // header value is kept as the name.
                int indexFilename = dateiname.LastIndexOf("filename=");
                if (indexFilename != -1)
                {
                    dateiname = dateiname.Substring(indexFilename + 9, dateiname.Length - indexFilename - 9);
                }
            }

            // The complete body is buffered in memory and returned together with the parsed name.
            byte[] datei = await response.Content.ReadAsByteArrayAsync();
            return (dateiname, datei);

        }

        public async Task<(string Dateiname, byte[] DateiBytes)> DownloadDokumentMitVersionUndDateinamenAsync(int DokID, string Version)
        {
            string Dateiname;
            // The version string is inserted into the path unchanged, without URL escaping.
            var response = await Get($"document/{DokID}/version/{Version}");
            AntwortAuswerten(response);

            if (response.Content.Headers.ContentDisposition != null)
            {
                Dateiname = response.Content.Headers.ContentDisposition.FileName;
            }
            else
            {
                // This fallback works on the text of all content headers. It takes everything from
                // 9 characters after the first "filename" up to the first "Content-Type", then
                // trims CR and LF from both ends. For example, "Content-Disposition: attachment;
                // filename=a.pdf\r\nContent-Type: application/pdf" yields "a.pdf". The slice is
                // right only when Content-Type follows Content-Disposition in this text.
                var rueckgabeHeader = response.Content.Headers.ToString();
                int indexDateiname = rueckgabeHeader.IndexOf("filename") + 9;
                int indexContentType = rueckgabeHeader.IndexOf("Content-Type");
                Dateiname = rueckgabeHeader.Substring(indexDateiname, indexContentType - indexDateiname);
                Dateiname = Dateiname.Trim("\r\n".ToCharArray());
            }

            byte[] datei = await response.Content.ReadAsByteArrayAsync();
            return (Dateiname, datei);
        }

        public async Task<byte[]> DownloadVersioniertesDokumentAsync(int DokId, String Version)
        {
            // Sends the same request as DownloadDokumentMitVersionUndDateinamenAsync but returns
            // only the bytes and does not look at the headers.
            return await GetBytesAsync($"document/{DokId}/version/{Version}");
        }

        /// <summary>
        /// Returns true when at least one entry of Rollen equals a role in Customrollen; the
        /// comparison is ordinal and case-sensitive. Null or empty input gives false. The break
        /// only leaves the inner loop, so the outer loop goes on, but it can never set the result
        /// back to false. Example: Rollen {"a","b"} with Customrollen {"b"} yields true.
        /// </summary>
        public bool EnthältRolle(string[] Rollen)
        {
            bool EnthältRolle = false;
            if (Rollen != null && Rollen.Length > 0)
            {
                foreach (string rolle in Rollen)
                {
                    foreach (var customRolle in Customrollen)
                    {
                        if (customRolle == rolle)
                        {
                            EnthältRolle = true;
                            break;
                        }
                    }
                }
            }

            return EnthältRolle;
        }

        /// <summary>
        /// Diese Methode erstellt einen Ordner in ecoDMS. Wenn keine ParentID übergeben wird, wird ein Hauptordner erstellt, sonst wird ein Unterordner erstellt.
        /// </summary>
        /// <returns>Eine Instanz der Klasse 'EcoDmsFolder'</returns>
        public async Task<EcoDmsFolder> ErstelleOrdnerAsync(string Bezeichnung, string Schlüssel, string ParentID = "", params string[] Schlagworte)
        {
            // A null or empty ParentID marks the folder as top-level, and that flag picks the
            // endpoint further down.
            var neuerOrdner = new EcoDmsFolder()
            {
                Name = Bezeichnung,
                ExternerSchlüssel = Schlüssel,
                IstHauptOrdner = string.IsNullOrEmpty(ParentID),
                Schlagworte = new List<string>()
            };

            // The folder name is always the first keyword, followed by the extra Schlagworte in
            // the order given. ErzeugeGgfDMSOrdner, for instance, passes two extra keywords for
            // the top-level folder.
            neuerOrdner.Schlagworte.Add(Bezeichnung);
            neuerOrdner.Schlagworte.AddRange(Schlagworte);

            if (neuerOrdner.IstHauptOrdner)
            {
                // The server's reply text is stored as the folder ID, so the returned object
                // carries the ID the server assigned. The cached folder list is left unchanged.
                neuerOrdner.ID = await PostObjektAlsJsonAsync("createFolder", neuerOrdner);
            }
            else
            {
                // ParentID is appended to the path unescaped, and the new folder is created
                // beneath that parent.
                neuerOrdner.ID = await PostObjektAlsJsonAsync("createFolder/parent/" + ParentID, neuerOrdner);
            }

            return neuerOrdner;
        }

        /// <summary>
        /// Wenn die DMS-Dokumentarten nicht existieren, werden sie generiert.
        /// Existieren sie teilweise, werden die fehlenden generiert und die überflüssigen gelöscht.    
        /// </summary>    
        private async Task ErzeugeGgfDMSDokArten()
        {
            // Compares the server's document types with the local
            // EcoDmsDokumentArten.DokumentArten by exact name (Name against Bezeichnung). Server
            // types that have no local counterpart get local entries, but only after the user
            // answers Yes. Local entries whose name no server type has are deleted. Any exception,
            // including the abort, is rethrown wrapped with a translated prefix, with the original
            // as InnerException.
            try
            {
                var machteBenötigte = true;
                var machteZusätzliche = false;

                //generiere GgF Dokumentarten im DMS
                var dmsDokumentarten = await DmsManager.Instanz.GetClient<EcoDmsClient>().GetDokumentTypenAsync();
                // When the server returns no type list, the method leaves the local entries
                // untouched.
                if (dmsDokumentarten == null)
                {
                    return;
                }

                // machteBenötigte stays true only when every server type has a local entry with
                // the same name. The first server type without one sets it to false and stops the
                // scan.
                foreach (var ecoDmsDokumentArt in dmsDokumentarten)
                {
                    var enthalten = false;
                    foreach (var zephirDokumentArt in EcoDmsDokumentArten.DokumentArten)
                    {
                        if (ecoDmsDokumentArt.Name == zephirDokumentArt.Bezeichnung)
                        {
                            enthalten = true;
                            break;
                        }
                    }
                    if (!enthalten)
                    {
                        machteBenötigte = false;
                        break;
                    }
                }
                if (!machteBenötigte)
                {
                    var ergebnis = Daten.VerweisManager.SendMessage(Sprachtools.Translate("Die ecoDMS-Dokumentarten für ZEPHIR konnten nicht gefunden werden. Sollen sie jetzt generiert werden?"), null, MessageType.Question, MessageOptions.YesNo);
                    if (ergebnis != MessageOption.Yes)
                    {
                        // Any answer other than Yes aborts. The catch below wraps this, so the
                        // caller sees the translated prefix followed by "Vorgang abgebrochen".
                        throw new Exception("Vorgang abgebrochen");
                    }
                    // A second pass over the same server list gives each type still lacking a
                    // local match a local entry named after it.
                    foreach (var ecoDmsDokumentArt in dmsDokumentarten)
                    {
                        var enthalten = false;
                        foreach (var zephirDokumentArt in EcoDmsDokumentArten.DokumentArten)
                        {
                            if (ecoDmsDokumentArt.Name == zephirDokumentArt.Bezeichnung)
                            {
                                enthalten = true;
                                break;
                            }
                        }
                        if (!enthalten)
                        {
                            EcoDmsDokumentArten.DokumentArtAnlegen(ecoDmsDokumentArt.Name);
                        }
                    }
                }

                //lösche überflüssige GgF Dokumentarten im DMS
                foreach (var zephirDokumentArt in EcoDmsDokumentArten.DokumentArten)
                {
                    var enthalten = false;
                    foreach (var ecoDmsDokumentArt in dmsDokumentarten)
                    {
                        if (ecoDmsDokumentArt.Name == zephirDokumentArt.Bezeichnung)
                        {
                            enthalten = true;
                            break;
                        }
                    }
                    // The name comparison is case-sensitive, so a local entry that differs from a
                    // server type only in case is also deleted.
                    if (!enthalten)
                    {
                        machteZusätzliche = true;
                        zephirDokumentArt.Delete();
                    }
                }

                if (machteZusätzliche)
                {
                    EcoDmsDokumentArten.DokumentArten.Clear();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Sprachtools.Translate("Fehler bei der Generierung der DMS-Dokumentarten.") + " " + ex.Message, ex);
            }
        }

        private async Task ErzeugeGgfDMSDokArtZuordnungen()
        {
            try
            {
                // The loop below scans this instance's DokuArtZuordnungsListe and adds each newly
                // saved assignment to it.
                var dokumentartenZuordnungen = new EcoDMSDokumentArtZuordnungen();
                EcoDMSDokumentArtZuordnungen.DokumentArtenZuordnungenLaden();

                //ordne allen Ordnern Dokartzuordnungen zu
                foreach (var dokumentenOrdner in DmsOrdnerListe.Dmsordnerliste)
                {
                    // A folder counts as covered when some assignment's DmsOrdner.ID equals its
                    // ZephirordnerID. The VertragVerkaufID test sits inside the inner loop, so it
                    // only exempts that folder when the list holds at least one assignment.
                    var enthaltenIn = false;
                    foreach (var dokumentartzuordnung in dokumentartenZuordnungen.DokuArtZuordnungsListe)
                    {
                        if (dokumentartzuordnung.DmsOrdner.ID == dokumentenOrdner.ZephirordnerID || dokumentenOrdner.ZephirordnerID == EcoDMSDokumentArtZuordnung.VertragVerkaufID)
                        {
                            enthaltenIn = true;
                            break;
                        }
                    }

                    if (!enthaltenIn)
                    {
                        // A folder without an assignment gets one with the standard document type.
                        // DmsOrdner is resolved from the folder's DMSOrdner.ID and DokPfadID is
                        // set to ZephirordnerID. The assignment is saved at once and added to the
                        // list the inner loop scans for later folders.
                        var neuDokZu = new EcoDMSDokumentArtZuordnung(true);
                        neuDokZu.DmsOrdner = EnumWrapper.GetByID<DmsOrdnerEnum>(dokumentenOrdner.DMSOrdner.ID);
                        neuDokZu.Dokumentart = EcoDmsDokumentArten.StandarddokumentArt;
                        neuDokZu.DokPfadID = dokumentenOrdner.ZephirordnerID;
                        neuDokZu.Save();
                        dokumentartenZuordnungen.DokuArtZuordnungsListe.Add(neuDokZu);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Sprachtools.Translate("Fehler bei der Generierung der Dokumentartzuordnungen.") + " " + ex.Message, ex);
            }

        }

        /// <summary>
        /// Wenn die DMS-Dokumentstati in ecoDMS nicht existieren, werden sie generiert.
        /// Existieren sie teilweise, werden die fehlenden generiert und die überflüssigen gelöscht.    
        /// </summary>    
        private async Task ErzeugeGgfDMSDokStati()
        {
            // Does the same matching as ErzeugeGgfDMSDokArten for statuses. Server statuses are
            // compared with EcoDmsStati.DokumentStati by name. After a Yes answer, missing local
            // entries are created with the server's name and ID. Local entries whose name is
            // absent on the server are deleted.
            try
            {
                var machteBenötigte = true;
                var machteZusätzliche = false;

                //generiere GgF Dokumentstati im DMS
                var dmsDokumentstati = await DmsManager.Instanz.GetClient<EcoDmsClient>().GetDokumentStatiAsync();
                if (dmsDokumentstati == null)
                {
                    return;
                }

                foreach (var ecoDmsDokumentStatus in dmsDokumentstati)
                {
                    var enthalten = false;
                    foreach (var zephirDokumentStatus in EcoDmsStati.DokumentStati)
                    {
                        if (ecoDmsDokumentStatus.Name == zephirDokumentStatus.Bezeichnung)
                        {
                            enthalten = true;
                            break;
                        }
                    }
                    if (!enthalten)
                    {
                        machteBenötigte = false;
                        break;
                    }
                }
                if (!machteBenötigte)
                {
                    var ergebnis = Daten.VerweisManager.SendMessage(Sprachtools.Translate("Die ecoDMS-Dokumentstati für ZEPHIR konnten nicht gefunden werden. Sollen sie jetzt generiert werden?"), null, MessageType.Question, MessageOptions.YesNo);
                    if (ergebnis != MessageOption.Yes)
                    {
                        throw new Exception("Vorgang abgebrochen");
                    }

                    foreach (var ecoDmsDokumentStatus in dmsDokumentstati)
                    {
                        var enthalten = false;
                        foreach (var zephirDokumentStatus in EcoDmsStati.DokumentStati)
                        {
                            if (ecoDmsDokumentStatus.Name == zephirDokumentStatus.Bezeichnung)
                            {
                                enthalten = true;
                                break;
                            }
                        }
                        if (!enthalten)
                        {
                            // Unlike a document type, each new local status also receives the
                            // server's status ID.
                            EcoDmsStati.DokumentStatusAnlegen(ecoDmsDokumentStatus.Name, ecoDmsDokumentStatus.ID);
                        }
                    }
                }

                //lösche überflüssige GgF Dokumentstati im DMS
                foreach (var zephirDokumentStatus in EcoDmsStati.DokumentStati)
                {
                    var enthalten = false;
                    foreach (var ecoDmsDokumentStatus in dmsDokumentstati)
                    {
                        if (ecoDmsDokumentStatus.Name == zephirDokumentStatus.Bezeichnung)
                        {
                            enthalten = true;
                            break;
                        }
                    }
                    if (!enthalten)
                    {
                        machteZusätzliche = true;
                        zephirDokumentStatus.Delete();
                    }
                }

                if (machteZusätzliche)
                {
                    EcoDmsDokumentArten.DokumentArten.Clear();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Sprachtools.Translate("Fehler bei der Generierung der DMS-Dokumentstati.") + " " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Wenn der DMS-Hauptordner nicht existiert, wird er generiert.
        /// </summary>
        private async Task ErzeugeGgfDMSOrdner()
        {
            // Makes sure three levels exist on the server: the top-level folder named
            // DMS_HAUPTORDNER_NAME, a folder for the current client database beneath it, and one
            // subfolder per entry of DmsOrdnerListe.Dmsordnerliste beneath that. Only what is
            // missing is created. The client folder's ID is recorded in
            // DmsKonfig.DmsMandantOrdnerKey, and each subfolder's ID and key go into the local
            // folder records.
            try
            {
                // Uses the cached folder list when there is one. This list is not refreshed while
                // folders are created below.
                var bestehendeOrdner = await GetOrdnerAsync();

                var existiertHauptordner = false;
                // A null folder list ends the method without creating anything.
                if (bestehendeOrdner == null)
                {
                    return;
                }
                var hauptOrdner = bestehendeOrdner.Where(w => w.Name == DMS_HAUPTORDNER_NAME).FirstOrDefault();
                if (hauptOrdner != null)
                {
                    existiertHauptordner = true;
                }

                //prüfe, ob Mandantenordner mit der ID aus der Datenbank auch noch in der DMS-Ordnerliste enthalten ist.
                EcoDmsFolder mandantOrdner = null;
                var existiertMandantenordner = false;
                // Supplies the current database's Datenbank and Bezeichnung values, which are used
                // to find or name the client folder.
                var mandantEintrag = new SyneLin.MandantenEintrag(DbConnection.Current, false);
                if (string.IsNullOrEmpty(DmsManager.Instanz.DmsKonfig.DmsMandantOrdnerKey))
                {
                    // Without a stored key, the client folder is searched by key or name. Only the
                    // first comparison lowercases both sides; the other three lowercase only the
                    // folder side, so they match only when Datenbank or Bezeichnung is already
                    // lowercase. SingleOrDefault throws if more than one folder matches, and that
                    // exception ends up in the wrapping catch.
                    mandantOrdner = bestehendeOrdner.SingleOrDefault(o => o.ExternerSchlüssel.ToLower() == (mandantEintrag.Datenbank ?? "").ToLower() || o.Name.ToLower() == (mandantEintrag.Datenbank ?? "") || o.ExternerSchlüssel.ToLower() == (mandantEintrag.Bezeichnung ?? "") || o.Name.ToLower() == (mandantEintrag.Bezeichnung ?? ""));
                    if (mandantOrdner != null)
                    {
                        existiertMandantenordner = true;
                        // The found ID is stored and saved at once, so later runs can look the
                        // folder up by ID.
                        DmsManager.Instanz.DmsKonfig.DmsMandantOrdnerKey = mandantOrdner.ID;
                        DmsManager.Instanz.DmsKonfig.Speichern(true, true);
                    }
                }
                else
                {
                    // With a stored key, the folder is first looked up by exact ID. If the server
                    // no longer has that ID, the same name search as above runs and overwrites the
                    // stored key.
                    mandantOrdner = bestehendeOrdner.SingleOrDefault(o => o.ID == DmsManager.Instanz.DmsKonfig.DmsMandantOrdnerKey);
                    if (mandantOrdner == null)
                    {
                        mandantOrdner = bestehendeOrdner.SingleOrDefault(o => o.ExternerSchlüssel.ToLower() == (mandantEintrag.Datenbank ?? "").ToLower() || o.Name.ToLower() == (mandantEintrag.Datenbank ?? "") || o.ExternerSchlüssel.ToLower() == (mandantEintrag.Bezeichnung ?? "") || o.Name.ToLower() == (mandantEintrag.Bezeichnung ?? ""));
                        if (mandantOrdner != null)
                        {
                            existiertMandantenordner = true;
                            DmsManager.Instanz.DmsKonfig.DmsMandantOrdnerKey = mandantOrdner.ID;
                            DmsManager.Instanz.DmsKonfig.Speichern(true, true);
                        }
                    }
                }

                // When the stored ID matched directly, neither branch above set the flag. This
                // step covers that case, so the flag is true whenever a client folder was found.
                if (!existiertMandantenordner && mandantOrdner != null)
                {
                    existiertMandantenordner = true;
                }

                // The subfolders can only count as complete when the client folder exists.
                var existierenUnterordnerKomplett = existiertMandantenordner;
                //überprüfe ob alle Unterordner der Mandantenordner existieren
                if (existiertMandantenordner)
                {
                    existierenUnterordnerKomplett = !DmsOrdnerListe.FehltZuordnung;
                    if (existierenUnterordnerKomplett)
                    {
                        foreach (var ordnerdb in DmsOrdnerListe.Dmsordnerliste)
                        {
                            // Besides the FehltZuordnung flag, each local folder's EcoOrdnerID
                            // must equal the ID of a server folder whose ID begins with the client
                            // folder's ID. A null EcoOrdnerID is compared as an empty string.
                            if (bestehendeOrdner.Where(o => o.ID.StartsWith(DmsManager.Instanz.DmsKonfig.DmsMandantOrdnerKey) && o.ID == (ordnerdb.EcoOrdnerID ?? "")).FirstOrDefault() == null)
                            {
                                existierenUnterordnerKomplett = false;
                                break;
                            }
                        }
                    }
                }

                // When all three levels are in place, nothing is created and the cache is left as
                // it is.
                if (existiertHauptordner && existiertMandantenordner && existierenUnterordnerKomplett)
                {
                    return;
                }

                if (!existiertHauptordner)
                {
                    // The top-level folder is created without a parent, with the key "ZA" and two
                    // extra keywords.
                    hauptOrdner = await ErstelleOrdnerAsync(DMS_HAUPTORDNER_NAME, "ZA", string.Empty, "ZEPHIR", "Avenue");
                }
                if (mandantEintrag == null)
                {
                    throw new Exception("Der Mandantenname konnte nicht lokalisiert werden. Bitte stellen Sie sicher, dass Sie Zugriff auf die Tabelle 'mandanten' haben.");
                }

                if (!existiertMandantenordner)
                {
                    // The client folder is named after Bezeichnung, keyed by Datenbank (empty when
                    // null) and placed below the top-level folder. Its new ID replaces the stored
                    // key.
                    mandantOrdner = await ErstelleOrdnerAsync(mandantEintrag.Bezeichnung, mandantEintrag.Datenbank ?? "", hauptOrdner.ID, mandantEintrag.Datenbank);
                    DmsManager.Instanz.DmsKonfig.DmsMandantOrdnerKey = mandantOrdner.ID;
                    DmsManager.Instanz.DmsKonfig.Speichern(true, true);
                }

                if (!existierenUnterordnerKomplett)
                {
                    //Unterordner
                    foreach (var ordnerdb in DmsOrdnerListe.Dmsordnerliste)
                    {
                        // Subfolders are matched below the client folder by ID prefix and by key
                        // or name, with both sides lowercased. A client folder created just above
                        // has an ID that is not in the list fetched earlier, so in that case every
                        // subfolder is created anew.
                        var dmsordner = bestehendeOrdner.Where(o => o.ID.StartsWith(DmsManager.Instanz.DmsKonfig.DmsMandantOrdnerKey) && (o.ExternerSchlüssel.ToLower() == (ordnerdb.Bezeichnung.ToLower() ?? "") || o.Name.ToLower() == (ordnerdb.Bezeichnung.ToLower() ?? ""))).FirstOrDefault();
                        if (dmsordner == null)
                        {
                            // A new subfolder gets the key Datenbank + "_" + Bezeichnung. For
                            // Datenbank "firma1" and Bezeichnung "Rechnungen" the key is
                            // "firma1_Rechnungen".
                            dmsordner = await ErstelleOrdnerAsync(ordnerdb.Bezeichnung, mandantEintrag.Datenbank + "_" + ordnerdb.Bezeichnung, mandantOrdner.ID);
                        }

                        // The local record is saved only when its stored server ID differs; both
                        // the server's key and its ID are then copied into it.
                        if (ordnerdb.EcoOrdnerID != dmsordner.ID)
                        {
                            ordnerdb.Schlüssel = dmsordner.ExternerSchlüssel;
                            ordnerdb.EcoOrdnerID = dmsordner.ID;
                            ordnerdb.Save();
                        }
                    }
                }

                // Clearing the cache makes the next GetOrdnerAsync call fetch a folder list that
                // includes the folders just created.
                anfrageCache.ClearAll();
            }
            catch (Exception ex)
            {
                throw new Exception(Sprachtools.Translate("Fehler bei der Generierung der DMS-Ordner.") + " " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Wenn die benötigte DMS-Struktur in ecoDMS nicht existiert, wird sie erzeugt.
        /// Bei Fehlern wird eine Exception geworfen, in der die Fehlermeldung steht.    
        /// </summary>    
        public async Task ErzeugeGgfDMSstruktur()
        {
            // The order matters. The local folder list is completed first because both the folder
            // step and the assignment step walk DmsOrdnerListe.Dmsordnerliste. Each step wraps its
            // own failure in an exception, so an error stops all later steps. Only a failure to
            // empty the temp directory is reported by message instead of thrown.
            await ErzeugeGgfZephirOrdner();
            await ErzeugeGgfDMSDokArten();
            await ErzeugeGgfDMSDokStati();
            await ErzeugeGgfDMSOrdner();
            await ErzeugeGgfDMSDokArtZuordnungen();
            await LeereTempVerzeichnisOrdner();
        }

        /// <summary>
        /// Wenn die Zephirordner nicht existieren, werden sie generiert.
        /// </summary>    
        private async Task ErzeugeGgfZephirOrdner()
        {
            try
            {
                // Checks that the local folder list has an entry for every DmsOrdner value,
                // matching ZephirordnerID against the value's ID. If any is missing, an entry is
                // created for each missing value from its DmsOrdnerName and ID, and the in-memory
                // Dmsordnerliste is cleared afterwards.
                var machteBenötigte = true;
                foreach (var dmsOrdner in EnumWrapper.GetValues<DmsOrdner>())
                {
                    var enthalten = false;
                    foreach (var zephirOrdnerErsatz in DmsOrdnerListe.Dmsordnerliste)
                    {
                        if (zephirOrdnerErsatz.ZephirordnerID == dmsOrdner.ID)
                        {
                            enthalten = true;
                            break;
                        }
                    }
                    if (!enthalten)
                    {
                        machteBenötigte = false;
                        break;
                    }
                }

                if (!machteBenötigte)
                {
                    foreach (var dmsOrdner in EnumWrapper.GetValues<DmsOrdner>())
                    {
                        var enthalten = false;
                        foreach (var zephirOrdnerErsatz in DmsOrdnerListe.Dmsordnerliste)
                        {
                            if (zephirOrdnerErsatz.ZephirordnerID == dmsOrdner.ID)
                            {
                                enthalten = true;
                                break;
                            }
                        }
                        if (!enthalten)
                        {
                            DmsOrdnerListe.DmsordnerlisteAnlegen(dmsOrdner.DmsOrdnerName, dmsOrdner.ID);
                        }
                    }

                    DmsOrdnerListe.Dmsordnerliste.Clear();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Sprachtools.Translate("Fehler bei der Generierung der Zephirordner.") + " " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Fetches the archives endpoint as a string-to-string map; the result is not cached.
        /// </summary>
        [Obsolete("Wird höchstwahrscheinlich nicht mehr benötigt, da es in ecoDMS keine Archive mehr gibt.")]
        public async Task<Dictionary<string, string>> GetArchivAsync() => await GetDtoAsync<Dictionary<string, string>>("archives");

        /// <summary>
        /// Lädt die detaillierten Klassifizierungsattribute für das Projekt (Dokumenten-Attribute, die man sieht, wenn man in ecoDMS auf ein Dokument doppelklickt). 
        /// Wird anschließend im Cache gespeichert.
        /// <p />
        /// <p />
        /// <b>Achtung: Bei jeder neuen Klassifizierungsattributklasse in ecoDMS muss die Methode in diesem Projekt und im ecoDMSWebAPI-Controller für Klassifizierungsattribute angepasst werden, sonst kommt es zu Fehlern!</b>
        /// </summary>
        /// <returns>Einem Array von Instanzen der Klasse 'EcoDmsClassificationDetails'</returns>
        public async ValueTask<EcoDmsClassificationDetails[]> GetDetailierteKlassifizierteAttributeAsync()
        {
            // The cache key is "classifyAttributes", while the request path is
            // "classifyAttributes/detailInformation". AnfrageCacheNeustarten removes this entry
            // but does not refill it, so the next call fetches it again.
            if (anfrageCache.HasKey("classifyAttributes"))
            {
                return anfrageCache.GetAs<EcoDmsClassificationDetails[]>("classifyAttributes");
            }
            // The server answers with one JSON object whose property values are the individual
            // attribute descriptions. ExtrahiereKlassifizierungen turns these into an array.
            var klassifizierungsAntwort = ExtrahiereKlassifizierungen(await GetDtoAsync<JObject>("classifyAttributes/detailInformation"));
            anfrageCache.Cache("classifyAttributes", klassifizierungsAntwort);
            return klassifizierungsAntwort;
        }

        public async Task<EcoDmsDocumentInfo> GetDokumentInfoAsync(int DokID, int KlassifizierungsID)
        {
            // A document can have several classification entries. The server returns them all as
            // an array, and none of it is cached.
            var dokInfo = await GetDtoArrayAsync<EcoDmsDocumentInfo>($"documentInfo/{DokID}");
            if (dokInfo.Length == 0)
            {
                throw new Exception(Sprachtools.Translate("Die DMS-Dokument-Informationen konnten nicht abgerufen werden."));
            }
            //wähle die mit der richtigen KlassifizeriungsID aus (für den Fall, dass es mehrere verknüpfte Doks gibt)
            if (KlassifizierungsID != 0)
            {
                // The first entry is returned when KlassifizierungsID is 0 or when no entry
                // carries that ClassifyDocID. Example: with entries whose ClassifyDocID is 7 and
                // 9, asking for 9 gives the second entry, and asking for 4 or 0 gives the first.
                for (int i = 0; i < dokInfo.Length; i++)
                {
                    if (dokInfo[i].ClassifyDocID == KlassifizierungsID)
                    {
                        return dokInfo[i];
                    }
                }
            }
            return dokInfo[0];
        }

        public async ValueTask<EcoDmsDocumentStatus[]> GetDokumentStatiAsync()
        {
            // Statuses, like types and folders, are cached under a key equal to the request path
            // and stay there until the cache is cleared.
            if (anfrageCache.HasKey("status"))
            {
                return anfrageCache.GetAs<EcoDmsDocumentStatus[]>("status");
            }
            EcoDmsDocumentStatus[] antwort = await GetDtoArrayAsync<EcoDmsDocumentStatus>("status");
            anfrageCache.Cache("status", antwort);
            return antwort;
        }

        public async ValueTask<EcoDmsDocumentType[]> GetDokumentTypenAsync()
        {
            try
            {
                // Only the cache lookup is guarded. If it throws, AnfrageCacheNeustarten clears
                // and refills the cache, which itself calls this method. Afterwards the types are
                // fetched again below and cached over the refilled entry.
                if (anfrageCache.HasKey("types"))
                {
                    return anfrageCache.GetAs<EcoDmsDocumentType[]>("types");
                }
            }
            catch (Exception ex)
            {
                await AnfrageCacheNeustarten();
            }
            EcoDmsDocumentType[] antwort = await GetDtoArrayAsync<EcoDmsDocumentType>("types");
            anfrageCache.Cache("types", antwort);
            return antwort;
        }

        public async Task<EcoDmsFolder> GetEcoDmsOrdner(DmsOrdnerDatenbank DmsOrdner)
        {
            var ordner = await GetOrdnerAsync();
            // Matches the folder's stored EcoOrdnerID against the server folder IDs; a null
            // EcoOrdnerID becomes an empty string. First throws InvalidOperationException when
            // nothing matches.
            return ordner.Where(o => o.ID == (DmsOrdner.EcoOrdnerID ?? "")).First();
        }

        /// <summary>
        /// Not cached; each call asks the server.
        /// </summary>
        public async Task<string[]> GetLizenzInfosAsync() => await GetDtoArrayAsync<string>("licenseInfo");

        public async ValueTask<EcoDmsFolder[]> GetOrdnerAsync()
        {
            if (anfrageCache.HasKey("folders"))
            {
                return anfrageCache.GetAs<EcoDmsFolder[]>("folders");
            }
            EcoDmsFolder[] antwort = await GetDtoArrayAsync<EcoDmsFolder>("folders");
            anfrageCache.Cache("folders", antwort);
            return antwort;
        }

        public async ValueTask<String[]> GetOrdnerRollenAsync(string OrdnerID)
        {
            // Each folder has its own cache entry, keyed like the request path, so the roles of
            // different folders do not overwrite each other.
            if (anfrageCache.HasKey("folderRoles/" + OrdnerID))
            {
                return anfrageCache.GetAs<string[]>("folderRoles/" + OrdnerID);
            }
            String[] antwort = await GetDtoArrayAsync<string>("folderRoles/" + OrdnerID);
            anfrageCache.Cache("folderRoles/" + OrdnerID, antwort);
            return antwort;
        }

        public async Task<EcoDmsVersion> GetServerVersionAsync() => await GetDtoAsync<EcoDmsVersion>("dmsServerVersion");

        public async Task<EcoDmsStatistics> GetStatistikenAsync() => await GetDtoAsync<EcoDmsStatistics>("apiStatistics");

        public async ValueTask<String[]> GetUserRollenAsync()
        {
            // RollenZuweisen also reads this, so after AnfrageCacheNeustarten the roles come from
            // this cache entry.
            if (anfrageCache.HasKey("userRoles"))
            {
                return anfrageCache.GetAs<string[]>("userRoles");
            }
            String[] antwort = await GetDtoArrayAsync<string>("userRoles");
            anfrageCache.Cache("userRoles", antwort);
            return antwort;
        }

        /// <summary>
        /// Not cached. The role name is appended to the path without escaping.
        /// </summary>
        public async Task<String[]> GetUserFürRolle(string Rolle) => await GetDtoArrayAsync<string>("usersForRole/" + Rolle);

        public async Task<System.Drawing.Image> GetVorschauAsync(int DokID, int Höhe, int Seite = 1)
        {
            // On any failure, the thumbnail is requested once more with the height reduced by one
            // (200, then 199). If that also fails, null is returned instead of an exception. The
            // MemoryStream is not disposed here because Image.FromStream needs the stream to stay
            // open for the lifetime of the image.
            try
            {
                byte[] thumbnailBytes = await GetBytesAsync($"thumbnail/{DokID}/page/{Seite}/height/{Höhe}");
                return System.Drawing.Image.FromStream(new System.IO.MemoryStream(thumbnailBytes, 0, thumbnailBytes.Length));
            }
            catch (Exception)
            {
                try
                {
                    Höhe = Höhe - 1;
                    byte[] thumbnailBytes = await GetBytesAsync($"thumbnail/{DokID}/page/{Seite}/height/{Höhe}");
                    return System.Drawing.Image.FromStream(new System.IO.MemoryStream(thumbnailBytes, 0, thumbnailBytes.Length));
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }

        public async Task KlassifiziereDokumentAsync(EcoDmsDocumentInfo Dok)
        {
            // Posts the changed classification; the reply text is discarded.
            await PostObjektAlsJsonAsync("classifyDocument", Dok);
        }

        public async Task<EcoDmsDocumentInfo> KlassifiziereDokumentNeuAsync(EcoDmsDocumentInfo Dok)
        {
            // The server replies with the ID of the new classification entry as text, and
            // Convert.ToInt32 throws if it is not numeric. That ID then picks the matching entry
            // from the document's info, falling back to the first entry as GetDokumentInfoAsync
            // does.
            string classifyDocDTOid = await PostObjektAlsJsonAsync("createNewClassify", Dok);
            var dokInfo = await GetDokumentInfoAsync(Dok.ID, Convert.ToInt32(classifyDocDTOid));
            return dokInfo;
        }

        private string KonfiguriereDateinamenFürUpload(string Dateipfad)
        {
            // Names whose part without extension has two characters or fewer are lengthened.
            // "ab.pdf" becomes "ab_" + the current short date + ".pdf", which is then URL-encoded
            // with code page 1252, so spaces turn into "+" and any slashes into "%2f". Longer
            // names are returned unchanged. Only the name is returned; the file on disk is not
            // renamed.
            var dateiname = System.IO.Path.GetFileNameWithoutExtension(Dateipfad);
            if (dateiname.Length <= 2)
            {
                dateiname = dateiname + "_" + DateTime.Now.ToShortDateString() + System.IO.Path.GetExtension(Dateipfad);
                dateiname = System.Web.HttpUtility.UrlEncode(dateiname, System.Text.Encoding.GetEncoding(1252));
                Dateipfad = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Dateipfad), dateiname);
            }

            return System.IO.Path.GetFileName(Dateipfad);
        }

        /// <summary>
        /// Removes every locally stored document record for one folder and record ID. Each record
        /// is checked on the server first; if that check fails, the record is marked as already
        /// deleted and LöscheDok removes only its local record. LöscheDok runs with Meldunganzeigen
        /// false, so documents still within their retention period are kept without a message.
        /// </summary>
        public void LadeundLöscheDokumente(DmsOrdner Ordner, int DokID)
        {
            // The folder ID and the record ID go directly into the SQL filter text.
            var ekomad = Daten.Basis.Dms.ecoDMS.EcoDmsDocument.DokumenteLaden($"WHERE eTabellenname = {Ordner.ID} AND DatensatzID = {DokID}");
            List<DokDokument> zuLöschen = new List<DokDokument>();
            foreach (var item in ekomad)
            {
                var doc = new DokDokument(item.DokID, item.Dateiname, item.DatumGeändert, item.GültigAbDatum, item.GültigBisDatum, item.DateiTyp, item.Dateigröße, item.ComputerName, item.DatumArchiv, item.ObjektID, item.KlassifizierungsdokumentID, item.WiedervorlageDatum, item.Beschreibung, item.DokartID, item.BelegDatum, item.Original, item.DokstatusID, item.Belegnummer, item.Firma, item.Kundennummer, item.Ansprechpartnername, item.Rechnungsnummer, item.Revision, item.Hauptbelegnummer, item.Dokumentart, item.Dokumentstatus, 0, null, 0, false, default);
                try
                {
                    // The async call runs on the thread pool and is waited for synchronously. Any
                    // exception, including the AggregateException from Wait, is taken to mean the
                    // document is missing on the server.
                    Task.Run(() => GetDokumentInfoAsync(doc.DmsID, doc.KlassifizierungsdokumentID)).Wait();
                }
                catch (Exception ex)
                {
                    doc.Gelöscht = true;
                }
                zuLöschen.Add(doc);
            }
            // Deletion runs as a second pass, after a DokDokument has been built for every loaded
            // record.
            foreach (var item in zuLöschen)
            {
                LöscheDok(item, false);
            }
        }

        private async Task LeereTempVerzeichnisOrdner()
        {
            // A missing directory is created, and a failure to create it throws. An existing
            // directory has the files directly inside it deleted while its subdirectories stay;
            // errors there only show a message.
            if (!System.IO.Directory.Exists(TempVerzeichnispfad))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(TempVerzeichnispfad);
                }
                catch (Exception ex)
                {
                    throw new Exception(Sprachtools.Translate("Das Temp-Verzeichnis konnte nicht angelegt werden.") + " " + ex.Message, ex);
                }
            }
            else
            {
                try
                {
                    var verzeichnis = new System.IO.DirectoryInfo(TempVerzeichnispfad);
                    foreach (System.IO.FileInfo file in verzeichnis.GetFiles())
                    {
                        file.Delete();
                    }
                }
                catch (Exception ex)
                {
                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Das Temp-Verzeichnis konnte nicht geleert werden.") + " " + ex.Message, Sprachtools.Translate("Fehler beim Löschen von Temp-Verzeichnis"), MessageType.Error, MessageOptions.Ok);
                }
            }
        }

        /// <summary>
        /// Moves a document on the server to the trash and then deletes its local record. When
        /// Dok.Gelöscht is already true, the server step is skipped and only the local record is
        /// removed. Returns false without deleting when the retention period has not ended or the
        /// server does not confirm. Exceptions are rethrown with their inner exception unwrapped.
        /// </summary>
        public async Task<bool> LöscheDok(DokDokument Dok, bool Meldunganzeigen = true)
        {

            bool gelöscht = true;
            try
            {
                bool löschen = true;
                if (!Dok.Gelöscht)
                {
                    // The info is fetched synchronously through Task.Run(...).Result, which wraps
                    // failures in an AggregateException; the catch blocks below unwrap it.
                    var dmsDokinfo = Task.Run(() => GetDokumentInfoAsync(Dok.DmsID, Dok.KlassifizierungsdokumentID)).Result;

                    // If the local object has no valid classification ID, it takes the one from
                    // the server's info, because the trash request below is addressed by that ID.
                    if (!DatensatzToolkit.IsValidID(Dok.KlassifizierungsdokumentID))
                    {
                        Dok.KlassifizierungsdokumentID = dmsDokinfo.ClassifyDocID;
                    }
                    EcoDmsDocumentType eDokArt = null;

                    foreach (var item in await DmsManager.Instanz.GetClient<EcoDmsClient>().GetDokumentTypenAsync())
                    {
                        // The document type is found through the numeric "docart" classification
                        // value, and its Ablauf settings decide whether a retention check applies.
                        if (item.ID == Convert.ToInt32(dmsDokinfo.KlassifizierungsWerte["docart"]))
                        {
                            eDokArt = item;
                            break;
                        }
                    }
                    // Only types whose Ablauf.Type is "P" get the retention check; all others go
                    // straight to deletion.
                    if (eDokArt != null && eDokArt.Ablauf.Type == "P")
                    {
                        DateTime cdate = Convert.ToDateTime(dmsDokinfo.KlassifizierungsWerte["cdate"]);
                        // The end of retention is the "cdate" classification value plus the type's
                        // years, months and days, added in that order. For 10 years, 0 months and
                        // 0 days it is ten years after cdate. Deletion goes ahead only once that
                        // moment is not after now.
                        var ablaufDatum = cdate.AddYears(eDokArt.Ablauf.Jahre).AddMonths(eDokArt.Ablauf.Monate).AddDays(eDokArt.Ablauf.Tage);

                        if (ablaufDatum > DateTime.Now)
                        {
                            // The message is shown only when Meldunganzeigen is true. An
                            // unexpired document is never deleted.
                            if (Meldunganzeigen)
                            {
                                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Die Aufbewahrungsfrist: {0}, ist größer als das aktuelle Datum {1}.", ablaufDatum.ToShortDateString(), DateTime.Now.ToShortDateString()), Sprachtools.Translate("Fehler beim Löschen von Dokument"), MessageType.Error, MessageOptions.Ok);
                            }
                            return false;
                        }
                    }
                    try
                    {
                        // The server step returns true only when the reply is exactly "true".
                        // Otherwise the local record is kept and false is returned.
                        löschen = await LöscheDokumentAsync(Dok.DmsID, Dok.KlassifizierungsdokumentID);

                    }
                    catch (Exception ex)
                    {
                        // ExceptionDispatchInfo rethrows the inner exception, when there is one,
                        // with its original stack trace instead of the wrapper.
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException != null ? ex.InnerException : ex).Throw();
                    }




                }
                if (löschen)
                {
                    new EcoDmsDocument(Dok.DmsID, Dok.KlassifizierungsdokumentID).Löschen();
                }
                gelöscht = löschen;

            }
            catch (Exception ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException != null ? ex.InnerException : ex).Throw();
            }
            return gelöscht;
        }

        public async Task<bool> LöscheDokumentAsync(int DokID, int KlassifizierungsdokumentID)
        {
            string returnValue = "";
            try
            {
                // The trash request is addressed by the classification document ID, not by DokID.
                // It blocks on Result and rethrows the inner exception of any AggregateException
                // with its stack trace kept. Only the exact reply "true" counts as success.
                returnValue = Task.Run(() => GetStringAsync($"document/{KlassifizierungsdokumentID}/moveToTrash")).Result;
            }
            catch (Exception ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException != null ? ex.InnerException : ex).Throw();
            }
            return returnValue == "true";
        }

        public async Task RollenZuweisen()
        {
            // The role request starts before the loop and is awaited there. Roles that are
            // non-empty and known to EcoDmsNamen.CustomRollen are appended to customrollen.
            var userrollen = GetUserRollenAsync();
            foreach (var item in await userrollen)
            {
                if (!String.IsNullOrEmpty(item) && EcoDmsNamen.CustomRollen.EnthältRolle(item))
                {
                    customrollen.Add(item);
                }
            }
        }

        public override async Task TesteVerbindungAsync()
        {
            // Sends a request to the server's test path and ignores the reply text.
            await GetStringAsync("test");
        }

        /// <summary>
        /// Methode übergibt eine Datei mithilfe der DotNet-Bibliothek <a href="https://www.nuget.org/packages/System.IO.Abstractions">System.IO.Abstractions</a>. Greift auf den privaten Upload-Endpunkt der API zu.
        /// </summary>
        /// <param name="Dateipfad">Der Dateipfad einer Datei, die an ecoDMS überreicht werden soll.</param>
        public async Task<DmsDocumentIdentifier<int>> UploadDokumentAsync(string Dateipfad, bool Kreisbrecher = true)
        {
            // dokID starts at -1. Every path that returns normally overwrites it, and int.TryParse
            // sets it to 0 when the reply is not a number.
            int dokID = -1;
            var dateiname = "";

            try
            {
                dateiname = KonfiguriereDateinamenFürUpload(Dateipfad);
                // The server must answer with the new document ID as a number. Any other reply
                // raises an exception, which the general catch below rethrows with its stack trace
                // intact.
                if (!(int.TryParse(await PostDateiAsync("uploadFile/false", Dateipfad, dateiname, Kreisbrecher), out dokID)))
                {
                    throw new Exception(Sprachtools.Translate("Der Upload des Dokuments ist fehlgeschlagen, da der ecoDMS-Server keine DMS-ID lieferte."));
                }
            }
            catch (OperationCanceledException ex)
            {
                // Probleme beseitigen: ÜberholmanöverETAG erkannt, wenn ecoDMS ein Dokument anlegt & keine ZephirID übermittelt, 
                // anschließend jedoch Suche nach Version/ID, wird ohne dieses Problem beseitigt
                try
                {
                    // After a cancelled upload, such as an HttpClient timeout surfacing as a
                    // TaskCanceledException, the code waits 5 seconds and resets the cache. It
                    // then takes the newest document in the default status as the uploaded one,
                    // which holds only if no other document was added in between.
                    await Task.Delay(5000);
                    await AnfrageCacheNeustarten();
                    EcoDmsDocumentInfo klassifizierungEinesZephirDoksAmDMSServer = await SucheDokumentAsync();
                    dokID = klassifizierungEinesZephirDoksAmDMSServer.ID;
                }
                catch (Exception ex2)
                {
                    try
                    {
                        // If that lookup fails, the file is uploaded once more, and a non-numeric
                        // reply now yields ID 0 instead of an exception. Exceptions thrown inside
                        // these catch blocks are not caught by the sibling catch below and reach
                        // the caller directly.
                        await AnfrageCacheNeustarten();

                        int.TryParse(await PostDateiAsync("uploadFile/false", Dateipfad, dateiname, Kreisbrecher), out dokID);
                    }
                    catch (OperationCanceledException innerException)
                    {
                        // A second cancellation leads to one more lookup of the newest document.
                        await AnfrageCacheNeustarten();

                        EcoDmsDocumentInfo klassifizierungEinesZephirDoksAmDMSServer = await SucheDokumentAsync();
                        dokID = klassifizierungEinesZephirDoksAmDMSServer.ID;
                    }
                }
            }
            catch (Exception ex)
            {
                // Keeps the original stack trace instead of resetting it as "throw ex" would.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
            }
            return new DmsDocumentIdentifier<int>(dokID);
        }

        public async Task<EcoDmsDocumentInfo> SucheDokumentAsync(bool Ersterversuch = true)
        {
            try
            {
                // Builds a search for the most recently added document: one result, not personal,
                // not in the trash, with the default status, sorted by docid in descending order.
                var suchfilter = new HashSet<EcoDmsSearchFilter>();
                int StatusEcoDms = -1;
                // The default status's server ID is looked up by name. If no server status has
                // that name, the filter uses "1".
                var StatiAnfrageAntwort = await DmsManager.Instanz.GetClient<EcoDmsClient>().GetDokumentStatiAsync();
                foreach (EcoDmsDocumentStatus dokStatus in StatiAnfrageAntwort)
                {
                    if (dokStatus.Name == EcoDmsStati.StandarddokumentStatusEcoDms.Bezeichnung)
                    {
                        StatusEcoDms = dokStatus.ID;
                        break;
                    }
                }
                suchfilter.Add(new EcoDmsSearchFilter
                {
                    KlassifizierungsAttribut = "status",
                    Suchoperator = "=",
                    Suchwert = StatusEcoDms == -1 ? "1" : StatusEcoDms.ToString()
                });

                var sortierung = new HashSet<EcoDmsSearchSortOrder>();
                sortierung.Add(new EcoDmsSearchSortOrder { KlassifizierungsAttribut = "docid", Sortierrichtung = "desc" });


                var anfrage = new EcoDmsSearchExtv2
                {
                    LeseRollen = true,
                    MaxDokumentAnzahl = 1,
                    PersönlicheDoks = false,
                    Mülldokumente = false,
                    Suchfilter = suchfilter,
                    Sortierrichtung = sortierung
                };

                var antwort = await PostObjektAlsJsonAsync("searchDocumentsExtv2", anfrage);

                // The reply is a JSON list whose index 0 is the newest document. An empty list
                // throws and leads into the retry below. Deserialization uses the shared
                // jsonSerialisierungKonfig settings.
                return JsonConvert.DeserializeObject<List<EcoDmsDocumentInfo>>(antwort, jsonSerialisierungKonfig)[0];
            }
            catch (Exception ex)
            {
                // Every failure resets the cache. The first attempt waits 10 seconds and tries
                // once more; the second rethrows with the original stack trace. The return null
                // after Throw is never reached and only satisfies the compiler.
                await AnfrageCacheNeustarten();
                if (Ersterversuch)
                {
                    await Task.Delay(10000);
                    return await SucheDokumentAsync(false);
                }
                else
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
                    return null;
                }
            }
        }

        /// <summary>
        /// Normalerweise wird der Parameter AnzeigeDialog auf true gesetzt. 
        /// Handelt es sich um ein zu verlinkendes Dokument wird er jedoch auf false gesetzt.
        /// </summary>
        public async Task<List<DokDokument>> VerknüpfeDoks(bool AnzeigeDialog, List<EcoDmsDocument> Dokumente, int ObjektID, DmsOrdner Ordner)
        {
            //für jedes Dokument die Detail-Klassifizierungsattribute-Antwort anfordern
            //es wird für alle Dokumente die gleiche Antwort erwartet
            var klassifizierungsAntwort = await GetDetailierteKlassifizierteAttributeAsync();

            //zu jedem EcoDmsDocument die zugehörigen Attribute speichern
            foreach (var dok in Dokumente)
            {
                // Each document gets its current server info, picked by its own classification ID,
                // and the same shared details array.
                EcoDmsDocumentInfo dokInfo = await GetDokumentInfoAsync(dok.DokID, dok.KlassifizierungsdokumentID);
                dok.DokumentInfo = dokInfo;
                dok.KlassifizierungsDetails = klassifizierungsAntwort;
            }

            var eds = await GetDokumentStatiAsync();

            var tyes = await GetDokumentTypenAsync();

            // Statuses and types are indexed by ID for the selection dialog. ToDictionary throws
            // if the server returns the same ID twice.
            var statiWörterbuch = new ReadOnlyDictionary<int, EcoDmsDocumentStatus>(eds.ToDictionary(s => s.ID, s => s));
            var typWörterbuch = new ReadOnlyDictionary<int, EcoDmsDocumentType>(tyes.ToDictionary(t => t.ID, t => t));

            //Ergebnisliste
            var neuerEkoDok = new List<EcoDmsDocument>();

            //Navigationsdialoge anzeigen (außer wenn es sich um eine Arbeitsplatte handelt --> nur button drücken und überspringen)

            if (AnzeigeDialog)
            {
                // The dialog returns the documents the user chose, or null, which leads to an
                // empty result list.
                neuerEkoDok = (VerweisManager.Instanz.ShowDmsDokumentAuswahlDialog(DmsManager.Instanz.GetClient<EcoDmsClient>(), statiWörterbuch, typWörterbuch, Dokumente, false));
            }
            else
            {
                // Without a dialog, every document passed in is linked.
                neuerEkoDok = Dokumente;
            }

            var neuDoks = new List<DokDokument>();

            if (neuerEkoDok != null)
            {
                foreach (var dok in neuerEkoDok)
                {
                    //Neu: das neue Dokument muss vor dem Speichern erst als klassifizierungsdokument klassifiziert werden bevor es mit dem alten Dokument verlinkt werden kann
                    EcoDmsDocumentInfo neueKlassifizierung = await KlassifiziereDokumentNeuAsync(dok.DokumentInfo);

                    // The local record takes the new classification ID and its "revision" value,
                    // the given ObjektID and Original false. The other fields are copied from the
                    // selected document.
                    var doc = new DokDokument(dok.DokID, dok.Dateiname, dok.DatumGeändert, dok.GültigAbDatum, dok.GültigBisDatum, dok.DateiTyp, dok.Dateigröße, dok.ComputerName, dok.DatumArchiv, ObjektID, neueKlassifizierung.ClassifyDocID, dok.WiedervorlageDatum, dok.Beschreibung, dok.DokartID, dok.BelegDatum, false, dok.DokstatusID, dok.Belegnummer, dok.Firma, dok.Kundennummer, dok.Ansprechpartnername, dok.Rechnungsnummer, neueKlassifizierung.KlassifizierungsWerte["revision"].ToString(), dok.Hauptbelegnummer, dok.Dokumentart, dok.Dokumentstatus, 0, null, 0, false, default);
                    // Saves a local EcoDmsDocument that ties the document's new classification
                    // entry to the given folder and ObjektID.
                    new EcoDmsDocument(dok.DokID, neueKlassifizierung.ClassifyDocID, Ordner, ObjektID, dok.Dateiname, dok.Dateigröße, dok.DateiTyp, dok.DatumGeändert, dok.DatumArchiv, dok.ComputerName, dok.GültigAbDatum, dok.GültigBisDatum, dok.WiedervorlageDatum, dok.Beschreibung, dok.DokartID, doc.BelegDatum, doc.Original, doc.DokstatusID, doc.Belegnummer, doc.Firma, doc.Kundennummer, doc.Ansprechpartnername, doc.Rechnungsnummer, doc.Revision, dok.Hauptbelegnummer, doc.Dokumentart, doc.Dokumentstatus).Speichern(true);

                    neuDoks.Add(doc);
                }


            }
            return neuDoks;
        }

        /// <summary>        
        /// Methode zum Verlinken von Dokumenten.
        /// </summary>
        /// <param name="KlassifizierteDokID">Es wird die zugehörige DokID(hier ClassifyDocId) derjenigen EcoDmsDocument-Instanz übergeben, welcher der in der Methode übergebenen LifiDoc verlinkt werden soll. 
        /// In anderen Worten, weil die Klassifizierung von ecoDMS klassifizierte Doks erwartet, die Methode aber das klassifizierte Dokument annimmt, um das es (noch) gar nicht geht, muss die ID des 
        /// klassifizierten Doks geholt werden, nachdem VerknüpfeDoks aufgerufen wurde. Dann muss VerlinkeDoks nochmal am Client aufgerufen werden.</param>
        /// <param name="KlassifizierteDokIDZumVerlinken">LifiDocs, die mit der in Doc verknüpft werden sollen
        /// <para />
        /// <para />
        /// Anforderung des ecoDMS-Supports an diese Methode: <paramref name="KlassifizierteDokID"/>, bei dem die Methode aufgerufen wird, ist dasjenige Dokument bei dem falsche Informationen entfernt und neue hinzugefügt wurden. 
        /// Somit wird das alte Dokument der Dokuments-Versionentabelle übergeben, was eine neue Version erstellt, die das alte Dokument enthält aber ein neues Datum und uU neue Dokumenteninfos 
        /// enthalten sollte. An <paramref name="KlassifizierteDokIDZumVerlinken"/> werden somit alle Dokumente übergeben, die noch auf das Dokument verweisen müssen, das über <paramref name="KlassifizierteDokID"/> grade 
        /// verändert wird. Diese sind ein einelementiges Array bzw eine einelementiges Liste, welches bzw welche die Nummer des neuen Verweises enthalten sollte, falls es nur zwei Doks in diesem Verweis gibt. Anderenfalls die 
        /// DokNr der Verweisstruktur über <paramref name="KlassifizierteDokID"/>.
        /// </param>
        public async Task<bool> VerlinkeDokumenteAsync(int KlassifizierteDokID, params int[] KlassifizierteDokIDZumVerlinken)
        {
            // The IDs are first serialized into a JSON array text, for example [12,15], and that
            // text is passed on. Success means a reply equal to "true", ignoring case.
            string toJson = JsonConvert.SerializeObject(KlassifizierteDokIDZumVerlinken);
            String isLinked = await PostObjektAlsJsonAsync($"document/{KlassifizierteDokID}/linkDocuments", toJson);
            return isLinked.ToLower() == "true";
        }

        /// <summary>
        /// Extrahiert alle Klassifizierungsdetails aus einem JSON-Objekt, in dem es die verschiedenen Klassifizierungsdetails-Typen enthält.
        /// </summary>
        /// <param name="KlassifizierungenJsonObject">Das JSON-Objekt mit verschiedenen Typen von Klassifizierungen.</param>
        /// <returns>Ein Array von EcoDmsClassificationDetails.</returns>
        private static EcoDmsClassificationDetails[] ExtrahiereKlassifizierungen(JObject KlassifizierungenJsonObject)
        {
            // The array is sized from the number of property values, and each value fills one slot
            // in object order; property names are ignored. For {"a":{…},"b":{…}} the result has
            // two entries. Each value is deserialized with the default Json.NET settings, not with
            // jsonSerialisierungKonfig.
            EcoDmsClassificationDetails[] klassifizierungsArray = new EcoDmsClassificationDetails[KlassifizierungenJsonObject.Values().Count()];
            int zählerKlassifizierungen = 0;
            foreach (var jKlasse in KlassifizierungenJsonObject.Values())
            {
                var neueKlassifizierung = JsonConvert.DeserializeObject<EcoDmsClassificationDetails>(jKlasse.ToString());
                klassifizierungsArray[zählerKlassifizierungen] = neueKlassifizierung;
                zählerKlassifizierungen = zählerKlassifizierungen + 1;
            }

            return klassifizierungsArray;
        }
    }
}
