/*
 * Defines two deviation contexts, Schicht (1) and Kategorie (2), as EnumWrapper values with
 * translated labels that only this class can create.
 */
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;

namespace Mgmt.Kalender

{
    public class AbweichungKontext : EnumWrapper

    {
        private AbweichungKontext(int Val, string Bez) : base(Val, Bez)

        {
        }


        public static AbweichungKontext Schicht = new AbweichungKontext(1, Sprachtools.Translate("Schicht"));

        public static AbweichungKontext Kategorie = new AbweichungKontext(2, Sprachtools.Translate("Kategorie"));
    }
}
