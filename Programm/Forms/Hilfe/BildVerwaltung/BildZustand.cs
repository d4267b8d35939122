namespace Forms.Hilfe.BildVerwaltung
{
	/// <summary>Was die Hilfe-Figur gerade zeigt.</summary>
	public enum BildZustand
	{
		Standard,
		Denkt,
		Geantwortet,
		DaumenHoch,
		DaumenRunter,
		Wartung,
		Systemfehler
	}
}
