/*
 * Assigns each step of a production order to a calendar week, using the first-four-day week rule
 * starting Monday, with each step spanning Monday to Friday. LadePositionen loads stored week
 * positions, or, if none exist, places every direct operation position in the week of the given
 * end date. Terminieren walks the positions from last to first. It keeps manual ones and moves
 * every other one back by the configured lead weeks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;
using PPS.Einrichtung;

namespace PPS.Planung.Terminierung.KwTerminierung
{
    public class KwTerminierungHelper
    {
        #region Fields

        private readonly DatabaseLibrary.DbConnection dbConn;
        private readonly Fertigungsaufträge.Fertigungsauftrag auftrag;

        #endregion


        #region Properties
        public List<KwTerminierungPosition> TerminiertePositionen { get; private set; } = new List<KwTerminierungPosition>();
        public Calendar Calendar { get; } = CultureInfo.CurrentCulture.Calendar;
        #endregion


        #region Konstruktoren
        public KwTerminierungHelper(Fertigungsaufträge.Fertigungsauftrag fa)
        {
            dbConn = DatabaseLibrary.DbConnection.Current;
            auftrag = fa;
        }


        public void LadePositionen(DateTime ende)
        {
            //existieren Positionen
            if(KwTerminierungPosition.IsKwTerminiert(auftrag, DatabaseLibrary.DbConnection.Current))
            {
                TerminiertePositionen = KwTerminierungPosition.LadePositionen(auftrag.ID);
            }
            else
            {
                TerminiertePositionen.Clear();
                foreach(var fap in auftrag.GetDirekteAGPositionen())
                {
                    //neue position
                    var pos = new KwTerminierungPosition(auftrag, fap);
                    pos.KW = Calendar.GetWeekOfYear(ende, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                    pos.DateStart = GetDateFromWeekNumber(pos.KW, 0, GetKwJahr(ende, pos.KW));
                    pos.DateEnde = GetDateFromWeekNumber(pos.KW, 4, GetKwJahr(ende, pos.KW));
                    TerminiertePositionen.Add(pos);
                }
            }
        }


        /// <summary>
        /// Terminierung eines Auftrags.
        /// </summary>
        public void Terminieren(List<KwTerminierungPosition> positionen, DateTime dateEnde)
        {
            TerminiertePositionen.Clear();

            var wocEnde = Calendar.GetWeekOfYear(dateEnde, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            // The anchor starts at the Friday of dateEnde's week.
            var date = GetDateFromWeekNumber(wocEnde, 4, GetKwJahr(dateEnde, wocEnde));

            var erstePos = true;
            foreach(var pos in positionen.AsEnumerable().Reverse())
            {
                // A manual position with a week keeps its dates, and its end becomes the anchor
                // that earlier positions count back from.
                if(pos.KW != 0 && pos.Manuell)
                {//manuell
                    date = pos.DateEnde;
                }
                else
                {//Ende - KWVorlauf
                    // The first position visited stays in the anchor's week; later ones move back
                    // KwVorlauf weeks. Example: with the end in week 20, KwVorlauf 1 and three
                    // non-manual positions, they get weeks 18, 19 and 20 in list order.
                    date = erstePos ? date : date.AddDays(-1 * 7 * PPSEinrichtung.GetEinrichtung().KwVorlauf);
                    //neue KW
                    pos.KW = Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                    //neue daten: anhand der KW neue aktuelle date angucken
                    pos.DateStart = GetDateFromWeekNumber(pos.KW, 0, GetKwJahr(date, pos.KW));
                    pos.DateEnde = GetDateFromWeekNumber(pos.KW, 4, GetKwJahr(date, pos.KW));
                }
                erstePos = false;
                pos.SetModified();

                TerminiertePositionen.Add(pos);
            }
            TerminiertePositionen.Reverse();
        }


        public static DateTime GetDateFromWeekNumber(int weekOfYear, int dayOfWeek, int year)
        {
            var jan1 = new DateTime(year, 1, 1);

            // DayOfWeek counts Sunday as 0, so this gives the Thursday of the Sunday-started week
            // that holds 1 January; that Thursday fixes where week 1 lies.
            var daysOffset = (int)DayOfWeek.Thursday - (int)jan1.DayOfWeek;
            var firstWeekDay = jan1.AddDays(daysOffset);

            var firstWeek = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(firstWeekDay, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

            var fwoc = weekOfYear;
            // If that Thursday is already in week 1, one week is subtracted before adding.
            // Otherwise it lies in the prior year's last week, and week N falls N weeks later.
            if(firstWeek == 1)
                fwoc = fwoc - 1;

            // Thursday minus 3 days is Monday, so day 0 is Monday and day 4 is Friday. Example: if
            // 1 January is a Thursday, week 3 with day 0 gives 1 January + 14 − 3 days.
            var customDay = firstWeekDay.AddDays(fwoc * 7).AddDays(-3 + dayOfWeek);

            return customDay;
        }

        // Early January dates in a high week number belong to the previous year's last week.
        private static int GetKwJahr(DateTime date, int kw)
        {
            return date.Month == 1 && kw > 50 ? date.Year - 1 : date.Year;
        }
        #endregion
    }
}
