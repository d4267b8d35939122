namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Kennzeichnet Objekte, deren Cache-Eintrag beim Nachladen durch ein neueres Objekt desselben Typs ersetzt wird.
	/// </summary>
	public interface ICacheUpdateHelper<T> where T : class
	{
	}
}
