using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Technologien.Logging
{
    /// <summary>
    /// An enum-like type with eleven fixed instances, IDs 1 to 11, each with a translated display
    /// name. Because the constructor is private, only these static instances exist. GetByID and
    /// GetValues pass the lookups to EnumWrapper.
    /// </summary>
    public class HistoryTables : EnumWrapper
    {
        public static readonly HistoryTables Technologie = new HistoryTables(1, Sprachtools.Translate("Technologie"));
        public static readonly HistoryTables Arbeitsgang = new HistoryTables(2, Sprachtools.Translate("Arbeitsgang"));
        public static readonly HistoryTables Fertigungsauftrag = new HistoryTables(3, Sprachtools.Translate("Fertigungsauftrag"));
        public static readonly HistoryTables Produktionsliste = new HistoryTables(4, Sprachtools.Translate("Produktionsliste"));
        public static readonly HistoryTables Maschine = new HistoryTables(5, Sprachtools.Translate("Maschine"));
        public static readonly HistoryTables MaschinenPool = new HistoryTables(6, Sprachtools.Translate("MaschinenPool"));
        public static readonly HistoryTables Werkzeug = new HistoryTables(7, Sprachtools.Translate("Werkzeug"));
        public static readonly HistoryTables Arbeitskraft = new HistoryTables(8, Sprachtools.Translate("Arbeitskraft"));
        public static readonly HistoryTables ArbeitskraftPool = new HistoryTables(9, Sprachtools.Translate("ArbeitskraftPool"));
        public static readonly HistoryTables ArbeitskraftGruppe = new HistoryTables(10, Sprachtools.Translate("Arbeitskraftgruppe"));
        public static readonly HistoryTables Werkbereich = new HistoryTables(11, Sprachtools.Translate("Werkbereich"));

        private HistoryTables(int id, string bez)
            : base(id, bez)
        {
        }

        /// <summary>
        /// Casts the result of EnumWrapper.GetByID to HistoryTables.
        /// </summary>
        public static HistoryTables GetByID(int val)
        {
            return (HistoryTables)EnumWrapper.GetByID(typeof(HistoryTables), val);
        }

        public static HistoryTables[] GetValues()
        {
            return (HistoryTables[])EnumWrapper.GetValues(typeof(HistoryTables));
        }

        /// <summary>
        /// Maps a display name back to its ID by comparing it with each translated Bezeichnung in
        /// turn. The string must be in the current UI language and match exactly, including case.
        /// Unknown text returns 0, which is not one of the instances' IDs. If two translations were
        /// the same, the earlier entry would win; for example, "Maschine" returns 5 when that is
        /// its translated name.
        /// </summary>
        public static int GetID(string val)
        {
            if (val == Technologie.Bezeichnung) return Technologie.ID ;
            if ( val== Arbeitsgang.Bezeichnung) return Arbeitsgang.ID;
            if (val== Fertigungsauftrag.Bezeichnung) return Fertigungsauftrag.ID;
            if (val == Produktionsliste.Bezeichnung) return Produktionsliste.ID ;
            if (val== Maschine.Bezeichnung) return Maschine.ID;
            if (val == MaschinenPool.Bezeichnung) return MaschinenPool.ID;
            if (val== Werkzeug.Bezeichnung) return Werkzeug.ID;
            if (val == Arbeitskraft.Bezeichnung) return Arbeitskraft.ID;
            if (val == ArbeitskraftPool.Bezeichnung) return ArbeitskraftPool.ID;
            if (val == ArbeitskraftGruppe.Bezeichnung) return ArbeitskraftGruppe.ID;
            if (val == Werkbereich.Bezeichnung) return Werkbereich.ID;
            return 0;
        }
    }
}
