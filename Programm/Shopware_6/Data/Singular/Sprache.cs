/*
 * Models a language with its name, a locale object and the ids of its parent, its locale and its
 * translation code, all ids in compressed GUID form. Instances come from the shared Cacher with
 * the Sprachen collection's refresh interval. Saving and deleting always return false. As an
 * ICacheUpdateHelper, it can pass its locale on to another Sprache instance that lacks one.
 */
using System;
using System.Collections.Concurrent;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    public class Sprache : Timestamps_CU, ICacher, ICacheUpdateHelper<Sprache>, IObjectLoaderSupport
    {
        public const string className = nameof(Sprache);
        #region objektspezifische Felder
        [JsonProperty("name")] public string Name = "";

        [JsonProperty("locale")]
        public Locale LoCaLe;

        /// <summary>
        /// Nullable, so an absent parent deserializes as null rather than as an empty GUID.
        /// </summary>
        [JsonProperty("parentId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? Parent_id;

        [JsonProperty("localeId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid Locale_id;

        [JsonProperty("translationCodeId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? TranslationCodeId;
        #endregion
        #region Überschreibungen
        public override CacheMode Cache => Sprachen.CacheMode;

        #endregion

        #region Interfaces

        [JsonIgnore]
        public int CacheRefresh => Sprachen.CacheRefresh;

        public string UrlTerm => "language";

        #endregion
        #region Alle Methoden, die nur die abstrakte Basisklasse zwingt, müssen zumindest implementiert sein, auch wenn nur throw Exception......
        public override bool Löschen()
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

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Data flows from this instance into Value. Value's locale is filled only when this
        /// instance has a locale and Value has none, which is the only case returning true. An
        /// existing locale on Value is never overwritten, and a null Value throws when this
        /// instance has a locale.
        /// </summary>
        public bool UpdateIetfLanguageTag(Sprache Value)
        {
            if (LoCaLe != null)
            {
                if (Value.LoCaLe == null)
                {
                    Value.LoCaLe = LoCaLe;
                    return true;
                }
            }
            return false;
        }
        #endregion

        public static Sprache Laden(Guid? ID)
        {
            return Cacher<Sprache>.GetCachedValue_or_Reload(ID, Sprachen.CacheRefresh);
        }

        public const string StaticApiAlias = "language";
        public const string StaticKeyAlias = "language";
        public const string StaticOid = "languageId";
    }
}
