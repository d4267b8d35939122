/*
 * Loads number ranges with no caching, together with the type and sales-channel links named in the
 * associations string. Alle posts an unfiltered search to the number-range search endpoint, and
 * Laden posts an ID filter to it. Both swallow exceptions and return an empty array or null when
 * nothing comes back. The loader handed to the cache goes through AdminApi_Loader instead of this
 * search.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;
using System;
using System.Collections.Generic;

namespace Shopware_6.Data.Plural
{
  public class Nummernkreise : Cacher<Nummernkreis>
  {
    public static CacheMode CacheMode = CacheMode.None; // kein Caching
    public static int CacheRefresh = -1;

    #region polyValues

    static readonly string associations = BaseObject.CreateAssociations(new string[]
    {
      "type", "numberRangeSalesChannels"
    });

    #endregion

    static Nummernkreise()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(Nummernkreis), (CacheMode, CacheRefresh));
    }

    public static Nummernkreis[] Alle()
    {
      string fi = "";
      string anfuegung = "";
      try
      {
        var result = HttpHelper.GetHttpResponseMessage_and_ObjectJAH(HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, "search/number-range",
          SearchHelper.Join(new List<string>() { fi, associations, anfuegung }), out var request), request, out List<Nummernkreis> nrs, out var _, out var _);
        // Zero results count as a failure and give an empty array, not null.
        if (result == HttpHelper.ResultCode.Content && nrs?.Count > 0)
        {
          return nrs.ToArray();
        }
      }
      catch (Exception x)
      {
        var xxx = x.Message;
      }
      return Array.Empty<Nummernkreis>();
    }

    static Nummernkreis? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<Nummernkreis>(ID);

    public static Nummernkreis? Laden(Guid ID, bool Caching = true)
    {
      string fi = JsonSimpleFilter.CreateIDsFilterString(new string[] { ID.ToHexString() });
      string anfuegung = "";
      try
      {
        var result = HttpHelper.GetHttpResponseMessage_and_ObjectJAH(HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, "search/number-range",
          SearchHelper.Join(new List<string>() { fi, associations, anfuegung }), out var request), request, out List<Nummernkreis> sets, out var _, out var _);
        // With the ID filter only the first match is taken. No match, a non-Content result or an
        // exception gives null.
        if (result == HttpHelper.ResultCode.Content && sets?.Count > 0)
        {
          return sets[0];
        }
      }
      catch (Exception x)
      {
        var xxx = x.Message;
      }
      return null;
    }

  }



  /// <summary>
  /// Adds no members, so its static members, including Alle and Laden, are those of Nummernkreise
  /// and share its cache registration.
  /// </summary>
  public class NummernkreiseVerkaufsKanal : Nummernkreise
  {
  }
}
