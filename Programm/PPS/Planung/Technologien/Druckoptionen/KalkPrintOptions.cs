/*
 * Provides typed print options for the planning view as enum-like instances with the IDs 1, 2 and
 * 4, which can be combined as bit values through the int conversions below. Lookup by ID and
 * listing of all values go through the EnumWrapper base.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Technologien.Druckoptionen
{
    /// <summary>
    /// Aktuelle Druckoptionen in der Planung MV.
    /// </summary>
    public class KalkPrintOptions : EnumWrapper
    {
        #region Felder
        /// <summary>
        /// The IDs are distinct powers of two, so an OR of several options gives a unique number.
        /// For example, 1 | 4 = 5 means both positions and short text.
        /// </summary>
        public static readonly KalkPrintOptions TechnologiePosition = new KalkPrintOptions(1, Sprachtools.Translate("Technologiepositionen"));
        public static readonly KalkPrintOptions UnterPositionen = new KalkPrintOptions(2, Sprachtools.Translate("Unterpositionen"));
        public static readonly KalkPrintOptions TechnologieKurztext = new KalkPrintOptions(4, Sprachtools.Translate("Technologiekurztext"));
        #endregion

        #region Konstruktoren
        public KalkPrintOptions(int ID, string bezeichnung)
            : base(ID, bezeichnung)
        {

        }

        /// <summary>
        /// Only the int conversion uses this constructor, passing false for autoAdd.
        /// </summary>
        private KalkPrintOptions(int ID, string bezeichnung, bool autoAdd) : base(ID, bezeichnung, autoAdd)
        {
            
        }
        #endregion

        #region Statische Methoden
        public static KalkPrintOptions GetByID(int val)
        {
            return (KalkPrintOptions)EnumWrapper.GetByID(typeof(KalkPrintOptions), val);
        }

        public static KalkPrintOptions[] GetValues()
        {
            return (KalkPrintOptions[])EnumWrapper.GetValues(typeof(KalkPrintOptions));
        }
        #endregion

        #region Implicit operators

        public static implicit operator int(KalkPrintOptions kpo)
        {
            // Null converts to 0, which means no option is set.
            if (kpo == null) return 0;
            else
                return kpo.ID;
        }

        /// <summary>
        /// Erzeugt eine kombinierte Option aus dem übergebenen Wert, ohne sie in die Werteliste aufzunehmen.
        /// </summary>
        public static implicit operator KalkPrintOptions(int ID)
        {
            // For example, TechnologiePosition | TechnologieKurztext gives 5, and assigning 5 to a
            // KalkPrintOptions yields a new instance with ID 5 and the label "combined".
            return new KalkPrintOptions(ID, "combined", false);
        }
        #endregion
    }
}
