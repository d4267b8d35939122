/*
 * Lists the versions of one package kind (database, Avenue, services, admin application, language
 * or forms) on the update server, filters them against a tenant's database version, unpacks them
 * into local folders and installs them into tenants. A caller builds one PaketManager per kind,
 * whose constructor fills Pakete, and sets AusgewähltePaket on it. The static ManageDownload then
 * takes all managers and works in a fixed order. The admin application is handled alone and ends
 * the process. Otherwise the database packages are downloaded first, and then each tenant gets its
 * database update, Avenue files, languages, forms and services in turn. For each tenant the global
 * main database connection is swapped for a verified one and restored in a finally block.
 * AdminCheckUpdate runs the same path for the admin application only.
 */
using DatabaseLibrary;
using Daten;
using Daten.Basis;
using Daten.Services;
using FormularModul;
using FormularModul.CRXI_R2;
using static FormularModul.Formularmasken;
using Mehrsprachigkeit;
using Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Bzip2;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.RegistryHelper;

namespace SyneLin
{
    /// <summary>
    /// Holds the server listing for a single ZephirPaket and the selected package, and downloads
    /// and installs packages of that kind.
    /// </summary>
    public class PaketManager
    {
        /// <summary>
        /// Sorted by ascending version once Anfrage has run. It stays empty when the constructor is
        /// called with Anfrage set to false.
        /// </summary>
        public List<Paket> Pakete { get; set; } = new List<Paket>();

        /// <summary>
        /// ZephirPaket and PatchKanal are fixed for the lifetime of the instance. Anfrage controls
        /// whether the server is queried straight away.
        /// </summary>
        public PaketManager(IProgressDialog ProgressDialog, ZephirPaket ZephirPaket, PatchKanal PatchKanal, bool IstAdminConsole, bool Anfrage = true)
        {
            this.ZephirPaket = ZephirPaket;
            this.PatchKanal = PatchKanal;

            // Only these six kinds are accepted. Any other kind throws before any network access
            // is made.
            if (ZephirPaket != ZephirPaket.Datenbank
                && ZephirPaket != ZephirPaket.Avenue
                && ZephirPaket != ZephirPaket.Services
                && ZephirPaket != ZephirPaket.Admin
                && ZephirPaket != ZephirPaket.Sprache
                && ZephirPaket != ZephirPaket.Formular)
            {
                throw new ArgumentException("Invalides ZephirPaket für PaketManager.");
            }


            // This blocks while the server listing is fetched and a progress dialog is shown.
            if (Anfrage)
            {
                this.Anfrage(ProgressDialog, IstAdminConsole);
            }            
        }
           
        public ZephirPaket ZephirPaket { get; }
        public PatchKanal PatchKanal { get; }
        /// <summary>
        /// Null means nothing is selected. ManageDownload drops every manager whose selection is
        /// null.
        /// </summary>
        public Paket AusgewähltePaket { get; set; }

        /// <summary>
        /// Fetches the server folder listing that matches the package's name pattern and wraps each
        /// entry in a Paket. The Paket constructor may itself list sub-files, so a single call can
        /// issue several requests.
        /// </summary>
        private void Anfrage(IProgressDialog ProgressDialog, bool IstAdminConsole)
        {
            using (ProgressDialog.UseIndefinit(Sprachtools.Translate("Pakete für {0} werden abgerufen", ZephirPaket.Bezeichnung)))
            {
                var Url = $"https://updates.example/{ZephirPaket.PaketKey}";
                var Paket2 = ZephirPaket;

                // For patch kinds, the listing comes from the folder of the underlying Patch
                // package plus the channel's sub-folder. The name pattern is then also taken from
                // the Patch package, through Paket2.
                if (ZephirPaket.Flags.HasFlag(ZephirPaket.PaketFlags.IstPatch))
                {
                    Url = $"https://updates.example/{ZephirPaket.Patch.PaketKey}/{PatchKanal.UpdOrdner}";
                    Paket2 = ZephirPaket.Patch;
                }

                // Each Paket keeps the original ZephirPaket, not Paket2. This means patch handling
                // in the Paket constructor still applies.
                Pakete = UpdHelper.SucheOrdner(Url, Paket2.LadePaketMuster(), IstAdminConsole).Select(s => new Paket(ZephirPaket, s, IstAdminConsole)).OrderBy(o => o.Version).ToList();
            }
        }

        /// <summary>
        /// Finds the local sub-folders named after PaketKey plus a space. The text after that space
        /// is passed to VersionHelper.TryParseBegin, using HatRevision. Folders whose version
        /// yields null are dropped, and the rest are returned sorted by ascending version.
        /// </summary>
        private List<(DirectoryInfo, Version)> LadeLokaleOrdner(string Zielordner)
        {
            return new DirectoryInfo(Zielordner).GetDirectories().Where(w => w.Name.StartsWith(ZephirPaket.PaketKey + " "))
                .Select(s => (s, VersionHelper.TryParseBegin(s.Name.Substring(ZephirPaket.PaketKey.Length + 1), ZephirPaket.HatRevision)))
                .Where(w => w.Item2 != null).OrderBy(o => o.Item2).ToList();
        }

        /// <summary>
        /// Unpacks one package below Zielordner and returns the folder that now holds it. Any
        /// failure is rethrown with the package name and the target, and the original exception is
        /// kept as the inner exception.
        /// </summary>
        public string Download(IProgressDialog ProgressManager, Paket Paket, string Zielordner)
        {
            using (var Prog1 = ProgressManager.UseIndefinit("Download wird durchgeführt"))
            {
                try
                {
                    string ZielOrdner;

                    // Trailing backslashes are removed, so the error messages and Path.Combine
                    // below work on a folder path without a closing separator.
                    Zielordner = Zielordner.TrimEnd('\\');
                    if (!Directory.Exists(Zielordner))
                    {
                        throw new Exception("Das Ziel-Verzeichnis '" + Zielordner + "' existiert nicht.");
                    }

                    Prog1.SetText("Verzeichnisse werden vorbereitet", true);
                    string CopySource = null;

                    // Services are unpacked straight into the given folder. Every other kind gets
                    // a version-named sub-folder built with LadePaketName.
                    if (ZephirPaket == ZephirPaket.Services)
                    {
                        ZielOrdner = Zielordner;
                    }
                    else
                    {
                        ZielOrdner = Path.Combine(Zielordner, ZephirPaket.LadePaketName(Paket.Version));
                        // Goes from the newest to the oldest local version below the target and
                        // stops at the first folder that contains an index.txt. That folder
                        // becomes the copy source for DownloadHelper.Starte; if none qualifies,
                        // the copy source stays null.
                        foreach (var Ver in LadeLokaleOrdner(Zielordner).Where(w => w.Item2 < Paket.Version).OrderByDescending(o => o.Item2))
                        {
                            var Directory = Ver.Item1;
                            if (Directory.GetFiles().Select(s => s.Name).Contains("index.txt"))
                            {
                                CopySource = Directory.FullName;
                                break;
                            }
                        }
                    }

                    Prog1.SetText(null, true);

                    // Records which sub-packages were already fetched and extracted during this
                    // call. The second delegate passed to DownloadHelper returns true exactly for
                    // entries whose Paket is in this set.
                    var handledPakets = new HashSet<string>();

                    var dh = new DownloadHelper(ProgressManager,
                        (indexEntry, zielPfad) =>
                        {
                            // The index entry itself is downloaded as a single file to the path
                            // DownloadHelper supplies. Entries marked OptPaket are ignored here.
                            // Every other entry is fetched as "<Paket>.zip" into a temporary file
                            // and extracted into the target folder.
                            if (indexEntry == DownloadHelper.IndexEintrag.Index)
                            {
                                UpdHelper.DownloadDatei(Paket.UpdElement.Url + '/' + indexEntry.DateiName, zielPfad);
                            }
                            else if (indexEntry.Paket != DownloadHelper.IndexEintrag.OptPaket)
                            {
                                using (var progressUntergruppe = ProgressManager.UseIndefinit($"Paket {indexEntry.Paket} wird heruntergeladen"))
                                {
                                    var tempFile = Path.GetTempFileName();
                                    UpdHelper.DownloadDatei(Paket.UpdElement.Url + '/' + indexEntry.Paket + ".zip", tempFile);

                                    // Extraction overwrites existing files. The entry is added to
                                    // handledPakets only after extraction succeeds, so a failed
                                    // zip is never reported as done.
                                    ExtrahiereZipDatei(tempFile, ZielOrdner);
                                    handledPakets.Add(indexEntry.Paket);
                                    VerweisManager.SendeNachricht($"Paket {indexEntry.Paket} von '{Paket.UpdElement.Url}' heruntergeladen.");
                                }
                            }
                        },
                        indexEntry => handledPakets.Contains(indexEntry.Paket));

                    // The last argument is true only when the running application is the
                    // AdminConsole and this manager handles Avenue.
                    dh.Starte(ZielOrdner, false, CopySource, CurrentAnwendung.ZephirPaket == ZephirPaket.AdminConsole && ZephirPaket == ZephirPaket.Avenue);

                    VerweisManager.SendeNachricht(ZephirPaket.LadeBezeichnungMitVersion(Paket.Version) + " erfolgreich nach '" + ZielOrdner + "' kopiert und entpackt.");

                    return ZielOrdner;
                }
                catch (Exception ex)
                {
                    // Zielordner here is already trimmed. If the target folder did not exist, this
                    // message wraps the "does not exist" error from above.
                    throw new Exception("Download von " + ZephirPaket.LadeBezeichnungMitVersion(Paket.Version) + " nach '" + Zielordner + "' fehlgeschlagen: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Extracts every file entry of the zip below ZielOrdner and overwrites existing files. Any
        /// entry that would resolve outside the target folder aborts with an exception.
        /// </summary>
        private void ExtrahiereZipDatei(string ZipDatei, string ZielOrdner)
        {
            var archive = ZipFile.OpenRead(ZipDatei);

            // The full path of the base folder always ends with a separator, so the prefix test
            // cannot accept a sibling folder. For example, with ZielOrdner C:\Pak, a file in
            // C:\Pak2 fails the test against "C:\Pak\".
            var basisOrdner = Path.GetFullPath(ZielOrdner);
            if (!basisOrdner.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basisOrdner += Path.DirectorySeparatorChar;
            }

            foreach (var entry in archive.Entries)
            {
                // Entries with an empty Name are directory entries and are skipped. The folders
                // they stand for are still created, as parents of the files they contain.
                if (entry.Name != string.Empty)
                {
                    // The combined path is normalised before the check, so an entry such as
                    // "..\x.dll" under C:\Pak resolves to C:\x.dll and is rejected.
                    var file = Path.GetFullPath(Path.Combine(ZielOrdner, entry.FullName));
                    if (!file.StartsWith(basisOrdner, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception("Der Eintrag '" + entry.FullName + "' liegt außerhalb des Ziel-Verzeichnisses '" + ZielOrdner + "'.");
                    }
                    DownloadHelper.ErstelleOrdner(Directory.GetParent(file).FullName);
                    entry.ExtractToFile(file, true);
                }
            }
        }

        /// <summary>
        /// Returns the packages that can be offered for a tenant at database version DbVersion. The
        /// filtering rule depends on ZephirPaket, and DbVersion is passed through Convert first.
        /// </summary>
        public IEnumerable<PaketManager.Paket> LadeVerfügbarePakete(Version DbVersion, PaketManager AvenueManagerFürDatenbank = null)
        {
            DbVersion = DbVersion?.Convert();

            // Admin packages do not depend on the database version.
            if (ZephirPaket == ZephirPaket.Admin)
            {
                return Pakete;
            }
            else if (ZephirPaket == ZephirPaket.Datenbank)
            {
                if (AvenueManagerFürDatenbank == null)
                {
                    // Database packages can only be offered together with Avenue versions, so the
                    // Avenue manager is required here.
                    throw new ArgumentNullException(nameof(AvenueManagerFürDatenbank));
                }

                // Verfügbare Datenbank-Pakete sind alle Datenbank-Pakete bei denen die Version größer gleich der aktuellen Datenbank-Version ist. 
                // Wird danach noch zusätzliche ein passendes Avenue-Paket gehabt, wird dieses zusätzlich zum Datenbank-Paket als verfügbar angeboten. 
                // Damit ist sichergestellt dass nur Avenue-Pakete mit einer möglichen Datenbank-Version angeboten werden.

                return Pakete.Where(w => w.Version >= DbVersion)
                    .Join(AvenueManagerFürDatenbank.Pakete.Select(s => s.Version?.Convert()).Concat(new[] { DbVersion }), a => a.Version, b => b, (a, b) => a)
                    .Distinct().ToList();
            }
            else if (ZephirPaket == ZephirPaket.Avenue || ZephirPaket == ZephirPaket.Services)
            {
                // Only packages whose converted version equals the tenant's database version are
                // kept. The result is lazy and is evaluated against Pakete as it is at enumeration
                // time.
                return Pakete.Where(w => w.Version.Convert() == DbVersion);
            }
            else if (ZephirPaket == ZephirPaket.Sprache)
            {
                return Pakete.Where(w => w.Version == VersionHelper.NullVersion); // Sprache hat keine Version
            }
            else if (ZephirPaket == ZephirPaket.Formular)
            {
                // Example: form packages 5.20, 5.22 and 5.24 with DbVersion 5.23 give only 5.22.
                // If every package is newer than the database, the result is empty.
                return Pakete.Where(w => w.Version <= DbVersion).OrderByDescending(o => o.Version).Take(1); // Nur jeweils das Aktuellste Formularpaket der Datenbank anbieten
            }
            else
            {
                throw new ArgumentException("ZephirPaket nicht berücksichtigt.");
            }
        }

        /// <summary>
        /// Führt den Download für alle Pakete durch. 
        /// Bei Datenbank-Paketen werden auch die darin enthaltenen Mandanten verändert.
        /// </summary>
        /// <returns>Gibt true zurück, wenn alles gepasst hat, bzw. false wenn die Operation abgebrochen wurde.</returns>
        public static bool ManageDownload(IProgressDialog ProgressDialog, List<MandantenEintrag> MandantEinträge, Dictionary<ZephirPaket, PaketManager> PaketManager, MandantenListe MandantenListe, bool IstAdminConsole, ZephirService NeuerZephirService = null, bool NeustartServices = false, Dictionary<MandantenEintrag, DbConnectionRaw> VerifizierteDatenbankVerbindungen = null)
        {
            // Alle gewünschten Pakete von den Servern auf die Platte herunterladen (werden auch noch nicht in die Mandanten installiert)
            PaketManager = PaketManager.Where(w => w.Value.AusgewähltePaket != null).ToDictionary(k => k.Key, v => v.Value);
            // Returns early when no package is selected and no service restart was requested. In
            // that case the admin lock check below is never reached.
            if (PaketManager.Count == 0 && !NeustartServices)
            {
                // Wurde kein neues Paket ausgewählt
                return true;
            }

            // Every tenant with an active admin lock is listed, and the whole run aborts before
            // anything is downloaded.
            if (MandantEinträge.Where(w => w.AdminSperre).Any())
            {
                throw new Exception("Bei einigen Mandanten ist die Admin-Sperre aktiv:\n\n" + string.Join("\n", MandantEinträge.Where(w => w.AdminSperre).Select(s => s.ToStringVerbindung(false))));
            }

            // The admin branch excludes all others: any other selected packages are ignored,
            // because the process exits at the end of this branch.
            if (PaketManager.TryGetValue(ZephirPaket.Admin, out var dmAdmin))
            {
                using (ProgressDialog.UseIndefinit(ZephirPaket.Admin.Bezeichnung))
                {
                    // Path.Combine with a single argument returns that argument unchanged.
                    var adminOrdner = Path.Combine(MandantenListe.AdminEinstellungen.AppOrdner);
                    DownloadHelper.ErstelleOrdner(adminOrdner);
                    var destinationDirectory = dmAdmin.Download(ProgressDialog, dmAdmin.AusgewähltePaket, adminOrdner);
                    // Old folders are deleted only if they are older than both the new package and
                    // the running version, and only beyond the newest AnzahlLokalerPakete of
                    // those. Example: local 1, 2, 3 and 4, new version 5, running version 4, keep
                    // 2. The candidates are 3, 2 and 1, and only 1 is deleted.
                    foreach (var Ver in dmAdmin.LadeLokaleOrdner(adminOrdner).Where(w => w.Item2 < dmAdmin.AusgewähltePaket.Version && w.Item2 < CurrentAnwendung.Version).OrderByDescending(o => o.Item2).Skip(MandantenListe.AdminEinstellungen.AnzahlLokalerPakete))
                    {
                        var Directory = Ver.Item1;
                        var Version = Ver.Item2;

                        // A failed deletion is only reported, and the update goes on.
                        try
                        {
                            Directory.Delete(true);
                            VerweisManager.SendeNachricht($"Altes Paket {ZephirPaket.Admin.LadePaketName(Version)} von Festplatte entfernt.");
                        }
                        catch (Exception ex)
                        {
                            VerweisManager.SendeNachricht($"Löschen des alten Pakets {ZephirPaket.Admin.LadePaketName(Version)} von Festplatte fehlgeschlagen.\n\n" + ex.Message);
                        }
                    }

                    // The shortcut points to the exe in the newly unpacked folder. If creating it
                    // fails, the exception is reported and the start still goes ahead.
                    if (VerweisManager.SendeNachricht(ZephirPaket.Admin.LadeBezeichnungMitVersion(dmAdmin.AusgewähltePaket.Version) +
                        " wurde erfolgreich installiert. Die Anwendung wird nun gestartet. Möchten Sie für die installierte Version einen Desktop-Shortcut erstellen bzw. den bestehenden aktualisieren?", null, MessageType.Question, MessageOptions.YesNo, null, MessageOutput.Direkt) == MessageOption.Yes)
                    {
                        try
                        {
                            Tools._Betriebssystem.WindowsTools.CreateDesktopShortcut(Path.Combine(destinationDirectory, ZephirPaket.Admin.ExeDatei), ZephirPaket.Admin.Bezeichnung);
                        }
                        catch (Exception ex)
                        {
                            VerweisManager.SendeAusnahme(ex);
                        }
                    }

                    // cmd waits four seconds and then starts the new exe. Environment.Exit is
                    // called right after, so the return below is never reached once the exit
                    // succeeds.
                    Process.Start("cmd.exe", $"/c timeout 4 & START \"Title\" \"{Path.Combine(destinationDirectory, ZephirPaket.Admin.ExeDatei)}\"");
                    Environment.Exit(0);
                    return true;
                }
            }
            else
            {
                // Datenbank-News anzeigen
                if (PaketManager.TryGetValue(ZephirPaket.Datenbank, out var dmDatenbank))
                {
                    // If the user cancels the news dialog, false is returned before any tenant is
                    // touched.
                    if (!Logik.VerweisManager.Instanz.ShowNewsDialog(dmDatenbank.AusgewähltePaket.Version, true, IstAdminConsole))
                    {
                        // Abbrechen
                        return false;
                    }

                    // Alle Datenbank-Pakete herunterladen (Vor-Versionen werden gebraucht, um ggf. mehrere Versionen auf einmal installieren zu können).
                    using (ProgressDialog.UseIndefinit(ZephirPaket.Datenbank.Bezeichnung))
                    {
                        // Each package in Pakete is downloaded into DatenbankOrdner, not just the
                        // selected one. Download throws on failure, and that aborts the whole run
                        // before any tenant is changed.
                        foreach (var Paket in dmDatenbank.Pakete)
                        {
                            dmDatenbank.Download(ProgressDialog, Paket, MandantenListe.AdminEinstellungen.DatenbankOrdner);
                        }
                    }
                }

                // Alle ausgewählten Mandanten durchgehen und Pakete installieren
                using (var progInc = ProgressDialog.UseIncrement(MandantEinträge.Count, "Mandanten", "werden aktualisiert"))
                {
                    // Tenants are processed one after another. An exception ends the loop: tenants
                    // already processed stay updated and later ones are not touched.
                    foreach (var me in MandantEinträge)
                    {
                        progInc.BeginIncrement(me.Bezeichnung);
                        VerweisManager.SendeNachricht($"Aktualisierung von Mandant '{me.Bezeichnung}'...");

                        // A connection verified earlier by the caller is used when one is
                        // available. Otherwise the tenant's database is verified now, and a
                        // failure aborts the run.
                        if (VerifizierteDatenbankVerbindungen == null || !VerifizierteDatenbankVerbindungen.TryGetValue(me, out var VerifizierteDbConnection))
                        {
                            if (!me.VerifiziereDatenbank(out VerifizierteDbConnection, false, true))
                            {
                                throw new Exception($"Datenbank-Verifizierung des Mandanten '{me.Bezeichnung}' fehlgeschlagen.");
                            }
                        }

                        // ReplaceMainConnection returns the previous main connection, which the
                        // finally block puts back. Until then, every DbConnection.Current query
                        // below runs against this tenant's database.
                        var temporaryDbConnection = DbConnection.Current.ReplaceMainConnection(VerifizierteDbConnection);
                        try
                        {
                            // Datenbank-Update durchführen -----------
                            if (PaketManager.TryGetValue(ZephirPaket.Datenbank, out dmDatenbank))
                            {
                                // Dienste dieses Mandanten stoppen
                                ServiceManager.StoppeAlleServices(ProgressDialog, me.ZephirServices.Values.Select(s => new ServiceManager(me, s.ZephirServiceTyp, s)), false);

                                // The tenant's services are stopped before the update. They are
                                // started again only in the services section further down.
                                using (ProgressDialog.UseIndefinit(ZephirPaket.Datenbank.Bezeichnung))
                                {
                                    // DatenbankUpdate durchführen
                                    new DatenbankManager(ProgressDialog, MandantenListe).DbUpdate(me, dmDatenbank.AusgewähltePaket.Version);
                                }
                            }


                            // Avenue-Pakete herunterladen -----------  
                            if (PaketManager.TryGetValue(ZephirPaket.Avenue, out var dmAvenue))
                            {
                                using (ProgressDialog.UseIndefinit(ZephirPaket.Avenue.Bezeichnung))
                                {
                                    // The check uses the tenant's DatenbankVersion at this point,
                                    // that is after any database update above. A mismatch aborts
                                    // the run.
                                    if (dmAvenue.AusgewähltePaket.Version.Convert() != me.DatenbankVersion)
                                    {
                                        throw new Exception($"DB-Version {me.DatenbankVersion.Format(false)} von Mandant '{me.Bezeichnung}' weicht von Zielpaket {ZephirPaket.Avenue.LadePaketName(dmAvenue.AusgewähltePaket.Version)} ab.");
                                    }

                                    if (!string.IsNullOrWhiteSpace(me.AvenueUpdatePfad))
                                    {
                                        dmAvenue.Download(ProgressDialog, dmAvenue.AusgewähltePaket, me.AvenueUpdatePfad);
                                        // Modifiziert marks the tenant entry as changed after its
                                        // Avenue target version has been stamped.
                                        me.Modifiziert = true;
                                        me.AvenueZielVersion = dmAvenue.AusgewähltePaket.Version;
                                        VerweisManager.SendeNachricht($"Avenue-Ziel-Version von Mandant '{me.Bezeichnung}' gestempelt auf {me.AvenueZielVersion.Format(true)}.");

                                        // Wenn AvenueVersion unterschritten wird (Beispiel: Avenue-min-Version ist 5.21.1/WS1022. Avenue wird auf 5.22.1/WS1104 gesetzt. Nun Avenue-min-Version auf null setzen).
                                        if (me.AvenueMinVersion != null && me.AvenueZielVersion.Convert() != me.AvenueMinVersion.Convert())
                                        {
                                            me.AvenueMinVersion = null;
                                            VerweisManager.SendeNachricht($"Avenue-Minimal-Version von Mandant '{me.Bezeichnung}' zurückgesetzt.");
                                        }
                                        
                                        // This is the lowest Avenue target version among all
                                        // tenants whose target converts to the same version as the
                                        // selected package. The current tenant counts, since its
                                        // target was just set.
                                        var minBenötigteVersion = MandantenListe.MandantEntries.Where(m => m.AvenueZielVersion?.Convert() == dmAvenue.AusgewähltePaket.Version.Convert()).Min(m => m.AvenueZielVersion);

                                        // Die letzten Avenue-Pakete, die nach dem Download möglicherweise zu viel auf der Platte liegen, wieder entfernen
                                        foreach (var Ver in dmAvenue.LadeLokaleOrdner(me.AvenueUpdatePfad).Where(w => w.Item2 < minBenötigteVersion && w.Item2.Convert() == minBenötigteVersion.Convert()).OrderByDescending(o => o.Item2).Skip(MandantenListe.AdminEinstellungen.AnzahlLokalerPakete))
                                        {
                                            // Only folders of the same converted version that are
                                            // older than that minimum reach this point, and only
                                            // those beyond the newest AnzahlLokalerPakete of them.
                                            // Folders of other converted versions are never
                                            // deleted here.
                                            var Directory = Ver.Item1;
                                            var Version = Ver.Item2;

                                            try
                                            {
                                                Directory.Delete(true);
                                                VerweisManager.SendeNachricht($"Altes Paket {ZephirPaket.Avenue.LadePaketName(Version)} von Festplatte entfernt.");
                                            }
                                            catch (Exception ex)
                                            {
                                                VerweisManager.SendeNachricht($"Löschen des alten Pakets {ZephirPaket.Avenue.LadePaketName(Version)} von Festplatte fehlgeschlagen.\n\n" + ex.Message);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without an update folder nothing is downloaded, and the
                                        // tenant's Avenue versions stay unchanged.
                                        VerweisManager.SendeNachricht("Dem Mandanten wurde kein Update-Verzeichnis hinterlegt.");
                                    }
                                }
                            }

                            // Sprachpaket Importieren -----------             
                            if (PaketManager.TryGetValue(ZephirPaket.Sprache, out var dmSprachpaket))
                            {
                                // In bestimmten Mandanten wurden die Sprachen, inklusive der Datenbank, manuell korrigiert.
                                // Bei Auslieferung in diese Mandanten soll die folgende Sprachsynchronisation verhindert werden:
                                if (me.Host?.ToLower() != "av-test.example" || me.Datenbank?.ToLower() != "formulare")
                                {
                                    // One importer instance is reused for every language of this
                                    // tenant.
                                    var si = new SprachImport();

                                    // The ORDER BY puts 'ger' first, because false sorts before
                                    // true. Join keeps that order. Tenant languages with no
                                    // matching IsoCode value or no file in the package are
                                    // dropped.
                                    var pakete = DbConnection.Current.getSingleColumn("SELECT ISO639_2B FROM mandantensprache ORDER BY ISO639_2B != 'ger'").Cast<object>()
                                        .Join(EnumWrapper.GetValues<IsoCode>(), s => s.ToString().ToUpper(), i => i.CodeUpper, (s, i) => i)
                                        .Join(dmSprachpaket.AusgewähltePaket.Unterelemente, s => s, u => u.IsoCode, (s, u) => u).ToList();
                                    using (var progSprachen = ProgressDialog.UseIncrement(pakete.Count, Sprachtools.Translate("Sprachen"), Sprachtools.Translate("werden importiert")))
                                    {
                                        foreach (var p in pakete)
                                        {
                                            progSprachen.BeginIncrement(p.IsoCode.Bezeichnung);

                                            try
                                            {
                                                // The suffix marks the download as a
                                                // bzip2-compressed XML file.
                                                var tempFile = Path.GetTempFileName() + ".xml.bz2";
                                                UpdHelper.DownloadDatei(p.Url, tempFile);

                                                var version = me.DatenbankVersion.ToString();
                                                if (version.Count(c => c == '.') == 3)
                                                {
                                                    version = version.Substring(0, version.LastIndexOf('.'));
                                                    var suffix = version.Split('.');
                                                    if (suffix[2].Length == 1) version = suffix[0] + "." + suffix[1] + ".0" + suffix[2];
                                                }


                                                si.Import(ProgressDialog, tempFile, out var stdOut, null, version);
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failed language import aborts the whole run and
                                                // keeps the original exception.
                                                throw new Exception($"Download und Import von '{p.Url}' fehlgeschlagen. " + ex.Message, ex);
                                            }

                                            VerweisManager.SendeNachricht($"Sprache {p.IsoCode.Bezeichnung} erfolgreich in Mandant '{me.Bezeichnung}' eingespielt.");
                                        }
                                    }
                                }

                                // Sprachstand von Mandant setzen
                                if (dmSprachpaket.AusgewähltePaket.Unterelemente.Any())
                                {
                                    // This step is outside the host and database check, so the
                                    // language stand is set even when the import above was
                                    // skipped. It is also written to the global registry.
                                    me.SpracheStand = dmSprachpaket.AusgewähltePaket.PaketStand;
                                    GlobalRegistryHelper.SetValue("SpracheStand", null, GlobalGroup.Intern, me.SpracheStand.Value.Zeitpunkt);
                                    VerweisManager.SendeNachricht($"Sprach-Stand von Mandant '{me.Bezeichnung}' gesetzt auf {me.SpracheStand}.");
                                }
                            }

                            // Formular Importieren -----------                
                            if (PaketManager.TryGetValue(ZephirPaket.Formular, out var dmFormular))
                            {
                                // Maps each form ID to the first package file that produced it. It
                                // is used to skip duplicates and, further down, to decide which
                                // forms are locked.
                                var synchro = new Dictionary<int, UpdElement>();

                                using (var progFormulare = ProgressDialog.UseIncrement(dmFormular.AusgewähltePaket.Unterelemente.Count, Sprachtools.Translate("Formulare"), Sprachtools.Translate("werden importiert")))
                                {
                                    KernelBase.CreateKernel(); // um die ganzen Formular-Module für die Namen der Formularmasken freizugeben

                                    // Form names are stored under the German language ID, whatever
                                    // the file's own language.
                                    var sprachID = Sprache.GetSprachId(IsoCode.GER);
                                    var zähler = 0;
                                    foreach (var Unterbaum in dmFormular.AusgewähltePaket.Unterelemente)
                                    {
                                        progFormulare.BeginIncrement(Unterbaum.ElementName);

                                        try
                                        {
                                            // The regex groups come from FormularDateiMuster. The
                                            // ID is built from module, mask, sub-mask and variant
                                            // only, so files that differ only in language or name
                                            // map to the same ID.
                                            var formularID = FormularModul.Tools.EncodeID(EnumWrapper.GetByID<ModulNummer>(int.Parse(Unterbaum.Treffer.Groups["modul"].Value)),
                                                (Maske)int.Parse(Unterbaum.Treffer.Groups["maske"].Value), (SubMaske)int.Parse(Unterbaum.Treffer.Groups["submaske"].Value), int.Parse(Unterbaum.Treffer.Groups["variante"].Value));

                                            // When IDs collide, the first file in listing order
                                            // wins and later ones are skipped.
                                            if (synchro.TryGetValue(formularID, out var SyncFormular))
                                            {
                                                VerweisManager.SendeNachricht($"Formular '{Unterbaum.ElementName}' wird übersprungen, da identisch wie bereits synchronisiertes Formular '{SyncFormular.ElementName}'.");
                                                continue; // Formular wurde bereits synchronisiert
                                            }

                                            synchro.Add(formularID, Unterbaum);

                                            Formular Formular;
                                            // A form that exists is loaded from the database. A
                                            // new one starts at version 0, so it is saved as
                                            // version 1.
                                            if (Convert.ToInt32(DbConnection.Current.getScalar("SELECT COUNT(*) FROM formulare WHERE FormularID=" + formularID.ToString())) > 0)
                                            {
                                                Formular = new Formular(formularID);
                                            }
                                            else
                                            {
                                                Formular = new Formular() { ID = formularID, Version = 0 };
                                            }

                                            var tableName = UpdHelper.KorrigiereUtf8IndexZeile(Unterbaum.ElementName);

                                            // An unchanged form keeps its entry in synchro, so it
                                            // is not locked further down, but it is neither
                                            // downloaded nor counted.
                                            if (!Formular.IstNeu && Formular.Änderungsdatum?.Datum == Unterbaum.Zeitstempel && Formular.Dateiname == tableName)
                                            {
                                                continue; // Formular aus index.txt hat die gleiche Änderungszeit. Nicht neu herunterladen.
                                            }

                                            var tempFile = Path.GetTempFileName();
                                            UpdHelper.DownloadDatei(Unterbaum.Url, tempFile);

                                            Formular.SetBezeichnung(UpdHelper.KorrigiereUtf8IndexZeile(Unterbaum.Treffer.Groups["name"].Value), sprachID);
                                            Formular.SpracheID = Unterbaum.IsoCode == IsoCode.ALL ? null : new System.Nullable<int>(Sprache.GetSprachId(Unterbaum.IsoCode));
                                            Formular.Dateiname = tableName;

                                            // The whole download is read into memory, compressed
                                            // with bzip2 at level 9 and stored as the form's data.
                                            // A non-zero error code from BzipStream aborts this
                                            // form.
                                            using (var io = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                            {
                                                var daten = new byte[io.Length];
                                                io.Read(daten, 0, (int)io.Length);
                                                var bz2Daten = BzipStream.Compress(daten, 9);
                                                if (BzipStream.GetLastError() != 0)
                                                {
                                                    throw new Exception(Sprachtools.Translate("Das Formular konnte nicht komprimiert werden."));
                                                }

                                                Formular.Daten = bz2Daten;
                                            }

                                            // Every save of a changed form raises its version by
                                            // one and takes the file's time stamp as its change
                                            // date.
                                            Formular.Version++;
                                            Formular.Änderungsdatum = Unterbaum.Zeitstempel;

                                            if (me.DatenbankVersion < new Version(4, 3, 1))
                                            {
                                                //bis DbVersion 4.3.1 muss die FormularGrpID immer aktualisiert werden
                                                Formular.FormularGrpID = Formular.FormularGrpID ?? 0;
                                            }

                                            // zähler counts only forms that were actually saved,
                                            // which is why the message below reports both totals.
                                            Formular.SpeichereDatensatz();
                                            zähler++;

                                            VerweisManager.SendeNachricht($"Formular '{new DatabaseLibrary.JSON.ZJson(IsoCode.GER, Formular.BezeichnungSprachText.JSON_String).GetString()}' erfolgreich synchronisiert.");
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new Exception($"Download und Import von '{Unterbaum.Url}' fehlgeschlagen. " + ex.Message, ex);
                                        }
                                    }

                                    VerweisManager.SendeNachricht($"{dmFormular.AusgewähltePaket.Unterelemente.Count} Formulare mit Mandant '{me.Bezeichnung}' synchronisiert. {zähler} Formulare haben sich geändert.");

                                    // Formular-Stand des Mandanten setzen
                                    if (dmFormular.AusgewähltePaket.Unterelemente.Any())
                                    {
                                        // The form stand is set only when the package has
                                        // sub-elements. Its version and time are also written to
                                        // the global registry.
                                        me.FormularStand = dmFormular.AusgewähltePaket.PaketStand;
                                        GlobalRegistryHelper.SetValue("FormularVersion", null, GlobalGroup.Intern, me.FormularStand.Value.Version?.Format(false));
                                        GlobalRegistryHelper.SetValue("FormularStand", null, GlobalGroup.Intern, me.FormularStand.Value.Zeitpunkt);
                                        VerweisManager.SendeNachricht($"Formular-Stand von Mandant '{me.Bezeichnung}' gesetzt auf {me.FormularStand}.");
                                    }
                                }

                                // Altformulare sperren
                                if (dmFormular.AusgewähltePaket.Unterelemente.Count >= 100)
                                {
                                    // This runs only when the package holds at least 100 form
                                    // files. Every form in the database with a variant up to 511
                                    // and no entry in synchro is locked, and forms already locked
                                    // are left as they are.
                                    using (ProgressDialog.UseIndefinit(Sprachtools.Translate("Alte Formulare deaktivieren")))
                                    {
                                        foreach (var formularID in DbConnection.Current.getSingleColumn_Int32("SELECT FormularID FROM formulare"))
                                        {
                                            FormularModul.Tools.DecodeID(formularID, out var Modul, out var Maske, out var SubMaske, out var Variante);
                                            if (Variante <= 511 && !synchro.ContainsKey(formularID))
                                            {
                                                var Formular = new Formular(formularID);

                                                if (!Formular.Gesperrt)
                                                {
                                                    Formular.Gesperrt = true;
                                                    Formular.SpeichereDatensatz();
                                                    VerweisManager.SendeNachricht($"Formular '{new DatabaseLibrary.JSON.ZJson(IsoCode.GER, Formular.BezeichnungSprachText.JSON_String).GetString()}' gesperrt da veraltet.");
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Neue Services installieren -----------   
                            if (NeustartServices || PaketManager.ContainsKey(ZephirPaket.Services))
                            {
                                // This section runs when a restart was requested or a services
                                // package is selected. Only services with IstInstallerPc are
                                // stopped, updated and restarted.
                                using (ProgressDialog.UseIndefinit(ZephirPaket.Services.Bezeichnung))
                                {
                                    // Serviceinformationen von Mandant holen und Services kurz stoppen
                                    var ServiceManagerListe = me.ZephirServices.Values.Where(w => w.IstInstallerPc)
                                        .Select(s => new ServiceManager(me, s.ZephirServiceTyp, s)).ToList();
                                    // The third argument is true only when a services package is
                                    // selected.
                                    ServiceManager.StoppeAlleServices(ProgressDialog, ServiceManagerListe, PaketManager.ContainsKey(ZephirPaket.Services));

                                    if(PaketManager.TryGetValue(ZephirPaket.Services, out var dmServices))
                                    {
                                        // Die Services-Version muss der Datenbank-Version des Mandanten entsprechen
                                        if (dmServices.AusgewähltePaket.Version.Convert() != me.DatenbankVersion)
                                        {
                                            throw new Exception($"DB-Version {me.DatenbankVersion.Format(false)} von Mandant '{me.Bezeichnung}' weicht von Zielpaket {dmServices.ZephirPaket.LadePaketName(dmServices.AusgewähltePaket.Version)} ab.");
                                        }

                                        // Services are grouped by ServicePfad, so each folder is
                                        // downloaded only once and then every service in it is
                                        // stamped. NeuerZephirService is included in the stamping
                                        // but is not saved here.
                                        foreach (var Z in ServiceManagerListe.Select(s => s.ZephirService).Concat(NeuerZephirService == null ? new ZephirService[0] : new[] { NeuerZephirService }).GroupBy(g => g.ServicePfad))
                                        {
                                            dmServices.Download(ProgressDialog, dmServices.AusgewähltePaket, Z.Key);
                                            foreach (var Z2 in Z)
                                            {
                                                Z2.SetModified();
                                                Z2.Version = dmServices.AusgewähltePaket.Version;
                                                if (Z2 != NeuerZephirService)
                                                {
                                                    Z2.Save();
                                                }
                                                VerweisManager.SendeNachricht($"Service '{Z2.AnzeigeName}' von Mandant '{me.Bezeichnung}' gestempelt auf {dmServices.AusgewähltePaket.Version.Format(true)}.");
                                            }                                        
                                        }
                                    }

                                    // Dienste dieses Mandanten wieder starten
                                    ServiceManager.StartAlleServices(ProgressDialog, ServiceManagerListe);
                                }
                            }
                        }
                        finally
                        {
                            // This always runs, even after a failure. It removes the tenant's
                            // verified connection from the caller's dictionary, closes it and
                            // restores the previous main connection.
                            VerifizierteDatenbankVerbindungen?.Remove(me);
                            VerifizierteDbConnection.Close();
                            DbConnection.Current.ReplaceMainConnection(temporaryDbConnection);
                        }
                    }
                }

                // This is reached only when every tenant was processed without an exception.
                return true;
            }
        }
        /// <summary>
        /// Checks the stable channel for admin packages and offers to install the newest one. Any
        /// failure, including a rethrow from the inner catch, ends in the outer catch, where it is
        /// reported and not propagated.
        /// </summary>
        public static void AdminCheckUpdate(IProgressDialog ProgressDialog, MandantenListe MandantenListe, bool IstAdminConsole)
        {
            try
            {
                var newPakets = new PaketManager(ProgressDialog, ZephirPaket.Admin, PatchKanal.Stabil, IstAdminConsole);

                bool doUpdate = false;
                // The folder two levels above the running assembly is compared with AppOrdner,
                // because Download unpacks admin packages into a version sub-folder of AppOrdner.
                // If they differ, installing is offered even when no newer version exists.
                if (newPakets.Pakete.Count > 0 && !Util.IsEqualPath(MandantenListe.AdminEinstellungen.AppOrdner, Path.GetDirectoryName(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)))
                    // Die Anwendung wird aus dem falschen Verzeichnis ausgeführt. Trotzdem neue Version abfragen
                    && VerweisManager.SendeNachricht($"{ZephirPaket.Admin.Bezeichnung} wurde nur temporär heruntergeladen. " +
                        $"Soll es jetzt im endgültigen Programmverzeichnis installiert werden?", null, MessageType.Question, MessageOptions.YesNo) == MessageOption.Yes)
                {
                    doUpdate = true; // do update
                }
                else if (newPakets.Pakete.Count > 0 && CurrentAnwendung.Version < newPakets.Pakete.Max(m => m.Version)
                    && VerweisManager.SendeNachricht($"Es liegt eine neuere Version von {ZephirPaket.Admin.Bezeichnung} vor. Anwendung jetzt aktualisieren?", null, MessageType.Question, MessageOptions.YesNo) == MessageOption.Yes)
                {
                    doUpdate = true; // do update
                }

                if (doUpdate)
                {
                    // The highest version is selected, and the admin branch of ManageDownload is
                    // used with an empty tenant list.
                    newPakets.AusgewähltePaket = newPakets.Pakete.OrderBy(o => o.Version).Last();

                    try
                    {
                        ProtokollCache.BeginCache(false);
                        ManageDownload(ProgressDialog, new List<MandantenEintrag>(), new Dictionary<ZephirPaket, PaketManager>() { { newPakets.ZephirPaket, newPakets } }, MandantenListe, IstAdminConsole);
                    }
                    catch(Exception ex)
                    {
                        // The exception is reported here only when the cache already holds
                        // entries. It is then rethrown and reported again by the outer catch.
                        if (!ProtokollCache.IsEmpty)
                        {
                            VerweisManager.SendeAusnahme(ex);
                        }
                        throw;
                    }
                    finally
                    {
                        // Admin-Updates... sollen alle gemeldet werden. das bestehende Cache zu löschen führt dazu, dass sonstige Meldungen verloren gehen...
                        ProtokollCache.EndCache(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Neue Version kann nicht ermittelt werden, aber Anwendung weiter aufrufbar
                VerweisManager.SendeAusnahme(ex, "Suche nach neuer SyneLin Version fehlgeschlagen. " + ex.Message);
            }
        }
        /// <summary>
        /// Wraps one server listing entry. For languages and forms it also lists the package's
        /// individual files as Unterelemente.
        /// </summary>
        public class Paket
        {
            /// <summary>
            /// The names of language files and form files must match these patterns. The named
            /// groups of the form pattern are what ManageDownload reads through Treffer.Groups.
            /// </summary>
            public static string SpracheDateiMuster { get; } = "^" + ZephirPaket.Sprache.PaketKey + "_" + IsoCode.GetPattern() + ".xml.bz2$";
            public static string FormularDateiMuster { get; } = "^" + ZephirPaket.Formular.PaketKey + "_" + Util.GetRegexGroup("modul", @"\d+") + "_" + Util.GetRegexGroup("maske", @"\d+") + "_" + Util.GetRegexGroup("submaske", @"\d+") + "_" + Util.GetRegexGroup("variante", @"\d+") + "_" + IsoCode.GetPattern() + "_" + Util.GetRegexGroup("name", ".+") + ".rpt$";

            public Paket(ZephirPaket ZephirPaket, UpdElement UpdElement, bool IstAdminConsole)
            {
                this.ZephirPaket = ZephirPaket;
                this.UpdElement = UpdElement;

                // For patch kinds, the package's own sub-folder is appended to the Url of the
                // given UpdElement. That object is changed in place.
                if (this.ZephirPaket.Flags.HasFlag(ZephirPaket.PaketFlags.IstPatch))
                {
                    UpdElement.Url += '/' + this.ZephirPaket.LadePaketName(Version);
                }

                // For kinds other than languages and forms, Unterelemente stays null.
                if (ZephirPaket == ZephirPaket.Sprache)
                {
                    Unterelemente = UpdHelper.SucheOrdner(this.UpdElement.Url, SpracheDateiMuster, IstAdminConsole);
                }
                else if (ZephirPaket == ZephirPaket.Formular)
                {
                    Unterelemente = UpdHelper.SucheOrdner(this.UpdElement.Url, FormularDateiMuster, IstAdminConsole);
                }
            }

            public ZephirPaket ZephirPaket { get; set; }
            public UpdElement UpdElement { get; }
            public Version Version => UpdElement.Version;
            public List<UpdElement> Unterelemente { get; set; }
            /// <summary>
            /// Combines the version with the newest file time stamp. When there are no files,
            /// DateTime.MinValue is used.
            /// </summary>
            public MandantenEintrag.PaketStand PaketStand => new MandantenEintrag.PaketStand(Version, Unterelemente.Count == 0 ? DateTime.MinValue : Unterelemente.Max(m => m.Zeitstempel));
            /// <summary>
            /// Max over nullable values gives null for an empty list, not an exception.
            /// </summary>
            public DateTime? MaxZeitstempel => Unterelemente.Max(m => (DateTime?)m.Zeitstempel);
        }
    }
}
