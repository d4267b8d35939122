using System;

namespace WindowsControlLibrary.Belege
{
    /// <summary>Datums- und Wochentag-Helfer auf <see cref="DayOfWeek"/> und <see cref="DateTime"/>.</summary>
    public static class DatumExtension
    {
        public static bool IsWochenende(this DayOfWeek Tag) => Tag == DayOfWeek.Saturday || Tag == DayOfWeek.Sunday;

        /// <summary>Der Tag selbst, wenn er auf den Wochentag fällt, sonst der nächste solche Tag danach.</summary>
        public static DateTime NächsterWochentag(this DateTime Datum, DayOfWeek Wochentag)
            => Datum.AddDays(((int)Wochentag - (int)Datum.DayOfWeek + 7) % 7);

        public static DateTime FirstDayInMonth(this DateTime Datum) => new DateTime(Datum.Year, Datum.Month, 1);

        public static DateTime LastDayInMonth(this DateTime Datum)
            => new DateTime(Datum.Year, Datum.Month, DateTime.DaysInMonth(Datum.Year, Datum.Month));
    }
}
