/*
 * Closed set of the tax kinds a VAT pre-return reports, kept as EnumWrapper instances. The private
 * constructor allows only the two static values, and GetByID and GetValues look them up through
 * EnumWrapper by type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PeriodenAbschluss.Umsatzsteuer
{
    /// <summary>
    /// Welche Steuer eine Voranmeldung meldet (Spalte eSteuerart der Tabelle ustva).
    /// </summary>
    public class UStVoranmeldungSteuerart : EnumWrapper
    {
        private UStVoranmeldungSteuerart(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static UStVoranmeldungSteuerart GetByID(int Val)
        {
            return (UStVoranmeldungSteuerart)EnumWrapper.GetByID(typeof(UStVoranmeldungSteuerart), Val);
        }

        public static UStVoranmeldungSteuerart[] GetValues()
        {
            return (UStVoranmeldungSteuerart[])EnumWrapper.GetValues(typeof(UStVoranmeldungSteuerart));
        }

        /// <summary>
        /// The ID is the stored value, so changing 0 or 1 changes the meaning of saved returns; the
        /// label is translated once, when the class initialises.
        /// </summary>
        public static readonly UStVoranmeldungSteuerart Umsatzsteuer = new UStVoranmeldungSteuerart(0, Sprachtools.Translate("Umsatzsteuer"));

        public static readonly UStVoranmeldungSteuerart Quellensteuer = new UStVoranmeldungSteuerart(1, Sprachtools.Translate("Quellensteuer"));
    }
}
