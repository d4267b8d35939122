/*
 * Maps a row of krankmeldungsart with a language-aware name and an active flag stored in
 * eOptionen. The static constructor builds the table definition and then a cache from it, and
 * LoadFieldsRaw and GetSaveParameter use the same single-bit layout.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace PersonalModul.PersonalEinrichtung.Urlaubsart
{
    public class Krankmeldungsart : Datensatz
    {
        static Krankmeldungsart()
        {
            Definition = new TableDefinition<Krankmeldungsart>("krankmeldungsart", "KrankmeldungsartID", (id, load) => new Krankmeldungsart(id, load), Sprachtools.Translate("Krankmeldungsart"));
            Cache = new TableCache<Krankmeldungsart>(Definition);
        }

        /// <summary>
        /// Starts empty in the current user's language; loading replaces it with the stored JSON.
        /// </summary>
        private ZJson jsonBezeichnung = new ZJson(User.Current.IsoCode);

        public Krankmeldungsart(): base(null) { }
        public Krankmeldungsart(int ID, bool Load = true) : base(ID, Load, null) { }

        public string Bezeichnung {
            get => jsonBezeichnung.GetString();
            set => jsonBezeichnung.SetString(value);
        }

        public bool IsAktiv { get; set; } = true;

        public static TableDefinition<Krankmeldungsart> Definition { get; } 

        public static TableCache<Krankmeldungsart> Cache { get; }
        
        public override TableDefinition TableDefinition => Definition;

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            jsonBezeichnung = new ZJson(user.IsoCode, rd.GetString("aBezeichnung"));
            //bitiger wert laden
            int Optionen = rd.GetInt32("eOptionen");
            // Bit 0 marks an inactive type, so a stored 0 loads as active and a stored 1 as
            // inactive.
            IsAktiv = !Util.HasFlag(Optionen, 0b0001);
        }

        protected override Parameter[] GetSaveParameter()
        {
            // Writes the inverse of the load: active saves 0 and inactive saves 1, matching
            // LoadFieldsRaw.
            return new Parameter[]
            {
                new Parameter("aBezeichnung", jsonBezeichnung.JSON),
                new Parameter("eOptionen", (IsAktiv ? 0b0000 : 0b0001 )),
            };
        }
    }
}
