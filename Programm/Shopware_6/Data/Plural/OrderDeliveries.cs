/*
 * Gives access to order delivery records with cache mode None and refresh -1: the static
 * constructor registers a single-item loader and these settings, and Alle fetches all of them from
 * the order-delivery endpoint.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class OrderDeliveries : Cacher<OrderDelivery>
  {
    public static CacheMode CacheMode = CacheMode.None; // kein Caching
    public static int CacheRefresh = -1;

    static OrderDeliveries()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(OrderDelivery), (CacheMode, CacheRefresh));
    }

    public static OrderDelivery[] Alle()
      => GetAllItems(HttpHelper2<OrderDelivery>.AllObjects("order-delivery", SwDeliveryRangeUrl.Q500P1));

    static OrderDelivery? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<OrderDelivery>(ID);
  }
}
