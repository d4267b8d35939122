/*
 * Models a default media folder that carries only the entity name it belongs to. The cache mode is
 * fixed to Permanent and the refresh value to 1000 instead of being read from a collection class.
 * Laden loads directly through AdminApi_Loader rather than through the Cacher. Every save and
 * delete path returns false.
 */
using System;
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;

namespace Shopware_6.Data.Singular
{
    public class StandardMediumOrdner : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        public const string className = nameof(StandardMediumOrdner);
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.Permanent;

        [JsonIgnore]
        public int CacheRefresh => 1000;

        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        public string UrlTerm => StaticApiAlias;
        [JsonProperty("entity")]
        public string Entity;

        public const string StaticApiAlias = "media-default-folder";
        #region Überschreibungen
        public override bool Löschen()
        {
            return false;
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
        #endregion
        /// <summary>
        /// Takes a non-nullable Guid and goes straight to the loader, so each call reloads instead
        /// of consulting the Cacher.
        /// </summary>
        public static StandardMediumOrdner Laden(Guid ID)
        {
            return AdminApi_Loader.Load<StandardMediumOrdner>(ID);
        }
    }
}
