/*
 * Represents a product record reduced to number, name, parent, stock and active flag. Stock and
 * active are nullable, so an absent JSON member stays null rather than becoming 0 or false.
 * Caching is switched off for this type (mode None, refresh 0), and Laden goes directly to
 * AdminApi_Loader instead of through a Cacher.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Ein Produkt des Shops (product), nur mit den Feldern, die Bestellpositionen und Preise brauchen.
    /// </summary>
    public class ShopwareArtikel : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareArtikel);

        public const string StaticApiAlias = "product";

        public const string StaticOid = "productId";

        [JsonProperty("productNumber")]
        public string Artikelnummer = "";

        [JsonProperty("name")]
        public string Bezeichnung;

        /// <summary>
        /// Read through CompressedGuidConverter, so a null or blank parentId becomes a null
        /// ParentId.
        /// </summary>
        [JsonProperty("parentId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? ParentId;

        [JsonProperty("stock")]
        public long? Bestand;

        [JsonProperty("active")]
        public bool? Aktiv;

        [JsonIgnore]
        public int CacheRefresh => 0;

        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        [JsonIgnore] public override string ApiAlias => StaticApiAlias;

        [JsonIgnore] public string UrlTerm => StaticApiAlias;

        /// <summary>
        /// Trim drops the space left by an empty part. Number "A-1" with a null name gives "A-1 "
        /// and then "A-1"; an empty number with the name "Stuhl" gives "Stuhl".
        /// </summary>
        public override string ToString() => $"{Artikelnummer} {Bezeichnung}".Trim();

        public static ShopwareArtikel Laden(Guid ID) => AdminApi_Loader.Load<ShopwareArtikel>(ID);
    }
}
