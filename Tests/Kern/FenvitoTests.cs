/*
 * Builds a fresh tenant database for each run of a test class and tests login, user management,
 * translation, running numbers and master data against it. MandantFixture finds the Datenbank
 * folder above the test assembly and runs the tenant scripts plus the first-user script through
 * the mysql command-line client as root. It creates the database account that User derives for
 * admin, plus a separate checking account, and resets static caches so the program's per-process
 * state is read from the new tenant. Tests log in through Anmelden, act through the application
 * classes, verify through Prüfung or mysql.user, and log out in finally. Dispose drops the
 * database and every account.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using CallaTia.Basis;
using DatabaseLibrary;
using Fenvito.Dal.Schema;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;
using Stammdaten.Länder;
using Xunit;

namespace Tests.Fenvito
{
    // Eigener Mandant je Testlauf (Datenbank/Mandant/*.sql und Datenbank/Erster_Benutzer.sql) mit dem Datenbankkonto des
    // Anwenders "admin", wie User es anmeldet (CryptoClass-Name und -Kennwort); danach Datenbank und Konten gelöscht.
    public class MandantFixture : IDisposable
    {
        /// <summary>
        /// The database name is a fixed prefix plus the first 10 hex digits of a new GUID, so
        /// separate runs do not collide. It also serves as the tenant name for logins and for the
        /// account names CryptoClass derives.
        /// </summary>
        public readonly string Name = "test_fen_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Password of the application user admin, 12 hex characters; GetCryptedUser turns it into
        /// the database account's password.
        /// </summary>
        public readonly string Passwort = Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// Password of the checking account, used only to open the Prüfung connection.
        /// </summary>
        private readonly string prüfPasswort = Guid.NewGuid().ToString("N");
        /// <summary>
        /// A connection under the checking account, limited to this database. Tests use it to
        /// insert setup rows and read results independently of the logged-in User.
        /// </summary>
        public readonly DbConnection Prüfung;

        public MandantFixture()
        {
            // Walks up from the assembly directory until a folder containing Datenbank/Mandant
            // exists; if none does, GetDirectoryName eventually returns null and Path.Combine
            // throws.
            string wurzel = Path.GetDirectoryName(typeof(MandantFixture).Assembly.Location);
            while (!Directory.Exists(Path.Combine(wurzel, "Datenbank", "Mandant"))) wurzel = Path.GetDirectoryName(wurzel);
            string schema = "";
            // Scripts are concatenated in ordinal file-name order, so the file names decide the
            // order in which they run; the first-user script is appended last.
            foreach (var f in Directory.GetFiles(Path.Combine(wurzel, "Datenbank", "Mandant"), "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                schema += File.ReadAllText(f) + "\n";
            schema += File.ReadAllText(Path.Combine(wurzel, "Datenbank", "Erster_Benutzer.sql")) + "\n";
            // Derives the database account name and password that User uses for the application
            // user admin on this tenant; the first out value is not needed.
            User.GetCryptedUser(Name, "admin", Passwort, out _, out string kontoName, out string kontoPasswort);
            // One root session creates the database with utf8mb4, runs the schema and names the
            // firm. It creates admin's derived account with all privileges and grant option, which
            // the user tests rely on when admin creates and drops other users' accounts. It also
            // creates the checking account, limited to this database and to 127.0.0.1.
            Mysql($"CREATE DATABASE `{Name}` CHARACTER SET utf8mb4; USE `{Name}`;\n{schema}\n" +
                  $"UPDATE mandant SET aFirm1='Testmandant';\n" +
                  $"CREATE USER '{kontoName}'@'%' IDENTIFIED BY '{kontoPasswort}';\n" +
                  $"GRANT ALL PRIVILEGES ON *.* TO '{kontoName}'@'%' WITH GRANT OPTION;\n" +
                  $"CREATE USER '{Name}'@'127.0.0.1' IDENTIFIED BY '{prüfPasswort}'; GRANT ALL ON `{Name}`.* TO '{Name}'@'127.0.0.1';");
            Prüfung = new DbConnection(new DbConnectionRaw(Name, "127.0.0.1", 3306, Name, prüfPasswort));
            // FiBu-Parameter, WaWi-Einrichtung und Einheiten hält das Programm einmal je Prozess (ein Mandant je Prozess):
            // der neue Mandant lädt seine eigenen
            var statisch = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            var einheiten = typeof(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle);
            var wawiEinheit = typeof(WindowsControlLibrary.SpecialControls.Einheiten.WaWiEinheit);
            // Each private static field is looked up by name and set to null; if a field is
            // renamed, GetField returns null and the constructor throws.
            foreach (var (typ, feld) in new[] { (typeof(global::FiBuModul.FiBuEinrichtung.FiBuParameter), "staticParameter"),
                (typeof(global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung), "einrichtung"), (einheiten, "aktEinheitenliste"),
                (einheiten, "leereEinheit"), (einheiten, "stückEinheit"), (wawiEinheit, "leereWE"), (wawiEinheit, "stückWE"),
                (wawiEinheit, "stdWE"), (typeof(global::WaWi.Artikel.Artikelstamm.EinkaufsFaktor), "emptyEKF"),
                (typeof(global::WaWi.Artikel.Artikelstamm.EinkaufsFaktor), "stdEKF"), (typeof(WindowsControlLibrary.Währungen.Währung), "ht_cache"),
                (typeof(global::WaWi.Berichtsgenerator.BenutzerlistenTabelle), "tabellen"), (typeof(global::WaWi.Artikel.Artikelstamm.Variante), "dictCacheArtikel"),
                (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt), "dict_cacheGetLager"), (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt), "dict_cacheGetLagerNummer"),
                (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt), "dict_cacheGetGPBezeichnung") })
                typ.GetField(feld, statisch).SetValue(null, null);
            // These dictionary caches are cleared in place through IDictionary, so the fields keep
            // their instances and only the cached entries are dropped.
            foreach (var (typ, feld) in new[] { (typeof(global::WaWi.Artikel.Artikelstamm.EinkaufsFaktor), "dictID"), (typeof(global::WaWi.Artikel.Artikelstamm.EinkaufsFaktor), "dictHash"),
                (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerManager), "defaultLagerplatz"),
                (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerManager), "dictLagerplätze"), (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerManager), "dictLagerbereiche"),
                (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerManager), "dictLagerName"), (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerManager), "dictLagerBereichName"),
                (typeof(global::WaWi.Artikel.Lagerverwaltung.LagerManager), "dictLagerPlatzName") })
                ((System.Collections.IDictionary)typ.GetField(feld, statisch).GetValue(null)).Clear();
        }

        /// <summary>
        /// User.Current is static, so a user left logged in by an earlier test is logged out first,
        /// with any error from that ignored, before admin logs in on this tenant.
        /// </summary>
        public User Anmelden()
        {
            try { User.Current?.LogoutEx(false); } catch { } // ein Anwender, den ein früherer Test angemeldet ließ
            return new User(new LogonData(DB_INTERFACE.MySql, "127.0.0.1", Name, 3306, "admin", Passwort));
        }

        /// <summary>
        /// Runs SQL as root over the local socket. The -N flag drops column headers, so a COUNT
        /// query yields only the number. The script goes in on standard input, which is closed so
        /// the client finishes.
        /// </summary>
        public static string Mysql(string sql)
        {
            var psi = new ProcessStartInfo("mysql", "--protocol=socket -uroot -N")
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Write(sql);
                p.StandardInput.Close();
                // Output and error text are read to the end before waiting for exit. A non-zero
                // exit code throws with the error text; otherwise the raw output is returned, a
                // line such as "1" for a single-row count.
                string aus = p.StandardOutput.ReadToEnd(), fehler = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("mysql: " + fehler);
                return aus;
            }
        }

        /// <summary>
        /// Logs out any current user and closes the checking connection. It then drops the
        /// database, the checking account and the derived account of every user name the tests
        /// create. IF EXISTS keeps this working for names a test never created.
        /// </summary>
        public void Dispose()
        {
            User.Current?.LogoutEx(false);
            Prüfung.Close();
            // alle Konten dieses Mandanten: CryptoClass-Namen aus "<Anwender>@<Mandant>"
            string konten = "";
            foreach (string u in new[] { "admin", "tester", "tester2", "tester3" })
                konten += $"DROP USER IF EXISTS '{CryptoClass.Crypt(u + "@" + Name)}'@'%';\n";
            Mysql($"DROP DATABASE IF EXISTS `{Name}`; DROP USER IF EXISTS '{Name}'@'127.0.0.1';\n" + konten);
        }
    }

    // Anmeldung, Benutzerverwaltung, Übersetzung, laufende Nummern und Stammdaten auf MariaDB (hinter der Anmeldung)
    public class FenvitoTests : IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public FenvitoTests(MandantFixture f) => m = f;

        [Fact]
        public void AnmeldungUndAbmeldungMitVerbindungseintrag()
        {
            // Login makes the returned instance User.Current, leaves exactly one dbverbindungen
            // row without dateLogout, and sets bEingeloggt in the user row.
            User u = m.Anmelden();
            try
            {
                Assert.Same(u, User.Current);
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM dbverbindungen WHERE UserID=? AND dateLogout IS NULL", new Parameter("id", u.ID))));
                Assert.True(Convert.ToBoolean(m.Prüfung.getScalar("SELECT bEingeloggt FROM user WHERE UserID=?", new Parameter("id", u.ID))));
            }
            finally
            {
                u.LogoutEx(true);
            }
            // After LogoutEx(true) no user is current, the connection row has a logout time, and
            // bEingeloggt is cleared.
            Assert.Null(User.Current);
            Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM dbverbindungen WHERE UserID=? AND dateLogout IS NULL", new Parameter("id", u.ID))));
            Assert.False(Convert.ToBoolean(m.Prüfung.getScalar("SELECT bEingeloggt FROM user WHERE UserID=?", new Parameter("id", u.ID))));
        }

        [Fact]
        public void BenutzerAnlegenUmbenennenLoeschenMitDatenbankkonto()
        {
            User admin = m.Anmelden();
            try
            {
                // Same sequence as the user management uses: empty role blob, name and password,
                // then Save. Each step is checked against mysql.user through Konten.
                var neu = new User();
                // wie die Benutzerverwaltung: die Rollenrechte des Formulars als Blob (hier keine Rolle)
                typeof(User).GetField("blobRollenRechte", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(neu, Rolle.RollenToBlob(new Dictionary<Rolle, RolleAccess>()));
                Assert.True(neu.Set_User_Password("tester", "geheim1"));
                Assert.True(neu.Save());
                Assert.Equal(1L, Konten("tester"));
                Assert.Equal(neu.ID, Convert.ToInt32(m.Prüfung.getScalar("SELECT UserID FROM user WHERE aUserName='tester'")));

                // Setting a new name on a saved user renames its database account: the account
                // derived from the old name is gone, the new one exists, and the user row shows
                // the new name.
                Assert.True(neu.Set_User_Password("tester2", "geheim2"));
                Assert.Equal(0L, Konten("tester"));
                Assert.Equal(1L, Konten("tester2"));
                Assert.Equal("tester2", m.Prüfung.gettext("SELECT aUserName FROM user WHERE UserID=?", new Parameter("id", neu.ID)));

                // Delete removes both the user row, so gettext returns null, and the database
                // account.
                neu.Delete();
                Assert.Equal(0L, Konten("tester2"));
                Assert.Null(m.Prüfung.gettext("SELECT aUserName FROM user WHERE UserID=?", new Parameter("id", neu.ID)));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        /// <summary>
        /// Counts mysql.user rows for the account CryptoClass derives from user name, "@" and
        /// tenant name, with host %. The trimmed mysql output is parsed, so 1 means the account
        /// exists and 0 that it does not.
        /// </summary>
        private long Konten(string anwender) =>
            long.Parse(MandantFixture.Mysql($"SELECT COUNT(*) FROM mysql.user WHERE User='{CryptoClass.Crypt(anwender + "@" + m.Name)}' AND Host='%';").Trim());

        [Fact]
        public void UebersetzungInDerSpracheDesAnwendersSonstDerSchluessel()
        {
            User admin = m.Anmelden();
            try
            {
                // Sets up language 2, a tenant language for en-GB, a string key converted the way
                // Sprachtools stores keys, and the English text for that key in that tenant
                // language.
                m.Prüfung.nonquery("INSERT INTO sprache (glSprachID, aSprache, ISO639_2B) VALUES (2, 'Englisch', 'eng')");
                int mandSprache = m.Prüfung.InsertValues_ID("mandantensprache", new Parameter("SprachID", 2), new Parameter("aCultureName", "en-GB"));
                int schlüssel = m.Prüfung.InsertValues_ID("stringkey", new Parameter("aKey", Sprachtools.KeyKonvertieren_V3("Kunde", Domain.Frei)));
                m.Prüfung.InsertValues("sprachstring", new Parameter("StringKeyID", schlüssel), new Parameter("MandantenspracheID", mandSprache), new Parameter("aText", "Customer"));

                // Switching admin to that tenant language makes Translate return the stored text.
                // A text without an entry comes back as the key with its placeholder filled, here
                // {0} replaced by 7.
                admin.ReloadSprache(mandSprache);
                Assert.Equal("Customer", Sprachtools.Translate("Kunde"));
                Assert.Equal("Lieferant 7", Sprachtools.Translate("Lieferant {0}", 7));
            }
            finally
            {
                admin.LogoutEx(true);
            }
            // Once logged out, the translation falls back to the key itself.
            Assert.Equal("Kunde", Sprachtools.Translate("Kunde"));
        }

        [Fact]
        public void LaufendeNummerZweimalOhneLueckeUndWiederholung()
        {
            User admin = m.Anmelden();
            try
            {
                // Seeds the running number TestNr at 100. GetLaufendeNummer is also given the bank
                // table and its BLZ column. Storing a bank with the first number before asking
                // again yields 101, so nothing is skipped or repeated.
                m.Prüfung.nonquery("INSERT INTO laufendenummern (aBez, aWert) VALUES ('TestNr', '100')");
                string erste = Laufnummer.GetLaufendeNummer("TestNr", Tables.Bank, Tables.Bank.aBLZ);
                m.Prüfung.InsertValues("bank", new Parameter("aBLZ", erste));
                string zweite = Laufnummer.GetLaufendeNummer("TestNr", Tables.Bank, Tables.Bank.aBLZ);
                Assert.Equal("100", erste);
                Assert.Equal("101", zweite);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        [Fact]
        public void WaehrungGespeichertGeaendertGelesenMitVerlauf()
        {
            User admin = m.Anmelden();
            try
            {
                // A currency is saved, renamed and saved again. With the database cache switched
                // on, GetByID returns the latest name, and at least one history row exists for the
                // record.
                var w = new Währung(admin) { Kurzbez = "NOK", Bezeichnung = "Krone", WKZ = "NOK", Referenzdatum = DateTime.Today, Aktualisierungsdatum = new ZephirDate(DateTime.Today) };
                w.Save();
                w.Bezeichnung = "Norwegische Krone";
                w.Save();
                Währung.CacheDataFromDB_Währung = true;
                Währung gelesen = Währung.GetByID(w.ID);
                Assert.Equal("Norwegische Krone", gelesen.Bezeichnung);
                Assert.Equal("NOK", gelesen.Kurzbez);
                Assert.True(Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM history WHERE DatensatzID=?", new Parameter("id", w.ID))) >= 1);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        [Fact]
        public void LandUeberDatensatzGespeichertGeladenGesperrtGeaendertGeloescht()
        {
            // The currency row is inserted directly, before login, so the new country can
            // reference its ID.
            int währung = m.Prüfung.InsertValues_ID("waehrung", new Parameter("aKuerzel", "CHF"), new Parameter("fpKurs", 1), new Parameter("aWaehrung", "Franken"));
            User admin = m.Anmelden();
            try
            {
                var neu = new Land { Ländername = "Testland", KurzZeichen = "TL", SpracheID = 1, WährungID = währung };
                neu.Save();
                var geladen = new Land(neu.ID);
                Assert.Equal("TL", geladen.KurzZeichen);
                Assert.Equal(währung, geladen.WährungID);
                // A freshly loaded record is not in edit mode.
                Assert.False(geladen.Editiermodus);
                // der neue Datensatz hält nach dem Speichern die Sperre, bis er sie abgibt
                Assert.Throws<ApplicationException>(() => geladen.QueryEditmode());
                // Only after the saving instance leaves edit mode can the loaded one take the
                // lock. It changes the short code, saves and releases, and the aKrzZeichen column
                // then reads TX.
                neu.LeaveEditmode();
                geladen.QueryEditmode();
                Assert.True(geladen.Editiermodus);
                geladen.KurzZeichen = "TX";
                geladen.Save();
                geladen.LeaveEditmode();
                Assert.Equal("TX", m.Prüfung.gettext("SELECT aKrzZeichen FROM land WHERE LandID=?", new Parameter("id", neu.ID)));
                // Delete removes the row, so the same lookup returns null.
                geladen.Delete();
                Assert.Null(m.Prüfung.gettext("SELECT aKrzZeichen FROM land WHERE LandID=?", new Parameter("id", neu.ID)));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Profil kopieren (Benutzerverwaltung): die Kopie bekommt die Einstellungen des Profils, darunter die gespeicherte
        // Reihenfolge der Registerkarten eines Fensters
        [Fact]
        public void ProfilKopieUebernimmtDieReihenfolgeDerRegisterkarten()
        {
            User admin = m.Anmelden();
            try
            {
                var profil = admin.Profile;
                // A tab-order row for the admin's current profile is inserted directly; Kopiere
                // must produce a new profile ID carrying a copy of that row.
                m.Prüfung.InsertValues("tabcontrolorder", new Parameter("aTabControlGuid", "Forms.KundenFormular"), new Parameter("Tabindex", 0),
                    new Parameter("aTabPage", "tpAnschrift"), new Parameter("ProfileID", profil.ID));
                var kopie = profil.Kopiere();
                Assert.NotEqual(profil.ID, kopie.ID);
                Assert.Equal("tpAnschrift", m.Prüfung.gettext("SELECT aTabPage FROM tabcontrolorder WHERE aTabControlGuid='Forms.KundenFormular' AND ProfileID=?",
                    new Parameter("p", kopie.ID)));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Textbaustein anlegen: mit Bezeichnung, Code und dem anlegenden Anwender als Autor gespeichert und wieder geladen
        [Fact]
        public void TextbausteinWirdMitSeinemAutorGespeichert()
        {
            User admin = m.Anmelden();
            try
            {
                // Saving a new text block records the constructing user as its author; loading it
                // by ID through the two-argument constructor returns both the name and AuthorID.
                var neu = new Textmodul.TextBaustein(admin) { Bezeichnung = "Zahlungshinweis", Code = "ZH" };
                neu.Save();
                var geladen = new Textmodul.TextBaustein(admin, neu.ID);
                Assert.Equal("Zahlungshinweis", geladen.Bezeichnung);
                Assert.Equal(admin.ID, geladen.AuthorID);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Einstellungen des Anwenders (System: Faxdrucker): gespeichert stehen sie in seiner Zeile und gelten bei der nächsten Anmeldung
        [Fact]
        public void FaxdruckerDesAnwendersGiltBeiDerNaechstenAnmeldung()
        {
            User admin = m.Anmelden();
            try
            {
                // On a fresh tenant the admin's fax printer starts empty. After saving, it is read
                // back from the next login's Konfig and from the userkonfig row.
                Assert.Equal("", admin.Konfig.Faxdrucker);
                admin.Konfig.Faxdrucker = "Fax 1";
                Assert.True(admin.Konfig.Save());
            }
            finally
            {
                admin.LogoutEx(true);
            }
            admin = m.Anmelden();
            try
            {
                Assert.Equal("Fax 1", admin.Konfig.Faxdrucker);
                Assert.Equal("Fax 1", m.Prüfung.gettext("SELECT aFaxdrucker FROM userkonfig WHERE UserID=?", new Parameter("u", admin.ID)));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Telefonie: ein eingehender Anruf (+49 ...) wird dem Ansprechpartner zugeordnet, dessen Nummer mit Ortsvorwahl beim
        // Geschäftspartner in Deutschland steht; eine gewählte Nummer mit Ortsvorwahl bekommt die Landesvorwahl des Mandanten
        [Fact]
        public void AnruferWirdUeberDieLandesvorwahlGefunden()
        {
            // A customer with an address in the country with LandID 4, and a contact stored with
            // area code 0221 and number 12345; both are inserted before login.
            int kunde = m.Prüfung.InsertValues_ID("kunden", new Parameter("Nummer", 10007), new Parameter("eTyp", 1), new Parameter("aFirm1", "Tapi GmbH"),
                new Parameter("AnschriftID", m.Prüfung.InsertValues_ID("anschrift", new Parameter("LandID", 4), new Parameter("aOrt", "Köln"))));
            int ansp = m.Prüfung.InsertValues_ID("ansprechpartner", new Parameter("KundenID", kunde), new Parameter("Nummer", 1), new Parameter("aVName", "Erika"),
                new Parameter("aName", "Muster"), new Parameter("aVorw", "0221"), new Parameter("aTelefon", "12345"));
            User admin = m.Anmelden();
            // ZephirTapi hält den Anwender, der es zuerst ansprach (einer je Prozess, wie im Programm); hier der dieses Mandanten
            typeof(WindowsControlLibrary.TAPI.ZephirTapi).GetField("user", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, admin);
            try
            {
                // "0221 / 12345" becomes "004922112345": spaces and slash go, the leading 0 is
                // dropped, and the tenant's country code is put in front with 00.
                Assert.Equal("004922112345", WindowsControlLibrary.TAPI.ZephirTapi.ConvertNumberToInternational("0221 / 12345"));
                // The incoming "+49 221 12345" converts to the same digits, and exactly one caller
                // is found, the seeded contact.
                var anrufer = WindowsControlLibrary.TAPI.ZephirTapi.GetAnruferFromDatensatz(WindowsControlLibrary.TAPI.ZephirTapi.ConvertNumberToInternational("+49 221 12345"));
                Assert.Equal(ansp, Assert.Single(anrufer).AnsprechpartnerID);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Einheit anlegen (Einheitenfenster, ohne Sprachvarianten): gespeichert und nach dem Neuladen der Einheiten gefunden
        [Fact]
        public void NeueEinheitOhneSprachvariantenWirdGespeichert()
        {
            User admin = m.Anmelden();
            try
            {
                // The unit table is loaded first because a new Einheit is created against it.
                // After saving, Neuladen refreshes the static unit list so LadeEinheitDurchID
                // finds the new ID.
                var einheiten = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheiten();
                var neu = new WindowsControlLibrary.SpecialControls.Einheiten.Einheit(einheiten)
                {
                    Kategorie = WindowsControlLibrary.SpecialControls.Einheiten.EinheitKategorie.Verpackung, Faktor = 1, Bezeichnung = "Palette", Einheitenzeichen = "Pal"
                };
                neu.Save();
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                Assert.Equal("Palette", WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheitDurchID(neu.ID).Bezeichnung);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        [Fact]
        public void ArtikelbildErsetztDasStandardbildUndLegtEinNeuesAlsStandardAn()
        {
            // Article 7 already has one image marked as standard, at position 2, with a one-byte
            // blob.
            int alt = m.Prüfung.InsertValues_ID("basisartikel_bilder", new Parameter("BasisArtikelID", 7), new Parameter("bStandard", 1),
                new Parameter("Position", 2), new Parameter("BLOBBILD", new byte[] { 1 }));
            User admin = m.Anmelden();
            try
            {
                // Loading article 7 returns that image. Saving new data overwrites the same row
                // instead of adding one, so the count stays 1 and row alt holds the two new bytes.
                var bild = new BasisartikelImage(7);
                Assert.Equal(new byte[] { 1 }, bild.ImageData);
                bild.ImageData = new byte[] { 9, 9 };
                bild.Save();
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM basisartikel_bilder WHERE BasisArtikelID=7")));
                Assert.Equal(new byte[] { 9, 9 }, m.Prüfung.ReadBlob("basisartikel_bilder", "BLOBBILD", "BasisArtikelBildID", alt));

                // Article 8 has no image yet: saving creates a row whose bStandard column reads 5,
                // and a fresh load returns the new data.
                var neu = new BasisartikelImage(8) { ImageData = new byte[] { 3 } };
                neu.Save();
                Assert.Equal(5, Convert.ToInt32(m.Prüfung.getScalar("SELECT bStandard FROM basisartikel_bilder WHERE BasisArtikelID=8")));
                Assert.Equal(new byte[] { 3 }, new BasisartikelImage(8).ImageData);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Betrag in Worten auf dem spanischen Beleg (BelegDruck.ConvertNumberToText): nach den Hundertern ein Leerzeichen
        [Fact]
        public void SpanischesZahlwortMitHundertern()
        {
            var z = new global::Daten.Converter.Math.ZahlwortConverter();
            // 123 is written as an upper-case hundreds word followed by the tens-and-units word,
            // and the exact result ends with a space.
            Assert.Equal("CIENTO VEINTITRES ", z.AsSpanischesZahlwort(123UL));
        }

        // Benutzergruppe ohne Rollenrechte anlegen (Gruppe.Add mit null): sie wird gespeichert
        [Fact]
        public void BenutzergruppeOhneRollenrechteWirdGespeichert()
        {
            User admin = m.Anmelden();
            try
            {
                // Passing null instead of a role blob must still store the group, checked by
                // counting rows with its name.
                var gruppe = new Gruppe();
                gruppe.QueryEditmode();
                gruppe.Add("Ohne Rechte", "", null);
                gruppe.Save();
                gruppe.LeaveEditmode();
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM benutzergruppen WHERE aName='Ohne Rechte'")));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Sachkonto zum zweiten Mal bearbeiten: der Eintrag der Mehrzeilensperre (mrl_pskontos) hält wieder das Konto
        [Fact]
        public void SachkontoZweitesBearbeitenSperrtWiederDasKonto()
        {
            // The ledger account is inserted directly, before login, and is then loaded by its ID.
            int id = m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", "4980"), new Parameter("SKRNummer", 3), new Parameter("Jahr", 2026),
                new Parameter("aBezeichnung", "Sperrtest"));
            User admin = m.Anmelden();
            try
            {
                var konto = new global::FiBuModul.Sachkonto.SachKonto(id);
                // Enters, leaves and enters edit mode again. While the second lock is held,
                // mrl_pskontos must have a row for admin whose ID1 is this account's ID.
                konto.QueryEditmode();
                konto.LeaveEditmode();
                konto.QueryEditmode();
                try
                {
                    Assert.Equal(id, Convert.ToInt32(m.Prüfung.getScalar("SELECT ID1 FROM mrl_pskontos WHERE UserID=?", new Parameter("u", admin.ID))));
                }
                finally
                {
                    // The inner finally gives up the lock even when the check fails, before the
                    // outer finally logs out.
                    konto.LeaveEditmode();
                }
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }
    }
}
