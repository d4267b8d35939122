namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Gemeinsame Sicht auf alle Shopware-Objekte.
	/// </summary>
	public interface IBaseObject : IObjectId
	{
		string ApiAlias { get; }
	}
}
