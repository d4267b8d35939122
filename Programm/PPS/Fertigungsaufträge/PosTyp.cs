using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Globalization;

namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Positionstyp für den Druck des Protokolls
    /// </summary>
    public class PosTyp : EnumWrapper
    {
        /// <summary>
        /// Each value registers with EnumWrapper, which GetValues and GetByID search by type.
        /// </summary>
        private PosTyp(int Val, string Bez) : base(Val, Bez, null) { }

        /// <summary>
        /// Gibt alle Positiontypen zurück.
        /// </summary>
        /// <returns> Alle Positionstypen </returns>
        public static PosTyp[] GetValues()
        {
            return (PosTyp[])GetValues(typeof(PosTyp));
        }

        /// <summary>
        /// Gibt den Positionstyp mit unterschiedlichen ID zurück.
        /// </summary>
        /// <param name="Val"> Wert des Postionstyps </param>
        /// <returns> Positionstype mit unterschiedlicher ID </returns>
        public static PosTyp GetByID(int Val)
        {
            // The numeric IDs 1 to 5 identify the types, so existing values must keep their
            // numbers.
            return (PosTyp)GetByID(typeof(PosTyp), Val);
        }

        /// <summary> Positionstyp 1 </summary>
        public static PosTyp Arbeitsgang =
            new PosTyp(1, Sprachtools.Translate("Arbeitsgang"));
        /// <summary> Positionstyp 2 </summary>
        public static PosTyp Technologie = 
            new PosTyp(2, Sprachtools.Translate("Technologie"));
        /// <summary> Positionstyp 3 </summary>
        public static PosTyp Material = 
            new PosTyp(3, Sprachtools.Translate("Material"));
        /// <summary> Positionstyp 4 </summary>
        public static PosTyp Ressourcen = 
            new PosTyp(4, Sprachtools.Translate("Ressourcen"));
        /// <summary> Positionstyp 5 </summary>
        public static PosTyp Fremdleistung = 
            new PosTyp(5, Sprachtools.Translate("Fremdleistung"));

    }
}
