/*
 * Lists the six places a serial-number search can cover, each with a translated plural label and a
 * translated singular label. The numbers 1 to 6 are the Typ values the SerialSuchGenerator blocks
 * write into their result column, and GetByID looks an entry up by that number, so both must stay
 * in step when a place is added.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Serials
{
    public class SerialSuchOrt : EnumWrapper
    {
        /// <summary>
        /// Singular form of the label; for Fertigungsaufträge it is the short form FA.
        /// </summary>
        public readonly string Singular;

        private SerialSuchOrt(int val, string bez, string singular)
            : base(val, bez)
        {
            this.Singular = singular;
        }

        public static SerialSuchOrt[] GetValues()
        {
            return (SerialSuchOrt[])GetValues(typeof(SerialSuchOrt));
        }

        public static SerialSuchOrt GetByID(int val)
        {
            return (SerialSuchOrt)GetByID(typeof(SerialSuchOrt), val);
        }


        public static readonly SerialSuchOrt Einkaufsbelege = new SerialSuchOrt(1, Sprachtools.Translate("Bestellungen"), Sprachtools.Translate("Bestellung"));
        public static readonly SerialSuchOrt Verkaufsbelege = new SerialSuchOrt(2, Sprachtools.Translate("Aufträge"), Sprachtools.Translate("Auftrag"));
        public static readonly SerialSuchOrt Inventuren = new SerialSuchOrt(3, Sprachtools.Translate("Inventuren"), Sprachtools.Translate("Inventur"));
        public static readonly SerialSuchOrt Lager = new SerialSuchOrt(4, Sprachtools.Translate("Lager"), Sprachtools.Translate("Lager"));
        public static readonly SerialSuchOrt Stücklisten = new SerialSuchOrt(5, Sprachtools.Translate("Stücklisten"), Sprachtools.Translate("Stückliste"));
        public static readonly SerialSuchOrt Fertigungsaufträge = new SerialSuchOrt(6, Sprachtools.Translate("Fertigungsaufträge"), Sprachtools.Translate("FA"));
    }
}
