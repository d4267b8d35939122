using System;
using System.Linq;
using DatabaseLibrary;
using WaWi.Belege.Base;
using WaWi.Belege.Verkauf;
using WindowsControlLibrary.Belege;
using Xunit;

namespace Tests.WaWi
{
    // Issue 28: Fehler der Warenwirtschaft, mit dem Mandanten und der Anmeldung der BelegJobTests
    public partial class BelegJobTests
    {
        // 28.1: die Rechnung aus einem Lieferschein trägt die berechnete Menge in die Kette (Lieferschein- und
        // Auftragsposition); derselbe Lieferschein ergibt danach keine zweite Rechnung.
        [Fact]
        public void LieferscheinWirdNurEinmalBerechnet()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            var ü = new Belegüberführung();
            BelegBase ls = ü.Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            BelegBase rechnung = ü.Komplettüberführung(null, BelegController.BelegLaden(ls.ID), BelegTyp.Rechnung, false, null, null);
            rechnung.LeaveEditmode();
            Assert.Equal(3m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpInRechnung FROM einkaufartikelpositionen WHERE BelegID=?", new Parameter("id", ls.ID))));
            Assert.Equal(3m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpInRechnung FROM bestellungartikelpositionen WHERE BestellungID=?", new Parameter("id", auftrag.ID))));
            Assert.Null(new Belegüberführung().Komplettüberführung(null, BelegController.BelegLaden(ls.ID, BelegController.CreateBelegControllerWeak(), true), BelegTyp.Rechnung, false, null, null));
        }
    }
}
