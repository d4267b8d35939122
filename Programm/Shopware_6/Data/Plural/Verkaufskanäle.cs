/*
 * Caches sales channels with their languages, currencies, shipping methods and payment methods.
 * Laden posts an id filter to the sales-channel search route with those associations and with
 * includes trimmed to ids; the static constructor installs it as the item loader. ErsterAktiver
 * scans the cached channels for an active one and keeps the first it finds. Failures in Laden are
 * swallowed and yield null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;

namespace Shopware_6.Data.Plural
{
    public class Verkaufskanäle : Cacher<Verkaufskanal>
    {
        /// <summary>
        /// Set by ErsterAktiver and never reset here, so later cache changes do not alter it.
        /// </summary>
        private static Verkaufskanal ersterAktiver;

        public static CacheMode CacheMode = CacheMode.Permanent;
        private static readonly string associations = BaseObject.CreateAssociations(new string[] { "languages", "currencies", "shippingMethods", "paymentMethods" });
        public const string className = "Verkaufskanäle";
        private static readonly string includes = SearchHelper.CreateIncludes(("language", new List<string> { "id" })
        , ("currency", new List<string> { "id" })
        , ("shipping_method", new List<string> { "id" })
        , ("payment_method", new List<string> { "id" })
        );
        public static int CacheRefresh = Zeit.Tag;

        static Verkaufskanäle()
        {
            LadeItemDlgt = Laden;
            DictCacheTO.Add(typeof(Verkaufskanal), (CacheMode, CacheRefresh));
        }

        public static Verkaufskanal ErsterAktiver
        {
            get
            {
                if (ersterAktiver == null)
                {
                    // Searches only channels already in the cache; if none is active or the cache
                    // is empty, the getter throws below and scans again on the next call.
                    foreach ((DateTime lastRefresh, Verkaufskanal verkaufskanal) in DictCacheTS.Values)
                    {
                        if (verkaufskanal.Aktiv)
                        {
                            ersterAktiver = verkaufskanal;
                            break;
                        }
                    }
                }

                return ersterAktiver ?? throw new ArgumentNullException(MethodNameHelper.CallerMemberName(className, nameof(ErsterAktiver)));
            }
        }

        public static Verkaufskanal[] Alle()
        {
            var itemList = HttpHelper2<Verkaufskanal>.AllObjects("sales-channel");
            return GetAllItems(itemList);
        }

        private static Verkaufskanal dlgt4Laden(Guid ID, bool Caching = true)
        {
            Verkaufskanal O = AdminApi_Loader.Load<Verkaufskanal>(ID);
            return O;
        }

        public static Verkaufskanal Laden(Guid ID, bool Caching = true)
        {
            string filter = JsonSimpleFilter.CreateIDsFilterString(ID.ToHexString());
            try
            {
                HttpRequestMessage hrm = HttpHelper.CreateHttpRequestMessage(
             HttpRequest.Post,
             "search/sales-channel",
             SearchHelper.Join(new List<string> { filter, associations, includes }),
             out HttpRequestMessage hrmOut);

                // Only the first returned channel is used, and Laden itself does not add it to the
                // cache.
                if (HttpHelper.GetHttpResponseMessage_and_ObjectJAH(hrm, hrmOut, out List<Verkaufskanal> Kanäle, out string Content, out System.Net.HttpStatusCode statusCode, true) == HttpHelper.ResultCode.Content
                && Kanäle?.Count > 0)
                {
                    return Kanäle[0];
                }
                // No channel for the id: with Caching set, the cached entry is removed; an
                // exception skips this step.
                if (Caching) { RemoveCachedItem(ref ID); }
            }
            catch (Exception e)
            {
                string x = e.Message;
            }

            return null;
        }
    }
}
