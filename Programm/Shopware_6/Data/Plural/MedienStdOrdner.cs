/*
 * Gives cached access to default media folder records with cache mode Permanent: the static
 * constructor registers a single-item loader and these settings, and Alle fetches all of them from
 * the media-default-folder endpoint.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
  public class MedienStdOrdner : Cacher<MediumStdOrdner>
  {
    public static CacheMode CacheMode = CacheMode.Permanent;
    /// <summary>
    /// Set to the largest int value, so the registered refresh interval can't be any longer.
    /// </summary>
    public static int CacheRefresh = int.MaxValue;

    static MedienStdOrdner()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(MediumStdOrdner), (CacheMode, CacheRefresh));
    }

    public static MediumStdOrdner[] Alle()
    {
      return GetAllItems(HttpHelper2<MediumStdOrdner>.AllObjects("media-default-folder", SwDeliveryRangeUrl.Q500P1));
    }
    static MediumStdOrdner? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<MediumStdOrdner>(ID);
  }
}
