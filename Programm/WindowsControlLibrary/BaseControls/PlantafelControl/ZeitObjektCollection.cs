/*
 * Builds and draws the time header of a planning board. InitObjekte splits the context's date
 * range into month, week, day or hour segments, chosen by the display mode's pixel density.
 * DrawZeit paints those segments and collects the x positions of guide lines. Both work on the
 * same list of segments, so InitObjekte must run again before DrawZeit whenever the range or the
 * mode changes. Reset disposes the old segments first. Culture settings for weeks and day names
 * are captured once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    public class ZeitObjektCollection
    {
        private DateTime firstDayOfMonth => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public PlantafelKontext Kontext { get; }
        public List<int> Hilfslinien { get; } = new List<int>();

        /// <summary>
        /// Culture data is read only here, so a later change of the current culture does not affect
        /// the week numbers or day names of this instance.
        /// </summary>
        public ZeitObjektCollection(PlantafelKontext Kontext)
        {
            tage = new string[CultureInfo.CurrentCulture.DateTimeFormat.DayNames.Length];
            this.Kontext = Kontext;
            var df = CultureInfo.CurrentCulture.DateTimeFormat;
            calendar = CultureInfo.CurrentCulture.Calendar;
            calendarWeekRule = df.CalendarWeekRule;
            firstDayOfWeek = df.FirstDayOfWeek;
            df.DayNames.CopyTo(tage, 0);
        }

        private readonly Calendar calendar;
        private readonly CalendarWeekRule calendarWeekRule;
        private readonly DayOfWeek firstDayOfWeek;
        /// <summary>
        /// Weekday names indexed by (int)DayOfWeek, so index 0 holds Sunday's name.
        /// </summary>
        private readonly string[] tage;
        private readonly List<ZeitObjekt> zeitObjekte = new List<ZeitObjekt>();

        public void InitZeitDimension()
        {
        }

        /// <summary>
        /// Returns the total header width in pixels: the right edge of the last segment, or 0 when
        /// the range produces no segment.
        /// </summary>
        public int InitObjekte()
        {
            Reset();
            var originalStart = Kontext.StartDatum.Date;
            // One day is added so the end date is fully included; every loop below treats
            // endeDatum as an exclusive bound.
            var endeDatum = Kontext.EndeDatum.Date.AddDays(1);
            // The branch is chosen by threshold. The month branch covers Monat_groß and
            // Monat_klein (6 and 3 px/day), the week branch covers Woche_groß and Woche_klein, the
            // day branch covers Tag_groß and Tag_klein, and the hour branch takes the rest.
            if (Kontext.Zeitanzeigemodus.MinPixelPerDay <= Zeitanzeigemodus.Monat_groß.MinPixelPerDay)
            {
                // Steps by whole months from the first day of the start month, and each segment is
                // clamped to the range with Max and Min. Example: 15 March to 10 April gives the
                // segments 15 March–1 April and 1 April–11 April.
                for (var x = originalStart.FirstDayInMonth(); x < endeDatum; x = x.AddDays(DateTime.DaysInMonth(x.Year, x.Month)))
                {
                    var txt = Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Monat_klein
                        ? x.ToString("MMMM") + "\r\n" + x.Year
                        : x.ToString("MMMM") + "\r\n" + x.ToShortDateString() + " - " + x.AddDays(DateTime.DaysInMonth(x.Year, x.Month) - 1).ToShortDateString();

                    zeitObjekte.Add(new ZeitObjekt(
                        this,
                        x.Max(originalStart),
                        x.AddDays(DateTime.DaysInMonth(x.Year, x.Month)).Min(endeDatum),
                        txt,
                        Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Monat_groß ? 10 : 8,
                        Color.Black));
                }
            }
            else if (Kontext.Zeitanzeigemodus.MinPixelPerDay <= Zeitanzeigemodus.Woche_groß.MinPixelPerDay)
            {
                var tx1 = "KW".Translate();
                // Steps by 7 days from the date VorherigerWochentag returns for the start date;
                // each label combines the culture's week number with the week's first and last
                // day.
                for (var x = originalStart.VorherigerWochentag(firstDayOfWeek); x < endeDatum; x = x.AddDays(7))
                {
                    var txt = Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Woche_klein
                        ? tx1 + " " + calendar.GetWeekOfYear(x, calendarWeekRule, firstDayOfWeek) + "\r\n" + x.Day + "." + x.Month + ". - " + x.AddDays(6).Day + "." + x.AddDays(6).Month + "."
                        : tx1 + " " + calendar.GetWeekOfYear(x, calendarWeekRule, firstDayOfWeek) + "\r\n" + x.ToShortDateString() + " - " + x.AddDays(6).ToShortDateString();

                    zeitObjekte.Add(new ZeitObjekt(
                        this,
                        x.Max(originalStart),
                        x.AddDays(7).Min(endeDatum),
                        txt,
                        Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Woche_groß ? 10 : 8,
                        Color.Black));
                }
            }
            else if (Kontext.Zeitanzeigemodus.MinPixelPerDay <= Zeitanzeigemodus.Tag_groß.MinPixelPerDay)
            {
                for (var x = originalStart; x < endeDatum; x = x.AddDays(1))
                {
                    zeitObjekte.Add(new ZeitObjekt(
                        this,
                        x.Max(originalStart),
                        x.AddDays(1).Min(endeDatum),
                        tage[(int)x.DayOfWeek] + (Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Tag_klein ? "\r\n" : ", ") + x.ToShortDateString(),
                        10,
                        Kontext.Feiertage.ContainsKey(x) ? Color.Red : Color.Black));
                }
            }
            else
            {
                // Hourly segments; holiday colouring checks the date part, so every hour of a
                // holiday is drawn red.
                for (var x = originalStart; x < endeDatum; x = x.AddHours(1))
                {
                    zeitObjekte.Add(new ZeitObjekt(
                        this,
                        x.Max(originalStart),
                        x.AddHours(1).Min(endeDatum),
                        x.ToShortDateString() + "\r\n" + x.ToString("HH:mm"),
                        Kontext.Zeitanzeigemodus == Zeitanzeigemodus.Stunde_groß ? 10 : 8,
                        Kontext.Feiertage.ContainsKey(x.Date) ? Color.Red : Color.Black));
                }
            }

            var lastObjekt = zeitObjekte.LastOrDefault();
            return lastObjekt != null ? lastObjekt.LocationX + lastObjekt.Width : 0;
        }

        public void DrawZeit(Graphics Graphics, Size GraphicsSize, Point MaxOffset, Point ScrollOffset)
        {
            // Guide lines are rebuilt on each draw, and only from segments whose Draw returns
            // true.
            Hilfslinien.Clear();

            foreach (var ele in zeitObjekte)
            {
                if (ele.Draw(Graphics, GraphicsSize, ScrollOffset.X))
                {
                    Hilfslinien.AddRange(ele.GetHilfslinien());
                }
            }

            // The closing line at MaxOffset.X is left out only in Woche_klein mode when the end
            // date is not a Sunday (DayOfWeek 0).
            if (Kontext.Zeitanzeigemodus != Zeitanzeigemodus.Woche_klein || Kontext.EndeDatum.DayOfWeek == 0)
            {
                Hilfslinien.Add(MaxOffset.X);
            }

            // Shades everything left of the data-state time with black at alpha 140; the offset is
            // shifted by the horizontal scroll so the shade stays aligned with the scrolled
            // content.
            Graphics.FillRectangle(new SolidBrush(Color.FromArgb(140, 0, 0, 0)), new Rectangle(0, 0, Kontext.Zeit2Offset(Kontext.ZeitDatenstand.Value) - ScrollOffset.X, GraphicsSize.Height));
        }

        /// <summary>
        /// Segments are disposed before the list is cleared; InitObjekte calls this on every
        /// rebuild.
        /// </summary>
        public void Reset()
        {
            foreach (var ele in zeitObjekte)
            {
                ele.Dispose();
            }

            zeitObjekte.Clear();
            Hilfslinien.Clear();
        }
    }
}
