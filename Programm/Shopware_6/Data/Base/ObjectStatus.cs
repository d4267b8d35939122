namespace Shopware_6.Data.Base
{
	/// <summary>
	/// Lokaler Bearbeitungszustand eines Shopware-Objekts.
	/// </summary>
	public enum ObjectStatus
	{
		Unverändert = 0,
		Neu,
		Geändert,
		Gelöscht
	}
}
