/*
 * Defines the three SerienNrVerw modes Keine (0), Verkauf (1) and LagerPlusVerkauf (2) as
 * EnumWrapper instances with translated labels; the private constructor keeps instance creation
 * inside the class, and GetByID and GetValues pass this type to the EnumWrapper lookups and cast
 * the result.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm
{
    public class SerienNrVerw : EnumWrapper
    {

        SerienNrVerw(int id, string bez) : base(id, bez) { }

        public static readonly SerienNrVerw Keine = new
        SerienNrVerw(0, Sprachtools.Translate("Keine"));

        public static readonly SerienNrVerw Verkauf = new
        SerienNrVerw(1, Sprachtools.Translate("Verkauf"));

        public static readonly SerienNrVerw LagerPlusVerkauf = new
        SerienNrVerw(2, Sprachtools.Translate("Lager+Verkauf"));

        public static SerienNrVerw GetByID(int val)
        {
            return (SerienNrVerw)EnumWrapper.GetByID(typeof(SerienNrVerw), val);
        }
        public static SerienNrVerw[] GetValues()
        {
            return (SerienNrVerw[])EnumWrapper.GetValues(typeof(SerienNrVerw));
        }
    }
}
