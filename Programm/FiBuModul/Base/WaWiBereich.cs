namespace FiBuModul.Base {
    using System;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    /// <summary>
    /// Bereich der Warenwirtschaft, für den ein Rabatt, Folge-/Alternativartikel, Gebindeträger oder Vertrag gilt
    /// (Spalte eWaWiBereich; Einkaufsstaffeln werden mit eWaWiBereich=1 gelesen).
    /// </summary>
    public class WaWiBereich : EnumWrapper {
        public static readonly WaWiBereich Verkauf = new(0, Sprachtools.Translate("Verkauf"));
        public static readonly WaWiBereich Einkauf = new(1, Sprachtools.Translate("Einkauf"));
        public static readonly WaWiBereich EinkaufUndVerkauf = new(2, Sprachtools.Translate("Einkauf und Verkauf"));

        private WaWiBereich(Int32 ID, string Bez) : base(ID, Bez) {
        }

        public static WaWiBereich GetByID(Int32 Val) {
            return (WaWiBereich)GetByID(typeof(WaWiBereich), Val);
        }

        public static WaWiBereich[] GetValues() {
            return (WaWiBereich[])GetValues(typeof(WaWiBereich));
        }
    }
}
