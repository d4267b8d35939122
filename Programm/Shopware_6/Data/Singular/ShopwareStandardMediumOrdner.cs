/*
 * Models a Shopware default media folder entry, named by the entity it belongs to, under the alias
 * "media-default-folder". Its cache mode is fixed to Permanent with a refresh value of 1000 rather
 * than taken from a plural class. Every change path returns false, and Laden reads by id through
 * AdminApi_Loader instead of the cacher.
 */
using System;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Newtonsoft.Json;

namespace Shopware_6.Data.Singular
{
    public class ShopwareStandardMediumOrdner : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareStandardMediumOrdner);
        public const string StaticApiAlias = "media-default-folder";

        [JsonProperty("entity")]
        public string Entity;


        [JsonIgnore]
        public override CacheMode Cache { get => CacheMode.Permanent; }

        [JsonIgnore]
        public int CacheRefresh => 1_000;

        [JsonIgnore]
        public override string ApiAlias { get => StaticApiAlias; }
        public string UrlTerm => ApiAlias;

        public override bool Löschen()
            => false; // Es kann keine Ordner gelöscht werden.



        public override bool Speichern()
            => false; // Es kann keine Ordner gespeichert werden.



        protected override bool Speichern_Modifizieren()
            => false; // Es kann keine Ordner gespeichert werden.



        protected override bool Speichern_Neu()
            => false; // Es kann keine Ordner gespeichert werden.



        /// <summary>
        /// Takes a non-nullable Guid, unlike the other entities' Laden methods, which accept Guid?.
        /// </summary>
        static public ShopwareStandardMediumOrdner Laden(Guid ID)
            => AdminApi_Loader.Load<ShopwareStandardMediumOrdner>(ID);
    }
}
