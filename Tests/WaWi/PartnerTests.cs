/*
 * Tests logistics, delivery-schedule import, parcels and the customer ABC analysis against the
 * shared WaWiMandant database. Each test logs a user in first and logs out in a finally block, so
 * a failing assertion never leaves the session open. Data is set up either through the domain
 * objects (Save followed by LeaveEditmode) or through raw SQL via m.Sql. Raw SQL is also how the
 * logistics facility's default transport service, transport type and packer are switched. That
 * facility row is shared by all tests of the fixture, so every test that creates a Sendung first
 * writes the default it needs.
 */
using System;
using System.Collections.Generic;
using Logistik.Transportdienste;
using WaWi.Pakete;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Xunit;

namespace Tests.WaWi
{
    // Partner und Logistik hinter der Anmeldung, mit Klassen des WaWi-Knotens; der Mandant ist der von WaWiMandant.
    public class PartnerTests : IClassFixture<WaWiMandant>
    {
        /// <summary>
        /// xUnit shares this fixture across all tests of the class, so rows inserted by one test
        /// are still there for the next.
        /// </summary>
        private readonly WaWiMandant m;

        public PartnerTests(WaWiMandant f) => m = f;

        // eine neue Sendung bekommt den Standard-Transportdienst der Logistikeinrichtung und eine Sendenummer,
        // wird gespeichert und über ihre ID mit Dienst und Bemerkung wieder geladen.
        [Fact]
        public void SendungMitStandardTransportdienstGespeichertUndGeladen()
        {
            // The login comes before the try, so the finally only logs out a session that actually
            // exists; LogoutEx(true) runs even when an assertion fails.
            User u = m.Anmelden();
            try
            {
                // EinheitenTabelle is reloaded after the login and before any object that may use
                // units is created.
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                var dienst = new Transportdienst { Bezeichnung = "Spedition Süd", MatchCode = "SSUED" };
                dienst.Save();
                dienst.LeaveEditmode();
                // The facility must point at the saved service before new Sendung() runs, because
                // the new shipment already carries that default before any Save, as the next
                // assertion checks.
                m.Sql($"UPDATE logistikeinrichtung SET TransportDienstID={dienst.ID};");

                var sendung = new Sendung { Bemerkung = "zwei Paletten" };
                Assert.Equal(dienst.ID, sendung.TransportDienst.ID);
                sendung.Save();
                sendung.LeaveEditmode();

                // Loading through the ID constructor reads the stored row, so the assertions below
                // compare persisted values rather than the in-memory object.
                var geladen = new Sendung(sendung.ID);
                Assert.Equal(dienst.ID, geladen.TransportDienst.ID);
                Assert.Equal("zwei Paletten", geladen.Bemerkung);
                Assert.Equal(sendung.SendeNummer, geladen.SendeNummer);
                // A shipment that has just been saved has not been sent yet.
                Assert.False(geladen.Versendet);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Ohne eingetragenen Standard-Transportdienst lässt sich keine Sendung anlegen (ihre Zeile braucht den Dienst).
        [Fact]
        public void OhneStandardTransportdienstKeineSendung()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                // This clears the default on every facility row. The other tests that create a
                // Sendung set their own default first, so the order in which xUnit runs them does
                // not matter.
                m.Sql("UPDATE logistikeinrichtung SET TransportDienstID=NULL;");
                // The constructor itself throws, so no shipment row is ever saved in this case.
                Assert.Throws<ApplicationException>(() => new Sendung());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // VDA 4905: das Importprotokoll der Lieferabrufe speichert neue und geänderte Abrufpositionen mit
        // Menge und Einheit; gefiltert nach Kunde und Änderung kommt nur die geänderte zurück, mit der Mengendifferenz.
        [Fact]
        public void Vda4905ImportprotokollNachKundeUndAenderung()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                // Every quantity below uses unit 19; the local function Kg wraps a decimal in that
                // unit so the three records stay short.
                var kg = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheitDurchID(19);
                WertEinheit Kg(decimal w) => new WertEinheit(w, kg);
                // Three rows are saved in one call: two for customer 1601 and one for 1602. Only
                // the first row is both for 1601 and flagged true, and it is the one the ÄNDERUNG
                // filter returns below.
                VDA4905ImportHistorie.Save(new List<VDA4905ImportHistorie>
                {
                    new VDA4905ImportHistorie(1601, 0, 0, "4711-A", "B-77", Kg(100), Kg(120), new DateTime(2026, 7, 1), new DateTime(2026, 6, 2, 8, 0, 0), new DateTime(2026, 6, 1), 12, true, "W1", "A3"),
                    new VDA4905ImportHistorie(1601, 0, 0, "4712-B", "B-77", Kg(0), Kg(50), new DateTime(2026, 7, 8), new DateTime(2026, 6, 2, 8, 0, 0), new DateTime(2026, 6, 1), 12, false, "W1", "A3"),
                    new VDA4905ImportHistorie(1602, 0, 0, "4711-A", "C-1", Kg(10), Kg(5), new DateTime(2026, 7, 1), new DateTime(2026, 6, 2, 8, 0, 0), new DateTime(2026, 6, 1), 13, true, "W2", "A1")
                });

                // The nulls, DateTime.MinValue dates and zeros add no restriction here; the ALLE
                // count of 2 further down shows that only customer 1601 and the change filter
                // narrow the result.
                var änderung = Assert.Single(VDA4905ImportHistorie.Load(1601, 0, 0, null, null, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue,
                    DateTime.MinValue, DateTime.MinValue, 0, 0, VDA4905ImportHistorie.ÄNDERUNG, null, null));
                Assert.Equal(("4711-A", "B-77", 12, "A3"), (änderung.Sachnummer, änderung.Auftragsnummer, änderung.DFÜnummer, änderung.VDAabladestelle));
                // The difference is the second quantity minus the first: 120 − 100 = 20.
                Assert.Equal(20m, änderung.MengeDifferenz.Wert);
                Assert.Equal(new DateTime(2026, 7, 1), änderung.LieferDatum);
                // With ALLE the same customer yields both of its rows, including the unflagged
                // one, while the row for 1602 stays out.
                Assert.Equal(2, VDA4905ImportHistorie.Load(1601, 0, 0, null, null, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue,
                    DateTime.MinValue, DateTime.MinValue, 0, 0, VDA4905ImportHistorie.ALLE, null, null).Count);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Pakete: ein Paket einer Sendung bekommt Standard-Transportart und -Packer der Logistikeinrichtung und eine
        // Nummer; mit Gewicht und Bemerkung gespeichert, wird es so wieder geladen.
        [Fact]
        public void PaketEinerSendungMitGewichtGespeichertUndGeladen()
        {
            // INSERT IGNORE lets this run again on the same fixture without failing when personnel
            // row 701 already exists.
            m.Sql("INSERT IGNORE INTO personal (PersID, aName, aVName, Nummer) VALUES (701, 'Packer', 'Paul', 701);");
            User u = m.Anmelden();
            try
            {
                EinheitenTabelle.Neuladen();
                var dienst = new Transportdienst { Bezeichnung = "Paketdienst West", MatchCode = "PWEST" };
                // A new Transportdienst already holds at least one Transportart at index 0; naming
                // it gives the row that the facility update below refers to by its ID after Save.
                dienst.Transportarten[0].Bezeichnung = "Paket";
                dienst.Save();
                dienst.LeaveEditmode();
                // Service, transport type and packer 701 are set in one statement, before new
                // Sendung() and new Pakete() take their defaults from this row.
                m.Sql($"UPDATE logistikeinrichtung SET TransportDienstID={dienst.ID}, TransportArtID={dienst.Transportarten[0].ID}, PackerID=701;");
                var sendung = new Sendung();
                sendung.Save();
                sendung.LeaveEditmode();

                // The parcel is created for the saved shipment's ID, so the shipment has to be
                // saved first.
                var paket = new Pakete(sendung.ID) { Gewicht = new WertEinheit(12.5m, EinheitenTabelle.LadeEinheitDurchID(19)), Bemerkung = "zerbrechlich" };
                Assert.Equal(701, paket.Packer.ID);
                paket.Save();
                paket.LeaveEditmode();

                var geladen = Pakete.Load(paket.ID);
                // The tuple checks number, remark and transport type in one assertion; the number
                // is whatever was assigned on creation, so it is compared, not predicted.
                Assert.Equal((paket.Nummer, "zerbrechlich", dienst.Transportarten[0].ID), (geladen.Nummer, geladen.Bemerkung, geladen.TransportArt.ID));
                Assert.Equal(12.5m, geladen.Gewicht.Wert);
                // The weight keeps its unit through storage: value 12.5 in unit 19.
                Assert.Equal(19, geladen.Gewicht.AktEinheit.ID);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Geschäftspartner

        // 46, GeschäftspartnerABCAnalyse (einfacher Umsatzvergleich, A ab 100, B ab 10): eine Schlussrechnung über 500 und eine
        // Gutschriftsrechnung über 450 im März 2026 ergeben 50 Umsatz, also B.
        [Fact]
        public void KundenAbcAnalyseZiehtGutschriftsrechnungAb()
        {
            // Customer 4691 gets a final invoice of 500 and a credit invoice of 450 in the
            // analysed month. The BelegTyp values are taken from the enum rather than written as
            // literals.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (4691, 46910, 'Gutschrift KG', 1);\n" +
                  $"INSERT INTO einkaufbeleg (BelegID, BelegTyp, GeschaeftspartnerID, dateAusgang, fpGesamtwert) VALUES (4691, {(int)WindowsControlLibrary.Belege.BelegTyp.Schlussrechnung_an_Kunde}, 4691, '2026-03-10', 500), " +
                  $"(4692, {(int)WindowsControlLibrary.Belege.BelegTyp.GutschriftRechnung_an_Kunde}, 4691, '2026-03-12', 450);");
            User u = m.Anmelden();
            try
            {
                var analyse = new global::WaWi.Geschäftspartner.AbcAnalyse.GeschäftspartnerABCAnalyse
                {
                    GeschäftspartnerTyp = FiBuModul.Base.GeschäftspartnerTyp.Kunde,
                    BerechnungsArt = global::WaWi.Artikel.Auswertung.AbcAnalyse.BerechnungsArt.EinfacherUmsatzvergleich,
                    AuswertungsArt = global::WaWi.Artikel.Auswertung.AbcAnalyse.AuswertungsArt.Umsatz,
                    UntergrenzeA = 100m,
                    UntergrenzeB = 10m,
                    DatumVon = new DatabaseLibrary.ZephirDate(new DateTime(2026, 3, 1)),
                    DatumBis = new DatabaseLibrary.ZephirDate(new DateTime(2026, 3, 31)),
                };
                // DeleteTempTable runs before AnalyseDurchführen so that leftovers from an earlier
                // analysis cannot show up in the class queries below.
                analyse.DeleteTempTable();
                analyse.AnalyseDurchführen();
                // die erste Spalte der Abfrage je Klasse ist die Kundennummer
                List<int> Nummern(char Klasse)
                {
                    var nummern = new List<int>();
                    // GetQuery returns the SQL for one class letter; Convert.ToInt32 turns each
                    // returned object into a number, whatever integer type the driver delivers.
                    foreach (object nummer in u.Datenbankverbindung.getSingleColumn(analyse.GetQuery(Klasse)))
                        nummern.Add(Convert.ToInt32(nummer));
                    return nummern;
                }
                // 500 − 450 = 50 lies between the B bound 10 and the A bound 100, so the customer
                // is B. Without the deduction, 500 would make it A, which the next assertion rules
                // out.
                Assert.Contains(46910, Nummern('B'));
                Assert.DoesNotContain(46910, Nummern('A'));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
