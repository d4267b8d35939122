namespace Daten.Mgmt.Kalender
{
	// Aus 005 Feiertag.cs übernommen (die 006-Fassung von Feiertag.cs enthält ihn nicht).
	public abstract class VerweisManager
	{
		public static VerweisManager Instanz { get; set; }

		protected VerweisManager()
		{

		}
	}
}
