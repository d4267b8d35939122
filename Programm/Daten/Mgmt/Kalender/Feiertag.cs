/*
 * Models a holiday record from the feiertage table and works out its calendar date for a given
 * year. GetDatum takes a base date (a fixed day, another holiday, Easter Sunday or the Buß- und
 * Bettag helper), adds BezugTage, and may then shift the result by a FeiertagStrategie. Any result
 * that falls outside the requested year becomes null. GetDatum does not consult IsGültig, so a
 * caller has to check validity for a year separately. Both enum-like classes are persisted through
 * their numeric IDs, and two booleans are packed into one eOptionen bit field.
 */
using System;
using System.Collections.Generic;
using Mgmt.Kalender;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace Daten.Mgmt.Kalender
{
    public class Feiertag : Datensatz
    {
        #region Felder

        /// <summary>
        /// These defaults only matter for records created in code, because LoadFieldsRaw overwrites
        /// all four from the row.
        /// </summary>
        public FeiertagBezug Bezug { get; set; } = FeiertagBezug.Ostersonntag;
        public FeiertagStrategie Strategie { get; set; } = FeiertagStrategie.Keine;
        public bool IsBenutzerdefiniert { get; set; } = true;
        /// <summary>
        /// A new record starts valid from the current year, and JahrGültigBis stays null, so it has
        /// no upper bound.
        /// </summary>
        public int? JahrGültigVon { get; set; } = DateTime.Now.Year;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Creates an unsaved record for a Bundesland, which may be null; BundeslandID has a
        /// private setter, so only this constructor and LoadFieldsRaw set it.
        /// </summary>
        public Feiertag(int? BundeslandID) : base(null)
        {
            this.BundeslandID = BundeslandID;
        }

        public Feiertag(int ID, bool Load = true) : base(ID, Load, null)
        {
        }

        #endregion

        #region DB-Felder

        public string Bezeichnung { get; set; }
        public DateTime BezugFestesDatum { get; set; }
        public int BezugTage { get; set; }
        public int? BezugAndererFeiertagID { get; set; }
        public bool IsGesperrt { get; set; }
        public int? JahrGültigBis { get; set; }

        public int? BundeslandID { get; private set; }

        #endregion

        #region Datenbank

        /// <summary>
        /// Maps the class to table feiertage with key FeiertagID; the lambda lets the generic
        /// loader build instances by ID, which Load below relies on.
        /// </summary>
        public static TableDefinition<Feiertag> Definition = new TableDefinition<Feiertag>("feiertage", "FeiertagID", (int id, bool load) => new Feiertag(id, load), "Feiertag".Translate());

        public override TableDefinition TableDefinition => Definition;

        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            Bezeichnung = RD.GetString("aBezeichnung");
            Bezug = EnumWrapper.GetByID<FeiertagBezug>(RD.GetInt32("eBezug"));
            Strategie = EnumWrapper.GetByID<FeiertagStrategie>(RD.GetInt32("eStrategie"));
            BezugFestesDatum = RD.GetDateTime("dateBezug");
            BezugTage = RD.GetInt32("BezugTage");
            BezugAndererFeiertagID = RD.GetNullableInt("BezugFeiertagID");
            JahrGültigVon = RD.GetNullableInt("JahrGueltigVon");
            JahrGültigBis = RD.GetNullableInt("JahrGueltigBis");
            BundeslandID = RD.GetNullableInt("BundeslandID");
            // eOptionen is a bit field: bit 1 is IsBenutzerdefiniert and bit 2 is IsGesperrt, so a
            // stored 3 sets both and 0 clears both.
            int Optionen = RD.GetInt32("eOptionen");
            IsBenutzerdefiniert = Util.HasFlag(Optionen, 1);
            IsGesperrt = Util.HasFlag(Optionen, 2);
        }

        protected override Parameter[] GetSaveParameter()
        {
            // Column names must match the ones read in LoadFieldsRaw, and the options are packed
            // back into the same bits, e.g. user-defined and locked gives 1 | 2 = 3.
            return new Parameter[]{
                new("aBezeichnung", Bezeichnung),
                new("eBezug", Bezug),
                new("eStrategie", Strategie),
                new("dateBezug", BezugFestesDatum),
                new("BezugTage", BezugTage),
                new("BezugFeiertagID", BezugAndererFeiertagID),
                new("JahrGueltigVon", JahrGültigVon),
                new("JahrGueltigBis", JahrGültigBis),
                new("BundeslandID", BundeslandID),
                new("eOptionen",(IsBenutzerdefiniert ? 1 : 0) | (IsGesperrt ? 2 : 0))
            };
        }

        #endregion

        #region tostring

        public override string ToString()
            => Bezeichnung;

        #endregion

        #region methoden

        /// <summary>
        /// Locked holidays are never valid; otherwise the year must lie in the inclusive range
        /// JahrGültigVon to JahrGültigBis, so a year equal to either bound still passes, and a null
        /// bound leaves that side open.
        /// </summary>
        public bool IsGültig(int Jahr)
        {
            if (IsGesperrt)
                return false;
            if (JahrGültigVon.HasValue && Jahr < JahrGültigVon.Value)
                return false;
            if (JahrGültigBis.HasValue && Jahr > JahrGültigBis.Value)
                return false;
            return true;
        }

        /// <summary>
        /// Builds the base date, applies the strategy, then discards results outside Jahr; an
        /// unknown Bezug or Strategie throws instead of returning null.
        /// </summary>
        public DateTime? GetDatum(int Jahr)
        {
            DateTime? r;

            if (Bezug == FeiertagBezug.FesterTag)
            {
                // A fixed day that does not exist in Jahr, such as 29 February in a non-leap year,
                // makes the DateTime constructor throw, and the catch turns that into null.
                try
                {
                    r = new DateTime(Jahr, BezugFestesDatum.Month, BezugFestesDatum.Day);
                }
                catch
                {
                    r = null;
                }
            }
            else if (Bezug == FeiertagBezug.AndererFeiertag)
            {
                if (!BezugAndererFeiertagID.HasValue)
                {
                    r = null;
                }
                else
                {
                    // The referenced holiday is looked up in the same Bundesland. If it is itself
                    // a reference, the result is null, so chains are followed one level and the
                    // recursion goes at most one call deep. Its own strategy and year check apply
                    // before BezugTage is added, and its IsGültig is not consulted; for example, a
                    // base falling on Monday with BezugTage 3 gives Thursday.
                    Feiertag F = FeiertagTools.GetFeiertag(BezugAndererFeiertagID.Value, BundeslandID);
                    if (F.Bezug == FeiertagBezug.AndererFeiertag)
                    {
                        r = null;
                    }
                    else
                    {
                        DateTime? k = F.GetDatum(Jahr);
                        r = k == null ? null : k.Value.AddDays(BezugTage);
                    }
                }
            }
            else if (Bezug == FeiertagBezug.Ostersonntag)
            {
                // BezugTage is an offset in days from Easter Sunday, and negative values count
                // backwards, e.g. -2 gives the Friday before.
                r = FeiertagTools.GetOstersonntag(Jahr).AddDays(BezugTage);
            }
            else if (Bezug == FeiertagBezug.BussBettag)
            {
                // The same offset rule applies here, relative to the date
                // FeiertagTools.GetBussBettag returns for Jahr.
                r = FeiertagTools.GetBussBettag(Jahr).AddDays(BezugTage);
            }
            else
            {
                throw new Exception($"Invalider FeiertagBezug {Bezug}.");
            }

            // Strategies act on the date after the offset has been added; a null date passes
            // through the null-conditional calls and stays null.
            if (Strategie != FeiertagStrategie.Keine)
            {
                if (Strategie == FeiertagStrategie.NächsterWerktag)
                {
                    // Only dates that IsWochenende flags are moved; weekdays are left as they are.
                    if (r != null && r.Value.DayOfWeek.IsWochenende())
                        r = r.Value.NächsterWochentag(DayOfWeek.Monday);
                }
                else if (Strategie == FeiertagStrategie.VorherigerWerktag)
                {
                    if (r != null && r.Value.DayOfWeek.IsWochenende())
                        r = r.Value.VorherigerWochentag(DayOfWeek.Friday);
                }
                else if (Strategie == FeiertagStrategie.NächsterMonntagWennNichtSonntag)
                {
                    // A non-Sunday date is moved with NächsterWochentag(Monday), while a Sunday
                    // stays where it is; for the null branch r?. simply keeps null.
                    if (r == null || r.Value.DayOfWeek != DayOfWeek.Sunday)
                        r = r?.NächsterWochentag(DayOfWeek.Monday);
                }
                else if (Strategie == FeiertagStrategie.NächsterMontag)
                {
                    // This and the following weekday strategies move every date, with no
                    // condition, passing the target weekday.
                    r = r?.NächsterWochentag(DayOfWeek.Monday);
                }
                else if (Strategie == FeiertagStrategie.NächsterDienstag)
                {
                    r = r?.NächsterWochentag(DayOfWeek.Tuesday);
                }
                else if (Strategie == FeiertagStrategie.NächsterMittwoch)
                {
                    r = r?.NächsterWochentag(DayOfWeek.Wednesday);
                }
                else if (Strategie == FeiertagStrategie.NächsterDonnerstag)
                {
                    r = r?.NächsterWochentag(DayOfWeek.Thursday);
                }
                else if (Strategie == FeiertagStrategie.NächsterFreitag)
                {
                    r = r?.NächsterWochentag(DayOfWeek.Friday);
                }
                else if (Strategie == FeiertagStrategie.NächsterSamstag)
                {
                    r = r?.NächsterWochentag(DayOfWeek.Saturday);
                }
                else if (Strategie == FeiertagStrategie.NächsterSonntag)
                {
                    r = r?.NächsterWochentag(DayOfWeek.Sunday);
                }
                else
                {
                    throw new Exception($"Invalide FeiertagStrategie {Strategie}.");
                }
            }

            // An offset or shift can push the date into another year, e.g. BezugTage carrying a
            // late-December base past year end; such results become null, so every date returned
            // lies in Jahr.
            return r == null || r.Value.Year != Jahr ? null : r;
        }

        /// <summary>
        /// The filter is built by interpolating the integer, so only rows with exactly this
        /// BundeslandID match; rows with a NULL BundeslandID are left out, because NULL never
        /// equals a value in SQL.
        /// </summary>
        public static List<Feiertag> Load(int BundeslandID)
        {
            return Definition.Load($"WHERE BundeslandID={BundeslandID}");
        }

        #endregion
    }

    /// <summary>
    /// Gives the kind of base date GetDatum starts from; IDs 0 to 3 are stored in eBezug.
    /// </summary>
    public class FeiertagBezug : EnumWrapper
    {
        private FeiertagBezug(int id, string bez) : base(id, bez) { }

        public static FeiertagBezug FesterTag = new FeiertagBezug(0, "Fester Tag".Translate());
        public static FeiertagBezug AndererFeiertag = new FeiertagBezug(1, "Anderer Feiertag".Translate());
        public static FeiertagBezug Ostersonntag = new FeiertagBezug(2, "Ostersonntag".Translate());
        public static FeiertagBezug BussBettag = new FeiertagBezug(3, "Buß- und Bettag".Translate());

        /// <summary>
        /// True for every base except a fixed day, that is, whenever the date is computed relative
        /// to something else.
        /// </summary>
        public bool Basierend => this != FesterTag;
    }

    /// <summary>
    /// Gives the shift rule GetDatum applies, stored by ID in eStrategie; Keine uses -1, which
    /// keeps it apart from the weekday IDs.
    /// </summary>
    public class FeiertagStrategie : EnumWrapper
    {
        private FeiertagStrategie(int id, string bez) : base(id, bez) { }

        public static FeiertagStrategie Keine = new FeiertagStrategie(-1, "Jeder".Translate());

        /// <summary>
        /// IDs 0 to 6 run from Sunday to Saturday, the same order as System.DayOfWeek, although
        /// GetDatum matches strategies by instance and not by number.
        /// </summary>
        public static FeiertagStrategie NächsterSonntag = new FeiertagStrategie(0, "Nächster {0}".Translate(Wochentag.Sonntag.Bezeichnung));
        public static FeiertagStrategie NächsterMontag = new FeiertagStrategie(1, "Nächster {0}".Translate(Wochentag.Montag.Bezeichnung));
        public static FeiertagStrategie NächsterDienstag = new FeiertagStrategie(2, "Nächster {0}".Translate(Wochentag.Dienstag.Bezeichnung));
        public static FeiertagStrategie NächsterMittwoch = new FeiertagStrategie(3, "Nächster {0}".Translate(Wochentag.Mittwoch.Bezeichnung));
        public static FeiertagStrategie NächsterDonnerstag = new FeiertagStrategie(4, "Nächster {0}".Translate(Wochentag.Donnerstag.Bezeichnung));
        public static FeiertagStrategie NächsterFreitag = new FeiertagStrategie(5, "Nächster {0}".Translate(Wochentag.Freitag.Bezeichnung));
        public static FeiertagStrategie NächsterSamstag = new FeiertagStrategie(6, "Nächster {0}".Translate(Wochentag.Samstag.Bezeichnung));
        public static FeiertagStrategie NächsterMonntagWennNichtSonntag = new FeiertagStrategie(7, "Nächster Montag wenn nicht Sonntag".Translate());
        public static FeiertagStrategie NächsterWerktag = new FeiertagStrategie(8, "Nächster Mo-Fr".Translate());
        public static FeiertagStrategie VorherigerWerktag = new FeiertagStrategie(9, "Vorheriger Mo-Fr".Translate());
    }
}
