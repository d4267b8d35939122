using System;
using Logistik.Fahrtenbücher;
using Logistik.Fuhrpark;
using Xunit;

namespace Tests.WaWi
{
    // Fuhrpark, mit dem Mandanten und der Anmeldung der BelegAblaufTests (Mandantenwährung und FiBu-Vorgaben
    // liest das Fahrtenbuch)
    public partial class BelegAblaufTests
    {
        // Ein Fahrzeug (Halter mit Anschrift, 12.000 km bei Anschaffung) wird gespeichert; eine Fahrt seines Fahrtenbuchs über
        // 85 km wird gespeichert und geladen, und der aktuelle km-Stand des Fahrzeugs ist ihr Ende.
        [Fact]
        public void FahrzeugMitFahrtImFahrtenbuch()
        {
            var fahrzeug = new Fahrzeug(u) { Fahrzeugnr = "1", Marke = "VW", Typ = "Caddy", Kennzeichen = "K-AB 123", HalterName = "Beleg GmbH", AnfangsKm = 12000m };
            fahrzeug.AnschriftHalter.Straße = "Ring 1";
            fahrzeug.AnschriftHalter.Plz = "50667";
            fahrzeug.AnschriftHalter.Ort = "Köln";
            fahrzeug.Save();

            var fahrt = new Fahrtenbuch(u) { Fahrzeugid = fahrzeug.ID, Abfahrt = new DateTime(2026, 3, 2, 8, 0, 0), Ankunft = new DateTime(2026, 3, 2, 9, 30, 0),
                KmStandAnfang = 12000m, KmStandEnde = 12085m, Entfernung = 85m };
            fahrt.AnschriftVon.Plz = "50667";
            fahrt.AnschriftVon.Ort = "Köln";
            fahrt.AnschriftNach.Plz = "53111";
            fahrt.AnschriftNach.Ort = "Bonn";
            fahrt.Save();

            var geladen = new Fahrtenbuch(u, fahrt.ID);
            Assert.Equal((fahrzeug.ID, 85m, "Bonn"), (geladen.Fahrzeugid, geladen.Entfernung, geladen.AnschriftNach.Ort));
            Assert.Equal("K-AB 123", new Fahrzeug(u, fahrzeug.ID).Kennzeichen);
            Assert.Equal(12085m, fahrzeug.KmStandAkt);
        }
    }
}
