/*
 * Sends messages and exceptions through a LogVerweisManager installed as the static
 * VerweisManager.Instanz, and checks where they arrive. Built with true, it writes to the console;
 * built with false with no database connection, it writes to the event log. Instanz, Console.Out,
 * LogHelper.EventLog and an environment variable are process-wide. Each test therefore saves what
 * it changes and puts it back in finally, before any assertion runs on the collected output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Daten;
using DatabaseLibrary.Misc;
using Logik;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;
using VerweisManager = Daten.VerweisManager;

namespace Tests.Kern
{
    // Nachrichten über den VerweisManager eines Dienstes (LogVerweisManager, Ausgabe auf die Konsole)
    public class NachrichtenTests
    {
        [Fact]
        public void NachrichtUndAusnahmeErreichenDieKonsole()
        {
            var vorher = VerweisManager.Instanz;
            var alt = Console.Out;
            var text = new StringWriter();
            // The console output is captured in a StringWriter and read only after the original
            // writer is back in place.
            Console.SetOut(text);
            try
            {
                VerweisManager.Instanz = new LogVerweisManager(ZephirPaket.Services, true);
                VerweisManager.SendeNachricht("Dienst gestartet");
                // The output must contain the message, the [FEHLER] marker, the exception in the
                // form type: message, and the Zusatzinfo text passed along with it.
                try { throw new InvalidOperationException("kaputt"); }
                catch (Exception ex) { VerweisManager.SendeAusnahme(ex, Zusatzinfo: "SQL: SELECT 1"); }
            }
            finally
            {
                Console.SetOut(alt);
                VerweisManager.Instanz = vorher;
            }

            string aus = text.ToString();
            Assert.Contains("Dienst gestartet", aus);
            Assert.Contains("[FEHLER]", aus);
            Assert.Contains("System.InvalidOperationException: kaputt", aus);
            Assert.Contains("SQL: SELECT 1", aus);
        }

        [Fact]
        public void OhneKonsoleUndDatenbankErreichtDieNachrichtDasEreignisprotokoll()
        {
            var vorher = VerweisManager.Instanz;
            var protokoll = LogHelper.EventLog;
            string ordner = Path.Combine(Path.GetTempPath(), "ereignisse_" + Guid.NewGuid().ToString("N"));
            // Monos Ereignisprotokoll in Dateien (ohne die Variable schreibt es nirgends hin)
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + ordner);
            try
            {
                // A logged-in user is logged out first, ignoring errors. With no session the
                // database log fails, and that failure produces the second event entry asserted
                // below.
                try { User.Current?.LogoutEx(false); } catch { } // ohne Anmeldung: keine Datenbankverbindung
                VerweisManager.Instanz = new LogVerweisManager(ZephirPaket.Services, false);
                // With EventLog cleared, the next access to LogHelper.EventLog yields a log that
                // the message is written to. Under the variable set above, that log lives in files
                // in the temporary folder, and its entries are read back from there.
                LogHelper.EventLog = null;
                VerweisManager.SendeNachricht("Dienst gestartet");
                var einträge = LogHelper.EventLog.Entries.Cast<EventLogEntry>().Select(e => e.Message).ToList();
                Assert.Contains(einträge, e => e.Contains("Dienst gestartet") && !e.Contains("fehlgeschlagen"));
                Assert.Contains(einträge, e => e.Contains("DatabaseLog nach 'messageLog' fehlgeschlagen"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                LogHelper.EventLog = protokoll;
                VerweisManager.Instanz = vorher;
                try { Directory.Delete(ordner, true); } catch { }
            }
        }
    }
}
