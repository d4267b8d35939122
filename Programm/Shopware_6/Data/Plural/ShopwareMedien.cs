/*
 * Searches media records by posting a filter string and a field include list to the "search/media"
 * endpoint, then returns the matches as an array. No caching is involved: Cache is None and
 * CacheRefresh is -1. A non-Content result, a null list or an exception all give an empty array,
 * so callers never get null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Shopware_6.Data.Plural
{
    public class ShopwareMedien
    {
        public static CacheMode Cache = CacheMode.None;
        public static int CacheRefresh = -1;

        /// <summary>
        /// Sucht in den Medien nach einer Kombination aus den Filter(n)
        /// </summary>
        /// <param name="Filter"></param>
        /// <returns></returns>
        public static ShopwareMedium[] GetMedien(string Filter = "")
        {
            // Limits the fields returned for "media" to this list; it goes to SearchHelper.Join
            // together with Filter to form the request body.
            var incl = SearchHelper.CreateIncludes("media",
            [
                "id",
                "metaData",
                "mediaType",
                "mimeType",
                "url",
                "createdAt",
                "updatedAt",
                "uploadedAt",
                "mediaFolderId",
                "path",
                "fileName",
                "fileExtension",
                "fileSize",
            ]);
            try
            {
                // A failure while building or sending the request is caught below and ends in the
                // empty-array return.
                var hreqMessage = HttpHelper.CreateHttpRequestMessage
                                    (HttpRequest.Post,
                                        "search/media",
                                        SearchHelper.Join(Filter, incl),
                                        out var hreq);

                // Only ResultCode.Content counts as success; any other code falls through to the
                // final empty return.
                if (HttpHelper.GetHttpResponseMessage_and_ObjectJAH<List<ShopwareMedium>>(hreqMessage, hreq, out var medien, out _, out _)
                    == HttpHelper.ResultCode.Content)
                {
                    // A null deserialized list also becomes an empty array.
                    return medien?.ToArray() ?? [];
                }
            }
            catch (Exception excp)
            {
                var message = excp.Message;
            }
            return [];
        }

    }
}
