using CallaTia.Basis;
using Tools;
using WindowsControlLibrary.Base;
using Xunit;

namespace Tests.Kern
{
    // Aufzählungsklassen, Versionen und Datenbank-Konten der Benutzer
    public class KernTests
    {
        [Fact]
        public void EnumWrapperNachIdUndBezeichnung()
        {
            Assert.Same(ZephirServiceTyp.RalvenorService, EnumWrapper.GetByID<ZephirServiceTyp>(22));
            Assert.Same(ZephirServiceTyp.AppService, EnumWrapper.GetByBezeichnung<ZephirServiceTyp>("ZEPHIR App-Service"));
            Assert.Null(EnumWrapper.GetByID<ZephirServiceTyp>(99));
            Assert.Equal(7, EnumWrapper.GetValues<ZephirServiceTyp>().Length);
        }

        [Fact]
        public void VersionAlsZahlUndZurueck()
        {
            var v = VersionHelper.TryParse("4.22.1.7", true);
            Assert.Equal(4220107, VersionHelper.ConvertToInt(v, true));
            Assert.Equal(v, VersionHelper.ConvertFromInt(4220107, true));
            Assert.Null(VersionHelper.TryParse("keine", true));
        }

        [Fact]
        public void DatenbankKontoJeBenutzerGleichBleibend()
        {
            string a1 = CryptoClass.Crypt("anna@mandant1"), a2 = CryptoClass.Crypt("anna@mandant1");
            Assert.Equal(a1, a2);
            Assert.NotEqual(a1, CryptoClass.Crypt("bernd@mandant1"));
            Assert.NotEqual(a1, CryptoClass.Crypt("anna@mandant2"));
            Assert.True(a1.Length <= 32);
        }
    }
}
