/*
 * Models one attendance of a Mitarbeiter or Leiharbeiter on a shift day, with start and end stored
 * as minutes from the start of that day, plus the breaks (Unterbrechung) that belong to it. Load
 * reads attendances and their breaks in one joined query. SchichtEnde closes the attendance and
 * any open last break, and for shifts that ask for it, books missing scheduled pauses through
 * PauseVervollständigen and UnterbrechungStart. Time changes go through SetVon/SetBis, which track
 * the capture source and a manually-changed flag; saving folds that flag into the sign of the
 * stored source ID, and loading unfolds it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Mgmt.EinsatzPlanung;
using PersonalModul;
using PersonalModul.PersonalEinrichtung.Urlaubsart;

namespace Mgmt.Kalender
{
    /// <summary>
    /// Several methods treat the last entry of Unterbrechungen as the only break that may still be
    /// open, meaning it has no Bis yet.
    /// </summary>
    public class Anwesenheit : Datensatz
    {
        /// <summary>
        /// Creates a new, unsaved record. Both sources start as Manuell with the flags false, so
        /// the first manual SetVon/SetBis sets a flag only if the value differs from the default 0
        /// or null.
        /// </summary>
        public Anwesenheit(RessourceTyp RessourceTyp, int PersonalID) : base(null)
        {
            this.RessourceTyp = RessourceTyp;
            this.PersonalID = PersonalID;
            ErfassungsquelleVon = Erfassungsquelle.Manuell;
            ErfassungsquelleBis = Erfassungsquelle.Manuell;
        }

        /// <summary>
        /// With Load false the fields stay unset until LoadFields is called, which is how Load
        /// fills records from its joined rows.
        /// </summary>
        public Anwesenheit(int ID, bool Load = true) : base(ID, Load, null)
        {
        }

        public DateTime SchichttagDatum { get; set; } = DateTime.Today;
        public string Bemerkungen { get; set; } = string.Empty;
        /// <summary>
        /// This is not among the save parameters, so for a new record it stays today's date until
        /// it is read back from dateErstellt.
        /// </summary>
        public DateTime Erstellungsdatum { get; private set; } = DateTime.Today;
        public List<Unterbrechung> Unterbrechungen { get; } = new List<Unterbrechung>();

        public RessourceTyp RessourceTyp { get; private set; }
        public int PersonalID { get; private set; }

        /// <summary>
        /// Minuten ab Beginn des Schichttags
        /// </summary>
        public int Von { get; private set; }

        /// <summary>
        /// Minuten ab Beginn des Schichttags
        /// </summary>
        public int? Bis { get; private set; }

        public Erfassungsquelle ErfassungsquelleVon { get; private set; }
        public Erfassungsquelle ErfassungsquelleBis { get; private set; }

        public bool ManuellGeändertVon { get; set; }
        public bool ManuellGeändertBis { get; set; }

        public int? RalvenorLfdNummer { get; set; }

        /// <summary>
        /// The factory delegate builds records through the ID constructor.
        /// </summary>
        public static TableDefinition<Anwesenheit> Definition { get; } = new TableDefinition<Anwesenheit>("zefAnwesenheit", "ZefAnwesenheitID", (id, load) => new Anwesenheit(id, load), Sprachtools.Translate("Anwesenheit"));

        public override TableDefinition TableDefinition => Definition;

        /// <summary>
        /// Only one of PersonalID or LeiharbeiterID is written, chosen by RessourceTyp, and
        /// LoadFieldsRaw relies on the other column being NULL. A manual change is stored as a
        /// negated source ID: source ID 2 with ManuellGeändertVon true is saved as -2.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]
            {
                new Parameter(RessourceTyp == RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID", PersonalID),
                new Parameter("dateSchichttag", SchichttagDatum),
                new Parameter("MinutenVon", Von),
                new Parameter("MinutenBis", Bis),
                new Parameter("eErfassungTypVon", ErfassungsquelleVon.ID * (ManuellGeändertVon ? -1 : 1)),
                new Parameter("eErfassungTypBis", ErfassungsquelleBis.ID * (ManuellGeändertBis ? -1 : 1)),
                new Parameter("aBemerkungen", Bemerkungen ?? string.Empty),
                new Parameter("RalvenorLfdNummer", RalvenorLfdNummer)
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // A NULL PersonalID marks a Leiharbeiter row, so the ID is then read from
            // LeiharbeiterID.
            RessourceTyp = rd.IsDBNull("PersonalID") ? RessourceTyp.Leiharbeiter : RessourceTyp.Mitarbeiter;
            PersonalID = rd.GetInt32(RessourceTyp == RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID");
            SchichttagDatum = rd.GetDateTime("dateSchichttag");
            Von = rd.GetInt32("MinutenVon");
            Bis = rd.GetNullableInt("MinutenBis");
            Bemerkungen = rd.GetString("aBemerkungen");
            Erstellungsdatum = rd.GetDateTime("dateErstellt");
            RalvenorLfdNummer = rd.GetNullableInt("RalvenorLfdNummer");
            int eErfassungTypVon = rd.GetInt32("eErfassungTypVon");
            // The absolute value gives the source and the sign gives the manual flag, so a stored
            // -2 becomes source 2 with ManuellGeändertVon true.
            ErfassungsquelleVon = EnumWrapper.GetByID<Erfassungsquelle>(Math.Abs(eErfassungTypVon));
            ManuellGeändertVon = eErfassungTypVon < 0;
            int eErfassungTypBis = rd.GetInt32("eErfassungTypBis");
            ErfassungsquelleBis = EnumWrapper.GetByID<Erfassungsquelle>(Math.Abs(eErfassungTypBis));
            ManuellGeändertBis = eErfassungTypBis < 0;
        }

        /// <summary>
        /// With Manuell the source is kept and only the flag is set, and only if the value really
        /// changes. Any other source replaces ErfassungsquelleVon but never clears a flag that is
        /// already set. For example, Von 360 set manually to 375 sets the flag, while setting it
        /// manually to 360 again does not.
        /// </summary>
        public void SetVon(int Von, Erfassungsquelle Erfassungsquelle)
        {
            if (Erfassungsquelle == Erfassungsquelle.Manuell)
            {
                if (this.Von != Von)
                    ManuellGeändertVon = true;
            }
            else
                ErfassungsquelleVon = Erfassungsquelle;
            this.Von = Von;
        }

        /// <summary>
        /// Follows the same rules as SetVon. Null means the attendance is still open, and a switch
        /// between null and a number counts as a change.
        /// </summary>
        public void SetBis(int? Bis, Erfassungsquelle Erfassungsquelle)
        {
            if (Erfassungsquelle == Erfassungsquelle.Manuell)
            {
                if (this.Bis != Bis)
                    ManuellGeändertBis = true;
            }
            else
                ErfassungsquelleBis = Erfassungsquelle;
            this.Bis = Bis;
        }

        /// <summary>
        /// Closes the attendance at Zeitpunkt, converted to minutes from SchichttagDatum; with
        /// SchichttagDatum at 00:00, 22:30 gives 1350, and a time after the next midnight gives
        /// more than 1440. User messages are appended to Meldungen, tagged with this record, and
        /// Cache is passed on to EinsatzplanungTag.Get.
        /// </summary>
        public void SchichtEnde(DateTime Zeitpunkt, List<(Anwesenheit, string)> Meldungen, Erfassungsquelle Erfassungsquelle, EinsatzplanungRessource Cache)
        {
            Unterbrechung letzte = Unterbrechungen.LastOrDefault();
            // An open last break is ended at the same minute as the attendance, with source
            // Automatisch, so that no break stays open past the end.
            if (letzte != null && !letzte.Bis.HasValue)
            {
                letzte.SetBis((int)(Zeitpunkt - SchichttagDatum).TotalMinutes, Erfassungsquelle.Automatisch);
                Meldungen.Add((this, Sprachtools.Translate("Unterbrechung '{0}' wurde automatisch beendet, da ein Schichtende gemeldet wurde.", Spanne.GetZeitpunktString(SchichttagDatum, letzte.Von))));
            }
            SetBis((int)(Zeitpunkt - SchichttagDatum).TotalMinutes, Erfassungsquelle);

            PersonalModul.PersonalEinrichtung.PersonalEinrichtung.GetPersonalEinrichtung();
            EinsatzplanungTag tag = EinsatzplanungTag.Get(RessourceTyp, PersonalID, SchichttagDatum, Cache);
            // Pauses are only completed on a planned shift day whose time account shows positive
            // shift minutes.
            if (tag.Soll.Status == SollStatus.Schichttag && tag.Zeitkonto.Schicht > 0)
            {
                if (tag.Soll.Schicht.Pause1AutoMelden || tag.Soll.Schicht.Pause2AutoMelden)
                {
                    // The attendance counts as long enough once it covers at least half the shift
                    // minutes; with Schicht 480, an attendance from 360 to 600 (240 minutes)
                    // qualifies. Bis was just set above, so it has a value here.
                    bool langGenug = Bis.Value - Von >= tag.Zeitkonto.Schicht / 2;
                    // Keeps the "too short" message from being added twice when both pauses are
                    // skipped.
                    bool zuKurzGemeldet = false;

                    // The remaining pause 1 is its scheduled length minus the minutes of breaks of
                    // its type. An open break gives 0 minus Von, which Math.Max turns into 0.
                    int offenePause1 = tag.Soll.Schichttag.Pause1.Dauer - Unterbrechungen
                        .Where(w => w.Unterbrechungsart.ID == tag.Soll.Schicht.Pause1UnterbrechungsartID)
                        .Sum(s => Math.Max(0, s.Bis.GetValueOrDefault() - s.Von));
                    // When both pauses use the same break type, those breaks are already counted
                    // against pause 1, so pause 2 leaves them out.
                    int offenePause2 = tag.Soll.Schichttag.Pause2.Dauer - Unterbrechungen
                        .Where(w => w.Unterbrechungsart.ID == tag.Soll.Schicht.Pause2UnterbrechungsartID && w.Unterbrechungsart.ID != tag.Soll.Schicht.Pause1UnterbrechungsartID)
                        .Sum(s => Math.Max(0, s.Bis.GetValueOrDefault() - s.Von));

                    // Minutes taken beyond one pause are credited to the other. For example,
                    // scheduled lengths 30 and 15 with 40 minutes of pause-1 breaks give -10 and
                    // 15, which become 0 and 5.
                    if (offenePause1 < 0)
                    {
                        offenePause2 += offenePause1;
                        offenePause1 = 0;
                    }
                    // Does the same transfer in the other direction. If the combined balance is
                    // still negative, pause 1 ends negative and pause 2 at 0, and the > 0 checks
                    // below then book nothing.
                    if (offenePause2 < 0)
                    {
                        offenePause1 += offenePause2;
                        offenePause2 = 0;
                    }

                    if (tag.Soll.Schicht.Pause1AutoMelden && offenePause1 > 0)
                    {
                        // With no configured break type ID, art1 stays null, and a message is
                        // added instead of a booking.
                        Unterbrechungsart art1 = tag.Soll.Schicht.Pause1UnterbrechungsartID.HasValue
                            ? Unterbrechungsart.Cache.Get(tag.Soll.Schicht.Pause1UnterbrechungsartID.Value, true)
                            : null;
                        if (art1 == null)
                            Meldungen.Add((this, Sprachtools.Translate("Pause 1 in Schicht '{0}-{1}' undefiniert - automatische Meldung nicht möglich.", tag.Soll.Schicht.Nummer, tag.Soll.Schicht.Bezeichnung)));
                        else if (!langGenug)
                        {
                            Meldungen.Add((this, Sprachtools.Translate("Pausen in Schicht '{0}-{1}' nicht automatisch gemeldet, da Anwesenheit zu kurz.", tag.Soll.Schicht.Nummer, tag.Soll.Schicht.Bezeichnung)));
                            zuKurzGemeldet = true;
                        }
                        else
                            PauseVervollständigen(offenePause1, tag.Soll.Schichttag.Pause1.Von, art1, Meldungen);
                    }

                    if (tag.Soll.Schicht.Pause2AutoMelden && offenePause2 > 0)
                    {
                        Unterbrechungsart art2 = tag.Soll.Schicht.Pause2UnterbrechungsartID.HasValue
                            ? Unterbrechungsart.Cache.Get(tag.Soll.Schicht.Pause2UnterbrechungsartID.Value, true)
                            : null;
                        if (art2 == null)
                            Meldungen.Add((this, Sprachtools.Translate("Pause 2 in Schicht '{0}-{1}' undefiniert - automatische Meldung nicht möglich.", tag.Soll.Schicht.Nummer, tag.Soll.Schicht.Bezeichnung)));
                        else if (!langGenug)
                        {
                            // Reports only when pause 1 has not already added the same text.
                            if (!zuKurzGemeldet)
                                Meldungen.Add((this, Sprachtools.Translate("Pausen in Schicht '{0}-{1}' nicht automatisch gemeldet, da Anwesenheit zu kurz.", tag.Soll.Schicht.Nummer, tag.Soll.Schicht.Bezeichnung)));
                        }
                        else
                            PauseVervollständigen(offenePause2, tag.Soll.Schichttag.Pause2.Von, art2, Meldungen);
                    }
                }
            }
        }

        /// <summary>
        /// Books OffenePause minutes from the scheduled pause start, or attendance start if later,
        /// and none from the attendance end on, splitting around existing breaks so none overlap.
        /// </summary>
        private void PauseVervollständigen(int OffenePause, int SollPauseVon, Unterbrechungsart unterbrechungsart, List<(Anwesenheit, string)> Meldungen)
        {
            while (OffenePause > 0)
            {
                // Each round restarts from the scheduled start, or from the attendance start if
                // that is later; pieces booked in earlier rounds are skipped by the loop below.
                int zeitpunkt = Math.Max(SollPauseVon, Von);
                int? ende;
                // Jumps to the latest end among the breaks covering zeitpunkt until it reaches a
                // free minute. Zero-length breaks are ignored, and so are open ones, because a
                // null Bis makes the comparison false. For example, breaks 600-615 and 610-630
                // move 600 to 630.
                while ((ende = Unterbrechungen.Where(w => zeitpunkt >= w.Von && zeitpunkt < w.Bis && w.Von != w.Bis).Max(m => m.Bis)).HasValue)
                    zeitpunkt = ende.Value;
                // Nothing is booked from the end of the attendance on.
                if (zeitpunkt >= Bis.Value)
                    break;

                // UnterbrechungStart appends the piece to Unterbrechungen after closing any open
                // last break at this minute.
                Unterbrechung pause = UnterbrechungStart(SchichttagDatum.AddMinutes(zeitpunkt), unterbrechungsart, Meldungen, Erfassungsquelle.Automatisch);
                // Each piece ends at the remaining pause length, at the next break's start or at
                // the end of the attendance, whichever comes first; the loop runs again for the rest.
                zeitpunkt = Util.Min(Util.Min(zeitpunkt + OffenePause, Unterbrechungen.Where(w => w.Von > zeitpunkt).Min(m => (int?)m.Von)), Bis).Value;
                pause.SetBis(zeitpunkt, Erfassungsquelle.Automatisch);
                // Subtracts the booked length. For example, 30 open minutes from 720 with a break
                // at 735 book 720-735 and leave 15, and the next round continues after that break.
                OffenePause -= pause.Bis.Value - pause.Von;
            }
        }

        /// <summary>
        /// Starts a break at Zeitpunkt, converted to minutes from SchichttagDatum, after closing
        /// and reporting any open last break at that minute. Without a given type, the break keeps
        /// the type chosen by its constructor. The break is appended to Unterbrechungen and
        /// returned.
        /// </summary>
        public Unterbrechung UnterbrechungStart(DateTime Zeitpunkt, Unterbrechungsart Unterbrechungsart, List<(Anwesenheit, string)> Meldungen, Erfassungsquelle Erfassungsquelle)
        {
            Unterbrechung unterbrechung = Unterbrechungen.LastOrDefault();
            if (unterbrechung != null && !unterbrechung.Bis.HasValue)
            {
                unterbrechung.SetBis((int)(Zeitpunkt - SchichttagDatum).TotalMinutes, Erfassungsquelle.Automatisch);
                Meldungen.Add((this, Sprachtools.Translate("Unterbrechung '{0}' wurde automatisch beendet, da eine neue Unterbrechung gemeldet wurde.", Spanne.GetZeitpunktString(SchichttagDatum, unterbrechung.Von))));
            }
            unterbrechung = new Unterbrechung(this);
            unterbrechung.SetVon((int)(Zeitpunkt - SchichttagDatum).TotalMinutes, Erfassungsquelle);
            if (Unterbrechungsart != null)
                unterbrechung.Unterbrechungsart = Unterbrechungsart;
            Unterbrechungen.Add(unterbrechung);
            return unterbrechung;
        }

        /// <summary>
        /// Reads attendances joined with their breaks, filtered only by the arguments that are
        /// given. The person filter needs both PersonalArt and PersonalID, and date limits compare
        /// the date part inclusively. A filter part that is left out concatenates as nothing, so
        /// with no arguments only WHERE 1=1 remains.
        /// </summary>
        public static List<Anwesenheit> Load(PersonalArt PersonalArt = null, int? PersonalID = null, DateTime? VonDatum = null, DateTime? BisDatum = null, int? AnwesenheitID = null)
        {
            List<Anwesenheit> liste = new List<Anwesenheit>();
            // The ORDER BY keeps all rows of one attendance together, which the reader loop needs.
            // Rows with no end time (IS NULL) sort after closed ones, and breaks come by start, so
            // an open break ends up last.
            string sql = " SELECT a.*, u.ZefUnterbrechungID,u.ZefAnwesenheitID AS u_ZefAnwesenheitID, u.MinutenVon AS u_MinutenVon, u.MinutenBis AS u_MinutenBis, u.eErfassungTypVon AS u_eErfassungTypVon, u.eErfassungTypBis AS u_eErfassungTypBis, u.ZefUnterbrechungsartID AS u_ZefUnterbrechungsartID "
                + " FROM zefAnwesenheit a LEFT JOIN zefUnterbrechung u ON u.ZefAnwesenheitID = a.ZefAnwesenheitID WHERE 1=1"
                + (PersonalArt is null || !PersonalID.HasValue ? null : $" AND {(PersonalArt == PersonalArt.Leiharbeiter ? "LeiharbeiterID" : "PersonalID")} = {PersonalID}")
                + (!VonDatum.HasValue ? null : " AND " + DbTools.ValueToDBValue(VonDatum.Value.Date) + "<=dateSchichttag")
                + (!BisDatum.HasValue ? null : " AND " + DbTools.ValueToDBValue(BisDatum.Value.Date) + ">=dateSchichttag")
                + (!AnwesenheitID.HasValue ? null : " AND a.ZefAnwesenheitID = " + AnwesenheitID.Value)
                + " ORDER BY a.dateSchichttag, a.MinutenVon, a.MinutenBis IS NULL, a.MinutenBis, a.ZefAnwesenheitID, u.MinutenVon, u.MinutenBis IS NULL, u.MinutenBis";

            using (DataReaderEx rd = DbConnection.Current.getResultReaderEx(sql))
            {
                Anwesenheit anwesenheit = null;
                while (rd.Read())
                {
                    // A new record is created only when the attendance ID changes; because the
                    // rows are grouped, each attendance appears once in the list.
                    if (anwesenheit == null || anwesenheit.ID != rd.GetInt32("ZefAnwesenheitID"))
                    {
                        anwesenheit = new Anwesenheit(rd.GetInt32("ZefAnwesenheitID"), false);
                        anwesenheit.LoadFields(rd);
                        liste.Add(anwesenheit);
                    }
                    // The LEFT JOIN yields one row with NULL break columns for an attendance that
                    // has no breaks, and such a row adds no break.
                    if (!rd.IsDBNull("ZefUnterbrechungID"))
                    {
                        Unterbrechung unterbrechung = new Unterbrechung(anwesenheit, rd.GetInt32("ZefUnterbrechungID"), false);
                        // Break columns carry the u_ prefix so they do not collide with the
                        // attendance's own MinutenVon and similar columns.
                        unterbrechung.LoadFields(rd, "u_");
                        anwesenheit.Unterbrechungen.Add(unterbrechung);
                    }
                }
            }
            return liste;
        }
    }
}
