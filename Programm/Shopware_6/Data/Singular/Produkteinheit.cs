/*
 * Describes a product unit with a name and a short code, read from JSON either directly or from
 * the nested translated object. Reads prefer the direct values and fall back to the translated
 * ones. Instances come from the shared Cacher using the refresh interval of the Produkteinheiten
 * collection class. Saving, both save paths and deletion all return false, so a unit cannot be
 * written or removed through this class.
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
    public class Produkteinheit : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        public const string className = nameof(Shopware_6.Data.Singular.Produkteinheit);
        #region interne Klassen

        /// <summary>
        /// Receives the "translated" JSON object, whose name and shortCode are the fallback values
        /// for Bezeichnung and Kurzzeichen.
        /// </summary>
        internal class TranslateD
        {
            [JsonProperty("name")]
            internal string Bezeichnung;

            [JsonProperty("shortCode")]
            internal string Kurzzeichen;
        };
        #endregion
        #region Properties
        [JsonProperty("shortCode")]
        private string kurzzeichen;

        [JsonProperty("name")]
        private string name;

        [JsonProperty("translated")]
        internal Produkteinheit.TranslateD Translated;

        [JsonIgnore]
        public override CacheMode Cache => Produkteinheiten.CacheMode;

        [JsonIgnore]
        public int CacheRefresh => Produkteinheiten.CacheRefresh;

        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        public const string StaticApiAlias = "unit";

        [JsonIgnore]
        public string Bezeichnung { get => name ?? Translated?.Bezeichnung; set => name = value; }
        [JsonIgnore]
        public string Kurzzeichen { get => kurzzeichen ?? Translated?.Kurzzeichen; set => kurzzeichen = value; }
        [JsonIgnore]
        public string UrlTerm => "unit";
        /// <summary>
        /// Gives an empty string instead of null when neither the direct nor the translated name
        /// exists.
        /// </summary>
        public override string ToString() => Bezeichnung ?? "";
        public const string StaticKeyAlias = "unit";
        public const string StaticOid = "unitId";
        #endregion

        public static Produkteinheit Laden(Guid? ID)
        {
            return Cacher<Produkteinheit>.GetCachedValue_or_Reload(ID, Produkteinheiten.CacheRefresh);
        }

        public override bool Löschen()
        {
            return false;
        }

        /// <summary>
        /// Overridden to return false, so a save request on a unit always reports failure.
        /// </summary>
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
    }
}
