using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Shopware Lieferdaten
    /// </summary>
    /// <remarks>https://developer.shopware.com/docs/resources/admin-openapi/#tag/order-delivery</remarks>
    public class ShopwareLieferdaten : Timestamps_CU, IObjectLoaderSupport
    {
        #region Felder

        #region JSON Mapping

        /// <summary>Referenz auf diese Adresse</summary>
        [JsonProperty("orderId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid BestellungId;

        /// <summary>Lieferadresse für Artikel erfraqen</summary>
        [JsonProperty("shippingOrderAddressId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid LieferadresseId;

        /// <summary>Wie soll der Artikel versendet werden</summary>
        [JsonProperty("shippingMethodId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid VersandartId;

        /// <summary>Tag für die nächstmögliche Auslieferung</summary>
        [JsonProperty("shippingDateEarliest")]
        public DateTime VersandFrühestens;

        /// <summary>Tag für die letztmögliche Auslieferung</summary>
        [JsonProperty("shippingDateLatest")]
        public DateTime VersandSpätestens;

        #endregion JSON Mapping

        #region Klasseneigene Felder

        /// <summary>
        /// Lazily filled by Versandart; stays fixed even if VersandartId changes later.
        /// </summary>
        private ShopwareVersandart? versandart;

        /// <summary>ClassName</summary>
        /// <value>"ShopwareLieferdaten"</value>
        [JsonIgnore]
        public const string className = "ShopwareLieferdaten";

        /// <summary>API-ALIAS von Shopware für die Sicht</summary>
        /// <value>order-delivery</value>
        public const string StaticApiAlias = "order-delivery";

        /// <summary>Bezeichnung des Datenbank-Tabellen-Feldes, über welches sich das Objekt identifiziert</summary>
        public const string StaticKeyAlias = "order_delivery";

        #endregion Klasseneigene Felder

        #endregion Felder

        #region Eigenschaften

        /// <summary>
        /// A null result is not stored, so a failed load is retried on the next access.
        /// </summary>
        [JsonIgnore]
        public ShopwareVersandart? Versandart => versandart ??= ShopwareVersandart.Laden(VersandartId);

        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        #endregion Eigenschaften

        #region Methoden

        /// <value>order-delivery</value>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// API Sicht
        /// </summary>
        public string UrlTerm => "search/order-delivery";

        #endregion Methoden

        #region Überschreibbare Methoden

        public override bool Löschen() => throw new NotImplementedException();

        public override bool Speichern() => false;

        /// <summary>
        ///   +2.) Bei einem existierenden Objekte für die OID, für alle , nur noch Änderungen an die Webshop-API
        /// </summary>
        protected override bool Speichern_Modifizieren() => false;

        /// <summary>
        ///   +1.) Bei einem neuen Objekte, für alle, Anlegen, komplett an Api Übertragen
        /// </summary>
        protected override bool Speichern_Neu() => false;

        #endregion Überschreibbare Methoden

        #region statische Methoden

        /// <summary>
        /// Liefert die LieferAdresse aus einem Filter, wenn keine Lieferdaten vorhanden sind wird NULL zurückgegeben
        /// </summary>
        /// <param name="Filter"></param>
        public static ShopwareLieferdaten? GetLieferadresse(string Filter = "")
        {
            // The filter is sent as the search body; the default empty filter searches without
            // restriction.
            HttpRequestMessage req =
                HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, "search/order-delivery", SearchHelper.Join(new List<string>() { Filter }), out _);

            try
            {
                HttpClientWrapper hc = HttpHelper.GetHttpClientWrapperJson();
                // The request is sent synchronously by blocking on the task.
                using var t = hc.HttpClient.SendAsync(req);

                t.Wait();
                var x = t.Result;
                // The client goes back to the pool only on this path; an exception in the send
                // skips the return.
                HttpHelper.ReturnHttpClientWrapperJson(hc);

                if (x.IsSuccessStatusCode == false)
                {
                    AsyncHelper.DecodeHttpResponseMessage(x);
                    // Throws for any error status after it is decoded; the catch below turns it
                    // into null.
                    _ = x.EnsureSuccessStatusCode();
                }

                // 204 has no body, so it yields null like an empty result.
                if (x.StatusCode != HttpStatusCode.NoContent)
                {
                    var json = x.Content.ReadAsStringAsync().Result;
                    var res = JsonConvert.DeserializeObject<ShopwareLieferAdresseJAH>(json);

                    // Only the first delivery is returned when the search finds several.
                    return res?.Count > 0 ? res.Data[0] : null;
                }
            }
            catch (Exception f)
            {
                // Every failure, including network and parse errors, is swallowed and reported as
                // null.
                _ = f.Message;
            }

            return null;
        }

        #endregion statische Methoden
    }

    /// <summary>
    /// Wrapper matching the search response shape, with the records under "data".
    /// </summary>
    public class ShopwareLieferAdresseJAH : JArrayHelperBase
    {
        [JsonProperty("data")]
        public ShopwareLieferdaten[] Data { get; set; } = Array.Empty<ShopwareLieferdaten>();
    }
}
