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
  /// Class ShopwareBundesland.
  /// </summary>
  public class ShopwareBundesland: Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Attribute / Felder


        /// <summary>
        /// Class Name for internal/simple Uses. (Reflection, etc.)
        /// </summary>
        [JsonIgnore]
        public const string className = "ShopwareBundesland";

        /// <summary>
        /// Country ID
        /// </summary>
        [JsonProperty("countryId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid LandId;

        /// <summary>
        /// is the State active...
        /// </summary>
        [JsonProperty("active")]
        public bool? Aktiv;

        /// <summary>
        /// name of the State.
        /// </summary>
        [JsonProperty("name")]
        public string Name = "";

        /// <summary>
        /// Name of the State in Short.
        /// </summary>
        [JsonProperty("shortCode")]
        public string? Kurzzeichen;

        /// <summary>
        /// The Clean API Alias.
        /// </summary>
        public const string StaticApiAlias = "country-state";

        /// <summary>
        /// The Key Alias, if different as the Clean API Alias, we must switch it!
        /// e.g.: "country_state" as StaticKeyAlias & "country-state" as StaticApiAlias
        /// </summary>
        public const string StaticKeyAlias = "country_state";

        /// <summary>
        /// The ID/Oid of this Item.
        /// </summary>
        public const string StaticOid = "countryStateId";

        #endregion

        #region Property´s...

        /// <summary>
        /// Self-Cache Mode.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => ShopwareBundesländer.CacheMode;

        /// <summary>
        /// Cache Refresh 
        /// </summary>
        [JsonIgnore]
        public int CacheRefresh => ShopwareBundesländer.CacheRefresh;

        #endregion

        /// <summary>
        /// API-Alias...
        /// </summary>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// URL-Ausdrucj...
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        /// <summary>
        /// Nichts zu speichern...
        /// </summary>
        /// <returns></returns>
        protected override bool Speichern_Modifizieren() => false;

        /// <summary>
        /// Nichts zu speichern...
        /// </summary>
        /// <returns></returns>
        protected override bool Speichern_Neu() => false;

        /// <summary>
        /// Laden.
        /// </summary>
        /// <param name="ID">ID</param>
        /// <returns>Data Set.</returns>
        public static ShopwareBundesland? Laden(Guid? ID) => Cacher<ShopwareBundesland>.GetCachedValue_or_Reload(ID, ShopwareBundesländer.CacheRefresh);



        /// <summary>
        /// Nothing To Delete...
        /// </summary>
        /// <returns></returns>
        public override bool Löschen() => false; // Hier wird nichts gelöscht...

        /// <summary>
        /// Nothing To Save...
        /// </summary>
        /// <returns></returns>
        public override bool Speichern() => false; // Hier kann man nichts Speichern!

        /// <summary>
        /// To String...
        /// </summary>
        /// <returns></returns>
        public override string ToString() => Name;
    }
}
