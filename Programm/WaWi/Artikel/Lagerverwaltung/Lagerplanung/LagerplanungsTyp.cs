/*
 * Defines the stock-planning types as an enum-like class on EnumWrapper with fixed IDs and
 * translated names, plus aliases that point to the same instances. GetPlanungstyp maps a document
 * type, position type, quantity and reservation flag to a type, and a negative quantity flips the
 * result through Negate, reported by the out flag. Negate pairs Bestellt with Verfügt, turns
 * Reserviert into Bestellt and swaps Rückgabe with Rücknahme.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

using WaWi.Belege;
using WaWi.Belege.Interfaces;

namespace WaWi.Artikel.Lagerverwaltung.Lagerplanung
{
    public class LagerplanungsTyp : EnumWrapper, System.IFormattable
    {
        // Lagerplanung.Update_Lagervariante_Basisartikel setzt die Art mit AppendFormat in SQL ein: dort gilt die ID
        string System.IFormattable.ToString(string format, System.IFormatProvider formatProvider) => ID.ToString(formatProvider);

        /// <summary>
        /// IDs run 0 to 4 and 6 to 8, with 99 for SPARE; no instance has ID 5.
        /// </summary>
        public static readonly LagerplanungsTyp None = new LagerplanungsTyp(0, Sprachtools.Translate("Keine"));
        public static readonly LagerplanungsTyp Bestellt = new LagerplanungsTyp(1, Sprachtools.Translate("Bestellt"));
        public static readonly LagerplanungsTyp Verfügt = new LagerplanungsTyp(2, Sprachtools.Translate("Verfügt"));
        public static readonly LagerplanungsTyp Reserviert = new LagerplanungsTyp(3, Sprachtools.Translate("Reserviert"));
        public static readonly LagerplanungsTyp Produziert = new LagerplanungsTyp(4, Sprachtools.Translate("In Produktion"));
        public static readonly LagerplanungsTyp Rücknahme = new LagerplanungsTyp(6, Sprachtools.TranslateDom(Domain.Artikel, "Rücknahme"));
        public static readonly LagerplanungsTyp Rückgabe = new LagerplanungsTyp(7, Sprachtools.TranslateDom(Domain.Artikel, "Rückgabe"));
        public static readonly LagerplanungsTyp Verliehen = new LagerplanungsTyp(8, Sprachtools.Translate("Verliehen"));
        public static readonly LagerplanungsTyp SPARE = new LagerplanungsTyp(99, Sprachtools.Translate("SPARE"));

        // Namen, unter denen die Lagerkonsistenzprüfung dieselben Arten anspricht (keine neuen Werte)
        public static readonly LagerplanungsTyp InProduktion = Produziert;
        public static readonly LagerplanungsTyp Verfuegt = Verfügt;
        public static readonly LagerplanungsTyp LeihbestandKunde = Verliehen;
        public static readonly LagerplanungsTyp RetoureKunde = Rücknahme;
        public static readonly LagerplanungsTyp RetoureLieferant = Rückgabe;

        #region Konstruktor

        private LagerplanungsTyp(int id, string bez) : base(id, bez) { }

        #endregion

        #region Methoden

        public static LagerplanungsTyp GetByID(int val)
        {
            return (LagerplanungsTyp)EnumWrapper.GetByID(typeof(LagerplanungsTyp), val);
        }
        public static new LagerplanungsTyp[] GetValues()
        {
            return (LagerplanungsTyp[])EnumWrapper.GetValues(typeof(LagerplanungsTyp));
        }

        #endregion

        #region Statics

        public static LagerplanungsTyp GetPlanungstyp(BelegTyp Belegtyp, IArtikelPosition Pos)
        {
            // A null position gives None without any quantity check.
            if (Pos == null)
                return LagerplanungsTyp.None;
            // The negation flag is discarded by this overload.
            return GetPlanungstyp(Belegtyp, Pos.PositionsTyp, Pos.Menge, Pos.PositionReservieren, out bool b);
        }

        public static LagerplanungsTyp GetPlanungstyp(BelegTyp Belegtyp, PositionsTyp Positionstyp, decimal Menge, bool Reserviert, out bool Negiert)
        {
            Negiert = false;
            LagerplanungsTyp p = LagerplanungsTyp.None;

            // Purchase side: credit notes and production returns give Rückgabe, orders and
            // production orders give Bestellt, or Verfügt for a Beistellung position; any other
            // purchase document stays None.
            if (BelegTypen.IstEinkaufbeleg(Belegtyp))
            {
                if (Belegtyp == BelegTyp.GutschriftEK || Belegtyp == BelegTyp.ProdEKRetoure)
                    p = Rückgabe;
                else if (Belegtyp == BelegTyp.Bestellung || Belegtyp == BelegTyp.FabrikationsauftragEK)
                    p = Positionstyp == PositionsTyp.Beistellung ? LagerplanungsTyp.Verfügt : LagerplanungsTyp.Bestellt;
            }
            else
            {
                // Sales side: a reserved position is Reserviert whatever the document type,
                // checked even before returns. Credit notes and production returns give Rücknahme,
                // orders and production orders give Verfügt, or Bestellt for a Stückliste
                // position.
                if (Reserviert)
                    p = LagerplanungsTyp.Reserviert;
                else if (Belegtyp == BelegTyp.GutschriftVK || Belegtyp == BelegTyp.ProdVKRetoure)
                    p = LagerplanungsTyp.Rücknahme;
                else if (Belegtyp == BelegTyp.Auftrag || Belegtyp == BelegTyp.FabrikationsauftragVK)
                    p = Positionstyp == PositionsTyp.Stückliste ? LagerplanungsTyp.Bestellt : LagerplanungsTyp.Verfügt;
            }

            // None returns before the sign check, so Negiert stays false for it.
            if (p == LagerplanungsTyp.None)
                return p;

            // Example: an order line with quantity -2 is Verfügt, negated to Bestellt, with
            // Negiert true; a reserved line with -2 also ends up Bestellt.
            if (Menge < 0)
            {
                Negiert = true;
                p = p.Negate();
            }
            return p;
        }

        /// <summary>
        /// Applying it twice does not always return the start: Reserviert becomes Bestellt, and
        /// Bestellt then becomes Verfügt. None, Produziert, Verliehen and SPARE come back
        /// unchanged.
        /// </summary>
        public LagerplanungsTyp Negate()
        {
            if (this == Bestellt)
                return Verfügt;
            else if (this == Verfügt || this == Reserviert)
                return Bestellt;
            else if (this == Rückgabe)
                return Rücknahme;
            else if (this == Rücknahme)
                return Rückgabe;

            return this;
        }

        #endregion
    }
}
