using WindowsControlLibrary.Base;

namespace SyneLin
{
    /// <summary>
    /// Named step of a setup script; Key is the text marker of the step, ID and Bezeichnung come
    /// from EnumWrapper.
    /// </summary>
    public class ScriptPart : EnumWrapper
    {
        public string Key { get; }

        private ScriptPart(int ID, string Bezeichnung, string Key) : base(ID, Bezeichnung)
        {
            this.Key = Key;
        }

        /// <summary>
        /// L&auml;sst Admin-Tool die Datenbank erstellen.
        /// </summary>
        public static readonly ScriptPart CreateDatabase = new(1, "Datenbank erstellen", "CREATEDB");

        /// <summary>
        /// L&auml;sst Admin-Tool die Information abrufen, welche DB-Tabellen exportiert werden sollen.
        /// </summary>
        public static readonly ScriptPart DumpStructure = new(2, "Dump-Struktur", "DUMP_STRUCTURE");

        /// <summary>
        /// L&auml;sst Admin-Tool die Informationen abrufen, welche Daten aus den ausgewählten DB-Tabellen kopiert werden sollen.
        /// </summary>
        public static readonly ScriptPart DumpData = new(3, "Dump-Daten", "DUMP_DATA");

        /// <summary>
        /// L&auml;sst Admin-Tool die Berechtigungen vergeben.
        /// </summary>
        public static readonly ScriptPart Grants = new(4, "Berechtigungen", "GRANTS");

        /// <summary>
        /// L&auml;sst Admin-Tool den Mandanteneintrag vornehmen.
        /// </summary>
        public static readonly ScriptPart MandantEntry = new(5, "Mandanteneintrag", "MANDANTENTRY");
    }
}
