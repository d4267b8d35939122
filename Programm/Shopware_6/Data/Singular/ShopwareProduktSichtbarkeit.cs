/*
 * Models how a product is shown in one sales channel by linking a product id and a sales channel
 * id with a numeric visibility level. Unlike the read-only entities beside it, it can be created,
 * modified and deleted through HttpHelper under the alias "product-visibility". After a successful
 * save, its fields and timestamps are copied from the object the server returns. Every change
 * notification writes the object into the cache.
 */
using System;
using System.Runtime.CompilerServices;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Shopware_6.Data.Singular
{
    public class ShopwareProduktSichtbarkeit : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareProduktSichtbarkeit);

        public const string StaticApiAlias = "product-visibility";
        public const string StaticOid = "productVisibilityId";
        public const long Sichtbar = 30;



        [JsonProperty("productId")]
        [JsonConverter(typeof(Json.CompressedGuidConverter))]
        public Guid ProduktID;

        [JsonProperty("salesChannelId")]
        [JsonConverter(typeof(Json.CompressedGuidConverter))]
        public Guid VerkaufskanalID;

        /// <summary>
        /// Raw level from JSON; only 10, 20 and 30 map to named levels in Sichtbarkeit.
        /// </summary>
        [JsonProperty("visibility")]
        public ulong Visibility;
        public enum ShopwareSichtbarkeitsFlags
        {
            Unknown = 0,
            Hide_in_listings_and_search = 10,
            Hide_in_listings = 20,
            Visible = 30,
        }
        [JsonIgnore]
        public ShopwareSichtbarkeitsFlags Sichtbarkeit
        {
            get
            {
                // Any other value, such as 0 or 25, falls through to Unknown.
                switch (Visibility)
                {
                    case 10: return ShopwareSichtbarkeitsFlags.Hide_in_listings_and_search;
                    case 20: return ShopwareSichtbarkeitsFlags.Hide_in_listings;
                    case 30: return ShopwareSichtbarkeitsFlags.Visible;
                }

                return ShopwareSichtbarkeitsFlags.Unknown;
            }
        }



        public override CacheMode Cache { get => ShopwareProduktSichtbarkeiten.CacheMode; }



        [JsonIgnore]
        public int CacheRefresh { get => ShopwareProduktSichtbarkeiten.CacheRefresh; }

        [JsonIgnore]
        public override string ApiAlias { get => StaticApiAlias; }

        [JsonIgnore]
        public string UrlTerm { get => StaticApiAlias; }



        protected override void NotifyChanged([CallerMemberName] string MemberName = "")
        {
            CacheMode Modus = ShopwareProduktSichtbarkeiten.CacheMode;

            // Stores this instance in the cache on every notification, whatever member changed and
            // whatever the cache mode is.
            Cacher<ShopwareProduktSichtbarkeit>.AddUpdateCachedItem(this);

        }

        protected override bool Speichern_Modifizieren()
        {
            // Sends the serialized object under its id. Success needs a result other than Error, a
            // returned object and a matching id. For example, a reply carrying another id gives
            // false, even though fields and timestamps were already copied from it.
            var res = HttpHelper.Speichern_Modifizieren(Id, SwSerializer(true), StaticApiAlias, out ShopwareProduktSichtbarkeit resV, out _, out _);


            if (res != HttpHelper.ResultCode.Error && resV != null)
            {
                UpdateFields(resV);
                UpdateTimestamps(resV);

                return Id == resV.Id;
            }

            return false;
        }
        protected override bool Speichern_Neu()
        {
            // The flag from the call is returned even when no object came back; in that case no
            // fields are copied.
            var res = HttpHelper.Speichern_Neu(StaticApiAlias, this, out ShopwareProduktSichtbarkeit resV);

            if (res && resV != null)
            {
                UpdateFields(resV);
                UpdateTimestamps(resV);
            }

            return res;
        } // speichern_neu

        public static ShopwareProduktSichtbarkeit Laden(Guid? ID)
            => Cacher<ShopwareProduktSichtbarkeit>.GetCachedValue_or_Reload(ID, ShopwareProduktSichtbarkeiten.CacheRefresh);

        /// <summary>
        /// Deletes by id under this entity's alias and discards the extra out value.
        /// </summary>
        public override bool Löschen()
            => Löschen(Id, StaticApiAlias, out _);

    }
}
