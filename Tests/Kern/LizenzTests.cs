/*
 * Checks the license layer when no dongle answers, and the timing helper Measure. Both keep static
 * state, so each test restores it in finally: Lizenzen.Free(true) after the license calls, and
 * Measure.Disable plus removal of the SequenceFinished handler after the measurement.
 */
using System.Collections.Generic;
using CallaTia;
using CallaTia.Basis;
using DatabaseLibrary.Tools;
using Xunit;

namespace Tests.Kern
{
    // Lizenzverwaltung über den Dongle (Stand-in lehnt ab) und Zeitmessung
    public class LizenzTests
    {
        [Fact]
        public void OhneDongleKeineLizenz()
        {
            try
            {
                // The init chain is Pre_Init, then DecryptLizenzDaten on its result, then
                // Post_Init. Afterwards the status, the last error code, the license count and the
                // extended-feature check must all report the missing license. OpenLicense for all
                // types then returns null and sets LastError to NotFound.
                Lizenzen.Post_Init(Lizenzen.DecryptLizenzDaten(Lizenzen.Pre_Init()));
                Assert.Equal(LizenzStatus.NotFound, Lizenzen.HASP_LicenseStatus);
                Assert.Equal("ZP-1-NF", Lizenzen.Get_GlobalLastError());
                Assert.Equal(0, Lizenzen.GetLicenseCount(LizenzTyp.Finanzbuchhaltung));
                Assert.False(Lizenzen.CheckExtendedFeature(Lizenzmodul.Separater_Ansprechpartner));

                Assert.Null(Lizenzen.OpenLicense(LizenzTyp.All));
                Assert.Equal(LizenzStatus.NotFound, Lizenzen.LastError);
                Assert.False(Lizenzen.IsDemoDongle);
            }
            finally
            {
                Lizenzen.Free(true);
            }
        }

        [Fact]
        public void MessungMeldetFolgeMitKindern()
        {
            var folgen = new List<Measure.Span>();
            // The handler is kept in h so that exactly this delegate can be detached again in
            // finally.
            System.Action<Measure.Span> h = folgen.Add;
            Measure.SequenceFinished += h;
            Measure.Enable(() => "test");
            try
            {
                // Only the outermost span completes a sequence, so exactly one Span must arrive.
                // Its Description2 comes from the delegate given to Enable. The count of 3 depends
                // on which nested spans are recorded, so adding or omitting a span inside this
                // block changes it.
                using (Measure.UsingSpan("aussen", () => "A"))
                {
                    using (Measure.UsingSpan("innen")) { }
                    Measure.WithOmit(() => { using (Measure.UsingSpan("ausgelassen")) { } });
                    // MeasureSpan returns the wrapped function's value unchanged while timing it.
                    Assert.Equal(42, Measure.MeasureSpan(() => 42, "wert"));
                }
            }
            finally
            {
                Measure.Disable();
                Measure.SequenceFinished -= h;
            }

            var wurzel = Assert.Single(folgen);
            Assert.Equal("aussen", wurzel.Key);
            Assert.Equal("test", wurzel.Description2);
            Assert.Equal(3, wurzel.CountRecursive);
        }
    }
}
