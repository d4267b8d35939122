/*
 * Models a rule as read from JSON: name, description, an invalid flag, the list of areas and the
 * module types. Assigning Areas derives the Bereiche flags, which are not serialized themselves.
 * Loading goes through the shared Cacher with the Regeln collection's refresh interval, and an
 * overload can filter out invalid rules. Every NotifyChanged call re-adds the instance to the
 * cache. Saving and deleting always return false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;

namespace Shopware_6.Data.Singular
{
    public class Regel : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        public const string className = nameof(Regel);
        #region Felder

        /// <summary>
        /// Filled only by the Areas setter, which can add Payment but never clears it. A later
        /// Areas value without "payment" therefore leaves an earlier Payment bit set.
        /// </summary>
        [JsonIgnore] public ModulTyp Bereiche;

        [JsonProperty("invalid")] public bool Ungültig;

        [JsonProperty("description")] public string Beschreibung = "";

        private JArray areas;
        [JsonProperty("areas")]
        public JArray Areas { get => areas;
            set
            {
                areas = value;
                // A null array makes the chain null, and ?? turns that into false. For example,
                // ["payment","checkout"] contains "payment" and sets the Payment bit.
                if(areas?.ToObject<List<string>>()?.Contains("payment")??false)
                    Bereiche |= ModulTyp.Payment;
            }
        }

        [JsonProperty("name")] public string Name = "";

        private Rule_ModulTypes moduleTypes;

        /// <summary>
        /// Stores the deserialized moduleTypes object; assigning it leaves Bereiche unchanged.
        /// </summary>
        [JsonProperty("moduleTypes")]
        public Rule_ModulTypes ModuleTypes
        {
            get => moduleTypes;
            set
            {
                moduleTypes = value;
                if(moduleTypes?.Types?.Contains("payment")??false)
                {
                    
                }
            }
        }
        #endregion

        public class Rule_ModulTypes
        {
            [JsonProperty("types")]
            public List<string> Types;
        }

        /// <summary>
        /// Flags lets several areas be combined bitwise; Payment is the only bit defined.
        /// </summary>
        [Flags]
        public enum ModulTyp : int
        {
            None = 0,
            Payment = 1
        }
        #region Überschreibungen
        public override CacheMode Cache => Regeln.CacheMode;

        #endregion

        #region zwangsweise CacheMethoden
        protected override void NotifyChanged([CallerMemberName] string MemberName = "")
        {
            Cacher<Regel>.AddUpdateCachedItem(this);
        }
        #endregion
        #region Speichern
        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        protected override bool Speichern_Neu()
        {
            return false;
        }
        #endregion
        #region Laden
        public static Regel Laden(Guid? ID)
        {
            return Cacher<Regel>.GetCachedValue_or_Reload(ID, Regeln.CacheRefresh);
        }
        /// <summary>
        /// A call with only an ID binds to the one-argument overload above, so this filter runs
        /// only when NurGültige is passed explicitly.
        /// </summary>
        public static Regel Laden(Guid? ID, bool NurGültige = false)
        {
            var Ergebnis = Laden(ID);
            // With the filter off, or when the rule is valid, the loaded value is returned. A
            // missing rule also passes, since null?.Gültig is null, which is not false. For
            // example, NurGültige true and Ungültig true gives null.
            if(!NurGültige || Ergebnis?.Gültig != false)
            {
                return Ergebnis;
            }
            return null;
        }
        #endregion
        public override bool Löschen()
        {
            return false;
        }
        public override bool Speichern()
        {
            return false;
        }
        #region Interfaces

        [JsonIgnore]
        public int CacheRefresh => Regeln.CacheRefresh;

        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;
        [JsonIgnore] public bool Gültig => !Ungültig;
        /// <summary>
        /// Returns Name unchanged, which is null if the JSON set it to null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion

        public const string StaticApiAlias = "rule";
        public const string StaticOid = "ruleId";
    }
}
