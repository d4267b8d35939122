namespace Shopware_6.Base
{
	/// <summary>
	/// Seitenbereich einer Listenabfrage, als Query-Teil an die URL gehängt (z.B. "?limit=500&amp;page=1").
	/// </summary>
	public class ShopwareDeliveryRangeUrl
	{
		/// <summary>
		/// Erste Seite mit bis zu 500 Einträgen.
		/// </summary>
		public static readonly ShopwareDeliveryRangeUrl Q500P1 = new ShopwareDeliveryRangeUrl(500, 1);

		public int Limit { get; }
		public int Page { get; }

		public ShopwareDeliveryRangeUrl(int Limit, int Page)
		{
			this.Limit = Limit;
			this.Page = Page;
		}

		public override string ToString() => $"?limit={Limit}&page={Page}";
	}
}
