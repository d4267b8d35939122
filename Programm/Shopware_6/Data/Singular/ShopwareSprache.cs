/*
 * Models a Shopware language with its name, the embedded locale object, the locale id, an optional
 * parent language and an optional translation code id. Nothing can change it here, because
 * deleting and both save paths return false. Through ICacheUpdateHelper and UpdateIetfLanguageTag,
 * a locale already loaded on one instance can be passed on to another instance that lacks it.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using System;
using Newtonsoft.Json;

namespace Shopware_6.Data.Singular
{
    public class ShopwareSprache : Timestamps_CU, ICacher, ICacheUpdateHelper<ShopwareSprache>, IObjectLoaderSupport
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareSprache);

        public const string StaticApiAlias = "language";
        public const string StaticKeyAlias = "language";
        public const string StaticOid = "languageId";

        [JsonProperty("name")]
        public string Name = "";

        [JsonProperty("locale")]
        public ShopwareLocale LoCaLe;

        [JsonProperty("localeId")]
        [JsonConverter(typeof(Json.CompressedGuidConverter))]
        public Guid Locale_id;         // der Schlüssel in die ISO-639-1-Tabelle

        [JsonProperty("parentId")]
        [JsonConverter(typeof(Json.CompressedGuidConverter))]
        public Guid? Parent_id;        // der Schlüssel auf eine Eltern-Sprache (z.B. Französisch Belgisch auf Französisch), falls es eine gibt.

        [JsonProperty("translationCodeId")]
        [JsonConverter(typeof(Json.CompressedGuidConverter))]
        public Guid? TranslationCodeId;

        /// <summary>
        /// Cache-Status
        /// </summary>
        public override CacheMode Cache { get => ShopwareSprachen.CacheMode; }

        [JsonIgnore] 
        public int CacheRefresh { get => ShopwareSprachen.CacheRefresh; }

        public string UrlTerm => StaticApiAlias;

        public override bool Löschen()
            => false; // Es kann keine Sprache gelöscht werden.



        protected override bool Speichern_Modifizieren()
            => false; // Es kann keine Sprache gespeichert werden.



        protected override bool Speichern_Neu()
            => false; // Es kann keine Sprache gespeichert werden.
        public override string ToString()
            => Name;

        /// <summary>
        /// Copies in one direction only and never overwrites. It returns true only when this object
        /// has a locale and Value had none; otherwise Value is left as it was and false comes back.
        /// Value must not be null when this object has a locale.
        /// </summary>
        public bool UpdateIetfLanguageTag(ShopwareSprache Value)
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
        /// <summary>
        /// Delegates to Cacher with the refresh value of ShopwareSprachen.
        /// </summary>
        static public ShopwareSprache Laden(Guid? ID)
            => Cacher<ShopwareSprache>.GetCachedValue_or_Reload(ID, ShopwareSprachen.CacheRefresh);
    }
}
