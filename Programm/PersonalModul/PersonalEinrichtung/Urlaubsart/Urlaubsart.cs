/*
 * Maps a row of urlaubsarten with a language-aware name and description plus four flags packed
 * into eOptionen. The static constructor builds the table definition before the cache that depends
 * on it. LoadFieldsRaw and GetSaveParameter share the bit layout, and ValidateBezeichnung counts
 * other rows holding the same name.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace PersonalModul.PersonalEinrichtung.Urlaubsart
{
    public class Urlaubsart : Datensatz
    {
        static Urlaubsart()
        {
            Definition = new TableDefinition<Urlaubsart>("urlaubsarten", "UrlaubsartID", (id, load) => new Urlaubsart(id, load), Sprachtools.Translate("Urlaubart"));
            Cache = new TableCache<Urlaubsart>(Definition);
        }

        /// <summary>
        /// Both start empty in the current user's language and are replaced with the stored JSON on
        /// load.
        /// </summary>
        private ZJson jsonBeschreibung = new ZJson(User.Current.IsoCode);
        private ZJson jsonBezeichnung = new ZJson(User.Current.IsoCode);

        public Urlaubsart() : base(null) { }
        public Urlaubsart(int ID, bool Load = true) : base(ID, Load, null) { }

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

        public bool Abgezogen { get; set; }
        public bool Bezahlt { get; set; }
        public bool IsAktiv { get; set; } = true;
        public bool UrlaubstagGemFixeMinuten { get; set; }

        public static TableDefinition<Urlaubsart> Definition { get; }

        public static TableCache<Urlaubsart> Cache { get; }

        public override TableDefinition TableDefinition => Definition;

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            jsonBezeichnung = new ZJson(user.IsoCode, rd.GetString("aBezeichnung"));
            jsonBeschreibung = new ZJson(user.IsoCode, rd.GetString("aBeschreibung"));
            //bitiger wert laden
            int Optionen = rd.GetInt32("eOptionen");
            // Bit values: 1 is Bezahlt, 2 is Abgezogen, 4 is set when inactive, and 8 is
            // UrlaubstagGemFixeMinuten.
            Bezahlt = Util.HasFlag(Optionen, 0b001);
            Abgezogen = Util.HasFlag(Optionen, 0b0010);
            IsAktiv = !Util.HasFlag(Optionen, 0b0100);
            UrlaubstagGemFixeMinuten = Util.HasFlag(Optionen, 0b1000);
        }

        public bool ValidateBezeichnung(string Bezeichnung)
        {
            // True when no other row's text contains :"name"; the ID condition excludes this row,
            // so keeping its own name passes.
            return Convert.ToInt32(dbConn.getScalar(" SELECT COUNT(*) FROM urlaubsarten WHERE aBezeichnung LIKE '%:\"" + DbTools.Escape(Bezeichnung) + "\"%' AND UrlaubsartID != " + ID)) == 0;
        }

        protected override Parameter[] GetSaveParameter()
        {
            // Example: a paid, deducted, active type using fixed minutes saves 1 + 2 + 0 + 8 = 11,
            // and a paid, inactive one saves 1 + 4 = 5.
            return new Parameter[]
            {
                new Parameter("aBezeichnung", jsonBezeichnung.JSON),
                new Parameter("aBeschreibung", jsonBeschreibung.JSON),
                new Parameter("eOptionen", (Bezahlt ? 0b001 : 0) + (Abgezogen ? 0b0010 : 0) + (IsAktiv ? 0b0000 : 0b0100) + (UrlaubstagGemFixeMinuten ? 0b1000 :0)),
            };
        }
    }
}
