/*
 * Reads number ranges from the admin API through the "search/number-range" endpoint, each search
 * also loading the type and sales channel associations. The static constructor registers a loader
 * delegate and a cache entry with the shared Cacher base. Alle and Laden build the same POST
 * search body by joining a filter, the association string and criteria, then read the response as
 * a list: Alle returns the whole list and Laden returns its first entry.
 */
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
    public class ShopwareNummernkreise
         : Cacher<ShopwareNummernkreis>
    {
        /// <summary>
        /// Static field initializers run before the static constructor, so these two values are the
        /// ones passed into the cache entry it registers.
        /// </summary>
        public static CacheMode CacheMode = CacheMode.None;
        public static int CacheRefresh = -1;

        /// <summary>
        /// Each number-range search also loads the type and sales channel associations.
        /// </summary>
        private static readonly string associations =
            BaseObject.CreateAssociations("type", "numberRangeSalesChannels");

        static ShopwareNummernkreise()
        {
            // The delegate points at dlgt4Laden, which goes through AdminApi_Loader rather than
            // the Laden search further down.
            LadeItemDlgt = dlgt4Laden;
            // Registers the cache entry under typeof(ShopwareNummernkreis).
            DictCacheTO.Add(typeof(ShopwareNummernkreis), new(CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Fetches all number ranges directly, bypassing the cache. Failures and empty results give
        /// an empty array.
        /// </summary>
        public static ShopwareNummernkreis[] Alle()
        {
            // With an empty filter and empty criteria, the search body carries only the
            // associations, so no id restriction applies.
            var filter = "";
            var criterias = "";
            try
            {
                var requestMessage = HttpHelper.CreateHttpRequestMessage(HttpRequest.Post,
                                                                         "search/number-range",
                                                                         SearchHelper.Join(filter, associations, criterias),
                                                                         out var httpRequest);

                // Only the result code and the parsed list are used; the other two out values are
                // discarded.
                var resultCode = HttpHelper.
                                  GetHttpResponseMessage_and_ObjectJAH<List<ShopwareNummernkreis>>(
                                                                         requestMessage,
                                                                         httpRequest,
                                                                         out var shopNummernkreise,
                                                                         out _,
                                                                         out _);
                if (resultCode == HttpHelper.ResultCode.Content)
                {
                    // The null-conditional comparison treats a null list like an empty one: null >
                    // 0 is false, so both fall through to the empty array.
                    if (shopNummernkreise?.Count > 0)
                    {
                        return shopNummernkreise.ToArray();
                    }
                }
            }
            catch (Exception excp)
            {
                var message = excp.Message;
            }
            return [];
        }

        private static ShopwareNummernkreis? dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareNummernkreis>(ID: ID);
        }

        /// <summary>
        /// Searches by a single id filter and returns the first match, or null when nothing is
        /// found, on any error, or on a non-Content result. The Caching parameter is not read.
        /// </summary>
        public static ShopwareNummernkreis? Laden(Guid ID, bool Caching = true)
        {
            // The id goes into the filter in the hex form from GuidHelper.ToHexString, the same
            // form used for category paths.
            var filter = JsonSimpleFilter.CreateIDsFilterString(GuidHelper.ToHexString(ID));
            var criterias = "";

            try
            {
                var requestMessage = HttpHelper.CreateHttpRequestMessage(HttpRequest.Post,
                                                                        "search/number-range",
                                                                        SearchHelper.Join(filter, associations, criterias),
                                                                        out var httpRequest);

                // The call and the response handling match Alle; only the filter differs.
                var resultCode = HttpHelper.GetHttpResponseMessage_and_ObjectJAH<List<ShopwareNummernkreis>>(
                                                                        requestMessage,
                                                                        httpRequest,
                                                                        out var shopNummernkreise,
                                                                        out _,
                                                                        out _);
                if (resultCode == HttpHelper.ResultCode.Content)
                {
                    if (shopNummernkreise?.Count > 0)
                    {
                        // If the filter were to match several entries, only the first is returned
                        // and the rest are ignored.
                        return shopNummernkreise[0];
                    }
                }
            }
            catch (Exception excp)
            {
                var message = excp.Message;
            }
            return null;
        }
    }
}
