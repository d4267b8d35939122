/*
 * Maps pay types from the Lohnarten table; the eight fixed rows are exposed as static instances by
 * ID, alongside a shared cache. The constructors are private, so instances come only from the
 * static constructor or the table definition's factory. On load, the display name is extracted
 * from the stored raw text for user.IsoCode. On save, the raw text is written back unless the name
 * was edited.
 */
using System;
using Daten.Mgmt.Personal._Enumerationen;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;

namespace Daten.Mgmt.Personal
{
    public sealed class Lohnart : Datensatz
    {
        #region Statische Lohnarten

        public static TableDefinition<Lohnart> Definition { get; }
        public static readonly Lohnart StundenIst;
        public static readonly Lohnart StundenIstMinijob;
        public static readonly Lohnart BezahlterFeiertag;
        public static readonly Lohnart AlternativeLohnsätze;
        public static readonly Lohnart Urlaubsentgeld;
        public static readonly Lohnart EntgeltBeiKrankheit;
        public static readonly Lohnart Kurzarbeit;
        public static readonly Lohnart Urlaubstage;

        public static TableCache<Lohnart> Cache { get; }

        /// <summary>
        /// Definition is assigned first because the fixed instances below are created with the
        /// default Load = true and their TableDefinition returns Definition; Cache is built last
        /// from that same definition.
        /// </summary>
        static Lohnart()
        {
            Definition = new TableDefinition<Lohnart>("Lohnarten", "LohnartID", (int id, bool load) => new Lohnart(id, load), "Lohnart".Translate());
            StundenIst = new Lohnart(1);
            StundenIstMinijob = new Lohnart(2);
            BezahlterFeiertag = new Lohnart(3);
            AlternativeLohnsätze = new Lohnart(4);
            Urlaubsentgeld = new Lohnart(5);
            EntgeltBeiKrankheit = new Lohnart(6);
            Kurzarbeit = new Lohnart(7);
            Urlaubstage = new Lohnart(8);
            Cache = new TableCache<Lohnart>(Definition);
        }

        /// <summary>
        /// Maps the fixed IDs to the input kinds they allow: 3 and 8 allow only Tage, 1, 2 and 4 to
        /// 7 only Stunden, and any other ID gets an empty array, so Betrag is never offered. Each
        /// access builds a new array.
        /// </summary>
        public int[] ListVerfügbareEingabeArten
        {
            get
            {
                switch (ID)
                {
                    case 1: //StundenIst
                        return new[] {LohnartEingabeArt.Stunden.ID};
                    case 2: //StundenIstMinijob
                        return new[] { LohnartEingabeArt.Stunden.ID };
                    case 3: //BezahlterFeiertag
                        return new[] { LohnartEingabeArt.Tage.ID };
                    case 4: //AlternativeLohnsätze
                        return new[] { LohnartEingabeArt.Stunden.ID };
                    case 5: //Urlaubsentgeld
                        return new[] { LohnartEingabeArt.Stunden.ID };
                    case 6: //EntgeltBeiKrankheit
                        return new[] { LohnartEingabeArt.Stunden.ID };
                    case 7: //Kurzarbeit
                        return new[] { LohnartEingabeArt.Stunden.ID };
                    case 8: //Urlaubstage
                        return new[] { LohnartEingabeArt.Tage.ID };
                    default:
                        return Array.Empty<int>();
                }
            }
        }

        #endregion

        #region Datenbankfelder

        public int Id { get; }
        public string BezIntern { get; set; }
        public int Nummer { get; set; }
        public string Bezeichnung { get; set; }
        public LohnartEingabeArt EingabeArt { get; set; }
        public bool Aktiv { get; set; }

        /// <summary>
        /// These hold the stored raw aBezeichnung and the name extracted from it, so
        /// GetSaveParameter can tell whether Bezeichnung was edited after loading.
        /// </summary>
        private string? _bezeichnungRaw;
        private string? _bezeichnungGeladen;

        #endregion

        #region Konstruktoren

        private Lohnart() : base(null!)
        {
        }

        private Lohnart(int ID, bool Load = true) : base(ID, Load, null!)
        {
        }

        #endregion

        #region Definition

        public override TableDefinition TableDefinition => Definition;

        #endregion

        #region Save

        protected override Parameter[] GetSaveParameter()
        {
            // If Bezeichnung still equals the loaded name, the raw value is saved unchanged; if it
            // was edited, or the record was never loaded, the plain text is saved in its place.
            // BezIntern is read but is not among the save parameters.
            return new[]{
                new Parameter("Nummer", Nummer),
                new Parameter("aBezeichnung", _bezeichnungRaw != null && Bezeichnung == _bezeichnungGeladen ? _bezeichnungRaw : Bezeichnung),
                new Parameter("eTyp", EingabeArt),
                new Parameter("bAktiv", Aktiv)
            };
        }

        #endregion

        #region Laden

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            BezIntern = rd.GetString("aBezeichnungIntern");
            Nummer = rd.GetInt32("nummer");
            _bezeichnungRaw = rd.GetString("aBezeichnung");
            Bezeichnung = new ZJson(user.IsoCode, _bezeichnungRaw).GetString();
            _bezeichnungGeladen = Bezeichnung;
            EingabeArt = EnumWrapper.GetByID<LohnartEingabeArt>(rd.GetInt32("eTyp"));
            Aktiv = rd.GetBoolean("bAktiv");
        }

        #endregion
    }
}
