namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Aktion, die nach dem Laden eines Objekts ausgeführt wird.
	/// </summary>
	public delegate bool PostLoading();
}
