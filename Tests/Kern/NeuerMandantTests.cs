/*
 * Runs master-data and customizing scenarios against one tenant. xUnit creates a single
 * MandantFixture for the class and passes it to the constructor, so all tests here see each
 * other's rows. Each test logs in, works through the business objects, loads what it saved again
 * and logs out in finally. The link-reset test also drives the database manager with a MySQL
 * script from the program folder and checks the cleared columns with SQL.
 */
using System;
using System.IO;
using CustomizingModul;
using DatabaseLibrary;
using Daten.Basis.Dms;
using Daten.Services;
using Microsoft.Win32;
using Stammdaten.Anreden;
using SyneLin;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Fenvito
{
    // Stammdaten und Customizing, wie ein neuer Anwender sie auf dem ausgelieferten Mandanten anlegt (hinter der Anmeldung)
    public class NeuerMandantTests : IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public NeuerMandantTests(MandantFixture f) => m = f;

        // Anrede anlegen: mit Briefanrede und Geschlecht gespeichert und wieder geladen; die ausgelieferte Anrede "Frau" lädt
        [Fact]
        public void AnredeWirdGespeichertUndGeladen()
        {
            User admin = m.Anmelden();
            try
            {
                var neu = new Anrede(admin) { Bezeichnung = "Frau Dr.", Briefanrede = "Sehr geehrte Frau Dr.", Geschlecht = Anrede.Geschlechter.Weiblich };
                neu.Save();
                neu.LeaveEditmode();
                // LeaveEditmode ends editing before the object is read back through its ID
                // constructor. The three fields are compared as one tuple, so a mismatch shows all
                // of them.
                var geladen = new Anrede(admin, neu.ID);
                Assert.Equal(("Frau Dr.", "Sehr geehrte Frau Dr.", Anrede.Geschlechter.Weiblich), (geladen.Bezeichnung, geladen.Briefanrede, geladen.Geschlecht));
                // Assert.Same means the gender values are shared instances, so a loaded Anrede
                // must return the static Weiblich object itself.
                Assert.Same(Anrede.Geschlechter.Weiblich, new Anrede(admin, 2).Geschlecht);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // nach dem Import in einen neuen Mandanten "Verknüpfungen zurücksetzen" (DatenbankManager.StarteSkript): das
        // reset_mandantcopy.sql des Programmordners leert Ralvenor-Server, -Mandant und -Melder, den ecoDMS-Server und die ZEPHIR-Dienste
        [Fact]
        public void VerknuepfungenZuExternenKomponentenWerdenZurueckgesetzt()
        {
            User admin = m.Anmelden();
            try
            {
                // Every external link is filled first so the script has something to clear: DMS
                // server and port, a service entry, the server and tenant GUID columns of
                // personaleinrichtung, and a personal row with user GUID and running number.
                var dms = new DmsConfig(admin.ProfileID);
                dms.Laden();
                dms.Server = "ecodms.firma.test";
                dms.Port = 8180;
                dms.Speichern(true, false);
                new ZephirService(Tools.ZephirServiceTyp.WartungsService, true) { ServiceName = "ZephirWartung", PcName = "SERVER1" }.Save();
                m.Prüfung.nonquery("UPDATE personaleinrichtung SET RalvenorServer=?, RalvenorMandantGuid=?", new Parameter("s", "ralvenor.firma.test"), new Parameter("g", Guid.NewGuid().ToString()));
                m.Prüfung.nonquery("INSERT INTO personal (aName, Nummer, RalvenorUserGuid, RalvenorLfdNummer) VALUES ('Früh', 1, ?, 7)", new Parameter("g", Guid.NewGuid().ToString()));
                // The registry value under the current user gives the database manager the path of
                // the mysql client.
                using (var k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\DB_Update"))
                    k.SetValue("mysql.exe", "/usr/bin/mysql");
                // Activator.CreateInstance with true reaches the non-public constructor of
                // AdminEinstellungen.
                var einstellungen = (AdminEinstellungen)Activator.CreateInstance(typeof(AdminEinstellungen), true);
                einstellungen.DatenOrdner = Path.GetTempPath();
                // GetCryptedUser turns tenant name, user and password into the database account
                // and password that the MandantenEintrag uses to connect.
                User.GetCryptedUser(m.Name, "admin", m.Passwort, out _, out string konto, out string kennwort);
                var ziel = new MandantenEintrag("127.0.0.1", 3306, DB_INTERFACE.MySql, m.Name, m.Name, konto, kennwort, false, "");

                // StarteMysqlSkript runs reset_mandantcopy.sql from the folder of the
                // DatenbankManager assembly against the target entry, with ProgressDialogNone as
                // the progress display.
                new DatenbankManager(Daten.ProgressDialogNone.Instanz, new MandantenListe(einstellungen, ziel, new MandantenEintrag[0]))
                    .StarteMysqlSkript(ziel, Path.Combine(Path.GetDirectoryName(typeof(DatenbankManager).Assembly.Location), "reset_mandantcopy.sql"), true);

                // The DMS config is loaded again rather than trusting the object that wrote the
                // values. The COUNT results are compared as the text "0" because the scalar goes
                // through ToString.
                dms.Laden();
                Assert.Equal((null, 0), (dms.Server, dms.Port));
                Assert.Empty(ZephirService.Laden());
                Assert.Equal("0", m.Prüfung.getScalar("SELECT COUNT(*) FROM personaleinrichtung WHERE RalvenorServer IS NOT NULL OR RalvenorMandantGuid IS NOT NULL").ToString());
                Assert.Equal("0", m.Prüfung.getScalar("SELECT COUNT(*) FROM personal WHERE RalvenorUserGuid IS NOT NULL OR RalvenorLfdNummer IS NOT NULL").ToString());
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Synapse (Customizing) anlegen: gespeichert und mit Modul und Methode wieder geladen
        [Fact]
        public void SynapseWirdGespeichertUndGeladen()
        {
            User admin = m.Anmelden();
            try
            {
                var neu = new Synapse(admin) { aModul = "Global", aMethode = "Telephony", aBeschreibung = "Telefonie" };
                neu.Save();
                neu.LeaveEditmode();
                // Loading by ID must return module, method and description exactly as stored.
                var geladen = new Synapse(admin, neu.ID);
                Assert.Equal(("Global", "Telephony", "Telefonie"), (geladen.aModul, geladen.aMethode, geladen.aBeschreibung));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }
    }
}
