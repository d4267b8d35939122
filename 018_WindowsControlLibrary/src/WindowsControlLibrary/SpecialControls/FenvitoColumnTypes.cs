namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>Spaltentypen der alten virtuellen Liste: bestimmen Format, Sortierung und Ausrichtung einer Spalte.</summary>
	public enum FenvitoColumnTypes
	{
		Text,
		String,
		Integer,
		Decimal,
		Date,
		DateTime,
		TimeSpan,
		Boolean
	}
}
