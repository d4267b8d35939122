using DatabaseLibrary;
using DatabaseLibrary.Base;
using Mgmt.EinsatzPlanung;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace Mgmt.Kalender
{
    public class Schichtabweichung : LockableDatensatz
    {
        #region Static Members

        public static TableDefinition<Schichtabweichung> Definition { get; } = new TableDefinition<Schichtabweichung>("schichtabweichung", "SchichtabweichungID", (id, load) => new Schichtabweichung(id, load), Sprachtools.Translate("Schichtabweichung"));

        private static Dictionary<DateTime, int> cache_Arbeitstage = new Dictionary<DateTime, int>();
        #endregion

        public string Bezeichnung { get; set; } = string.Empty;

        /// <summary>
        /// Beschreibt den Betroffenen Zeitbereich am Tag
        /// </summary>
        public Spanne Uhrzeit;

        /// <summary>
        /// Neue Schichtabweichung erstellen
        /// </summary>
        /// <param name="AbweichungKontext">Der Typ des Kontexts</param>
        /// <param name="KontextID">Wert des Kontextes</param>
        public Schichtabweichung(AbweichungKontext AbweichungKontext, int KontextID)
        {
            this.AbweichungKontext = AbweichungKontext;
            this.KontextID = KontextID;
            // A new deviation starts as a daily day off beginning today until it is changed.
            AbweichungTyp = AbweichungTyp.FreierTag;
            AbweichungIntervall = AbweichungIntervall.Täglich;
            DatumVon = DateTime.Today;
        }
        /// <summary>
        /// Schichtabweichung laden
        /// </summary>
        public Schichtabweichung(int ID, bool Load) : base(ID, Load) { }
        /// <summary>
        /// Auf welcher Ebene wird die Abweichung ausgeführt? Global, Schichtplanebene, etc.
        /// </summary>
        public AbweichungKontext AbweichungKontext { get; set; }
        /// <summary>
        /// Auf welcher Ebene wird die Abweichung angewendet, sofern diese nicht <see cref="AbweichungKontext.Global"/> ist:
        /// Hier wird also auf die ID des Betroffenen Schichtplans/Schicht/Schichtzuordnung verwiesen.
        /// </summary>
        public int KontextID { get; set; }
        /// <summary>
        /// Welcher Typ der Abweichung liegt vor?
        /// </summary>
        public AbweichungTyp AbweichungTyp { get; set; }
        /// <summary>
        /// Wie häufig findet die Abweichung statt
        /// </summary>
        public AbweichungIntervall AbweichungIntervall { get; set; }
        /// <summary>
        /// Das Startdatum der gültigkeit,z.B. 11.11.2011
        /// </summary>
        public DateTime DatumVon { get; set; }
        /// <summary>
        /// Das Enddatum der gültigkeit, z.B. 12.12.2012
        /// </summary>
        public DateTime? DatumBis { get; set; }



        public override TableDefinition TableDefinition => Definition;



        /// <summary>
        /// Filter, ob die Option am gewünschten Tag wirksam ist.
        /// </summary>
        /// <param name="Datum">tag.</param>
        /// <returns>True, wenn die Abweichung am betroffenen Tag wirksam ist</returns>
        public bool BetrifftTag(DateTime Datum)
        {
            Datum = Datum.Date;
            // An empty DatumBis means the deviation has no end. Days outside the range are never
            // affected, whatever the interval.
            if (Datum < DatumVon || Datum > (DatumBis ?? DateTime.MaxValue.Date))
            {
                return false;
            }
            //Prüfen, ob überhaupt am Tag betroffen....
            if (AbweichungIntervall == AbweichungIntervall.Einmalig)
            {
                return Datum == DatumVon;
            }
            if (AbweichungIntervall == AbweichungIntervall.Täglich)
            {
                return true;
            }
            if (AbweichungIntervall == AbweichungIntervall.Wöchentlich)
            {
                return DatumVon.DayOfWeek == Datum.DayOfWeek;
            }
            if (AbweichungIntervall == AbweichungIntervall.MonatlichMonatstag)
            {
                // The rule matches by day number, so with a start on the 31st, months that have
                // fewer days are skipped.
                return DatumVon.Day == Datum.Day;
            }
            if (AbweichungIntervall == AbweichungIntervall.MonatlichArbeitstag)
            {
                // This rule matches the same numbered working day each month. If DatumVon is
                // itself on a weekend or holiday it gets 0, and the deviation then never applies.
                int DatumArbeitsTag = GetArbeitstagInMonat(DatumVon);
                return DatumArbeitsTag > 0 && DatumArbeitsTag == GetArbeitstagInMonat(Datum);
            }
            if (AbweichungIntervall == AbweichungIntervall.Jährlich)
            {
                // A start on 29 February only matches in leap years.
                if (DatumVon.Month == Datum.Month)
                {
                    return DatumVon.Day == Datum.Day;
                }
                return false;
            }
            return false;
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            Bezeichnung = rd.GetString("aBezeichnung");
            KontextID = rd.GetInt32("KontextID");
            // The dates are reduced to day precision so BetrifftTag can compare whole days.
            DatumVon = rd.GetDateTime("dateStart").Date;
            DatumBis = rd.IsDBNull("dateEnde") ? null : rd.GetDateTime("dateEnde").Date;

            Uhrzeit = new Spanne(rd.GetInt32("MinutenVon"), rd.GetInt32("MinutenBis"));
            AbweichungKontext = EnumWrapper.GetByID<AbweichungKontext>(rd.GetInt32("eAbweichungKontext"));
            AbweichungTyp = EnumWrapper.GetByID<AbweichungTyp>(rd.GetInt32("eAbweichungTyp"));
            AbweichungIntervall = EnumWrapper.GetByID<AbweichungIntervall>(rd.GetInt32("eAbweichungIntervall"));
        }

        protected override DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            return new Parameter[]
            {
                new Parameter("aBezeichnung", Bezeichnung??string.Empty),
                new Parameter("KontextID",KontextID),
                new Parameter("eAbweichungKontext",AbweichungKontext),
                new Parameter("eAbweichungTyp",AbweichungTyp),
                new Parameter("eAbweichungIntervall",AbweichungIntervall),
                new Parameter("dateStart",DatumVon),
                new Parameter("dateEnde",DatumBis),
                new Parameter("MinutenVon",Uhrzeit.Von),
                new Parameter("MinutenBis",Uhrzeit.Bis)
            };
        }
        protected override void SavePost(bool OnlyIfModified)
        {
            // Schicht's cache is cleared after saving so shifts pick up the changed deviations.
            Schicht.Cache.ResetCache();
        }
        /// <summary>
        /// Notwendig, damit der Cache die Zuordnungen richtig neu sortiert.
        /// </summary>
        protected override void DeletePost()
        {
            Schicht.Cache.ResetCache();
        }
        /// <summary>
        /// Schichtabweichungen laden
        /// </summary>
        /// <param name="AbweichungKontext">Kontext-Typ</param>
        /// <param name="KontextID">ID des Kontextes.</param>
        public static List<Schichtabweichung> Load(AbweichungKontext AbweichungKontext, int KontextID)
        {
            var Ret = new List<Schichtabweichung>();
            var SQL = " SELECT * FROM schichtabweichung" +
                $" WHERE eAbweichungKontext = {AbweichungKontext.ID}" +
                $" AND KontextID = {KontextID}" +
                " ORDER BY dateStart";

            using (var rd = DbConnection.Current.getResultReaderEx(SQL))
            {
                while (rd.Read())
                {
                    var Liste = new Schichtabweichung(rd.GetInt32("SchichtabweichungID"), false);
                    Liste.LoadFields(rd);
                    Ret.Add(Liste);
                }
            }
            return Ret;
        }


        /// <summary>
        /// Arbeitstag im Monat ermitteln - als Rückgabewert wird die Nummer n des Arbeitstags im Monat ausgegeben.
        /// Samstag, Sonntag und Feiertage werden nicht mitgezählt; fällt das Datum selbst darauf, wird 0 ausgegeben.
        /// </summary>
        /// <param name="Datum"></param>
        public static int GetArbeitstagInMonat(DateTime Datum)
        {
            int Anzahl;
            // The dictionary is static and not locked, so concurrent callers could collide on Add.
            if (!cache_Arbeitstage.TryGetValue(Datum, out Anzahl))
            {
                // Holidays are only fetched from the 1st up to the date itself, which is all the
                // count needs.
                var Feiertage = FeiertagTools.GetGültigeFeiertage(new DateTime(Datum.Year, Datum.Month, 1), new DateTime(Datum.Year, Datum.Month, Datum.Day));
                if (Datum.DayOfWeek.IsWochenende() || Feiertage.ContainsKey(Datum))
                {
                    Anzahl = 0;
                }
                else
                {
                    // The count covers working days from the 1st through the date. For example,
                    // Wednesday 3rd after a Monday 1st with no holidays is working day 3.
                    Anzahl = Enumerable.Range(1, Datum.Day).Select(s => new DateTime(Datum.Year, Datum.Month, s)).Where(w => !w.DayOfWeek.IsWochenende() && !Feiertage.ContainsKey(w)).Count();
                }
                // Results are cached by the exact DateTime value, so dates with a time part get
                // their own entries. ResetArbeitstageCache must be called after holidays change.
                cache_Arbeitstage.Add(Datum, Anzahl);
            }
            return Anzahl;
        }

        public static void ResetArbeitstageCache()
        {
            cache_Arbeitstage.Clear();
        }

    }
}
