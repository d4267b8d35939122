/*
 * Maps a row of zefUnterbrechungsart with a language-aware name and description, a Dienstlich
 * flag, an active flag, an optional Ralvenor event Guid and a sort position. The static
 * constructor creates the table definition first and then the cache built from it. LoadFieldsRaw
 * and GetSaveParameter keep the eOptionen bit layout in step, and ValidateBezeichnung checks a
 * name against the other rows.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace PersonalModul.PersonalEinrichtung.Urlaubsart
{
    public class Unterbrechungsart : Datensatz
    {
        static Unterbrechungsart()
        {
            // Definition must exist before the cache is built from it, which is why it is assigned
            // first.
            Definition = new TableDefinition<Unterbrechungsart>("zefUnterbrechungsart", "ZefUnterbrechungsartID", (id, load) => new Unterbrechungsart(id, load), Sprachtools.Translate("Unterbrechungsart"));
            Cache = new TableCache<Unterbrechungsart>(Definition);
        }

        /// <summary>
        /// Both start empty with the current user's language code; LoadFieldsRaw replaces them with
        /// the stored JSON.
        /// </summary>
        private ZJson jsonBeschreibung = new ZJson(User.Current.IsoCode);
        private ZJson jsonBezeichnung = new ZJson(User.Current.IsoCode);

        public Unterbrechungsart() : base(null) { }
        public Unterbrechungsart(int ID, bool Load = true) : base(ID, Load, null) { }

        public string Bezeichnung
        {
            get => jsonBezeichnung.GetString();
            set => jsonBezeichnung.SetString(value);
        }

        public string Beschreibung
        {
            get => jsonBeschreibung.GetString();
            set => jsonBeschreibung.SetString(value);
        }
        public bool Dienstlich { get; set; }
        public bool IsAktiv { get; set; } = true;
        public Guid? RalvenorEventGuid { get; set; }

        /// <summary>
        /// Wird zum sortieren in der Oberfläche genutz
        /// </summary>
        public Int16 Sortierposition { get; set; }

        public static TableDefinition<Unterbrechungsart> Definition { get; }

        public static TableCache<Unterbrechungsart> Cache { get; }

        public override TableDefinition TableDefinition => Definition;

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            jsonBezeichnung = new ZJson(user.IsoCode, rd.GetString("aBezeichnung"));
            jsonBeschreibung = new ZJson(user.IsoCode, rd.GetString("aBeschreibung"));
            // A null or unparseable Guid string loads as null.
            RalvenorEventGuid = rd.IsDBNull("RalvenorEventGuid") ? null : Guid.TryParse(rd.GetString("RalvenorEventGuid"), out Guid guid) ? (Guid?)guid : (Guid?)null;
            Sortierposition = rd.GetInt16("Sortierposition");
            //bitiger wert laden
            int Optionen = rd.GetInt32("eOptionen");
            // Bit 0 (value 1) means Dienstlich; bit 1 (value 2) is set for inactive rows, so a
            // clear bit means active.
            Dienstlich = WindowsControlLibrary.Misc.Util.HasFlag(Optionen, 0b001);

            IsAktiv = !WindowsControlLibrary.Misc.Util.HasFlag(Optionen, 0b0010);
        }

        public bool ValidateBezeichnung(string Bezeichnung)
        {
            // Counts other rows whose stored text contains :"name" anywhere, leaving out this
            // row's own ID, and returns true when none match. The name goes through DbTools.Escape
            // before it is placed in the LIKE pattern.
            return Convert.ToInt32(dbConn.getScalar(" SELECT COUNT(*) FROM zefUnterbrechungsart WHERE aBezeichnung LIKE '%:\"" + DbTools.Escape(Bezeichnung) + "\"%' AND ZefUnterbrechungsartID != " + ID)) == 0;
        }

        protected override Parameter[] GetSaveParameter()
        {
            // Example: a Dienstlich, inactive type saves eOptionen 1 + 2 = 3, and an active,
            // non-Dienstlich one saves 0.
            return new Parameter[]
            {
                new Parameter("aBezeichnung", jsonBezeichnung.JSON),
                new Parameter("aBeschreibung", jsonBeschreibung.JSON),
                new Parameter("eOptionen", (Dienstlich ? 0b001 : 0) + (IsAktiv ? 0b0000 : 0b0010)),
                new Parameter("RalvenorEventGuid", RalvenorEventGuid?.ToString()),
                new Parameter("Sortierposition", Sortierposition),
            };
        }
    }
}
