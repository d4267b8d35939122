/*
 * Checks that a service login is refused while a user is already logged in within the same
 * process, and that a service logout ends that session. The end of the session is checked both in
 * User.Current and in the dbverbindungen table. TestModus holds service type, host, database and
 * credentials, and is cleared in finally so later tests log in normally.
 */
using System;
using DatabaseLibrary;
using SyneLin;
using Tests.Fenvito;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Update
{
    // An- und Abmeldung der Dienste (ServiceManager), wie der Dienst-Host sie ruft
    public class DienstverwaltungTests : IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public DienstverwaltungTests(MandantFixture m) => this.m = m;

        [Fact]
        public void DienstanmeldungNebenAngemeldetemBenutzerAbgelehntAbmeldungBeendetSitzung()
        {
            User u = m.Anmelden();
            ServiceManager.TestModus = (Tools.ZephirServiceTyp.WartungsService, "127.0.0.1", m.Name, "admin", m.Passwort);
            try
            {
                // eine zweite Anmeldung im selben Prozess wird abgelehnt, der angemeldete Benutzer bleibt
                Assert.Throws<InvalidOperationException>(() => ServiceManager.Login("Wartung"));
                Assert.Same(u, User.Current);
            }
            finally
            {
                ServiceManager.TestModus = null;
            }

            ServiceManager.Logout(null, true);

            Assert.Null(User.Current);
            // No row of the user without dateLogout may remain open.
            Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM dbverbindungen WHERE UserID=? AND dateLogout IS NULL", new Parameter("id", u.ID))));
        }
    }
}
