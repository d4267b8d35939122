namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Ein Fehlereintrag aus einer Shopware-Fehlerantwort.
	/// </summary>
	public interface IErrorDetailBase
	{
		string Status { get; }

		string Code { get; }

		string Title { get; }

		string Detail { get; }
	}
}
