using DatabaseLibrary;

namespace ProjektModul.ProjektPlan
{
	/// <summary>
	/// Ein Schritt des Projektplans (Zeile der Tabelle projektplan), wie <see cref="Projektplan"/> ihn liest und anlegt.
	/// </summary>
	public class ProjektSchritt
	{
		public int SchrittID { get; set; }
		public int ProjektPlanID { get; set; }
		public string Nummer { get; set; }
		public string Bezeichnung { get; set; }
		public int BearbeiterTyp { get; set; }
		public int BearbeiterID { get; set; }
		public int ZuarbeiterTyp { get; set; }
		public int ZuarbeiterID { get; set; }
		public ZephirDate Start { get; set; }
		public ZephirDate Ende { get; set; }
		public string Notizen { get; set; }
		public int StatusInt { get; set; }
		public string Status { get; set; }
	}
}
