using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge
{
	/// <summary>
	/// Soll- und Gutmenge des Unterauftrags einer Technologieposition (Gutmenge mit Mehrarbeit).
	/// </summary>
	internal class FASollUndGutmenge
	{
		public int AuftragID { get; set; }
		public WertEinheit Sollmenge { get; set; }
		public WertEinheit Gutmenge { get; set; }
	}
}
