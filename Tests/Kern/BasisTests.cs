/*
 * Integration tests that drive banks, credit cards, users, user groups and profiles through the
 * application's own classes against the tenant database built by MandantFixture. One fixture
 * instance is shared by every test in the class. Each test logs in the admin account through the
 * fixture and repeats the steps the matching form would perform. It checks the outcome either
 * through the objects or through the fixture's separate Prüfung connection, then logs out in a
 * finally block so that the static User.Current is empty for the next test. Private members of
 * User are reached by reflection where the forms set them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CallaTia.Basis;
using DatabaseLibrary;
using WindowsControlLibrary.BankenControls;
using WindowsControlLibrary.BankenControls.KreditkartenControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.ZephirEinrichtung;
using Xunit;

namespace Tests.Fenvito
{
    // Banken, Kreditkarten, Benutzer, Benutzergruppen und Profile auf dem mitgelieferten Mandanten (hinter der Anmeldung)
    public class BasisTests : IClassFixture<MandantFixture>
    {
        /// <summary>
        /// xUnit creates this fixture once for the class and disposes it after the last test, so
        /// rows written by one test stay visible to the others; that is why each test uses its own
        /// user and group names.
        /// </summary>
        private readonly MandantFixture m;

        public BasisTests(MandantFixture f) => m = f;

        // wie die Benutzerverwaltung: die Rollenrechte des Formulars als Blob
        private static void Rollenrechte(User U, Dictionary<Rolle, RolleAccess> Rollen) =>
            typeof(User).GetField("blobRollenRechte", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(U, Rolle.RollenToBlob(Rollen));

        /// <summary>
        /// Logs in by constructing a User from LogonData for the local server on port 3306 and the
        /// fixture's database with any name and password. Unlike MandantFixture.Anmelden, it does
        /// not first log out a user left over from earlier. A rejected login surfaces as an
        /// exception from the constructor.
        /// </summary>
        private User Anmelden(string Benutzer, string Kennwort) => new User(new LogonData(DB_INTERFACE.MySql, "127.0.0.1", m.Name, 3306, Benutzer, Kennwort));

        [Fact]
        public void NeueBankGespeichertUndWiederGeladen()
        {
            User admin = m.Anmelden();
            try
            {
                // wie das Bankenformular: neu (nur Name und BLZ) gespeichert, dann aus der Liste geladen
                var bank = new Bank { Name = "Testbank", BLZ = "10020030" };
                // Save writes the new row and gives the bank its ID; LeaveEditmode then gives up
                // the edit mode that saving leaves held, before a fresh instance reads the row
                // back by that ID.
                bank.Save();
                bank.LeaveEditmode();
                var geladen = new Bank(bank.ID);
                // Fields that were never set come back as stored defaults, an empty Mail and BBID
                // 0; comparing one tuple shows all four values when any of them differs.
                Assert.Equal(("Testbank", "10020030", "", 0), (geladen.Name, geladen.BLZ, geladen.Mail, geladen.BBID));
            }
            finally
            {
                // Logging out in finally clears User.Current even when an assertion above failed.
                admin.LogoutEx(true);
            }
        }

        [Fact]
        public void GesperrterBenutzerMeldetSichNichtAnEntsperrterWieder()
        {
            User admin = m.Anmelden();
            int id;
            try
            {
                // der Administrator mit seinen mitgelieferten Rollenrechten
                Assert.True(admin.Save());
                // The new user gets an empty role-rights blob through reflection, a login name
                // with password, and the locked flag, and is saved while admin is logged in.
                var tester = new User();
                Rollenrechte(tester, new Dictionary<Rolle, RolleAccess>());
                Assert.True(tester.Set_User_Password("tester", "geheim1"));
                tester.Gesperrt = true;
                Assert.True(tester.Save());
                // The ID is kept outside the try so the user can be reloaded after admin has
                // logged out.
                id = tester.ID;
            }
            finally
            {
                admin.LogoutEx(true);
            }
            // Logging in with the locked user's correct password must throw, and must leave no
            // current user behind.
            Assert.ThrowsAny<Exception>(() => Anmelden("tester", "geheim1"));
            Assert.Null(User.Current);

            admin = m.Anmelden();
            try
            {
                // Reloads the saved user by ID, clears the lock, and sets the empty role blob
                // again before saving, as for the new user.
                var geladen = new User(id, true) { Gesperrt = false };
                Rollenrechte(geladen, new Dictionary<Rolle, RolleAccess>());
                Assert.True(geladen.Save());
            }
            finally
            {
                admin.LogoutEx(true);
            }
            // With the lock cleared, the same credentials succeed and the returned instance
            // becomes User.Current; the test logs it out itself.
            User wieder = Anmelden("tester", "geheim1");
            Assert.Same(wieder, User.Current);
            wieder.LogoutEx(true);
        }

        // falsches Kennwort bei der Anmeldung (wie MainHelper.Anmelden nach dem AnmeldeDialog, der Start zeigt ex.Message):
        // die Meldung nennt den Anwender, nicht sein Datenbankkonto (CryptoClass-Name), wie User.Conv_Confidential_Msg sie baut
        [Fact]
        public void FalschesKennwortMeldetNichtDasDatenbankkonto()
        {
            try { User.Current?.LogoutEx(false); } catch { } // ein Anwender, den ein früherer Test angemeldet ließ
            Exception ex = Assert.ThrowsAny<Exception>(() => Anmelden("admin", "falsch"));
            Assert.Null(User.Current);
            // The comparison ignores case, so the derived account name must not appear in the
            // message in any spelling.
            Assert.DoesNotContain(CryptoClass.Crypt("admin@" + m.Name), ex.Message, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("'admin'@", ex.Message);
        }

        [Fact]
        public void BenutzergruppeBearbeitetUndGespeichert()
        {
            User admin = m.Anmelden();
            try
            {
                var gruppe = new Gruppe();
                // die Sperre der Gruppentabellen (LockedTable); ohne ihre Zeile wartete sie ewig
                Assert.True(Task.Run(() => gruppe.QueryEditmode()).Wait(30000));
                // Adds one group with a blob granting read access on WaWi_Einkauf; Save writes it
                // and LeaveEditmode gives the table lock back.
                gruppe.Add("Einkauf", "", Rolle.RollenToBlob(new Dictionary<Rolle, RolleAccess> { [Rolle.WaWi_Einkauf] = RolleAccess.Read }));
                gruppe.Save();
                gruppe.LeaveEditmode();
                // Checked through Prüfung: exactly one group row exists, and the lockedtables row
                // reads "1,0", which is Version 1 and UserID 0 once the lock is released.
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM benutzergruppen WHERE aName='Einkauf'")));
                Assert.Equal("1,0", m.Prüfung.gettext("SELECT CONCAT(Version, ',', UserID) FROM lockedtables WHERE aTabelle='benutzergruppen'"));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        [Fact]
        public void ZweiteKreditkarteIstNichtDieStandardkarte()
        {
            User admin = m.Anmelden();
            try
            {
                // Both cards are built against the same new collection. The first one added comes
                // out as the standard card and the second does not.
                var karten = new Kreditkarten(0);
                var erste = new Kreditkarte(karten) { Kartennummer = "4111111111111111" };
                var zweite = new Kreditkarte(karten) { Kartennummer = "5500000000000004" };
                // wie die Maske der Karte (KreditkartenEintragFormular.MaskenLaden)
                Assert.Equal((true, false), (erste.Standard, zweite.Standard));
                karten.Save();
                // Reloading the collection by its saved KreditkartenID and asking for
                // DefaultKreditkarte returns the first card's number, so the standard flag
                // survived Save.
                Assert.Equal("4111111111111111", new Kreditkarten(karten.KreditkartenID).DefaultKreditkarte.Kartennummer);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        [Fact]
        public void DasEinzigeProfilDesBenutzersBleibtStehen()
        {
            User admin = m.Anmelden();
            try
            {
                // Deleting the admin's only profile throws InvalidOperationException, and the
                // profiles table still holds exactly one row for the admin.
                Assert.Throws<InvalidOperationException>(() => admin.Profile.Delete());
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM profiles WHERE UserID=?", new Parameter("id", admin.ID))));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Neuer Benutzer, wie die Benutzerverwaltung ihn speichert: sein Profil, dann dessen Kopie als sein Standardprofil
        // ("Standardprofil prüfen"; das alte verliert den Standard als bDefault=NULL); das Standardprofil bleibt beim Löschen stehen
        [Fact]
        public void NeuerBenutzerBekommtSeinStandardprofil()
        {
            User admin = m.Anmelden();
            try
            {
                var neu = new User();
                Rollenrechte(neu, new Dictionary<Rolle, RolleAccess>());
                Assert.True(neu.Set_User_Password("tester2", "geheim2"));
                Assert.True(neu.Save());
                // The profile created together with the user is saved if edit mode can be taken,
                // and is released before the copy is made.
                var alt = neu.Profile;
                if (alt.QueryEditmode())
                    alt.Save();
                alt.LeaveEditmode();
                // The copy gets the user name as its label, the standard flag and the new user's
                // ID. After saving, Profile.Laden returns the copy and the old profile reports
                // Standard false.
                var p = neu.Profile.Kopiere();
                p.QueryEditmode();
                p.Bezeichnung = neu.Username;
                p.Standard = true;
                p.UserID = neu.ID;
                p.Save();
                p.LeaveEditmode();
                Assert.Equal(p.ID, Profile.Laden(neu.ID).ID);
                Assert.False(new Profile(alt.ID).Standard);
                // The standard profile cannot be deleted either.
                Assert.Throws<InvalidOperationException>(() => p.Delete());
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Ein Benutzer in zwei Gruppen (Reiter Gruppen der Benutzerverwaltung: eine Zeile je Gruppe in user_gruppen) hat die
        // Rollenrechte beider Gruppen
        [Fact]
        public void BenutzerInZweiGruppenHatDieRechteBeider()
        {
            User admin = m.Anmelden();
            try
            {
                // Two groups, each granting read access on a different role, so the final checks
                // can only pass if rights from both groups are combined.
                foreach (var (name, rolle) in new[] { ("Vertrieb", Rolle.WaWi_Einkauf), ("Buchhaltung", Rolle.FiBu_Admin) })
                {
                    var gruppe = new Gruppe();
                    gruppe.QueryEditmode();
                    gruppe.Add(name, "", Rolle.RollenToBlob(new Dictionary<Rolle, RolleAccess> { [rolle] = RolleAccess.Read }));
                    gruppe.Save();
                    gruppe.LeaveEditmode();
                }
                var neu = new User();
                Rollenrechte(neu, new Dictionary<Rolle, RolleAccess>());
                Assert.True(neu.Set_User_Password("tester3", "geheim3"));
                Assert.True(neu.Save());
                // wie GruppenLaden und Speichern des Fensters
                var mitglied = new ZephirDataTable(DbConnection.Current, "user_gruppen", $"SELECT * FROM user_gruppen WHERE UserID={neu.ID}", null, new[] { "UserID", "GruppenID" });
                foreach (string name in new[] { "Vertrieb", "Buchhaltung" })
                {
                    mitglied.AddRow();
                    mitglied[0] = neu.ID;
                    mitglied[1] = Convert.ToInt32(m.Prüfung.getScalar("SELECT GruppenID FROM benutzergruppen WHERE aName=?", new Parameter("n", name)));
                }
                // Update writes both membership rows.
                mitglied.Update();
                var geladen = new User(neu.ID, true);                       // wie UserLaden des Fensters
                // Read_User_Gruppen is private and is invoked by reflection so the reloaded user
                // loads its memberships before the permission checks.
                typeof(User).GetMethod("Read_User_Gruppen", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(geladen, null);   // wie MaskenLaden
                Assert.True(geladen.RollePermission(Rolle.WaWi_Einkauf, RolleAccess.Read));
                Assert.True(geladen.RollePermission(Rolle.FiBu_Admin, RolleAccess.Read));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }
    }
}
