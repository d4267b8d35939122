using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Strukturen
{
    /// <summary>
    /// Wurzeln der Baumstrukturen in der Tabelle strukturtyp; die ID ist die StrukturTypID der Wurzel
    /// (Spalte root der Knoten). Die Nummern liegen im Bereich der Kategorietypen (KategorieTyp), zu denen
    /// die Strukturen neben den Kategorien angeboten werden.
    /// </summary>
    public class StrukturTyp : EnumWrapper
    {
        public static readonly StrukturTyp NutzungsKategorien = new StrukturTyp(1988, Sprachtools.Translate("Fahrzeugnutzungsstruktur"));
        public static readonly StrukturTyp ArbeitsgangKategorien = new StrukturTyp(1989, Sprachtools.Translate("Arbeitsgangstruktur"));
        public static readonly StrukturTyp Material = new StrukturTyp(1990, Sprachtools.Translate("Materialstruktur"));
        public static readonly StrukturTyp SchichtKategorien = new StrukturTyp(1991, Sprachtools.Translate("Schichtstruktur"));
        public static readonly StrukturTyp PPSStückliste = new StrukturTyp(1994, Sprachtools.Translate("Stücklistenstruktur"));

        private StrukturTyp(int id, string name) : base(id, name) { }

        public static StrukturTyp GetByID(int Val) { return (StrukturTyp)EnumWrapper.GetByID(typeof(StrukturTyp), Val); }

        public static StrukturTyp[] GetValues() { return (StrukturTyp[])EnumWrapper.GetValues(typeof(StrukturTyp)); }
    }
}
