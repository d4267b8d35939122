namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Wie ein Import mit vorhandenen Datensätzen umgeht; AnlageAktualisierung legt neue an und aktualisiert vorhandene
	/// (so lädt die Rabattliste ihre Rabatte).
	/// </summary>
	public enum ImportModus
	{
		AnlageAktualisierung
	}
}
