using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Plural;
using Shopware_6.Data.Singular;
using Shopware_6.Json;
using System;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Policy;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Shopware;
using System.Windows.Forms;
using System.CodeDom;
using Shopware_API_Base;
using Shopware_6.Data.Shopware.ExtensionMethods;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Preis von Artikeln (Artikel); Ideal um in Steuerung angezeigt zu werden; Variants for Product
    /// </summary>
    public class Artikelpreis : Timestamps_CU, IObjectLoaderSupport, AdminApi_Loader.IObjectLoaderSupport2<Artikelpreis>
    {
        private Regel regel;
        public static readonly Reflektor stcReflektor = new Reflektor(typeof(Artikelpreis));
        [JsonIgnore]
        new public Reflektor Reflektor { get => stcReflektor; }
        /// <summary>
        /// Produkt ID
        /// </summary>
        [JsonProperty("productId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid ArtikelId;
        /// <summary>
        /// Regel ID
        /// </summary>
        [JsonProperty("ruleId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid RegelId;
        [JsonIgnore]
        public const string className = "Artikelpreis";
        [JsonProperty("price")]
        public ErweiterterArtikelpreis[] Preise;
        #region Preisstaffel spezifisch, ansonsten null
        /// <summary>
        /// Kleinste Menge einer Preisstaffel | null mit PreisBis auch null | Wenn beide Felder null, Standardwert
        /// </summary>
        [JsonProperty("quantityStart")]
        public long? PreisAb;
        /// <summary>
        /// Maximale Menge der Preisstaffel | null mit Preis auch null | Wenn beide Felder null, Standardwert
        /// </summary>
        [JsonProperty("quantityEnd")]
        public long? PreisBis;
        #endregion
        [JsonIgnore]
        public Regel Regel => regel ??= Regel.Laden(RegelId);
        /// <summary>
        /// <see cref="StaticApiAlias"/>
        /// </summary>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        /// <summary>
        /// <see cref="StaticApiAlias"/>
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        public const string StaticApiAlias = "product-price";
        public const string StaticKeyAlias = "product_price";

        public Artikelpreis GetObject(Guid ID) => Produktpreise.GetProductPrice(ID);

        protected override bool Speichern_Modifizieren()
        {
            string inhalt = SwSerializer(true);
            string json = inhalt;
            #if DEBUG
            try
            {
                var txt = File.CreateText("D:\\product_price.json");
                txt.Write(json);
                txt.Flush();
                txt.Close();
            }
            catch { }
            #endif
            var msg = HttpHelper.CreateHttpRequestMessage(HttpRequest.PATCH, StaticApiAlias + "/" + Id.ToHexString(), json, out HttpRequestMessage hrm);
            if
            (
                HttpHelper.GetHttpResponseMessage_and_ObjectJAH<Artikel>(msg, hrm, out Artikel rückgabe, out string rückgabeJson, out HttpStatusCode httpStatus) != HttpHelper.ResultCode.Error
                && rückgabe != null && Id == rückgabe.Id
            )
                return true;
            return false;
        }

        protected override bool Speichern_Neu()
        {
            return HttpHelper.Speichern_Neu(StaticApiAlias, this, out Artikelpreis rückgabe);
        }

        private readonly Reflektor2 reflektor2 = new Reflektor2();
    }
}
