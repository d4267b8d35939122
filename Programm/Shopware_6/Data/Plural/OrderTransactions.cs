/*
 * Gives access to order transaction records with cache mode None and refresh -1: the static
 * constructor registers a single-item loader and these settings, and Alle fetches all of them from
 * the order-transaction endpoint.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class OrderTransactions : Cacher<OrderTransaction>
  {
    public static CacheMode CacheMode = CacheMode.None; // kein Caching
    public static int CacheRefresh = -1;

    static OrderTransactions()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(OrderTransaction), (CacheMode, CacheRefresh));
    }

    public static OrderTransaction[] Alle()
      => GetAllItems(HttpHelper2<OrderTransaction>.AllObjects("order-transaction", SwDeliveryRangeUrl.Q500P1));

    static OrderTransaction? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<OrderTransaction>(ID);
  }
}
