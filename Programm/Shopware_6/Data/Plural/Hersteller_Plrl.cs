/*
 * Gives cached access to manufacturer records with cache mode Permanent and a 600-second refresh:
 * the static constructor hands the cache a single-item loader and registers these settings, and
 * Alle fetches every manufacturer from the product-manufacturer endpoint.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class Hersteller_Plrl : Cacher<Hersteller>
  {
    public static CacheMode CacheMode = CacheMode.Permanent;
    public static int CacheRefresh = 10 * 60; // alle 10 Minuten

    static Hersteller_Plrl()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(Hersteller), (CacheMode, CacheRefresh));
    }

    public static Hersteller[] Alle()
      => GetAllItems(HttpHelper2<Hersteller_Plrl>.AllObjects("product-manufacturer", SwDeliveryRangeUrl.Q500P1));

    static Hersteller? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<Hersteller>(ID);
  }
}
