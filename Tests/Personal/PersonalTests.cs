using System;
using System.Linq;
using Daten.Mgmt.Kalender;
using Daten.Mgmt.Personal.Gebäudemanagement;
using Mgmt.EinsatzPlanung;
using Mgmt.Kalender;
using Xunit;

namespace Tests.Personal
{
    // Kalender, Schichten, Zeiterfassung und Personal (Teile 005/006) auf MariaDB, hinter der Anmeldung
    public class PersonalTests : IClassFixture<PersonalFixture>
    {
        private readonly PersonalFixture m;

        public PersonalTests(PersonalFixture m) { this.m = m; m.Anmelden(); }

        [Fact]
        public void FeiertageJeBundeslandRelativZuOsternUndBussUndBettag()
        {
            const int bayern = 2, berlin = 3;
            new Feiertag((int?)bayern) { Bezeichnung = "Neujahr", Bezug = FeiertagBezug.FesterTag, BezugFestesDatum = new DateTime(2000, 1, 1), JahrGültigVon = null }.Save();
            new Feiertag((int?)bayern) { Bezeichnung = "Karfreitag", Bezug = FeiertagBezug.Ostersonntag, BezugTage = -2, JahrGültigVon = null }.Save();
            new Feiertag((int?)bayern) { Bezeichnung = "Ostermontag", Bezug = FeiertagBezug.Ostersonntag, BezugTage = 1, JahrGültigVon = null }.Save();
            new Feiertag((int?)bayern) { Bezeichnung = "Buß- und Bettag", Bezug = FeiertagBezug.BussBettag, JahrGültigVon = 2027 }.Save();
            new Feiertag((int?)berlin) { Bezeichnung = "Frauentag", Bezug = FeiertagBezug.FesterTag, BezugFestesDatum = new DateTime(2000, 3, 8), JahrGültigVon = null }.Save();

            var fts = FeiertagTools.GetGültigeFeiertage(new DateTime(2026, 1, 1), new DateTime(2027, 12, 31), bayern);
            Assert.Equal(new[] { new DateTime(2026, 1, 1), new DateTime(2026, 4, 3), new DateTime(2026, 4, 6),
                                 new DateTime(2027, 1, 1), new DateTime(2027, 3, 26), new DateTime(2027, 3, 29), new DateTime(2027, 11, 17) },
                         fts.Keys.OrderBy(d => d).ToArray());
            Assert.Equal("Ostermontag", fts[new DateTime(2026, 4, 6)]);
            // Buß- und Bettag erst ab 2027 gültig; der Berliner Feiertag gilt in Bayern nicht
            Assert.False(FeiertagTools.IsGültigerFeiertag(new DateTime(2026, 11, 18), bayern));
            Assert.False(FeiertagTools.IsGültigerFeiertag(new DateTime(2026, 3, 8), bayern));
            Assert.True(FeiertagTools.IsGültigerFeiertag(new DateTime(2026, 3, 8), berlin));
        }

        [Fact]
        public void SchichtkapazitaetOhneFeiertagMitFreiemTagUndMehrarbeit()
        {
            // Mandant in Bundesland 9 (Fixture); Karfreitag 2026 fällt in die Woche
            new Feiertag((int?)PersonalFixture.MandantBundesland) { Bezeichnung = "Karfreitag", Bezug = FeiertagBezug.Ostersonntag, BezugTage = -2, JahrGültigVon = null }.Save();
            var schicht = new Schicht { Bezeichnung = "Früh" };
            foreach (var tag in schicht.Schichttage)
                tag.Pause1 = new Spanne(12 * 60, 12 * 60 + 30);
            schicht.Save();
            new Schichtabweichung(AbweichungKontext.Schicht, schicht.ID)
            { AbweichungTyp = AbweichungTyp.FreierTag, AbweichungIntervall = AbweichungIntervall.Einmalig, DatumVon = new DateTime(2026, 3, 30) }.Save();
            new Schichtabweichung(AbweichungKontext.Schicht, schicht.ID)
            { AbweichungTyp = AbweichungTyp.MehrArbeit, AbweichungIntervall = AbweichungIntervall.Einmalig, DatumVon = new DateTime(2026, 3, 31), Uhrzeit = new Spanne(16 * 60, 19 * 60) }.Save();

            var geladen = new Schicht(schicht.ID);
            Assert.Equal(7, geladen.Schichttage.Count);
            Assert.Equal(510, geladen.Schichttage.First(t => t.Wochentag.ID == 1).GetDauer());
            geladen.GetKapazitaet(new DateTime(2026, 3, 30), new DateTime(2026, 4, 5), out int soll, out int abweichung);
            // 4 Arbeitstage (Karfreitag frei) zu 510 Minuten; freier Montag -510, Mehrarbeit nur außerhalb der Schicht +120
            Assert.Equal(4 * 510, soll);
            Assert.Equal(-510 + 120, abweichung);
        }

        [Fact]
        public void StandortMitGebaeudeWirdGeladenUndNichtGeloescht()
        {
            var standort = new Standort { Kennzeichen = "S-" + Guid.NewGuid().ToString("N").Substring(0, 6), Bezeichnung = "Werk Nord" };
            standort.Save();
            var gebäude = new Gebäude(standort) { Kennzeichen = standort.Kennzeichen + "-G1", Bezeichnung = "Halle 1" };
            gebäude.Save();

            var verwaltung = new Gebäudemanagement();
            var geladen = verwaltung.Standorte.Single(s => s.ID == standort.ID);
            Assert.Equal("Werk Nord", geladen.Bezeichnung);
            Assert.Equal("Halle 1", geladen.Gebäude.Single().Bezeichnung);
            // ein Standort mit Gebäude darf nicht gelöscht werden
            Assert.NotNull(verwaltung.CheckChildItems(geladen));
            Assert.Throws<ApplicationException>(() => geladen.Delete());
        }
    }
}
