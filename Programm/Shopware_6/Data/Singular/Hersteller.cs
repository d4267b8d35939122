/*
 * Reads manufacturer translations, meaning a manufacturer name in one language, from the
 * product-manufacturer-translation endpoint. Objects come from Laden through the shared Cacher,
 * using the refresh setting of Hersteller_Plrl. Save and delete return false, so these records are
 * only read.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Singular;
using Shopware_6.Json;
using System;

using Shopware_API_Base;
using Shopware_6.Settings;
using Shopware_6.Data.Plural;
using Shopware_6.Data.Shopware.ExtensionMethods;

namespace Shopware_6.Data.Singular
{
    public class Hersteller : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = "Hersteller";
        /// <summary>
        /// Declares its own nullable Id, mapped to product_manufacturer_id. It hides the inherited
        /// Id, so code reading through a base-class reference sees the base member instead.
        /// </summary>
        [JsonProperty("product_manufacturer_id"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? Id;
        [JsonProperty("languageId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? SpracheId;
        [JsonProperty("name")]
        public string Name;
        [JsonIgnore]
        public int CacheRefresh => Hersteller_Plrl.CacheRefresh;
        [JsonIgnore]
        public override CacheMode Cache => Hersteller_Plrl.CacheMode;
        /// <summary>
        /// <see cref="StaticApiAlias"/>
        /// </summary>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        /// <summary>
        /// <see cref="StaticApiAlias"/>
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        public const string StaticApiAlias = "product-manufacturer-translation";
        public const string StaticKeyAlias = "product_manufacturer_translation";
        public const string StaticOid = "productManufacturerTranslationId";

        public override bool Löschen() => false;
        public override bool Speichern() => false;
        protected override bool Speichern_Modifizieren() { return false; }
        protected override bool Speichern_Neu() { return false; }
        /// <summary>
        /// Falls back to an empty string when Name is null.
        /// </summary>
        public override string ToString() => Name ?? "";
        public static Hersteller Laden(Guid? ID) => Cacher<Hersteller>.GetCachedValue_or_Reload(ID, Hersteller_Plrl.CacheRefresh);
    }
}
