/*
 * Works out the planned state of one resource for one day in a deployment plan. The constructor
 * finds the absences that cover the date. From the shift plan assignment, the week number and the
 * weekday it also finds the shift, the shift day and the shift deviations. Init then runs through
 * a priority chain: inactive resource, missing plan or shift, inactive day, holiday, deviations,
 * whole-day absences, then vacation. It fills interval collections in the parent day's Zeitkonto
 * and records Status, Bezeichnung, Color and Kürzel, and each later SetStatus call overwrites the
 * earlier one. GetBeschreibung builds a multi-line text from these results, and GetKapazität turns
 * the filled Zeitkonto collections into presence and absence spans, so it should only be called
 * after construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PersonalModul.Arbeitszeiterfassung;
using PersonalModul.PersonalEinrichtung;
using Fehlzeitart = PersonalModul.PersonalEinrichtung.Fehlzeitart;
using Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace Mgmt.EinsatzPlanung
{
  public class SollTag
  {
    public SollTag(EinsatzplanungTag Parent, SollSchichtplanZuordnung SchichtplanZuordnung = null, byte? Wochennummer = null, byte? Wochenanzahl = null)
    {
      this.Parent = Parent;
      this.SchichtplanZuordnung = SchichtplanZuordnung;
      this.Wochennummer = Wochennummer;
      this.Wochenanzahl = Wochenanzahl;

      // Compares dates only, so an absence counts if any part of its date range includes this day;
      // an open end (BisDatum null) is treated as lasting indefinitely.
      Abwesenheiten = this.Parent.Parent.Abwesenheiten.Where(w => Parent.Datum >= w.VonDatum.Date && Parent.Datum <= (w.BisDatum ?? DateTime.MaxValue).Date).ToList();
      var wochentag = Parent.Datum.Wochentag();

      // Takes the first assignment of the plan that names a shift and matches this week number,
      // weekday and date validity; without a plan assignment everything below stays null.
      SchichtZuordnung = SchichtplanZuordnung?.Schichtplan.SchichtZuordnungen.Where(w => w.SchichtID != null && w.Wochennummer == Wochennummer && w.Wochentag == wochentag && w.IsGültig(Parent.Datum)).FirstOrDefault();
      // The cast cannot fail on null because the filter above only accepts assignments with a
      // SchichtID.
      Schicht = SchichtZuordnung == null ? null : Kalender.Schicht.Cache.Get((int)SchichtZuordnung.SchichtID, true);
      Schichttag = Schicht == null ? null : Schicht.Schichttage.Where(w => w.Wochentag == wochentag && w.IsGültig(Parent.Datum)).FirstOrDefault();
      // Keeps an empty list rather than null when there is no shift, so Init and GetBeschreibung
      // can use Count without a null check.
      Abweichungen = Schicht == null ? new() : Schicht.Abweichungen.Where(w => w.BetrifftTag(Parent.Datum)).ToList();

      // Must run last, because Init reads every property assigned above.
      Init();
    }

    public EinsatzplanungTag Parent { get; }
    public SollSchichtplanZuordnung SchichtplanZuordnung { get; }
    public byte? Wochennummer { get; }
    public byte? Wochenanzahl { get; }
    public Kalender.SchichtZuordnung SchichtZuordnung { get; }
    public Kalender.Schicht Schicht { get; }
    public Kalender.Schichttag Schichttag { get; }
    public SollStatus Status { get; private set; }
    public string Bezeichnung { get; private set; }
    public Color? Color { get; private set; }
    public string Kürzel { get; private set; }
    public List<Abwesenheit> Abwesenheiten { get; }
    public List<Kalender.Schichtabweichung> Abweichungen { get; }

    void Init()
    {
      // When several vacations overlap the day, the one with the lowest ID decides.
      var urlaub = Abwesenheiten.Where(w => w is Urlaub).OrderBy(o => o.ID).FirstOrDefault() as Urlaub;
      // Half-day handling applies only on the first day (halbtagsVon) or last day (halbtagsBis) of
      // the vacation; any other day of a half-day vacation counts in full.
      var halbtagsVon = urlaub != null && urlaub.HalbtagsVon && urlaub.VonDatum == Parent.Datum;
      var halbtagsBis = urlaub != null && urlaub.HalbtagsBis && urlaub.BisDatum == Parent.Datum;

      // The resource is inactive when no activity period contains the date; a missing entry or
      // exit date leaves that side open.
      if (!Parent.Parent.Aktivität.Any(w => (w.EintrittsDatum ?? DateTime.MinValue) <= Parent.Datum && (w.AustrittsDatum ?? DateTime.MaxValue) >= Parent.Datum))
        SetStatus(SollStatus.RessourceInaktiv, null, System.Drawing.Color.Gray);

      else if (SchichtplanZuordnung == null)
        SetStatus(SollStatus.KeinSchichtplan);

      else if (Schichttag == null)
        SetStatus(SollStatus.KeineSchicht);

      else
      {
        // The day's working intervals are the shift time minus both breaks.
        Parent.Zeitkonto.SchichtCollection.Set(Schichttag.Schichtzeit - Schichttag.Pause1 - Schichttag.Pause2);
        Parent.Zeitkonto.SchichtCollection.Bezeichnung = Schicht.Nummer + " - " + Schicht.Bezeichnung + " (" + Schichttag.Schichtzeit.ToZeitspanneString(Parent.Datum) + ")";
        // Sets the normal shift-day status first; the branches below may replace it. The ellipsis
        // in the short label signals that deviations or absences exist for the day.
        SetStatus(SollStatus.Schichttag, Parent.Zeitkonto.SchichtCollection, SchichtplanZuordnung.Schichtplan.Color, Schicht.Nummer + (Abweichungen.Count > 0 || Abwesenheiten.Count > 0 ? "…" : null));

        if (!Schichttag.IsAktiv)
        {
          // An inactive shift day moves the entire shift into the inactive collection and shows as
          // a free day.
          Parent.Zeitkonto.InaktivCollection.Set(Parent.Zeitkonto.SchichtCollection);
          SetStatus(SollStatus.FreierTag, Parent.Zeitkonto.InaktivCollection, Parent.Parent.Parent.PersonalEinrichtung.FreierTagColor);
        }

        else if (Parent.Parent.Parent.Feiertage.TryGetValue(Parent.Datum, out var bezeichnung) && !Schichttag.ArbeitAnFeiertag)
        {
          Parent.Zeitkonto.FeiertagCollection.Set(Parent.Zeitkonto.SchichtCollection);
          // The holiday name is appended only when one is stored, e.g. "… (Christmas)".
          Parent.Zeitkonto.FeiertagCollection.Bezeichnung += string.IsNullOrWhiteSpace(bezeichnung) ? null : " (" + bezeichnung + ")";
          SetStatus(SollStatus.Feiertag, Parent.Zeitkonto.FeiertagCollection, Parent.Parent.Parent.PersonalEinrichtung.FeiertagColor);
        }

        else if (Abweichungen.Where(s => s.AbweichungTyp == Kalender.AbweichungTyp.FreierTag).Any())
        {
          Parent.Zeitkonto.SchichtabweichungNegCollection.Set(Parent.Zeitkonto.SchichtCollection);
          Parent.Zeitkonto.SchichtabweichungNegCollection.Bezeichnung += " (" + Kalender.AbweichungTyp.FreierTag.Bezeichnung + ")";
          SetStatus(SollStatus.FreierTag, Parent.Zeitkonto.SchichtabweichungNegCollection, Parent.Parent.Parent.PersonalEinrichtung.FreierTagColor);
        }

        else if (Abweichungen.Where(s => s.AbweichungTyp == Kalender.AbweichungTyp.WenigerArbeit).Any())
        {
          // Less work keeps the shift-day status and only records the overlap between the shift
          // and the deviation times as a negative deviation.
          Parent.Zeitkonto.SchichtabweichungNegCollection.Set(SpanneCollection.GetSchnittmenge(Parent.Zeitkonto.SchichtCollection, new(Abweichungen.Where(s => s.AbweichungTyp == Kalender.AbweichungTyp.WenigerArbeit).Select(s => s.Uhrzeit))));
          Parent.Zeitkonto.SchichtabweichungNegCollection.Bezeichnung += " (" + Kalender.AbweichungTyp.WenigerArbeit.Bezeichnung + ")";
        }

        // This is a separate if, not part of the chain above, so extra work is evaluated even on
        // inactive days, holidays or free-day deviations.
        if (Abweichungen.Where(s => s.AbweichungTyp == Kalender.AbweichungTyp.Arbeitstag).Any())
        {
          // Only shift intervals not already in SchichtplanCollection count as additional work;
          // the status switches back to shift day only if that yields more than zero.
          Parent.Zeitkonto.SchichtabweichungPosCollection.Set(Parent.Zeitkonto.SchichtCollection - Parent.Zeitkonto.SchichtplanCollection);
          Parent.Zeitkonto.SchichtabweichungPosCollection.Bezeichnung += " (" + Kalender.AbweichungTyp.Arbeitstag.Bezeichnung + ")";
          if (Parent.Zeitkonto.SchichtabweichungPos > 0)
            SetStatus(SollStatus.Schichttag, Parent.Zeitkonto.SchichtabweichungPosCollection, SchichtplanZuordnung.Schichtplan.Color, Schicht.Nummer + (Abweichungen.Count > 0 || Abwesenheiten.Count > 0 ? "…" : null));
        }

        else if (Abweichungen.Where(s => s.AbweichungTyp == Kalender.AbweichungTyp.MehrArbeit).Any())
        {
          // Extra-work times are taken from the deviations themselves, minus what
          // SchichtplanCollection already covers; the status is not changed.
          Parent.Zeitkonto.SchichtabweichungPosCollection.Set(new SpanneCollection(Abweichungen.Where(s => s.AbweichungTyp == Kalender.AbweichungTyp.MehrArbeit).Select(s => s.Uhrzeit)) - Parent.Zeitkonto.SchichtplanCollection);
          Parent.Zeitkonto.SchichtabweichungPosCollection.Bezeichnung += " (" + Kalender.AbweichungTyp.MehrArbeit.Bezeichnung + ")";
        }

        // Absences affect the account only when planned minutes remain for the day; otherwise
        // sickness and absence entries are ignored here.
        if (Parent.Zeitkonto.Schichtplan > 0)
        {
          if (Abwesenheiten.Where(w => w is Krankmeldung).Any())
          {
            Parent.Zeitkonto.KrankmeldungCollection.Set(Parent.Zeitkonto.SchichtplanCollection);
            SetStatus(SollStatus.Krankmeldung, Parent.Zeitkonto.KrankmeldungCollection, Parent.Parent.Parent.PersonalEinrichtung.KrankmeldungColor);
            // Clearing urlaub stops the shift-independent vacation block at the end from
            // overriding sickness.
            urlaub = null;
          }
          else if (Abwesenheiten.Where(w => w is Fehlzeit d && d.Fehlzeitart.Typ == Fehlzeitart.FehlzeitartTyp.Entschuldigt && d.GanzerSchichttag).Any())
          {
            Parent.Zeitkonto.FehlzeitEntschuldigtCollection.Set(Parent.Zeitkonto.SchichtplanCollection);
            SetStatus(SollStatus.FehlzeitEntschuldigt, Parent.Zeitkonto.FehlzeitEntschuldigtCollection, Parent.Parent.Parent.PersonalEinrichtung.FehlzeitEntschuldigtColor);
            urlaub = null;
          }
          else if (Abwesenheiten.Where(w => w is Fehlzeit d && d.Fehlzeitart.Typ == Fehlzeitart.FehlzeitartTyp.Stundenabbau && d.GanzerSchichttag).Any())
          {
            Parent.Zeitkonto.FehlzeitStundenabbauCollection.Set(Parent.Zeitkonto.SchichtplanCollection);
            SetStatus(SollStatus.FehlzeitStundenabbau, Parent.Zeitkonto.FehlzeitStundenabbauCollection, Parent.Parent.Parent.PersonalEinrichtung.FehlzeitStundenabbauColor);
            urlaub = null;
          }

          else
          {
            if (urlaub != null)
            {
              if (halbtagsVon || halbtagsBis)
              {
                // Example with spans 480–720 and 780–1020 (total 480, half 240): for halbtagsVon
                // the spans are walked from the latest start, giving 780–1020; for halbtagsBis
                // they are walked from the earliest start, giving 480–720.
                var minutenAnteil = Parent.Zeitkonto.SchichtplanCollection.Dauer / 2;
                List<Spanne> spannen = new();
                if (minutenAnteil > 0)
                {
                  foreach (var item in Parent.Zeitkonto.SchichtplanCollection.Spannen.OrderBy(o => halbtagsVon ? -o.Von : o.Von))
                  {
                    if (halbtagsVon)
                      spannen.Add(new(Math.Max(item.Von, item.Bis - minutenAnteil), item.Bis));
                    else
                      spannen.Add(new(item.Von, Math.Min(item.Von + minutenAnteil, item.Bis)));

                    // A span shorter than the remaining share is taken whole and the rest carries
                    // over to the next span, so the half can be spread across spans.
                    minutenAnteil -= spannen.Last().Dauer;
                    if (minutenAnteil <= 0)
                      break;
                  }
                }
                // With zero planned duration the list stays empty and no vacation intervals are
                // recorded.
                Parent.Zeitkonto.UrlaubCollection.Set(new(spannen));
                Parent.Zeitkonto.UrlaubCollection.Bezeichnung += " (" + "halbtags".Translate() + ")";
              }

              else
              {
                Parent.Zeitkonto.UrlaubCollection.Set(Parent.Zeitkonto.SchichtplanCollection);
              }

              // Vacation either counts fixed minutes from the plan assignment (halved on half
              // days) or the actual length of the vacation intervals.
              if (urlaub.Urlaubsart.UrlaubstagGemFixeMinuten)
                Parent.Zeitkonto.Urlaub = (int)(SchichtplanZuordnung.UrlaubstagFixeMinuten * (halbtagsVon || halbtagsBis ? 0.5 : 1));
              else
                Parent.Zeitkonto.Urlaub = Parent.Zeitkonto.UrlaubCollection.Dauer;

              // With zero vacation minutes the collection is replaced and the earlier status
              // stays.
              if (Parent.Zeitkonto.Urlaub > 0)
                SetStatus(SollStatus.Urlaub, Parent.Zeitkonto.UrlaubCollection, Parent.Parent.Parent.PersonalEinrichtung.UrlaubColor);
              else
                Parent.Zeitkonto.UrlaubCollection.Set(new((string)null));
            }

            // Partial excused absences only record their overlap with the planned time and leave
            // the status unchanged; the same applies to partial reduction of hours below.
            if (Abwesenheiten.Where(w => w is Fehlzeit d && d.Fehlzeitart.Typ == Fehlzeitart.FehlzeitartTyp.Entschuldigt && !d.GanzerSchichttag).Any())
              Parent.Zeitkonto.FehlzeitEntschuldigtCollection.Set(SpanneCollection.GetSchnittmenge(Parent.Zeitkonto.SchichtplanCollection, new(Abwesenheiten.Where(w => w is Fehlzeit d && d.Fehlzeitart.Typ == Fehlzeitart.FehlzeitartTyp.Entschuldigt && !d.GanzerSchichttag).Select(s => ((Fehlzeit)s).Uhrzeit))));

            if (Abwesenheiten.Where(w => w is Fehlzeit d && d.Fehlzeitart.Typ == Fehlzeitart.FehlzeitartTyp.Stundenabbau && !d.GanzerSchichttag).Any())
              Parent.Zeitkonto.FehlzeitStundenabbauCollection.Set(SpanneCollection.GetSchnittmenge(Parent.Zeitkonto.SchichtplanCollection, new(Abwesenheiten.Where(w => w is Fehlzeit d && d.Fehlzeitart.Typ == Fehlzeitart.FehlzeitartTyp.Stundenabbau && !d.GanzerSchichttag).Select(s => ((Fehlzeit)s).Uhrzeit))));
          }
        }
      }

      // A vacation marked independent of the shift plan wins even on days with no shift, an
      // inactive resource or a holiday, unless sickness or a whole-day absence cleared urlaub
      // above.
      if (urlaub?.UnabhängigSchichtplan == true && Status != SollStatus.Urlaub)
      {
        // Fixed minutes need a plan assignment; without one the minutes keep whatever the
        // Zeitkonto already holds.
        if (urlaub.Urlaubsart.UrlaubstagGemFixeMinuten && SchichtplanZuordnung != null)
          Parent.Zeitkonto.Urlaub = (int)(SchichtplanZuordnung.UrlaubstagFixeMinuten * (halbtagsVon || halbtagsBis ? 0.5 : 1));

        SetStatus(SollStatus.Urlaub, Parent.Zeitkonto.UrlaubCollection, Parent.Parent.Parent.PersonalEinrichtung.UrlaubColor);
      }
    }

    /// <summary>
    /// Every call replaces all four display values, so parameters left out reset Color and Kürzel
    /// to null. Bezeichnung falls back to the status's own name when no collection is given.
    /// </summary>
    void SetStatus(SollStatus Status, SpanneCollection Konto = null, Color? Color = null, string Kürzel = null)
    {
      this.Status = Status;
      Bezeichnung = Konto?.Bezeichnung ?? this.Status.Bezeichnung;
      this.Color = Color;
      this.Kürzel = Kürzel;
    }

    /// <summary>
    /// Each section is added only when its data exists, so a day without a plan shows only the
    /// header and absence lines.
    /// </summary>
    public string GetBeschreibung(bool IncludeBezeichnung = true)
    {
      string res = IncludeBezeichnung ? Bezeichnung + "\n" : string.Empty;

      if (Status == SollStatus.RessourceInaktiv)
      {
        res += EinsatzplanungTag.FormatCaption("Ressource".Translate());
        // Lists every activity period of the resource, which explains why the date falls outside
        // all of them.
        foreach (var (Von, Bis) in Parent.Parent.Aktivität)
          res += EinsatzplanungTag.FormatLine("Aktivität".Translate() + ":", Zeitspanne.GetZeitspanneString(Von, Bis, true), 25);
      }

      if (SchichtplanZuordnung != null)
      {
        res += EinsatzplanungTag.FormatCaption("Schichtplan".Translate());
        res += EinsatzplanungTag.FormatLine("Bezeichnung".Translate(), SchichtplanZuordnung.Schichtplan.Nummer + " - " + SchichtplanZuordnung.Schichtplan.Bezeichnung, 25);
        res += EinsatzplanungTag.FormatLine("Gültigkeit".Translate(), SchichtplanZuordnung.GetGültigkeitString(), 25);
        // A null week number or count prints as an empty part, e.g. "2/" or "/".
        res += EinsatzplanungTag.FormatLine("Wochennr.".Translate(), Wochennummer + "/" + Wochenanzahl, 25);
      }

      if (Schicht != null)
      {
        res += EinsatzplanungTag.FormatCaption("Schicht".Translate());
        res += EinsatzplanungTag.FormatLine("Bezeichnung".Translate(), Schicht.Nummer + " - " + Schicht.Bezeichnung, 25);
        // SchichtZuordnung is non-null here because the constructor only loads Schicht from it.
        res += EinsatzplanungTag.FormatLine("Gültigkeit".Translate(), SchichtZuordnung.GetGültigkeitString(), 25);
      }

      if (Schichttag != null)
      {
        res += EinsatzplanungTag.FormatCaption("Schichttag".Translate());
        res += EinsatzplanungTag.FormatLine("Wochentag".Translate(), Schichttag.Wochentag.Bezeichnung, 25);
        res += EinsatzplanungTag.FormatLine("Gültigkeit".Translate(), Schichttag.GetGültigkeitString(), 25);
        res += EinsatzplanungTag.FormatLine("Schichtzeit".Translate(), Schichttag.Schichtzeit.ToZeitspanneString(Parent.Datum) + (Schichttag.IsAktiv ? null : " (" + "inaktiv".Translate() + ")"), 25);

        if (Schichttag.Pause1.Dauer > 0)
          res += EinsatzplanungTag.FormatLine("Pause".Translate() + " 1", Schichttag.Pause1.ToZeitspanneString(Parent.Datum), 25);

        if (Schichttag.Pause2.Dauer > 0)
          res += EinsatzplanungTag.FormatLine("Pause".Translate() + " 2", Schichttag.Pause2.ToZeitspanneString(Parent.Datum), 25);
      }

      if (Abweichungen.Count > 0)
      {
        res += EinsatzplanungTag.FormatCaption("Abweichungen".Translate());
        // Deviations that cover the whole shift show a fixed text instead of their times.
        foreach (var item in Abweichungen)
          res += EinsatzplanungTag.FormatLine(item.AbweichungTyp.Bezeichnung, (item.AbweichungTyp.GanzeSchicht ? "Gesamte Schicht".Translate() : item.Uhrzeit.ToZeitspanneString(Parent.Datum)) + (string.IsNullOrWhiteSpace(item.Bezeichnung) ? null : " (" + item.Bezeichnung + ")"), 25);
      }

      if (Abwesenheiten.Count > 0)
      {
        res += EinsatzplanungTag.FormatCaption("Abwesenheiten".Translate());
        foreach (var item in Abwesenheiten)
          res += EinsatzplanungTag.FormatLine(item.AbwesenheitTyp.Bezeichnung, item.GetZeitspanneString() + (string.IsNullOrWhiteSpace(item.ArtBezeichnung) ? null : " (" + item.ArtBezeichnung + ")"), 25);
      }

      // Trim removes the leading line break left when IncludeBezeichnung is false and any trailing
      // line break.
      return res.Trim();
    }

    /// <summary>
    /// Maps every Zeitkonto collection onto the day: shift intervals become presence, and inactive,
    /// holiday, negative deviation, vacation, absence and sickness intervals become absences, each
    /// labeled with its collection's name.
    /// </summary>
    public Kapazität GetKapazität()
    {
      var kapazität = new Kapazität(Parent.Datum, Parent.Datum);
      foreach (var item in Parent.Zeitkonto.SchichtCollection.Spannen)
        kapazität.Anwesenheiten.Add(item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.SchichtCollection.Bezeichnung));
      foreach (var item in Parent.Zeitkonto.InaktivCollection.Spannen)
        kapazität.Abwesenheiten.Add(item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.InaktivCollection.Bezeichnung));
      foreach (var item in Parent.Zeitkonto.FeiertagCollection.Spannen)
        kapazität.Abwesenheiten.Add(item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.FeiertagCollection.Bezeichnung));
      foreach (var item in Parent.Zeitkonto.SchichtabweichungNegCollection.Spannen)
        kapazität.Abwesenheiten.Add(item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.SchichtabweichungNegCollection.Bezeichnung));
      foreach (var item in Parent.Zeitkonto.SchichtabweichungPosCollection.Spannen)
      {
        var zeitspanne = item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.SchichtabweichungPosCollection.Bezeichnung);
        // Extra work is cut out of the absences collected so far before being added as presence;
        // absences added after this loop are not cut, so the order of the loops matters.
        Zeitspanne.RemoveZeitspanne(kapazität.Abwesenheiten, zeitspanne);
        kapazität.Anwesenheiten.Add(zeitspanne);
      }
      foreach (var item in Parent.Zeitkonto.UrlaubCollection.Spannen)
        kapazität.Abwesenheiten.Add(item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.UrlaubCollection.Bezeichnung));
      foreach (var item in Parent.Zeitkonto.FehlzeitEntschuldigtCollection.Spannen)
        kapazität.Abwesenheiten.Add(item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.FehlzeitEntschuldigtCollection.Bezeichnung));
      foreach (var item in Parent.Zeitkonto.FehlzeitStundenabbauCollection.Spannen)
        kapazität.Abwesenheiten.Add(item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.FehlzeitStundenabbauCollection.Bezeichnung));
      foreach (var item in Parent.Zeitkonto.KrankmeldungCollection.Spannen)
        kapazität.Abwesenheiten.Add(item.ToZeitspanne(Parent.Datum, Parent.Zeitkonto.KrankmeldungCollection.Bezeichnung));
      // Machine reports come from Parent.Soll rather than this day's own absence list; an
      // open-ended report runs to the capacity's end time and is labeled as open.
      foreach (var item in Parent.Soll.Abwesenheiten.Where(w => w is PPS.Ressourcen.Meldungen.Maschinenmeldung).Cast<PPS.Ressourcen.Meldungen.Maschinenmeldung>())
        kapazität.Abwesenheiten.Add(new(item.Von, item.Bis ?? kapazität.EndeZeitpunkt, item.MaschinenmeldungTyp.Bezeichnung + (!item.Bis.HasValue ? " (" + "Ende offen".Translate() + ")" : null)));

      return kapazität;
    }
  }
}
