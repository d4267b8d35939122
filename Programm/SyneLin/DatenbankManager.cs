/*
 * Manages a client's MySQL database: it updates the schema version by version, writes backup,
 * export and dump scripts, and runs such scripts to restore or import a client. It can also delete
 * a client's database and rebuild the database accounts of its users. ErstelleSkript writes a
 * header of TYPE, PARTS, DB-VERSION, SOURCE and TARGET lines, and StarteSkript reads only the
 * first ten lines of a file to decide what the file holds and which client it targets. Dumps come
 * from mysqldump.exe and are run through mysql.exe, both taken from the configured binary folder,
 * with the password passed in MYSQL_PWD. DbUpdate makes a backup through ErstelleSkript before it
 * updates, and on failure it offers StarteSkript with that backup.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Tools;
using static Tools.ZephirPaket;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using CallaTia.Basis;
using static CallaTia.Lizenzen;

namespace SyneLin
{
    public class DatenbankManager
    {
        /// <summary>
        /// Supplies the admin settings (database, backup and binary folders) and the main entry,
        /// and is changed when StarteSkript or LöscheMandant adds, replaces or removes clients.
        /// </summary>
        private MandantenListe mandantenListe;
        /// <summary>
        /// Every long step opens a progress scope from this with using, so the indicator ends even
        /// when an exception leaves the block.
        /// </summary>
        private Daten.IProgressDialog progressManager;
        /// <summary>
        /// Password used for database accounts that get no hash from an existing grant. The user is
        /// asked for it once per instance and it is then reused for every later user; DbUpdate
        /// creates new instances, so each of its backups and restores starts with this empty.
        /// </summary>
        private string fallbackZephirPasswort;

        /// <summary>
        /// Stores the progress dialog and client list that every operation of this instance shares.
        /// </summary>
        public DatenbankManager(Daten.IProgressDialog ProgressManager, MandantenListe MandantenListe)
        {
            this.progressManager = ProgressManager;
            this.mandantenListe = MandantenListe;
        }

        #region Datenbank

        /// <summary>
        /// Updates a client's database from its current version up to ZielVersion, one version per
        /// step. The steps are: check that no user is logged in and that every update package
        /// exists; make an optional backup; apply each version with UpdateLibrary.DatenbankPaar;
        /// then refresh the client entry. If any step fails after the update loop has begun, it
        /// offers to restore the last backup file. It always rethrows the failure as a new
        /// exception, so the caller sees an error even after a successful restore.
        /// </summary>
        public void DbUpdate(MandantenEintrag MandantenEintrag, Version ZielVersion)
        {
            // Becomes true only when the update loop starts, so failures during the checks or the
            // backup never offer a restore of a database that was not touched.
            var doBackup = false;
            // Opened by VerifiziereDatenbank below and closed in the finally block, also on the
            // early return when nothing needs updating.
            DbConnectionRaw dbc = null;

            try
            {
                List<Version> nextVersions;
                bool doSkript;

                using (progressManager.UseIndefinit("Datenbankstrukturen werden gelesen"))
                {
                    #region Voraussetzungen

                    // A failed verification aborts the update with an exception instead of
                    // returning, so the caller's error handling always runs.
                    if (!MandantenEintrag.VerifiziereDatenbank(out dbc))
                        throw new Exception("Update wurde abgebrochen.");

                    // Users still connected could work against a half-updated schema, so any
                    // listed session blocks the update and its user, machine and Windows account
                    // are shown.
                    var aktiveUsers = GetAktiveUsers(MandantenEintrag.Datenbank, dbc);

                    if (aktiveUsers.Count > 0)
                        throw new Exception("Einige Benutzer sind noch an der Datenbank angemeldet. Datenbank-Update derzeit nicht möglich. Angemeldete Benutzer:\n\n" +
                            string.Join("\n", aktiveUsers.Select(s => s.UserName + " \t" + s.Machine + " (" + s.WindowsUser + ")")));

                    // The target version is passed through VersionHelper.Convert before it is used
                    // to build the package path and to filter the history, so both use the same
                    // form.
                    ZielVersion = VersionHelper.Convert(ZielVersion);
                    var zielPfad = Path.Combine(mandantenListe.AdminEinstellungen.DatenbankOrdner, Datenbank.LadePaketName(ZielVersion), "history.txt");

                    if (!File.Exists(zielPfad))
                        throw new Exception($"Die Datei '{zielPfad}' konnte nicht gefunden werden. Möglicherweise wurde das Paket nicht vollständig heruntergeladen.");

                    // history.txt in the target package lists versions one per line; lines that do
                    // not parse are dropped and only versions up to the target are kept, sorted
                    // ascending. Example: lines a, b, blank, c, d with target c give [a, b, c].
                    nextVersions = File.ReadAllLines(zielPfad).Select(s => VersionHelper.TryParse(s.Trim(), false)).Where(w => w != null && w <= ZielVersion).OrderBy(o => o).ToList();

                    // The client's current version must appear in that list, otherwise there is no
                    // known path from it to the target.
                    if (!nextVersions.Contains(MandantenEintrag.DatenbankVersion))
                        throw new Exception($"Der Mandant '{MandantenEintrag.Bezeichnung}' kann nicht aktualisiert werden, da seine Version {VersionHelper.Format(MandantenEintrag.DatenbankVersion)} nicht gelistet ist.\n\nBitte wenden Sie sich an Ihren Händler oder Hersteller");

                    // Keeps only the versions after the current one. For current version a and the
                    // list [a, b, c], this leaves [b, c], which are applied in that order.
                    nextVersions = nextVersions.Where(w => w > MandantenEintrag.DatenbankVersion).ToList();

                    // An empty list means the client already has the target version; the finally
                    // block still closes the connection after this return.
                    if (nextVersions.Count == 0)
                    {
                        Daten.VerweisManager.SendeNachricht($"Der Mandant '{MandantenEintrag.Bezeichnung}' ist bereits auf Version {VersionHelper.Format(MandantenEintrag.DatenbankVersion)}, es ist kein Datenbank-Update nötig.");

                        return;
                    }

                    foreach (var version in nextVersions)
                    {
                        // Checks every intermediate package before anything is changed, so a
                        // missing file cannot stop the update halfway.
                        if (!File.Exists(UpdateLibrary.Toolz.LadeUpdateDatei(version, "N")))
                            throw new Exception($"Das Update-Paket für Version {VersionHelper.Format(version)} konnte nicht gefunden werden.");
                    }

                    #endregion
                }

                #region Sicherung

                // Backup choice: if a last backup time is known, the user is asked and told its
                // age in minutes (90.4 minutes ago is rounded to 90); if no time is known and
                // automatic backup is off, the user is also asked; if no time is known and
                // automatic backup is on, a backup is always made. Cancel aborts in both cases
                // where the user is asked.
                if (MandantenEintrag.LetzteSicherungZeit != null)
                {
                    var antwort = Daten.VerweisManager.SendeNachricht("Die letzte Sicherung dieses Mandanten liegt " +
                        Convert.ToInt32(DateTime.Now.Subtract((DateTime)MandantenEintrag.LetzteSicherungZeit).TotalMinutes) + " Minuten zurück.\n" +
                         "Möchten Sie eine neue Sicherung durchführen?", null, Daten.MessageType.Question, Daten.MessageOptions.YesNoCancel);

                    if (antwort == Daten.MessageOption.Cancel)
                        throw new Exception("Update wurde abgebrochen.");
                    else
                        doSkript = antwort == Daten.MessageOption.Yes;
                }
                else if (!MandantenEintrag.AutoSicherung)
                {
                    var antwort = Daten.VerweisManager.SendeNachricht("Die automatische Datensicherung ist inaktiv. Mandant dennoch vor dem Datenbank-Update sichern?", null, Daten.MessageType.Question, Daten.MessageOptions.YesNoCancel);

                    if (antwort == Daten.MessageOption.Cancel)
                        throw new Exception("Update wurde abgebrochen.");
                    else
                        doSkript = antwort == Daten.MessageOption.Yes;
                }
                else
                    doSkript = true;

                // The backup runs on a fresh manager, and as a backup ErstelleSkript sets
                // LetzteSicherungsDatei, which the rollback below restores from.
                if (doSkript)
                    if (!new DatenbankManager(progressManager, mandantenListe).ErstelleSkript(MandantenEintrag, true))
                        throw new Exception("Sicherung des Mandanten abgebrochen.");

                #endregion

                #region Updates durchführen

                // One progress increment per version; the Generator.Abbrechen flag is reset before
                // the loop so that an earlier abort does not stop this run.
                using (var increment = progressManager.UseIncrement(nextVersions.Count, "Updates", "werden durchgeführt"))
                {
                    doBackup = true;

                    Generator.Abbrechen = false;
                    // Carried from one version step into the next, so each DatenbankPaar starts
                    // with the value the previous step left.
                    SortedList<string, object> slx_optimized = null;

                    for (int i = 0; i < nextVersions.Count; i++)
                    {
                        var nextVersion = nextVersions[i];
                        increment.BeginIncrement("Version " + VersionHelper.Format(nextVersion));

                        #region Vergleich

                        // The argument i > 0 is false only for the first version in the list and
                        // true for every later one.
                        var dbDefB = new UpdateLibrary.DatenbankPaar(null, new DbConnection(dbc), null, nextVersion, true, true, false, i > 0, false);

                        if (slx_optimized != null)
                            dbDefB.slx_optimized = slx_optimized;

                        dbDefB.Skripts_n_Mapping_LadeStream();

                        // If TabulaRasa reports both structures equal, the loop stops and the
                        // remaining versions are skipped; the client entry is still refreshed and
                        // success is reported.
                        if (dbDefB.TabulaRasa(progressManager, true))
                        {
                            Daten.VerweisManager.SendeNachricht("Beide Datenbankstrukturen sind gleich, es ist kein Update nötig.", "Datenbankvergleich");

                            break;
                        }
                        else
                        {
                            dbDefB.TueUpdateDatenbank(progressManager);

                            // The comparison stream is saved for this version under "A" only when
                            // Update_AlteDbStrukt returns 0.
                            if (dbDefB.Update_AlteDbStrukt() == 0)
                                dbDefB.dbDefA.SpeicherStream(nextVersion, "A");
                        }

                        slx_optimized = dbDefB.slx_optimized;

                        // An abort requested during the step turns into an exception, which leads
                        // to the rollback offer.
                        if (Generator.Abbrechen)
                            throw new Exception("Generator Aborted");

                        #endregion
                    }
                }

                #endregion

                #region Mandantinfo aktualisieren

                // Verifies the database again after the updates; its result is not checked, and
                // the lines below use the entry's DatenbankVersion as it stands after this call.
                MandantenEintrag.VerifiziereDatenbank(out DbConnectionRaw dbcMe, true);
                MandantenEintrag.Modifiziert = true;
                // Marks the entry as modified and sets its Avenue target version to the database
                // version, with no minimum version.
                MandantenEintrag.AvenueMinVersion = null;
                MandantenEintrag.AvenueZielVersion = MandantenEintrag.DatenbankVersion;

                Daten.VerweisManager.SendeNachricht($"Die Datenbank '{MandantenEintrag.Datenbank}' des Mandanten '{MandantenEintrag.Bezeichnung}' wurde erfolgreich aktualisiert auf Version {VersionHelper.Format(MandantenEintrag.DatenbankVersion)}.", "Datenbank-Update");

                #endregion
            }
            catch (Exception ex)
            {
                #region Rollback

                // A restore is only offered once the update loop has begun, because only then can
                // the database differ from the backup.
                if (doBackup)
                {
                    if (!string.IsNullOrEmpty(MandantenEintrag.LetzteSicherungsDatei))
                    {
                        if (Daten.VerweisManager.SendeNachricht("Das Update des Mandanten '" + MandantenEintrag.Bezeichnung + "' wurde aufgrund eines Fehlers abgebrochen.\n\n" +
                        "Möchten sie die letzte Datenbanksicherung wiederherstellen?", null, Daten.MessageType.Question, Daten.MessageOptions.YesNo) == Daten.MessageOption.Yes)
                        {
                            try
                            {
                                // Restores without asking again (Bestätigen is false), because the
                                // user just agreed; a failure of the restore is only reported, and
                                // the original error is still rethrown below.
                                new DatenbankManager(progressManager, mandantenListe).StarteSkript(MandantenEintrag, MandantenEintrag.LetzteSicherungsDatei, false);

                                Daten.VerweisManager.SendeNachricht("Datenbanksicherung erfolgreich wiederhergestellt.", null, null, null, null, Daten.MessageOutput.MessageBox | Daten.MessageOutput.MessageBoxHinweis);
                            }
                            catch (Exception ex2)
                            {
                                Daten.VerweisManager.SendeAusnahme(ex2);
                            }
                        }
                    }
                    else
                        Daten.VerweisManager.SendeNachricht("Das Update des Mandanten '" + MandantenEintrag.Bezeichnung + "' wurde aufgrund eines Fehlers abgebrochen.\n\n" +
                            "Es liegt keine Information über die letzte Datenbanksicherung vor, der vorherige Datenbestand kann nicht automatisch wiederhergestellt werden.\n" +
                            "Bitte spielen sie ggf. im Anschluss ein passendes Backup ein.", null, null, null, null, Daten.MessageOutput.MessageBox | Daten.MessageOutput.MessageBoxHinweis);
                }

                #endregion

                // Wraps the original error with the database and client names; the inner exception
                // keeps the details.
                throw new Exception($"Beim Aktualisieren der Datenbank '{MandantenEintrag.Datenbank}' des Mandanten '{MandantenEintrag.Bezeichnung}' ist ein Fehler aufgetreten:\n\n" + ex.Message, ex);
            }
            finally
            {
                try
                {
                    // Closing errors are swallowed so they cannot hide the exception that is
                    // already on its way out.
                    dbc?.Close();
                }
                catch { }
            }
        }

        #region Skriptgenerierung (ErstelleSkript)

        /// <summary>
        /// Writes a script file through Aktion and returns its path. Without Dateipfad a new temp
        /// file is used. The file is always overwritten and written in code page 1252, the
        /// character set its "SET NAMES latin1" lines and the latin1 dumps name.
        /// </summary>
        private string ErstelleDatei(Action<StreamWriter> Aktion, string Dateipfad = null)
        {
            // The temp file stays on disk after the method returns; the callers here pass its path
            // to StarteMysqlSkript.
            Dateipfad = Dateipfad ?? Path.GetTempFileName();

            using (StreamWriter sw = new StreamWriter(Dateipfad, false, UpdHelper.win1252Encoding, 1024))
            {
                Aktion.Invoke(sw);
            }

            return Dateipfad;
        }

        /// <summary>
        /// Erstellt Mandanten in SyneLin
        /// </summary>
        public bool ErstelleMandanten(Version Zielversion)
        {
            // Builds the path of the empty dump in the target version's package, for example
            // empty_<version with '-' separators> followed by the dump extension, inside the
            // package folder under DatenbankOrdner.
            Zielversion = VersionHelper.Convert(Zielversion);

            var dumpPfad = Path.Combine(mandantenListe.AdminEinstellungen.DatenbankOrdner, Datenbank.LadePaketName(Zielversion), $"empty_{VersionHelper.Format(Zielversion, false, '-')}{ScriptType.Dump.Dateiendung}");

            if (!File.Exists(dumpPfad))
                throw new Exception($"Die Datei '{dumpPfad}' konnte nicht gefunden werden. Möglicherweise wurde das Paket nicht vollständig heruntergeladen.");

            // No client is passed and NeuerMandant is true, so StarteSkript replaces the dump's
            // SOURCE with an empty entry and asks for the new client through the import dialog.
            return StarteSkript(null, dumpPfad, true, true);
        }

        /// <summary>
        /// Writes the GRANT statements for one user into SW. When RechteBeibehalten is true and the
        /// account exists for this same database, it copies the server's current grant lines as
        /// they are. Otherwise it takes the existing password hash from those grants, or builds a
        /// new hash from NeuesZephirPasswort, from the cached fallback or from a prompt. It then
        /// writes the statements from Rechte.GetGrants.
        /// </summary>
        private void ErstelleRechteFürUser(StreamWriter SW, MandantenEintrag MeZiel, DbConnectionRaw DbcQuelle, string ZephirUser, string MysqlUser, RechteAccess RechteAccess, bool RechteBeibehalten, string NeuesZephirPasswort = null)
        {
            string currPw = null;

            #region Beibehaltung

            // Existing grants are only read when the source connection is on the target database
            // name, no new password was given, and the account exists. An export to another
            // database name, or an export with a new password, always builds new credentials.
            if (DbcQuelle.Database == MeZiel.Datenbank && NeuesZephirPasswort == null && Convert.ToBoolean(DbcQuelle.getScalar($"SELECT EXISTS(SELECT 1 FROM mysql.user WHERE user = '{DbTools.Escape(MysqlUser)}')")))
            {
                try
                {
                    // SHOW GRANTS returns one statement per row, and each keep-mode row is written
                    // as a line ending in a semicolon.
                    var dtgrants = new ZephirDataTable(new DbConnection(DbcQuelle), $"SHOW GRANTS FOR '{DbTools.Escape(MysqlUser)}'@'%'");
                    dtgrants.First();

                    while (!dtgrants.EOF)
                    {
                        var cstr = dtgrants.GetString(0);

                        if (RechteBeibehalten)
                        {
                            SW.WriteLine($"{cstr};");
                        }
                        else if (cstr.Contains("IDENTIFIED BY PASSWORD"))
                        {
                            var pwStart = cstr.IndexOf("PASSWORD '");
                            // The search for the closing quote starts after "PASSWORD '", which is
                            // 10 characters long.
                            var pwEnd = cstr.IndexOf("'", pwStart + 10);

                            // If either quote is missing, the search stops with currPw still null,
                            // and a password is built below.
                            if (pwStart == -1 || pwEnd == -1)
                                break;

                            // The substring starts at the opening quote and runs to the closing
                            // one, so the quotes are part of currPw.
                            currPw = cstr.Substring(pwStart + 9, pwEnd - pwStart - 8);
                            break;
                        }

                        dtgrants.Next();
                    }

                    // In keep mode the copied grant lines are the whole output for this user, so
                    // the new grant generation below is skipped.
                    if (RechteBeibehalten)
                        return;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Abfrage der GRANTS für ZEPHIR-Benutzer '{ZephirUser}' fehlgeschlagen. {ex.Message}", ex);
                }
            }

            #endregion

            #region inexistenter User

            // Reached when no hash was found or the preconditions above did not hold, including
            // keep mode on a different database.
            if (currPw == null)
            {
                if (NeuesZephirPasswort == null)
                {
                    // The password is asked for at most once per manager instance, so all
                    // remaining users in this run share it.
                    if (fallbackZephirPasswort == null)
                    {
                        Daten.VerweisManager.SendeNachricht($"Einige Datenbank-Benutzer existieren nicht (u. a. '{ZephirUser}'). Geben Sie ein ZEPHIR-Passwort für diese Benutzer an.",
                            null, null, null, null, Daten.MessageOutput.MessageBoxHinweis);
                        fallbackZephirPasswort = Daten.VerweisManager.Instanz.ShowPasswortEingabeDialog("ZEPHIR-Passwort");

                        if (fallbackZephirPasswort == null)
                        {
                            // If the dialog returns null, 8 random bytes are read as an unsigned
                            // 64-bit number and written in decimal (up to 20 digits), so the
                            // account does not get an empty password.
                            var zufall = new byte[8];

                            using (var rng = RandomNumberGenerator.Create())
                                rng.GetBytes(zufall);

                            fallbackZephirPasswort = BitConverter.ToUInt64(zufall, 0).ToString();
                        }
                    }

                    NeuesZephirPasswort = fallbackZephirPasswort;
                }

                // The hash input combines user, password and database, for example
                // "anna:secret@kunde1" for user anna and database kunde1. The same password
                // therefore gives a different hash for each user and each database.
                currPw = CryptoClass.MySqlHashPassword(CryptoClass.Crypt($"{ZephirUser}:{NeuesZephirPasswort}@{MeZiel.Datenbank}"));
            }

            #endregion

            // Rechte.GetGrants turns the access level and hash into statements, which are written
            // one per line.
            var grants = Rechte.GetGrants(RechteAccess, ZephirUser, MysqlUser, MeZiel.Datenbank, currPw);

            foreach (var grant in grants)
                SW.WriteLine(grant);
        }

        /// <summary>
        /// Writes a backup, export or dump script for MeQuelle and returns true on success. It
        /// returns false when the export dialog is cancelled or the source cannot be verified, and
        /// it throws on other errors after deleting a half-written file. Backups target the source
        /// itself and keep its grants. Exports include database creation, grants and the client
        /// entry for the chosen target. Dumps hold only structure and data, with TARGET=UNKNOWN.
        /// </summary>
        public bool ErstelleSkript(MandantenEintrag MeQuelle, bool Sicherung = false, string Dateipfad = null)
        {
            ScriptType skriptTyp;
            HashSet<SkriptTeil> skriptTeile;
            MandantenEintrag meZiel;
            string exportZephirPasswort = null;

            using (progressManager.UseIndefinit("Skript wird vorbereitet"))
            {
                if (Sicherung)
                {
                    skriptTyp = ScriptType.Backup;
                    meZiel = MeQuelle;
                    skriptTeile = new HashSet<SkriptTeil>
                    {
                        SkriptTeil.CreateDatabase,
                        SkriptTeil.DumpStruktur,
                        SkriptTeil.DumpDaten,
                        SkriptTeil.Grants,
                        SkriptTeil.MandantenEintrag
                    };
                }
                else
                {
                    // The dialog returns the target entry and an optional new password; a null
                    // target means a plain dump with no target-specific parts.
                    if (!Daten.VerweisManager.Instanz.ShowNeuerMandantDialog("Mandant exportieren...", MeQuelle, out meZiel, out exportZephirPasswort, true, false))
                        return false;

                    if (meZiel == null)
                    {
                        skriptTyp = ScriptType.Dump;
                        skriptTeile = new HashSet<SkriptTeil>
                        {
                            SkriptTeil.DumpStruktur,
                            SkriptTeil.DumpDaten
                        };
                    }
                    else
                    {
                        skriptTyp = ScriptType.Export;
                        skriptTeile = new HashSet<SkriptTeil>
                        {
                            SkriptTeil.CreateDatabase,
                            SkriptTeil.DumpStruktur,
                            SkriptTeil.DumpDaten,
                            SkriptTeil.Grants,
                            SkriptTeil.MandantenEintrag
                        };
                    }
                }
            }

            using (progressManager.UseIndefinit(skriptTyp.Bezeichnung + "-Skript wird generiert"))
            {
                var now = DateTime.Now;
                var erfolg = false;

                // The source connection is used by the dump and grant parts and is closed in the
                // finally block.
                if (!MeQuelle.VerifiziereDatenbank(out var dbcSource))
                    return false;

                try
                {
                    // Default name, for example kunde1@host(3306) ~ <version with '-'> ~
                    // <timestamp><extension> in the backup folder. StarteSkript's newer-backup
                    // check finds backups by the "database@" prefix.
                    if (string.IsNullOrEmpty(Dateipfad))
                        Dateipfad = mandantenListe.AdminEinstellungen.SicherungsOrdner + '\\' +
                             $"{(meZiel ?? MeQuelle).Datenbank}@{(meZiel ?? MeQuelle).Host}({(meZiel ?? MeQuelle).Port}) ~ {VersionHelper.Format(MeQuelle.DatenbankVersion, false, '-')} ~ {now:yyyyMMdd-HHmmss}{skriptTyp.Dateiendung}";

                    // An existing file is never overwritten, and this error comes before erfolg is
                    // set, so the catch block leaves that file alone.
                    if (File.Exists(Dateipfad))
                        throw new Exception($"Die Skript-Datei '{Dateipfad}' existiert bereits.");

                    // From here on the file belongs to this call, so a failure deletes it in the
                    // catch block.
                    erfolg = true;

                    ErstelleDatei(sw =>
                    {
                        // Info-Header
                        sw.WriteLine("-- ZEPHIR-Database Script");
                        // StarteSkript scans only the first 10 lines for TYPE, PARTS, DB-VERSION,
                        // SOURCE and TARGET. These 9 header lines must therefore stay ahead of any
                        // part output.
                        sw.WriteLine("-- ****************************************");
                        sw.WriteLine("-- VERSION=1.0");                                                     // FileVersion 
                        sw.WriteLine("-- TIME=" + now.ToString("yyyyMMdd-HHmmss"));                         // Created at
                        sw.WriteLine("-- TYPE=" + skriptTyp.Key);
                        // Parts are joined by '|' and mapped back by key when the script is
                        // loaded; keys that are not known are ignored there.
                        sw.WriteLine("-- PARTS=" + string.Join("|", skriptTeile.Select(s => s.Key)));
                        sw.WriteLine("-- DB-VERSION=" + VersionHelper.Format(MeQuelle.DatenbankVersion));   // Datenbank-Version
                        // Six quoted fields split by ';'. Semicolons, quotes and line breaks are
                        // removed from name and description so that the line still splits into
                        // exactly six fields and stays on one line.
                        sw.WriteLine($"-- SOURCE=\"{MeQuelle.Host}\";\"{MeQuelle.Port}\";\"{MeQuelle.Schnittstelle}\";\"{MeQuelle.Datenbank}\";\"{MeQuelle.Bezeichnung?.Replace(';', ' ').Replace('"', ' ').Replace('\n', ' ').Replace("\r", "")}\";\"{MeQuelle.Beschreibung?.Replace(';', ' ').Replace('"', ' ').Replace('\n', ' ').Replace("\r", "")}\"");

                        // StarteSkript skips TARGET=UNKNOWN and accepts a missing target only for
                        // dumps.
                        if (meZiel != null)
                            sw.WriteLine($"-- TARGET=\"{meZiel.Host}\";\"{meZiel.Port}\";\"{meZiel.Schnittstelle}\";\"{meZiel.Datenbank}\";\"{meZiel.Bezeichnung?.Replace(';', ' ').Replace('"', ' ').Replace('\n', ' ').Replace("\r", "")}\";\"{meZiel.Beschreibung?.Replace(';', ' ').Replace('"', ' ').Replace('\n', ' ').Replace("\r", "")}\"");
                        else
                            sw.WriteLine("-- TARGET=UNKNOWN");

                        // Teile...
                        if (skriptTeile.Contains(SkriptTeil.CreateDatabase) && meZiel != null)
                            FügeErstelleDatenbankHinzu(sw, meZiel);

                        if (skriptTeile.Contains(SkriptTeil.DumpStruktur))
                            HinzuFügeDump(sw, MeQuelle, dbcSource, Dateipfad, SkriptTeil.DumpStruktur);

                        if (skriptTeile.Contains(SkriptTeil.DumpDaten))
                            HinzuFügeDump(sw, MeQuelle, dbcSource, Dateipfad, SkriptTeil.DumpDaten);

                        // Backups pass true and keep the existing grants as they are; exports pass
                        // the password from the dialog, which can be null.
                        if (skriptTeile.Contains(SkriptTeil.Grants) && meZiel != null)
                            FügeRechteHinzu(sw, meZiel, dbcSource, skriptTyp == ScriptType.Backup, exportZephirPasswort);

                        if (skriptTeile.Contains(SkriptTeil.MandantenEintrag) && meZiel != null)
                            FügeHinzuMandantenEintrag(sw, meZiel);

                    }, Dateipfad);

                    // Only backups record the file and time, which DbUpdate later uses for its
                    // backup prompt and rollback.
                    if (skriptTyp == ScriptType.Backup)
                    {
                        MeQuelle.LetzteSicherungsDatei = Dateipfad;
                        MeQuelle.LetzteSicherungZeit = now;
                    }

                    // For exports the message also shows the target client.
                    Daten.VerweisManager.SendeNachricht("Das " + skriptTyp.Bezeichnung + "-Skript wurde erfolgreich für Mandant " + MeQuelle.ToStringVerbindung(false) + " generiert.\n\n" +
                        "Dateipfad: " + Dateipfad + (skriptTyp == ScriptType.Export ? "\n\nZiel-Mandant" + meZiel.ToStringVerbindung(true) : null));
                    return true;
                }
                catch (Exception ex)
                {
                    #region Fehler: Datei löschen

                    try
                    {
                        // Deleting is best effort; a delete error is swallowed so that the wrapped
                        // original error below is still thrown.
                        if (erfolg)
                            File.Delete(Dateipfad);
                    }
                    catch
                    {
                    }

                    #endregion

                    throw new Exception($"Generierung des {skriptTyp.Bezeichnung}-Skripts für Mandant {MeQuelle.ToStringVerbindung(false)} fehlgeschlagen. {ex.Message}", ex);
                }
                finally
                {
                    try
                    {
                        dbcSource?.Close();
                    }
                    catch { }
                }
            }
        }

        private void FügeErstelleDatenbankHinzu(StreamWriter SW, MandantenEintrag MeZiel)
        {
            SW.WriteLine();
            SW.WriteLine();
            SW.WriteLine("-- " + SkriptTeil.CreateDatabase.Key);
            SW.WriteLine("-- ****************************************");
            SW.WriteLine("/*!40000 DROP DATABASE IF EXISTS " + DbConnection.Quote(MeZiel.Datenbank) + "*/;");
            SW.WriteLine("CREATE DATABASE /*!32312 IF NOT EXISTS*/ " + DbConnection.Quote(MeZiel.Datenbank) + " /*!40100 DEFAULT CHARACTER SET latin1 */;");
            SW.WriteLine("USE " + DbConnection.Quote(MeZiel.Datenbank) + ";");
        }

        /// <summary>
        /// Writes one statement that adds or updates the client's row in mandanten.mandanten.
        /// MandID is NULL so the server assigns it; on a duplicate key the existing row takes the
        /// new values through ON DUPLICATE KEY UPDATE. A null Avenue version writes '' because
        /// concatenating null adds nothing. bUpdates is always written as 1.
        /// </summary>
        private void FügeHinzuMandantenEintrag(StreamWriter SW, MandantenEintrag MeZiel)
        {
            SW.WriteLine();
            SW.WriteLine();
            SW.WriteLine("-- " + SkriptTeil.MandantenEintrag.Key);
            SW.WriteLine("-- ****************************************");
            SW.WriteLine("/*!40101 SET NAMES latin1 */;");
            SW.WriteLine();
            // Port is quoted through DbConnection.Quote in both the column list and the update
            // list.
            SW.WriteLine("INSERT IGNORE INTO mandanten.mandanten (MandID,aName,aDbName,aHostname_IP,"
                + DbConnection.Quote("Port") + ", aBeschreibung,bSperre,eInterface,aZephirVersion, aClientVersion, aUpdatePfad, bUpdates, ePatchStadium,aWartungsname)");
            SW.WriteLine(@"VALUES(NULL,'" + DbTools.Escape(MeZiel.Bezeichnung) + "','" + DbTools.Escape(MeZiel.Datenbank) + "','" + DbTools.Escape(MeZiel.Host) + "'," +
                $"{MeZiel.Port}," + @"'" + DbTools.Escape(MeZiel.Beschreibung) + "'," + $"{(MeZiel.AvenueSperre ? 1 : 0)}," + @"'" + MeZiel.Schnittstelle +
                @"','" + (MeZiel.AvenueZielVersion != null ? VersionHelper.Format(MeZiel.AvenueZielVersion, true) : null) + @"','" + (MeZiel.AvenueMinVersion != null ? VersionHelper.Format(MeZiel.AvenueMinVersion, true) : null) + @"','" + DbTools.Escape(MeZiel.AvenueUpdatePfad) + "',1," + $"{MeZiel.PatchKanal.ID}," +
                @"'" + DbTools.Escape(MeZiel.Wartungsname) + @"')");
            // Every column except MandID is copied from VALUES, so repeated runs leave the row in
            // the state of the last run.
            SW.WriteLine("ON DUPLICATE KEY UPDATE aName=VALUES(aName),aDbName=VALUES(aDbName),aHostname_IP=VALUES(aHostname_IP)," +
                DbConnection.Quote("Port") + "=VALUES(" + DbConnection.Quote("Port") + "),aBeschreibung=VALUES(aBeschreibung),bSperre=VALUES(bSperre),eInterface=VALUES(eInterface),aZephirVersion=VALUES(aZephirVersion),aClientVersion=VALUES(aClientVersion),aUpdatePfad=VALUES(aUpdatePfad),bUpdates=VALUES(bUpdates),ePatchStadium=VALUES(ePatchStadium),aWartungsname=VALUES(aWartungsname);");
            SW.WriteLine();
        }

        /// <summary>
        /// Writes the account statements for every row of the source database's user table, ordered
        /// by UserID. For each user it writes a comment line, drop-and-recreate statements for the
        /// account, and its grants, followed by one FLUSH PRIVILEGES at the end. A failure for one
        /// user is reported and the loop moves on to the next user. The finally block closes
        /// DbcQuelle, so callers cannot use that connection afterwards.
        /// </summary>
        private void FügeRechteHinzu(StreamWriter SW, MandantenEintrag MeZiel, DbConnectionRaw DbcQuelle, bool RechteBeibehalten, string NeuerZephirPasswort = null)
        {
            SW.WriteLine();
            SW.WriteLine();
            SW.WriteLine("-- " + SkriptTeil.Grants.Key);
            SW.WriteLine("-- ****************************************");

            try
            {
                // The query has no database prefix, so it reads the user table of whatever
                // database DbcQuelle is on: the source for exports, the freshly imported target
                // for dumps.
                using (var revSer = DbcQuelle.getResultReaderEx("SELECT aUsername, Rechte_UsrGrpMnd FROM user ORDER BY UserID"))
                {
                    while (revSer.Read())
                    {
                        var zephirUser = revSer.GetString("aUsername");
                        // The numeric column is cast directly to RechteAccess.
                        var rechteAccess = (RechteAccess) revSer.GetInt32("Rechte_UsrGrpMnd");

                        SW.WriteLine($"-- USER '{zephirUser}'");

                        try
                        {
                            // The account name is derived from user and target database, for
                            // example Crypt("anna@kunde1"), so one user gets a separate account in
                            // each database.
                            var mysqlUser = CryptoClass.Crypt(zephirUser + "@" + MeZiel.Datenbank);

                            // Account removal and creation are written before the grants, so the
                            // grants apply to a fresh account.
                            WiederherstelleUser(SW, mysqlUser);
                            ErstelleRechteFürUser(SW, MeZiel, DbcQuelle, zephirUser, mysqlUser, rechteAccess, RechteBeibehalten, NeuerZephirPasswort);
                        }
                        catch (Exception ex)
                        {
                            // The statements already written for this user stay in the file even
                            // when its grants fail.
                            Daten.VerweisManager.SendeAusnahme(ex, $"Generierung der Berechtigungen für ZEPHIR-Benutzer '{zephirUser}' fehlgeschlagen. {ex.Message}");
                        }

                        SW.WriteLine();
                    }
                }

                // Written once after all users, so the server reloads its privilege tables after
                // the direct table deletes.
                SW.WriteLine("FLUSH PRIVILEGES;");
                SW.Flush();
            }
            finally
            {
                try
                {
                    DbcQuelle?.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs mysqldump.exe for either the structure or the data of MeQuelle's database and
        /// streams its output into SW. For data it first estimates the output size to scale the
        /// progress bar, wraps the insert statements in UNIQUE_CHECKS off and on, and afterwards
        /// updates the estimation factor stored in the mandant table. Any text on stderr fails the
        /// whole part.
        /// </summary>
        private void HinzuFügeDump(StreamWriter SW, MandantenEintrag MeQuelle, DbConnectionRaw DbcQuelle, string DateiPfad, SkriptTeil SkriptTeil)
        {
            if (SkriptTeil != SkriptTeil.DumpStruktur && SkriptTeil != SkriptTeil.DumpDaten)
                throw new Exception($"ScriptPart '{SkriptTeil}' wird nicht unterstützt.");

            SW.WriteLine();
            SW.WriteLine();
            SW.WriteLine("-- " + SkriptTeil.Key);
            SW.WriteLine("-- ****************************************");

            // Estimated size of the data output, used as the progress maximum; it stays 0 for the
            // structure part.
            var fileSizeMB = 0L;
            var exes = (Process)null;

            try
            {
                // Geschätzte Dateigröße

                #region Schätzung der Größe

                var maxFilesize = 0L;
                // Default ratio of output size to row bytes, used when the mandant table has no
                // fpBackupFaktor column; in that case isEstimated stays false and nothing is
                // written back.
                var backupFactor = 0.537f;
                ZephirDataTable tblMandant = null;
                var isEstimated = false;

                // Row bytes per table are Avg_row_length times Rows, with nulls read as 0, summed
                // over all tables of the connection's database. Errors for a table are only logged
                // to file.
                if (SkriptTeil == SkriptTeil.DumpDaten)
                {
                    // ((Avg_row_length * Rows) * Faktor)

                    var tstatus = new ZephirDataTable(new DbConnection(DbcQuelle), "SHOW TABLE STATUS");

                    if (tstatus != null)
                    {
                        while (!tstatus.EOF)
                        {
                            try
                            {
                                maxFilesize += tstatus.GetNullsafeInt("Avg_row_length", 0) * tstatus.GetNullsafeInt("Rows", 0);
                            }
                            catch (Exception ex)
                            {
                                Daten.VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, Daten.MessageOutput.FileLog);
                            }

                            tstatus.Next();
                        }
                    }

                    // Loaded with MandID as key so the new factor can be written back with Update
                    // after the dump.
                    tblMandant = new ZephirDataTable(new DbConnection(DbcQuelle), "mandant", "SELECT * FROM mandant", null, "MandID");

                    if (tblMandant != null && tblMandant.HasField("fpBackupFaktor"))
                    {
                        backupFactor = tblMandant.GetFloat("fpBackupFaktor");
                        isEstimated = true;
                    }

                    // Example: 1,000,000,000 row bytes times 0.537 give 537,000,000, which the
                    // progress scope below shows as 512 MB (537,000,000 / 1024 / 1024, truncated).
                    fileSizeMB = Convert.ToInt64(maxFilesize * backupFactor);

#pragma warning disable
                    Daten.VerweisManager.SendeNachricht($"Summe von ('Avr_row_length' * 'Rows') = {maxFilesize:N0}\n" +
                        $"Avg. Filesize = {fileSizeMB:N0} MB", null, null,
                        null, null, Daten.MessageOutput.FileLog);
#pragma warning restore
                }

                #endregion

                #region mysqldump.exe suchen

                // Only the MySQL interface has a dump tool here, so other interfaces fail before
                // any process starts.
                if (MeQuelle.Schnittstelle != DB_INTERFACE.MYSQL)
                    throw new Exception("Das Datenbankinterface '" + MeQuelle.Schnittstelle + "' wird noch nicht unterstützt.");

                // The tool's path is built by UpdHelper.LadeProgrammPfad from the configured
                // binary folder and must exist, otherwise the part fails.
                var exePath = UpdHelper.LadeProgrammPfad(mandantenListe.AdminEinstellungen.BinaryOrdner, "mysqldump.exe");

                if (!File.Exists(exePath))
                    throw new Exception($"Die Datei '{exePath}' konnte nicht gefunden werden. Bitte überprüfen sie die Voreinstellungen.");

                #endregion

                #region mysqldump.exe

                // The password is only passed through MYSQL_PWD when it is not empty, so an empty
                // password does not make mysqldump prompt for one.
                var pwString = MeQuelle.Passwort;

                // Double quotes in user, host and database are escaped by EscapeArgument because
                // each value is wrapped in quotes. --no-data gives the structure part only CREATE
                // statements and --no-create-info gives the data part only INSERTs.
                // --single-transaction reads a consistent state without locking tables, and latin1
                // matches the code page used to decode and write the output.
                var args = $"-u\"{EscapeArgument(MeQuelle.Username)}\" -P{MeQuelle.Port} -h\"{EscapeArgument(MeQuelle.Host)}\" " +
                    // Parameter 
                    "--default-character-set=latin1 " +    // Zeichensatz latin1
                    "--max_allowed_packet=1024M " +        // max Paketgröße
                    "--add-drop-table=false " +            // Keine DROP TABLE
                    "--add-locks=false " +                 // Keine LOCK TABLES
                    "--comments=false " +                  // Keine Kommentare
                    "--disable-keys=false " +              // Keine EnableKeys/DisableKeys
                    "--net_buffer_length=" + (4096).ToString() + " " + // NetBufferLength
                    "--single-transaction " +              // Konsistenter Stand ohne Tabellensperren
                    "--extended-insert " +                 // Füge ExtendedInserts ein
                    "--complete-insert " +                 // Dauert länger aber Spaltennamen statt Nummern
                    "--compress " +                        // Komprimierte Übertragung
                    (SkriptTeil == SkriptTeil.DumpStruktur ? "--no-data " : "--no-create-info ") + // keine Rohdaten / keine Struktur
                    " --no-create-db " +                   // keine Erstellung der Datenbank
                    "\"" + EscapeArgument(MeQuelle.Datenbank) + "\"";      // EIGENE QUELL-Datenbank

                // Stdout is redirected and decoded as code page 1252 so the bytes pass into the
                // 1252 writer unchanged; stderr is redirected so errors can be checked after the
                // run.
                var pProcess = new ProcessStartInfo()
                {
                    FileName = exePath,
                    Arguments = args,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = UpdHelper.win1252Encoding, // der Dump ist latin1
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                if (!string.IsNullOrEmpty(pwString))
                    pProcess.EnvironmentVariables["MYSQL_PWD"] = pwString;

                // Process is created here but started inside the progress scope; the finally block
                // kills and closes it whatever happens.
                exes = new Process { StartInfo = pProcess };

                // Turning unique checks off during the bulk inserts is undone by the matching line
                // written after the dump, restoring the session's previous value.
                if (SkriptTeil == SkriptTeil.DumpDaten)
                {
                    // ReSharper disable once StringLiteralTypo
                    SW.WriteLine("/*!40014 SET @OLD_UNIQUE_CHECKS=@@UNIQUE_CHECKS, UNIQUE_CHECKS=0 */;");
                }

                // The data part gets a counted scope with the estimated size in MB as maximum; the
                // structure part, which has no estimate, shows an indefinite indicator.
                using (var increment = SkriptTeil == SkriptTeil.DumpDaten ? (IDisposable)progressManager.UseIncrement((int)(fileSizeMB / (decimal)1024 / 1024), "MB", "werden geschrieben nach " + DateiPfad) : progressManager.UseIndefinit(SkriptTeil.Bezeichnung + " exportieren"))
                {
                    try
                    {
                        exes.Start();

                        var chars_read = 0L;
                        var buffer = new char[16384];

                        // Reads in blocks of 16,384 characters while the process runs; Read waits
                        // for output, and ReadToEnd after the loop collects whatever remained in
                        // the pipe when the process exited.
                        while (!exes.HasExited)
                        {
                            var length = exes.StandardOutput.Read(buffer, 0, buffer.Length);
                            chars_read += length;

                            if (SkriptTeil == SkriptTeil.DumpDaten)
                            {
                                // Progress counts characters read in MB, for example 3,145,728
                                // characters give 3.
                                var progressVal = (int)(chars_read / (decimal)1024 / 1024);
                                // Send an Progress Event
                                ((Daten.IProgressIncrement)increment).SetIncrementValue(progressVal, null);
                            }

                            SW.Write(buffer, 0, length);
                        }

                        SW.Write(exes.StandardOutput.ReadToEnd());
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Fehler bei mysqldump.exe. " + ex.Message, ex);
                    }
                }

                if (SkriptTeil == SkriptTeil.DumpDaten)
                    SW.WriteLine("/*!40014 SET UNIQUE_CHECKS=@OLD_UNIQUE_CHECKS */;");

                // Stderr is read only after stdout is drained. Any text there, including warnings,
                // throws, and ErstelleSkript then deletes the file.
                var error = exes.StandardError.ReadToEnd();

                if (!string.IsNullOrEmpty(error))
                    throw new Exception(error);

                #endregion

                #region Buffern & Senden

                // After the data part, the file size on disk is compared with the row-byte sum.
                // The stored factor becomes the mean of old and measured, rounded to 5 digits; for
                // example 0.5 and 0.6 give 0.55. Errors here are ignored so that a good dump is
                // kept.
                if (SkriptTeil == SkriptTeil.DumpDaten)
                {
                    try
                    {
                        var realFilesize = new FileInfo(DateiPfad).Length;
                        var factor = realFilesize / (maxFilesize * 1f);

                        if (isEstimated)
                        {
                            tblMandant["fpBackupFaktor"] = Math.Round(((backupFactor + factor) / 2f), 5);
                            tblMandant.Update();
                        }

                        Daten.VerweisManager.SendeNachricht($"True Filesize = {realFilesize:N0} MB\r\n" +
#pragma warning disable
                            $"Faktor = {realFilesize / (fileSizeMB * 1d):N3}" + "\r\n" +
                            $"Faktor2 = {factor:N5}"
#pragma warning restore
                            , null, null, null,
                            null, Daten.MessageOutput.FileLog);
                    }
                    catch
                    {
                        // ignore
                    }
                }

                #endregion
            }
            finally
            {
                try
                {
                    // A process still running after an error is killed and given up to 3 seconds
                    // to end before its handle is released; errors here only go to the trace.
                    if (exes?.HasExited == false)
                    {
                        exes.Kill();
                        exes.WaitForExit(3000);
                    }

                    exes?.Close();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex, "mysqldump.exe");
                }
            }
        }

        #endregion

        #region Skriptausführung (StarteSkript)

        /// <summary>
        /// Deletes a client's database and removes its entry from the list after two confirmations.
        /// Returns true only when the database was dropped.
        /// </summary>
        public bool LöscheMandant(MandantenEintrag MandantenEintrag)
        {
            if (Daten.VerweisManager.SendeNachricht("!!! ACHTUNG !!!\n\nMöchten Sie den Mandanten '" + MandantenEintrag.ToStringVerbindung(false) +
                "' einschließlich der Datenbank UNWIDERRUFLICH LÖSCHEN?", "Mandant löschen?",
                Daten.MessageType.Warning, Daten.MessageOptions.NoYesCancel) != Daten.MessageOption.Yes)
                return false;

            // Test auf Zugriff auf die Datenbank
            var pwString = MandantenEintrag.Passwort;
            // The stored password is cleared before verification and put back only when
            // verification fails; on success the entry keeps whatever VerifiziereDatenbank left in
            // Passwort.
            MandantenEintrag.Passwort = null;

            if (!MandantenEintrag.VerifiziereDatenbank(out var dbc))
            {
                MandantenEintrag.Passwort = pwString;

                return false;
            }

            try
            {
                // Only Ok on this second dialog drops the database; Cancel falls through to return
                // false.
                if (Daten.VerweisManager.SendeNachricht("Der Mandant '" + MandantenEintrag.ToStringVerbindung(false) + "' wird jetzt gelöscht!",
                    null, Daten.MessageType.Information,
                    Daten.MessageOptions.CancelOk) == Daten.MessageOption.Ok)
                {
                    // The database is dropped before the entry is removed, so a failed DROP leaves
                    // the list unchanged.
                    dbc.nonquery("DROP DATABASE " + DbConnection.Quote(MandantenEintrag.Datenbank));
                    mandantenListe.Entferne(MandantenEintrag);

                    Daten.VerweisManager.SendeNachricht("Mandant '" + MandantenEintrag.ToStringVerbindung(false) + "' erfolgreich gelöscht.");
                    return true;
                }
            }
            finally
            {
                try
                {
                    dbc?.Close();
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Runs a script file with mysql.exe through its source command (-e "\. path") and throws
        /// if mysql writes anything to stderr. With VerwendeDatenbank the target database is passed
        /// with -D, so statements without their own USE run there. Scripts from
        /// FügeErstelleDatenbankHinzu carry their own USE and are run without it.
        /// </summary>
        public void StarteMysqlSkript(MandantenEintrag MeZiel, string DateiPfad, bool VerwendeDatenbank = false)
        {
            Process exes = null;

            try
            {
                // mysql.exe suchen
                if (MeZiel.Schnittstelle != DB_INTERFACE.MYSQL)
                    throw new Exception("Das Datenbankinterface '" + MeZiel.Schnittstelle + "' wird noch nicht unterstützt.");

                // Like the dump, the path comes from UpdHelper.LadeProgrammPfad with the
                // configured binary folder and must exist.
                var exePath = UpdHelper.LadeProgrammPfad(mandantenListe.AdminEinstellungen.BinaryOrdner, "mysql.exe");

                if (!File.Exists(exePath))
                    throw new Exception($"Die Datei '{exePath}' konnte nicht gefunden werden,\nbitte überprüfen sie die Voreinstellungen.");

                // Kommando generieren & ausführen
                var args = $"-u\"{EscapeArgument(MeZiel.Username)}\" -P{MeZiel.Port} -h\"{EscapeArgument(MeZiel.Host)}\" " +
                (VerwendeDatenbank ? $"-D\"{EscapeArgument(MeZiel.Datenbank)}\" " : null) +
                $"--default-character-set=utf8 --max_allowed_packet=4M -C " +
                $"-e\"\\. {DateiPfad}\"";

                // Only stderr is redirected; stdout is not read, so the script's output is not
                // captured.
                var pProcess = new ProcessStartInfo()
                {
                    FileName = exePath,
                    Arguments = args,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                // An empty password is not set in MYSQL_PWD, matching the dump side.
                if (!string.IsNullOrEmpty(MeZiel.Passwort))
                    pProcess.EnvironmentVariables["MYSQL_PWD"] = MeZiel.Passwort;

                exes = new Process { StartInfo = pProcess };

                try
                {
                    exes.Start();

                    // Waits in 100 ms steps until mysql exits; there is no time limit.
                    while (!exes.HasExited)
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Fehler bei mysql.exe. " + ex.Message, ex);
                }

                // Stderr is read after exit, and any text there counts as failure.
                var error = exes.StandardError.ReadToEnd();

                if (!string.IsNullOrEmpty(error))
                    throw new Exception(error);

            }
            finally
            {
                try
                {
                    // Same cleanup as for the dump: a process still running is killed, given 3
                    // seconds, and released.
                    if (exes?.HasExited == false)
                    {
                        exes.Kill();
                        exes.WaitForExit(3000);
                    }

                    exes?.Close();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex, "mysql.exe");
                }
            }
        }

        /// <summary>
        /// Runs a backup, export or dump script, either to restore MeWiederherstellen or, when that
        /// is null, to import a new client. If no path is given it asks for a file. It reads the
        /// header to learn type, parts, version, source and target, checks credentials and
        /// confirmations, and runs the file. A dump is run in four steps: create database, import,
        /// rebuild grants, write client entry. Afterwards it adds or replaces the client in the
        /// list. It returns false when the user cancels or verification fails, and throws on
        /// errors.
        /// </summary>
        public bool StarteSkript(MandantenEintrag MeWiederherstellen = null, string Dateipfad = null, bool Bestätigen = true, bool NeuerMandant = false)
        {
            #region Vorabprüfungen + Skriptvariablen laden

            ScriptType skriptTyp = null;
            HashSet<SkriptTeil> skriptTeile = null;
            MandantenEintrag meQuelle = null;
            MandantenEintrag meZiel = null;
            Version skriptVersion = null;

            using (progressManager.UseIndefinit("Skript wird geladen"))
            {
                try
                {
                    if (string.IsNullOrEmpty(Dateipfad))
                    {
                        // Filter string covering all three script extensions; for a restore the
                        // backup extension is offered first and files starting with the client's
                        // database name are preselected.
                        var auswahl = "Alle Skripte (*" + ScriptType.Backup.Dateiendung + ";*" + ScriptType.Export.Dateiendung + ";*" + ScriptType.Dump.Dateiendung + ")|*" + ScriptType.Backup.Dateiendung + ";*" + ScriptType.Export.Dateiendung + ";*" + ScriptType.Dump.Dateiendung;
                        var d = Daten.VerweisManager.Instanz.ShowDateiDialog(MeWiederherstellen != null ? "Wiederherstellung öffnen" : "Skript öffnen", null,
                            MeWiederherstellen != null ? ScriptType.Backup.Bezeichnung + " (*" + ScriptType.Backup.Dateiendung + ")|*" + ScriptType.Backup.Dateiendung + "|" + auswahl :
                            $"{ScriptType.Export.Bezeichnung}/{ScriptType.Dump.Bezeichnung} (*{ScriptType.Export.Dateiendung};*{ScriptType.Dump.Dateiendung})|*" + ScriptType.Export.Dateiendung + ";*" + ScriptType.Dump.Dateiendung + "|" + auswahl, MeWiederherstellen != null ? MeWiederherstellen.Datenbank + "*" + ScriptType.Backup.Dateiendung : null, mandantenListe.AdminEinstellungen.SicherungsOrdner);

                        // A cancelled dialog ends the call with false.
                        if (d != null)
                            Dateipfad = d;
                        else
                            return false;
                    }

                    if (!File.Exists(Dateipfad))
                        throw new Exception("Die Sicherungsdatei '" + Dateipfad + "' konnte nicht gefunden werden.");

                    if (MeWiederherstellen != null)
                    {
                        // Backups of this client are found by "database@" prefix in the backup
                        // folder and all subfolders. The newest one written no earlier than the
                        // chosen file is taken; if that is a different file, or no file matches,
                        // the user is warned before going on.
                        var newerBackup = Directory.GetFiles(mandantenListe.AdminEinstellungen.SicherungsOrdner, MeWiederherstellen.Datenbank + "@*" + ScriptType.Backup.Dateiendung, SearchOption.AllDirectories).Where(w => File.GetLastWriteTime(w) >= File.GetLastWriteTime(Dateipfad)).OrderBy(o => File.GetLastWriteTime(o)).LastOrDefault();

                        if (newerBackup != Dateipfad)
                            if (Daten.VerweisManager.SendeNachricht("Es liegt ein neueres Backup-Skript '" + Path.GetFileName(newerBackup) + "' für den Mandanten vor. Dennoch fortfahren?",
                                null, Daten.MessageType.Warning, Daten.MessageOptions.NoYes) == Daten.MessageOption.No)
                                return false;
                    }

                    #region Skriptkopf laden

                    using (var sr = new StreamReader(Dateipfad))
                    {
                        // Only the first 10 lines are scanned, which covers the 9-line header that
                        // ErstelleSkript writes.
                        for (int i = 0; i < 10; i++)
                        {
                            var zeile = sr.ReadLine();

                            if (zeile == null)
                                break;

                            // An unknown TYPE key throws, while a missing TYPE line is caught by
                            // the format check below.
                            if (zeile.StartsWith("-- TYPE="))
                                skriptTyp = EnumWrapper.GetValues<ScriptType>().Where(w => w.Key == zeile.Substring(8)).FirstOrDefault() ?? throw new Exception("Die 'TYPE='-Zeile ist fehlerhaft.");
                            else if (zeile.StartsWith("-- PARTS="))
                                skriptTeile = new HashSet<SkriptTeil>(EnumWrapper.GetValues<SkriptTeil>().Join(zeile.Substring(9).Split('|'), p => p.Key, l => l, (p, l) => p).Distinct());
                            else if (zeile.StartsWith("-- DB-VERSION="))
                                skriptVersion = VersionHelper.TryParse(zeile.Substring(14), true);
                            else if (zeile.StartsWith("-- SOURCE=") || (zeile.StartsWith("-- TARGET=") && !zeile.StartsWith("-- TARGET=UNKNOWN")))
                            {
                                // Fields lose their surrounding quotes and spaces after the split
                                // on ';'.
                                var args = zeile.Substring(10).Split(';').Select(s => s.Trim('"', ' ')).ToList();

                                // Six fields come from ErstelleSkript; a seventh is accepted and
                                // passed to the entry's constructor. Substring(3, 7) names the
                                // line in the message, as "SOURCE=" or "TARGET=".
                                if (args.Count != 6 && args.Count != 7)
                                    throw new Exception("Die '" + zeile.Substring(3, 7) + "'-Zeile ist fehlerhaft.");

                                // Fields that do not parse fall back to port 3306 and the default
                                // interface. The entry starts with user root and an empty
                                // password; later code copies credentials onto the target before
                                // it is used.
                                var meTmp = new MandantenEintrag(args[0], uint.TryParse(args[1], out uint port) ? port : 3306, Enum.TryParse(args[2], true, out DB_INTERFACE interFace) ? interFace : default(DB_INTERFACE), args[3], args[4], "root", "", false, args.Count == 6 ? "" : args[6])
                                {
                                    Beschreibung = args[5],
                                    IstSelektiert = true
                                };

                                if (zeile.StartsWith("-- SOURCE="))
                                {
                                    // For a new client the script's source is replaced by an empty
                                    // entry, so the import dialog starts blank.
                                    if (NeuerMandant)
                                        meTmp = new MandantenEintrag();

                                    meQuelle = meTmp;
                                }
                                else
                                    meZiel = meTmp;
                            }
                        }
                    }

                    // Type, parts and source are required, and a target is required unless the
                    // script is a dump.
                    if (skriptTyp == null || skriptTeile == null || meQuelle == null || (meZiel == null && skriptTyp != ScriptType.Dump))
                        throw new Exception("Diese Datei hat ein ungültiges Format und kann nicht für den Import bzw. Wiederherstellung eines Mandanten über SyneLin verwendet werden.");

                    #endregion

                    // The script's database version becomes the Avenue target version of both
                    // entries.
                    meQuelle.AvenueZielVersion = skriptVersion;
                    if (meZiel != null)
                        meZiel.AvenueZielVersion = skriptVersion;
                }
                catch (Exception ex)
                {
                    throw new Exception("Laden des Skripts fehlgeschlagen. " + ex.Message, ex);
                }
            }

            #region Info

            string skriptTypInfo;

            // Exports are shown as imports and dumps as restores; backups keep their own label.
            if (skriptTyp == ScriptType.Export)
                skriptTypInfo = "Import";
            else if (skriptTyp == ScriptType.Dump)
                skriptTypInfo = "Wiederherstellung";
            else
                skriptTypInfo = skriptTyp.Bezeichnung;

            #endregion

            #endregion

            using (progressManager.UseIndefinit(skriptTypInfo + "-Skript wird ausgeführt"))
            {
                try
                {
                    #region SYSTEM-Variablen

                    var dumpZephirPasswort = (string)null;

                    #endregion

                    #region Zielvariablen setzen + Verbindungstest

                    // Restore branch: a non-backup script needs an extra confirmation because it
                    // overwrites the client. A dump targets the selected client directly, while
                    // backups and exports must name that same client in their TARGET line.
                    if (MeWiederherstellen != null)
                    {
                        // Wiederherstellung

                        if (skriptTyp != ScriptType.Backup)
                            if (Daten.VerweisManager.SendeNachricht("ACHTUNG\nDas vorliegende Skript ist ein " + skriptTyp.Bezeichnung + "-Skript. Wenn Sie fortfahren, wird der Mandant überschrieben.\nFortfahren?", "Wiederherstellung", Daten.MessageType.Warning, Daten.MessageOptions.YesNoCancel) != Daten.MessageOption.Yes)
                                return false;

                        if (skriptTyp == ScriptType.Dump)
                            meZiel = MeWiederherstellen;

                        // Catches backups and exports written for another client before anything
                        // is executed.
                        if (!meZiel.IstGleich(MeWiederherstellen))
                            throw new Exception("Die Sicherungsdatei ist nicht für den ausgewählten, sondern einen anderen Mandanten vorgesehen.\n" +
                                "Wählen Sie den korrekten Mandanten in der Mandantenliste aus oder führen Sie einen Import durch.\n\n" +
                                "Ausgewählter Mandant:\t" + MeWiederherstellen.ToStringVerbindung(false) +
                                "\nSicherungsmandant:   \t" + meZiel.ToStringVerbindung(false));

                        // Datenbank-Credentials prüfen
                        // Wird gleich in den MandantEintrag reingespeichert, andernfalls eine evl. Falscheingabe liegenbleiben würde
                        meZiel.Username = MeWiederherstellen.Username;
                        // The target takes the selected client's credentials, since the header
                        // entry only carries root and an empty password.
                        meZiel.Passwort = MeWiederherstellen.Passwort;
                        // Test der Datenbankzugriffsrechte
                        if (!meZiel.VerifiziereDatenbank(out DbConnectionRaw _, true))
                            return false;

                        // Bestätigen false skips this question, as DbUpdate's rollback does.
                        if (Bestätigen && Daten.VerweisManager.SendeNachricht("Möchten sie den Mandanten '" + meZiel.ToStringVerbindung(false) + "' wirklich wiederherstellen?", null, Daten.MessageType.Question, Daten.MessageOptions.YesNoCancel) != Daten.MessageOption.Yes)
                            return false;
                    }
                    else
                    {
                        // Import
                        if (skriptTyp == ScriptType.Dump)
                        {
                            // A dump has no target in its header, so the dialog defines the new
                            // client from the source and can return a new password for the grants.
                            if (!Daten.VerweisManager.Instanz.ShowNeuerMandantDialog("Mandant importieren...", meQuelle, out meZiel, out dumpZephirPasswort, false, false))
                                return false;

                            meZiel.AvenueZielVersion = skriptVersion;
                        }
                        else
                        {
                            // For backups and exports the header's target is shown for
                            // confirmation only; the dialog's results are discarded.
                            if (Bestätigen && !Daten.VerweisManager.Instanz.ShowNeuerMandantDialog("Mandant importieren...", meZiel, out _, out _, false, true))
                                return false;
                        }

                        // The target must not clash with a client already in the list.
                        mandantenListe.CheckUnique(meZiel);

                        // Warnung wenn schon vorhanden
                        var tmeTest = meZiel.Kopiere();
                        // Verifying against the mysql database checks server access even though
                        // the target database may not exist yet; the credentials found are then
                        // copied back to the target.
                        tmeTest.Datenbank = "mysql";

                        // Test der Datenbankzugriffsrechte
                        if (!tmeTest.VerifiziereDatenbank(out var dbcTest))
                            return false;

                        meZiel.Username = tmeTest.Username;
                        meZiel.Passwort = tmeTest.Passwort;

                        try
                        {
                            // A non-empty SHOW DATABASES result means the database exists, and
                            // going on will replace it.
                            if (dbcTest.getScalar("SHOW DATABASES LIKE " + DbTools.ValueToDBValue(meZiel.Datenbank))?.ToString().Length > 0)
                                if (Daten.VerweisManager.SendeNachricht($"ACHTUNG\nDie zu importierende Datenbank '{meZiel.ToStringVerbindung(false)}' ist bereits vorhanden.\nMöchten Sie den Import trotzdem fortsetzen und die vorhandene Datenbank ersetzen? Dieser Vorgang kann nicht rückgängig gemacht werden!\n\nMandant: {meZiel.ToStringVerbindung(false)}",
                                    "Import", Daten.MessageType.Warning, Daten.MessageOptions.YesNoCancel) != Daten.MessageOption.Yes)
                                    return false;
                        }
                        finally
                        {
                            try
                            {
                                dbcTest.Close();
                            }
                            catch { }
                        }
                    }

                    #endregion

                    #region Skript ausführen

                    // A dump has no CREATE DATABASE, grants or client entry, so each is run from
                    // its own temp script around the import of the dump file.
                    if (skriptTyp == ScriptType.Dump)
                    {
                        // Datenbank anlegen
                        var dbSql = ErstelleDatei(sw => FügeErstelleDatenbankHinzu(sw, meZiel));
                        // This runs without -D because the created script carries its own USE and
                        // the database does not exist before it runs.
                        StarteMysqlSkript(meZiel, dbSql);

                        // Struktur+Daten importieren:
                        StarteMysqlSkript(meZiel, Dateipfad, true);

                        #region Rechteskript

                        // Connection
                        if (!meZiel.VerifiziereDatenbank(out var dbcZiel))
                            return false;

                        // Grants are built from the user table just imported into the target. For
                        // restores they keep the current grants when the account exists; for
                        // imports they use the dialog's password.
                        try
                        {
                            // Script generieren
                            var rsSql = ErstelleDatei(sw => FügeRechteHinzu(sw, meZiel, dbcZiel, MeWiederherstellen != null, dumpZephirPasswort));
                            // + importieren
                            StarteMysqlSkript(meZiel, rsSql, true);
                        }
                        finally
                        {
                            // FügeRechteHinzu already closed this connection; closing again is
                            // wrapped so an error cannot mask the result.
                            try
                            {
                                dbcZiel.Close();
                            }
                            catch { }

                        }

                        #endregion

                        // MandantenEintrag hinzufügen
                        var meSql = ErstelleDatei(sw => FügeHinzuMandantenEintrag(sw, meZiel));
                        // Runs without -D because the statement names mandanten.mandanten in full.
                        StarteMysqlSkript(meZiel, meSql);
                    }
                    else
                        StarteMysqlSkript(meZiel, Dateipfad);

                    // Reset links for imports and for restores from non-backup scripts
                    if (MeWiederherstellen == null && !NeuerMandant || MeWiederherstellen != null && skriptTyp != ScriptType.Backup)
                        if (Daten.VerweisManager.SendeNachricht("Achtung!\n\nSollen die Verknüpfungen zu externen Komponenten (Ralvenor [Server, Mandant, Melder], ecoDMS-Server, ZEPHIR Services) in der importierten Datenbank zurückgesetzt werden?\n[Standard: Nein]", null, Daten.MessageType.Question, Daten.MessageOptions.NoYes) == Daten.MessageOption.Yes)
                            try
                            {
                                // reset_mandantcopy.sql is taken from the folder of the running
                                // assembly and run in the target database; a failure is only
                                // reported because the main script has already succeeded.
                                StarteMysqlSkript(meZiel, Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "reset_mandantcopy.sql"), true);
                            }
                            catch (Exception ex)
                            {
                                Daten.VerweisManager.SendeAusnahme(ex, "Zurücksetzen der Verknüpfungen teilweise fehlgeschlagen, " + skriptTypInfo + " dennoch erfolgreich. Möglicherweise handelt es sich um eine ältere Datenbank.\n\n" + ex.Message, null, null, null, null, false, Daten.MessageOutput.MessageBox | Daten.MessageOutput.MessageBoxHinweis);
                            }
                    #endregion

                    // Exception nicht direkt ausspielen, da man sonst den Eindruck haben könnte, dass Skript nicht ausgeführt wurde.
                    // Da es hier aber auch ohne MandantenEintrag des wiederhergestellten bzw. importierten Mandanten funktioniert, sollte es theoretisch nicht zu einem Problem kommen.
                    try
                    {
                        // MandantenEintrag entfernen + neu importieren
                        if (MeWiederherstellen != null && skriptTyp == ScriptType.Export && Daten.VerweisManager.SendeNachricht("Möchten Sie den ursprünglichen Mandanten-Eintrag beibehalten?\n\n" +
                            "Ansonsten wird der Mandanten-Eintrag gemäß dem Export-Skript überschrieben.", null, Daten.MessageType.Question, Daten.MessageOptions.YesNo) == Daten.MessageOption.Yes)
                        {
                            // SYSTEM-Connection wird im Kontext unbedeutend (UPDATE)
                            var meSql = ErstelleDatei(sw => FügeHinzuMandantenEintrag(sw, MeWiederherstellen));
                            // The original entry is written back through the main entry's
                            // connection, replacing the row the export script wrote, and the rest
                            // of the method then works with the original client.
                            StarteMysqlSkript(mandantenListe.MainEntry, meSql);

                            // Verbindung zurücksetzen
                            meZiel = MeWiederherstellen;
                        }
                        else if (MeWiederherstellen == null)
                        {
                            // The script wrote the client row on the target's server. When the
                            // target is on a different host, port or interface than the main
                            // entry, the row is also written through the main entry.
                            if (mandantenListe.MainEntry.Host != meZiel.Host || mandantenListe.MainEntry.Port != meZiel.Port || mandantenListe.MainEntry.Schnittstelle != meZiel.Schnittstelle)
                            {
                                var meSql = ErstelleDatei(sw => FügeHinzuMandantenEintrag(sw, meZiel));
                                StarteMysqlSkript(mandantenListe.MainEntry, meSql);
                            }
                        }

                        // Reloads the client through the main connection and adds or replaces it
                        // in the list, marked modified and selected.
                        if (mandantenListe.MainEntry.VerifiziereDatenbank(out var mcon))
                        {
                            try
                            {
                                meZiel.LadeBeiVerbindung(mcon);
                                mandantenListe.FügeHinzuOderErsetze(meZiel);
                                meZiel.Modifiziert = true;
                                meZiel.IstSelektiert = true;
                            }
                            finally
                            {
                                mcon.Close();
                            }
                        }

                        // Verifies the target connection once more; the result is not used.
                        meZiel.VerifiziereDatenbank(out DbConnectionRaw _, true);
                    }
                    catch (Exception ex)
                    {
                        // The script has already run at this point, so the message says that only
                        // the client entry failed.
                        throw new Exception("Das Skript wurde erfolgreich ausgeführt, jedoch ist die Erstellung/Aktualisierung des Mandanten-Eintrags fehlgeschlagen. Es wird empfohlen, die Mandanten-Liste neu zu öffnen. " + ex.Message, ex);
                    }

                    // The restored file becomes the last backup file, so DbUpdate's rollback and
                    // backup prompt refer to it.
                    if (MeWiederherstellen != null)
                    {
                        MeWiederherstellen.LetzteSicherungsDatei = Dateipfad;
                        MeWiederherstellen.LetzteSicherungZeit = DateTime.Now;
                    }

                    Daten.VerweisManager.SendeNachricht("Das " + skriptTyp.Bezeichnung + "-Skript wurde erfolgreich für Mandant " + meZiel.ToStringVerbindung(false) + " ausgeführt.");
                    return true;
                }
                catch (Exception ex)
                {
                    // Every failure, including the wrapped one above, is wrapped with the script
                    // label.
                    throw new Exception($"Ausführung des {skriptTypInfo}-Skripts fehlgeschlagen. {ex.Message}", ex);
                }
            }
        }

        #endregion

        #region Mandantenwerkzeuge

        /// <summary>
        /// Rebuilds the database accounts for every user of a client. Grants are generated with
        /// keep mode off, so an existing password hash is reused and other accounts get a new
        /// password hash. The statements are written to a temp file and run in the client's
        /// database. Returns false when verification fails or the user does not confirm with Yes.
        /// </summary>
        public bool WiederherstelleRechte(MandantenEintrag MandantenEintrag)
        {
            if (!MandantenEintrag.VerifiziereDatenbank(out DbConnectionRaw dbc))
                return false;

            if (Daten.VerweisManager.SendeNachricht("Datenbank-Berechtigungen für " + MandantenEintrag.ToStringVerbindung(false) + " wiederherstellen?",
                null, Daten.MessageType.Question,
                Daten.MessageOptions.YesNoCancel) != Daten.MessageOption.Yes)
                return false;

            try
            {
                // FügeRechteHinzu reads the users through dbc and closes it; the finally block
                // below closes it again, with errors swallowed.
                var rsSql = ErstelleDatei(sw => FügeRechteHinzu(sw, MandantenEintrag, dbc, false));

                StarteMysqlSkript(MandantenEintrag, rsSql, true);

                Daten.VerweisManager.SendeNachricht("Datenbank-Berechtigungen erfolgreich für '" + MandantenEintrag.ToStringVerbindung(false) + "' wiederhergestellt.");
                return true;
            }
            finally
            {
                try
                {
                    dbc.Close();
                }
                catch { }
            }
        }

        #endregion

        #region Werkzeug-Methoden

        private void WiederherstelleUser(StreamWriter SW, string MysqlUser)
        {
            // Escaped once here, so every statement below uses the same quoted name.
            MysqlUser = DbTools.Escape(MysqlUser);

            SW.WriteLine("/*!50002 DROP USER IF EXISTS '" + MysqlUser + "'@'%' */;");
            SW.WriteLine("DELETE FROM mysql.db WHERE User='" + MysqlUser + "' AND Host='%';");
            // mysql.user ist ab MariaDB 10.4 eine Sicht; die Konten stehen in mysql.global_priv
            SW.WriteLine("DELETE FROM mysql.global_priv WHERE User='" + MysqlUser + "' AND Host='%';");
            SW.WriteLine("DELETE FROM mysql.tables_priv WHERE User='" + MysqlUser + "' AND Host='%';");
            SW.WriteLine("DELETE FROM mysql.columns_priv WHERE User='" + MysqlUser + "' AND Host='%';");
            SW.WriteLine("/*!50002 DELETE FROM mysql.procs_priv WHERE User='" + MysqlUser + "' AND Host='%' */;");
            SW.WriteLine("FLUSH PRIVILEGES;");
            SW.WriteLine("/*!50002 CREATE USER '" + MysqlUser + "'@'%' */;");
        }

        /// <summary>
        /// Escapes double quotes with a backslash so a value can sit inside the quotes of a
        /// command-line argument, for example ab"c becomes ab\"c. A null value stays null and adds
        /// nothing when interpolated.
        /// </summary>
        private static string EscapeArgument(string Wert)
        {
            return Wert?.Replace("\"", "\\\"");
        }

        #endregion
        #endregion
    }
}
