/*
 * Defines the fixed set of category types as instances of EnumWrapper, each with a numeric ID and
 * a display name passed through Sprachtools.Translate. The private constructor means only the
 * static fields below can exist. GetByID and GetValues ask EnumWrapper for the instances
 * registered under typeof(KategorieTyp) and cast the result.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.KategorienControls
{
    public class KategorieTyp : EnumWrapper
    {
        /// <summary>
        /// Names are translated once, during static initialization, and the stored string is not
        /// translated again later; ID 0 is the unknown type.
        /// </summary>
        public static readonly KategorieTyp None = new KategorieTyp(0, Sprachtools.Translate("Unbekannt"));
        public static readonly KategorieTyp Artikel = new KategorieTyp(1, Sprachtools.Translate("Artikelkategorien"));
        public static readonly KategorieTyp Kunden = new KategorieTyp(2, Sprachtools.Translate("Kundenkategorien"));
        public static readonly KategorieTyp Lieferanten = new KategorieTyp(3, Sprachtools.Translate("Lieferantenkategorien"));
        public static readonly KategorieTyp Hersteller = new KategorieTyp(4, Sprachtools.Translate("Herstellerkategorien"));
        public static readonly KategorieTyp Interessenten = new KategorieTyp(5, Sprachtools.Translate("Interessentenkategorien"));
        public static readonly KategorieTyp Events = new KategorieTyp(6, Sprachtools.Translate("Eventkategorien"));
        public static readonly KategorieTyp Formulare = new KategorieTyp(7, Sprachtools.Translate("Formularkategorien"));
        public static readonly KategorieTyp Touren = new KategorieTyp(8, Sprachtools.Translate("Tourkategorien"));
        public static readonly KategorieTyp Personal = new KategorieTyp(9, Sprachtools.Translate("Personalkategorien"));
        public static readonly KategorieTyp Stücklisten = new KategorieTyp(10, Sprachtools.Translate("Stücklistenkategorien"));
        /// <summary>
        /// The IDs are not contiguous: after 0 to 10 they resume at 1987, and 1990, 1994 and 1999
        /// are not used, so an ID cannot be inferred from a field's place in this list.
        /// </summary>
        public static readonly KategorieTyp Fahrzeugnutzung = new KategorieTyp(1988, Sprachtools.Translate("Fahrzeugnutzungskategorien"));
        public static readonly KategorieTyp Arbeitsgänge = new KategorieTyp(1989, Sprachtools.Translate("Arbeitsgangkategorien"));
        public static readonly KategorieTyp Schichten = new KategorieTyp(1991, Sprachtools.Translate("Schichtkategorien"));
        public static readonly KategorieTyp Maschinenpools = new KategorieTyp(1992, Sprachtools.Translate("Maschinenpooltypen"));
        public static readonly KategorieTyp Arbeitskraftpools = new KategorieTyp(1993, Sprachtools.Translate("Arbeitskraftpooltypen"));
        public static readonly KategorieTyp Arbeitskraftgruppen = new KategorieTyp(1995, Sprachtools.Translate("Arbeitskraftgruppentypen"));
        public static readonly KategorieTyp Arbeitskräfte = new KategorieTyp(1996, Sprachtools.Translate("Arbeitskrafttypen"));
        public static readonly KategorieTyp Maschinen = new KategorieTyp(1997, Sprachtools.Translate("Maschinentypen"));
        public static readonly KategorieTyp Werkzeuge = new KategorieTyp(1998, Sprachtools.Translate("Werkzeugtypen"));
        public static readonly KategorieTyp Aufgaben = new KategorieTyp(2000, Sprachtools.Translate("Aufgabenkategorien"));
        /// <summary>
        /// Declared last but holding the lowest of the high IDs, 1987, so declaration order and ID
        /// order differ here.
        /// </summary>
        public static readonly KategorieTyp Eingabemaskendesigner = new KategorieTyp(1987, Sprachtools.Translate("Artikeleingabemaskendesigner"));


        /// <summary>
        /// Private, so callers obtain instances only through the static fields, GetByID or
        /// GetValues.
        /// </summary>
        private KategorieTyp(int id, string name) : base(id, name, null) { }
        /// <summary>
        /// Val is passed unchanged to EnumWrapper.GetByID, and the result is cast to KategorieTyp.
        /// </summary>
        public static KategorieTyp GetByID(int Val) { return (KategorieTyp)EnumWrapper.GetByID(typeof(KategorieTyp), Val); }
        /// <summary>
        /// Casts the array that EnumWrapper returns for this type to KategorieTyp[].
        /// </summary>
        public static KategorieTyp[] GetValues() { return (KategorieTyp[])EnumWrapper.GetValues(typeof(KategorieTyp)); }
    }
}
