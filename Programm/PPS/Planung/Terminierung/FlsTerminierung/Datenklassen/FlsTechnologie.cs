/*
 * Represents one technology as a planning-board dimension element keyed by its technology number,
 * with a cached designation and work-area ID. SetVonVorlage copies these values from a valid
 * template and then calls SetValid. Through the base class, SetValid also fills a history element
 * that is still invalid. GetBeschreibung answers number, designation, combined text and work-area
 * number or designation; the work-area values are looked up in the dictionary reached through
 * Parent.Parent.Parent.
 */
using System;

using WindowsControlLibrary.BaseControls.PlantafelControl;
using WindowsControlLibrary.Interfaces;
using static WindowsControlLibrary.BaseControls.PlantafelControl.PlantafelDimensionEinstellungen;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen {
	public class FlsTechnologie : FlsDimensionElement<string, object> {
		#region Konstruktoren

		public FlsTechnologie(IFlsDimension<FlsTechnologie, string, object> Parent, string TechnologieNummer, FlsTechnologie Historie = null) : base(Parent, TechnologieNummer, Historie) { }

		#endregion Konstruktoren

		#region Properties
		public string TechnologieNummer => Key;

		public override int? WerkbereichID => TechnologieWerkbereichID;

		/// <summary>
		/// For example, designation "Fräsen" and number "7" give "Fräsen (X-7)" with the short
		/// code, where X is FapTyp.Technologie.Kürzel, or "Fräsen (7)" without it; null
		/// concatenates as nothing.
		/// </summary>
		public string GetBezeichnung(bool ZeigeKürzel = true) => TechnologieBezeichnung + " (" + (ZeigeKürzel ? FapTyp.Technologie.Kürzel + "-" : null) + TechnologieNummer + ")";
		/// <summary>
		/// The context must implement IFlsKontext; Lang is ignored.
		/// </summary>
		public override string GetBezeichnung(PlantafelKontext Kontext, bool Lang) => GetBezeichnung((Kontext as IFlsKontext).FlsEinstellungen.ZeigeTechnologieKürzel);
		#endregion Properties

		#region setzt die gecachten Eigenschaften
		public string TechnologieBezeichnung { get; internal set; }
		public int TechnologieWerkbereichID { get; internal set; }

		/// <summary>
		/// The base call validates the template and takes over its loaded wrapped object before the
		/// cached fields are copied.
		/// </summary>
		public override void SetVonVorlage(FlsDimensionElement<string, object> Vorlage) {
			base.SetVonVorlage(Vorlage);
			var v = Vorlage as FlsTechnologie;

			TechnologieBezeichnung = v.TechnologieBezeichnung;
			TechnologieWerkbereichID = v.TechnologieWerkbereichID;
			// Set valid only after the copy, so the history element updated here gets the new
			// values.
			SetValid();
		}

		public override object GetBeschreibung(PlantafelKontext Kontext, IDimensionBeschreibung ElementBeschreibung, out Func<object, string> Formatter) {
			Formatter = null;

			if (ElementBeschreibung == DimensionBeschreibung.Nr) return TechnologieNummer;

			if (ElementBeschreibung == DimensionBeschreibung.Bez) return TechnologieBezeichnung;

			if (ElementBeschreibung == DimensionBeschreibung.BezNr) return GetBezeichnung((Kontext.PlantafelEinstellungen as FlsEinstellungen).ZeigeTechnologieKürzel);

			// An ID without a work-area entry gives null rather than an exception.
			if (ElementBeschreibung == DimensionBeschreibung.WerkbereichNr) return Parent.Parent.Parent.Werkbereiche.TryGetValue(TechnologieWerkbereichID, out var w) ? w.Nummer : null;

			if (ElementBeschreibung == DimensionBeschreibung.WerkbereichBez) return Parent.Parent.Parent.Werkbereiche.TryGetValue(TechnologieWerkbereichID, out var w2) ? w2.Bezeichnung : null;

			// Unknown descriptions give null, and no formatter is supplied.
			return null;
		}
		#endregion setzt die gecachten Eigenschaften
	}
}
