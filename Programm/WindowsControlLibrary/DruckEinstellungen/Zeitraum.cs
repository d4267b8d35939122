/*
 * Defines the reporting periods as Zeitraum instances on EnumWrapper. GetZeitraum turns a chosen
 * period and a reference date into a start and an end DateTime. Calendar periods are worked out
 * from the date part of the reference, relative to its week, month, quarter or year. Alles spans
 * the fixed bounds Minimum to Maximum.
 */
using System;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.DruckEinstellungen
{
    /// <summary>
    /// Liefert die Zeiträume für Auswertungen
    /// </summary>
    public sealed class Zeitraum : EnumWrapper
	{

		#region statische Member Variablen
        public static readonly Zeitraum DieseWoche       = new Zeitraum(0,Sprachtools.Translate("Diese Woche"));
        public static readonly Zeitraum DieserMonat      = new Zeitraum(1,Sprachtools.Translate("Dieser Monat"));
		public static readonly Zeitraum DiesesQuartal    = new Zeitraum(2,Sprachtools.Translate("Dieses Quartal"));
		public static readonly Zeitraum DiesesJahr       = new Zeitraum(3,Sprachtools.Translate("Dieses Jahr"));
        public static readonly Zeitraum LetzteWoche      = new Zeitraum(4,Sprachtools.Translate("Letzte Woche"));
		public static readonly Zeitraum LetzterMonat     = new Zeitraum(5,Sprachtools.Translate("Letzter Monat"));
		public static readonly Zeitraum LetztesQuartal   = new Zeitraum(6,Sprachtools.Translate("Letztes Quartal"));
		public static readonly Zeitraum LetztesJahr      = new Zeitraum(7,Sprachtools.Translate("Letztes Jahr"));
        /// <summary>
        /// ZeitraumBereich has no branch in GetZeitraum, so passing it there throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static readonly Zeitraum ZeitraumBereich  = new Zeitraum(8,Sprachtools.Translate("Zeitraum"));
		public static readonly Zeitraum Alles			 = new Zeitraum(9,Sprachtools.Translate("Alles"));

		public static readonly DateTime Minimum = new DateTime(1800, 1, 1);
		public static readonly DateTime Maximum = new DateTime(2200, 12, 31, 23, 59, 59);
		
		#endregion

		#region statische Methoden
		public static void GetZeitraum(DateTime Datum, Zeitraum Zeitraum, out DateTime d1, out DateTime d2)
		{
			// Dropping the time of day makes every calendar d1 start at midnight.
			DateTime t1 = Datum.Date;

            if (Zeitraum == Zeitraum.DieseWoche)
            {
                // DayOfWeek counts Sunday as 0, so weeks run Sunday to Saturday. For example, a
                // Wednesday (3) goes back 3 days to Sunday, and d2 becomes the following Saturday.
                d1 = t1.AddDays(-(int)t1.DayOfWeek);
                d2 = d1.AddDays(6);
            }
            else if (Zeitraum == Zeitraum.DieserMonat)
            {
                d1 = new DateTime(t1.Year,t1.Month,1);
                d2 = d1.AddMonths(1).AddDays(-1);
            }
			else if (Zeitraum==Zeitraum.DiesesQuartal) 
			{
				// Integer division maps a month to the first month of its quarter. For month 8,
				// (8-1)/3*3+1 = 7; adding 3 months and subtracting a day then ends on the last day
				// of month 9.
				d1 = new DateTime(t1.Year,(t1.Month-1)/3*3+1,1);
				d2 = d1.AddMonths(3).AddDays(-1);
			}
            else if (Zeitraum == Zeitraum.DiesesJahr)
            {
                d1 = new DateTime(t1.Year, 1, 1);
                d2 = d1.AddYears(1).AddDays(-1);
            }
            else if (Zeitraum == Zeitraum.LetzteWoche)
            {
                d1 = t1.AddDays(-(int)t1.DayOfWeek-7);
                d2 = d1.AddDays(6);
            }
            else if (Zeitraum == Zeitraum.LetzterMonat)
            {
                // AddMonths crosses the year boundary, so in January this yields the first of
                // December of the previous year.
                d1 = (new DateTime(t1.Year, t1.Month, 1)).AddMonths(-1);
                d2 = d1.AddMonths(1).AddDays(-1);
            }
            else if (Zeitraum == Zeitraum.LetztesQuartal)
            {
                // In month 2 the current quarter starts in month 1, so going back 3 months gives
                // month 10 of the previous year.
                d1 = (new DateTime(t1.Year, (t1.Month - 1) / 3 * 3 + 1, 1)).AddMonths(-3);
                d2 = d1.AddMonths(3).AddDays(-1);
            }
            else if (Zeitraum == Zeitraum.LetztesJahr)
            {
                d1 = new DateTime(t1.Year - 1, 1, 1);
                d2 = d1.AddYears(1).AddDays(-1);
            }
            else if (Zeitraum == Zeitraum.Alles)
            {
                d1 = Minimum;
                d2 = Maximum;
            }
            else
				throw new ArgumentOutOfRangeException(Sprachtools.Translate("Zeitraum"));

            // For the calendar periods, d2 is still midnight of the last day at this point. This
            // moves it to 23:59:59 of that day, so a comparison using <= d2 includes the whole
            // last day.
            d2 = d2.AddHours(23).AddMinutes(59).AddSeconds(59);
        }
		#endregion
		#region private Methoden
        private Zeitraum(int id, string bez)
            : base(id, bez)
		{
		}
		#endregion
        #region Statics
        public static new Zeitraum GetByID(int val)
        {
            // Whatever the base lookup returns for an unknown ID is cast and passed through; there
            // is no not-found check here.
            return (Zeitraum)GetByID(typeof(Zeitraum), val);
        }

        public static new Zeitraum[] GetValues()
        {
            return (Zeitraum[])GetValues(typeof(Zeitraum));
        }

		#endregion		
	}
}
