/*
 * Defines the three shipment position kinds, Artikel (0), Verpackung (1) and Packhilfsmittel (2),
 * as EnumWrapper instances with translated labels, with lookup by stored value and a list of all
 * values.
 */
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;
using WaWi.Belege.Base;

namespace WaWi.Pakete
{
    public class Sendung3PositionTyp : EnumWrapper
    {
        private Sendung3PositionTyp(int ID, string Bez) : base(ID, Bez, null)
        {

        }

        /// <summary>
        /// Any failure of the base lookup, such as an unknown value, returns Artikel instead of
        /// raising an exception.
        /// </summary>
        public static Sendung3PositionTyp GetByID(int Val)
        {
            try
            {
                return (Sendung3PositionTyp)GetByID(typeof(Sendung3PositionTyp), Val);
            }
            catch
            {
                return Sendung3PositionTyp.Artikel;
            }
        }

        public static Sendung3PositionTyp[] GetValues()
        {
            return (Sendung3PositionTyp[])EnumWrapper.GetValues(typeof(Sendung3PositionTyp));
        }

        /// <summary>
        /// The labels are translated once, when the static fields are initialized.
        /// </summary>
        public static readonly Sendung3PositionTyp Artikel = new Sendung3PositionTyp(0, Sprachtools.Translate("Artikel"));
        public static readonly Sendung3PositionTyp Verpackung = new Sendung3PositionTyp(1, Sprachtools.Translate("Verpackung"));
        public static readonly Sendung3PositionTyp Packhilfsmittel = new Sendung3PositionTyp(2, Sprachtools.Translate("Packhilfsmittel"));
    }
}
