using System;
using System.Linq;
using Daten.Mgmt.Kalender;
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
            new Feiertag(bayern) { Bezeichnung = "Neujahr", Bezug = FeiertagBezug.FesterTag, BezugFestesDatum = new DateTime(2000, 1, 1), JahrGültigVon = null }.Save();
            new Feiertag(bayern) { Bezeichnung = "Karfreitag", Bezug = FeiertagBezug.Ostersonntag, BezugTage = -2, JahrGültigVon = null }.Save();
            new Feiertag(bayern) { Bezeichnung = "Ostermontag", Bezug = FeiertagBezug.Ostersonntag, BezugTage = 1, JahrGültigVon = null }.Save();
            new Feiertag(bayern) { Bezeichnung = "Buß- und Bettag", Bezug = FeiertagBezug.BussBettag, JahrGültigVon = 2027 }.Save();
            new Feiertag(berlin) { Bezeichnung = "Frauentag", Bezug = FeiertagBezug.FesterTag, BezugFestesDatum = new DateTime(2000, 3, 8), JahrGültigVon = null }.Save();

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
    }
}
