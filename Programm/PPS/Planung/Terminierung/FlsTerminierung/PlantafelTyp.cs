/*
 * Closed set of planning-board kinds with IDs 0, 5 and 10: the history board and two planning
 * kinds, productive and variant.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Terminierung.FlsTerminierung {
	public class PlantafelTyp : EnumWrapper {
		#region statische Enums (zum direkten Zugriff)
		public static readonly PlantafelTyp Historie = new PlantafelTyp(0, Sprachtools.Translate("Historie"));

		public static readonly PlantafelTyp PlanungProduktiv = new PlantafelTyp(5, Sprachtools.Translate("Produktivleitstand"));

		public static readonly PlantafelTyp PlanungVariante = new PlantafelTyp(10, Sprachtools.Translate("Planungsvariante"));
		#endregion statische Enums

		/// <summary>
		/// True for both planning kinds and false for the history kind.
		/// </summary>
		public bool IsPlanung => this == PlanungProduktiv || this == PlanungVariante;

		private PlantafelTyp(int val, string bez) : base(val, bez, null) { }
	}
}
