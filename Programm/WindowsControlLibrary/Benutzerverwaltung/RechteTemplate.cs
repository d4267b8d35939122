namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Benannte Zusammenstellungen der Datenbank-Zugriffsrechte (RechteAccess), nach Aufgaben geordnet.
	/// </summary>
	public static class RechteTemplate
	{
		/// <summary>
		/// Rechte der Benutzer- und Gruppenverwaltung.
		/// </summary>
		public static class Adminrechte
		{
			/// <summary>Die Benutzergruppen sehen und durchsuchen.</summary>
			public const RechteAccess EinsehenGruppen = RechteAccess.Groups_Read;

			/// <summary>Die Verwaltungsrechte gelten nur für den aktuellen Mandanten.</summary>
			public const RechteAccess EingeschraenktAufMandant = RechteAccess.CurrentMandant_Full;
		}
	}
}
