/*
 * Defines the two booking sides as the only instances of an EnumWrapper subclass: Soll with ID 0
 * and Haben with ID 1. GetByID turns the stored number from ekontoseite back into one of them.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace FiBuModul.Base
{
    /// <summary>
    /// Seite eines Kontos, auf die gebucht wird (Spalte ekontoseite).
    /// </summary>
    public class KontoSeite : EnumWrapper
    {
        private KontoSeite(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static KontoSeite GetByID(int Val)
        {
            return (KontoSeite)EnumWrapper.GetByID(typeof(KontoSeite), Val);
        }

        public static KontoSeite[] GetValues()
        {
            return (KontoSeite[])EnumWrapper.GetValues(typeof(KontoSeite));
        }

        /// <summary>
        /// Translate runs once per field during type initialization, not on every access to Soll or
        /// Haben.
        /// </summary>
        public static readonly KontoSeite Soll = new KontoSeite(0, Sprachtools.Translate("Soll"));

        public static readonly KontoSeite Haben = new KontoSeite(1, Sprachtools.Translate("Haben"));
    }
}
