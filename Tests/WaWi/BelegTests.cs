using System.Linq;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Belegkern hinter der Anmeldung; der Mandant ist der von WaWiMandant.
    public class BelegTests : IClassFixture<WaWiMandant>
    {
        private readonly WaWiMandant m;

        public BelegTests(WaWiMandant f) => m = f;

        // Belegkette eines Auftrags. Folgebelege sind die Belege, deren Positionen auf seine Positionen zeigen;
        // ein Belegtyp grenzt sie ein, ein Beleg ohne Typ (0) zählt nie.
        [Fact]
        public void FolgebelegeEinesAuftragsUeberSeinePositionen()
        {
            m.Sql($"INSERT INTO einkaufbeleg (BelegID, BelegTyp) VALUES (101, {(int)BelegTyp.Auftrag}), (102, {(int)BelegTyp.Lieferschein}), " +
                  $"(103, {(int)BelegTyp.Ausgangsrechnung}), (104, 0), (105, {(int)BelegTyp.Lieferschein}), (999, {(int)BelegTyp.Auftrag});\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, fpMenge) VALUES (201, 101, 5), (202, 101, 3), (203, 999, 1);\n" +
                  "INSERT INTO einkaufartikelpositionen (BelegID, BestellungArtikelPositionenID) VALUES (102, 201), (103, 201), (103, 202), (104, 202), (105, 203);");
            User u = m.Anmelden();
            try
            {
                Assert.Equal(new[] { 102, 103 }, BelegSuche.LoadFolgeBelegeIDsZuHauptbeleg(101, 0).OrderBy(i => i).ToArray());
                Assert.Equal(new[] { 102 }, BelegSuche.LoadFolgeBelegeIDsZuHauptbeleg(101, BelegTyp.Lieferschein).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Regel der Konsistenzprüfung: gleich ist fehlerfrei, innerhalb der Toleranz (in Prozent) ein Rundungsfehler,
        // darüber oder mit anderem Vorzeichen der Fehler der Prüfung.
        [Fact]
        public void KonsistenzpruefungUnterscheidetRundungVonFehler()
        {
            BelegBase.SetKonsistenzprüfungstoleranz(1m);
            Assert.Equal(KonsistenzFehlerTyp.Fehlerfrei, BelegBase.WertÜberprüfen(100m, 100m));
            Assert.Equal(KonsistenzFehlerTyp.Rundungsfehler, BelegBase.WertÜberprüfen(100.9m, 100m, KonsistenzFehlerTyp.Rohgewinn));
            Assert.Equal(KonsistenzFehlerTyp.Rohgewinn, BelegBase.WertÜberprüfen(101.5m, 100m, KonsistenzFehlerTyp.Rohgewinn));
            Assert.Equal(KonsistenzFehlerTyp.Anderes, BelegBase.WertÜberprüfen(-100m, 100m));
        }
    }
}
