/*
 * Closed set of scheduling modes, each with an ID, translated name, tooltip and a priority byte.
 * Every mode's tooltip is extended by one shared text that lists the order in which orders are
 * planned. The forward and backward modes are placed in that list by their priority.
 */
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Terminierung.FlsTerminierung {
	public class PlanungModus : EnumWrapper {
		#region statische Enums (zum direkten Zugriff)

		/// <summary>
		/// Wird in der Vorschau verwendet um abzufragen welche Einstellungen bei der Planung beachtet werden, welche Meldungen erlaubt
		/// sind und so weiter. Darf nicht in der Datenbank gespeichert werden!</summary>
		public static readonly PlanungModus None = new PlanungModus(0, Sprachtools.Translate("Keine Planung"), Sprachtools.Translate("z. B. Aufträge, die sich nur in der Historie befinden"), 0);

		public static readonly PlanungModus Vorwärts = new PlanungModus(
			1,
			Sprachtools.Translate("Vorwärts"),
			Sprachtools.Translate("Auftrag optimal vorwärts einplanen\r\nStart: Wunsch-Start > Gegenwart"),
			1);

		public static readonly PlanungModus Rückwärts = new PlanungModus(
			2,
			Sprachtools.Translate("Rückwärts"),
			Sprachtools.Translate("Auftrag optimal rückwärts einplanen\r\nStart: Wunsch-Ende > Liefertermin"),
			2);
		#endregion statische Enums

		#region Überschriebene Stringabrufe
		/// <summary>
		/// Every mode, including None, shows the shared order text after its own tooltip.
		/// </summary>
		public override string ToolTip {
			get => base.ToolTip + PrioritätTooltip;
			set => base.ToolTip = value;
		}

		/// <summary>
		/// Rank in the planning order; None has 0 and is left out of the listed modes.
		/// </summary>
		public byte Priorität { get; }

		static string _prioritätTooltip;

		/// <summary>
		/// Built on first read and then cached in a static field, so it keeps the language active
		/// at that moment. Steps 1 and 2 are fixed, and the other modes follow ordered by Priorität
		/// with number Priorität + 2: Vorwärts (1) becomes step 3 and Rückwärts (2) becomes step 4.
		/// </summary>
		public static string PrioritätTooltip {
			get {
				if (_prioritätTooltip == null) {
					_prioritätTooltip = "\n-------------------------" + "\n" + Sprachtools.Translate("Planungsreihenfolge der Aufträge") + ":" +
						"\n" + "(1) " + Sprachtools.Translate("Reservierung bereits begonnener bzw. abgeschlossener Arbeitsgänge") +
						"\n" + "(2) " + Sprachtools.Translate("Reservierung fixer Arbeitsschritte") + "\n" +
						string.Join("\n", GetValues<PlanungModus>().Where(w => w != None).OrderBy(o => o.Priorität).ToList().Select(s =>
									"(" + (s.Priorität + 2) + ") " + Sprachtools.Translate("Planungs-Modus") + " '" + s.Bezeichnung + "'" +
									(s == Vorwärts ? " (" + Sprachtools.Translate("hohe Priorität vor niedriger") + ")" :
									s == Rückwärts ? " (" + Sprachtools.Translate("niedrige Priorität vor hoher") + ")" :
									null)
								)
						);
				}
				return _prioritätTooltip;
			}
		}
		#endregion Überschriebene Stringabrufe

		#region Properties
		public bool IsVorwärts => this == Vorwärts;
		public bool IsRückwärts => this == Rückwärts;
		#endregion Properties

		private PlanungModus(int ID, string Bezeichnung, string ToolTip, byte Priorität) : base(ID, Bezeichnung, ToolTip) {
			this.Priorität = Priorität;
		}
	}
}
