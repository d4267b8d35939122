/*
 * Keeps a cache of Shopware languages, each with its locale attached. The static constructor sets
 * the cache settings, builds the request fragments once and points the base loader at ladenEx.
 * Single loads through Laden and the reloads of the base class both end in ladenEx, which searches
 * by ID and then stores or drops the cache entry. AlleEx uses the same fragments to fetch every
 * language and refill the cache, while Alle goes through the generic helper without them.
 */
using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;
using System.Collections.Generic;

namespace Shopware_6.Data.Plural
{
    using Interfaces;
    using Shopware_6.Data.Base;

    /// <summary>
    /// Liste der Sprachen in der Shopware Datenbank
    /// </summary>
    public class ShopwareSprachen : Cacher<ShopwareSprache>
    {
        #region Variablen
        /// <summary>
        /// Cache Mode des Datensatzes vorgeben
        /// </summary>
        public static CacheMode CacheMode;
        /// <summary>
        /// Aktualisierung des Cache Datensatz in Sekunden
        /// </summary>
        public static int CacheRefresh;

        private static readonly string associations;

        private static readonly string includes;

        /// <summary>
        /// API-URL statisch
        /// </summary>
        public new const string StaticKeyAlias="languages";
        #endregion

        #region Konstruktor
        static ShopwareSprachen()
        {
            CacheMode = CacheMode.Permanent;

            // The refresh time is one day in seconds (24 × 3600 = 86400). The tuple registered
            // below copies this int, so later assignments to CacheRefresh do not change that
            // entry.
            CacheRefresh = 86400;
            // Asks the search to attach each language's locale record.
            associations = "\"associations\":{\"locale\":{}}";

            // Restricts the response fields. The language list keeps "locale" so the attached
            // locale survives the restriction, and for it only id and code are returned.
            includes=SearchHelper.CreateIncludes(
                ("locale", new List<string>() { "id", "code" }),
                ("language", new List<string>() { "id", "name", "localeId", "locale" })
                );

            // Cache reloads run through ladenEx, so reloaded entries carry the locale.
            LadeItemDlgt = ladenEx;

            DictCacheTO.Add(typeof(ShopwareSprache), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Sind alle Sprachen die in Shopware hinterlegt sind
        /// </summary>
        /// <returns>Singular.ShopwareSprache[]</returns>
        public static ShopwareSprache[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareSprache>.AllObjects(ShopwareSprache.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }
        /// <summary>
        /// Sind alle Sprachen die in Shopware hinterlegt sind
        /// </summary>
        /// <returns>Singular.ShopwareSprache[]</returns>
        public static ShopwareSprache[] AlleEx()
        {
            try
            {
                System.Net.Http.HttpRequestMessage requestMessage;
                
                // Only ResultCode.Content counts as success; any other code skips to the empty
                // result at the end.
                if (HttpHelper
					.GetHttpResponseMessage_and_ObjectJAH<List<ShopwareSprache>>
                    (
                        HttpHelper.CreateHttpRequestMessage(
                            HttpRequest.Post,
                            "search/language",
                            SearchHelper.Join([associations , includes]),
                            out requestMessage
                            ),
                        requestMessage,
						out var result,
						out _,
						out _
						)
                    == HttpHelper.ResultCode.Content)
                {
                    // The clear runs as soon as content arrives, before the count check, so a
                    // response with an empty list still clears DictCacheTS and then returns an
                    // empty array.
                    DictCacheTS.Clear();

                    if (result?.Count > 0)
                    {
                        ShopwareSprache[] RückgabeArray = result.ToArray();

                        AddUpdateCachedItems(RückgabeArray);

                        return RückgabeArray;
                    }
                }
            }
            catch (Exception ex)
            {
				// Errors are swallowed, so callers get an empty array for failures and for "no
				// languages" alike.
				_=ex.Message;
			}

			return [];
        }
        #endregion

        #region Implementierung abstrakte Methode
        private static ShopwareSprache dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareSprache>(ID);
        }

        /// <summary>
        /// Lädt Language auf Basis der ID
        /// </summary>
        public static ShopwareSprache Laden(Guid? ID,bool Caching=true)
        {
            // ID may be null here and is passed through to the base lookup. A missing or expired
            // entry is reloaded through ladenEx.
            return GetCachedValue_or_Reload(ID, CacheRefresh);
        }

        private static ShopwareSprache ladenEx(Guid ID, bool Caching = true)
        {
            // Builds an ID filter that holds only the requested GUID, in hex form.
            string filter=JsonSimpleFilter.CreateIDsFilterString([GuidHelper.ToHexString(ID)]);

            try
            {
                System.Net.Http.HttpRequestMessage requestMessage;

                if(HttpHelper
                    .GetHttpResponseMessage_and_ObjectJAH<List<ShopwareSprache>>
                    (
                        HttpHelper.CreateHttpRequestMessage(
                            HttpRequest.Post,
                            "search/language",
                            SearchHelper.Join([filter, associations , includes]),
                            out requestMessage
                            ),
                        requestMessage,
						out var result,
						out _,
						out _
						)

                    == HttpHelper.ResultCode.Content)
                {
					// Only the first match is used, since the filter targets one ID.
					if (result?.Count > 0)
                    {
                        var returnValue = result[0];

                        if (Caching)
                        {
                            AddUpdateCachedItem(returnValue);
                        }

                        return returnValue;
                    }
                }

                // Reached when the search returns no content or an empty list; with Caching the
                // entry for ID is removed so a deleted language is not served from cache.
                if(Caching)
                {
                    RemoveCachedItem(ref ID);
                }
            }
            catch(Exception ex)
			{
				_=ex.Message;
			}

			// After an exception the cache is left as it was and null is returned.
			return null;
        }
        #endregion
    }
}
