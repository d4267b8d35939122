/*
 * Represents a salutation record as read from the shop's JSON: salutationKey, displayName and
 * letterName map onto the three string fields, which stay empty strings when a member is absent.
 * Cache mode and refresh time are not stored on the object but forwarded from ShopwareAnreden's
 * static settings. Laden resolves an ID through Cacher<ShopwareAnrede>, either from the cache or
 * by reloading it.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using System;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Eine Anrede des Shops (salutation), z.B. "Herr", "Frau".
    /// </summary>
    public class ShopwareAnrede : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareAnrede);

        public const string StaticApiAlias = "salutation";

        public const string StaticOid = "salutationId";

        [JsonProperty("salutationKey")]
        public string Schlüssel = "";

        [JsonProperty("displayName")]
        public string Bezeichnung = "";

        [JsonProperty("letterName")]
        public string Briefanrede = "";

        /// <summary>
        /// Forwarded on every read, so a change to ShopwareAnreden.CacheRefresh or CacheMode
        /// applies to all salutation objects at once.
        /// </summary>
        [JsonIgnore]
        public int CacheRefresh => ShopwareAnreden.CacheRefresh;

        [JsonIgnore]
        public override CacheMode Cache => ShopwareAnreden.CacheMode;

        [JsonIgnore] public override string ApiAlias => StaticApiAlias;

        [JsonIgnore] public string UrlTerm => StaticApiAlias;

        public override string ToString() => Bezeichnung;

        public static ShopwareAnrede Laden(Guid? ID)
        {
            return Cacher<ShopwareAnrede>.GetCachedValue_or_Reload(ID, ShopwareAnreden.CacheRefresh);
        }
    }
}
