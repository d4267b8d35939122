namespace Forms.Hilfe.Services.Models
{
	/// <summary>Die Ereignisse einer gestreamten Antwort des Hilfe-Servers.</summary>
	public enum RagStreamEreignisTyp
	{
		Start,
		Chunk,
		ParagraphHtml,
		Done,
		Error
	}
}
