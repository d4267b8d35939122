using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PersonalModul.Leiharbeiter
{
    /// <summary>
    /// Beschreibt die Kostensatzeinheit einer Leiharbeiterfirma.
    /// </summary>
    public class Kostensatzeinheit : EnumWrapper
    {

        /// <summary>
        /// Initialisiert eine neue Instanz von Kostensatzeinheit.
        /// </summary>
        /// <param name="id">Die ID der Einheit</param>
        /// <param name="bez">Die Bezeichnung der Einheit</param>
        private Kostensatzeinheit(int id, string bez) : base(id, bez) { }

        /// <summary>
        /// Liefert die Kostensatzeinheit zu einer ID.
        /// </summary>
        /// <param name="val">Die ID</param>
        /// <returns>Die Kostensatzeinheit</returns>
        public static new Kostensatzeinheit GetByID(int val) { return val == 0 ? null : (Kostensatzeinheit)(object)EnumWrapper.GetByID(typeof(Kostensatzeinheit), val); }

        /// <summary>
        /// Liefert alle Werte der Kostensatzeinheit.
        /// </summary>
        /// <returns>Alle Werte des Enums</returns>
        public static new Kostensatzeinheit[] GetValues() { return (Kostensatzeinheit[])(object)EnumWrapper.GetValues(typeof(Kostensatzeinheit)); }

        /// <summary>
        /// Each ID equals the unit's length in minutes: 1 for a minute, 60 for an hour.
        /// </summary>
        public static readonly Kostensatzeinheit Minute  = new Kostensatzeinheit(1 , Sprachtools.Translate("Minute"));
        public static readonly Kostensatzeinheit Stunde  = new Kostensatzeinheit(60, Sprachtools.Translate("Stunde"));
    }
}
