namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Objekt, das der <see cref="Shopware_6.Base.AdminApi_Loader"/> über seinen URL-Teil laden kann.
	/// </summary>
	public interface IObjectLoaderSupport
	{
		string UrlTerm { get; }
	}
}
