/*
 * Closed set of planning message categories. Each category has a numeric ID from 0 to 6, a
 * translated name and a translated tooltip. Covered are planning errors, resource collisions,
 * setup, material, incompletely planned orders, deadlines and operation due dates. Names and
 * tooltips are translated once, when the static fields are initialised.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Terminierung.FlsTerminierung {
	public class MeldungTyp : EnumWrapper {
		#region statische Enums (zum direkten Zugriff)

		/// <summary>Planungsfehler</summary>
		public static readonly MeldungTyp Planungsfehler = new MeldungTyp(0, Sprachtools.Translate("Planungsfehler"), Sprachtools.Translate("Fehler, die bei der Einplanung auftreten"));

		/// <summary>Ressourcen mehrfach belegt</summary>
		public static readonly MeldungTyp Kollisionen = new MeldungTyp(1, Sprachtools.Translate("Kollisionen"), Sprachtools.Translate("Mehrfachbelegung von Ressourcen"));

		/// <summary>Rüstplanung</summary>
		public static readonly MeldungTyp Rüstplanung = new MeldungTyp(2, Sprachtools.Translate("Rüstplanung"), Sprachtools.Translate("Planung des Rüstens eines Auftrags"));

		/// <summary>Materialplanung</summary>
		public static readonly MeldungTyp Materialplanung = new MeldungTyp(3, Sprachtools.Translate("Materialplanung"), Sprachtools.Translate("Berücksichtigung von nicht vorrätigem Material"));

		/// <summary>Offene Planungen</summary>
		public static readonly MeldungTyp OffenePlanungen = new MeldungTyp(4, Sprachtools.Translate("Offene Planungen"), Sprachtools.Translate("Unvollständig eingeplante Aufträge"));

		/// <summary>Fristen</summary>
		public static readonly MeldungTyp Fristen = new MeldungTyp(5, Sprachtools.Translate("Fristen"), Sprachtools.Translate("Einhaltung von Fristen, z. B. Liefertermin und Wunsch-Ende"));
		/// <summary>
		/// Covers due dates of individual operations, while Fristen covers order-level dates such
		/// as delivery date and desired end.
		/// </summary>
		public static readonly MeldungTyp Fälligkeit = new MeldungTyp(6, Sprachtools.Translate("Fälligkeit"), Sprachtools.Translate("Fälligkeit von Arbeitsgängen"));
		#endregion statische Enums

		/// <summary>
		/// Private, so these seven static fields are the only instances.
		/// </summary>
		private MeldungTyp(int ID, string Bezeichnung, string ToolTip) : base(ID, Bezeichnung, ToolTip) { }
	}
}
