/*
 * Maps a media folder from the Admin API, alias "media-folder", and serves it read-only. Each save
 * and delete override returns false, so no folder change reaches the shop through this class.
 * Laden goes through the cacher with the refresh interval from MedienOrdner, so repeated loads of
 * one ID can be served from the cache.
 */
using Newtonsoft.Json;
using System;

using Shopware_6.Data;
using Shopware_6.Data.Base;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using Shopware_6.Data.Interfaces;



namespace Shopware_6.Data.Singular
{
    public class MediumOrdner : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region field

        [JsonIgnore] public const string className = nameof(MediumOrdner);

        [JsonProperty("childCount")] public int ChildCount;

        [JsonProperty("configurationId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? ConfigurationId;

        [JsonProperty("defaultFolderId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? DefaultFolderId;

        
        [JsonProperty("name")] 
        public string Name;

        /// <summary>
        /// Nullable, so when the JSON gives no parent this stays null rather than Guid.Empty.
        /// </summary>
        [JsonProperty("parentId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? ParentId;

        [JsonProperty("path")] 
        public string Pfad;

        public const string StaticApiAlias = "media-folder";
        public const string StaticOid = "mediaFolderId";
        #endregion

        #region Constructor

        static MediumOrdner()
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Caching is set centrally in MedienOrdner, so a change there affects every folder
        /// instance.
        /// </summary>
        [JsonIgnore] public override CacheMode Cache => MedienOrdner.CacheMode;

        [JsonIgnore] public int CacheRefresh => MedienOrdner.CacheRefresh;

        [JsonIgnore] public override string ApiAlias => StaticApiAlias;

        [JsonIgnore] public string UrlTerm => StaticApiAlias;

        #endregion

        #region methode

        /// <summary>
        /// Returns false without any request, as do the three save overrides below.
        /// </summary>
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

        public static MediumOrdner Laden(Guid? ID)
        {
            return Cacher<MediumOrdner>.GetCachedValue_or_Reload(ID, MedienOrdner.CacheRefresh);
        }

        #endregion
    }
}
