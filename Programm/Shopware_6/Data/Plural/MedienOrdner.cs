/*
 * Gives cached access to media folder records, cached as Temporary with a 600-second refresh: the
 * static constructor registers a single-item loader and these settings, and Alle fetches every
 * folder.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class MedienOrdner : Cacher<MediumOrdner>
  {
    public static CacheMode CacheMode = CacheMode.Temporary;
    public static int CacheRefresh = 10 * 60; // alle 10 Minuten

    static MedienOrdner()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(MediumOrdner), (CacheMode, CacheRefresh));
    }

    public static MediumOrdner[] Alle()
      => GetAllItems(HttpHelper2<MediumOrdner>.AllObjects("media-folder", SwDeliveryRangeUrl.Q500P1));
    static MediumOrdner? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<MediumOrdner>(ID);
  }
}
