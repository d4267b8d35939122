namespace WindowsControlLibrary.LaufendeNummern
{
	/// <summary>
	/// Gruppe, zu der eine laufende Nummer gehört (laufendenummern.eKategorie).
	/// </summary>
	public enum NummernKategorie
	{
		Belege = 0,
	}
}
