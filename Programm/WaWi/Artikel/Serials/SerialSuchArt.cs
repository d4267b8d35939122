/*
 * Defines a fixed set of four search kinds, each an id and a translated label.
 * SerialSuchGenerator.Condition uses the kind to pick which columns the search text is matched
 * against.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Serials
{
    public class SerialSuchArt : EnumWrapper
    {
        private SerialSuchArt(int id, string bez)
            : base(id, bez)
        { }

        public static SerialSuchArt[] GetValues()
        {
            return (SerialSuchArt[])GetValues(typeof(SerialSuchArt));
        }

        /// <summary>
        /// AlleFelder searches serial and batch numbers, plus drawing numbers where the source has
        /// that column.
        /// </summary>
        public static SerialSuchArt AlleFelder = new SerialSuchArt(0, Sprachtools.Translate("Alle Felder"));
        public static SerialSuchArt Seriennummer = new SerialSuchArt(1, Sprachtools.Translate("Seriennummer"));
        public static SerialSuchArt Chargennummer = new SerialSuchArt(2, Sprachtools.Translate("Chargennummer"));
        public static SerialSuchArt Zeichnungsnummer = new SerialSuchArt(3, Sprachtools.Translate("Zeichnungsnummer"));
    }
}
