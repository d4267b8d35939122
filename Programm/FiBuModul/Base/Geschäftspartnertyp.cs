/*
 * Defines the fixed kinds of business partner as EnumWrapper instances. Each carries an ID, a
 * translated singular and plural label, and a translated default-setting label. The constructor is
 * private, so the three static instances are the only values. GetByID and GetValues cast the
 * base-class lookups to this type.
 */
namespace FiBuModul.Base {
    using System;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    public class GeschäftspartnerTyp : EnumWrapper{
        /// <summary>
        /// Kein carries an empty default label, which is not passed through translation.
        /// </summary>
        public static readonly GeschäftspartnerTyp Kein = new(0, Sprachtools.Translate("Kein"), Sprachtools.Translate("Keiner"), "");
        public static readonly GeschäftspartnerTyp Kunde = new(1, Sprachtools.Translate("Kunde"), Sprachtools.Translate("Kunden"), Sprachtools.Translate("Kundenvoreinstellung"));
        public static readonly GeschäftspartnerTyp Lieferant = new(2, Sprachtools.Translate("Lieferant"), Sprachtools.Translate("Lieferanten"), Sprachtools.Translate("Lieferantenvoreinstellung"));
        public readonly string Plural;
        public readonly string Standardbezeichnung;

        private GeschäftspartnerTyp(Int32 ID, string Bez, string MZ, string Voreinstellung) : base(ID, Bez) {
            this.Plural = MZ;
            Standardbezeichnung = Voreinstellung;
        }

        public static GeschäftspartnerTyp GetByID(Int32 Val) {
            return (GeschäftspartnerTyp)GetByID(typeof(GeschäftspartnerTyp), Val);
        }

        public static GeschäftspartnerTyp[] GetValues() {
            return (GeschäftspartnerTyp[])GetValues(typeof(GeschäftspartnerTyp));
        }
    }
}
