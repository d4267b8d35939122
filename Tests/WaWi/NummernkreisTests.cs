using System;
using System.Linq;
using WaWi.Belege.Base;
using WaWi.Belege.Verkauf;
using WindowsControlLibrary.Belege;
using Xunit;

namespace Tests.WaWi
{
    // mit dem Mandanten und der Anmeldung der BelegAblaufTests (Nummernkreise aus Datenbank/)
    public partial class BelegAblaufTests
    {
        // Ein neues Angebot, ein Auftrag und eine Rechnung ziehen ihre Nummer je aus dem Nummernkreis unter dem Namen ihres
        // Belegtyps (BelegBase.GetNummernBez); das Speichern zählt nur diesen Kreis weiter, die beiden anderen bleiben stehen.
        [Fact]
        public void AngebotAuftragUndRechnungZiehenAusIhremNummernkreis()
        {
            var typen = new[] { BelegTyp.Angebot, BelegTyp.Auftrag, BelegTyp.Ausgangsrechnung };
            foreach (BelegTyp typ in typen)
            {
                long[] vorher = typen.Select(Kreis).ToArray();
                var beleg = new VerkaufsBeleg(typ);
                Position(beleg);
                beleg.LeaveEditmode();
                Assert.Equal(vorher[Array.IndexOf(typen, typ)], beleg.BelegNummer);
                Assert.Equal(typen.Select(t => t == typ ? beleg.BelegNummer + 1 : vorher[Array.IndexOf(typen, t)]), typen.Select(Kreis));
            }
        }

        // 33.4: jeder Belegtyp, in den die Überführung einen Beleg anlegt (die Zieltypen, die Belege.VorgängerBelegTypen kennt,
        // die der Überführungsketten und die Stornierung einer Rechnung), zieht seine Nummer aus einem ausgelieferten Kreis.
        [Fact]
        public void JederZieltypDerUeberfuehrungHatSeinenNummernkreis()
        {
            var ketten = (BelegTyp[][])typeof(BelegBase).GetField("überführungsArten", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var typen = Enum.GetValues(typeof(BelegTyp)).Cast<BelegTyp>().Where(t => { try { return Belege.VorgängerBelegTypen(t) != null; } catch (Exception) { return false; } })
                .Concat(ketten.SelectMany(k => k)).Append(BelegTyp.RechnungStorno).Distinct();
            foreach (BelegTyp typ in typen)
                BelegController.BelegErzeugen(typ, null).Delete();
        }

        // der Wert des Nummernkreises eines Belegtyps (die nächste zu vergebende Nummer)
        private long Kreis(BelegTyp Typ) =>
            Convert.ToInt64(m.Prüfung.gettext("SELECT aWert FROM laufendenummern WHERE aBez=?", new DatabaseLibrary.Parameter("aBez", Typ.ToString())));
    }
}
