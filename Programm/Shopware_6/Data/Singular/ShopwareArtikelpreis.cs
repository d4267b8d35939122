/*
 * Models one product price row of the Shopware "product-price" entity: a product, a rule, an array
 * of price entries and an optional quantity range. The price is not cached, and the matching rule
 * is loaded lazily through the Regel property. Deleting, patching and creating go through the base
 * class and HttpHelper against the product-price endpoint. The static constructor builds one
 * ShopwareReflektor for the type, which all instances share through Reflektor. GetObject fetches a
 * price by ID through ShopwareProduktpreise.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;

namespace Shopware_6.Data.Singular
{
	public class ShopwareArtikelpreis : Timestamps_CU, Interfaces.IObjectLoaderSupport, AdminApi_Loader.IObjectLoaderSupport2<ShopwareArtikelpreis>
	{
		#region Shopware API: Attribute/Properties
        /// <summary>
        /// Article ID.
        /// </summary>
        [JsonProperty("productId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public Guid ArtikelId;

        /// <summary>
        /// Backing field for Regel; it is filled on first access.
        /// </summary>
        private ShopwareRegel regel;
        /// <summary>
        /// Rule ID.
        /// </summary>
        [JsonProperty("ruleId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public Guid RegelId;

		/// <summary>
		/// Price
		/// </summary>
		[JsonProperty("price")]
		public ShopwareErweiterterArtikelpreis[] Preise;

		/// <summary>
		/// Menge ab.
		/// </summary>
		[JsonProperty("quantityStart")]
		public long? PreisAb;

		/// <summary>
		/// Menge bis.
		/// </summary>
		[JsonProperty("quantityEnd")]
		public long? PreisBis;
		#endregion

		#region Valnefen.CS: Attribute/Properties
		#region ShopwareReflektor / Reflexion "Zieltyp (Type)"
		/// <summary>
		/// Built once in the static constructor and shared by all instances.
		/// </summary>
		public static readonly ShopwareReflektor stcReflektor;

		/// <summary>
		/// Ruft einen 'ShopwareReflektor'-Wert ab.
		/// </summary>
		[JsonIgnore]
		public ShopwareReflektor Reflektor => stcReflektor;

		private readonly ShopwareReflektor2 reflektor2 = new();



        #endregion

        [JsonIgnore]
		public const string className = nameof(ShopwareArtikelpreis);
		#endregion

		#region Shopware API: Konstanten
		/// <summary>
		/// Interner Kode im die Shopware-API.
		/// </summary>
		public const string StaticApiAlias = "product-price";

		/// <summary>
		/// Bezeichner im Shopware-Web-UI.
		/// </summary>
		public const string StaticKeyAlias = "product_price";
		#endregion

		#region Cache-Einstellung/Static Konstruktor
		//Wird der s.g. 'static constructor' ausgeführt, werden die Konstanten ausgewertet und die Variablen initialisiert
		static ShopwareArtikelpreis()
		{
			stcReflektor = new ShopwareReflektor(typeof(ShopwareArtikelpreis));
		}

		[JsonIgnore]
		public override CacheMode Cache { get => CacheMode.None; }


        #endregion       

		#region Verknüpfte Objekte
		/// <summary>
		/// Ruft die zugehörige Shopware-Regel ab.
		/// </summary>
		[JsonIgnore]
		public ShopwareRegel Regel
		{
			get
			{
				// The rule is loaded once and then reused. A null result is not stored, so the
				// next access loads again, and a later change to RegelId does not replace a rule
				// that was already loaded.
				return regel ?? (regel = ShopwareRegel.Laden(RegelId));
			}
		}
		#endregion

		#region Laden
        #region Laden einer bestimmten ID
        /// <summary>
        /// Uses only the given ID, not this instance's fields; the result is a separate object.
        /// </summary>
        public ShopwareArtikelpreis GetObject(Guid ID)
		{
			return ShopwareProduktpreise.GetProductPrice(ID);
		}
		#endregion
		#endregion

		#region ICacher / Abgeleitet, Member
		[JsonIgnore]
		public override string ApiAlias => StaticApiAlias;
		#endregion

		#region Löschmethoden 

		/// <summary>Ruft die zugehörige API-Url ab.</summary>
		[JsonIgnore]
		public string UrlTerm => StaticApiAlias;

		/// <summary>
		/// The base Löschen works on the current Id, and its out value is discarded.
		/// </summary>
		public override bool Löschen()
		{
            return Löschen(Id, StaticApiAlias, out _);
		}

        #endregion

        #region Neu Speichern
        /// <summary>
        /// Vorhandenen Shopware-Artikelpreis speichern.
        /// </summary>
        protected override bool Speichern_Modifizieren()
		{
            string jsonString = SwSerializer(true);

            //debug
            string dspdbg = jsonString;
            try
			{
				StreamWriter aw = File.CreateText(@"D:\product_price.json");
				aw.Write(jsonString);
				aw.Flush();
				aw.Close();
			}
			catch
			{ }
            // The PATCH is sent to product-price/{hex Id} with the serialized record as its body.
            var hrm = HttpHelper.CreateHttpRequestMessage(HttpRequest.PATCH, "product-price/" + Id.ToHexString(), dspdbg, out HttpRequestMessage hrmKopie);

			var result = HttpHelper.GetHttpResponseMessage_and_ObjectJAH<ShopwareArtikel>(hrm, hrmKopie, out ShopwareArtikel itm, out string errorMessage, out HttpStatusCode statuscode) != HttpHelper.ResultCode.Error;

			// A non-Error result code is not enough; an echoed object with the same Id must also
			// come back.
			return result && itm is not null && Id == itm.Id;
		}
		/// <summary>
		/// Neuen Shopware-Artikelpreis speichern.
		/// </summary>
		protected override bool Speichern_Neu()
		{
			// Success is decided only by HttpHelper's flag.
			bool rt = HttpHelper.Speichern_Neu(StaticApiAlias, this, out ShopwareArtikelpreis typ);            

			return rt;
		}
		#endregion
	}

    public class ShopwareProductPriceFilterHelper : ShopwareFilterHelper<ShopwareProductPriceDataFilterHelper>;

	/// <summary>
	/// A search row for product prices; besides the base fields it carries only the product id.
	/// </summary>
	public class ShopwareProductPriceDataFilterHelper : DataFilterHelper
    {
        #region Felder
        #region Shopware-spezifische Member               
        /// <summary>
        /// Article ID.
        /// </summary>
        [JsonProperty("productId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public System.Guid ArtikelId;
        #endregion
        #endregion
    }
}
