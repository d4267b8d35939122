namespace WaWi.Pakete
{
	/// <summary>
	/// Basis der Anbindung einer Versandsoftware (z.B. MyDPDBusiness) an eine Sendung.
	/// </summary>
	public abstract class Sendeverwaltung
	{
		protected Sendeverwaltung(Sendung S)
		{
			Sendung = S;
		}

		/// <summary>
		/// Die Sendung, die an die Versandsoftware übergeben wird.
		/// </summary>
		public Sendung Sendung { get; }
	}
}
