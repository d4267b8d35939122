namespace Forms.Hilfe.BildVerwaltung
{
	/// <summary>Art eines Fehlers des Hilfe-Servers; bestimmt Meldung und Bild der Hilfe-Figur.</summary>
	public enum ServerFehlerTyp
	{
		Keiner,
		Systemfehler,
		Wartung,
		ZugriffVerweigert,
		UngültigeAnfrage
	}
}
