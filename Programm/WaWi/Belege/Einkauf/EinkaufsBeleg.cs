/*
 * Specializes the shared document base for purchase documents. The constructors only forward to
 * the base constructors, filling in null controller, null token or default TypSchlüssel where a
 * caller leaves them out. The two overrides set the partner label and build each partner as a
 * Lieferant, which sets purchase documents apart from sales documents.
 */
namespace WaWi.Belege.Einkauf
{
    using System.Runtime.InteropServices;
    using WaWi.Belege.Base;
    using WaWi.Geschäftspartner;
    using WindowsControlLibrary.Base.Helper;
    using WindowsControlLibrary.Belege;
    using WindowsControlLibrary.Globalization;

    /// <summary>
    /// Einkaufsbeleg (Anfrage, Bestellung, Wareneingang, Eingangsrechnung, ...): Gegenstück zu VerkaufsBeleg,
    /// dessen Geschäftspartner ein Lieferant ist.
    /// </summary>
    public class EinkaufsBeleg : BelegBase
    {
        /// <summary>
        /// Loads an existing document by ID with no controller and with the check mode off.
        /// </summary>
        public EinkaufsBeleg(int BelegID) : base(BelegID, null, false)
        {
        }

        public EinkaufsBeleg(int BelegID, BelegController Belegcontoller, bool PrüfungGaebModus = false) : base(BelegID, Belegcontoller, PrüfungGaebModus)
        {
        }

        /// <summary>
        /// Creates a new document of the given type with no controller and no token, passing the
        /// default TypSchlüssel.
        /// </summary>
        public EinkaufsBeleg(BelegTyp BelegTyp) : base(BelegTyp, null, null, default(TypSchlüssel))
        {
        }

        public EinkaufsBeleg(BelegTyp BelegTyp, BelegController Belegcontoller) : base(BelegTyp, Belegcontoller, null, default(TypSchlüssel))
        {
        }

        /// <summary>
        /// The Optional attribute lets callers leave out Typschlüssel, which then arrives as its
        /// default value.
        /// </summary>
        public EinkaufsBeleg(BelegTyp BelegTyp, BelegController Belegcontoller, Token Token, [Optional] TypSchlüssel Typschlüssel) : base(BelegTyp, Belegcontoller, Token, Typschlüssel)
        {
        }

        public override string GeschäftspartnerBez
        {
            get
            {
                // Bei Einkaufsbelegen heißt der Geschäftspartner "Lieferant".
                return Sprachtools.Translate("Lieferant", new object[0]);
            }
        }

        /// <summary>
        /// Builds the partner for the given ID as a Lieferant, so every partner loaded through this
        /// hook is a supplier.
        /// </summary>
        protected override Geschäftspartner GeschäftspartnerLaden(int ID)
        {
            return new Lieferant(ID);
        }
    }
}
