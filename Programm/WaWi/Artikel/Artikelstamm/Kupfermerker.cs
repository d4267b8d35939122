/*
 * Defines the three Kupfermerker options KeineVerarbeitung (0), Gewicht100 (1) and Gewicht1000 (2)
 * as EnumWrapper instances with translated labels, and resolves ids and the full list through the
 * EnumWrapper lookups for this type, casting the results.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Artikelstamm
{
    public class Kupfermerker : EnumWrapper
    {
        Kupfermerker(int id, string bez) : base(id, bez) { }


        public static readonly Kupfermerker KeineVerarbeitung = new
        Kupfermerker(0, Sprachtools.Translate("Keine Verarbeitung"));

        public static readonly Kupfermerker Gewicht100 = new
        Kupfermerker(1, Sprachtools.Translate("Gewicht pro ME 100"));

        public static readonly Kupfermerker Gewicht1000 = new
            Kupfermerker(2, Sprachtools.Translate("Gewicht pro ME 1.000"));



        public static Kupfermerker GetByID(int val)
        {
            return (Kupfermerker)EnumWrapper.GetByID(typeof(Kupfermerker), val);
        }
        public static Kupfermerker[] GetValues()
        {
            return (Kupfermerker[])EnumWrapper.GetValues(typeof(Kupfermerker));
        }
    }
}
