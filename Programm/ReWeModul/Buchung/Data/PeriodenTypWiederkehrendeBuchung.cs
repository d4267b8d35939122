/*
 * Enum-like list of repeat intervals for recurring bookings, with IDs 1 to 7. Each value carries a
 * translated label, and GetByID and GetValues resolve values through the EnumWrapper base.
 */
namespace ReWeModul.Buchung.Data
{
    /// <summary>
    /// The constructor is private, so the seven static fields are the only instances of this class.
    /// </summary>
    public class PeriodenTypWiederkehrendeBuchung : WindowsControlLibrary.Base.EnumWrapper
    {

        /// <summary>
        /// Kontruktor
        /// </summary>
        private PeriodenTypWiederkehrendeBuchung(int id, string bez) : base(id, bez) { }

        #region static- Properties
        /// <summary>
        /// Labels are translated once, when the static fields are initialised, using the language
        /// active at that point.
        /// </summary>
        public static readonly PeriodenTypWiederkehrendeBuchung Täglich = new PeriodenTypWiederkehrendeBuchung(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Tage"));
        public static readonly PeriodenTypWiederkehrendeBuchung Wöchentlich = new PeriodenTypWiederkehrendeBuchung(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Wochen"));
        public static readonly PeriodenTypWiederkehrendeBuchung Monatlich = new PeriodenTypWiederkehrendeBuchung(3, WindowsControlLibrary.Globalization.Sprachtools.Translate("Monate"));
        /// <summary>
        /// Values 4 to 6 cover 2, 3 and 6 months; ID order follows interval length from days up to
        /// years.
        /// </summary>
        public static readonly PeriodenTypWiederkehrendeBuchung ZweiMonatlich = new PeriodenTypWiederkehrendeBuchung(4, WindowsControlLibrary.Globalization.Sprachtools.Translate("2-Monate"));
        public static readonly PeriodenTypWiederkehrendeBuchung Quartal = new PeriodenTypWiederkehrendeBuchung(5, WindowsControlLibrary.Globalization.Sprachtools.Translate("3-Monate"));
        public static readonly PeriodenTypWiederkehrendeBuchung HalbesJahr = new PeriodenTypWiederkehrendeBuchung(6, WindowsControlLibrary.Globalization.Sprachtools.Translate("6-Monate"));
        public static readonly PeriodenTypWiederkehrendeBuchung Jährlich = new PeriodenTypWiederkehrendeBuchung(7, WindowsControlLibrary.Globalization.Sprachtools.Translate("Jahre"));
        #endregion

        #region static- Methods

        /// <summary>
        /// Liefert den Periodentyp für die angegebene ID.
        /// </summary>
        public static PeriodenTypWiederkehrendeBuchung GetByID(int val)
        {
            // The lookup is delegated to EnumWrapper by type and ID; the result is cast to this
            // class.
            return (PeriodenTypWiederkehrendeBuchung)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(PeriodenTypWiederkehrendeBuchung), val);
        }

        /// <summary>
        /// Liefert alle bekannten Periodentypen.
        /// </summary>
        public static PeriodenTypWiederkehrendeBuchung[] GetValues()
        {
            // Returns the known periods as a typed array, for example to fill a selection list.
            return (PeriodenTypWiederkehrendeBuchung[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(PeriodenTypWiederkehrendeBuchung));
        }

        #endregion

    }
}
