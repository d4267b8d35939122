/*
 * Builds the actual-attendance side of one planning day. The constructor takes the parent's
 * attendances whose shift day equals this day's date. When the planned shift has a working-time
 * frame, it adjusts their creditable start and end against the planned window and the approved
 * early and late time. Init then fills the day's time-account collections and picks a display
 * status. The adjusting has to finish before Init, because Init reads the resulting VonAnrechenbar
 * and BisAnrechenbar values.
 */
using Daten.Mgmt.Personal;
using DatabaseLibrary.Base;
using Mgmt.Kalender;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using WindowsControlLibrary.Globalization;
using _Enumerationen = Daten.Mgmt.Personal._Enumerationen;

namespace Mgmt.EinsatzPlanung
{
    public class IstTag
    {
        public IstTag(EinsatzplanungTag Parent)
        {
            this.Parent = Parent;
            var soll = Parent.Soll;
            Anwesenheiten = Parent.Parent.Anwesenheiten.Where(w => Parent.Datum == w.SchichttagDatum).ToList();
            if (Anwesenheiten.Count > 0)
            {
                // Without a planned shift whose model has a working-time frame, the attendances
                // keep their values and only Init runs.
                if (soll?.Schicht != null && soll.Schicht.Modell.HatArbeitszeitrahmen)
                {
                    var istSchichtarbeit = soll.Schicht.Modell == _Enumerationen.Arbeitszeitmodell.Schichtarbeit;

                    // The largest approved early and late time among all of the day's attendances
                    // applies to the whole day.
                    var vorzeit = Anwesenheiten.Max(s => s.GenehmigteVorzeit);
                    var nachzeit = Anwesenheiten.Max(s => s.GenehmigteNachzeit);

                    // Anwesenheiten[0] counts as the arrival. An arrival later than shift start
                    // plus buffer Item2 reduces vorzeit by whole lateness-rule steps. Example:
                    // rule 15, start 360, arrival 367 gives ceil(7/15)=1, so vorzeit drops by 15.
                    if (istSchichtarbeit && soll.Schicht.Schichtverspätungsregel > 0 && Anwesenheiten[0].VonMeldezeit > soll.Schichttag.Schichtzeit.Von + soll.Schichttag.Schicht.SchichtPuffer.Item2.GetValueOrDefault())
                    {
                        vorzeit -= soll.Schicht.Schichtverspätungsregel * ((int)Math.Ceiling((double)(Anwesenheiten[0].VonMeldezeit - soll.Schichttag.Schichtzeit.Von) / soll.Schicht.Schichtverspätungsregel));
                        // The last attendance's end is raised to the next rule step past shift
                        // end. Example: rule 15, shift end 480, end 500 gives ceil(20/15)=2, so
                        // the end is set to 510.
                        if (Anwesenheiten.LastOrDefault().BisMeldezeit != null)
                        {
                            var ueberschreitung = Anwesenheiten.LastOrDefault().BisMeldezeit - soll.Schichttag.Schichtzeit.Bis;
                            var verlaengerung = (int)Math.Ceiling((double)ueberschreitung.Value / soll.Schicht.Schichtverspätungsregel);
                            Anwesenheiten.LastOrDefault().SetBis(soll.Schicht.Schichtverspätungsregel * verlaengerung + soll.Schichttag.Schichtzeit.Bis, Erfassungsquelle.Automatisch);
                        }
                    }

                    // The time-account frame widens by the approved times. A vorzeit made negative
                    // above moves the frame's start later instead.
                    Parent.Zeitkonto.Arbeitszeitrahmen = new Spanne(Parent.Zeitkonto.Arbeitszeitrahmen.Von - vorzeit, Parent.Zeitkonto.Arbeitszeitrahmen.Bis + nachzeit);

                    // The credit window uses the shift day's times for shift work and the model
                    // times otherwise, stretched by vorzeit and nachzeit.
                    var sollVon = (istSchichtarbeit ? soll.Schichttag.Schichtzeit.Von : soll.Schicht.ModellZeitVon.Value) - vorzeit;
                    var sollBis = (istSchichtarbeit ? soll.Schichttag.Schichtzeit.Bis : soll.Schicht.ModellZeitBis.Value) + nachzeit;

                    foreach (var anwesenheit in Anwesenheiten)
                    {
                        if (anwesenheit.BisMeldezeit <= sollVon || anwesenheit.VonMeldezeit >= sollBis)
                        {
                            if (anwesenheit.BisAnrechenbar != null)
                            {
                                anwesenheit.VonAnrechenbar = anwesenheit.BisAnrechenbar.Value - vorzeit;
                                continue;
                            }
                        }

                        // Reported times outside the window are clamped to its edges; times inside
                        // keep their creditable values.
                        if (anwesenheit.VonMeldezeit <= sollVon) anwesenheit.VonAnrechenbar = sollVon;
                        if (anwesenheit.BisMeldezeit >= sollBis) anwesenheit.BisAnrechenbar = sollBis;
                    }

                    if (istSchichtarbeit)
                    {
                        // An arrival no more than buffer Item2 after sollVon is snapped to
                        // sollVon, e.g. window 360, buffer 10, arrival 365 gives 360.
                        if (soll.Schicht.SchichtPuffer.Item2 > 0 && Anwesenheiten.First().VonMeldezeit > sollVon && Anwesenheiten.First().VonMeldezeit <= sollVon + soll.Schicht.SchichtPuffer.Item2)
                        {
                            Anwesenheiten.First().SetVon(sollVon, Erfassungsquelle.Automatisch);
                        }

                        // A negative Item1 lets a departure up to that far before sollBis be
                        // raised to sollBis, e.g. sollBis 840, Item1 -10, departure 835 gives 840.
                        if (soll.Schicht.SchichtPuffer.Item1 < 0 && Anwesenheiten.LastOrDefault().BisMeldezeit < sollBis && Anwesenheiten.LastOrDefault().BisMeldezeit >= sollBis + soll.Schicht.SchichtPuffer.Item1)
                        {
                            Anwesenheiten.LastOrDefault().SetBis(sollBis, Erfassungsquelle.Automatisch);
                        }
                    }
                }
            }

            // Init runs in every case, including days with no attendances.
            Init();
        }

        public EinsatzplanungTag Parent { get; }
        public List<Anwesenheit> Anwesenheiten { get; }
        public IstStatus Status { get; private set; }
        public string Bezeichnung { get; set; }
        public string BezeichnungKurz { get; set; }
        public Color? Color { get; private set; }
        public string Kürzel { get; private set; }

        private void Init()
        {
            // Total attendance covers only attendances with a reported end, each spanning the
            // wider of its reported and creditable bounds.
            Parent.Zeitkonto.AnwesenheitGesamtCollection.Set(new SpanneCollection(Anwesenheiten.Where(w => w.BisMeldezeit != null).Select(s => new Spanne(Math.Min(s.VonMeldezeit, s.VonAnrechenbar), Math.Max(s.BisMeldezeit.Value, s.BisAnrechenbar.Value)))));

            // Private interruptions belong to attendances with a creditable end. Still-open ones
            // run to that end, and the result is intersected with total attendance, so only time
            // inside attendance counts.
            Parent.Zeitkonto.UnterbrechungPrivatCollection.Set(SpanneCollection.GetSchnittmenge(new SpanneCollection(Anwesenheiten.SelectMany(s => s.Unterbrechungen).Where(w => !w.Unterbrechungsart.Dienstlich && w.Anwesenheit.BisAnrechenbar != null).Select(s => new Spanne(s.Von, s.Bis ?? s.Anwesenheit.BisAnrechenbar.Value))), Parent.Zeitkonto.AnwesenheitGesamtCollection));

            // An attendance without a creditable end is still running; the latest one by
            // creditable start decides the status. An open interruption on it takes priority over
            // plain attendance.
            var anw = Anwesenheiten.Where(w => w.BisAnrechenbar == null).OrderByDescending(o => o.VonAnrechenbar).FirstOrDefault();
            if (anw != null)
            {
                var ub = anw.Unterbrechungen.Where(w => w.Bis == null).FirstOrDefault();
                if (ub != null)
                {
                    SetStatus(IstStatus.Unterbrechung, ub.Unterbrechungsart.Bezeichnung, Color: ub.Unterbrechungsart.Dienstlich ? Parent.Parent.Parent.PersonalEinrichtung.UnterbrechungDienstlichColor : Parent.Parent.Parent.PersonalEinrichtung.UnterbrechungPrivatColor, Kürzel: "●", Uhrzeit: (ub.ErfassungsquelleVon == Erfassungsquelle.App ? " " + "per App".Translate() : null) + " (" + Spanne.GetZeitpunktString(Parent.Datum, ub.Von) + ")");
                }
                else
                {
                    SetStatus(IstStatus.Anwesenheit, IstStatus.Anwesenheit.Bezeichnung, Color: Parent.Parent.Parent.PersonalEinrichtung.AnwesenheitBegonnenColor, Kürzel: "●", Uhrzeit: (anw.ErfassungsquelleVon == Erfassungsquelle.App ? " " + "per App".Translate() : null) + " (" + Spanne.GetZeitpunktString(Parent.Datum, anw.VonAnrechenbar) + ")");
                }
            }
            else if (Anwesenheiten.Count == 0)
            {
                // Attendance is expected only when planned time is positive and the date is not in
                // the future; otherwise the status carries no label, colour or symbol.
                var erwartet = Parent.Zeitkonto.Soll > 0 && Parent.Datum <= DateTime.Today;
                SetStatus(erwartet ? IstStatus.AnwesenheitErwartet : IstStatus.KeineAnwesenheit, erwartet ? IstStatus.AnwesenheitErwartet.Bezeichnung : null, erwartet ? Parent.Parent.Parent.PersonalEinrichtung.AnwesenheitErwartetColor : null, erwartet ? "!" : null);
            }
            else
            {
                anw = Anwesenheiten.OrderByDescending(o => o.VonAnrechenbar).First();
                // The symbol shows Ist divided by 60, rounded half away from zero, e.g. 450 gives
                // 7.5 and then 8. The time string comes from the latest attendance's reported
                // span.
                SetStatus(IstStatus.AnwesenheitBeendet, IstStatus.AnwesenheitBeendet.Bezeichnung, Parent.Parent.Parent.PersonalEinrichtung.AnwesenheitBeendetColor, ((int)Math.Round((decimal)Parent.Zeitkonto.Ist / 60, 0, MidpointRounding.AwayFromZero)).ToString(), " (" + Spanne.GetZeitspanneString(Parent.Datum, anw.VonMeldezeit, anw.BisMeldezeit) + ")");
            }
        }

        /// <summary>
        /// With no label given, the status's own label is used and Uhrzeit is dropped from it. The
        /// short label prefers the status's BezKurz and always gets Uhrzeit appended.
        /// </summary>
        private void SetStatus(IstStatus Status, string Bezeichnung = null, Color? Color = null, string Kürzel = null, string Uhrzeit = null)
        {
            this.Status = Status;
            this.Bezeichnung = Bezeichnung == null ? this.Status.Bezeichnung : Bezeichnung + Uhrzeit;
            BezeichnungKurz = (this.Status.BezKurz ?? this.Bezeichnung) + Uhrzeit;
            this.Color = Color;
            this.Kürzel = Kürzel;
        }

        public string GetBeschreibung(bool IncludeBezeichnung = true)
        {
            // Each attendance is listed with its creditable span, followed by its interruptions.
            // Trim removes the trailing newline, so a day without attendances returns just the
            // label.
            var s = IncludeBezeichnung ? Bezeichnung + "\n" : string.Empty;

            if (Anwesenheiten.Count > 0)
            {
                s += EinsatzplanungTag.FormatCaption("Zeiterfassung".Translate());
                foreach (var anw in Anwesenheiten)
                {
                    s += EinsatzplanungTag.FormatLine("Anwesenheit".Translate(), Spanne.GetZeitspanneString(anw.SchichttagDatum, anw.VonAnrechenbar, anw.BisAnrechenbar), 25);
                    foreach (var ub in anw.Unterbrechungen)
                    {
                        s += EinsatzplanungTag.FormatLine("Unterbrechung".Translate(), Spanne.GetZeitspanneString(anw.SchichttagDatum, ub.Von, ub.Bis) + " (" + ub.Unterbrechungsart.Bezeichnung + ")", 25);
                    }
                }
            }
            return s.Trim();
        }
    }
}
