/*
 * Gives cached access to salutation records: the static constructor hands the cache a single-item
 * loader via AdminApi_Loader and registers this type's cache mode and refresh, and Alle fetches
 * every salutation from the salutation endpoint.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class Anreden : Cacher<Anrede>
  {
    public static CacheMode CacheMode = CacheMode.Temporary;
    public static int CacheRefresh = 24 * 60 * 60; // alle 24 Stunden

    static Anreden()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(Anrede), (CacheMode, CacheRefresh));
    }

    static Anrede? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<Anrede>(ID);

    public static Anrede[] Alle()
      => GetAllItems(HttpHelper2<Anrede>.AllObjects("salutation", SwDeliveryRangeUrl.Q500P1));
  }
}
