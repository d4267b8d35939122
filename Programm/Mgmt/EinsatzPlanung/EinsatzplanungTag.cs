/*
 * Represents one calendar day of a planning resource, combining its actual (Ist) and planned
 * (Soll) state and its time account into display text, a short symbol, a color and a background
 * tint. Ist, Soll and Zeitkonto are assigned from outside after construction, and the combined
 * getters read them without null checks. The static Get overloads use a given resource cache and
 * otherwise load the resource. FormatLine and FormatCaption are the text helpers that IstTag also
 * uses.
 */
namespace Mgmt.EinsatzPlanung;

using System;
using System.Collections.Generic;
using System.Drawing;

using Mgmt.Dienstplan;
using Mgmt.EinsatzPlanung.Rest;

using WindowsControlLibrary.Globalization;

public class EinsatzplanungTag {
	public EinsatzplanungTag (EinsatzplanungRessource Parent ,DateTime Datum) {
		this.Parent = Parent;
		// The time of day is dropped, so Datum compares equal to other date-only values, as in
		// IstTag's filter on SchichttagDatum.
		this.Datum = Datum.Date;
	}
	public EinsatzplanungRessource Parent { get; }
	public DateTime Datum { get; }

	public IstTag Ist { get; internal set; }
	public SollTag Soll { get; internal set; }
	public ZeitkontoSpannen Zeitkonto { get; internal set; }

	public Color BasisColor { get; private set; }

	public void Inited () {
		// Weekend days get a warmer tint than weekdays; BasisColor keeps its default until Inited
		// is called.
		if (WindowsControlLibrary.Belege.WochentagExtension.IsWochenende(Datum.DayOfWeek)) {
			BasisColor = Color.FromArgb(255, 240, 223);
		} else {
			BasisColor = Color.FloralWhite;
		}
	}

	public string GetBeschreibungKombiniert () {
		var s = string.Empty;

		s += FormatLine(Sprachtools.Translate("IST") + ":", Ist.Bezeichnung, 5);
		s += FormatLine(Sprachtools.Translate("SOLL") + ":", Soll.Bezeichnung, 5);

		// Each detail part is trimmed, so an empty Ist part leaves only the blank separator line
		// before the Soll part.
		s += "\n" + Ist.GetBeschreibung(false);
		s = s.Trim();
		s += "\n\n";

		s += Soll.GetBeschreibung(false);
		s = s.Trim();

		return s;
	}

	/// <summary>
	/// The symbol follows the same priority as the color: Ist's Kürzel only when Ist has a color,
	/// else Soll's when Soll has one, else null.
	/// </summary>
	public string GetKürzelKombiniert () => (Ist.Color != null) ? Ist.Kürzel : ((Soll.Color != null) ? Soll.Kürzel : null);
	public Color? GetColorKombiniert () => Ist.Color ?? Soll.Color;

	/// <summary>
	/// Without a cache, or when the cache returns null, the resource is loaded for this single day
	/// and the first loaded day is returned.
	/// </summary>
	public static EinsatzplanungTag Get (RessourceTyp RessourceTyp, int RessourceID, DateTime Datum, EinsatzplanungRessource Cache = null) => Cache?.GetEinsatzplanungTag(Datum) ?? EinsatzplanungRessource.Get(RessourceTyp, RessourceID, Datum, Datum).EinsatzplanungTage[0];
	public static IEnumerable<EinsatzplanungTag> Get (RessourceTyp RessourceTyp, int RessourceID, DateTime VonDatum, DateTime BisDatum, EinsatzplanungRessource Cache = null) => Cache?.GetEinsatzplanungTage(VonDatum, BisDatum) ?? EinsatzplanungRessource.Get(RessourceTyp, RessourceID, VonDatum, BisDatum).EinsatzplanungTage;

	public static string FormatLine (string Column1, string Column2, int Column1Length = 25) {
		var line = Column1;
		// Padding shrinks by 1.7 per character of Column1, truncated, with at least one space:
		// "IST:" at width 5 gives 5−6, so 1 space; "Anwesenheit" at 25 gives 25−18 = 7.
		line += new string(' ', Math.Max(1, Column1Length - (int)(Column1.Length * 1.7)));
		line += "\t";
		line += Column2;
		line += "\n";
		return line;
	}

	public static string FormatCaption (string Text) {
		var line = "\n";
		line += Text.ToUpper();
		line += "\n--------------------------------------\n";
		return line;
	}
}
