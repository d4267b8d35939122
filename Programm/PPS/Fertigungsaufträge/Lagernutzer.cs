namespace PPS.Fertigungsaufträge
{
	/// <summary>
	/// Benutzer mit fester Rolle in der Lagerbuchung der Fertigung; der Name ist der Benutzername (ToString).
	/// Fertigungsgeng: der Lagerbenutzer der Fertigung, für den der Inventurwert beim Einlagern ohne Dialog berechnet wird.
	/// </summary>
	public enum Lagernutzer
	{
		Fertigungsgeng,
	}
}
