/*
 * Defines two fixed value sets for SQL scripts as EnumWrapper subclasses with private
 * constructors. SkriptTeil names the parts a script can contain, with IDs 1 to 5 and a key.
 * ScriptType names the script kinds, with IDs 0 to 2, a key and a file extension. Unlike
 * ServiceStatus, the labels are passed as literal German text without Sprachtools.Translate.
 */
using WindowsControlLibrary.Base;

namespace SyneLin
{
	public class SkriptTeil : EnumWrapper
	{
        public string Key { get; }

        private SkriptTeil(int ID, string Bezeichung, string Key) : base(ID, Bezeichung)
        {
            this.Key = Key;
        }

		public static readonly SkriptTeil CreateDatabase = new SkriptTeil(1, "Datenbank erstellen", "CREATEDB");
		public static readonly SkriptTeil DumpStruktur = new SkriptTeil(2, "Dump-Struktur", "DUMP_STRUCTURE") ;
		public static readonly SkriptTeil DumpDaten = new SkriptTeil(3, "Dump-Daten", "DUMP_DATA");
		public static readonly SkriptTeil Grants = new SkriptTeil(4, "Berechtigungen", "GRANTS");
		public static readonly SkriptTeil MandantenEintrag = new SkriptTeil(5, "Mandanteneintrag", "MANDANTENEINTRAG");
	}

    public class ScriptType : EnumWrapper
    {
        public string Dateiendung { get; }
        public string Key { get; }

        private ScriptType(int ID, string Bezeichung, string Key, string Dateiendung) : base(ID, Bezeichung)
        {
            this.Dateiendung = Dateiendung;
            this.Key = Key;
        }

        /// <summary>
        /// Every extension is a double extension ending in ".sql". The kinds differ only in the
        /// middle part: .bck, .exp or .dump.
        /// </summary>
        public static readonly ScriptType Backup = new ScriptType(0, "Sicherung", "BACKUP", ".bck.sql");
        public static readonly ScriptType Export = new ScriptType(1, "Export", "EXPORT", ".exp.sql");
        public static readonly ScriptType Dump = new ScriptType(2, "Dump", "DUMP", ".dump.sql");
    }

}
