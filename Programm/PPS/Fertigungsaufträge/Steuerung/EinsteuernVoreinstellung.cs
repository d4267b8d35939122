namespace PPS.Fertigungsaufträge.Steuerung
{
	/// <summary>
	/// Wie ein Schritt des Einsteuerns (Terminierung, Disposition) läuft.
	/// </summary>
	public enum EinsteuernVoreinstellung
	{
		Automatisch,
		Manuell,
		Überspringen,
	}
}
