namespace PPS.Fertigungsaufträge.ProduktionbedarfListen
{
	/// <summary>
	/// Fertigungsstand einer Belegzuordnung, als Auftrags-ID gespeichert: NichtBegonnen ist 0 (noch kein Fertigungsauftrag),
	/// wie die Zuordnungen ohne Geschäftspartner ihn übergeben.
	/// </summary>
	public static class EFertigungsstatus
	{
		public const int NichtBegonnen = 0;
	}
}
