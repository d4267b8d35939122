/*
 * Unit checks for enum lookup, version packing, account-name hashing and VAT-ID validation,
 * followed by tests that each create their own MandantFixture, log in as admin, save objects to
 * that client's database and read them back. The database tests check stored results with direct
 * SQL through m.Prüfung, and each logs the admin out in a finally block, even when an assertion
 * fails.
 */
using CallaTia.Basis;
using Tools;
using WindowsControlLibrary.Base;
using Xunit;

namespace Tests.Kern
{
    // Aufzählungsklassen, Versionen und Datenbank-Konten der Benutzer
    public class KernTests
    {
        [Fact]
        public void EnumWrapperNachIdUndBezeichnung()
        {
            // GetByID and GetByBezeichnung must hand back the same static instance, so Assert.Same
            // is used rather than an equality check.
            Assert.Same(ZephirServiceTyp.RalvenorService, EnumWrapper.GetByID<ZephirServiceTyp>(22));
            Assert.Same(ZephirServiceTyp.AppService, EnumWrapper.GetByBezeichnung<ZephirServiceTyp>("ZEPHIR App-Service"));
            // An ID with no matching value yields null rather than an exception.
            Assert.Null(EnumWrapper.GetByID<ZephirServiceTyp>(99));
            // This pins the number of service types, so adding or removing one has to update this
            // count.
            Assert.Equal(7, EnumWrapper.GetValues<ZephirServiceTyp>().Length);
        }

        [Fact]
        public void VersionAlsZahlUndZurueck()
        {
            // The second argument is passed the same way to every VersionHelper call in this file.
            var v = VersionHelper.TryParse("4.22.1.7", true);
            // The expected value matches four digits-per-part packing: 4·1000000 + 22·10000 +
            // 1·100 + 7 = 4220107.
            Assert.Equal(4220107, VersionHelper.ConvertToInt(v, true));
            Assert.Equal(v, VersionHelper.ConvertFromInt(4220107, true));
            // Text that is not a version parses to null.
            Assert.Null(VersionHelper.TryParse("keine", true));
        }

        [Fact]
        public void DatenbankKontoJeBenutzerGleichBleibend()
        {
            // Two calls with the same input must give the same result, so a user keeps one stable
            // database account name.
            string a1 = CryptoClass.Crypt("anna@mandant1"), a2 = CryptoClass.Crypt("anna@mandant1");
            Assert.Equal(a1, a2);
            Assert.NotEqual(a1, CryptoClass.Crypt("bernd@mandant1"));
            Assert.NotEqual(a1, CryptoClass.Crypt("anna@mandant2"));
            // The result must not exceed 32 characters.
            Assert.True(a1.Length <= 32);
        }

        // Umsatzsteuer-IDs: Bulgarien vergibt neun- oder zehnstellige Nummern, Frankreich einen Prüfschlüssel, der auch
        // Buchstaben enthalten darf (zwei Zeichen vor der neunstelligen SIREN).
        [Fact]
        public void UStIdBulgarienNeunstelligUndFrankreichMitBuchstabenschluessel()
        {
            int buchstaben = 0, zifferMin = 0, zifferMax = 0;
            string kürzel = "";
            var ust = WindowsControlLibrary.Belege.UmsatzsteuerIDArt.UmsatzsteuerID;
            // BG123456789 has nine digits after the prefix.
            Assert.True(WindowsControlLibrary.Misc.Steuerfunktionen.PrüfeUStId(ust, "BGR", "BG123456789", ref buchstaben, ref zifferMin, ref zifferMax, ref kürzel));
            // K7 is the two-character key before the nine-digit number, and it contains a letter.
            Assert.True(WindowsControlLibrary.Misc.Steuerfunktionen.PrüfeUStId(ust, "FRA", "FRK7399859412", ref buchstaben, ref zifferMin, ref zifferMax, ref kürzel));
        }

        // Ein neu angelegter Dienst, der nach dem Stempeln der Version erneut gespeichert wird, bleibt eine Zeile.
        [Fact]
        public void NeuerDienstZweimalGespeichertBleibtEineZeile()
        {
            // A fresh MandantFixture gives this test its own client, so the row count below is not
            // disturbed by other tests.
            using var m = new Tests.Fenvito.MandantFixture();
            var admin = m.Anmelden();
            try
            {
                var dienst = new Daten.Services.ZephirService(ZephirServiceTyp.WartungsService, true)
                {
                    ServiceName = "ZephirWartung.1", AnzeigeName = "Wartung", PcName = "SERVER1", Version = VersionHelper.TryParse("4.22.1.7", true)
                };
                dienst.Save();
                dienst.Version = VersionHelper.TryParse("4.22.1.8", true);
                // Marks the already saved service as changed so that the second Save writes the
                // new version.
                dienst.SetModified();
                dienst.Save();
                // One row proves that the second Save updated the existing record instead of
                // inserting another.
                Assert.Equal("1", m.Prüfung.getScalar("SELECT COUNT(*) FROM zephirservice").ToString());
                // Reloading through ZephirService.Laden shows that the stored version is the later
                // one.
                Assert.Equal(VersionHelper.TryParse("4.22.1.8", true), Daten.Services.ZephirService.Laden()[ZephirServiceTyp.WartungsService].Version);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Ein Finanzamt behält beim Speichern sein Postfach.
        [Fact]
        public void FinanzamtSpeichertPostfach()
        {
            using var m = new Tests.Fenvito.MandantFixture();
            var admin = m.Anmelden();
            try
            {
                var fa = new WindowsControlLibrary.FinanzamtControls.Finanzamt { Bezeichnung = "Finanzamt Testhausen", Postfach = "10 20 30" };
                fa.Save();
                // Loading by FinanzamtID reads the record back from the database rather than from
                // the object in memory.
                Assert.Equal("10 20 30", new WindowsControlLibrary.FinanzamtControls.Finanzamt(fa.FinanzamtID).Postfach);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Werte mit Einheit: ein zu großer Wert in Millimetern wird für die Datenbank in Zentimeter umgerechnet (nicht mit dem
        // Produkt der Faktoren), und eine Zeitangabe in Tagen zählt die Jahre nicht doppelt.
        [Fact]
        public void EinheitenUmrechnungUndZeitangabeInTagen()
        {
            using var m = new Tests.Fenvito.MandantFixture();
            var admin = m.Anmelden();
            try
            {
                var mm = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheitDurchID(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.MILLIMETER);
                // 200000000000 mm is expected to come back as 20000000000 cm, which is a single
                // division by 10.
                var erg = WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit.ValidateWerteinheitForDB(new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(200000000000m, mm));
                Assert.Equal(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.ZENTIMETER, erg.AktEinheit.ID);
                Assert.Equal(20000000000m, erg.Wert);

                // 400 days is 400 × 86400 = 34,560,000 seconds, which still fits in a uint, and
                // the text must begin with the day count 400.
                string tage = WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit.Time2String((uint)(400 * 86400), WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.TAG);
                Assert.StartsWith("400 ", tage);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Ein Dokument, das unter seinem Dateinamen erneut gespeichert wird, behält die neue Beschreibung.
        [Fact]
        public void DokumentSpeichertGeaenderteBeschreibung()
        {
            using var m = new Tests.Fenvito.MandantFixture();
            var admin = m.Anmelden();
            try
            {
                var dok = new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.Dokumente("kundendokumente")
                {
                    Dateiname = "Angebot.pdf", Pfad = "/tmp/Angebot.pdf", Verzeichnis = "/tmp", Typ = "pdf", Beschreibung = "Entwurf"
                };
                // The result of Suche is passed to both Save calls, so the second Save works
                // against the same table.
                var zdt = dok.Suche("ID=-1");
                dok.Save(zdt);
                dok.Beschreibung = "Endfassung";
                dok.Save(zdt);
                // The query looks up "angebot.pdf" in lowercase while Dateiname is "Angebot.pdf".
                // Because GROUP_CONCAT joins every matching description with commas, an exact
                // match with "Endfassung" also proves there is only one row.
                Assert.Equal("Endfassung", m.Prüfung.gettext("SELECT GROUP_CONCAT(aBeschreibung) FROM kundendokumente WHERE aDateiName=?",
                    new DatabaseLibrary.Parameter("aDateiName", "angebot.pdf")));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Ein mehrsprachiger Text im RTF-Modus wird mit je einem Eintrag pro Sprache wieder geladen.
        [Fact]
        public void MehrsprachenTextImRtfModusWirdJeSpracheEinmalGeladen()
        {
            using var m = new Tests.Fenvito.MandantFixture();
            var admin = m.Anmelden();
            try
            {
                // English is inserted as a second language, so the text has one entry for the
                // client's own language and one for English.
                int englisch = m.Prüfung.InsertValues_ID("sprache", new DatabaseLibrary.Parameter("aSprache", "Englisch"), new DatabaseLibrary.Parameter("ISO639_2B", "eng"));
                int deutsch = WindowsControlLibrary.Mandanten.Mandant.Current.SprachID;
                var text = new WindowsControlLibrary.SpecialControls.MehrsprachenText(true);
                text.MehrsprachenTextModus = WindowsControlLibrary.SpecialControls.eMehrsprachenTextModus.Rtf;
                text[deutsch] = WindowsControlLibrary.Misc.RichTextConverter.ConvertTextToRtf("Schraube");
                text[englisch] = WindowsControlLibrary.Misc.RichTextConverter.ConvertTextToRtf("screw");
                text.Save();

                var geladen = new WindowsControlLibrary.SpecialControls.MehrsprachenText(text.ID);
                // Exactly two entries means each language was loaded once.
                Assert.Equal(2, geladen.Texte.Count);
                // The RTF is converted back to plain text, and surrounding whitespace is ignored
                // before comparing.
                Assert.Equal("screw", WindowsControlLibrary.Misc.RichTextConverter.ConvertRtfToText(geladen[englisch]).Trim());
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Zwei neue Gruppen unter derselben Struktur liegen nebeneinander; der Stamm behält seine ID und Bezeichnung.
        [Fact]
        public void StrukturMitZweiNeuenGruppen()
        {
            using var m = new Tests.Fenvito.MandantFixture();
            var admin = m.Anmelden();
            try
            {
                // The root is created first, so its ID and Bezeichnung can be compared after the
                // children are added.
                var stamm = new WindowsControlLibrary.Strukturen.Struktur(admin, WindowsControlLibrary.Strukturen.StrukturTyp.Material);
                int stammID = stamm.ID;
                string stammName = stamm.Bezeichnung;
                var bleche = stamm.AddChild("Bleche");
                var rohre = stamm.AddChild("Rohre");
                Assert.Equal(stammID, stamm.ID);
                Assert.Equal(stammName, stamm.Bezeichnung);
                // lft and rgt are nested-set bounds, so a group ends at its rgt value.
                int blecheRgt = System.Convert.ToInt32(m.Prüfung.getScalar("SELECT rgt FROM strukturtyp WHERE StrukturTypID=?", new DatabaseLibrary.Parameter("id", bleche.ID)));
                int rohreLft = System.Convert.ToInt32(m.Prüfung.getScalar("SELECT lft FROM strukturtyp WHERE StrukturTypID=?", new DatabaseLibrary.Parameter("id", rohre.ID)));
                // Rohre must start after Bleche ends, so the two sibling ranges do not overlap and
                // neither group is nested inside the other.
                Assert.True(rohreLft > blecheRgt, $"Rohre beginnt bei {rohreLft}, Bleche endet bei {blecheRgt}");
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }
    }
}
