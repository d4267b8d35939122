/*
 * Models a Shopware rule with name, description, priority and a validity flag under the alias
 * "rule". While JSON is read, the Areas and ModuleTypes setters both look for the entry "payment"
 * and then set the Payment flag in Bereiche. Bereiche is therefore derived and not written to
 * JSON. Rules can only be created, because modifying and deleting return false. Change
 * notifications put the rule into the cache, and the loaders go through the generic cacher,
 * optionally rejecting invalid rules.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Shopware_6.Data.Singular
{
    public class ShopwareRegel : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareRegel);
        public const string StaticApiAlias = "rule";
        public const string StaticOid = "ruleId";

        [JsonProperty("description")]
        public string Beschreibung = "";

        [JsonProperty("priority")]
        public int Priorität;

        [JsonProperty("areas")]
        public JArray Areas
        {
            get
            {
                return areas;
            }
            set
            {
                areas = value;

                // The flag is only ever added, never cleared, so a later value without "payment"
                // keeps Payment set; a null array leaves Bereiche unchanged.
                var Value = areas?.ToObject<List<string>>();
                if (Value?.Contains("payment") ?? false) Bereiche |= ShopwareModulTyp.Payment;
            }
        }
        private JArray areas;

        [JsonIgnore]
        public ShopwareModulTyp Bereiche;

        [JsonIgnore]
        public bool Gültig
        {
            get
            {
                // The inverse of the "invalid" flag from JSON.
                return !Ungültig;
            }
        }

        [JsonProperty("invalid")]
        public bool Ungültig;

        [JsonProperty("moduleTypes")]
        public ShopwareRule_ModulTypes ModuleTypes
        {
            get
            {
                return moduleTypes;
            }
            set
            {
                moduleTypes = value;

                // Sets the same flag as Areas, so either source alone marks the rule as a payment
                // rule.
                if (moduleTypes?.Types?.Contains("payment") ?? false)
                    Bereiche |= ShopwareModulTyp.Payment;
            }
        }
        private ShopwareRule_ModulTypes moduleTypes;


        [JsonProperty("name")]
        public string Name = "";

        public override CacheMode Cache => ShopwareRegeln.CacheMode;



        [JsonIgnore]
        public int CacheRefresh => ShopwareRegeln.CacheRefresh;

        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;



        public override bool Löschen()
            => false; // Es kann keine Regel gelöscht werden.



        protected override void NotifyChanged([CallerMemberName] string MemberName = "")
        {
            CacheMode Modus = ShopwareRegeln.CacheMode;

            // Stores this instance in the cache on every notification, whatever member changed.
            Cacher<ShopwareRegel>.AddUpdateCachedItem(this);

        }

        public override bool Speichern()
            => base.Speichern();

        protected override bool Speichern_Modifizieren()
            => false; // Es kann keine Regel gespeichert werden.



        protected override bool Speichern_Neu()
        {
            // The call's flag is returned as it is; fields and timestamps come from the returned
            // rule only when one arrived.
            var res = HttpHelper.Speichern_Neu(StaticApiAlias, this, out ShopwareRegel resV, true);

            if (res && resV != null)
            {
                UpdateFields(resV);
                UpdateTimestamps(resV);
            }

            return res;
        } // speichern_neu



        /// <summary>
        /// Name starts as an empty string, so this gives "" rather than null unless Name was set to
        /// null.
        /// </summary>
        public override string ToString()
            => Name;
        static public ShopwareRegel Laden(Guid? ID)
            => Cacher<ShopwareRegel>.GetCachedValue_or_Reload(ID, ShopwareRegeln.CacheRefresh);

        /// <summary>
        /// Lädt die Regel
        /// </summary>
        /// <param name="ID">die GUID</param>
        /// <param name="NurGültige">wenn wahr dann wird nur eine gültige Regel zurückgegeben</param>
        static public ShopwareRegel Laden(Guid? ID, bool NurGültige = false)
        {
            var res = Laden(ID);

            return NurGültige == true && res?.Gültig == false ? null : res;
        }

        /// <summary>
        /// The result of the save is not checked, so the new rule is returned whether or not saving
        /// succeeded.
        /// </summary>
        static public ShopwareRegel Neu(string Name, string Beschreibung = "", int Priorität = 1, bool AutoSave=true)
        {
            var rec = new ShopwareRegel()
            {
                Name = Name,
                Beschreibung = Beschreibung,
                Priorität = Priorität
            };

            if (AutoSave)
                rec.Speichern();

            return rec;
        }

        public class ShopwareRule_ModulTypes
        {
            [JsonProperty("types")]
            public List<string> Types;
        }

        /// <summary>
        /// Flag values combine with |, as the Areas and ModuleTypes setters do.
        /// </summary>
        [Flags]
        public enum ShopwareModulTyp
        {
            None = 0,
            Payment = 1,
        }

    }
}
