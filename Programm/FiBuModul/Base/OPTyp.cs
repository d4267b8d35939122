/*
 * Provides the four kinds of open item as the only instances of an EnumWrapper subclass, with IDs
 * 0 to 3. GetByID converts the stored eOPTyp number back to an instance.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace FiBuModul.Base
{
    /// <summary>
    /// Art eines offenen Postens (Spalte eOPTyp).
    /// </summary>
    public class OPTyp : EnumWrapper
    {
        private OPTyp(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static OPTyp GetByID(int Val)
        {
            return (OPTyp)EnumWrapper.GetByID(typeof(OPTyp), Val);
        }

        public static OPTyp[] GetValues()
        {
            // The array cast succeeds only if the base returns an array whose runtime type is
            // OPTyp[]. An object[] holding OPTyp items would make it throw.
            return (OPTyp[])EnumWrapper.GetValues(typeof(OPTyp));
        }

        public static readonly OPTyp Rechnung = new OPTyp(0, Sprachtools.Translate("Rechnung"));

        public static readonly OPTyp Gutschrift = new OPTyp(1, Sprachtools.Translate("Gutschrift"));

        public static readonly OPTyp ProformaRechnung = new OPTyp(2, Sprachtools.Translate("Proformarechnung"));

        public static readonly OPTyp Umbuchung = new OPTyp(3, Sprachtools.Translate("Umbuchung"));
    }
}
