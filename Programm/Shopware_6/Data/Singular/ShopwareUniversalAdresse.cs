/*
 * Maps an order address from the Shopware API. The related salutation, country and country state
 * are resolved on each access through their Laden methods rather than stored.
 * GetBestellungsAdressen posts a search request to the order-address search endpoint, waits
 * synchronously for the reply and turns it into an array, returning an empty array on any
 * exception, non-success status or empty reply. The type is never cached, Löschen throws
 * NotSupportedException, and the save methods return false. ShopwareRechnungsadresse reuses the
 * type unchanged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    public class ShopwareUniversalAdresse : Timestamps_CU
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareUniversalAdresse);

        public const string StaticApiAlias = "order-address";

        [JsonProperty("company")]
        public string Firma = "";

        [JsonProperty("department")]
        public string? Department;

        [JsonProperty("lastName")]
        public string Nachname = "";

        [JsonProperty("zipcode")]
        public string? PLZ;

        [JsonProperty("phoneNumber")]
        public string? Telefon;

        [JsonProperty("title")]
        public string? Titel;

        [JsonProperty("additionalAddressLine1")]
        public string? ZusatzAdresse1;

        [JsonProperty("additionalAddressLine2")]
        public string? ZusatzAdresse2;

        [JsonProperty("city")]
        public string Stadt = "";

        [JsonProperty("street")]
        public string Strasse = "";

        [JsonProperty("firstName")]
        public string Vorname = "";

        [JsonProperty("salutationId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? AnredeGuid;

        [JsonProperty("countryStateId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? BundeslandId;

        [JsonProperty("customerId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid KundeId;

        [JsonProperty("countryId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid LandId;

        /// <summary>
        /// Not kept in a field: every read calls ShopwareAnrede.Laden again with AnredeGuid, which
        /// may be null.
        /// </summary>
        [JsonIgnore]
        public ShopwareAnrede Anrede => ShopwareAnrede.Laden(AnredeGuid);

        [JsonIgnore]
        public ShopwareLand Land => ShopwareLand.Laden(LandId);

        [JsonIgnore]
        public ShopwareBundesland? Bundesland
        {
            get
            {
                // Without a country state id no lookup is made and null is returned.
                if (BundeslandId.HasValue)
                    return ShopwareBundesland.Laden(BundeslandId.Value);
                else
                    return null;
            }
        }

        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        [JsonIgnore] public override string ApiAlias { get => StaticApiAlias; }

        public override bool Löschen()
        {
            throw new NotSupportedException();
        }

        public override bool Speichern()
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

        public override string ToString()
        {
            // With an empty Id only the braced Id is returned. Otherwise the parts are joined by
            // single spaces and the braced Id is appended. An address without a first name
            // therefore starts with a space that Trim removes, while a null PLZ leaves a double
            // space inside.
            return this.Id == Guid.Empty ? $"{{{this.Id}}}" : $"{Vorname} {Nachname} {Strasse} {PLZ} {Stadt} {{{Id}}}".Trim();
        }

        public static ShopwareUniversalAdresse[] GetBestellungsAdressen(string Filter = "")
        {
            HttpRequestMessage HttpM = null;
            // The filter is wrapped in a one-element list for SearchHelper.Join, so the default
            // empty filter also goes through the join.
            var r = HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, $"search/{StaticApiAlias}", SearchHelper.Join(new List<string> { Filter }), out HttpM, false);
            try
            {
                var w = HttpHelper.GetHttpClientWrapperJson();
                // The code blocks on SendAsync with Wait, and the client wrapper goes back to
                // HttpHelper as soon as the response is in hand.
                using var Antwort = w.HttpClient.SendAsync(r);
                Antwort.Wait();
                var t = Antwort.Result;
                HttpHelper.ReturnHttpClientWrapperJson(w);

                if (!t.IsSuccessStatusCode)
                {
                    // Fehlerinformation der API-Schicht hinzufügen
                    AsyncHelper.DecodeHttpResponseMessage(t);
                    // After the error details are decoded, EnsureSuccessStatusCode throws, and the
                    // catch below turns that into an empty result.
                    t.EnsureSuccessStatusCode();
                }
                if (t.StatusCode != HttpStatusCode.NoContent)
                {
                    var TextRespond = t.Content.ReadAsStringAsync();
                    TextRespond.Wait();
                    var j = TextRespond.Result;
                    var TheRespond = JsonConvert.DeserializeObject<ShopwareUniversalAdresseJAH>(j);
                    // A body that deserializes to null also gives an empty array, just as a 204
                    // reply falls through to the empty array below.
                    return TheRespond is null ? Array.Empty<ShopwareUniversalAdresse>() : TheRespond.Data;
                }
            }
            catch (Exception ex)
            {
                string m = ex.Message;
            }
            return Array.Empty<ShopwareUniversalAdresse>();
        }
    }

    /// <summary>
    /// Billing address variant with no members of its own, so it deserializes and behaves exactly
    /// like ShopwareUniversalAdresse.
    /// </summary>
    public class ShopwareRechnungsadresse : ShopwareUniversalAdresse
    {
    }
}
