namespace WaWi.Artikel.Artikelstamm.Folgeverarbeitung
{
	/// <summary>
	/// Bereich, für den ein Rohstoffaufpreis berechnet wird. Die Aufrufer nennen den Verkauf Verk und Verkauf.
	/// </summary>
	public enum EinkaufVerkauf
	{
		Eink,
		Verk,
		Verkauf = Verk
	}
}
