/*
 * Stores one month's time account for an employee or a temporary worker and computes it from that
 * month's daily planning data. `ZeitkontoBerechnen` sums the day values into the shared
 * `Zeitkonto`, adds manual corrections, and derives the monthly balance. Only after that call does
 * saving write meaningful totals. Loading fills the same fields from the columns that saving
 * writes, so the two lists must stay in step. Static helpers filter the stored months, and
 * `GetVortragVormonate` adds up all earlier balances plus the person's opening hours.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System.Collections.Generic;
using System.Linq;
using System;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using static WindowsControlLibrary.Globalization.Sprachtools;
using WindowsControlLibrary.Misc;

namespace PersonalModul.PersonalEinrichtung.Personalabschluss
{
    /// <summary>
    /// A month is keyed by resource type, resource ID, year and month. The resource type decides
    /// which ID column is used.
    /// </summary>
    public class Monatskonto : Datensatz
    {
        public Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp { get; private set; }
        public int RessourceID { get; private set; }
        public int Jahr { get; private set; }
        public WindowsControlLibrary.Belege.Monat Monat { get; private set; }
        public int KontoKorrektur { get; set; }
        public int Monatssaldo { get; set; }
        public int KrankmeldungTage { get; set; }
        /// <summary>
        /// This is the first day of the month and is the start of the range used in
        /// `ZeitkontoBerechnen`.
        /// </summary>
        public DateTime JahrMonat => new DateTime(Jahr, Monat.ID, 1);
        /// <summary>
        /// This object is owned by the record and is overwritten in place by both calculation and
        /// loading, never replaced.
        /// </summary>
        public Mgmt.EinsatzPlanung.Zeitkonto Zeitkonto { get; } = new Mgmt.EinsatzPlanung.Zeitkonto();

        #region Konstruktoren

        /// <summary>
        /// Builds an unsaved month that has no totals until `ZeitkontoBerechnen` runs.
        /// </summary>
        public Monatskonto(Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp, int RessourceID, int Jahr, WindowsControlLibrary.Belege.Monat Monat) : base()
        {
            this.RessourceTyp = RessourceTyp;
            this.RessourceID = RessourceID;
            this.Jahr = Jahr;
            this.Monat = Monat;
        }

        public Monatskonto(int ID, bool Load) : base(ID, Load)
        {
        }

        #endregion Konstruktoren

        #region Datenbank

        /// <summary>
        /// Zeitkonto berechnen
        /// </summary>
        public void ZeitkontoBerechnen(Mgmt.EinsatzPlanung.EinsatzplanungRessource Cache=null)
        {
            try
            {
                // The range runs from the first to the last day of the month. The optional cache
                // is passed straight to the day query.
                var tage = Mgmt.EinsatzPlanung.EinsatzplanungTag.Get(RessourceTyp, RessourceID, JahrMonat, JahrMonat.LastDayInMonth(), Cache);
                Zeitkonto.AnwesenheitAnrechenbare = tage.Sum(s => s.Zeitkonto.AnwesenheitAnrechenbare);
                Zeitkonto.UnterbrechungPrivat = tage.Sum(s => s.Zeitkonto.UnterbrechungPrivat);
                Zeitkonto.Schicht = tage.Sum(s => s.Zeitkonto.Schicht);
                Zeitkonto.Inaktiv = tage.Sum(s => s.Zeitkonto.Inaktiv);
                Zeitkonto.Feiertag = tage.Sum(s => s.Zeitkonto.Feiertag);
                Zeitkonto.SchichtabweichungNeg = tage.Sum(s => s.Zeitkonto.SchichtabweichungNeg);
                Zeitkonto.SchichtabweichungPos = tage.Sum(s => s.Zeitkonto.SchichtabweichungPos);
                Zeitkonto.Urlaub = tage.Sum(s => s.Zeitkonto.Urlaub);
                Zeitkonto.FehlzeitEntschuldigt = tage.Sum(s => s.Zeitkonto.FehlzeitEntschuldigt);
                Zeitkonto.FehlzeitStundenabbau = tage.Sum(s => s.Zeitkonto.FehlzeitStundenabbau);
                Zeitkonto.Krankmeldung = tage.Sum(s => s.Zeitkonto.Krankmeldung);
                // This counts days with any sick-note time, not minutes. Example: three days with
                // sick time gives 3, however long each one was.
                KrankmeldungTage = tage.Where(w => w.Zeitkonto.Krankmeldung > 0).Count();

				// Corrections are summed as minutes for the same resource and month.
				KontoKorrektur = Mgmt.Kalender.Korrektur.Load(RessourceTyp, RessourceID, Jahr, Monat).Sum(s => s.KontoMinuten);

				// Example: `Differenz` 120, `FehlzeitStundenabbau` 30 and corrections −15 give a
				// balance of 75. Any error is rethrown with a general calculation message placed
				// before the original text.
				Monatssaldo = Zeitkonto.Differenz - Zeitkonto.FehlzeitStundenabbau + KontoKorrektur;
            }
            catch (Exception ex)
            {
                throw new Exception(Translate("Es ist ein Fehler bei der Berechnung aufgetreten.") + " " + ex.Message, ex);
            }
        }

        protected override Parameter[] GetSaveParameter()
        {
            // The resource ID goes to `PersID` for employees and to `LeihArbID` otherwise.
            // `Zeitkonto.Differenz` is not stored, and only the computed `Monatssaldo` is.
            return new[]{new Parameter(RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersID" : "LeihArbID", RessourceID), new Parameter("Jahr", Jahr), new Parameter("eMonat",Monat),
                new Parameter("KrankmeldungTage", KrankmeldungTage),
                new Parameter("Monatssaldo", Monatssaldo),
                new Parameter("KontoKorrektur", KontoKorrektur),
                new Parameter("KontoSchicht", Zeitkonto.Schicht),
                new Parameter("KontoInaktiv", Zeitkonto.Inaktiv),
                new Parameter("KontoSchichtabweichungPos", Zeitkonto.SchichtabweichungPos),
                new Parameter("KontoSchichtabweichungNeg", Zeitkonto.SchichtabweichungNeg),
                new Parameter("KontoFeiertag", Zeitkonto.Feiertag),
                new Parameter("KontoUrlaub", Zeitkonto.Urlaub),
                new Parameter("KontoFehlzeitEntschuldigt", Zeitkonto.FehlzeitEntschuldigt),
                new Parameter("KontoFehlzeitStundenabbau", Zeitkonto.FehlzeitStundenabbau),
                new Parameter("KontoKrankmeldung", Zeitkonto.Krankmeldung),
                new Parameter("KontoAnwesenheit", Zeitkonto.AnwesenheitAnrechenbare),
                new Parameter("KontoUnterbrechungPrivat", Zeitkonto.UnterbrechungPrivat)
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // The type is inferred: a null `PersID` means a temporary worker. A loaded record
            // keeps its stored balance and does not recalculate it.
            RessourceTyp = rd.IsDBNull("PersID") ? (Mgmt.EinsatzPlanung.RessourceTyp.Leiharbeiter) : (Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter);
            RessourceID = rd.GetInt32(RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersID" : "LeihArbID");
            Jahr = rd.GetInt32("Jahr");
            Monat = WindowsControlLibrary.Belege.Monat.GetByID<WindowsControlLibrary.Belege.Monat>(rd.GetInt32("eMonat"));
            KrankmeldungTage = rd.GetInt32("KrankmeldungTage");
            Monatssaldo = rd.GetInt32("Monatssaldo");
            KontoKorrektur = rd.GetInt32("KontoKorrektur");
            Zeitkonto.Schicht = rd.GetInt32("KontoSchicht");
            Zeitkonto.Inaktiv = rd.GetInt32("KontoInaktiv");
            Zeitkonto.SchichtabweichungPos = rd.GetInt32("KontoSchichtabweichungPos");
            Zeitkonto.SchichtabweichungNeg = rd.GetInt32("KontoSchichtabweichungNeg");
            Zeitkonto.Feiertag = rd.GetInt32("KontoFeiertag");
            Zeitkonto.Urlaub = rd.GetInt32("KontoUrlaub");
            Zeitkonto.FehlzeitEntschuldigt = rd.GetInt32("KontoFehlzeitEntschuldigt");
            Zeitkonto.FehlzeitStundenabbau = rd.GetInt32("KontoFehlzeitStundenabbau");
            Zeitkonto.Krankmeldung = rd.GetInt32("KontoKrankmeldung");
            Zeitkonto.AnwesenheitAnrechenbare = rd.GetInt32("KontoAnwesenheit");
            Zeitkonto.UnterbrechungPrivat = rd.GetInt32("KontoUnterbrechungPrivat");
        }

        public static List<Monatskonto> Load(Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp, int RessourceID, int Jahr, WindowsControlLibrary.Belege.Monat Monat = null)
        {
            // The filter uses the ID column for the resource type and the year. Without a month,
            // all stored months of that year are returned.
            string where = " WHERE " + (RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "persid=" : "leiharbid=") + RessourceID;
            where += " AND Jahr=" + Jahr;
            if (Monat != null)
            {
                where += " AND eMonat=" + Monat.ID;
            }
            return Definition.Load(where);
        }

        /// <summary>
        /// Returns the balance carried into `Monat`. It is the sum of all stored balances from
        /// earlier years and earlier months of the same year, or 0 if there are none, plus
        /// `fpStundenvortrag` times 60. Example: March 2024 counts all of 2023 plus January and
        /// February 2024, and the day of the date is ignored. The factor of 60 shows the balances
        /// are kept in minutes.
        /// </summary>
        public static int GetVortragVormonate(Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp, int PersonalID, DateTime Monat)
        {
            return Convert.ToInt32(DbConnection.Current.
                                              getScalar(" SELECT COALESCE((SELECT SUM(Monatssaldo) FROM pmonatskonto" +
                                                        string.Format(" WHERE pmonatskonto.{0}", RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "PersID" : "LeiharbID") + "=" + PersonalID  +
                                                        " AND (Jahr < " + Monat.Year + " OR (Jahr = " + Monat.Year + " AND eMonat < " + Monat.Month + "))), 0) + (fpStundenvortrag * 60)" +
                                                        string.Format(" FROM {0}", RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter ? "personal WHERE personal.PersID" : "leiharbeiter WHERE leiharbeiter.LeiharbID") + "=" + PersonalID));

        }

            #endregion Datenbank

        /// <summary>
        /// The factory creates records through the `(id, load)` constructor, which `Load` uses for
        /// each row.
        /// </summary>
        public static TableDefinition<Monatskonto> Definition { get; } = new TableDefinition<Monatskonto>("pmonatskonto", "PMonatskontoID", (id, load) => new Monatskonto(id, load), Translate("Monatskonto"));

        public override TableDefinition TableDefinition { get { return Definition; } }
    }
}
