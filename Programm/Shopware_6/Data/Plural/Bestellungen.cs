/*
 * Fetches orders through the order search endpoint, with no caching. One path collects the IDs of
 * orders created or updated since given times: it combines two time-range filters with OR, puts a
 * header in front and posts the result. The other path loads a single order by ID together with
 * its line items, billing address and deliveries, which are named in the shared associations
 * string.
 */
using System;
using Shopware_6.Base;
using Shopware_6.Data;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Plural;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

namespace Shopware_6.Data.Plural
{
  public class Bestellungen
  {
    public static CacheMode CacheMode = CacheMode.None;
    public static int CacheRefresh = -1;

    #region polyValues

    /// <summary>
    /// Built once from the three key aliases, so every Laden request asks for these associated
    /// records.
    /// </summary>
    static readonly string associations = BaseObject.CreateAssociations(new string[]
    {
      BestellPositionen.StaticKeyAlias,
      RechnungsAdresse.StaticKeyAlias,
      LieferUngen.StaticKeyAlias
    });
    static readonly string includes = "";

    #endregion

    /// <summary>
    /// alle neuen oder geänderten Bestellungen abrufen (createdAt / updatedAt)
    /// </summary>
    public static Guid[] AlleNeuenBestellungIDs_abrufen(DateTime? lastCreated, DateTime? lastUpdated)
    {
      // A null time becomes DateTime.MinValue, so that range starts at the earliest possible time.
      DateTime lct = lastCreated ?? DateTime.MinValue;
      DateTime lut = lastUpdated ?? DateTime.MinValue;
      // Both bounds are converted to UTC and written in the sortable "s" pattern, which has no
      // fraction and no offset.
      string cts = lct.ToUniversalTime().ToString("s");
      string uts = lut.ToUniversalTime().ToString("s");
      string fi = JsonMultiFilter.CreateFilterString(JsonMultiFilter.MultiFilterOp.or, new List<string>()
      {
        DataFilterHelper.Filter_MinMax("createdAt", cts, "2999-12-31", 1, 100),
        DataFilterHelper.Filter_MinMax("updatedAt", uts, "2999-12-31", 1, 100)
      });
      fi = SearchHelper.Join(new List<string>()
      {
        new DataFilterHelper.SwFilterHeader(100, 1).ToString(),
        fi
      });
      var ords = GetOrderIDs(fi);
      // A failed search gives null here, which becomes an empty array, so callers get no IDs
      // instead of an error.
      return ords?.Select(oo => oo.Guid).ToArray() ?? new Guid[0];
    }

    public static List<DataFilterHelper> GetOrderIDs(string filter = "")
    {
      HttpRequestMessage request;
      var result = HttpHelper.GetHttpResponseMessage_and_ObjectJAH(HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, "search/order",
        filter, out request), request, out List<DataFilterHelper> orders, out string error, out HttpStatusCode statusCode);
      // Any result other than Content returns null, and the error text and status code are
      // discarded, so callers must handle null.
      if(result != HttpHelper.ResultCode.Content) return null;
      return orders;
    }

    public static Bestellung Laden(Guid id)
    {
      string filter1 = JsonSimpleFilter.CreateIDsFilterString(new string[] { id.ToHexString() });
      // An exception during the request or parsing is swallowed, and the method then returns null,
      // the same as when no order matches.
      try
      {
        var result = HttpHelper.GetHttpResponseMessage_and_ObjectJAH(HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, "search/order",
          SearchHelper.Join(new List<string> { filter1, associations, includes }), out HttpRequestMessage request1), request1, out List<Bestellung> orders, out var _, out var _);
        if(result == HttpHelper.ResultCode.Content && orders?.Count > 0)
        {
          var ord = orders.First();
          var xx = ord.Bestellpositionen;
          var zz1 = ord.StandardRechnungsAdresse;
          var zz2 = ord.StandardLieferadresse;
          return ord;
        }
      }
      catch(Exception x)
      {
        var xxx = x.Message;
      }
      return null;
    }
  }
}
