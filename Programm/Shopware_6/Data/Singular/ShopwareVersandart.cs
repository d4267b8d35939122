/*
 * Maps a Shopware shipping method, including an optional block of translated values that is turned
 * into a second ShopwareVersandart on demand. Name and TrackingUrl read the raw field first and
 * fall back to the translated object only when that field is null. Unlike the other entities here,
 * Laden does not go through the Cacher but fetches the method directly by id with a GET request,
 * returning null on any failure. The cache mode is fixed to Permanent, while the refresh interval
 * comes from ShopwareVersandarten.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// <seealso cref="https://shopware.stoplight.io/docs/admin-api/c0f0f70422ff7-list-available-shipping-methods"/><br/>
    /// <seealso cref="https://docs.shopware.com/en/shopware-6-en/settings/sales-channel/registration?category=shopware-6-en/settings"/>
    /// </summary>
    public class ShopwareVersandart : Timestamps_CU, ICacher, IObjectLoaderSupport
    {
        public const string StaticApiAlias = "shipping-method";

        public const string StaticKeyAlias = "shipping_method";

        public const string StaticOid = "shippingMethodId";

        /// <summary>
        /// Starts as an empty string, so the translated fallback in Name only applies when the JSON
        /// carries an explicit null.
        /// </summary>
        [JsonProperty("name")]
        private string name = "";

        [JsonProperty("active")]
        public bool Aktiv;

        [JsonProperty("availabilityRuleId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? AvailabilityRuleId;

        [JsonProperty("deliveryTimeId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid DeliveryTimeId;

        [JsonProperty("mediaId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? MediaId;

        [JsonProperty("position")]
        public int Position;

        [JsonProperty("taxId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? TaxId;

        [JsonProperty("taxType")]
        public string TaxType;

        [JsonProperty("technicalName")]
        public string TechnischerName;

        /// <summary>
        /// Has no initializer, so it is null whenever the JSON omits it, and TrackingUrl then falls
        /// back to the translated value.
        /// </summary>
        [JsonProperty("trackingUrl")]
        private string trackingUrl;

        [JsonProperty("translated")]
        private JObject translated;

        [JsonIgnore]
        private ShopwareVersandart translatedVersandart;

        [JsonIgnore]
        public override CacheMode Cache
            => CacheMode.Permanent;

        public ShopwareVersandart Translated
        {
            get
            {
                // The conversion runs once and its result is kept. If it throws, null is returned
                // without storing anything, so the next access tries again.
                if (translatedVersandart is null && this.translated != null)
                {
                    try
                    {
                        translatedVersandart = translated.ToObject(typeof(ShopwareVersandart)) as ShopwareVersandart;
                    }
                    catch
                    {
                        return null;
                    }
                }
                return translatedVersandart;
            }
        }

        [JsonIgnore]
        public int CacheRefresh => ShopwareVersandarten.CacheRefresh;

        [JsonIgnore] public override string ApiAlias { get => StaticApiAlias; }

        [JsonIgnore]
        public string Name
        {
            get
            {
                return name ?? Translated?.Name;
            }
            set
            {
                this.name = value;
            }
        }

        [JsonIgnore]
        public string TrackingUrl
        {
            get
            {
                return trackingUrl ?? Translated?.TrackingUrl;
            }
            set
            {
                this.trackingUrl = value;
            }
        }

        [JsonIgnore]
        public string UrlTerm { get => StaticApiAlias; }

        public override bool Löschen()
        {
            return false;
        }

        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        protected override bool Speichern_Neu()
        {
            return false;
        }

        /// <summary>
        /// <seealso cref="https://shopware.stoplight.io/docs/admin-api/c0f0f70422ff7-list-available-shipping-methods"/><br/>
        /// <seealso cref="https://docs.shopware.com/en/shopware-6-en/settings/sales-channel/registration?category=shopware-6-en/settings"/>
        /// </summary>
        public static ShopwareVersandart? Laden(Guid ID)
        {
            HttpRequestMessage HttpM = null;
            try
            {
                // The path is the API alias followed by the id in the form ToHexString produces.
                var r = HttpHelper.CreateHttpRequestMessage(HttpRequest.GET, $"{StaticApiAlias}/{ID.ToHexString()}", "", out HttpM, true);
                var w = HttpHelper.GetHttpClientWrapperJson();
                using (var Antwort = w.HttpClient.SendAsync(r))
                {
                    Antwort.Wait();
                    HttpResponseMessage t = Antwort.Result;
                    // The client wrapper is handed back to HttpHelper right after the response
                    // arrives, before its status is checked.
                    HttpHelper.ReturnHttpClientWrapperJson(w);

                    // A non-success status throws here and ends in the catch below, so the caller
                    // sees null instead of an exception.
                    t.EnsureSuccessStatusCode();
                    if (t.StatusCode != HttpStatusCode.NoContent)
                    {
                        var TextRespond = t.Content.ReadAsStringAsync();
                        TextRespond.Wait();
                        var s = TextRespond.Result;
                        // The reply wraps a single object, and its Data member is returned, or
                        // null when the body deserializes to nothing.
                        var o = JsonConvert.DeserializeObject<ObjectJAH<ShopwareVersandart>>(s);
                        return o?.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                string m = ex.Message;
            }
            return null;
        }

        public override string ToString()
        {
            // Name can still be null when both the raw and the translated name are missing, hence
            // the empty-string fallback.
            return Name ?? "";
        }
    }
}
