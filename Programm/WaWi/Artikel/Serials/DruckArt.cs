/*
 * Defines print kinds as fixed EnumWrapper instances, each with an ID and a translated name, which
 * GetByID resolves from an ID and GetValues lists.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Serials
{
    /// <summary>
    /// Print kinds, looked up by ID through GetByID.
    /// </summary>
    public class DruckArt : EnumWrapper
    {
        /// <summary>
        /// Being private, this constructor lets only the static fields below create print kinds.
        /// </summary>
        private DruckArt(int id, string bez) : base(id, bez)
        { }

        public static DruckArt GetByID(int val) { return (DruckArt)EnumWrapper.GetByID(typeof(DruckArt), val); }
        public static DruckArt[] GetValues() { return (DruckArt[])EnumWrapper.GetValues(typeof(DruckArt)); }

        public static readonly DruckArt Label = new DruckArt(0, Sprachtools.Translate("Label"));
        public static readonly DruckArt Objektkarte = new DruckArt(1, Sprachtools.Translate("Objektkarte"));
    }
}
