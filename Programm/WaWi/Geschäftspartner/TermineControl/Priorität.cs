/*
 * Defines three priorities whose IDs rise as priority falls, from Hoch at 1 to Niedrig at 3, with
 * Mittel shown as Normal. The private constructor fixes these as the only values, and GetByID and
 * GetValues wrap the generic base-class lookups.
 */
namespace WaWi.Geschäftspartner.TermineControl {
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    public class Priorität : EnumWrapper {
        private Priorität(int val, string name) : base(val, name) {

        }

        public static readonly Priorität Hoch = new Priorität(1, Sprachtools.Translate("Hoch"));
        public static readonly Priorität Mittel = new Priorität(2, Sprachtools.Translate("Normal"));
        public static readonly Priorität Niedrig = new Priorität(3, Sprachtools.Translate("Niedrig"));

        public static Priorität GetByID(int val) {
            return GetByID<Priorität>(val);
        }

        public static Priorität[] GetValues() {
            return GetValues<Priorität>();

        }
    }
}
