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

        public PartnerTests(WaWiMandant f)
        {
            m = f;
            // Die Einheitentabelle liest mehr Spalten von ppseinheit, als 012_WaWi.sql (kb) bisher anlegt; die Sendung lädt
            // ihre Gewichtseinheit darüber.
            m.Sql("ALTER TABLE ppseinheit ADD COLUMN IF NOT EXISTS KategorieID INT, ADD COLUMN IF NOT EXISTS fpFaktor DECIMAL(24,10)," +
                  " ADD COLUMN IF NOT EXISTS bSystem TINYINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS bDefault TINYINT NOT NULL DEFAULT 0," +
                  " ADD COLUMN IF NOT EXISTS bGesperrt TINYINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS BezeichnungID INT," +
                  " ADD COLUMN IF NOT EXISTS BezeichnungMehrzahlID INT, ADD COLUMN IF NOT EXISTS EinheitZeichenID INT," +
                  " ADD COLUMN IF NOT EXISTS aERechnungKolumbienCode VARCHAR(255), ADD COLUMN IF NOT EXISTS aERechnungUNN20N21Code VARCHAR(255);\n" +
                  "INSERT IGNORE INTO ppseinheit (EinheitID, aEinheitenzeichen, aBez, KategorieID, fpFaktor) VALUES (19, 'kg', 'Kilogramm', 3, 1);");
        }

        // Job 5: eine neue Sendung bekommt den Standard-Transportdienst der Logistikeinrichtung und eine Sendenummer,
        // wird gespeichert und über ihre ID mit Dienst und Bemerkung wieder geladen.
        [Fact]
        public void SendungMitStandardTransportdienstGespeichertUndGeladen()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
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
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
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
