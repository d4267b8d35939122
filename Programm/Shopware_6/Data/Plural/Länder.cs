/*
 * Gives cached access to country records, cached as Temporary with an 86400-second refresh: the
 * static constructor registers a single-item loader and these settings, and Alle fetches every
 * country.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class Länder : Cacher<Land>
  {
    public static CacheMode CacheMode = CacheMode.Temporary;
    public static int CacheRefresh = 24 * 60 * 60; // alle 24 Stunden

    static Länder()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(Land), (CacheMode, CacheRefresh));
    }

    public static Land[] Alle()
      => GetAllItems(HttpHelper2<Land>.AllObjects("country", SwDeliveryRangeUrl.Q500P1));

    static Land? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<Land>(ID);
  }
}
