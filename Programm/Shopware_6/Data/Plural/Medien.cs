/*
 * Searches media records with no caching. It sends a caller-supplied filter plus an include list
 * of media fields, and it returns an empty array rather than null on every failure path.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable IDE0051 // Private-Member nicht verwendet

namespace Shopware_6.Data.Plural
{
  public class Medien
  {
    public static CacheMode Cache = CacheMode.None;
    public static int CacheRefresh = -1;

    public static Medium[] GetMedien(string Filter = "")
    {
      // Limits the fields requested for the media entity to these names.
      string include = SearchHelper.CreateIncludes("media", new List<string>()
      { "id", "metaData", "mediaType", "mimeType", "url", "createdAt", "updatedAt", "uploadedAt", "mediaFolderId", "path", "fileName", "fileExtension", "fileSize" });

      try
      {
        var result = HttpHelper.GetHttpResponseMessage_and_ObjectJAH(HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, "search/media",
          SearchHelper.Join(new List<string>() { Filter, include }), out var request), request, out List<Medium> bestells, out var _, out var _);

        // Only Content counts as success. Other results, and exceptions caught below, fall through
        // to the empty array.
        if (result == HttpHelper.ResultCode.Content)
        {
          // A Content result with no parsed list still gives an empty array.
          return bestells?.ToArray() ?? Array.Empty<Medium>();
        }
      }
      catch (Exception x)
      {
        var xxx = x.Message;
      }
      return Array.Empty<Medium>();
    }

  }
}
