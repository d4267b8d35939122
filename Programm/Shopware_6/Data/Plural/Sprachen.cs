/*
 * Caches languages together with their locale. AlleEx and the per-id loader ladenEx both post to
 * the language search route with a locale association and includes that trim language and locale
 * to a few fields. The static constructor installs ladenEx as the item loader, so cache reloads
 * through Laden go through it. Errors are swallowed: AlleEx then returns an empty array and
 * ladenEx returns null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;
using Shopware_6.Data.Singular.Aufgabe;
using Shopware_6.Data.Singular.Kampagne;
using Shopware_6.Data.WhoCan;

namespace Shopware_6.Data.Plural
{
    public class Sprachen : Cacher<Sprache>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = Zeit.Tag;
        /// <summary>
        /// Raw JSON fragment that asks the search to embed each language's locale;
        /// SearchHelper.Join merges it with the includes.
        /// </summary>
        private static readonly string associations = @"""associations"":{""locale"":{}}";
        private static readonly string includes = SearchHelper.CreateIncludes(("locale", new List<string> { "id", "code" })
        , ("language", new List<string> { "id", "name", "localeId", "locale" })
        );
        public const string StaticKeyAlias = "languages";

        static Sprachen()
        {
            LadeItemDlgt = ladenEx;
            DictCacheTO.Add(typeof(Sprache), (CacheMode, CacheRefresh));
        }

        public static Sprache[] Alle()
        {
            var list = HttpHelper2<Sprache>.AllObjects("language");
            return GetAllItems(list);
        }

        public static Sprache[] AlleEx()
        {
            try
            {
                string route = "search/language";
                string content = SearchHelper.Join(new List<string> { associations, includes });
                HttpRequestMessage hrm = HttpHelper.CreateHttpRequestMessage(HttpRequest.Post, route, content, out HttpRequestMessage hrmOut);

                if (HttpHelper.GetHttpResponseMessage_and_ObjectJAH(hrm, hrmOut, out List<Sprache> Sprachen, out string Content, out HttpStatusCode statusCode) == HttpHelper.ResultCode.Content)
                {
                    // The cache is cleared only after a successful content reply and is then
                    // refilled; if the reply holds no languages, the cache stays empty and an
                    // empty array is returned.
                    DictCacheTS.Clear();
                    if (Sprachen?.Count > 0)
                    {
                        Sprache[] allSprachen = Sprachen.ToArray();
                        AddUpdateCachedItems(allSprachen);
                        return allSprachen;
                    }
                }
            }
            catch (Exception e)
            {
                string x = e.Message;
            }

            return Array.Empty<Sprache>();
        }

        private static Sprache dlgt4Laden(Guid ID, bool Caching = true)
        {
            Sprache S = AdminApi_Loader.Load<Sprache>(ID);
            return S;
        }

        public static Sprache Laden(Guid? ID, bool Caching = true)
        {
            // Looks the id up in the cache with CacheRefresh, which reloads through the installed
            // loader ladenEx when needed.
            Sprache O = GetCachedValue_or_Reload(ID, CacheRefresh);
            return O;
        }

        private static Sprache ladenEx(Guid ID, bool Caching = true)
        {
            string filter = JsonSimpleFilter.CreateIDsFilterString(ID.ToHexString());
            try
            {
                HttpRequestMessage hrm = HttpHelper.CreateHttpRequestMessage(HttpRequest.Post, "search/language",
             SearchHelper.Join(new List<string> { filter, associations, includes }), out HttpRequestMessage hrmOut);

                if (HttpHelper.GetHttpResponseMessage_and_ObjectJAH(hrm, hrmOut, out List<Sprache> Sprachen, out string Content, out HttpStatusCode statusCode) == HttpHelper.ResultCode.Content)
                {
                    if (Sprachen?.Count > 0)
                    {
                        Sprache S = Sprachen[0];
                        // Only the first match is used; with Caching set, it is stored or updated
                        // in the cache.
                        if (Caching) { AddUpdateCachedItem(S); }
                        return S;
                    }
                }

                // Reached when the search found no language for the id; with Caching set, the
                // cached entry for that id is dropped. An exception skips this removal.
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
