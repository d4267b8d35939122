using System;
using DatabaseLibrary;
using PPS.Planung.Technologien.Kalkulation;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Pps
{
    // Issue 12, Job 2 (Kalkulation) hinter der Anmeldung; läuft mit dem WaWi-Knoten (Tests/PPS/PpsKnotTests.cs in der Kopie).
    public class PpsKalkulationTests : IClassFixture<Tests.Fenvito.MandantFixture>
    {
        private readonly Tests.Fenvito.MandantFixture m;

        public PpsKalkulationTests(Tests.Fenvito.MandantFixture f) => m = f;

        private int NeueKalkulation(int technologieID, int nummer, bool aktuell)
        {
            m.Prüfung.nonquery("INSERT INTO kalkulation (TechnologieID, Nummer, bAktuell, fpMaterialfaktor, KostenOptionen, losgroesse) VALUES (?, ?, ?, 15, 9, 0)",
                new Parameter("TechnologieID", technologieID), new Parameter("Nummer", nummer), new Parameter("bAktuell", aktuell));
            return Convert.ToInt32(m.Prüfung.getScalar("SELECT MAX(KalkulationsID) FROM kalkulation"));
        }

        // Je Technologie ist nur eine Kalkulation aktuell; eine andere Technologie bleibt unberührt.
        [Fact]
        public void NurEineAktuelleKalkulationJeTechnologie()
        {
            User u = m.Anmelden();
            try
            {
                int alt = NeueKalkulation(9101, 1, true), neu = NeueKalkulation(9101, 2, false), fremd = NeueKalkulation(9102, 1, true);

                Kalkulation.SetAktuelleKalkulation(neu, 9101);

                Assert.False(new Kalkulation(alt).Status);
                var k = new Kalkulation(neu);
                Assert.True(k.Status);
                Assert.Equal(9101, k.TechnologieID);
                Assert.True(new Kalkulation(fremd).Status);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Kostenoptionen (Bits wie in den PPS-Einstellungen: 1 Material, 8 Maschinen) und Zuschlag werden gelesen;
        // der Materialzuschlag wirkt als Prozentsatz auf die Materialkosten einer Mengenstaffel.
        [Fact]
        public void KostenoptionenUndMaterialzuschlag()
        {
            User u = m.Anmelden();
            try
            {
                int id = NeueKalkulation(9103, 1, true);
                m.Prüfung.nonquery("INSERT INTO kalkmengenstaffel (KalkulationsID, MengeAb, fpGesamtkostenMaterial) VALUES (?, 10, 200)", new Parameter("KalkulationsID", id));

                var k = new Kalkulation(id);
                Assert.True(k.MaterialKosten);
                Assert.True(k.MaschinenKosten);
                Assert.False(k.LohnKosten);
                Assert.False(k.FremdleistungsKosten);
                Assert.Equal(1, k.KalkulationCollection.Count);
                Assert.Equal(230m, k.KalkulationCollection[0].GesamtKostenMaterialMitZuschlag);
                Assert.Same(k.KalkulationCollection[0], k.IKalkulationCollection["0"]);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
