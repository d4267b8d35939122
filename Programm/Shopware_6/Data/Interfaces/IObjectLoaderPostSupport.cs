namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Objekt mit einer Aktion, die der Loader nach dem Laden aufruft.
	/// </summary>
	public interface IObjectLoaderPostSupport
	{
		PostLoading OnPostLoading { get; }
	}
}
