/*
 * Represents one work operation as a planning-board dimension element keyed by its operation
 * number, with a cached designation and work-area ID. The cached values are copied from a valid
 * template in SetVonVorlage. That method then marks the element valid, and the base class passes
 * the data on to a history element that is still invalid. GetBeschreibung maps each dimension
 * description to a value and looks up the work-area number and designation through
 * Parent.Parent.Parent.
 */
using System;

using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Interfaces;
using static WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen {
	public class FlsArbeitsgang : FlsDimensionElement<string, object> {
		#region Konstruktoren

		public FlsArbeitsgang(IFlsDimension<FlsArbeitsgang, string, object> Parent, string AgNummer, FlsArbeitsgang Historie = null) : base(Parent, AgNummer, Historie) { }

		#endregion Konstruktoren

		#region Properties
		public string AgNummer => Key;

		public override int? WerkbereichID => AgWerkbereichID;

		/// <summary>
		/// Builds the designation followed by the number in parentheses. For example, designation
		/// "Drehen" and number "10" give "Drehen (X-10)" with the short code, where X is
		/// FapTyp.Arbeitsgang.Kürzel, and "Drehen (10)" without it; concatenating null adds
		/// nothing.
		/// </summary>
		public string GetBezeichnung(bool ZeigeKürzel = true) => AgBezeichnung + " (" + (ZeigeKürzel ? FapTyp.Arbeitsgang.Kürzel + "-" : null) + AgNummer + ")";
		/// <summary>
		/// The context must implement IFlsKontext; the Lang flag does not affect the result.
		/// </summary>
		public override string GetBezeichnung(PlantafelKontext Kontext, bool Lang) => GetBezeichnung((Kontext as IFlsKontext).FlsEinstellungen.ZeigeArbeitsgangKürzel);
		#endregion Properties

		#region setzt die gecachten Eigenschaften
		public string AgBezeichnung { get; internal set; }
		public int AgWerkbereichID { get; internal set; }

		/// <summary>
		/// The base call runs first: it throws for a null or invalid template and takes over a
		/// loaded wrapped object, and only then are the cached fields copied.
		/// </summary>
		public override void SetVonVorlage(FlsDimensionElement<string, object> Vorlage) {
			base.SetVonVorlage(Vorlage);
			var v = Vorlage as FlsArbeitsgang;

			AgBezeichnung = v.AgBezeichnung;
			AgWerkbereichID = v.AgWerkbereichID;

			// Marking valid comes after the copy, so a history element updated by SetValid
			// receives the new values.
			SetValid();
		}

		public override object GetBeschreibung(PlantafelKontext Kontext, IDimensionBeschreibung ElementBeschreibung, out Func<object, string> Formatter) {
			Formatter = null;

			if (ElementBeschreibung == DimensionBeschreibung.Nr) return AgNummer;

			if (ElementBeschreibung == DimensionBeschreibung.Bez) return AgBezeichnung;

			if (ElementBeschreibung == DimensionBeschreibung.BezNr) return GetBezeichnung((Kontext.PlantafelEinstellungen as FlsEinstellungen).ZeigeArbeitsgangKürzel);

			// An unknown work-area ID yields null instead of throwing.
			if (ElementBeschreibung == DimensionBeschreibung.WerkbereichNr) return Parent.Parent.Parent.Werkbereiche.TryGetValue(AgWerkbereichID, out var w) ? w.Nummer : null;

			if (ElementBeschreibung == DimensionBeschreibung.WerkbereichBez) return Parent.Parent.Parent.Werkbereiche.TryGetValue(AgWerkbereichID, out var w2) ? w2.Bezeichnung : null;

			// Any other description yields null, and Formatter stays null in every case.
			return null;
		}
		#endregion setzt die gecachten Eigenschaften
	}
}
