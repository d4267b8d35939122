/*
 * Lists the report generator's modules as EnumWrapper values with translated labels. Their IDs run
 * from 1 to 11, plus 1000 and 1001 for the two GoBD modules. GetValues returns all registered
 * values, and GetValuesOhneGDPdU returns the same list without the GoBD pair.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

#pragma warning disable IDE1006,CA1506
namespace WindowsControlLibrary.Berichtsgenerator
{
    public class Modul : EnumWrapper
    {
        private Modul(int ID, string Bez)
            : base(ID, Bez)
        { }


        public static Modul GetByID(int Val)
        { return (Modul)GetByID(typeof(Modul), Val); }

        public static readonly Modul
            Artikel = new Modul(1, Sprachtools.Translate("Artikel")),
            Verkaufsbelege = new Modul(2, Sprachtools.Translate("Verkaufsbelege")),
            Kunden = new Modul(3, Sprachtools.Translate("Kunden")),
            Mehrfachkalkulation = new Modul(4, Sprachtools.Translate("Mehrfachkalkulation")),
            Produktion = new Modul(5, Sprachtools.Translate("Produktion")),
            Einkaufsbelege = new Modul(6, Sprachtools.Translate("Einkaufsbelege")),
            Lieferanten = new Modul(7, Sprachtools.Translate("Lieferanten")),
            Lieferantenkatalog = new Modul(8, Sprachtools.Translate("Lieferantenkatalog")),
            Artikeletiketten = new Modul(9, Sprachtools.Translate("Artikeletiketten")),
            Buchungen = new Modul(10, Sprachtools.Translate("Buchungen")),
            GDPdUBelege = new Modul(1000, Sprachtools.Translate("GoBD: Belege")),
            GDPdUBuchungen = new Modul(1001, Sprachtools.Translate("GoBD: Buchungen")),
            Aktionen = new Modul(11, Sprachtools.Translate("Aktionen"));

        public static Modul[] GetValuesOhneGDPdU()
        {
            int j = 0;
            var all = GetValues();
            // The array is sized for exactly two removed entries, so both GoBD values must be in
            // GetValues' result; e.g. 13 values give an array of 11.
            Modul[] ermittelt = new Modul[all.Length - 2];
            // Copies in GetValues' order, skipping only the two GoBD values; j counts the slots
            // already filled.
            for (int i = 0; i < all.Length; i++)
                if (all[i] != GDPdUBelege && all[i] != GDPdUBuchungen)
                    ermittelt[j++] = all[i];
            return ermittelt;
        }

        public static Modul[] GetValues()
        { return (Modul[])GetValues(typeof(Modul)); }
    }
}
