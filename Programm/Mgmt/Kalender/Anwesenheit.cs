using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Mgmt.EinsatzPlanung;
using PersonalModul.PersonalEinrichtung.Urlaubsart;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using PersonalModul;
using Daten;

namespace Mgmt.Kalender
{

    /// <summary>
    /// Anwesenheit für einen Tag.
    /// </summary>
    public class Anwesenheit : Datensatz
    {
        /// <summary>
        /// Schichttag des Anwesenheitsmeldung.
        /// </summary>
        public DateTime SchichttagDatum { get; set; } = DateTime.Today;

        /// <summary>
        /// Bemerkungen zur Anwesenheitsmeldung.
        /// </summary>
        public string Bemerkungen { get; set; } = string.Empty;



        /// <summary>
        /// Erstellungsdatum der Anwesenheitsmeldung.
        /// </summary>
        public DateTime Erstellungsdatum { get; private set; } = DateTime.Today;

        /// <summary>
        /// Alle Unterbrechungen.
        /// </summary>
        public List<Unterbrechung> Unterbrechungen { get; } = new List<Unterbrechung>();

        /// <summary>
        /// Erstellt eine neue Anwesenheit anhand der übergebenen ParameterDie Anwesenheit muss noch explizit gespeichert werden.
        /// </summary>
        /// <param name="RessourceTyp">Typ der Ressource, für die eine Anwesenheit gemeldet wird.</param>
        /// <param name="PersonalID">Person.</param>
        public Anwesenheit(RessourceTyp RessourceTyp, int PersonalID) : base(null)
        {
            // A new record always starts with both sources set to manual; the sources change only
            // when SetVon or SetBis receives a non-manual source.
            this.RessourceTyp = RessourceTyp;
            this.PersonalID = PersonalID;
            ErfassungsquelleVon = Erfassungsquelle.Manuell;
            ErfassungsquelleBis = Erfassungsquelle.Manuell;

        }

        /// <summary>
        /// Erstellt ein Anwesenheit anhand der übergebenen ID
        /// </summary>
        /// <param name="ID">ID der Anwesenheit.</param>
        /// <param name="Load">Gibt an, ob die Anwesenheit direkt geladen wird.</param>
        public Anwesenheit(int ID, bool Load = true) : base(ID, Load, null)
        {
        }

        /// <summary>
        /// Typ der Ressource, für die eine Anwesenheit gemeldet wird.
        /// </summary>
        public RessourceTyp RessourceTyp { get; private set; }

        /// <summary>
        /// Personal-ID des Personals für das die Anwesenheit gemeldet wird.
        /// </summary>  
        public int PersonalID { get; private set; }



        /// <summary>
        /// Anrechenbare Zeit in Minuten vom Beginn des Tages. Kann von Zeit von der Meldezeit abweichen.
        /// </summary>
        public int VonAnrechenbar { get; set; }

        /// <summary>
        /// Anrechenbare Zeit in Minuten vom Beginn des Tages. Kann von Zeit von der Meldezeit abweichen. Null wenn noch nicht gemeldet.
        /// </summary>
        public int? BisAnrechenbar { get; set; }

        /// <summary>
        /// Ursprüglich erfasste Zeit vom Beginn des Schichttages in Minuten.
        /// </summary>
        public int VonMeldezeit { get; private set; }

        /// <summary>
        /// Ursprüglich erfasste Zeit vom Beginn des Schichttages in Minuten. Null wenn noch nicht gemeldet.
        /// </summary>
        public int? BisMeldezeit { get; private set; }

        /// <summary>
        /// Ursprung der Von Meldung. Kann von der Erfassungsquelle des technischen Datenbankfeldes abweichen.       
        /// </summary>
        public Erfassungsquelle ErfassungsquelleVon { get; private set; }

        /// <summary>
        /// Ursprung der Bis Meldung. Kann von der Erfassungsquelle des technischen Datenbankfeldes abweichen.         
        /// </summary>
        public Erfassungsquelle ErfassungsquelleBis { get; private set; }

        /// <summary>
        /// Zeitpunkt Von manuell verändert.
        /// </summary>
        public bool ManuellGeändertVon { get; set; }

        /// <summary>
        /// Zeitpunkt Bis manuell verändert.
        /// </summary>
        public bool ManuellGeändertBis { get; set; }

        /// <summary>
        /// Id aus der Zeitdatenübernahme (Schnittstelle zum LGA).
        /// </summary> 
        public int? RalvenorLfdNummer { get; set; }

        /// <summary>
        /// Anrechenbare Zeit Vorschicht in Minuten. Kann von Zeit der Meldezeit Vorschicht abweichen.
        /// </summary>
        public int GenehmigteVorzeit { get; set; }

        /// <summary>
        /// Anrechenbare Zeit Nachschicht in Minuten. Kann von Zeit der Meldezeit Nachschicht abweichen.
        /// </summary>
        public int GenehmigteNachzeit { get; set; }

        /// <summary>
        /// Definition der Datenbankzuordnung und zusätzlicher Parameter.
        /// </summary>
        public new static TableDefinition<Anwesenheit> Definition { get; } = new TableDefinition<Anwesenheit>(
            "zefAnwesenheit",
            "ZefAnwesenheitID",
            (int id, bool load) => new Anwesenheit(id, load),
            Sprachtools.Translate("Anwesenheit"));

        /// <summary>
        /// Definition der Datenbankzuordnung und zusätzlicher Parameter.
        /// </summary>
        public override TableDefinition TableDefinition => Definition;


        /// <summary>
        /// Gibt die Speicherparameter zurück.
        /// </summary>
        /// <returns>Die Speicherparameter.</returns>
        protected override Parameter[] GetSaveParameter()
        {
            // The person ID goes to PersonalID for staff and to LeiharbeiterID for any other
            // resource type. The sign of each source ID carries the "changed by hand" flag, for
            // example source 3 edited by hand is stored as -3. LoadFieldsRaw reads it back with
            // Math.Abs and "< 0".
            return new Parameter[] {
                new Parameter(RessourceTyp == RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID", PersonalID),
                new Parameter("dateSchichttag", SchichttagDatum),
                new Parameter("MinutenVon", VonAnrechenbar),
                new Parameter("MinutenBis", BisAnrechenbar),
                new Parameter("eErfassungTypVon", ErfassungsquelleVon.ID*(ManuellGeändertVon?-1:1)),
                new Parameter("eErfassungTypBis", ErfassungsquelleBis.ID*(ManuellGeändertBis?-1:1)),
                new Parameter("aBemerkungen", Bemerkungen??string.Empty),
                new Parameter("AnrechenbareZeitVorSchicht", GenehmigteVorzeit),
                new Parameter("AnrechenbareZeitNachSchicht", GenehmigteNachzeit),
            };
        }

        /// <summary>
        /// Lädt die Daten aus einem IDataReaderEx in die Felder.
        /// </summary>
        /// <param name="rd">Der IDataReaderEx, der die Daten enthält.</param>
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // The resource type is not stored as a column. A NULL PersonalID marks the row as a
            // temporary worker, so the ID is then read from LeiharbeiterID.
            RessourceTyp = rd.IsDBNull("PersonalID") ? RessourceTyp.Leiharbeiter : RessourceTyp.Mitarbeiter;
            PersonalID = rd.GetInt32(RessourceTyp == RessourceTyp.Mitarbeiter ? "PersonalID" : "LeiharbeiterID");
            SchichttagDatum = rd.GetDateTime("dateSchichttag");
            VonMeldezeit = rd.GetInt32("MinutenVon");
            BisMeldezeit = rd.GetNullableInt("MinutenBis");
            Bemerkungen = rd.GetString("aBemerkungen");
            Erstellungsdatum = rd.GetDateTime("dateErstellt");
            RalvenorLfdNummer = rd.GetNullableInt("RalvenorLfdNummer");
            GenehmigteVorzeit = rd.GetInt32("AnrechenbareZeitVorSchicht");
            GenehmigteNachzeit = rd.GetInt32("AnrechenbareZeitNachSchicht");

            // Negative values mean the time was changed by hand. The absolute value is the source
            // ID, matching the encoding in GetSaveParameter.
            int erfassungVon = rd.GetInt32("eErfassungTypVon");
            ErfassungsquelleVon = EnumWrapper.GetByID<Erfassungsquelle>(Math.Abs(erfassungVon));
            ManuellGeändertVon = erfassungVon < 0;

            int erfassungBis = rd.GetInt32("eErfassungTypBis");
            ErfassungsquelleBis = EnumWrapper.GetByID<Erfassungsquelle>(Math.Abs(erfassungBis));
            ManuellGeändertBis = erfassungBis < 0;

            // After loading, the creditable times always equal the reported times. The creditable
            // values are not read from separate columns, and save writes them back into MinutenVon
            // and MinutenBis.
            VonAnrechenbar = VonMeldezeit;
            BisAnrechenbar = BisMeldezeit;
        }

        /// <summary>
        /// Trägt eine Von-Zeit ein.
        /// </summary>
        /// <param name="Von">Von-Zeit.</param>
        /// <param name="Erfassungsquelle">Quelle aus der die Zeit stammt.</param>
        /// <param name="NurAnrechenbar">Gibt an, ob die Zeit nur für die Zeitkontorechnung berücksichtigt werden soll.</param>
        public void SetVon(int Von, Erfassungsquelle Erfassungsquelle, bool NurAnrechenbar = false)
        {
            // A manual entry keeps the previous source and only raises the manual flag, and only
            // if the value really differs. A non-manual entry replaces the source but never clears
            // an existing manual flag.
            if (Erfassungsquelle == Erfassungsquelle.Manuell)
            {
                if (VonMeldezeit != Von)
                {
                    ManuellGeändertVon = true;
                }
            }
            else
            {
                ErfassungsquelleVon = Erfassungsquelle;
            }

            // With NurAnrechenbar only the creditable time changes, and the originally reported
            // time is kept.
            if (NurAnrechenbar)
            {
                VonAnrechenbar = Von;
            }
            else
            {
                VonMeldezeit = VonAnrechenbar = Von;
            }
        }

        /// <summary>
        /// Trägt eine Bis-Zeit ein.
        /// </summary>
        /// <param name="Bis">Bis-Zeit.</param>
        /// <param name="Erfassungsquelle">Quelle aus der die Zeit stammt.</param>
        /// <param name="NurAnrechenbar">Gibt an, ob die Zeit nur für die Zeitkontorechnung berücksichtigt werden soll.</param>
        public void SetBis(int? Bis, Erfassungsquelle Erfassungsquelle, bool NurAnrechenbar = false)
        {
            // This follows the same rules as SetVon. Null is a valid value and means no end has
            // been reported yet, and passing null where a value existed also counts as a manual
            // change.
            if (Erfassungsquelle == Erfassungsquelle.Manuell)
            {
                if (BisMeldezeit != Bis)
                {
                    ManuellGeändertBis = true;
                }
            }
            else
            {
                ErfassungsquelleBis = Erfassungsquelle;
            }

            if (NurAnrechenbar)
            {
                BisAnrechenbar = Bis;
            }
            else
            {
                BisAnrechenbar = BisMeldezeit = Bis;
            }
        }

        /// <summary>
        /// Ermittelt den Zeitpunkt des Schichtende.
        /// </summary>
        /// <param name="Zeitpunkt">Zeitpunkt.</param>
        /// <param name="Meldungen">Meldungen auf die aber immer Bezug genommen wird.</param>
        /// <param name="Erfassungsquelle">Erfassungsquelle.</param>
        /// <param name="Cache">Cache zum Auslesen von Kommt/Geht-Meldungen.</param>
        public void SchichtEnde(DateTime Zeitpunkt, List<(Anwesenheit, string)> Meldungen, Erfassungsquelle Erfassungsquelle, EinsatzplanungRessource Cache)
        {
            // An open break must be closed first, at the same minute as the shift end. Otherwise
            // the break would stay open past the end of the attendance.
            Unterbrechung u = Unterbrechungen.LastOrDefault();
            if (u != null && u.Bis == null)
            {
                // Times are minutes from the start of the shift day and can exceed 1440 when the
                // shift runs past midnight, for example 02:00 on the next day gives 1560.
                u.SetBis((int)(Zeitpunkt - SchichttagDatum).TotalMinutes, Erfassungsquelle.Automatisch);
                Meldungen.Add((this, Sprachtools.Translate("Unterbrechung '{0}' wurde automatisch beendet, da ein Schichtende gemeldet wurde.", Spanne.GetZeitpunktString(SchichttagDatum, u.Von))));
            }

            SetBis((int)(Zeitpunkt - SchichttagDatum).TotalMinutes, Erfassungsquelle);

            var PersonalEinrichtung = PersonalModul.PersonalEinrichtung.PersonalEinrichtung.GetPersonalEinrichtung();
            var EzPlanungTag = EinsatzplanungTag.Get(RessourceTyp, PersonalID, SchichttagDatum, Cache);
            // Breaks are booked automatically only on a scheduled shift day with a positive shift
            // account, and only when at least one of the two breaks is marked for automatic
            // reporting.
            if (EzPlanungTag.Soll.Status == SollStatus.Schichttag && EzPlanungTag.Zeitkonto.Schicht > 0 && (EzPlanungTag.Soll.Schicht.Pause1AutoMelden || EzPlanungTag.Soll.Schicht.Pause2AutoMelden))
            {

                // If BisAnrechenbar is null, the difference is null and the comparison is false,
                // so no breaks are booked.
                if (BisAnrechenbar - VonAnrechenbar >= PersonalEinrichtung.RalvenorPause1Ab)
                {
                    // Open time is the scheduled duration minus breaks of the matching type
                    // already taken. Breaks that are still open count as zero. For pause 2, breaks
                    // of the pause 1 type are excluded so that no break is counted twice when both
                    // use the same type.
                    int offenePause1 = EzPlanungTag.Soll.Schichttag.Pause1.Dauer - Unterbrechungen.Where(w => w.Unterbrechungsart.ID == EzPlanungTag.Soll.Schicht.Pause1UnterbrechungsartID).Sum(s => Math.Max(0, (s.Bis ?? 0) - s.Von));
                    int offenePause2 = EzPlanungTag.Soll.Schichttag.Pause2.Dauer - Unterbrechungen.Where(w => w.Unterbrechungsart.ID == EzPlanungTag.Soll.Schicht.Pause2UnterbrechungsartID && w.Unterbrechungsart.ID != EzPlanungTag.Soll.Schicht.Pause1UnterbrechungsartID).Sum(s => Math.Max(0, (s.Bis ?? 0) - s.Von));
                    // Time taken beyond one scheduled break reduces what is still open for the
                    // other. For example, pause 1 of 30 with 45 taken gives -15, which cuts pause
                    // 2 from 15 to 0. Each value ends up at zero or above, unless both breaks were
                    // taken in excess.
                    if (offenePause1 < 0)
                    {
                        offenePause2 += offenePause1;
                        offenePause1 = 0;
                    }

                    if (offenePause2 < 0)
                    {
                        offenePause1 += offenePause2;
                        offenePause2 = 0;
                    }

                    if (EzPlanungTag.Soll.Schicht.Pause1AutoMelden && offenePause1 > 0)
                    {
                        Unterbrechungsart pause1Art;
                        // The assignment inside the condition runs only when an ID exists. A
                        // missing ID or an unknown type yields a message instead of a booking.
                        if (EzPlanungTag.Soll.Schicht.Pause1UnterbrechungsartID == null || ((pause1Art = Unterbrechungsart.Cache.Get(EzPlanungTag.Soll.Schicht.Pause1UnterbrechungsartID.Value)) == null))
                        {
                            Meldungen.Add((this, Sprachtools.Translate("Pause 1 in Schicht '{0}-{1}' undefiniert - automatische Meldung nicht möglich.", EzPlanungTag.Soll.Schicht.Nummer, EzPlanungTag.Soll.Schicht.Bezeichnung)));
                        }
                        else
                        {
                            PauseVervollständigen(offenePause1, EzPlanungTag.Soll.Schichttag.Pause1.Von, pause1Art, Meldungen);
                        }
                    }

                    if (EzPlanungTag.Soll.Schicht.Pause2AutoMelden && offenePause2 > 0)
                    {
                        Unterbrechungsart pause2Art;
                        if (EzPlanungTag.Soll.Schicht.Pause2UnterbrechungsartID == null || ((pause2Art = Unterbrechungsart.Cache.Get(EzPlanungTag.Soll.Schicht.Pause2UnterbrechungsartID.Value)) == null))
                        {
                            Meldungen.Add((this, Sprachtools.Translate("Pause 2 in Schicht '{0}-{1}' undefiniert - automatische Meldung nicht möglich.", EzPlanungTag.Soll.Schicht.Nummer, EzPlanungTag.Soll.Schicht.Bezeichnung)));
                        }
                        else
                        {
                            PauseVervollständigen(offenePause2, EzPlanungTag.Soll.Schichttag.Pause2.Von, pause2Art, Meldungen);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Books OffenePause minutes of the given type, starting at the scheduled break start but
        /// never before the creditable start, and none from the creditable end on. The time is split
        /// around existing breaks that are not on duty (not "Dienstlich").
        /// </summary>
        void PauseVervollständigen(int OffenePause, int SollPauseVon, Unterbrechungsart unterbrechungsart, List<(Anwesenheit, string)> Meldungen)
        {
            while (OffenePause > 0)
            {
                int zeitpunkt = Math.Max(SollPauseVon, VonAnrechenbar);
                // The loop moves the start point to the end of any non-duty break that covers it,
                // and repeats until no such break does. Breaks of zero length are ignored.
                while (Unterbrechungen.Where(w => !w.Unterbrechungsart.Dienstlich && zeitpunkt >= w.Von && zeitpunkt < w.Bis && w.Von != w.Bis).Max(m => m.Bis) is int i)
                {
                    zeitpunkt = i;
                }
                // Nothing is booked from the end of the attendance on.
                if (zeitpunkt >= BisAnrechenbar)
                    break;

                // UnterbrechungStart closes any break that is still open at this point.
                Unterbrechung pause = UnterbrechungStart(SchichttagDatum.AddMinutes(zeitpunkt), unterbrechungsart, Meldungen, Erfassungsquelle.Automatisch);
                // The new break ends after the remaining open time, at the start of the next
                // later break or at the end of the attendance, whichever comes first. For example,
                // with a start of 720, 30 minutes open and a break at 735, the new break ends at
                // 735 and 15 minutes remain.
                zeitpunkt = Util.Min(Util.Min(zeitpunkt + OffenePause, Unterbrechungen.Where(w => w.Von > zeitpunkt).Min(m => (int?)m.Von)), BisAnrechenbar).Value;
                pause.SetBis(zeitpunkt, Erfassungsquelle.Automatisch);

                // The loop ends once the booked minutes use up the open amount or the attendance
                // has ended. A piece of zero length would leave the amount unchanged.
                OffenePause -= pause.Bis.Value - pause.Von;
            }
        }

        /// <summary>
        /// Startet eine neue Unterbrechung.
        /// </summary>
        /// <param name="Zeitpunkt">Zeitpunkt.</param>
        /// <param name="Unterbrechungsart">Art der neuen Unterbrechung.</param>
        /// <param name="Meldungen">Meldungen auf die aber immer Bezug genommen wird.</param>
        /// <param name="Erfassungsquelle">Erfassungsquelle.</param>
        /// <returns></returns>
        public Unterbrechung UnterbrechungStart(DateTime Zeitpunkt, Unterbrechungsart Unterbrechungsart, List<(Anwesenheit, string)> Meldungen, Erfassungsquelle Erfassungsquelle)
        {
            // Only the last break in the list is checked for an open end. The list order is
            // assumed to follow time.
            Unterbrechung u = Unterbrechungen.LastOrDefault();
            if (u != null)
            {
                if (u.Bis == null)
                {
                    u.SetBis((int)(Zeitpunkt - SchichttagDatum).TotalMinutes, Erfassungsquelle.Automatisch);
                    Meldungen.Add((this, Sprachtools.Translate("Unterbrechung '{0}' wurde automatisch beendet, da eine neue Unterbrechung gemeldet wurde.", Spanne.GetZeitpunktString(SchichttagDatum, u.Von))));
                }
            }

            u = new Unterbrechung(this);
            u.SetVon((int)(Zeitpunkt - SchichttagDatum).TotalMinutes, Erfassungsquelle);
            // If the type is null, the default type chosen by the Unterbrechung constructor is
            // kept.
            if (Unterbrechungsart != null)
            {
                u.Unterbrechungsart = Unterbrechungsart;
            }
            Unterbrechungen.Add(u);
            return u;
        }

        /// <summary>
        /// Lädt die Anwesenheiten mit ihren Unterbrechungen.
        /// </summary>
        /// <returns>Die Anwesenheitsliste.</returns>
        public static List<Anwesenheit> Load(PersonalTable PersonalTable = null, int? PersonalID = null, DateTime? VonDatum = null, DateTime? BisDatum = null, int? AnwesenheitID = null)
        {
            var res = new List<Anwesenheit>();

            // The query aliases the break columns with the prefix "u_" so they do not clash with
            // the attendance columns of the same name. Sorting by attendance ID before the break
            // columns keeps all rows of one attendance together, which the grouping loop below
            // relies on.
            string sqlAnfrage = @" SELECT a.*, u.ZefUnterbrechungID,u.ZefAnwesenheitID AS u_ZefAnwesenheitID, u.MinutenVon AS u_MinutenVon, u.MinutenBis AS u_MinutenBis, u.eErfassungTypVon AS u_eErfassungTypVon, u.eErfassungTypBis AS u_eErfassungTypBis, u.ZefUnterbrechungsartID AS u_ZefUnterbrechungsartID " +
                " FROM zefAnwesenheit a " +
                " LEFT JOIN zefUnterbrechung u ON u.ZefAnwesenheitID = a.ZefAnwesenheitID " +
                " WHERE 1=1" +
            (PersonalTable == null || PersonalID == null ? null : $" AND {(PersonalTable == PersonalTable.Leiharbeiter ? "LeiharbeiterID" : "PersonalID")} = {PersonalID}") +
                (VonDatum == null ? null : $" AND " + DbTools.ValueToDBValue(VonDatum.Value.Date) + "<=dateSchichttag") +
                (BisDatum == null ? null : $" AND " + DbTools.ValueToDBValue(BisDatum.Value.Date) + ">=dateSchichttag") +
                (AnwesenheitID == null ? null : $" AND a.ZefAnwesenheitID = {AnwesenheitID.Value}") +
                " ORDER BY a.dateSchichttag, a.MinutenVon, a.MinutenBis IS NULL, a.MinutenBis, a.ZefAnwesenheitID, u.MinutenVon, u.MinutenBis IS NULL, u.MinutenBis";

            using (var rd = DbConnection.Current.getResultReaderEx(sqlAnfrage))
            {
                Anwesenheit e = null;
                while (rd.Read())
                {
                    // One attendance object is created per new ID. Each further row only adds a
                    // break to the current attendance.
                    if (e == null || e.ID != rd.GetInt32("ZefAnwesenheitID"))
                    {
                        e = new Anwesenheit(rd.GetInt32("ZefAnwesenheitID"), false);
                        e.LoadFields(rd);
                        res.Add(e);
                    }

                    // Because of the LEFT JOIN, an attendance without breaks yields a single row
                    // whose break columns are NULL.
                    if (!rd.IsDBNull("ZefUnterbrechungID"))
                    {
                        Unterbrechung u = new Unterbrechung(e, rd.GetInt32("ZefUnterbrechungID"), false);
                        u.LoadFields(rd, "u_");
                        e.Unterbrechungen.Add(u);
                    }
                }
            }

            return res;
        }
    }
}
