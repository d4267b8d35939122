namespace WaWi.ImportExport.Kardex
{
	/// <summary>
	/// Art des Abgleichs mit dem Kardex-Lagersystem
	/// </summary>
	public enum KardexAbgleichsart
	{
		/// <summary>
		/// Der regelmäßige Bestandsabgleich (Dienst)
		/// </summary>
		normal = 0
	}
}
