/*
 * Gives cached access to customer records, cached as Temporary with a 600-second refresh: the
 * static constructor registers a single-item loader and these settings, and Alle fetches every
 * customer.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class Kunden : Cacher<Kunde_Sw>
  {
    public static CacheMode CacheMode = CacheMode.Temporary;
    public static int CacheRefresh = 10 * 60; // alle 10 Minuten

    static Kunden()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(Kunde_Sw), (CacheMode, CacheRefresh));
    }

    public static Kunde_Sw[] Alle()
      => GetAllItems(HttpHelper2<Kunde_Sw>.AllObjects("customer", SwDeliveryRangeUrl.Q500P1));

    static Kunde_Sw? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<Kunde_Sw>(ID);
  }
}
