/*
 * Models a shift record whose per-weekday Schichttag rows are versioned by validity dates, and
 * works out how many minutes of capacity a shift provides over a date range. Schicht loads and
 * saves its own columns, reloads its day rows after each save and lazily combines deviations
 * stored for the shift and for its category. GetKapazitaet walks the range day by day, taking
 * holidays from FeiertagTools and then applying whole-day and partial deviations. FeiertagTools
 * counts working days, computes movable feast dates and keeps one static holiday cache for one
 * Bundesland at a time; any change to that cache clears the working-day cache held by
 * Schichtabweichung.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;

using WindowsControlLibrary;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;

using Feiertag = Daten.Mgmt.Kalender.Feiertag;

namespace Mgmt.Kalender
{
  public class Schicht : LockableDatensatz
  {
    #region Static members

    static Schicht()
    {
      // Registers the table, key column and row factory once per type; the shared Cache is built
      // from this definition, so Definition must be assigned first.
      Definition = new TableDefinition<Schicht>("schicht", "SchichtID", (id, load) => { return new Schicht(id, load); },
        Sprachtools.Translate("Schicht"));
      Cache = new TableCache<Schicht>(Definition);
    }

    #endregion

    #region Felder

    /// <summary>
    /// Each text field starts with the current user's language code and an empty text; the stored
    /// JSON replaces these objects on load.
    /// </summary>
    private ZJson zjBemerkung = new ZJson(User.Current.IsoCode, "");
    private ZJson zjBezeichnung = new ZJson(User.Current.IsoCode, "");
    private ZJson zjMatchCode = new ZJson(User.Current.IsoCode, "");

    private string nummer;
    #endregion

    #region Konstruktion

    /// <summary>
    /// A new shift takes its creation and change timestamps from the database clock, draws the next
    /// sequential number and gets one day row per weekday, so every weekday always has a row before
    /// the first save.
    /// </summary>
    public Schicht()
    {
      Erstellungsdatum = dbConn.GetDateTime();
      Änderungsdatum = Erstellungsdatum;
      Nummer = new LaufnummerAlpha(NummerTyp.Schicht, "schicht", "aNummer").Nummer;
      Bezeichnung = Sprachtools.Translate("Neue Schicht");

      // Schichttage für alle Wochentage anlegen.
      foreach (Wochentag wt in EnumWrapper.GetValues<Wochentag>())
      {
        Schichttage.Add(new Schichttag(this, wt));
      }
    }

    #region Laden

    public Schicht(int ID, bool Load = true)
      : base(ID, Load)
    {
    }

    #endregion

    #endregion

    #region Felder

    public int KategorieID { get; set; } = KategorieTyp.Schichten.ID;
    public string Nummer
    {
      get { return nummer; }
      set
      {
        // The old and new values are logged before the field changes, so the history records the
        // actual transition.
        History.OnUpdateValue(Sprachtools.Translate("Nummer"), nummer, value);
        nummer = value;
      }
    }
    /// <summary>
    /// Item1 is the negative tolerance and Item2 the positive one, matching the Neg/Pos column
    /// pairs in GetSaveParameter and LoadFieldsRaw; new shifts default to minus 30 and plus 30.
    /// </summary>
    public ValueTuple<int?, int?> SollIstDiff { get; set; } = (-30, 30);
    public bool Pause1AutoMelden { get; set; } = true;
    public bool Pause2AutoMelden { get; set; } = true;

    public string Bezeichnung { get => zjBezeichnung.GetString(); set { History.OnUpdateValue(Sprachtools.Translate("Bezeichnung"), zjBezeichnung.GetString(), value); zjBezeichnung.SetString(value); } }
    public string Bemerkung
    {
      get { return zjBemerkung.GetString(); }
      set
      {
        // A full JSON value replaces the whole text object, and rich text is first reduced to
        // plain text and also replaces it; any other value only updates the text in the existing
        // object.
        if (ZJson.IsJSON(value))
        {
          ZJson zj = new ZJson(User.Current.IsoCode, value);
          zjBemerkung = zj;
        }
        else
        {
          if (RichTextConverter.IsRichText(value))
          {
            ZJson zj = new ZJson(User.Current.IsoCode, RichTextConverter.ConvertRtfToText(value));
            zjBemerkung = zj;
          }
          else
          {
            zjBemerkung.SetString(value);
          }
        }
      }
    }
    public DateTime Erstellungsdatum { get; private set; }
    public DateTime Änderungsdatum { get; private set; }

    public ValueTuple<int?, int?> PausendauerDiff { get; set; }
    public ValueTuple<int?, int?> SchichtstartDiff { get; set; }
    public ValueTuple<int?, int?> SchichtendeDiff { get; set; }
    
    public int? Pause1UnterbrechungsartID { get; set; }
    public int? Pause2UnterbrechungsartID { get; set; }

    private Kategorie kategorie;
    public Kategorie Kategorie
    {
      // The cached category is reused only while its ID still matches KategorieID; after
      // KategorieID changes, the next read loads the matching category.
      get { return (kategorie != null) && (kategorie.ID == KategorieID) ? kategorie : (kategorie = new Kategorie(KategorieID)); }
      set
      {
        kategorie = value;
        // Assigning null falls back to the default shift category instead of leaving the ID empty.
        KategorieID = value?.ID ?? KategorieTyp.Schichten.ID;
      }
    }

    public List<Schichttag> Schichttage { get; private set; } = new List<Schichttag>();
    private List<Schichtabweichung> abweichungen;
    public List<Schichtabweichung> Abweichungen
    {
      // Loaded on first access from two sources, deviations stored for this shift ID and those
      // stored for its category, then kept for every later read.
      get { return abweichungen ?? (abweichungen = Schichtabweichung.Load(AbweichungKontext.Schicht, ID).Concat(Schichtabweichung.Load(AbweichungKontext.Kategorie, KategorieID)).ToList()); }
    }

    #endregion
    #region Verwaltung

    public static TableDefinition<Schicht> Definition { get; }

    public static TableCache<Schicht> Cache { get; }

    public override TableDefinition TableDefinition { get { return Definition; } }

    /// <summary>
    /// Created on first access with the shift history module, so every setter that logs through
    /// History works even on records that were never saved.
    /// </summary>
    public override DatensatzHistory History { get { return base.History ?? (base.History = new DatensatzHistory(HistoryModul.Schicht, this)); } }
    #endregion

    #region Methoden

    public Schicht CreateCopy(DateTime GültigDatum)
    {
      // The object initializer runs after the parameterless constructor, so the copy gets its own
      // new number and timestamps, and its default day rows are replaced below.
      var copy = new Schicht
      {
        zjBezeichnung = zjBezeichnung.Clone(),
        zjBemerkung = zjBemerkung.Clone(),
        zjMatchCode = zjMatchCode.Clone(),
        KategorieID = KategorieID,
        SollIstDiff = SollIstDiff,
        PausendauerDiff = PausendauerDiff,
        SchichtstartDiff = SchichtstartDiff,
        SchichtendeDiff = SchichtendeDiff,
        Pause1AutoMelden = Pause1AutoMelden,
        Pause2AutoMelden = Pause2AutoMelden,
        Pause1UnterbrechungsartID = Pause1UnterbrechungsartID,
        Pause2UnterbrechungsartID = Pause2UnterbrechungsartID,
      };

      // Only day rows valid on GültigDatum are copied, and each copy is opened to the full date
      // range, so the new shift starts with a single, unbounded version per weekday.
      copy.Schichttage = Schichttage.Where(w => w.IsGültig(GültigDatum)).Select(s => s.CreateCopy(copy, DateTime.MinValue.Date, DateTime.MaxValue.Date)).ToList();

      return copy;
    }
    public override void Delete()
    {
      // An unsaved record has no rows, so there is nothing to delete.
      if (IsNew) return;

      if (!Editiermodus) throw new Exception("Editiermodus inaktiv");

      using (Transaction t = Transaction.Wrap(dbConn))
      {
        try
        {
          base.Delete();
          // Only deviations stored in the shift context are removed; deviations stored for the
          // category stay, since other shifts can share them.
          dbConn.DeleteMultipleRows("schichtabweichung", "eAbweichungKontext=" + AbweichungKontext.Schicht.ID.ToString() + " AND KontextID=" + ID.ToString());
        }
        catch (Exception ex)
        {
          // Any failure, including a foreign key still pointing at the shift, rolls back the whole
          // transaction and surfaces as a "still in use" error that keeps the cause as its inner
          // exception.
          t.Rollback();
          throw new ApplicationException(Sprachtools.Translate("Datensatz wird noch verwendet!"), ex);
        }
      }
    }
    protected override Parameter[] GetSaveParameter()
    {
      List<Parameter> l = new List<Parameter>();

      l.Add(new Parameter("aNummer", Nummer));
      l.Add(new Parameter("aBezeichnung", zjBezeichnung.JSON));
      l.Add(new Parameter("aMatchCode", zjMatchCode.JSON));
      l.Add(new Parameter("aBemerkung", zjBemerkung.JSON));
      l.Add(new Parameter("dateErstellt", Erstellungsdatum));

      l.Add(new Parameter("StrukturID", KategorieID));

      l.Add(new Parameter("SollIstDiffPos", SollIstDiff.Item2));
      l.Add(new Parameter("SollIstDiffNeg", SollIstDiff.Item1));
      l.Add(new Parameter("PausendauerDiffPos", PausendauerDiff.Item2));
      l.Add(new Parameter("PausendauerDiffNeg", PausendauerDiff.Item1));
      l.Add(new Parameter("SchichtstartDiffPos", SchichtstartDiff.Item2));
      l.Add(new Parameter("SchichtstartDiffNeg", SchichtstartDiff.Item1));
      l.Add(new Parameter("SchichtendeDiffPos", SchichtendeDiff.Item2));
      l.Add(new Parameter("SchichtendeDiffNeg", SchichtendeDiff.Item1));
      l.Add(new Parameter("Pause1UnterbrechungsartID", Pause1UnterbrechungsartID));
      l.Add(new Parameter("Pause2UnterbrechungsartID", Pause2UnterbrechungsartID));

      // Packs the two flags into one bit field: bit 1 for the first break, bit 2 for the second,
      // so both set gives 3 and only the second gives 2.
      l.Add(new Parameter("eOptionen", (Pause1AutoMelden ? 1 : 0) + (Pause2AutoMelden ? 2 : 0)));


      return l.ToArray();
    }
    protected override void LoadFieldsRaw(IDataReaderEx rd)
    {
      Nummer = rd.GetString("aNummer");
      zjBezeichnung = new ZJson(User.Current.IsoCode, rd.GetString("aBezeichnung"));
      zjMatchCode = new ZJson(User.Current.IsoCode, rd.GetString("aMatchCode"));
      zjBemerkung = new ZJson(User.Current.IsoCode, rd.GetString("aBemerkung"));
      // A missing category column falls back to the default shift category, the same value the
      // Kategorie setter uses for null.
      KategorieID = rd.IsDBNull("StrukturID") ? KategorieTyp.Schichten.ID : rd.GetInt32("StrukturID");
      Erstellungsdatum = rd.GetDateTime("dateErstellt");
      Änderungsdatum = rd.GetDateTime("dateGeaendert");

      SollIstDiff = (rd.GetNullableInt("SollIstDiffNeg"), rd.GetNullableInt("SollIstDiffPos"));
      PausendauerDiff = (rd.GetNullableInt("PausendauerDiffNeg"), rd.GetNullableInt("PausendauerDiffPos"));
      SchichtstartDiff = (rd.GetNullableInt("SchichtstartDiffNeg"), rd.GetNullableInt("SchichtstartDiffPos"));
      SchichtendeDiff = (rd.GetNullableInt("SchichtendeDiffNeg"), rd.GetNullableInt("SchichtendeDiffPos"));
      Pause1UnterbrechungsartID = rd.GetNullableInt("Pause1UnterbrechungsartID");
      Pause2UnterbrechungsartID = rd.GetNullableInt("Pause2UnterbrechungsartID");

      int o = rd.GetInt32("eOptionen");
      Pause1AutoMelden = o.HasFlag(1);
      Pause2AutoMelden = o.HasFlag(2);

      // Day rows are reloaded with every record load, so Schichttage always reflects all stored
      // versions, not only those valid today.
      Schichttage = Schichttag.Load(this);
    }
    protected override void SavePost(bool OnlyIfModified)
    {
      // Nach dem Speichern sind ggf. Datensätze neu einzufügen bzw. bisherige mit Gültig-Datum zu versehen.
      // Dafür alle heute und ggf. neu gültigen Datensätze heranziehen.
      DateTime now = DbConnection.Current.GetDate();
      DateTime heute = now.Date;

      // Only day rows valid today take part; rows valid only in the past or future are left
      // untouched.
      foreach (var w in Schichttage.Where(w => w.IsGültig(heute)))
      {
        now = Erstellungsdatum;
        // A shift created today has no history worth keeping, so its day rows are just saved in
        // place instead of being versioned.
        if (now.Date == heute)
        {
          w.Save(true);
          continue;
        }

        if (w.IsNew || w.Modified)
        {
          // Closes every older version of this weekday that still runs into the new row's start by
          // ending it the day before. The range check against dateGueltigVon skips rows that are
          // already closed to an empty range, and a start date of DateTime.MinValue is written
          // unchanged because subtracting a day from it would throw. For example, a row valid from
          // day D ends older rows at D minus one.
          dbConn.nonquery($" UPDATE schichttag SET dateGueltigBis = {(w.GültigVonDatum.Date.AddDays((w.GültigVonDatum.Date == DateTime.MinValue.Date) ? 0 : -1)).DateTimeToDBValueApostr()}" +
                          $" WHERE SchichtID = {ID}" +
                          $" AND eWochentag = {w.Wochentag.ID}" +
                          " AND dateGueltigBis >= " + w.GültigVonDatum.Date.DateTimeToDBValueApostr() +
                          " AND dateGueltigBis >= dateGueltigVon");
          // Neuen Datensatz gültig ab Datum des neuen Datensatzes.
          if (w.IsNew) w.Save();
          else w.CreateCopy(this).Save();
        }
      }
      // Reloading picks up the closed versions and any newly inserted copies, keeping Schichttage
      // in line with the database.
      Schichttage = Schichttag.Load(this);
    }

    /// <summary>
    /// Ermittelt die von der Schicht gelieferte Kapazität in Minuten zwischen VonDatum und BisDatum.
    /// </summary>
    /// <param name="VonDatum">Von-Datum, einschließlich.</param>
    /// <param name="BisDatum">Bis-Datum, einschließlich.</param>
    /// <param name="SchichtKapazität">Out: Kapazität anhand der eingespeicherten Schichtzeiten</param>
    /// <param name="AbweichungKapazität">Out: Kapazität anhand der eingespeicherten Abweichungen</param>
    public void GetKapazitaet(DateTime VonDatum, DateTime BisDatum, out int SchichtKapazität, out int AbweichungKapazität)
    {
      // Both totals start at zero, so an empty range or a shift with no matching day rows yields
      // zero for both.
      SchichtKapazität = 0;
      AbweichungKapazität = 0;

      // Gültige Feiertage im gegebenen Zeitraum ermitteln
      var feiertage = FeiertagTools.GetGültigeFeiertage(VonDatum, BisDatum);

      // Über die übergebenen Datumsangaben loopen:
      for (DateTime datum = VonDatum; datum <= BisDatum; datum = datum.AddDays(1))
      {
        // Einen im Zeitraum [datum, datum] gültigen Schichttag ermitteln.
        var schichtTag = Schichttage.Where(w => w.Wochentag == datum.Wochentag() && w.IsGültig(datum)).FirstOrDefault();
        // Days with no valid row for their weekday add nothing to either total.
        if (schichtTag != null)
        {
          // Ermitteln ob ein gültiger Feiertag vorliegt.
          // Falls ja: Abweichungen im ganzen Schichtbereich haben Vorrang vor Feiertagen.

          int schichtdauer = schichtTag.GetDauer(Schichttag.Dauertyp.SchichtAbzglPausen);

          // Gültige Abweichungen im gegebenen Kontext
          var abweichungen = Abweichungen.Where(w => w.BetrifftTag(datum)).ToList();

          // Falls ein Freier Tag vorliegt, muss auf jeden Fall noch ein Arbeitstag vorliegen (Prio),
          // falls kein Arbeitstag vorliegt dann wird es von der Kapazität der Schicht subtrahiert!
          bool freierTag = abweichungen.Select(s => s.AbweichungTyp).Contains(AbweichungTyp.FreierTag);
          bool arbeitstag = abweichungen.Select(s => s.AbweichungTyp).Contains(AbweichungTyp.Arbeitstag);

          bool ermittleAbweichungen = false;
          // On a normal working day the full shift length counts. A free-day deviation with no
          // work-day deviation then cancels it in AbweichungKapazität, so the two totals add up to
          // zero and partial deviations are skipped.
          if (schichtTag.IsAktiv && !feiertage.ContainsKey(datum))
          {
            SchichtKapazität += schichtdauer;
            ermittleAbweichungen = true;
            if (freierTag && !arbeitstag)
            {
              AbweichungKapazität -= schichtdauer;
              ermittleAbweichungen = false;
            }
          }
          else
          {
            // An inactive day or a holiday only counts when a work-day deviation puts the shift
            // back on, and then only in AbweichungKapazität.
            if (arbeitstag)
            {
              AbweichungKapazität += schichtdauer;
              ermittleAbweichungen = true;
            }
          }

          // Die Abweichungen, welche nicht den ganzen Schichttag betreffen, müssen zusätzlich im Detail ausgewertet werden,
          //  um festzustellen, ob die Abweichung länger oder kürzer als die Pausenzeit ist!
          if (ermittleAbweichungen)
          {
            // Partial deviations are compared with the shift time of that day; whole-shift
            // deviations were already handled above.
            foreach (var a in abweichungen.Where(w => !w.AbweichungTyp.GanzeSchicht))
            {
              Mgmt.EinsatzPlanung.Zeitspanne zpAbweichung = a.Uhrzeit.ToZeitspanne(datum, null);

              Mgmt.EinsatzPlanung.Zeitspanne zpSchichtzeit;

              zpSchichtzeit = schichtTag.Schichtzeit.ToZeitspanne(datum, null);

              // Durchschnittszeit in Minuten
              int durchschnittszeit = Math.Max(0, (int)(Util.Min(zpAbweichung.Bis, zpSchichtzeit.Bis) - Util.Max(zpAbweichung.Von, zpSchichtzeit.Von)).TotalMinutes);

              if (a.AbweichungTyp == AbweichungTyp.MehrArbeit)
              {
                // Extra work counts only the part outside the shift: a shift from 8 to 16 with
                // extra work from 15 to 18 gives 180 minus 60, so plus 120.
                AbweichungKapazität += (int)(zpAbweichung.Bis - zpAbweichung.Von).TotalMinutes - durchschnittszeit;
              }
              else if (a.AbweichungTyp == AbweichungTyp.WenigerArbeit)
              {
                // Reduced work removes only the part inside the shift: a deviation from 7 to 9
                // against a shift from 8 to 16 removes 60 minutes.
                AbweichungKapazität -= durchschnittszeit;
              }
            }
          }
        }
      }
    }

    public override string ToString()
    {
      return Nummer + " - " + Bezeichnung;
    }

    #endregion

    #region Lookup

    public static int GetID(string Nummer)
    {
      // The number is converted to a database literal before it is put into the query.
      using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx("SELECT SchichtID FROM schicht WHERE aNummer=" + Nummer.ValueToDBValue()))
      {
        // Throws instead of returning a default ID when no shift has this number.
        if (rd.Read()) return rd.GetInt32("SchichtID");
        else throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Schicht wurde nicht gefunden!"));
      }
    }

    #endregion
  }

  public static class FeiertagTools
  {
    #region Reguläre Arbeitstage

    // Anzahl der Arbeitstage im gegebenen Zeitraum [begin, end]
    public static int CountWerktage(DateTime Von, DateTime Bis)
    {
      // A reversed range is swapped, counted the same way and returned as a negative number.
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
        // Counts every date from Von to Bis inclusive, minus holidays and weekend days; a Monday
        // to the following Monday with no holidays gives 6.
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
      // Distance from 23 November to the Wednesday of that week. Zero or positive means that
      // Wednesday is not before the 23rd, so a week is taken off: a Sunday gives 3 minus 7, which
      // is the 19th, a Wednesday gives the 16th, and a Saturday gives minus 3, which is the 20th.
      var shift = 3 - (int)date.DayOfWeek;

      return shift >= 0 ? date.AddDays(-7 + shift) : date.AddDays(shift); // Mittwoch vor dem 23. November.
    }

    public static DateTime GetOstersonntag(int Jahr)
    {
      double osterTag = GetOstersonntagValue(Jahr);
      // Turns the result, counted from the day before 1 March, into a day of the year: in a leap
      // year 60 plus 31 gives 91.
      var dayOfYear = new DateTime(Jahr, 3, 1).DayOfYear - 1 + osterTag;
      var monat = 0;

      // Subtracts whole months until the remainder is zero or negative. For 91 this takes off
      // January 31, February 29 and March 31 to reach 0 in month 3, so the day is 31 plus 0, which
      // is 31 March; a value of 92 would end at minus 29 in month 4, giving April 30 minus 29,
      // which is 1 April.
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

      // If the computed date is a Saturday, it is moved to the following day.
      if (result.DayOfWeek == DayOfWeek.Saturday) { result = result.AddDays(1); }

      return result.Date;
    }

    /// <summary>
    /// Applies the Gauss Easter formula and returns Easter Sunday as a day counted from the end of
    /// February, so 31 means 31 March and 32 means 1 April.
    /// </summary>
    private static int GetOstersonntagValue(int Jahr)
    {
      var mondschaltung = 0;
      var sonnenschaltung = 0;

      // Years after 1582 get century-based lunar and solar corrections; earlier years use the
      // fixed values of the Julian calendar.
      if (Jahr > 1582)
      {
        double saekularzahl = Math.Floor((double)(Jahr / 100));
        mondschaltung = 15 + (int)Math.Floor(((3 * saekularzahl) + 3) / 4) - (int)Math.Floor(((8 * saekularzahl) + 13) / 25);
        sonnenschaltung = 2 - (int)Math.Floor(((3 * saekularzahl) + 3) / 4);
      }
      else
      {
        mondschaltung = 15;
        sonnenschaltung = 0;
      }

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
    /// The only holiday cache, valid for the single Bundesland stored next to it.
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
      // Times of day are dropped so that holidays on the first and last day of the range match by
      // date.
      Von = Von.Date;
      Bis = Bis.Date;
      var result = new Dictionary<DateTime, string>();
      var fs = GetFeiertage(BundeslandID);
      // Each holiday is checked for every calendar year the range touches, because its date can
      // differ from year to year.
      for (int year = Von.Year; year <= Bis.Year; ++year)
      {
        foreach (Feiertag f in fs)
        {
          if (f.IsGültig(year))
          {
            DateTime? date = f.GetDatum(year);
            if (date.HasValue && date.Value >= Von && date.Value <= Bis)
            {
              try
              {
                // When two holidays fall on the same date, the first one found keeps its name and
                // the duplicate key is ignored.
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
      // Asking for a different Bundesland rebuilds the cache. The handler is detached from the old
      // cache first so that only the current cache reports changes; a null ID selects holidays
      // stored without a Bundesland.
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
      // Working-day results derived from holidays become stale when holidays change, so that cache
      // is cleared.
      Schichtabweichung.ResetArbeitstageCache();
    }

    public static Feiertag GetFeiertag(int FeiertagID, int? BundeslandID)
    {
      return GetFeiertage(BundeslandID).Where(w => w.ID == FeiertagID).FirstOrDefault();
    }

    #endregion Feiertage
  }
}
