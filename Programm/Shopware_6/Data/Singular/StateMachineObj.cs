/*
 * Models a state machine record: display name, technical name, its state machine id and an untyped
 * translated part. Cache mode and refresh interval come from the StateMachineObjs collection
 * class, and Laden goes through the shared Cacher. Saving and deleting always return false. The
 * API alias is hyphenated, while the separate key alias uses an underscore.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    public class StateMachineObj : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Spezifische Felder
        public const string className = nameof(StateMachineObj);
        [JsonProperty("name")] public string Name = "";

        [JsonProperty("stateMachineId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid StateMachineId;

        [JsonProperty("technicalName")] public string TechnischerName = "";

        /// <summary>
        /// Typed as object, so Newtonsoft stores a JSON object here as a JObject without mapping it
        /// to fields.
        /// </summary>
        [JsonProperty("translated")]
        public object Translated;
        #endregion
        #region Überschreibungen
        [JsonIgnore]
        public int CacheRefresh => StateMachineObjs.CacheRefresh;

        [JsonIgnore]
        public override CacheMode Cache => StateMachineObjs.CacheMode;


        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        #endregion
        #region Alle Methoden, die nur die abstrakte Basisklasse zwingt, müssen zumindest implementiert sein, auch wenn nur throw Exception......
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

        /// <summary>
        /// Returns the display name, not TechnischerName.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion
        public static StateMachineObj Laden(Guid? ID)
        {
            return Cacher<StateMachineObj>.GetCachedValue_or_Reload(ID, StateMachineObjs.CacheRefresh);
        }
        /// <summary>
        /// Used for both ApiAlias and UrlTerm. StaticKeyAlias below differs only in using an
        /// underscore.
        /// </summary>
        public const string StaticApiAlias = "state-machine";
        public const string StaticKeyAlias = "state_machine";
        public const string StaticOid = "stateMachineId";
    }
}
