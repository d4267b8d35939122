/*
 * Builds a per-resource, per-day planning grid over the date range held by an EinsatzplanungListe,
 * and fills each day with target (Soll) and actual (Ist) data. The constructor registers the
 * resource with its parent list and allocates one EinsatzplanungTag per calendar day.
 * InitEinsatzplanungTage must run afterwards to attach shift-plan assignments, Soll/Ist objects
 * and colours to each day. Day lookups turn a date into an array index by counting whole days
 * since the parent's StartDatum. When no cached resource is supplied, the static Get helpers build
 * a separate list for the requested range.
 */
using Mgmt.Kalender;
using PersonalModul;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using static DatabaseLibrary.Tools.Measure;

namespace Mgmt.EinsatzPlanung
{
	public class EinsatzplanungRessource
	{
		private static Dictionary<(DateTime StartDatum, DateTime EndeDatum, RessourceTyp RessourceTyp, int RessourceID), EinsatzplanungRessource> cacheEinsatzplanungRessourcen;

		public List<SollSchichtplanZuordnung> SchichtplanZuordnungen { get; } = new List<SollSchichtplanZuordnung>();

		public EinsatzplanungRessource(EinsatzplanungListe Parent, RessourceTyp RessourceTyp, int RessourceID, List<Abwesenheit> Abwesenheiten, PersonalTable PersonalTable, int? PersonalID, DateTime? Eintrittsdatum, DateTime? Austrittsdatum)
		{
			this.Parent = Parent;
			this.RessourceTyp = RessourceTyp;
			this.RessourceID = RessourceID;
			this.Abwesenheiten = Abwesenheiten;
			// Attendance is loaded only when both a PersonalTable and a PersonalID are given, and
			// only for the parent's date range; otherwise the list stays empty.
			Anwesenheiten = PersonalTable is null || !PersonalID.HasValue ? new List<Anwesenheit>() : Anwesenheit.Load(PersonalTable, PersonalID.Value, VonDatum: Parent.StartDatum, BisDatum: Parent.EndeDatum);
			Aktivität = PersonalTable is null || !PersonalID.HasValue ? new List<(DateTime?, DateTime?)>() : Arbeitshistorie.Load(PersonalTable, PersonalID.Value).Select(s => (EintrittsDatum: (DateTime?)s.EintrittsDatum, AustrittsDatum: (DateTime?)s.AustrittsDatum)).OrderBy(o => o.EintrittsDatum).ToList();
			// The entry and exit dates passed in always become element 0, ahead of the history
			// sorted by entry date, even when both are null.
			Aktivität.Insert(0, (Eintrittsdatum, Austrittsdatum));
			// Dictionary.Add throws if the parent already holds a resource with the same type and
			// ID.
			Parent.EinsatzplanungRessourcen.Add((RessourceTyp, RessourceID), this);
			// The day count is inclusive: a StartDatum of the 1st and an EndeDatum of the 7th give
			// 6 + 1 = 7 days. If the end lies before the start, Math.Max yields an empty array.
			EinsatzplanungTage = new EinsatzplanungTag[Math.Max(0, (int)(Parent.EndeDatum - Parent.StartDatum).TotalDays + 1)];

			var curDatum = Parent.StartDatum;
			for (int i = 0; i < EinsatzplanungTage.Length; i++)
			{
				EinsatzplanungTage[i] = new EinsatzplanungTag(this, curDatum);
				curDatum = curDatum.AddDays(1);
			}
		}

		public EinsatzplanungListe Parent { get; }

		public RessourceTyp RessourceTyp { get; }

		public int RessourceID { get; }

		public string RessourceBezeichnung { get; set; }

		public string RessourceNummer { get; set; }

		public List<(DateTime? EintrittsDatum, DateTime? AustrittsDatum)> Aktivität { get; }

		public string RessourceBereichBezeichnung { get; set; }

		public List<Abwesenheit> Abwesenheiten { get; }

		public List<Anwesenheit> Anwesenheiten { get; }

		public EinsatzplanungTag[] EinsatzplanungTage { get; }

		public void InitEinsatzplanungTage()
		{
			using (UsingSpan("InitEinsatzplanungTage"))
			{
				// The current assignment is carried across days, so the lookup only runs again
				// once a day passes its GültigBisDatum.
				SollSchichtplanZuordnung CurSchichtplanZuordnung = null;
				foreach (var cur in EinsatzplanungTage)
				{
					cur.Zeitkonto = new ZeitkontoSpannen();
					if (CurSchichtplanZuordnung is null || cur.Datum > CurSchichtplanZuordnung.GültigBisDatum)
					{
						// Picks the last entry in list order whose GültigVonDatum is on or before
						// this day.
						CurSchichtplanZuordnung = SchichtplanZuordnungen.Where(w => w.GültigVonDatum <= cur.Datum).LastOrDefault();
						if (!(CurSchichtplanZuordnung is null))
						{
							// An open-ended assignment gets the day before the next entry's start
							// (found by Index + 1), or DateTime.MaxValue.Date if it is the last
							// entry. For example, entries starting Jan 1 and Feb 1 give the first
							// an end of Jan 31. The result is written back into the shared
							// assignment object.
							CurSchichtplanZuordnung.GültigBisDatum = CurSchichtplanZuordnung.GültigBisDatum?.Date ?? (CurSchichtplanZuordnung.Index + 1 >= SchichtplanZuordnungen.Count ? (DateTime?)null : SchichtplanZuordnungen[CurSchichtplanZuordnung.Index + 1].GültigVonDatum.Date.AddDays(-1)) ?? DateTime.MaxValue.Date;
						}
					}
					if (!(CurSchichtplanZuordnung is null) && cur.Datum <= CurSchichtplanZuordnung.GültigBisDatum)
					{
						int curWochennummer = Math.Max(1, CurSchichtplanZuordnung.AnfangsWochennummer + AbstandWochen(CurSchichtplanZuordnung.GültigVonDatum.Date, cur.Datum));
						byte wochenanzahl = CurSchichtplanZuordnung.Schichtplan.GetWochenanzahl(cur.Datum);
						// The week number cycles through the plan's weeks. With
						// AnfangsWochennummer 3 and two weeks elapsed it is 5, and with 4 weeks in
						// the plan (5 - 1) % 4 + 1 = 1.
						cur.Soll = new SollTag(cur, CurSchichtplanZuordnung, (byte?)((curWochennummer - 1) % wochenanzahl + 1), wochenanzahl);
					}
					else
					{
						// Days not covered by any assignment still get a SollTag, with no
						// assignment and no week data.
						cur.Soll = new SollTag(cur, null, null, null);
					}
					cur.Ist = new IstTag(cur);
					cur.Inited();
				}
			}
		}

		public EinsatzplanungTag GetEinsatzplanungTag(DateTime Datum)
		{
			try
			{
				// Any failure, such as a negative or too-large index for a date outside the loaded
				// range, returns null.
				return EinsatzplanungTage[GetIndex(Datum)];
			}
			catch
			{
				return null;
			}
		}

		public IEnumerable<EinsatzplanungTag> GetEinsatzplanungTage(DateTime VonDatum, DateTime BisDatum)
		{
			VonDatum = VonDatum.Date;
			BisDatum = BisDatum.Date;
			if (VonDatum > BisDatum)
			{
				return new List<EinsatzplanungTag>();
			}
			// A range outside the loaded days returns null rather than an empty list, so
			// EinsatzplanungTag.Get falls back to loading the range itself.
			if (VonDatum < Parent.StartDatum || BisDatum > Parent.EndeDatum)
			{
				return null;
			}
			try
			{
				int curIndexVon = GetIndex(VonDatum), curIndexBis = GetIndex(BisDatum);
				return EinsatzplanungTage.Skip(curIndexVon).Take(curIndexBis - curIndexVon + 1);
			}
			catch
			{
				return null;
			}
		}

		public int GetIndex(DateTime Datum)
		{
			// The fractional part of a day is truncated by the int cast.
			return (int)(Datum.Date - Parent.StartDatum).TotalDays;
		}

		private int AbstandWochen(DateTime VonDatum, DateTime BisDatum)
		{
			// Each date is moved back by its Wochentag ID minus one days. The difference between
			// the two shifted dates is then divided by seven, which gives whole weeks.
			var anfangsMontag = VonDatum.Date.AddDays(-VonDatum.Wochentag().ID + 1);
			return (BisDatum.Date.AddDays(-BisDatum.Wochentag().ID + 1) - anfangsMontag).Days / 7;
		}

		public Kapazität GetSollKapazität(DateTime? StartDatum = null, DateTime? EndeDatum = null)
		{
			StartDatum = StartDatum ?? Parent.StartDatum;
			EndeDatum = EndeDatum ?? Parent.EndeDatum;
			if (StartDatum < Parent.StartDatum || EndeDatum > Parent.EndeDatum)
			{
				throw new ArgumentException("Der übergebene Zeitraum liegt außerhalb des geladenen Bereichs.");
			}
			var result = new Kapazität((DateTime)StartDatum, (DateTime)EndeDatum);
			int startIndex = GetIndex((DateTime)StartDatum), endeIndex = GetIndex((DateTime)EndeDatum);
			// Starts one day before the requested start whenever that day exists, so that day's
			// Soll capacity is included as well.
			for (int curIndex = Math.Max(0, startIndex - 1); curIndex <= endeIndex; curIndex++)
			{
				var curKapazität = EinsatzplanungTage[curIndex].Soll.GetKapazität();
				result.Anwesenheiten.AddRange(curKapazität.Anwesenheiten);
				result.Abwesenheiten.AddRange(curKapazität.Abwesenheiten);
			}
			return result;
		}

		public static EinsatzplanungRessource Get(RessourceTyp RessourceTyp, int RessourceID, DateTime StartDatum, DateTime EndeDatum)
		{
			var curEinsatzplanungListeBereich = new EinsatzplanungListe();
			curEinsatzplanungListeBereich.Init(StartDatum, EndeDatum);
			var result = curEinsatzplanungListeBereich.GetRessource(RessourceTyp, RessourceID, true);
			if (result is null)
			{
				// A resource the list does not know gets an empty stand-alone entry with no
				// absences and no personnel data, initialised so its days are still usable.
				result = new EinsatzplanungRessource(curEinsatzplanungListeBereich, RessourceTyp, RessourceID, new List<Abwesenheit>(), null, null, null, null);
				result.InitEinsatzplanungTage();
			}
			return result;
		}
	}

	public class EinsatzplanungTag
	{
		public EinsatzplanungTag(EinsatzplanungRessource Parent, DateTime Datum)
		{
			this.Parent = Parent;
			this.Datum = Datum.Date;
		}

		public EinsatzplanungRessource Parent { get; }

		public DateTime Datum { get; }

		public IstTag Ist { get; internal set; }

		public SollTag Soll { get; internal set; }

		public ZeitkontoSpannen Zeitkonto { get; internal set; }

		public Color BasisColor { get; private set; }

		public void Inited()
		{
			if (Util.IsWochenende(Datum.DayOfWeek))
			{
				BasisColor = Color.FromArgb(255, 240, 223);
			}
			else
			{
				BasisColor = Color.FloralWhite;
			}
		}

		public string GetBeschreibungKombiniert()
		{
			return ((string.Empty +
				FormatLine("IST".Translate() + ":", Ist.Bezeichnung, 5) +
				FormatLine("SOLL".Translate() + ":", Soll.Bezeichnung, 5) +
				"\n" +
				Ist.GetBeschreibung(false)
				).Trim() + "\n\n" + Soll.GetBeschreibung(false)).Trim();
		}

		public string GetKürzelKombiniert()
		{
			// Ist takes precedence as soon as it has a colour, and the abbreviation follows
			// whichever colour GetColorKombiniert would return.
			return (Ist.Color != null) ? Ist.Kürzel : ((Soll.Color != null) ? Soll.Kürzel : null);
		}

		public Color? GetColorKombiniert()
		{
			return Ist.Color ?? Soll.Color;
		}

		public static EinsatzplanungTag Get(RessourceTyp RessourceTyp, int RessourceID, DateTime Datum, EinsatzplanungRessource Cache = null)
		{
			// Without a cache, or for a date outside it, a one-day range is loaded and its single
			// day is returned.
			return Cache?.GetEinsatzplanungTag(Datum) ?? EinsatzplanungRessource.Get(RessourceTyp, RessourceID, Datum, Datum).EinsatzplanungTage[0];
		}

		public static IEnumerable<EinsatzplanungTag> Get(RessourceTyp RessourceTyp, int RessourceID, DateTime VonDatum, DateTime BisDatum, EinsatzplanungRessource Cache = null)
		{
			return Cache?.GetEinsatzplanungTage(VonDatum, BisDatum) ?? EinsatzplanungRessource.Get(RessourceTyp, RessourceID, VonDatum, BisDatum).EinsatzplanungTage;
		}

		public static string FormatLine(string Column1, string Column2, int Column1Length = 25)
		{
			// Padding estimates the label's display width as 1.7 per character and always leaves
			// at least one space. For example, "IST:" (4 chars) with width 5 gives 5 - 6 = -1, so
			// one space.
			return Column1 + new string(' ', Math.Max(1, Column1Length - (int)(Column1.Length * 1.7))) + "\t" + Column2 + "\n";
		}

		public static string FormatCaption(string Text)
		{
			return $"\n{Text.ToUpper()}\n--------------------------------------\n";
		}
	}
}
