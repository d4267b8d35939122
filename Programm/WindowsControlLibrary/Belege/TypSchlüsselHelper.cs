/*
 * Defines two enum-like sets of position types as EnumWrapper subclasses, each exposing fixed
 * static instances that pair a numeric ID with a translated label, plus lookups by ID and over all
 * values. A static helper adds constant comma-separated lists of numbers for use elsewhere.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Belege
{
    public class NeuPositionsTyp : EnumWrapper
    {
        /// <summary>
        /// The constructor is private, so the static fields below are the only instances. Each
        /// label is translated once, when the type is initialized, so a later language change does
        /// not alter it.
        /// </summary>
        private NeuPositionsTyp(Int32 ID, String Bez) : base(ID, Bez) { }

        public static readonly NeuPositionsTyp Artikel = new NeuPositionsTyp(1, Sprachtools.Translate("Artikel"));
        public static readonly NeuPositionsTyp Lieferantenartikel = new NeuPositionsTyp(2, Sprachtools.Translate("Lieferantenartikel"));
        public static readonly NeuPositionsTyp Stückliste = new NeuPositionsTyp(3, Sprachtools.Translate("Stückliste"));
        public static readonly NeuPositionsTyp Text = new NeuPositionsTyp(4, Sprachtools.Translate("Textposition"));
        public static readonly NeuPositionsTyp Beistellung = new NeuPositionsTyp(5, Sprachtools.Translate("Beistellung"));
        public static readonly NeuPositionsTyp Konditionsartikel = new NeuPositionsTyp(6, Sprachtools.Translate("Konditionsartikel"));

        /// <summary>
        /// Passes its own type to the base lookup. The "as" cast yields null rather than throwing
        /// if the result is not a NeuPositionsTyp.
        /// </summary>
        public static NeuPositionsTyp GetByID(Int32 Val)
        {
            return GetByID(typeof(NeuPositionsTyp), Val) as NeuPositionsTyp;
        }

        public static NeuPositionsTyp[] GetValues()
        {
            return GetValues(typeof(NeuPositionsTyp)) as NeuPositionsTyp[];
        }
    }


    /// <summary>
    /// Uses a separate ID range from NeuPositionsTyp: Artikel is 1 there but 10 here, so an ID from
    /// one type cannot be used with the other.
    /// </summary>
    public class PositionsTypen : EnumWrapper
    {
        private PositionsTypen(Int32 ID, String Bez) : base(ID, Bez) { }

        /// <summary>
        /// IDs do not follow declaration order (10, 50, 20, 30, 70, 80, 60, 90), so anything that
        /// sorts or compares by ID sees a different order.
        /// </summary>
        public static readonly PositionsTypen Artikel = new PositionsTypen(10, Sprachtools.Translate("Artikel"));
        public static readonly PositionsTypen Lieferantenartikel = new PositionsTypen(50, Sprachtools.Translate("Lieferantenartikel"));
        public static readonly PositionsTypen Stückliste = new PositionsTypen(20, Sprachtools.Translate("Stückliste"));
        public static readonly PositionsTypen Text = new PositionsTypen(30, Sprachtools.Translate("Textposition"));
        public static readonly PositionsTypen KundenBeistellung = new PositionsTypen(70, Sprachtools.Translate("KundenBeistellung"));
        public static readonly PositionsTypen Lieferantenbeistellung = new PositionsTypen(80, Sprachtools.Translate("Lieferantenbeistellung"));
        public static readonly PositionsTypen Folgeartikel = new PositionsTypen(60, Sprachtools.Translate("Folgeartikel"));
        public static readonly PositionsTypen Gebindeträger = new PositionsTypen(90, Sprachtools.Translate("Gebindeträger"));

        public static  PositionsTypen GetByID(Int32 Val)
        {
            return GetByID(typeof(PositionsTypen), Val) as PositionsTypen;
        }

        public static PositionsTypen[] GetValues()
        {
            return GetValues(typeof(PositionsTypen)) as PositionsTypen[];
        }
    }

    public static class TypSchlüsselHelper
    {
        /// <summary>
        /// Each field is a comma-separated list built once with String.Format, giving "2", "1,2,3",
        /// "1,2" and "1,3".
        /// </summary>
        public static String SRE = String.Format("{0}", 2);
        public static String TSR_SRE_ABR = String.Format("{0},{1},{2}", 1, 2, 3);
        public static String TSR_SRE = String.Format("{0},{1}", 1, 2);
        public static String TSR_ABR = String.Format("{0},{1}", 1, 3);
    }

}
