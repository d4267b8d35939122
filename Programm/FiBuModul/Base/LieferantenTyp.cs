/*
 * Provides the four supplier kinds as the only instances of an EnumWrapper subclass: Lieferant 0,
 * Hersteller 1, Beides 2 and Kunde 3. GetByID maps a stored number back to its instance, and
 * GetValues returns all four.
 */
namespace FiBuModul.Base {
    using System;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    /// <summary>
    /// Art eines Lieferanten (Spalte eLieferantenTyp der Tabelle kunden); die Partnersuche nimmt "Beides" bei Lieferant und Hersteller mit.
    /// </summary>
    public class LieferantenTyp : EnumWrapper {
        public static readonly LieferantenTyp Lieferant = new(0, Sprachtools.Translate("Lieferant"));
        public static readonly LieferantenTyp Hersteller = new(1, Sprachtools.Translate("Hersteller"));
        public static readonly LieferantenTyp Beides = new(2, Sprachtools.Translate("Lieferant und Hersteller"));
        /// <summary>
        /// Kunde is declared alongside the supplier kinds, so GetValues also returns it, for
        /// example in a selection list.
        /// </summary>
        public static readonly LieferantenTyp Kunde = new(3, Sprachtools.Translate("Kunde"));

        private LieferantenTyp(Int32 ID, string Bez) : base(ID, Bez) {
        }

        public static LieferantenTyp GetByID(Int32 Val) {
            // This resolves to the inherited two-argument GetByID. The cast requires the returned
            // object to be a LieferantenTyp.
            return (LieferantenTyp)GetByID(typeof(LieferantenTyp), Val);
        }

        public static LieferantenTyp[] GetValues() {
            return (LieferantenTyp[])GetValues(typeof(LieferantenTyp));
        }
    }
}
