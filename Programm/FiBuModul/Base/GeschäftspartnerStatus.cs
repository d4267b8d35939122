/*
 * Provides the three partner states as the only instances of an EnumWrapper subclass: Normal 0,
 * Interessent 1 and Einmal 2, with captions translated once during type initialization. GetByID
 * maps a stored number back to its instance, and GetValues returns them all.
 */
namespace FiBuModul.Base {
    using System;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    /// <summary>
    /// Status eines Geschäftspartners (Spalte eStatus der Tabelle kunden): gewöhnlicher Partner, Interessent oder Einmalkunde.
    /// </summary>
    public class GeschäftspartnerStatus : EnumWrapper {
        public static readonly GeschäftspartnerStatus Normal = new(0, Sprachtools.Translate("Normal"));
        public static readonly GeschäftspartnerStatus Interessent = new(1, Sprachtools.Translate("Interessent"));
        public static readonly GeschäftspartnerStatus Einmal = new(2, Sprachtools.Translate("Einmalkunde"));

        /// <summary>
        /// Being private, the constructor lets only the static fields above create instances, so
        /// the set of states is fixed.
        /// </summary>
        private GeschäftspartnerStatus(Int32 ID, string Bez) : base(ID, Bez) {
        }

        public static GeschäftspartnerStatus GetByID(Int32 Val) {
            // Overload resolution picks the inherited two-argument GetByID here, not this method.
            // The cast passes a null result through as null.
            return (GeschäftspartnerStatus)GetByID(typeof(GeschäftspartnerStatus), Val);
        }

        public static GeschäftspartnerStatus[] GetValues() {
            return (GeschäftspartnerStatus[])GetValues(typeof(GeschäftspartnerStatus));
        }
    }
}
