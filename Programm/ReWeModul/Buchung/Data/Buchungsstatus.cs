namespace ReWeModul.Buchung.Data
{
	/// <summary>
	/// Buchungsstatus eines offenen Postens in der Spalte eStatus der Tabelle offene_posten
	/// (gleiche Werte wie <see cref="FiBuModul.Base.OPStatus"/>).
	/// </summary>
	public enum Buchungsstatus
	{
		/// <summary>ohne Saldo: der Posten ist ausgeglichen.</summary>
		ohneS = FiBuModul.Base.OPStatus.ausgeglichen
	}
}
