using DatabaseLibrary;
using Forms._Main;
using SyneLin;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Start
{
    // Die Programmversion: der erste Mandant (Datenbank/ und Erster_Benutzer.sql) hat sie, und die Dienste nehmen ihn an
    public class VersionTests : IClassFixture<StartMandant>
    {
        private readonly StartMandant m;

        public VersionTests(StartMandant f) => m = f;

        [Fact]
        public void ErsterMandantMeldetAnUndNimmtDieDiensteAn()
        {
            MainHelper.SetzeAnwendung();
            User.GetCryptedUser(m.Name, "admin", m.Passwort, out _, out string konto, out string kennwort);
            var mandant = new MandantenEintrag("127.0.0.1", 3306, DB_INTERFACE.MySql, m.Name, m.Name, konto, kennwort, false, "");
            try { User.Current?.LogoutEx(false); } catch { } // ein Anwender, den ein früherer Test angemeldet ließ
            // die Versionsprüfung der Anmeldung (Mandant gleich Programm)
            MainHelper.Anmelden(mandant, "admin", m.Passwort);
            try
            {
                // die Mindestversion jedes Diensttyps (ServiceManager), außer dem, der erst ab 9.1.1 kommt
                foreach (var typ in new[] { ZephirServiceTyp.FlsService, ZephirServiceTyp.KardexService, ZephirServiceTyp.RalvenorService,
                                            ZephirServiceTyp.WartungsService, ZephirServiceTyp.AppService, ZephirServiceTyp.ShopwareService })
                    Assert.Same(typ, new ServiceManager(mandant, typ).ZephirServiceTyp);
            }
            finally
            {
                MainHelper.Abmelden();
            }
        }
    }
}
