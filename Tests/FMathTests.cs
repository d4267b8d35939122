/*
 * Checks the FMath decimal price arithmetic: tax on and off, discount and its reversal, margin,
 * and the exchange-rate check.
 */
using WindowsControlLibrary.Misc;
using Xunit;

namespace Tests
{
    // Preis-, Steuer- und Rabattrechnung, auf der Belege und Kalkulation aufbauen
    public class FMathTests
    {
        [Fact]
        public void SteuerAufUndAbschlagHebenSichAuf()
        {
            // Adding 19 % to 100 gives 119, and taking 19 % off 119 gives 100 again.
            Assert.Equal(119m, FMath.NettoSteuernAufschlagen(100m, 19m));
            Assert.Equal(100m, FMath.BruttoSteuernAbschlagen(119m, 19m));
        }

        [Fact]
        public void RabattUndUmkehrung()
        {
            Assert.Equal(189m, FMath.ProzentAbschlagen(210m, 10m));
            // The reversal recovers the list price, since 189 / 0.9 = 210.
            Assert.Equal(210m, FMath.ProzentAbschlagenUmkehren(189m, 10m));
        }

        [Fact]
        public void MargeBeiVkNullIstNull()
        {
            Assert.Equal(20m, FMath.Marge(80m, 100m));
            // A sale price of zero gives a margin of 0 instead of a division by zero.
            Assert.Equal(0m, FMath.Marge(80m, 0m));
        }

        [Fact]
        public void KursNullWirdAbgelehnt()
        {
            Assert.ThrowsAny<System.Exception>(() => FMath.KursPrüfenUndKorrigieren(10m, 0m, true));
            // A rate of 0 throws, and 1.2345 comes back rounded to three places, 1.235.
            Assert.Equal(1.235m, FMath.KursPrüfenUndKorrigieren(10m, 1.2345m, true));
        }
    }
}
