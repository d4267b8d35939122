/*
 * Models one product's visibility in one sales channel, exchanged as JSON with both ids in
 * compressed GUID form and a raw numeric visibility. Loading goes through the shared Cacher, using
 * the refresh interval and cache mode of the ProduktSichtbarkeiten collection class, and every
 * NotifyChanged call puts this instance back into that cache. Saving goes through HttpHelper: as a
 * new record or as a change to an existing one. When the server returns a record, its fields and
 * timestamps are copied onto this instance. Deletion is addressed by Id and the same API alias.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    public class ProduktSichtbarkeit : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ProduktSichtbarkeit);

        [JsonProperty("productId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid ProduktID;

        [JsonProperty("salesChannelId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid VerkaufskanalID;

        /// <summary>
        /// Kept as the server's raw number; Sichtbarkeit below is the typed reading of it.
        /// </summary>
        [JsonProperty("visibility")]
        public UInt64 Visibility;

        #region Felder
        /// <summary>
        /// Only the exact values 10, 20 and 30 map to named flags. Any other value falls to
        /// Unknown, for example 0 or 25, since no ranges are matched.
        /// </summary>
        [JsonIgnore]
        public SichtbarkeitsFlags Sichtbarkeit => (Visibility) switch
        {
            10 => SichtbarkeitsFlags.Hide_in_listings_and_search,
            20 => SichtbarkeitsFlags.Hide_in_listings,
            30 => SichtbarkeitsFlags.Visible,
            _ => SichtbarkeitsFlags.Unknown
        };
        #endregion
        public enum SichtbarkeitsFlags : int
        {
            Unknown = 0,
            Hide_in_listings_and_search = 10,
            Hide_in_listings = 20,
            Visible = 30
        }
        /// <summary>
        /// Has the same number as SichtbarkeitsFlags.Visible, but typed as long so it can be
        /// compared with raw numeric values.
        /// </summary>
        public const long Sichtbar = (long)30;
        public override CacheMode Cache => ProduktSichtbarkeiten.CacheMode;

        [JsonIgnore]
        public int CacheRefresh => ProduktSichtbarkeiten.CacheRefresh;

        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        #region CacheMethoden
        /// <summary>
        /// MemberName is ignored, so whichever member changed, the whole instance is added or
        /// updated in the cache.
        /// </summary>
        protected override void NotifyChanged([CallerMemberName] string MemberName = "")
        {
            Cacher<ProduktSichtbarkeit>.AddUpdateCachedItem(this);
        }
        #endregion
        #region Speichern
        protected override bool Speichern_Modifizieren()
        {
            // The status code and error text come back as out values but are not evaluated here;
            // only the result code and the returned object decide the outcome.
            var Httpresult = HttpHelper.Speichern_Modifizieren(Id, SwSerializer(true), StaticApiAlias, out ProduktSichtbarkeit Ergebnis, out HttpStatusCode status, out string Fehler);
            if (Httpresult != HttpHelper.ResultCode.Error && Ergebnis != null)
            {
                UpdateFields(Ergebnis);
                UpdateTimestamps(Ergebnis);
                // Only after copying the response, the result is true when the returned record's
                // Id equals this instance's Id.
                return Id == Ergebnis.Id;
            }
            else
            {
                return false;
            }
        }

        protected override bool Speichern_Neu()
        {
            var Ergebnis = HttpHelper.Speichern_Neu(StaticApiAlias, this, out ProduktSichtbarkeit Rückgabe);
            if (Ergebnis && Rückgabe != null)
            {
                UpdateFields(Rückgabe);
                UpdateTimestamps(Rückgabe);
            }
            // HttpHelper's result is returned even when no record came back, in which case the
            // local fields and timestamps stay as they were.
            return Ergebnis;
        }
        #endregion
        #region Laden
        public static ProduktSichtbarkeit Laden(Guid? ID)
        {
            return Cacher<ProduktSichtbarkeit>.GetCachedValue_or_Reload(ID, ProduktSichtbarkeiten.CacheRefresh);
        }
        #endregion
        public override bool Löschen()
        {
            // The server's JSON reply is discarded; only the boolean result reaches the caller.
            return Löschen(Id, StaticApiAlias, out JObject _);
        }

        public const string StaticApiAlias = "product-visibility";
        public const string StaticOid = "productVisibilityId";
    }
}
