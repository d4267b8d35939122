/*
 * Counts working days, computes Easter Sunday and the Wednesday before 23 November, and lists the
 * holidays of a Bundesland within a date range. Every holiday lookup goes through GetFeiertage,
 * which keeps one static table cache for the last requested BundeslandID and rebuilds it when
 * another ID is asked for. When that table changes, the working-day cache of Schichtabweichung is
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DatabaseLibrary.Base;

using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Mandanten;

using Feiertag = Daten.Mgmt.Kalender.Feiertag;

namespace Mgmt.Kalender
{
  // Aus der älteren Fassung Kopien/Schicht.cs übernommen: die gebaute Fassung von Schicht und Feiertag ruft FeiertagTools auf.
  public static class FeiertagTools
  {
    #region Reguläre Arbeitstage

    // Anzahl der Arbeitstage im gegebenen Zeitraum [begin, end]
    public static int CountWerktage(DateTime Von, DateTime Bis)
    {
      // Both ends count. A reversed range is swapped and its count negated, so Friday back to
      // Monday of a week without holidays gives -5.
      if (Von.Date > Bis.Date)
      {
        var temp = Von;
        Von = Bis;
        Bis = temp;
        return Enumerable.Range(0, 1 + Bis.Date.Subtract(Von.Date).Days)
          .Select(offset => Von.Date.AddDays(offset))
          .Except(GetGültigeFeiertage(Von.Date, Bis.Date).Keys)
          .Where(w => !w.DayOfWeek.IsWochenende())
          .Count() * -1;
      }
      else
      {
        // Holidays of the client's default Bundesland and days marked by IsWochenende are removed
        // from the listed calendar days.
        return Enumerable.Range(0, 1 + Bis.Date.Subtract(Von.Date).Days)
          .Select(offset => Von.Date.AddDays(offset))
          .Except(GetGültigeFeiertage(Von.Date, Bis.Date).Keys)
          .Where(w => !w.DayOfWeek.IsWochenende())
          .Count();
      }
    }

    public static DateTime GetBussBettag(int Jahr)
    {
      var date = new DateTime(Jahr, 11, 23);
      // If 23 November is a Thursday, shift is -1, giving 22 November; if it is a Wednesday, shift
      // is 0, giving 16 November.
      var shift = 3 - (int)date.DayOfWeek;

      return shift >= 0 ? date.AddDays(-7 + shift) : date.AddDays(shift); // Mittwoch vor dem 23. November.
    }

    public static DateTime GetOstersonntag(int Jahr)
    {
      double osterTag = GetOstersonntagValue(Jahr);
      // osterTag counts March days onward (32 is 1 April), so adding the days before 1 March
      // yields Easter's day of the year.
      var dayOfYear = new DateTime(Jahr, 3, 1).DayOfYear - 1 + osterTag;
      var monat = 0;

      // Month lengths are subtracted until the remainder is zero or less, and DaysInMonth of that
      // month plus the remainder is the day: for 2024, 91 minus 31, 29 and 31 leaves 0, giving 31
      // March.
      while (dayOfYear > 0)
      {
        dayOfYear -= DateTime.DaysInMonth(Jahr, monat + 1);
        monat++;
      }

      var tag = 0;
      var month = monat;
      if (dayOfYear > 0) { tag = 1; }
      var day = DateTime.DaysInMonth(Jahr, monat) + (int)Math.Floor(dayOfYear) + tag;

      DateTime result = new DateTime(Jahr, month, day);

      if (result.DayOfWeek == DayOfWeek.Saturday) { result = result.AddDays(1); }

      return result.Date;
    }

    private static int GetOstersonntagValue(int Jahr)
    {
      var mondschaltung = 0;
      var sonnenschaltung = 0;

      if (Jahr > 1582)
      {
        // Jahr / 100 is integer division; for 2024 this gives mondschaltung 24 and sonnenschaltung
        // -13.
        double saekularzahl = Math.Floor((double)(Jahr / 100));
        mondschaltung = 15 + (int)Math.Floor(((3 * saekularzahl) + 3) / 4) - (int)Math.Floor(((8 * saekularzahl) + 13) / 25);
        sonnenschaltung = 2 - (int)Math.Floor(((3 * saekularzahl) + 3) / 4);
      }
      else
      {
        mondschaltung = 15;
        sonnenschaltung = 0;
      }

      // For 2024: keim 4, korrektur 0, ostergrenze 25, ersterSonntag 3, entfernung 6, result 31.
      var mondparameter = Jahr % 19;
      var keim = ((19 * mondparameter) + mondschaltung) % 30;
      var korrektur = (keim + (mondparameter / 11)) / 29;
      var ostergrenze = 21 + keim - korrektur;
      var ersterSonntag = 7 - ((Jahr + (int)Math.Floor((decimal)Jahr / 4) + sonnenschaltung) % 7);
      var entfernung = 7 - (ostergrenze - ersterSonntag) % 7;

      return ostergrenze + entfernung;
    }

    #endregion Reguläre Arbeitstage

    #region Feiertage

    /// <summary>
    /// Holds one Bundesland at a time; a null ID selects holidays without a Bundesland.
    /// </summary>
    private static TableCache<Feiertag> cache;
    private static int? cache_bundeslandID;

    public static bool IsGültigerFeiertag(DateTime Datum)
    {
      return IsGültigerFeiertag(Datum, Mandant.Current.DefaultBundID);
    }

    public static bool IsGültigerFeiertag(DateTime Datum, int? BundeslandID)
    {
      return GetGültigeFeiertage(Datum, Datum, BundeslandID).Count > 0;
    }

    public static Dictionary<DateTime, string> GetGültigeFeiertage(DateTime Von, DateTime Bis)
    {
      return GetGültigeFeiertage(Von, Bis, Mandant.Current.DefaultBundID);
    }

    public static Dictionary<DateTime, string> GetGültigeFeiertage(DateTime Von, DateTime Bis, int? BundeslandID)
    {
      Von = Von.Date;
      Bis = Bis.Date;
      var result = new Dictionary<DateTime, string>();
      var fs = GetFeiertage(BundeslandID);
      for (int year = Von.Year; year <= Bis.Year; ++year)
      {
        foreach (Feiertag f in fs)
        {
          if (f.IsGültig(year))
          {
            DateTime? date = f.GetDatum(year);
            if (date.HasValue && date.Value >= Von && date.Value <= Bis)
            {
              // If two holidays share a date, the first keeps its Bezeichnung.
              try
              {
                result.Add(date.Value, f.Bezeichnung);
              }
              catch
              {
                // Datum bereits vorhanden
              }
            }
          }
        }
      }

      return result;
    }

    public static List<Feiertag> GetFeiertage(int? BundeslandID)
    {
      // The old cache's Changed handler is detached before it is replaced.
      if ((cache == null) || (cache_bundeslandID != BundeslandID))
      {
        if (cache != null) cache.Changed -= Cache_Changed;
        cache_bundeslandID = BundeslandID;
        var tdef = Feiertag.Definition;
        var where = cache_bundeslandID.HasValue ? "WHERE BundeslandID=" + cache_bundeslandID.ToString() : "WHERE BundeslandID IS NULL";
        cache = new TableCache<Feiertag>(tdef, where, f => f.BundeslandID == cache_bundeslandID);
        cache.Changed += Cache_Changed;
      }

      return cache.LoadAll().ToList();
    }

    private static void Cache_Changed(object sender, EventArgs e)
    {
      Schichtabweichung.ResetArbeitstageCache();
    }

    public static Feiertag GetFeiertag(int FeiertagID, int? BundeslandID)
    {
      return GetFeiertage(BundeslandID).Where(w => w.ID == FeiertagID).FirstOrDefault();
    }

    #endregion Feiertage
  }
}
