using System;
using Logistik.Transportdienste;
using WaWi.Pakete;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Issue 11 (Partner, Logistik) hinter der Anmeldung, mit Klassen des WaWi-Knotens; der Mandant ist der von WaWiMandant.
    public class PartnerTests : IClassFixture<WaWiMandant>
    {
        private readonly WaWiMandant m;

        public PartnerTests(WaWiMandant f) => m = f;

        // Job 5: eine neue Sendung bekommt den Standard-Transportdienst der Logistikeinrichtung und eine Sendenummer,
        // wird gespeichert und über ihre ID mit Dienst und Bemerkung wieder geladen.
        [Fact]
        public void SendungMitStandardTransportdienstGespeichertUndGeladen()
        {
            User u = m.Anmelden();
            try
            {
                var dienst = new Transportdienst { Bezeichnung = "Spedition Süd", MatchCode = "SSUED" };
                dienst.Save();
                dienst.LeaveEditmode();
                m.Sql($"DELETE FROM logistikeinrichtung;\nINSERT INTO logistikeinrichtung (TransportDienstID) VALUES ({dienst.ID});");

                var sendung = new Sendung { Bemerkung = "zwei Paletten" };
                Assert.Equal(dienst.ID, sendung.TransportDienst.ID);
                sendung.Save();
                sendung.LeaveEditmode();

                var geladen = new Sendung(sendung.ID);
                Assert.Equal(dienst.ID, geladen.TransportDienst.ID);
                Assert.Equal("zwei Paletten", geladen.Bemerkung);
                Assert.Equal(sendung.SendeNummer, geladen.SendeNummer);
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
                m.Sql("DELETE FROM logistikeinrichtung;");
                Assert.Throws<ApplicationException>(() => new Sendung());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
