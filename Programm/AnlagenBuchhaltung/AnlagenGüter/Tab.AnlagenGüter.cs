/*
 * Defines four value sets as subclasses of EnumWrapper, each a fixed group of static instances
 * that pair an integer value with a label. GetValues and GetByID forward to EnumWrapper with the
 * concrete type and cast the result. The integers are what stored IDs map to; for example,
 * AbZuschreibung.Load turns an AbZuschrArtID of 2 into Sonderabschreibung. Labels pass through
 * Sprachtools.Translate once, when each class's static fields are initialized.
 */
using WindowsControlLibrary.Base;

namespace AnlagenBuchhaltung.AnlagenGüter
{
    /// <summary>
    /// Two entries: Betrag with value 0 and Prozent with value 1.
    /// </summary>
    public class Abschrsatz : EnumWrapper
    {
        public Abschrsatz(int val, string bez) : base(val, bez, null)
        {
        }

        public static Abschrsatz[] GetValues()
        {
            // The array cast succeeds only if EnumWrapper returns an array whose runtime element
            // type is this class.
            return (Abschrsatz[])EnumWrapper.GetValues(typeof(Abschrsatz));
        }

        public static Abschrsatz GetByID(int val)
        {
            // Casts whatever EnumWrapper returns for val to this type.
            return (Abschrsatz)EnumWrapper.GetByID(typeof(Abschrsatz), val);
        }

        public static Abschrsatz Betrag = new Abschrsatz(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Betrag", new object[] { }));
        public static Abschrsatz Prozent = new Abschrsatz(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Prozentsatz", new object[] { }));
    }

    /// <summary>
    /// Six entries valued 0 to 5. Value 2, Sonderabschreibung, is the one that makes
    /// AbZuschreibung.DatumsKorrektur move dates to 31 December.
    /// </summary>
    public class AbZuschreibungsArt : EnumWrapper
    {
        public AbZuschreibungsArt(int val, string bez) : base(val, bez, null)
        {
        }

        public static AbZuschreibungsArt[] GetValues()
        {
            return (AbZuschreibungsArt[])EnumWrapper.GetValues(typeof(AbZuschreibungsArt));
        }

        public static AbZuschreibungsArt GetByID(int val)
        {
            return (AbZuschreibungsArt)EnumWrapper.GetByID(typeof(AbZuschreibungsArt), val);
        }

        public static AbZuschreibungsArt Außerplanmäßig = new AbZuschreibungsArt(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Außerplanmäßige Abschreibung", new object[] { }));
        public static AbZuschreibungsArt Zuschreibung = new AbZuschreibungsArt(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Zuschreibung", new object[] { }));
        /// <summary>
        /// These fields are static but not readonly. DatumsKorrektur compares against whatever
        /// instance this field holds at call time.
        /// </summary>
        public static AbZuschreibungsArt Sonderabschreibung = new AbZuschreibungsArt(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Sonderabschreibung", new object[] { }));
        public static AbZuschreibungsArt Verschrottung = new AbZuschreibungsArt(3, WindowsControlLibrary.Globalization.Sprachtools.Translate("Verschrottung", new object[] { }));
        public static AbZuschreibungsArt Verkauf = new AbZuschreibungsArt(4, WindowsControlLibrary.Globalization.Sprachtools.Translate("Verkauf", new object[] { }));
        public static AbZuschreibungsArt Teilwert = new AbZuschreibungsArt(5, WindowsControlLibrary.Globalization.Sprachtools.Translate("Teilwertabschreibung", new object[] { }));
    }

    public class AbschreibungsMethode : EnumWrapper
    {
        public AbschreibungsMethode(int val, string bez) : base(val, bez, null)
        {
        }

        public static AbschreibungsMethode[] GetValues()
        {
            return (AbschreibungsMethode[])EnumWrapper.GetValues(typeof(AbschreibungsMethode));
        }

        public static AbschreibungsMethode GetByID(int val)
        {
            return (AbschreibungsMethode)EnumWrapper.GetByID(typeof(AbschreibungsMethode), val);
        }

        public static AbschreibungsMethode linear = new AbschreibungsMethode(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Linear", new object[] { }));
        public static AbschreibungsMethode degressiv = new AbschreibungsMethode(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Degressiv", new object[] { }));
        public static AbschreibungsMethode nachLeistung = new AbschreibungsMethode(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Nach Leistung", new object[] { }));
        /// <summary>
        /// The only entry whose label is passed in directly instead of through Translate.
        /// </summary>
        public static AbschreibungsMethode keineAbschreibung = new AbschreibungsMethode(3, "");
        public static AbschreibungsMethode SofortabschreibungGWG = new AbschreibungsMethode(4, WindowsControlLibrary.Globalization.Sprachtools.Translate("Sofortabschreibung GWG", new object[] { }));
        public static AbschreibungsMethode AbschreibungGWGseit2008 = new AbschreibungsMethode(5, WindowsControlLibrary.Globalization.Sprachtools.Translate("Abschreibung GWG-Pool", new object[] { }));
    }

    public class NutzerTyp : EnumWrapper
    {
        public NutzerTyp(int val, string bez) : base(val, bez, null)
        {
        }

        public static NutzerTyp[] GetValues()
        {
            return (NutzerTyp[])EnumWrapper.GetValues(typeof(NutzerTyp));
        }

        public static NutzerTyp GetByID(int val)
        {
            return (NutzerTyp)EnumWrapper.GetByID(typeof(NutzerTyp), val);
        }

        /// <summary>
        /// Unlike the other classes in this file, these fields are readonly, so the instances
        /// cannot be replaced after initialization.
        /// </summary>
        public static readonly NutzerTyp Personal = new NutzerTyp(0, WindowsControlLibrary.Globalization.Sprachtools.Translate("Personal", new object[] { }));
        public static readonly NutzerTyp Fremdpersonal = new NutzerTyp(1, WindowsControlLibrary.Globalization.Sprachtools.Translate("Fremdpersonal", new object[] { }));
        public static readonly NutzerTyp Geschäftspartner = new NutzerTyp(2, WindowsControlLibrary.Globalization.Sprachtools.Translate("Geschäftspartner", new object[] { }));
        public static readonly NutzerTyp Benutzer = new NutzerTyp(3, WindowsControlLibrary.Globalization.Sprachtools.Translate("Benutzer", new object[] { }));
    }
}
