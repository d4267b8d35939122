namespace Shopware_6.Data.Singular
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Shopware_6.Base;
    using Shopware_6.Data.Base;
    using Shopware_6.Data.Interfaces;

    /// <summary>
    /// Die letzten Lieferdaten (mit ID).
    /// </summary>
    public class Lieferdaten : Timestamps_CU, IObjectLoaderSupport
    {
        /// <summary>
        /// **className: Lieferdaten** - *const string className* - "Lieferdaten".
        /// </summary>
        [JsonIgnore]
        public const string className = "Lieferdaten";

        /// <summary>
        /// **ApiAlias: order-delivery** - *const string StaticApiAlias* - "order-delivery".
        /// </summary>
        public const string StaticApiAlias = "order-delivery";

        /// <summary>
        /// **className: order_delivery - default FROM** - *const string StaticKeyAlias* - "order_delivery".
        /// </summary>
        public const string StaticKeyAlias = "order_delivery";        

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("orderId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid BestellungId;

        /// <summary>
        /// Field.
        /// Feld: 'shippingOrderAddressId' - Lieferadresse.
        /// </summary>
        [JsonProperty("shippingOrderAddressId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid LieferadresseId;

        /// <summary>
        /// Field.
        /// Feld: 'shippingMethodId' - Versandart.
        /// </summary>
        [JsonProperty("shippingMethodId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid VersandartId;

        /// <summary>
        /// Field.
        /// Feld: 'shippingDateEarliest' - soweit eine Lieferzeit definiert ist, wird das gekennzeichnet.
        /// </summary>
        [JsonProperty("shippingDateEarliest")]
        public DateTime VersandFrühestens;

        /// <summary>
        /// Field.
        /// Feld: 'shippingDateLatest' - soweit eine Lieferzeit definiert ist, wird das gekennzeichnet.
        /// </summary>
        [JsonProperty("shippingDateLatest")]
        public DateTime VersandSpätestens;

        /// <summary>
        /// Die Versandart.
        /// </summary>
        private Versandart? versandart;

        /// <summary>
        /// Gibt eine Versandart zurück.
        /// Lädt die Versandart, falls nicht im Objekt gelistet.
        /// </summary>
        [JsonIgnore]
        public Versandart? Versandart => this.versandart ?? (this.versandart = Shopware_6.Data.Singular.Versandart.Laden(this.VersandartId));

        /// <summary>
        /// Delivery data is never cached; each call fetches fresh data.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        /// <summary>
        /// Alias des Apis für den das Objekt stammt.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// Liefert die Abrufphrase.
        /// </summary>
        public string UrlTerm => "search/order-delivery";

        /// <inheritdoc/>
        public override bool Speichern()
        {
            // Delivery data is read-only here; every save path returns false.
            return false;
        }

        /// <inheritdoc/>
        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        /// <inheritdoc/>
        protected override bool Speichern_Neu()
        {
            return false;
        }

        /// <summary>
        /// Liefert die aktuelle Lieferadresse.
        /// </summary>
        /// <param name="Filter">Optionaler Filter spezieller Felder.</param>
        /// <returns>Liefert immer eine Objekt.</returns>
        public static Lieferdaten? GetLieferadresse(string Filter = "")
        {
            // Anfrage stellen.

            string alias = "search/order-delivery";
            // The single filter is passed through SearchHelper.Join into the query of the search
            // request.
            string filterc = SearchHelper.Join(new List<string>() { Filter });
            HttpRequestMessage requestMessage = HttpHelper.CreateHttpRequestMessage(HttpRequest.Get, alias, filterc, out Uri _);

            try
            {
                // The wrapper is borrowed from a pool and handed back right after the response
                // arrives, before the body is read.
                HttpClientWrapper wrapper = HttpHelper.GetHttpClientWrapperJson();

                using (Task<HttpResponseMessage> task = wrapper.HttpClient.SendAsync(requestMessage))
                {
                    // Blocks on the async call; the request runs synchronously on the calling
                    // thread.
                    task.Wait();
                    HttpResponseMessage response = task.Result;

                    // If SendAsync throws, execution jumps to the catch and this return never
                    // runs.
                    HttpHelper.ReturnHttpClientWrapperJson(wrapper);

                    if (!response.IsSuccessStatusCode)
                    {
                        AsyncHelper.DecodeHttpResponseMessage(response);
                        // Throws HttpRequestException after decoding the error; the catch below
                        // turns it into a null result.
                        response.EnsureSuccessStatusCode();
                    }

                    // is there data?
                    if (response.StatusCode != System.Net.HttpStatusCode.NoContent)
                    {
                        // read the retreived json
                        Task<string> resultTask = response.Content.ReadAsStringAsync();
                        // NoContent skips reading and falls through to return null.
                        resultTask.Wait();

                        LieferAdresseJAH? paket = JsonConvert.DeserializeObject<LieferAdresseJAH>(resultTask.Result);

                        // Only the first delivery of the page is returned; an empty result or a
                        // failed parse gives null.
                        return paket?.Count > 0 ? paket.Data[0] : null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including HTTP errors, is swallowed and the method returns null.
                string ss = ex.Message;
            }

            return null;
        }
    }
}
