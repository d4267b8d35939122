/*
 * Updates a target folder from a downloaded file index and rolls the folder back if anything
 * fails. Starte runs the steps in order: InitZiel derives every path, and InitVorlage picks a
 * template folder that has an index.txt. InitIndex downloads the new index to indexTarget.txt, and
 * InitSicherung moves the current files into _Backup. Download then fills the folder from template
 * copies or the downloader delegate, and SäubereSicherung prunes empty backup folders. The steps
 * share state only through instance fields, so each one depends on the fields set before it.
 * Static helpers compare the installed version with the client's stamped version and the patch
 * channel, and a timer repeats that check periodically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using Tools;

using Daten;

using System.IO;

using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using System.Threading;
using WindowsControlLibrary.Base;

namespace SyneLin
{
    /// <summary>
    /// Each Starte call overwrites the per-run fields, so two runs on one instance at the same time
    /// would share and corrupt each other's paths.
    /// </summary>
    public class DownloadHelper
    {
        /// <summary>
        /// DateiDownloader receives an index entry and a full destination file path and must write
        /// the file there. DateiHandled is optional; when it returns true for a non-OPT entry,
        /// Download leaves that entry alone.
        /// </summary>
        public DownloadHelper(IProgressDialog ProgressManager, Action<IndexEintrag, string> DateiDownloader, Func<IndexEintrag, Boolean> DateiHandled = null)
        {
            progressManager = ProgressManager;
            dateiDownloader = DateiDownloader;
            dateiHandled = DateiHandled;
        }

        /// <summary>
        /// Static, so it is shared by all instances; InitVersionPopupTimer disposes and replaces
        /// it.
        /// </summary>
        private static Timer popupTimer;
        private IProgressDialog progressManager;
        private Action<IndexEintrag, String> dateiDownloader;
        private Func<IndexEintrag, Boolean> dateiHandled;
        /// <summary>
        /// Entries parsed from indexTarget.txt by InitIndex; Download iterates them and fails if
        /// this is still null.
        /// </summary>
        private List<IndexEintrag> zielIndex;
        /// <summary>
        /// Keyed by DateiName. It is null when no template exists, and Download only reads it after
        /// checking that a template file exists.
        /// </summary>
        private Dictionary<String, IndexEintrag> vorlageIndex;
        /// <summary>
        /// Text of the step in progress; Starte puts it into the exception message so the user sees
        /// where the update stopped.
        /// </summary>
        private String aktuelleAufgabe;

        /// <summary>
        /// Set only when LoginOrdnerAlsNeu is true. Files beneath it are neither backed up nor
        /// restored, and new versions are written below Login\_new instead.
        /// </summary>
        private String loginOrdner;
        private String loginOrdnerNeu;
        private String rückgängiginstalliereIOrdner;
        private String sicherungsOrdner;
        /// <summary>
        /// Source of reusable copies; InitSicherung redirects it to _Backup when it was the target
        /// folder itself.
        /// </summary>
        private String vorlageOrdner;
        private String zielOrdner;
        /// <summary>
        /// The new index is kept under this name until Download finishes and renames it to
        /// index.txt, so index.txt only appears after a complete run.
        /// </summary>
        private String zielIndexDatei;

        /// <summary>
        /// For each index entry, Download either reuses the template copy or calls the downloader.
        /// OPT entries are always downloaded, with the template as a fallback; other entries reuse
        /// the template only when it is verifiably identical.
        /// </summary>
        private void Download()
        {
            aktuelleAufgabe = "Download";
            using (var inkrement = progressManager.UseIncrement(zielIndex.Count, "Dateien", "kopieren"))
            {
                foreach (IndexEintrag zielDatei in zielIndex)
                {
                    inkrement.BeginIncrement(zielDatei.DateiName);
                    aktuelleAufgabe = "Download von '" + zielDatei.DateiName + "'";

                    // Despite the name this is a file path: DateiName "Bin\a.dll" with zielOrdner
                    // "C:\App" gives "C:\App\Bin\a.dll".
                    String andererZielOrdner = Path.Combine(zielOrdner, zielDatei.DateiName);
                    String andererVorlageOrdner = vorlageOrdner == null ? null : Path.Combine(vorlageOrdner, zielDatei.DateiName);
                    // A name such as "..\x.dll" resolves outside the folder and aborts the whole
                    // run, which makes Starte restore the backup.
                    if (!LiegtInOrdner(zielOrdner, andererZielOrdner)
                        || (andererVorlageOrdner != null && !LiegtInOrdner(vorlageOrdner, andererVorlageOrdner)))
                        throw new Exception("Ungültiger Dateiname im Index: '" + zielDatei.DateiName + "'");

                    // Entries that point into _Backup or _Uninstall are skipped, so the index
                    // cannot overwrite the backup being worked from.
                    if (Util.IsParentDirectory(sicherungsOrdner, Path.GetDirectoryName(andererZielOrdner))
                        || Util.IsParentDirectory(rückgängiginstalliereIOrdner, Path.GetDirectoryName(andererZielOrdner)))
                        continue;
                    // For Login files the live file becomes the template, and the new file goes to
                    // a path where the first "Login\" is replaced by "Login\_new\". For example,
                    // "Login\a.cfg" becomes "Login\_new\a.cfg".
                    if (loginOrdner != null && Util.IsParentDirectory(loginOrdner, Path.GetDirectoryName(andererZielOrdner)))
                    {
                        if (vorlageOrdner != null)
                            andererVorlageOrdner = andererZielOrdner;
                        andererZielOrdner = Path.Combine(zielOrdner, zielDatei.DateiName.ErsetzeErstes(@"Login\", @"Login\_new\"));
                    }
                    ErstelleOrdner(Path.GetDirectoryName(andererZielOrdner));
                    // Stays null when there is no template, and then VorlageExistent is false.
                    var FlugZeugVorlage = andererVorlageOrdner == null ? null : new FileInfo(andererVorlageOrdner);
                    Boolean VorlageExistent = FlugZeugVorlage != null ? FlugZeugVorlage.Exists : false;
                    // OPT entries are downloaded unconditionally and have size 0 from ParseIndex.
                    // If the downloader produced no file, an existing template is used instead.
                    // The template is moved only when it lies in _Backup outside Login, so a live
                    // Login file is copied and stays in place.
                    if (zielDatei.Paket == IndexEintrag.OptPaket)
                    {
                        dateiDownloader(zielDatei, andererZielOrdner);
                        if (!File.Exists(andererZielOrdner) && VorlageExistent)
                            if (vorlageOrdner == sicherungsOrdner
                                && (loginOrdner == null || !Util.IsParentDirectory(loginOrdner, Path.GetDirectoryName(andererVorlageOrdner))))
                                FlugZeugVorlage.MoveTo(andererZielOrdner);
                            else
                                FlugZeugVorlage.CopyTo(andererZielOrdner);
                    }
                    else
                    {
                        // The delegate is null-checked: with no delegate the comparison is false
                        // and processing continues.
                        if (dateiHandled?.Invoke(zielDatei) == true) continue;
                        IndexEintrag VorlageIndex;
                        // A template is reused only if it exists, appears in the template index
                        // with the same hash, and its actual length equals the size in the new
                        // index. Any mismatch leads to a download.
                        if (VorlageExistent && vorlageIndex.TryGetValue(zielDatei.DateiName, out VorlageIndex)
                            && zielDatei.Hash == VorlageIndex.Hash && FlugZeugVorlage.Length == zielDatei.Größe)
                        { // Vorlagedatei existiert und ist gültig
                            // A valid template under Login needs no action because the live file
                            // is already correct, so nothing is written to Login\_new. Moving out
                            // of _Backup consumes that backup copy.
                            if (loginOrdner == null || !Util.IsParentDirectory(loginOrdner, Path.GetDirectoryName(andererVorlageOrdner)))
                                if (vorlageOrdner == sicherungsOrdner)
                                    FlugZeugVorlage.MoveTo(andererZielOrdner);
                                else
                                    FlugZeugVorlage.CopyTo(andererZielOrdner);
                        }
                        else
                            dateiDownloader(zielDatei, andererZielOrdner);
                    }
                }
            }
            // The old index.txt was moved to _Backup by InitSicherung, so File.Move does not
            // collide with an existing destination.
            aktuelleAufgabe = "Umbenennung von '" + zielIndexDatei + "'";
            File.Move(zielIndexDatei, Path.Combine(zielOrdner, "index.txt"));
        }

        /// <summary>
        /// The check appends a separator so that "C:\App" does not accept "C:\AppX\f". GetFullPath
        /// resolves ".." first, and the comparison ignores case.
        /// </summary>
        private static Boolean LiegtInOrdner(String Ordner, String Pfad)
        {
            String basis = Path.GetFullPath(Ordner + Path.DirectorySeparatorChar);
            if (!basis.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basis += Path.DirectorySeparatorChar;
            return Path.GetFullPath(Pfad).StartsWith(basis, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A leftover indexTarget.txt is deleted before the download. Any download or parse error
        /// is rethrown with a German prefix; Starte calls this before its try, so such a failure
        /// changes nothing on disk.
        /// </summary>
        private void InitIndex()
        {
            using (progressManager.UseIndefinit("Index initialisieren"))
            {
                if (File.Exists(zielIndexDatei))
                    File.Delete(zielIndexDatei);
                try
                {
                    dateiDownloader(IndexEintrag.Index, zielIndexDatei);
                    zielIndex = IndexEintrag.ParseIndex(zielIndexDatei);
                }
                catch (Exception ex)
                {
                    throw new Exception("Fehler beim Download der Index-Datei. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// One index line: package, hash, size in bytes and a path relative to the target folder.
        /// </summary>
        public class IndexEintrag
        {
            public IndexEintrag(String Paket, String Hash, Int32 Größe, String DateiName)
            {
                this.Paket = Paket;
                this.Hash = Hash;
                this.Größe = Größe;
                this.DateiName = DateiName;
            }

            /// <summary>
            /// Each UTF-8 line is split on tabs into Paket, Hash, Größe and DateiName. The size is
            /// not parsed for OPT lines, but four fields are still required. A short or empty line
            /// throws IndexOutOfRangeException, and a non-numeric size throws FormatException.
            /// </summary>
            public static List<IndexEintrag> ParseIndex(String DateiPfad)
            {
                return File.ReadAllLines(DateiPfad, Encoding.UTF8)
                    .Select(s => s.Split('\t'))
                    .Select(s => new IndexEintrag(s[0], s[1], s[0] == IndexEintrag.OptPaket ? 0 : Convert.ToInt32(s[2]), s[3]))
                    .ToList();
            }

            /// <summary>
            /// A pseudo entry handed to the downloader to fetch the index file itself; its Paket
            /// and Hash are null.
            /// </summary>
            public static IndexEintrag Index { get; } = new IndexEintrag(null, null, 0, "index.txt");
            public static String OptPaket { get; } = "OPT";
            public Int32 Größe { get; private set; }
            public String DateiName { get; private set; }
            public String Hash { get; private set; }
            public String Paket { get; private set; }
        }

        /// <summary>
        /// Moves every target file into the same relative path under _Backup, replacing older
        /// backup copies. It skips indexTarget.txt, _Backup, _Uninstall and Login. It then deletes
        /// the remaining top-level folders and Login\_new.
        /// </summary>
        private void InitSicherung()
        {
            aktuelleAufgabe = "Backup initialisieren";
            using (progressManager.UseIndefinit(aktuelleAufgabe))
            {
                ErstelleOrdner(sicherungsOrdner);

                // The list is materialized first because files are moved into _Backup, which lies
                // inside the folder being enumerated.
                foreach (String datei in Directory.EnumerateFiles(zielOrdner, "*.*", SearchOption.AllDirectories).ToList())
                {
                    aktuelleAufgabe = "Backup von '" + datei + "'";
                    if (Util.IsEqualPath(zielIndexDatei, datei)
                        || Util.IsParentDirectory(sicherungsOrdner, Path.GetDirectoryName(datei))
                        || Util.IsParentDirectory(rückgängiginstalliereIOrdner, Path.GetDirectoryName(datei))
                        || (loginOrdner != null && Util.IsParentDirectory(loginOrdner, Path.GetDirectoryName(datei))))
                        continue;
                    // Relative layout is kept: "C:\App\Bin\a.dll" becomes
                    // "C:\App\_Backup\Bin\a.dll", which WiederherstelleSicherung reverses.
                    String andererZielOrdner = datei.Replace(zielOrdner, sicherungsOrdner);
                    ErstelleOrdner(Path.GetDirectoryName(andererZielOrdner));
                    if (File.Exists(andererZielOrdner))
                        File.Delete(andererZielOrdner);
                    File.Move(datei, andererZielOrdner);
                }

                // Only top-level folders are visited, and each is deleted recursively, including
                // any files the move loop skipped.
                foreach (var ordner in Directory.GetDirectories(zielOrdner))
                {
                    aktuelleAufgabe = "Backup-Ordner '" + ordner + "' löschen";
                    if (Util.IsParentDirectory(sicherungsOrdner, ordner)
                        || Util.IsParentDirectory(rückgängiginstalliereIOrdner, ordner)
                        || (loginOrdner != null && Util.IsParentDirectory(loginOrdner, ordner)))
                        continue;
                    Directory.Delete(ordner, true);
                }
                if (loginOrdnerNeu != null && Directory.Exists(loginOrdnerNeu))
                {
                    aktuelleAufgabe = "Login-New-Ordner '" + loginOrdnerNeu + "' löschen";
                    Directory.Delete(loginOrdnerNeu, true);
                }
                // The template files now live in _Backup with the same relative paths, so
                // vorlageIndex stays valid against the new folder.
                if (vorlageOrdner == zielOrdner)
                    vorlageOrdner = sicherungsOrdner;
            }
        }

        /// <summary>
        /// The target's own index.txt is preferred, then AlternativOrdner. A missing file leaves no
        /// template, and a parse error or duplicate DateiName also leaves no template and sends a
        /// message. In both cases every file is downloaded.
        /// </summary>
        private void InitVorlage(String AlternativOrdner = null)
        {
            using (progressManager.UseIndefinit("Vorlage initialisieren"))
            {
                try
                {
                    if (File.Exists(Path.Combine(zielOrdner, "index.txt")))
                    {
                        vorlageOrdner = zielOrdner;
                        vorlageIndex = IndexEintrag.ParseIndex(Path.Combine(zielOrdner, "index.txt")).ToDictionary(k => k.DateiName, v => v);
                    }
                    else if (AlternativOrdner != null && File.Exists(Path.Combine(AlternativOrdner, "index.txt")))
                    {
                        vorlageOrdner = AlternativOrdner;
                        vorlageIndex = IndexEintrag.ParseIndex(Path.Combine(AlternativOrdner, "index.txt")).ToDictionary(k => k.DateiName, v => v);
                    }
                    else
                    {
                        vorlageOrdner = null;
                        vorlageIndex = null;
                    }
                }
                catch
                {
                    vorlageOrdner = null;
                    vorlageIndex = null;
                    VerweisManager.SendeNachricht("Vorlage-Index defekt.");
                }
                if (ProtokollCache.IstAktiv || Tools.CurrentAnwendung.ZephirPaket == ZephirPaket.AdminConsole)
                    VerweisManager.SendeNachricht("Vorlage-Verzeichnis: " + (vorlageOrdner ?? "(keines)"));
            }
        }

        /// <summary>
        /// Trailing backslashes are trimmed so that Path.Combine and the Replace-based path mapping
        /// see one form, e.g. "C:\App\" becomes "C:\App". The folder is created here, before any
        /// other step uses it.
        /// </summary>
        private void InitZiel(String ZielOrdner, Boolean LoginOrdnerAlsNeu = false)
        {
            using (progressManager.UseIndefinit("Ziel initialisieren"))
            {
                zielOrdner = ZielOrdner.TrimEnd('\\');
                ErstelleOrdner(zielOrdner);
                zielIndexDatei = Path.Combine(zielOrdner, "indexTarget.txt");
                loginOrdner = LoginOrdnerAlsNeu ? Path.Combine(zielOrdner, "Login") : null;
                loginOrdnerNeu = LoginOrdnerAlsNeu ? Path.Combine(zielOrdner, "Login", "_new") : null;
                sicherungsOrdner = Path.Combine(zielOrdner, "_Backup");
                rückgängiginstalliereIOrdner = Path.Combine(zielOrdner, "_Uninstall");
            }
        }

        /// <summary>
        /// Descending order puts children before parents ("_Backup\Bin\x" sorts above
        /// "_Backup\Bin"), so empty folders are removed bottom-up. Non-recursive Delete fails on
        /// folders that still hold files, and that error is ignored, so unused backup files remain.
        /// </summary>
        private void SäubereSicherung()
        {
            foreach (var ordner in Directory.EnumerateDirectories(sicherungsOrdner, "*.*", SearchOption.AllDirectories).OrderByDescending(o => o).ToList())
                try { Directory.Delete(ordner); }
                catch { }
        }

        /// <summary>
        /// With OmitWennExistent, a target that already has index.txt is left unchanged. Only
        /// InitSicherung, Download and SäubereSicherung are covered by the restore. If the restore
        /// itself fails, both messages go into the exception, with the original error as the inner
        /// exception.
        /// </summary>
        public void Starte(String ZielOrdner, Boolean LoginOrdnerAlsNeu = false,
            String AlternativOrdner = null, Boolean OmitWennExistent = false)
        {
            InitZiel(ZielOrdner, LoginOrdnerAlsNeu);
            InitVorlage(AlternativOrdner);
            if (OmitWennExistent && vorlageOrdner == zielOrdner)
            {
                VerweisManager.SendeNachricht("Ziel-Verzeichnis bereits valid. Aktualisierung wird übersprungen.");
                return;
            }
            InitIndex();
            try
            {
                InitSicherung();
                Download();
                SäubereSicherung();
            }
            catch (Exception ex1)
            {
                try
                {
                    WiederherstelleSicherung();
                }
                catch (Exception ex2)
                {
                    throw new Exception(
                        "Während der Aktualisierung ist ein Fehler aufgetreten bei: " + aktuelleAufgabe + "\r\n" + ex1.Message
                        + "\r\n\r\nDie Wiederherstellung der vorherigen Version ist fehlgeschlagen:\r\n" + ex2.Message, ex1);
                }
                throw new Exception(
                    "Während der Aktualisierung ist ein Fehler aufgetreten bei: " + aktuelleAufgabe + "\r\n" + ex1.Message
                    + "\r\n\r\nDie vorherige Version wurde wiederhergestellt.", ex1);
            }
        }

        /// <summary>
        /// Moves every backup file back to its relative path, overwriting downloaded versions.
        /// Files that were newly downloaded and have no backup counterpart stay in place. The
        /// Login\_new folder is then removed.
        /// </summary>
        private void WiederherstelleSicherung()
        {
            using (progressManager.UseIndefinit("Backup wiederherstellen"))
            {
                foreach (String zielDatei in Directory.EnumerateFiles(sicherungsOrdner, "*.*", SearchOption.AllDirectories).ToList())
                {
                    String andererZielOrdner = zielDatei.Replace(sicherungsOrdner, zielOrdner);
                    if (Util.IsParentDirectory(sicherungsOrdner, Path.GetDirectoryName(andererZielOrdner))
                        || Util.IsParentDirectory(rückgängiginstalliereIOrdner, Path.GetDirectoryName(andererZielOrdner))
                        || (loginOrdner != null && Util.IsParentDirectory(loginOrdner, Path.GetDirectoryName(andererZielOrdner))))
                        continue;
                    ErstelleOrdner(Path.GetDirectoryName(andererZielOrdner));
                    if (File.Exists(andererZielOrdner))
                        File.Delete(andererZielOrdner);
                    File.Move(zielDatei, andererZielOrdner);
                }
                if (loginOrdnerNeu != null && Directory.Exists(loginOrdnerNeu))
                    Directory.Delete(loginOrdnerNeu, true);
            }
        }

        /// <summary>
        /// Returns false only when a reachable channel holds a version the client is not stamped
        /// with and that is newer than the stamp. An unstamped client, an up-to-date state, and any
        /// exception (such as an unreachable server) all return true, with a message.
        /// </summary>
        public static Boolean CheckAvenueKanal(IProgressDialog ProgressDialog, MandantenEintrag MandantEintrag, out String Nachricht, Boolean IstAdminConsole)
        {
            if (MandantEintrag.AvenueZielVersion == null || MandantEintrag.AvenueZielVersion.Revision == 0) // Mandant nicht gestempelt
            {
                Nachricht = "Der Mandant wurde nicht gestempelt. Bitte informieren Sie Ihren Systemadministrator.";
                return true;
            }
            try
            {
                PaketManager pktMngr = new PaketManager(ProgressDialog, ZephirPaket.Avenue, MandantEintrag.PatchKanal, IstAdminConsole, true);
                // The target is the highest package equal to the stamped version under Convert(0).
                // Max returns null when nothing matches, and the highest package overall is then
                // used.
                Version ZielPaketVersion = pktMngr.Pakete.Where(w => MandantEintrag.AvenueZielVersion.Convert(0) == w.Version.Convert(0)).Max(m => m.Version) ??
                    pktMngr.Pakete.Max(m => m.Version);
                if (pktMngr.Pakete.Select(s => s.Version).Contains(MandantEintrag.AvenueZielVersion)
                    || MandantEintrag.AvenueZielVersion > ZielPaketVersion)
                {
                    Nachricht =
                        MandantEintrag.AvenueZielVersion < ZielPaketVersion ? "Im Patch-Kanal liegt ein neuer Patch " + ZielPaketVersion.Format(true, '.') + " bereit."
                        : "Im Patch-Kanal liegt derzeit kein neuer Patch bereit.";
                    return true;
                }
                else
                {
                    Nachricht = "Im Patch-Kanal liegt ein wichtiger neuer Patch bereit. Bitte informieren Sie Ihren Systemadministrator über die Notwendigkeit der Installation des Patches " + ZielPaketVersion.Format(true, '.') + ".";
                    return false;
                }
            }
            catch
            {
                Nachricht = "Der Patch-Kanal des Update-Servers ist nicht erreichbar. Möglicherweise besteht keine Internetverbindung.";
                return true;
            }
        }

        /// <summary>
        /// Checks run in order: unstamped, equal, below the minimum, above the target, and below
        /// the target. Only an exact match returns true, and Erfordert is true only below the
        /// minimum. The minimum defaults to the stamped version's Convert(0).
        /// </summary>
        public static Boolean CheckAvenueVersion(MandantenEintrag MandantenEintrag, Version AktuelleAvenueVersion, out String Betreff, out String Nachricht, out Boolean Erfordert)
        {
            Erfordert = false;
            if (MandantenEintrag.AvenueZielVersion == null || MandantenEintrag.AvenueZielVersion.Revision == 0) // Mandant nicht gestempelt
            {
                Betreff = "Mandant nicht gestempelt";
                Nachricht = "Der Mandant wurde nicht gestempelt. Bitte informieren Sie Ihren Systemadministrator.";
                Erfordert = false;
                return false;
            }
            if (AktuelleAvenueVersion == MandantenEintrag.AvenueZielVersion)
            {
                Betreff = "Version aktuell";
                Nachricht = "Ihre Version ist aktuell.";
                Erfordert = false;
                return true;
            }

            if (AktuelleAvenueVersion < (MandantenEintrag.AvenueMinVersion ?? MandantenEintrag.AvenueZielVersion?.Convert(0)))
            {
                Erfordert = true;
                Betreff = "Neuere Version benötigt";
                Nachricht = string.Format("Es wird eine neuere Version von {0} benötigt.", ZephirPaket.Avenue.Bezeichnung);
                return false;
            }

            if (AktuelleAvenueVersion > MandantenEintrag.AvenueZielVersion)
            {
                Erfordert = false;
                Betreff = "Ältere Version empfohlen";
                Nachricht = string.Format("Es wird eine ältere Version von {0} empfohlen. Um Probleme zu vermeiden, sollten Sie Ihre Version zurücksetzen.", ZephirPaket.Avenue.Bezeichnung);
                return false;
            }

            Erfordert = false;
            Betreff = "Neue Version verfügbar";
            Nachricht = string.Format("Es ist eine neue Version von {0} verfügbar. Um Probleme zu vermeiden, sollten Sie Ihre Version aktualisieren.", ZephirPaket.Avenue.Bezeichnung);
            return false;
        }

        /// <summary>
        /// Any previous timer is disposed first, so only one is ever active. The first tick comes
        /// after one interval and then repeats every interval; 15 minutes gives 900000 ms.
        /// Intervals beyond about 35791 minutes overflow Int32.
        /// </summary>
        public static void InitVersionPopupTimer(int IntervallMinuten, Boolean IstAdminConsole)
        {
            if (popupTimer != null)
            {
                popupTimer.Dispose();
                popupTimer = null;
            }
            #region Timer-Funktionsdefinition
            popupTimer = new System.Threading.Timer(state =>
            {
                // The callback runs on a thread-pool thread, which gets a name the first time so
                // trace output can be attributed.
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "Timer DownloadHelper";
                System.Diagnostics.Trace.WriteLine("AvenueVersionHelper Timer ausgelöst");
                MandantenEintrag MandantEintrag;
                // If the client record cannot be loaded, this tick is skipped without any message.
                try { MandantEintrag = new MandantenEintrag(DatabaseLibrary.DbConnection.Current, false); }
                catch { return; }
                try
                {
                    String Nachricht;
                    // The version message is shown only on a mismatch; when an update is required,
                    // a request to restart is appended.
                    if (!CheckAvenueVersion(MandantEintrag, CurrentAnwendung.Version, out String Betreff, out Nachricht, out Boolean Erfordert))
                    {
                        if (Erfordert)
                            Nachricht += " " + Sprachtools.Translate("Starten Sie die Anwendung neu.");
                        VerweisManager.SendeNachricht(Nachricht, Betreff, MessageType.Warning, null, null, MessageOutput.MessageBox);
                    }
                    if (!CheckAvenueKanal(ProgressDialogNone.Instanz, MandantEintrag, out Nachricht, IstAdminConsole))
                        VerweisManager.SendeNachricht(Nachricht, null, MessageType.Warning, null, null, MessageOutput.MessageBox);
                }
                catch (Exception ex)
                { VerweisManager.SendeAusnahme(ex, null, null, null, null, "Timer AvenueVersionHelper", false, MessageOutput.FileOrTrace | MessageOutput.Distribution); }
            }, null, IntervallMinuten * 60 * 1000, IntervallMinuten * 60 * 1000);
            #endregion
        }

        /// <summary>
        /// Gnadenloser Versuch, sowohl Vermeidung von Parallel- als auch Crash-Fehlern bei Ordnererstellung
        /// </summary>
        public static void ErstelleOrdner(String Pfad)
        {
            var Ordner = new DirectoryInfo(Pfad);
            // DirectoryInfo.Create does not throw when the folder already exists, so a concurrent
            // creation between the check and the call is harmless.
            if (!Ordner.Exists || !Directory.Exists(Pfad)) Ordner.Create();
        }
    }
}
