/*
 * Represents one absence type stored in table fehlzeitarten. Its name and description are
 * translatable ZJson objects, it has a FehlzeitartTyp, and its three switches are packed into the
 * eOptionen bit field. LoadFieldsRaw and GetSaveParameter are the two ends of the same column
 * mapping, so a bit or column changed in one must be changed in the other. Definition and Cache
 * make the table known to the shared Datensatz and TableCache machinery.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace PersonalModul.PersonalEinrichtung.Fehlzeitart
{
    public class Fehlzeitart : Datensatz
    {
        public FehlzeitartTyp Typ { get; set; } = FehlzeitartTyp.Entschuldigt;
        public bool IsAktiv { get; set; }=true;
        /// <summary>
        /// Both texts start empty in the current user's language. LoadFieldsRaw replaces them with
        /// objects built from the stored JSON.
        /// </summary>
        private ZJson jsonBeschreibung = new ZJson(User.Current.IsoCode);
        private ZJson jsonBezeichnung = new ZJson(User.Current.IsoCode);
        public Fehlzeitart() : base(null) { }
        public Fehlzeitart(int ID, bool Load = true) : base(ID, Load, null) { }

        /// <summary>Beschreibung der Fehlzeitart im STammdatensatz</summary>
        public string Beschreibung { get { return jsonBeschreibung.ToString(); } set { jsonBeschreibung.SetString(value); } }
        /// <summary>Bezeichnung der Fehlzeitart im Stammdatensatz</summary>
        public string Bezeichnung { get { return jsonBezeichnung.ToString(); } set { jsonBezeichnung.SetString(value); } }
        /// <summary>Alle Fehlzeiten dieser Art werden bezahlt.</summary>
        public bool Bezahlt { get; set; }
        /// <summary>Durch diese "Fehlzeit" entsteht Kurzarbeit.</summary>
        public bool Kurzarbeit { get; set; }

        /// <summary>
        /// Definition must stay declared before Cache. Static initializers run in textual order,
        /// and Cache reads Definition when it is built. The lambda lets the definition create
        /// instances by ID, with or without loading.
        /// </summary>
        public static TableDefinition<Fehlzeitart> Definition { get; } = new TableDefinition<Fehlzeitart>("fehlzeitarten", "FehlzeitartID", (id, load) => new Fehlzeitart(id, load), Translate("Fehlzeitart"));
        public static TableCache<Fehlzeitart> Cache { get; } = new TableCache<Fehlzeitart>(Definition);
        public override TableDefinition TableDefinition => Definition;

        /// <summary>Prüft, ob die Bezeichnung bereits vorhanden ist.</summary>
        /// <returns>true, wenn die Bezeichnung noch nicht verwendet wird.</returns>
        public bool ValidateBezeichnung(string Bezeichnung)
        {
            // The LIKE pattern looks for the escaped name as a quoted JSON value following a
            // colon, so a match in any language entry counts. The record's own ID is excluded so
            // that re-saving an unchanged name does not report a clash.
            return Convert.ToInt32(dbConn.getScalar(" SELECT COUNT(*) FROM fehlzeitarten WHERE aBezeichnung LIKE '%:\"" + DbTools.Escape(Bezeichnung) + $"\"%' AND FehlzeitartID != " + ID)) == 0;
        }

        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[] {
                      new Parameter ("aBezeichnung", jsonBezeichnung.JSON),
                      new Parameter ("aBeschreibung", jsonBeschreibung.JSON),
                      new Parameter("eTyp", Typ),
                      new Parameter ("eOptionen", (Bezahlt?1:0) | (!IsAktiv?2:0) | (Kurzarbeit?4:0))
                };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            jsonBezeichnung = new ZJson(user.IsoCode, rd.GetString("aBezeichnung"));
            jsonBeschreibung = new ZJson(user.IsoCode, rd.GetString("aBeschreibung"));
            Typ = EnumWrapper.GetByID<FehlzeitartTyp>(rd.GetInt32("eTyp"));
            var optionen = rd.GetInt32("eOptionen");
            // Reverses GetSaveParameter's packing. Bit 2 is inverted, so a stored 3 yields Bezahlt
            // true, IsAktiv false and Kurzarbeit false.
            Bezahlt = WindowsControlLibrary.Misc.Util.HasFlag(optionen, 1);
            IsAktiv = !WindowsControlLibrary.Misc.Util.HasFlag(optionen, 2);
            Kurzarbeit = WindowsControlLibrary.Misc.Util.HasFlag(optionen, 4);
        }
    }
}
