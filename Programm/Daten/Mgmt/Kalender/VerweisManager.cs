namespace Daten.Mgmt.Kalender
{
	// Aus der älteren Fassung Kopien/Feiertag.cs übernommen (die gebaute Feiertag.cs enthält ihn nicht).
	public abstract class VerweisManager
	{
		public static VerweisManager Instanz { get; set; }

		protected VerweisManager()
		{

		}
	}
}
