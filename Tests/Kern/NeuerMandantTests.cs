using CustomizingModul;
using Stammdaten.Anreden;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Fenvito
{
    // Stammdaten und Customizing, wie ein neuer Anwender sie auf dem ausgelieferten Mandanten anlegt (hinter der Anmeldung)
    public class NeuerMandantTests : IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public NeuerMandantTests(MandantFixture f) => m = f;

        // Anrede anlegen: mit Briefanrede und Geschlecht gespeichert und wieder geladen; die ausgelieferte Anrede "Frau" lädt
        [Fact]
        public void AnredeWirdGespeichertUndGeladen()
        {
            User admin = m.Anmelden();
            try
            {
                var neu = new Anrede(admin) { Bezeichnung = "Frau Dr.", Briefanrede = "Sehr geehrte Frau Dr.", Geschlecht = Anrede.Geschlechter.Weiblich };
                neu.Save();
                neu.LeaveEditmode();
                var geladen = new Anrede(admin, neu.ID);
                Assert.Equal(("Frau Dr.", "Sehr geehrte Frau Dr.", Anrede.Geschlechter.Weiblich), (geladen.Bezeichnung, geladen.Briefanrede, geladen.Geschlecht));
                Assert.Same(Anrede.Geschlechter.Weiblich, new Anrede(admin, 2).Geschlecht);
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }

        // Synapse (Customizing) anlegen: gespeichert und mit Modul und Methode wieder geladen
        [Fact]
        public void SynapseWirdGespeichertUndGeladen()
        {
            User admin = m.Anmelden();
            try
            {
                var neu = new Synapse(admin) { aModul = "Global", aMethode = "Telephony", aBeschreibung = "Telefonie" };
                neu.Save();
                neu.LeaveEditmode();
                var geladen = new Synapse(admin, neu.ID);
                Assert.Equal(("Global", "Telephony", "Telefonie"), (geladen.aModul, geladen.aMethode, geladen.aBeschreibung));
            }
            finally
            {
                admin.LogoutEx(true);
            }
        }
    }
}
