/*
 * Gives cached access to country-state records: the static constructor hands the cache a
 * single-item loader and registers this type's settings, and Alle fetches every state.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class Bundesländer : Cacher<Bundesland>
  {
    public static CacheMode CacheMode = CacheMode.Temporary;
    public static int CacheRefresh = 24 * 60 * 60; // alle 24 Stunden

    static Bundesländer()
    {
      LadeItemDlgt = dlgt4Laden;
      // The tuple is copied when it is added, so later changes to CacheMode or CacheRefresh do not
      // reach the cache.
      DictCacheTO.Add(typeof(Bundesland), (CacheMode, CacheRefresh));
    }

    static Bundesland? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<Bundesland>(ID);

    public static Bundesland[] Alle()
      => GetAllItems(HttpHelper2<Bundesland>.AllObjects("country-state", SwDeliveryRangeUrl.Q500P1));
  }
}
