namespace Shopware_6.Data.Singular
{
    using System;
    using Base;
    using Interfaces;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Shopware_6.Base;
    using Shopware_6.Data.Plural;
    using Shopware_6.Json;

    /// <summary>
    /// Storefront-Api customer-address.
    /// </summary>
    public class Kundenadresse : Timestamps_CU, IObjectLoaderSupport
    {
        /// <summary>
        /// **className: Kundenadresse** - *const string className* - "Kundenadresse".
        /// </summary>
        [JsonIgnore]
        public const string className = "Kundenadresse";

        /// <summary>
        /// **ApiAlias: customer-address** - *const string StaticApiAlias* - "customer-address".
        /// </summary>
        public const string StaticApiAlias = "customer-address";

        /// <summary>
        /// Kontotyp für private Konten.
        /// </summary>
        private const string _private = "private";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("active")]
        public bool Aktiv = true;

        /// <summary>
        /// Feld 'salutationId'.
        /// </summary>
        [JsonProperty("salutationId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid AnredeId;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("accountType")]
        private string accountType = "private";

        /// <summary>
        /// Field.
        /// Feld: 'countryStateId' - Id 'countryState' - callcenter_international -> Bundesland.
        /// </summary>
        [JsonProperty("countryStateId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid? BundeslandId;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("customerId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid KundeId;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("countryId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid LandId;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("guest")]
        public bool Gast;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("lastName")]
        public string Nachname = "";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("zipcode")]
        public string PLZ = "";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("city")]
        public string Stadt = "";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("street")]
        public string Strasse = "";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("firstName")]
        public string Vorname = "";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("department")]
        public string? Abteilung;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("additionalAddressLine1")]
        public string? Adresszusatz1;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("additionalAddressLine2")]
        public string? Adresszusatz2;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("company")]
        public string? Firma;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("phoneNumber")]
        public string? Telefon;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("title")]
        public string? Titel;

        /// <summary>
        /// Field.
        /// Umsatzsteuer_IDs. Die private Variable wird von einem JObject mit LinkNext belegt.
        /// </summary>
        [JsonProperty("vatIds")]
        private string? VAT_IDs;

        /// <summary>
        /// Return
        /// Feld: 'countryStateId' - Id 'countryState' - callcenter_international -> Bundesland.
        /// </summary>
        public Bundesland? Bundesland => this.BundeslandId == null ? null : Shopware_6.Data.Singular.Bundesland.Laden(this.BundeslandId);

        /// <summary>
        /// Gibt das Land zurück.
        /// </summary>
        public Land? Land => Shopware_6.Data.Singular.Land.Laden(this.LandId);

        /// <summary>
        /// Feld 'salutationId'.
        /// </summary>
        [JsonIgnore]
        public Anrede? Anrede { get { return Shopware_6.Data.Singular.Anrede.Laden(AnredeId); } }

        /// <summary>
        /// Addresses are never cached; every lookup goes through the loaders again.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        /// <summary>
        /// Liefert true, wenn es sich um ein gewerbliches Konto handelt.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool Gewerblich => this.accountType != _private;

        /// <summary>
        /// Alias des Apis für den das Objekt stammt.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// Liefert die Abrufphrase.
        /// </summary>
        public string UrlTerm => StaticApiAlias;

        /// <inheritdoc/>
        public override bool Speichern()
        {
            // Addresses are read-only here; all save paths report failure without contacting the
            // server.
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
    }
}
