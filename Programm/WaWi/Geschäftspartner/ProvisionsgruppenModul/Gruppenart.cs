namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
	/// <summary>
	/// Art einer Provisionsgruppe, abgeleitet aus der Provisionsbasis ihrer gespeicherten Einträge.
	/// </summary>
	public enum Gruppenart
	{
		/// <summary>Noch kein gespeicherter Eintrag.</summary>
		Komplett,
		/// <summary>Die Einträge rechnen auf die Marge.</summary>
		NurMarge,
		/// <summary>Die Einträge rechnen auf eine andere Basis als die Marge.</summary>
		AllesAußerMarge
	}
}
