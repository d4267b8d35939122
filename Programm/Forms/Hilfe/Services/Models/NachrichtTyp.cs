namespace Forms.Hilfe.Services.Models
{
	/// <summary>Frage des Benutzers oder Antwort der Hilfe.</summary>
	public enum NachrichtTyp
	{
		Frage,
		Antwort
	}
}
