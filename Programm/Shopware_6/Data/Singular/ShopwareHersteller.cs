using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
  /// <summary>
  /// Class Shopware Hersteller für Artikel.
  /// </summary>
  public class ShopwareHersteller : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        /// <summary>
        /// Class Name for internal/simple Uses. (Reflection, etc.)
        /// </summary>
        [JsonIgnore]
        public const string className = "ShopwareHersteller";

        /// <summary>
        /// Primary Key for external usage.
        /// </summary>
        [JsonProperty("productManufacturerId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? HerstellerId;
        /// <summary>
        /// Spracher ID der Shopware Instanz
        /// </summary>
        [JsonProperty("languageId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? SpracheId;

        /// <summary>
        /// Hersteller Name.
        /// </summary>
        [JsonProperty("name")]
        public string? Name;

        /// <summary>
        /// The Clean API Alias.
        /// </summary>
        public const string StaticApiAlias = "product-manufacturer";

        /// <summary>
        /// The Key Alias, if different as the Clean API Alias, we must switch it!
        /// e.g.: "country_state" as StaticKeyAlias & "country-state" as StaticApiAlias
        /// </summary>
        public const string StaticKeyAlias = "product_manufacturer";

        /// <summary>
        /// The ID/Oid of this Item.
        /// </summary>
        public const string StaticOid = "productManufacturerId";

        /// <summary>
        /// Cache-Neu-Ladezeit in Minuten.
        /// </summary>
        [JsonIgnore]
        public int CacheRefresh => ShopwareHersteller_Plrl.CacheRefresh;

        /// <summary>
        /// Hersteller Cache Mode.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => ShopwareHersteller_Plrl.CacheMode;

        /// <summary>
        /// Hersteller API-Alias.
        /// </summary>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias; // "product-manufacturer";

        /// <summary>
        /// This Obj. Thingy has no "url" term.
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        /// <summary>
        /// Delete is not available.
        /// </summary>
        /// <returns>Always False.</returns>
        public override bool Löschen() => false;

        /// <summary>
        /// Create and optional Save a new Manufacturer-/Vendor-Object.
        /// </summary>
        /// <param name="Name">Vendor-Name.</param>
        /// <param name="AutoSave">Autosave an create the Object to the Shop.</param>
        /// <returns></returns>
        public static ShopwareHersteller? Neu(string Name, bool AutoSave = true)
        {
            // The language comes from HttpHelper.SwLanguageIdx, which the translation created in
            // Speichern_Neu also uses. HerstellerId stays unset until the first save.
            ShopwareHersteller pm = new ShopwareHersteller()
            {
                Name = Name,
                SpracheId = Guid.Parse(HttpHelper.SwLanguageIdx)
            };

            // If, AutoSave...
            if (AutoSave)
                if (!pm.Speichern())
                    return null;

            // If, here...
            return pm;
        }

        /// <summary>
        /// Save repackt Data.
        /// </summary>
        /// <returns>Success.</returns>
        public override bool Speichern()
        {
            // Calls the base logic, which is expected to dispatch to Speichern_Neu or
            // Speichern_Modifizieren. The override only makes that route explicit here.
            return base.Speichern();
        }

        /// <summary>
        /// Replica Modifizieren for Product Manufacturer...
        /// </summary>
        /// <returns>Ja/Nein</returns>
        protected override bool Speichern_Modifizieren()
        {
            // The whole object is serialized as the body, so every field that is set, including
            // Name and SpracheId, is sent to the product-manufacturer endpoint.
            var ret = HttpHelper.Speichern_Modifizieren<ShopwareHersteller>(Id, HttpHelper.Object2Json(this), StaticApiAlias, out ShopwareHersteller? swob, out _, out _);

            // Return the "Status quo"...
            if (ret != HttpHelper.ResultCode.Error && swob != null)
            {
                // Take over the server values first, so local fields match what was stored.
                this.UpdateFields(swob);
                // Timestamps are copied separately from the other fields.
                this.UpdateTimestamps(swob);

                // Success also needs the returned Id to match this one. A response for a different
                // record counts as a failure even though the fields were already copied.
                return this.Id == swob.Id;
            }

            // If, we get here...
            return false;
        }

        /// <summary>
        /// Replica Neu Speichern for Product Manufacturer...
        /// </summary>
        /// <returns>Ja/Nein</returns>
        protected override bool Speichern_Neu()
        {
            // Store Manufacturer...
            var ret1 = HttpHelper.Speichern_Neu(StaticApiAlias, this, out ShopwareHersteller? swob);

            // When the first create fails, no translation is attempted and the object keeps its
            // unsaved state.
            if (!ret1 || swob == null)
                return false;

            // Übernehme Werte...
            this.UpdateFields(swob);
            // After this, Id holds the new server id. The translation below depends on it.
            this.UpdateTimestamps(swob);

            // Übernehme ID für weiteres Handling...
            this.HerstellerId = this.Id;

            // Create Translation
            ShopwareHersteller swh = new ShopwareHersteller()
            {
                HerstellerId = this.Id,
                SpracheId = this.SpracheId,
                Name = this.Name
            };

            // The translation is a separate request. If it fails, the manufacturer already exists
            // on the server, yet false is returned. A retry through Speichern could then take the
            // modify path instead of creating it again.
            return HttpHelper.Speichern_Neu("product-manufacturer-translation", swh, out ShopwareHersteller? lswh) && lswh != null;
        }

        /// <summary>
        /// Name, or an Empty String if Name == null.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Never returns null, so the object can be used directly as display text even when
            // Name was not loaded.
            return Name ?? "";
        }

        /// <summary>
        /// Load via Cache...
        /// </summary>
        /// <param name="ID">ID</param>
        /// <returns>Value or Null.</returns>
        public static ShopwareHersteller? Laden(Guid? ID) => Cacher<ShopwareHersteller>.GetCachedValue_or_Reload(ID, ShopwareHersteller_Plrl.CacheRefresh);
    }
}
