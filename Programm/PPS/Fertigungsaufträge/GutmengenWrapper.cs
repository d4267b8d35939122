/*
 * Splits a good quantity against a target quantity into the share that counts toward the target
 * (Istmenge) and the surplus (Mehrmenge). For example, with target 100 and good quantity 120 these
 * are 100 and 20. With good quantity 80 they are 80 and zero in the good quantity's unit.
 */
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge
{
    class GutmengenWrapper
    {
        WertEinheit sollmenge;
        public WertEinheit Gutmenge;

        internal WertEinheit Istmenge
        {
            get
            {
                return Gutmenge > sollmenge ? sollmenge : Gutmenge;
            }
        }

        internal WertEinheit Mehrmenge
        {
            get
            {
                return Gutmenge > sollmenge ? Gutmenge - sollmenge : new WertEinheit(Gutmenge.AktEinheit);
            }
        }

        internal GutmengenWrapper(WertEinheit sollmenge, WertEinheit gutmenge)
        {
            this.sollmenge = sollmenge;
            this.Gutmenge = gutmenge;
        }
    }
}
