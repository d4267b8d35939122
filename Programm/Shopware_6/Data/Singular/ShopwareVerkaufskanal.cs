/*
 * Represents a Shopware sales channel with its default ids and the languages, currencies, shipping
 * and payment methods it supports. Laden gets the channel from the shared Cacher. On first use of
 * that instance, Stubs2Instances swaps the id-only entries in the four arrays for the cached
 * instances. StandardSprache and StandardWährung are looked up lazily from SprachId and WährungId
 * and kept once found. Cache settings come from ShopwareVerkaufskanäle, and the persistence
 * overrides return false.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;
using System.Net.Http;

namespace Shopware_6.Data.Singular
{
    public class ShopwareVerkaufskanal : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        public const string className = nameof(ShopwareVerkaufskanal);

        public const string StaticApiAlias = "sales-channel";

        [JsonProperty("name")]
        public string Name = "";

        [JsonProperty("active")]
        public bool Aktiv;

        [JsonProperty("navigationCategoryId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid NavigationCategoryId;

        [JsonProperty("paymentMethodId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid ZahlungsartId;

        [JsonProperty("shippingMethodId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid VersandartId;

        [JsonProperty("currencyId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid WährungId;

        [JsonProperty("languageId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid SprachId;

        /// <summary>
        /// NullValueHandling.Ignore makes a JSON null keep the empty-array default, so the loops
        /// and replacements below see an array, not null.
        /// </summary>
        [JsonProperty("languages", NullValueHandling = NullValueHandling.Ignore)]
        public ShopwareSprache[] UnterstützteSprachen = Array.Empty<ShopwareSprache>();

        [JsonProperty("paymentMethods", NullValueHandling = NullValueHandling.Ignore)]
        public ShopwareZahlungsart[] UnterstützteZahlungsarten = Array.Empty<ShopwareZahlungsart>();

        [JsonProperty("shippingMethods", NullValueHandling = NullValueHandling.Ignore)]
        public ShopwareVersandart[] UnterstützteVersandarten = Array.Empty<ShopwareVersandart>();

        [JsonProperty("currencies", NullValueHandling = NullValueHandling.Ignore)]
        public ShopwareWährung[] UnterstützteWährungen = Array.Empty<ShopwareWährung>();

        /// <summary>
        /// Starts true for every new or deserialized instance. It turns false only after all four
        /// arrays were replaced without an exception.
        /// </summary>
        [JsonIgnore]
        private bool stubsOnly = true;

        [JsonIgnore]
        private ShopwareSprache? standardSprache;

        [JsonIgnore]
        private ShopwareWährung? standardWährung;

        [JsonIgnore]
        public ShopwareSprache StandardSprache
        {
            get
            {
                // The loaded language is stored in the field, so later reads skip the loader. If
                // the loader returns null, an ArgumentNullException naming this property is thrown
                // and nothing is stored, so the next read tries again.
                return this.standardSprache ??= ShopwareSprachen.Laden(this.SprachId, true) ?? throw new ArgumentNullException(MethodNameHelper.CallerMemberName(className, nameof(StandardSprache)));
            }
        }

        [JsonIgnore]
        public ShopwareWährung StandardWährung
        {
            get
            {
                // Same lazy pattern as StandardSprache, using ShopwareWährung.Laden with
                // WährungId.
                return this.standardWährung ??= ShopwareWährung.Laden(this.WährungId) ?? throw new ArgumentNullException(MethodNameHelper.CallerMemberName(className, nameof(StandardWährung)));
            }
        }

        public override CacheMode Cache => ShopwareVerkaufskanäle.CacheMode;

        [JsonIgnore]
        public int CacheRefresh => ShopwareVerkaufskanäle.CacheRefresh;

        [JsonIgnore]
        public override string ApiAlias { get => StaticApiAlias; }

        [JsonIgnore] public string UrlTerm { get => StaticApiAlias; }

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
        /// In Stubs stecken - nach dem Laden - nur die Ids drin.<br/>
        /// Um die Objekte an gecachten Standard-Instanzen anzubinden, wird diese Methode genutzt.<br/>
        /// (Auch if(stubsOnly))
        /// </summary>
        private void Stubs2Instances()
        {
            if (this.stubsOnly)
            {
                // An exception from any replacement is swallowed and stubsOnly stays true, so a
                // later Laden runs the replacement again. Arrays handled before the failure have
                // already been replaced by then.
                try
                {
                    Cacher<ShopwareSprache>.Replace_Stub2Instance(this.UnterstützteSprachen);
                    Cacher<ShopwareWährung>.Replace_Stub2Instance(this.UnterstützteWährungen);
                    Cacher<ShopwareVersandart>.Replace_Stub2Instance(this.UnterstützteVersandarten);
                    Cacher<ShopwareZahlungsart>.Replace_Stub2Instance(this.UnterstützteZahlungsarten);
                    this.stubsOnly = false;
                }
                catch
                {
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Manche Sprachen enthalten ein ZusatzCode, aber ohne Zusatzcode werden Updates nicht angenommen<br/>
        /// de-DE.CREDIT_CARD
        /// </summary>
        public void Update_UnterstützteSprachen()
        {
            // An empty array gives a loop bound of -1, so no iteration runs.
            for (int I = 0, loopTo = UnterstützteSprachen.Length - 1; I <= loopTo; I++)
            {
                var Sprache = UnterstützteSprachen[I];
                // Languages the cache cannot supply are skipped. Otherwise the cached language is
                // updated from the channel's entry through UpdateIetfLanguageTag.
                var NeueInfo = Cacher<ShopwareSprache>.GetCachedValue(Sprache.Id, true);
                NeueInfo?.UpdateIetfLanguageTag(Sprache);
            }
        }

        public static ShopwareVerkaufskanal Laden(Guid? ID, int? Refresh = null)
        {
            // Without an explicit Refresh, the refresh interval of ShopwareVerkaufskanäle is used.
            // The stub replacement then happens once per cached instance, because the flag lives
            // on that instance.
            var L = Cacher<ShopwareVerkaufskanal>.GetCachedValue_or_Reload(ID, Refresh ?? ShopwareVerkaufskanäle.CacheRefresh);
            if (L != null && L.stubsOnly)
                L.Stubs2Instances();
            return L;
        }
    }
}
