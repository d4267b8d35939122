namespace Forms.Hilfe.Services.Models
{
	/// <summary>Die Bewertung einer Antwort durch den Benutzer (Daumen hoch/runter).</summary>
	public enum FeedbackStatus
	{
		Keines,
		Positiv,
		Negativ
	}
}
