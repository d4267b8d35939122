/*
 * Checks that OpenInitLizenz stops with an ApplicationException carrying the license error code
 * when no license opens, and that no terminal licenses are counted. Lizenzen.Free(true) resets the
 * static license state afterwards.
 */
using System;
using CallaTia;
using CallaTia.Basis;
using Xunit;

namespace Tests.Kern
{
    // Die Lizenzprüfung beim Start, wenn der Dongle (Stand-in) ablehnt
    public class StartLizenzTests
    {
        [Fact]
        public void StartEndetBeiDerLizenzmeldung()
        {
            try
            {
                var ex = Assert.Throws<ApplicationException>(() => MainLizenz.OpenInitLizenz());
                Assert.Contains("Kein Zugriff auf Lizenzverwaltung möglich!", ex.Message);
                Assert.Contains("(Code: ZP-1-NF)", ex.Message);
                Assert.Equal(0, Lizenzen.GetLicenseCount(LizenzTyp.Terminal));
            }
            finally
            {
                Lizenzen.Free(true);
            }
        }
    }
}
