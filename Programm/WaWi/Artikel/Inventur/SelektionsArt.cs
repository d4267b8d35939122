/*
 * Typed set of selection kinds built on GenericEnumWrapper, each with a fixed ID and a display
 * text. Each text is translated once, when the static fields are initialized. The IDs are 0 and 2
 * to 7; no instance has ID 1. The explicit IWrapper members forward ID and Value to the base
 * class, so code holding the interface reads and writes the same values.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Inventur
{
    public class SelektionsArt : GenericEnumWrapper<SelektionsArt>, IWrapper
    {
        public static readonly SelektionsArt Artikelnummer = Create(0, Sprachtools.Translate("Artikelnummer"));

        public static readonly SelektionsArt Warengruppe = Create(2, Sprachtools.Translate("Warengruppe"));

        public static readonly SelektionsArt Lieferant = Create(3, Sprachtools.Translate("Lieferant"));

        public static readonly SelektionsArt Mindestmenge = Create(4, Sprachtools.Translate("Mindestmenge"));

        public static readonly SelektionsArt Mindestwert = Create(5, Sprachtools.Translate("Mindestwert"));

        public static readonly SelektionsArt AlleArtikel = Create(6, Sprachtools.Translate("Alle Artikel"));

        public static readonly SelektionsArt Einlagerungszeitpunkt = Create(7, Sprachtools.Translate("Einlagerungszeitpunkt"));

        #region IWrapper Mitglieder

        int IWrapper.ID
        {
            get
            {
                return base.ID;
            }
            set
            {
                base.ID = value;
            }
        }

        string IWrapper.Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        #endregion
    }
}
