/*
 * Derives the actual-attendance state of one day. It picks the resource's attendance records for
 * that shift date, writes their spans and private interruptions into the day's time account, and
 * sets a status, label, color and short symbol for display. The constructor runs Init at once, so
 * the parent day's Zeitkonto must already be assigned. GetBeschreibung lists the records in the
 * shared column layout.
 */
namespace Mgmt.EinsatzPlanung;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Mgmt.Dienstplan;
using Mgmt.Kalender;

using WindowsControlLibrary.Globalization;

public class IstTag {

	public IstTag (EinsatzplanungTag Parent) {
		this.Parent = Parent;
		// Records are matched by SchichttagDatum against the day's date-only Datum, not by their
		// start time.
		this.Anwesenheiten = this.Parent.Parent.Anwesenheiten.Where(w => this.Parent.Datum == w.SchichttagDatum).ToList();
		this.Init();
	}
	public EinsatzplanungTag Parent { get; }
	public List<Anwesenheit> Anwesenheiten { get; }

	public IstStatus Status { get; private set; }
	public string Bezeichnung { get; private set; }
	public Color? Color { get; private set; }
	public string Kürzel { get; private set; }

	private void Init () {
		// Only closed attendances become spans; an open one has no end yet and is handled by the
		// status logic below.
		this.Parent.Zeitkonto.AnwesenheitCollection.Set(new(this.Anwesenheiten.Where(w => w.Bis != null).Select(s => new Spanne(s.Von, s.Bis!.Value))));
		// Private interruptions of closed attendances count. An interruption without an end is
		// taken to last until its attendance ends, and the intersection clips any part lying
		// outside the attendance spans.
		this.Parent.Zeitkonto.UnterbrechungPrivatCollection.Set(SpanneCollection.GetSchnittmenge(new(this.Anwesenheiten.SelectMany(s => s.Unterbrechungen).Where(w => !w.Unterbrechungsart.Dienstlich && w.Anwesenheit.Bis != null).Select(s => new Spanne(s.Von, s.Bis ?? s.Anwesenheit.Bis!.Value))), this.Parent.Zeitkonto.AnwesenheitCollection));

		// An open attendance takes precedence over every other state; if several are open, the one
		// started latest is shown.
		if (this.Anwesenheiten.Where(w => w.Bis == null).OrderByDescending(o => o.Von).FirstOrDefault() is Anwesenheit anwesenheitBegonnen) {
			// An open interruption inside it turns the state into an interruption, colored by
			// whether its kind is Dienstlich or private.
			if (anwesenheitBegonnen.Unterbrechungen.Where(w => w.Bis == null).FirstOrDefault() is Unterbrechung unterbrechungBegonnen) {
				this.SetStatus(IstStatus.Unterbrechung, unterbrechungBegonnen.Unterbrechungsart.Bezeichnung + ((unterbrechungBegonnen.ErfassungsquelleVon == Erfassungsquelle.App) ? " " + Sprachtools.Translate("per App") : null) + " (" + Spanne.GetZeitpunktString(this.Parent.Datum, unterbrechungBegonnen.Von) + ")", (unterbrechungBegonnen.Unterbrechungsart.Dienstlich ? this.Parent.Parent.Parent.PersonalEinrichtung.UnterbrechungDienstlichColor : this.Parent.Parent.Parent.PersonalEinrichtung.UnterbrechungPrivatColor), "●");
			} else {
				this.SetStatus(IstStatus.Anwesenheit, IstStatus.Anwesenheit.Bezeichnung + ((anwesenheitBegonnen.ErfassungsquelleVon == Erfassungsquelle.App) ? " " + Sprachtools.Translate("per App") : null) + " (" + Spanne.GetZeitpunktString(this.Parent.Datum, anwesenheitBegonnen.Von) + ")", this.Parent.Parent.Parent.PersonalEinrichtung.AnwesenheitBegonnenColor, "●");
			}
		} else if (!this.Anwesenheiten.Any()) {
			// Missing attendance is flagged only when the account expects time (Soll above zero)
			// and the day is today or past. Future days and days without Soll stay uncolored, so
			// GetKürzelKombiniert falls back to the Soll symbol.
			var istVerpflichtet = this.Parent.Zeitkonto.Soll > 0 && this.Parent.Datum <= DateTime.Today;
			this.SetStatus(IstStatus.KeineAnwesenheit, (istVerpflichtet ? Sprachtools.Translate("Anwesenheit erwartet") : null), (!istVerpflichtet ? null : this.Parent.Parent.Parent.PersonalEinrichtung.AnwesenheitErwartetColor), (istVerpflichtet ? "!" : null));
		} else {
			var anwesenheitLetzte = this.Anwesenheiten.OrderByDescending(o => o.Von).First();
			// All attendances are closed here. The label shows the latest one, and the symbol is
			// Ist divided by 60, rounded half away from zero: 450 gives 7.5 and shows 8, while 420
			// shows 7.
			this.SetStatus(IstStatus.AnwesenheitBeendet, IstStatus.AnwesenheitBeendet.Bezeichnung + " (" + Spanne.GetZeitspanneString(this.Parent.Datum, anwesenheitLetzte.Von, anwesenheitLetzte.Bis) + ")", this.Parent.Parent.Parent.PersonalEinrichtung.AnwesenheitBeendetColor, ((int)Math.Round(((decimal)this.Parent.Zeitkonto.Ist / 60), 0, MidpointRounding.AwayFromZero)) + "");
		}
	}

	private void SetStatus (IstStatus Status, string Bezeichnung = null, Color? Color = null, string Kürzel = null) {
		this.Status = Status;
		// A null label falls back to the status's own Bezeichnung, as in the no-attendance case
		// without obligation.
		this.Bezeichnung = Bezeichnung ?? this.Status.Bezeichnung;
		this.Color = Color;
		this.Kürzel = Kürzel;
	}

	public string GetBeschreibung (bool IncludeBezeichnung = true) {
		var s = IncludeBezeichnung ? (Bezeichnung + "\n") : string.Empty;

		if (this.Anwesenheiten.Count > 0) {
			s += EinsatzplanungTag.FormatCaption(Sprachtools.Translate("Zeiterfassung"));
			foreach (var anwesenheit in this.Anwesenheiten) {
				s += EinsatzplanungTag.FormatLine(Sprachtools.Translate("Anwesenheit"), Spanne.GetZeitspanneString(anwesenheit.SchichttagDatum, anwesenheit.Von, anwesenheit.Bis));
				foreach (var unterbrechung in anwesenheit.Unterbrechungen) {
					s += EinsatzplanungTag.FormatLine(Sprachtools.Translate("Unterbrechung"), Spanne.GetZeitspanneString(anwesenheit.SchichttagDatum, unterbrechung.Von, unterbrechung.Bis) + " (" + unterbrechung.Unterbrechungsart.Bezeichnung + ")");
				}
			}
		}

		// Trim drops the caption's leading newline when no Bezeichnung precedes it, and yields an
		// empty string when there is neither.
		return s.Trim();
	}
}
