/*
 * Represents one interruption type stored in table zefUnterbrechungsart. It has translatable name
 * and description texts, an optional event Guid, a sort position, and two switches packed into
 * eOptionen. LoadFieldsRaw and GetSaveParameter must map the same columns and bits. Definition and
 * Cache register the table with the shared Datensatz and TableCache machinery, and
 * ValidateBezeichnung checks that a name is unique across all records.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace PersonalModul.PersonalEinrichtung.Urlaubsart
{
    public class Unterbrechungsart : Datensatz
    {
        /// <summary>Die Unterbrechung ist dienstlich.</summary>
        public bool Dienstlich { get; set; }
        public bool IsAktiv { get; set; } = true;
        public Guid? RalvenorEventGuid { get; set; }
        public short Sortierposition { get; set; }
        /// <summary>
        /// Both texts start empty in the user's language. Loading replaces both objects with ones
        /// built from the stored JSON.
        /// </summary>
        private ZJson jsonBeschreibung = new ZJson(User.Current.IsoCode);
        private ZJson jsonBezeichnung = new ZJson(User.Current.IsoCode);
        public Unterbrechungsart() : base(null) { }
        public Unterbrechungsart(int ID, bool Load = true) : base(ID, Load, null) { }

        public string Bezeichnung { get { return jsonBezeichnung.GetString(); } set { jsonBezeichnung.SetString(value); } }
        /// <summary>Beschreibung der Unterbrechungsart im Stammdatensatz</summary>
        public string Beschreibung { get { return jsonBeschreibung.GetString(); } set { jsonBeschreibung.SetString(value); } }

        /// <summary>
        /// Definition must stay declared before Cache, because static initializers run in textual
        /// order and Cache is built from Definition.
        /// </summary>
        public static TableDefinition<Unterbrechungsart> Definition { get; } = new TableDefinition<Unterbrechungsart>("zefUnterbrechungsart", "ZefUnterbrechungsartID", (id, load) => new Unterbrechungsart(id, load), Translate("Unterbrechungsart"));
        public static TableCache<Unterbrechungsart> Cache { get; } = new TableCache<Unterbrechungsart>(Definition);
        public override TableDefinition TableDefinition => Definition;

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            jsonBezeichnung = new ZJson(user.IsoCode, rd.GetString("aBezeichnung"));
            jsonBeschreibung = new ZJson(user.IsoCode, rd.GetString("aBeschreibung"));
            // A database NULL gives null, which is the default of Guid?. A stored value that does
            // not parse as a Guid also gives null.
            RalvenorEventGuid = !rd.IsDBNull("RalvenorEventGuid") ? Guid.TryParse(rd.GetString("RalvenorEventGuid"), out Guid g) ? g : null : default;
            Sortierposition = rd.GetInt16("Sortierposition");
            var optionen = rd.GetInt32("eOptionen");
            Dienstlich = WindowsControlLibrary.Misc.Util.HasFlag(optionen, 1);
            // Bit 1 is Dienstlich. Bit 2 is stored inverted, so a value of 2 means not dienstlich
            // and inactive.
            IsAktiv = !WindowsControlLibrary.Misc.Util.HasFlag(optionen, 2);
        }

        /// <summary>Prüft, ob die Bezeichnung bereits vorhanden ist.</summary>
        /// <returns>true, wenn die Bezeichnung noch nicht verwendet wird.</returns>
        public bool ValidateBezeichnung(string Bezeichnung)
        {
            // A match on the quoted name following a colon in any language entry of another record
            // makes the name count as taken.
            return Convert.ToInt32(dbConn.getScalar(" SELECT COUNT(*) FROM zefUnterbrechungsart WHERE aBezeichnung LIKE '%:\"" + DbTools.Escape(Bezeichnung) + $"\"%' AND ZefUnterbrechungsartID != " + ID)) == 0;
        }

        protected override Parameter[] GetSaveParameter() =>
                    new Parameter[] {
                      new Parameter ("aBezeichnung", jsonBezeichnung.JSON),
                      new Parameter ("aBeschreibung", jsonBeschreibung.JSON),
                      new Parameter ("eOptionen", (Dienstlich?1:0) | (!IsAktiv?2:0)),
                      new Parameter ("RalvenorEventGuid", RalvenorEventGuid is Guid g ? g.ToString() : (object)null),//Wichtig: Wenn Guid noch nicht initalisiert ist, dann muss es "null" sein und nicht "Guid.Empty", weil bei letzteren auch eine Verknüpfung existiert.
                      new Parameter ("Sortierposition", Sortierposition)
                    };
    }
}
