namespace Shopware_6.Data.Singular
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Shopware_6.Base;
    using Shopware_6.Data.Base;
    using Shopware_6.Data.Interfaces;
    using Shopware_6.Data.Plural;

    /// <summary>
    /// Admin-Api customer.
    /// </summary>
    public class Kunde_Sw : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        /// <summary>
        /// **className: Kunde_Sw** - *const string className* - "Kunde_Sw".
        /// </summary>
        [JsonIgnore]
        public const string className = "Kunde_Sw";

        /// <summary>
        /// **ApiAlias: customer** - *const string StaticApiAlias* - "customer".
        /// </summary>
        public const string StaticApiAlias = "customer";

        /// <summary>
        /// **OidAlias: customerId** - *const string StaticOid* - "customerId".
        /// </summary>
        public const string StaticOid = "customerId";

        /// <summary>
        /// **"business"** - *const string StaticGewerblich* - "business".
        /// </summary>
        public const string StaticGewerblich = "business";

        /// <summary>
        /// Feld: 'email' - Das Mailadresse des Kunden um korrekte Nachrichten bei offenen Bestellungen usw. senden zu können.
        /// </summary>
        [JsonProperty("email")]
        public string Email = "";

        /// <summary>
        /// Feld: 'company' - Firmenname soweit das Sachbearbeiter-Konto gewerblich ist.
        /// </summary>
        [JsonProperty("company")]
        public string Firma = "";

        /// <summary>
        /// Feld: 'accountType' - bei 'business' handelt es sich um ein gewerbliches Konto.
        /// </summary>
        [JsonProperty("accountType")]
        public string KontoTyp = "";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("salutationId")]
        [Newtonsoft.Json.JsonConverter(typeof(Shopware_6.Json.CompressedGuidConverter))]
        public Guid? AnredeId;

        /// <summary>
        /// Field.
        /// Feld: 'defaultBillingAddressId'.
        /// </summary>
        [JsonProperty("defaultBillingAddressId")]
        public Guid ReAdrId;

        /// <summary>
        /// Field.
        /// Feld: 'defaultShippingAddressId'.
        /// </summary>
        [JsonProperty("defaultShippingAddressId")]
        public Guid VsAdrId;

        /// <summary>
        /// Feld: 'customerNumber' - optionale Kundennummer.
        /// </summary>
        [JsonProperty("customerNumber")]
        public string Kundennummer = "";

        /// <summary>
        /// Feld 'lastName' - Der Name des Chefs, Kunden, Sachbearbeiters usw.
        /// </summary>
        [JsonProperty("lastName")]
        public string Nachname = "";

        /// <summary>
        /// Feld 'firstName' - Vorname des Kunden.
        /// </summary>
        [JsonProperty("firstName")]
        public string Vorname = "";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("vatIds")]
        public JArray? VAT_IDs;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("birthday")]
        public DateTime? Geburtstag;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("active")]
        public bool Aktiv = false;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("guest")]
        public bool Gast;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("title")]
        public string? Titel;

        /// <summary>
        /// Feld 'salutationId' - Liefert die Anrede Instanz.
        /// </summary>
        [JsonIgnore]
        public Anrede? Anrede
        {
            // Only a cache lookup with false passed; when AnredeId is null no lookup is made.
            get { return this.AnredeId.HasValue ? Cacher<Anrede>.GetCachedValue(this.AnredeId.Value, false) : null; }
        }

        /// <summary>
        /// Feld 'defaultBillingAddressId' - Liefert die Rechnungsadresse des Kunden .
        /// </summary>
        [JsonIgnore]
        public Kundenadresse? RechnungsAdresse
        {
            // Loads on every access with no local copy, so each read can cost a request.
            get { return AdminApi_Loader.Load<Kundenadresse>(this.ReAdrId); }
        }

        /// <summary>
        /// Feld 'defaultShippingAddressId' - Liefert die Versandadresse des Kunden.
        /// </summary>
        [JsonIgnore]
        public Kundenadresse? VersandAdresse
        {
            get { return AdminApi_Loader.Load<Kundenadresse>(this.VsAdrId); }
        }

        /// <summary>
        /// Caching follows the Kunden collection's setting rather than a fixed mode.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => Kunden.CacheMode;

        /// <summary>
        /// Liefert true, wenn es sich um ein gewerbliches Konto handelt.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool Gewerblich => this.KontoTyp == StaticGewerblich;

        /// <summary>
        /// Liefert die Dauer im Cache.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int CacheRefresh => Kunden.CacheRefresh;

        /// <inheritdoc/>
        [Newtonsoft.Json.JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// Liefert den kombinierten Namen.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Name => (this.Vorname + " " + this.Nachname).Trim();

        /// <summary>
        /// Liefert die Abrufphrase.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        /// <summary>
        /// Gibt den kompletten Kundennamen linksbündig inkl. Anrede und Titel zurück.
        /// </summary>
        [JsonIgnore]
        public string Vollname => $"{this.Anrede} {this.Titel} {this.Name}".Trim();

        /// <summary>
        /// Löscht den Datensatz.
        /// </summary>
        /// <returns>Returns true at success.</returns>
        public override bool Löschen()
        {
            // Shopware unterstützt keinen Download-Löschbefehl.
            return false;
        }

        /// <inheritdoc/>
        public override bool Speichern()
        {
            // Customers are read-only in this layer; every save path returns false.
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

        /// <inheritdoc/>
        public override string ToString()
        {
            // Vollname trims only the ends, so a missing Anrede or Titel leaves a double space
            // inside, e.g. "Herr  Max Muster".
            return this.Vollname;
        }

        /// <summary>
        /// Lädt den Kunden.
        /// </summary>
        public static Kunde_Sw? Laden(Guid? ID, bool Force = false)
        {
            // Force passes -1 as refresh age so the cached value is reloaded instead of reused.
            return Shopware_6.Data.Base.Cacher<Kunde_Sw>.GetCachedValue_or_Reload(ID, Force ? -1 : Kunden.CacheRefresh);
        }
    }
}
