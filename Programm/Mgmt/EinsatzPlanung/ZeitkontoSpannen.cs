/*
 * Keeps a day's time account as collections of time spans, one per category. Most minute totals
 * are computed on each access from their collection's Dauer, so filling a collection changes its
 * total. The collections are filled from outside; for example, IstTag writes the private
 * interruptions. Urlaub is the exception: it is a stored value and is not read from
 * UrlaubCollection.
 */
namespace Mgmt.EinsatzPlanung;


using WindowsControlLibrary.Globalization;

public class ZeitkontoSpannen : Zeitkonto {
	public override int Schicht => this.SchichtCollection.Dauer;
	public override int Inaktiv => this.InaktivCollection.Dauer;
	public override int Feiertag => this.FeiertagCollection.Dauer;
	public override int SchichtabweichungNeg => this.SchichtabweichungNegCollection.Dauer;
	public override int SchichtabweichungPos => this.SchichtabweichungPosCollection.Dauer;
	public override int Urlaub { get; set; }
	public override int FehlzeitEntschuldigt => this.FehlzeitEntschuldigtCollection.Dauer;
	public override int FehlzeitStundenabbau => this.FehlzeitStundenabbauCollection.Dauer;
	public override int Krankmeldung => this.KrankmeldungCollection.Dauer;
	/// <summary>
	/// This is the full attendance total; AnwesenheitAnrechenbare counts only the part inside
	/// Arbeitszeitrahmen.
	/// </summary>
	public override int Anwesenheit => this.AnwesenheitGesamtCollection.Dauer;
	/// <summary>
	/// Attendance counted towards the account: total attendance cut to the working-time frame.
	/// </summary>
	public override int AnwesenheitAnrechenbare => SpanneCollection.GetSchnittmenge(this.AnwesenheitGesamtCollection, this.Arbeitszeitrahmen.ToCollection()).Dauer;
	public override int UnterbrechungPrivat => this.UnterbrechungPrivatCollection.Dauer;
	/// <summary>
	/// Planned shift time is the shift spans minus inactive, holiday and negative-deviation spans,
	/// plus positive deviations. These are evaluated left to right by the collection's operators,
	/// so the positive deviations are applied last.
	/// </summary>
	internal SpanneCollection SchichtplanCollection => (this.SchichtCollection - this.InaktivCollection - this.FeiertagCollection - this.SchichtabweichungNegCollection + this.SchichtabweichungPosCollection);

	/// <summary>
	/// Created without a name, unlike the other collections, which pass a translated text or a
	/// SollStatus Bezeichnung.
	/// </summary>
	public SpanneCollection SchichtCollection { get; } = new();
	public SpanneCollection InaktivCollection { get; } = new(Sprachtools.Translate("Schichttag inaktiv"));
	public SpanneCollection FeiertagCollection { get; } = new(SollStatus.Feiertag.Bezeichnung);
	/// <summary>
	/// Both deviation collections carry the same name, Abweichung, and differ only in whether they
	/// reduce or extend the shift plan.
	/// </summary>
	public SpanneCollection SchichtabweichungNegCollection { get; } = new(Sprachtools.Translate("Abweichung"));
	public SpanneCollection SchichtabweichungPosCollection { get; } = new(Sprachtools.Translate("Abweichung"));
	public SpanneCollection UrlaubCollection { get; } = new(SollStatus.Urlaub.Bezeichnung);
	public SpanneCollection FehlzeitEntschuldigtCollection { get; } = new(SollStatus.FehlzeitEntschuldigt.Bezeichnung);
	public SpanneCollection FehlzeitStundenabbauCollection { get; } = new(SollStatus.FehlzeitStundenabbau.Bezeichnung);
	public SpanneCollection KrankmeldungCollection { get; } = new(SollStatus.Krankmeldung.Bezeichnung);
	public SpanneCollection AnwesenheitGesamtCollection { get; } = new(Sprachtools.Translate("Anwesenheit"));
	/// <summary>
	/// Working-time frame of the day in minutes; without a working-time model it is unbounded. The
	/// actual-day widens it by the approved early and late times.
	/// </summary>
	public Spanne Arbeitszeitrahmen { get; set; } = new(int.MinValue / 2, int.MaxValue / 2);
	/// <summary>
	/// Filled by IstTag.Init with private interruptions that are already clipped to the attendance
	/// spans.
	/// </summary>
	public SpanneCollection UnterbrechungPrivatCollection { get; } = new(Sprachtools.Translate("Unterbrechung Privat"));

	private void Validate () {
	}
}
