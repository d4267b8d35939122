using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Ressourcen.Pool {
	/// <summary>
	/// Legt fest, auf welche Art und Weise Ressourcen aus Pools eingeplant werden.
	/// </summary>
	public class Planungsmethode : EnumWrapper {
		/// <summary>
		/// Es wird zum frühest möglichen Zeitpunkt eingeplant, dazu wird eine Hilfseinplanung gemacht
		/// die ähnlich dem Rückwärtseinplanung-Algorithmus funktioniert nur für die Dauer der Hilfseinplanung den Pool vorher
		/// sperrt damit er bei der späteren Vorwärtseinplanung nicht ein paar Sekunden vorher schon schnell einem anderen Arbeitsschritt zuweisen kann
		/// (zwischen Rückwärtseinplanung und Vorwärtseinplanung wäre zwar noch Aktiver Arbeitsschritt aber keine Zeitspanne vorhanden) 
		/// 
		/// /// Bei der Hilfseinplanung wird momentan immer die teuerste verfügbare Ressource eingeplant, 
		/// jedoch ist diese einplanung ja nur temporär.
		/// Es wird dann noch ein weiterer Einplanungslauf (der Normlale) gemacht, 
		/// bei dem der günstigste Pool evtl. einer anderen Ressource zugeordnet und für diese "endgültig" eingeplant wird.
		/// 
		/// Folgender Pseudocode beschreibt wie die Einplanung momentan funktioniert: 
		/// 
		/// kostenguenstigste = FindBestKostenobjekt()
		/// neuesDatum = BestFitBegindatum(Kostenguenstigste.Ressource) - // das Datum wie bei der Rückwärtseinplanung
		/// einplanen(neuesDatum,kostenguenstigste)
		/// 
		/// </summary>
		public static Planungsmethode Billigst = new Planungsmethode (1, Sprachtools.Translate ("Kostengünstigste Ressource bevorzugen"));

		/// <summary>
		/// Es wird immer die Member einer Ressource verwendet, die am schnellsten zu bearbeiten ist.
		/// Kann bereits die schnellst mögliche Ressource für den nächsten Arbeitsschritt verzögern.
		/// </summary>
		public static Planungsmethode Schnellst = new Planungsmethode (2, Sprachtools.Translate ("Schnellstmögliche Umsetzung"));

		/// <summary>
		/// Private so only Billigst (1) and Schnellst (2) exist; the numbers are what ePlanung
		/// stores in the pool row.
		/// </summary>
		private Planungsmethode (int val, string bez) : base (val, bez)
		{ }

		public static new Planungsmethode[] GetValues ()
		{
			return (Planungsmethode[])EnumWrapper.GetValues (typeof (Planungsmethode));
		}

		/// <summary>
		/// Used by Load to map the stored ePlanung number; there is no instance for 0.
		/// </summary>
		public static new Planungsmethode GetByID (int val)
		{
			return (Planungsmethode)EnumWrapper.GetByID (typeof (Planungsmethode), val);
		}
	}
}
