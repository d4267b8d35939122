/*
 * Drives client database management through DatenbankManager end to end against a local MySQL
 * server, using the real mysql and mysqldump programs. It covers creating clients from the shipped
 * empty dump, backup and restore, restoring rights and deleting, copying through the new-client
 * dialog, and an update along history.txt. The constructor creates a per-run account with full
 * rights and loads the mandanten list database. It also stores the tool paths in the registry and
 * installs TestVerweisManager as the global VerweisManager, so that messages and dialogs are
 * answered without a user. Dispose restores the previous manager and removes every database,
 * account, list row and the data folder of the run.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using CallaTia.Basis;
using DatabaseLibrary;
using Daten;
using Microsoft.Win32;
using SyneLin;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Xunit;

namespace Tests.Update
{
    // Die Mandantenverwaltung (DatenbankManager) mit den echten mysql/mysqldump-Programmen: ein eigenes
    // Verwaltungskonto und eigene Datenbanken je Lauf (upd_<lauf>_...), am Ende mit Konten und Mandanten-Zeilen gelöscht.
    public class MandantTests : IDisposable
    {
        /// <summary>
        /// Per-run prefix for databases and the account. xUnit creates a new instance for every
        /// test, so each test gets its own prefix and its own account.
        /// </summary>
        readonly string lauf = "upd_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string passwort = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Temporary data folder of this instance, set as DatenOrdner and deleted in Dispose.
        /// </summary>
        readonly string ordner = Path.Combine(Path.GetTempPath(), "upd_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// VerweisManager.Instanz is global state, so the manager active before construction is
        /// kept here and put back in Dispose.
        /// </summary>
        readonly Daten.VerweisManager vorher = Daten.VerweisManager.Instanz;
        readonly TestVerweisManager vm = new TestVerweisManager();
        /// <summary>
        /// Client list over the mandanten database, built once in the constructor with this run's
        /// settings.
        /// </summary>
        readonly MandantenListe liste;

        // Dialoge der Mandantenverwaltung: der neue Mandant kommt aus dem Test, Fragen werden bejaht; alles andere wird hier nicht gebraucht
        class TestVerweisManager : Daten.VerweisManager
        {
            /// <summary>
            /// Entry the new-client dialog hands back; LegeMandantAn sets it before each creation.
            /// </summary>
            public MandantenEintrag NeuerMandant;
            /// <summary>
            /// Password the dialog stub returns together with NeuerMandant.
            /// </summary>
            public string ZephirPasswort;
            public string KontoBenutzer, KontoPasswort; // gibt der Anwender ein, wenn die Verbindung ohne sie scheitert

            public TestVerweisManager() : base(ZephirPaket.Admin) { }

            /// <summary>
            /// Prints each message and confirms it: Ok for the two OK/Cancel variants, Yes for
            /// everything else, so every question is answered positively.
            /// </summary>
            protected override MessageOption SendeNachricht(ZephirMessage Nachricht, MessageOutput Ausgabe)
            {
                Console.WriteLine(Nachricht.AnzeigeNachricht);
                return Nachricht.Optionen == MessageOptions.OkCancel || Nachricht.Optionen == MessageOptions.CancelOk ? MessageOption.Ok : MessageOption.Yes;
            }

            /// <summary>
            /// Shows no form; it returns the prepared entry and password and always reports that
            /// the dialog was confirmed.
            /// </summary>
            public override bool ShowNeuerMandantDialog(string Titel, MandantenEintrag MeVorlage, out MandantenEintrag MeNeu,
                out string ZephirPasswort, bool ErlaubeDefinitionZumImport, bool NurLesen = false)
            {
                MeNeu = NeuerMandant;
                ZephirPasswort = this.ZephirPasswort;
                return true;
            }

            /// <summary>
            /// Runs the delegate directly on the calling thread, without marshalling to another
            /// thread.
            /// </summary>
            public override void InvokeIfRequired(Delegate Funktion, bool SuspendProgressManager = false) => Funktion.DynamicInvoke();
            /// <summary>
            /// Dialogs these tests do not reach throw NotSupportedException, so an unexpected call
            /// fails the test instead of waiting for input.
            /// </summary>
            public override MessageResult<int?> ShowSprachwahlDialog(string Nachricht, ZephirDataTable ZdtSprache, Sprache Sprache, IsoCode IsoCode) => throw new NotSupportedException();
            public override SynchronizationContext HauptSynchronisationsInhalt => null;
            public override bool Schnelldruck { get => false; set { } }
            public override bool SchnelldruckVorschauDeaktiv => false;
            public override string LadeBugReporterAnwendungsinformationen() => "";
            public override void PerfLogger(object Obj, char Tag) { }
            public override void StarteMitSemaphore(SemaphoreSlim Semaphore, Action Aktion, string Text = null) => throw new NotSupportedException();
            public override void StarteProgressManager(Action<IProgressDialog> TueArbeit, ProgressDialogTyp ProgressDialogTyp) => throw new NotSupportedException();
            public override void StartProgressbar_OBSOLETE(Form Elter, string Titel) { }
            public override Form SuspendProgressbar_OBSOLETE() => null;
            public override void ResumeProgressbar_OBSOLETE(Form Elter) { }
            public override void ResumeProgressbar_OBSOLETE(Form Elter, string Titel) { }
            public override void DisposeProgressbar_OBSOLETE() { }
            public override string ShowDateiDialog(string Titel, string StandardExt, string Filter, string DateiName, string InitialOrdner) => throw new NotSupportedException();
            public override MessageResult<(bool dateienVerzeichnisseKopieren, bool vorlagenVerzeichnisKopieren)> ShowDokKopierDialog() => throw new NotSupportedException();
            public override MessageOption ShowKeineFreieSpracheDialog(string Überschrift, string Nachricht) => throw new NotSupportedException();
            public override MessageOption ShowMandantenEintragAbfrageForm(string Text) => throw new NotSupportedException();
            public override MessageResult<bool> ShowNichtMehrAnzeigenDialog(string AnzeigeNachricht, string AnzeigeÜberschrift, string NichtNochmalAnzeigeText,
                MessageOptions NachrichtenOptionen, bool NichtNochmalStandard = false, bool GroßesFenster = false, Point? ButtonLocation = null) => throw new NotSupportedException();
            public override string ShowPasswortEingabeDialog(string Überschrift) => throw new NotSupportedException();
            /// <summary>
            /// On a failed connection it substitutes the run's account and asks for a retry. If
            /// that account is the one that just failed, the original exception is rethrown, which
            /// ends the retries.
            /// </summary>
            public override bool ShowVerbindungsFehlerDialog(Exception Ex, string Bemerkung, ref string Server, ref uint Port, ref string User,
                ref string Passwort, ref string Datenbank, bool ServerPortEditieren = false, bool DatenbankEditieren = false, bool UserPasswortEditieren = false)
            {
                if (User == KontoBenutzer && Passwort == KontoPasswort) throw Ex;
                User = KontoBenutzer;
                Passwort = KontoPasswort;
                return true;
            }
        }

        public MandantTests()
        {
            // The account gets all privileges WITH GRANT OPTION, because the manager creates
            // databases and accounts over it and grants rights to them.
            Mysql($"CREATE USER '{lauf}'@'127.0.0.1' IDENTIFIED BY '{passwort}'; GRANT ALL PRIVILEGES ON *.* TO '{lauf}'@'127.0.0.1' WITH GRANT OPTION;");
            // mandanten.sql runs inside the mandanten database, which mysql requires to exist
            // already.
            Mysql(File.ReadAllText(Path.Combine(Wurzel(), "Datenbank", "mandanten.sql")), "mandanten");
            // The registry values give the paths of the mysql and mysqldump programs that the
            // manager starts.
            using (var k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\DB_Update"))
            {
                k.SetValue("mysql.exe", "/usr/bin/mysql");
                k.SetValue("mysqldump.exe", "/usr/bin/mysqldump");
            }
            Directory.CreateDirectory(ordner);
            // Laden() liest die Vorgabeordner unter Mono nicht (ProgramFilesX86 ist leer): nur der Datenordner zählt hier
            var einstellungen = (AdminEinstellungen)Activator.CreateInstance(typeof(AdminEinstellungen), true);
            einstellungen.DatenOrdner = ordner;
            // List with the entry for the mandanten database and no clients.
            liste = new MandantenListe(einstellungen, Eintrag("mandanten"), new MandantenEintrag[0]);
            // Fallback credentials that ShowVerbindungsFehlerDialog offers when a connection
            // without them fails.
            vm.KontoBenutzer = lauf;
            vm.KontoPasswort = passwort;
            Daten.VerweisManager.Instanz = vm;
        }

        MandantenEintrag Eintrag(string Datenbank) =>
            new MandantenEintrag("127.0.0.1", 3306, DB_INTERFACE.MySql, Datenbank, Datenbank, lauf, passwort, false, "");

        /// <summary>
        /// Walks up from the test assembly's folder to the first folder that contains
        /// Datenbank/Mandant. If no such folder exists, GetDirectoryName finally returns null and
        /// Path.Combine throws.
        /// </summary>
        static string Wurzel()
        {
            string w = Path.GetDirectoryName(typeof(MandantTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(w, "Datenbank", "Mandant"))) w = Path.GetDirectoryName(w);
            return w;
        }

        /// <summary>
        /// Feeds Sql to the mysql client as root over the local socket, optionally inside
        /// Datenbank. With -N and input from a pipe, mysql prints values without headers and
        /// separates columns with tabs, which is why one check below expects a tab. A non-zero exit
        /// code turns the error output into an exception, and the output is returned trimmed.
        /// </summary>
        static string Mysql(string Sql, string Datenbank = "")
        {
            var psi = new ProcessStartInfo("mysql", "--protocol=socket -uroot -N " + Datenbank)
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Write(Sql);
                // Closing standard input ends the statements, so mysql exits after the last one.
                p.StandardInput.Close();
                string aus = p.StandardOutput.ReadToEnd(), fehler = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("mysql: " + fehler);
                return aus.Trim();
            }
        }

        // Mandant aus dem mitgelieferten empty_<Version>.dump.sql (scripts/mandant-dump.sh) anlegen, wie "Mandant erstellen"
        string LegeMandantAn(string Datenbank, Version Version)
        {
            // Dump file inside the package folder of Version; its name is built from the version
            // with '-' as the separator.
            var dump = Path.Combine(liste.AdminEinstellungen.DatenbankOrdner, ZephirPaket.Datenbank.LadePaketName(Version),
                $"empty_{VersionHelper.Format(Version, false, '-')}.dump.sql");
            // The shell script receives the dump path and the version. The test waits for it to
            // finish but does not check its exit code.
            var p = Process.Start(new ProcessStartInfo("bash", $"\"{Path.Combine(Wurzel(), "scripts", "mandant-dump.sh")}\" \"{dump}\" {Version}") { UseShellExecute = false });
            p.WaitForExit();
            // ErstelleMandanten obtains the new entry and the admin password Start1 through the
            // dialog stub.
            vm.NeuerMandant = Eintrag(Datenbank);
            vm.ZephirPasswort = "Start1";
            Assert.True(new DatenbankManager(ProgressDialogNone.Instanz, liste).ErstelleMandanten(Version));
            return Datenbank;
        }

        [Fact]
        public void MandantAusDemLeerenDumpAnlegenUndAnmelden()
        {
            string db = LegeMandantAn(lauf + "_neu", new Version(1, 0, 0));

            // The list database must record the new database with a version starting with 1.0.0.
            Assert.Equal("1", Mysql($"SELECT COUNT(*) FROM mandanten WHERE aDbName='{db}' AND aZephirVersion LIKE '1.0.0%'", "mandanten"));
            try { User.Current?.LogoutEx(false); } catch { } // ein Anwender, den ein früherer Test angemeldet ließ
            var admin = new User(new LogonData(DB_INTERFACE.MySql, "127.0.0.1", db, 3306, "admin", "Start1"));
            try
            {
                Assert.Same(admin, User.Current);
                // The login must have switched the current connection to the new database.
                Assert.Equal(db, DbConnection.Current.Database);
            }
            finally
            {
                // Logs out again even when an assertion fails, so later tests find no user left
                // logged in.
                admin.LogoutEx(true);
            }
        }

        // Sicherung und Wiederherstellung eines Mandanten: die Zeilen kommen mit ihren Texten (auch außerhalb von ASCII) zurück
        [Fact]
        public void SicherungWiederherstellen()
        {
            string db = LegeMandantAn(lauf + "_kopie", new Version(1, 0, 0));
            var mandant = Eintrag(db);
            // Adds a row with a non-ASCII character that has to survive the dump and the restore.
            Mysql("INSERT INTO waehrung (aKuerzel, aWaehrung, fpKurs) VALUES ('NOK', 'Norwegische Krone £', 11.5)", db);
            Directory.CreateDirectory(liste.AdminEinstellungen.SicherungsOrdner);
            string sicherung = Path.Combine(liste.AdminEinstellungen.SicherungsOrdner, db + "@127.0.0.1(3306).backup.sql");

            var manager = new DatenbankManager(ProgressDialogNone.Instanz, liste);
            Assert.True(manager.ErstelleSkript(mandant, true, sicherung));
            // Deletes the new row and drops a whole table, so the restore has to recreate both.
            Mysql("DELETE FROM waehrung; DROP TABLE anschrift;", db);
            Assert.True(manager.StarteSkript(mandant, sicherung, false));

            Assert.Equal("Norwegische Krone £", Mysql("SELECT aWaehrung FROM waehrung WHERE aKuerzel='NOK'", db)); // Text wie geschrieben
            // The 2 is the row count of anschrift that the restore has to bring back.
            Assert.Equal("2", Mysql("SELECT COUNT(*) FROM anschrift", db));
        }

        [Fact]
        public void RechteWiederherstellenUndMandantLoeschen()
        {
            string db = LegeMandantAn(lauf + "_weg", new Version(1, 0, 0));
            var mandant = Eintrag(db);
            // The client's admin account is named by CryptoClass.Crypt of admin@ followed by the
            // database; Dispose drops it under the same name.
            string konto = CryptoClass.Crypt("admin@" + db);
            // After the revoke the account still exists, but it has no rights on the database.
            Mysql($"REVOKE ALL PRIVILEGES ON `{db}`.* FROM '{konto}'@'%';");
            var manager = new DatenbankManager(ProgressDialogNone.Instanz, liste);

            Assert.True(manager.WiederherstelleRechte(mandant));
            // das Konto hat seine Rechte auf den Mandanten zurück, das Kennwort blieb
            Assert.Contains($"`{db}`.*", Mysql($"SHOW GRANTS FOR '{konto}'@'%'"));
            try { User.Current?.LogoutEx(false); } catch { }
            // Logging in and out as admin with Start1 confirms that the account works after the
            // rights were restored.
            new User(new LogonData(DB_INTERFACE.MySql, "127.0.0.1", db, 3306, "admin", "Start1")).LogoutEx(true);

            // Löschen fragt das Kennwort des Verwaltungskontos neu ab (Verbindungsdialog)
            Assert.True(manager.LöscheMandant(mandant));
            // The database must be gone from the server after the deletion.
            Assert.Equal("0", Mysql($"SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME='{db}'"));
        }

        // wie TestVerweisManager, doch mit dem Dialog "Neuer Mandant" des Programms (Forms.VerweisManager)
        class DialogVerweisManager : TestVerweisManager
        {
            /// <summary>
            /// Real dialog implementation; only ShowNeuerMandantDialog is forwarded to it, and
            /// every other member keeps the stub's behaviour.
            /// </summary>
            readonly global::Forms.VerweisManager programm = new global::Forms.VerweisManager(ZephirPaket.Admin);

            public override bool ShowNeuerMandantDialog(string Titel, MandantenEintrag MeVorlage, out MandantenEintrag MeNeu,
                out string ZephirPasswort, bool ErlaubeDefinitionZumImport, bool NurLesen = false) =>
                programm.ShowNeuerMandantDialog(Titel, MeVorlage, out MeNeu, out ZephirPasswort, ErlaubeDefinitionZumImport, NurLesen);
        }

        // Kopie über den Dialog "Neuer Mandant": der Anwender nimmt "erst beim Import definieren" heraus, gibt die neue
        // Datenbank und das Kennwort ein, wählt die eine angebotene Schnittstelle und bestätigt; der Import legt den Mandanten an,
        // und die Anmeldung mit seinem Eintrag aus der Mandantenliste (wie MainHelper.Anmelden) gelingt
        [Fact]
        public void MandantUeberDenDialogKopierenUndAnmelden()
        {
            string quelle = LegeMandantAn(lauf + "_quelle", new Version(1, 0, 0)), ziel = lauf + "_ziel";
            Mysql("INSERT INTO waehrung (aKuerzel, aWaehrung, fpKurs) VALUES ('SEK', 'Schwedische Krone', 11.2)", quelle);
            Directory.CreateDirectory(liste.AdminEinstellungen.SicherungsOrdner);
            string skript = Path.Combine(liste.AdminEinstellungen.SicherungsOrdner, quelle + ".export.sql");
            var manager = new DatenbankManager(ProgressDialogNone.Instanz, liste);
            // Replaces the global manager for this test only; Dispose restores the one that was
            // active before the constructor ran.
            Daten.VerweisManager.Instanz = new DialogVerweisManager { KontoBenutzer = lauf, KontoPasswort = passwort };
            // Number of interfaces the dialog offers, recorded by the timer; it stays -1 if the
            // dialog never appears.
            int schnittstellen = -1;
            // This timer runs on the thread of the modal dialog loop and polls until the last
            // visible form is a NeuerMandantDialog with a created handle.
            var anwender = new System.Windows.Forms.Timer { Interval = 200 };
            anwender.Tick += (s, e) =>
            {
                if (!(Application.OpenForms.Cast<Form>().LastOrDefault(o => o.Visible) is NeuerMandantDialog d) || !d.IsHandleCreated) return;
                anwender.Stop();
                // BeginInvoke queues the input as a message to the dialog instead of running it
                // inside the tick.
                d.BeginInvoke((Action)(() =>
                {
                    // Unticking this box makes the database and password entered below count now
                    // rather than at import.
                    d.cbDefineOnImport.Checked = false;
                    d.tbDatenbank.Text = ziel;
                    schnittstellen = d.cobInterfaces.Items.Count;
                    d.cobInterfaces.SelectedIndex = 0;
                    d.tbZephirPassword.Text = "Neu1";
                    ((Button)typeof(WindowsControlLibrary.Base.ZephirDialog).GetField("buOK", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(d)).PerformClick();
                }));
            };
            anwender.Start();
            // Disposing the timer after ErstelleSkript returns stops it even if the dialog never
            // appeared.
            using (anwender)
                Assert.True(manager.ErstelleSkript(Eintrag(quelle), false, skript));
            // Exactly one interface must be offered.
            Assert.Equal(1, schnittstellen);
            // Runs the written script without a client entry; the data is then expected in ziel.
            Assert.True(manager.StarteSkript(null, skript, false));

            // The row added to the source must arrive in the copy.
            Assert.Equal("Schwedische Krone", Mysql("SELECT aWaehrung FROM waehrung WHERE aKuerzel='SEK'", ziel));
            // die Mandantenliste der Anmeldung (MainHelper.LadeMandanten)
            var dt = WindowsControlLibrary.Mandanten.MandantenServerHelper.Erstelle(new DbConnectionRaw("mandanten", "127.0.0.1", 3306, lauf, passwort), "bSperre = 0", true, 0, true);
            // Turns every list row into an entry and requires exactly one for ziel; Single throws
            // if there is none or more than one.
            var eintrag = Enumerable.Range(0, dt.RowCount).Select(i => { dt.MoveTo(i); var me = new MandantenEintrag(); me.Laden(dt); return me; }).Single(me => me.Datenbank == ziel);
            try { User.Current?.LogoutEx(false); } catch { }
            // The login uses interface, host and port from the list row, so the test also checks
            // what the copy stored there.
            var admin = new User(new LogonData(eintrag.Schnittstelle, eintrag.Host, eintrag.Datenbank, eintrag.Port, "admin", "Neu1"));
            try
            {
                Assert.Equal(ziel, DbConnection.Current.Database);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Datenbank-Update entlang history.txt (DatenbankManager.DbUpdate): die Definitionsdateien der Zielversion schreibt der
        // Paketbau (DatenbankPaar mit Update-Datenbank) aus einem Referenzmandanten mit einer neuen Spalte; sie liegen mit history.txt
        // im Paketordner, und das Update trägt die Spalte in den Mandanten der Vorversion, führt das Skript des Pakets aus, seine Zeilen bleiben.
        [Fact]
        public void DbUpdateBringtNeueSpalteDerDefinitionInDenMandanten()
        {
            Version alt = new Version(1, 0, 0), neu = new Version(1, 0, 1);
            string referenz = LegeMandantAn(lauf + "_ref", neu), db = LegeMandantAn(lauf + "_upd", alt), update = lauf + "_paket";
            // Empty database that receives the tables of the package build.
            Mysql($"CREATE DATABASE `{update}`");
            // Only the reference gets aSymbol; this is the difference the update must carry over.
            Mysql("ALTER TABLE waehrung ADD COLUMN aSymbol VARCHAR(5) NULL", referenz);
            // Client row that must survive the update and receive aSymbol from the package script.
            Mysql("INSERT INTO waehrung (aKuerzel, aWaehrung, fpKurs) VALUES ('DKK', 'Dänische Krone', 7.46)", db);
            string arbeit = Environment.CurrentDirectory;
            object datenOrdner;
            // The previous DataDirectory value is kept so that finally can restore it, or remove
            // the value if there was none.
            using (var k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\DB_Update"))
            {
                datenOrdner = k.GetValue("DataDirectory");
                k.SetValue("DataDirectory", ordner); // AdminEinstellungen.Laden: dort sucht DbUpdate die Pakete
            }
            try
            {
                Environment.CurrentDirectory = ordner; // die Definitionsdateien entstehen im Arbeitsordner "Database"
                // Update-Datenbank des Paketbaus: ein Skript nach dem Update (Position After_FinishUpdate) für die Zielversion
                Mysql("CREATE TABLE updates (UpdateID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, aVersion VARCHAR(20), aBearbeiter VARCHAR(40), dateAngelegt DATETIME); " +
                      "CREATE TABLE scripts (ScriptID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, UpdateID INT, Position INT, Statements TEXT); " +
                      "CREATE TABLE tabellen_zuo (TabelleID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, UpdateID INT, aName VARCHAR(64), aName_Neu VARCHAR(64)); " +
                      "CREATE TABLE felder_zuo (FeldID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, TabelleID INT, aName VARCHAR(64), aName_Neu VARCHAR(64)); " +
                      "CREATE TABLE xbr (XBRID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, UpdateID INT, XML TEXT); " +
                      "INSERT INTO updates VALUES (1, '1.0.1', 'test', NOW()); " +
                      $"INSERT INTO scripts (UpdateID, Position, Statements) VALUES (1, {(int)UpdateLibrary.DLLPosition.After_FinishUpdate}, \"UPDATE waehrung SET aSymbol='kr' WHERE aKuerzel='DKK';\");", update);
                // No client connection, the update database as third argument and target 1.0.1; of
                // the five flags only the third is true.
                var paar = new UpdateLibrary.DatenbankPaar(new DbConnection(new DbConnectionRaw(referenz, "127.0.0.1", 3306, lauf, passwort)),
                    null, new DbConnection(new DbConnectionRaw(update, "127.0.0.1", 3306, lauf, passwort)), neu, false, false, true, false, false);
                paar.Skripts_n_Mapping_LadeStream(); // schreibt Zuordnungen (TFM) und Skripte (SCR)
                paar.NeueDB_LadeStream(ProgressDialogNone.Instanz, false, true); // schreibt die Struktur der Referenz (N)
                string paket = Path.Combine(liste.AdminEinstellungen.DatenbankOrdner, ZephirPaket.Datenbank.LadePaketName(neu));
                Directory.CreateDirectory(paket);
                Directory.CreateDirectory(liste.AdminEinstellungen.SicherungsOrdner); // die Sicherung vor dem Update
                // Copies each of the three file types from the path returned with the extra true
                // argument to the path returned without it.
                foreach (var typ in new[] { "N", "TFM", "SCR" })
                    File.Copy(UpdateLibrary.Toolz.LadeUpdateDatei(neu, typ, true), UpdateLibrary.Toolz.LadeUpdateDatei(neu, typ));
                // The versions in history.txt continue past the target, and the result is checked
                // to be exactly 1.0.1.
                File.WriteAllLines(Path.Combine(paket, "history.txt"), new[] { "1.0.0", "1.0.1", "1.0.2" });

                var mandant = Eintrag(db);
                // The client must verify and report 1.0.0 before the update starts.
                Assert.True(mandant.VerifiziereDatenbank(out _));
                Assert.Equal(alt, mandant.DatenbankVersion);
                new DatenbankManager(ProgressDialogNone.Instanz, liste).DbUpdate(mandant, neu);

                Assert.Equal("1", Mysql($"SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA='{db}' AND TABLE_NAME='waehrung' AND COLUMN_NAME='aSymbol'"));
                // Tab is mysql's column separator. kr comes from the After_FinishUpdate script
                // stored in the update database.
                Assert.Equal("Dänische Krone\tkr", Mysql("SELECT aWaehrung, aSymbol FROM waehrung WHERE aKuerzel='DKK'", db));
                // The version recorded in the client must now be the target.
                Assert.Equal("1.0.1", Mysql("SELECT aZephirVersion FROM mandant", db));
            }
            finally
            {
                // Restored even when an assertion fails, because the working folder is shared by
                // the whole process.
                Environment.CurrentDirectory = arbeit;
                using (var k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\DB_Update"))
                    if (datenOrdner == null) k.DeleteValue("DataDirectory", false); else k.SetValue("DataDirectory", datenOrdner);
            }
        }

        /// <summary>
        /// Restores the previous manager and removes every database name any test of the class can
        /// create. IF EXISTS and a DELETE that matches nothing make names this test never used
        /// harmless.
        /// </summary>
        public void Dispose()
        {
            Daten.VerweisManager.Instanz = vorher;
            foreach (var db in new[] { lauf + "_neu", lauf + "_kopie", lauf + "_weg", lauf + "_quelle", lauf + "_ziel", lauf + "_ref", lauf + "_upd", lauf + "_paket" })
                Mysql($"DROP DATABASE IF EXISTS `{db}`; DELETE FROM mandanten.mandanten WHERE aDbName='{db}'; " +
                      $"DROP USER IF EXISTS '{CryptoClass.Crypt("admin@" + db)}'@'%';");
            // The run's account goes last, after the client accounts it created.
            Mysql($"DROP USER IF EXISTS '{lauf}'@'127.0.0.1';");
            // Removes the data folder and everything written into it.
            Directory.Delete(ordner, true);
        }
    }
}
