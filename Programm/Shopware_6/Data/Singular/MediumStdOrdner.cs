/*
 * Maps a media default folder, alias "media-default-folder", which ties an entity name to a
 * MediumOrdner deserialized inline from the folder property. All save and delete overrides return
 * false, so the class is read-only, and Laden fetches through the cacher using a folder refresh
 * interval.
 */
using System;
using Newtonsoft.Json;
using Shopware_6.Base.DatenbankVerbindungs;
using Shopware_6.Data.Base;
using Shopware_6.Data.Plural;
using Shopware_6.Data.Interfaces;



namespace Shopware_6.Data.Singular
{
    public class MediumStdOrdner : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region field

        [JsonIgnore] public const string className = nameof(MediumStdOrdner);

        [JsonProperty("entity")] public string Entität;

        /// <summary>
        /// Filled only when the JSON includes the folder object; otherwise it stays null.
        /// </summary>
        [JsonProperty("folder")] public MediumOrdner Folder;

        /// <summary>
        /// new hides a same-named constant from a base type, so code that reads the constant
        /// through the base type still gets the base value.
        /// </summary>
        public new const string StaticApiAlias = "media-default-folder";

        public new const string StaticOid = "mediaDefaultFolderId";

        #endregion

        #region Constructor

        static MediumStdOrdner()
        {
        }

        #endregion

        #region properties

        [JsonIgnore] public int CacheRefresh => MedienStdOrdner.CacheRefresh;

        [JsonIgnore] public override CacheMode Cache => MedienStdOrdner.CacheMode;

        [JsonIgnore] public override string ApiAlias => StaticApiAlias;

        [JsonIgnore] public string UrlTerm => StaticApiAlias;

        #endregion

        #region methode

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

        public static MediumStdOrdner Laden(Guid? ID)
        {
            return Cacher<MediumStdOrdner>.GetCachedValue_or_Reload(ID, MedienOrdner.CacheRefresh);
        }

        #endregion
    }
}
