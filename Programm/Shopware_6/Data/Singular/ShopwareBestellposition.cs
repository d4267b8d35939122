using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Data.Base;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// A read-only order line: deleting throws, and every save path returns false without a
    /// request.
    /// </summary>
    public class ShopwareBestellposition : Timestamps_CU, Interfaces.IObjectLoaderSupport
	{
		#region Shopware API: Konstanten
		/// <summary>
		/// Interner Kode im die Shopware-API.
		/// </summary>
		public const string StaticApiAlias = "order-line-item";
		#endregion

		#region Shopware API: Eigenschaften

		/// <summary>
		/// Payload.
		/// </summary>
		[JsonProperty("payload")]
		public JObject Beifang_TODO = new();

		/// <summary>
		/// Description.
		/// </summary>
		[JsonProperty("description")]
		public string Beschreibung = "";

		/// <summary>
		/// Label.
		/// </summary>
		[JsonProperty("label")]
		public string Bezeichnung = "";


		/// <summary>
		/// Article ID.
		/// </summary>
		[JsonProperty("productId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public Guid ArtikelId;

		private ShopwareArtikel product;

        /// <summary>
        /// Order.
        /// </summary>
        [JsonIgnore]
        public ShopwareBestellung Bestellung;

		/// <summary>
		/// Order ID.
		/// </summary>
		[JsonProperty("orderId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public Guid BestellungId;

		/// <summary>
		/// Price.
		/// </summary>
		[JsonProperty("price")]
		public ShopwareOrderPositionPrice Preis;

		/// <summary>
		/// Quantity.
		/// </summary>
		[JsonProperty("quantity")]
		public int Menge;

		/// <summary>
		/// Position.
		/// </summary>
		[JsonProperty("position")]
		public int Position;
		#endregion

		#region Valnefen.CS: Attribute/Properties
		[JsonIgnore]
		public const string className = nameof(ShopwareBestellposition);
		#endregion

		#region ICacher / Abgeleitet, Member
		[JsonIgnore]
		public override string ApiAlias => StaticApiAlias;

        /// <summary>Gibt den Shopware-internen Namen an, unter dem der Datatensatz angesprochen wird.</summary>
		[JsonIgnore]
		public string UrlTerm => "order/{0}/line-items";

		/// <summary>
		/// Ruft das zugehörige Shopware-Artikel-Objekt ab.
		/// </summary>
		[JsonIgnore]
		public ShopwareArtikel Artikel
		{
			get
			{
				// Artikel abrufen:
				return product ?? (product = ShopwareArtikel.Laden(ArtikelId));
			}
		}
		#endregion

		#region Cache-Einstellung

		[JsonIgnore]
		public override CacheMode Cache => CacheMode.None;
		#endregion

		#region Löschmethoden
		/// <summary>
		/// Throws and does not return false, so callers must expect an exception.
		/// </summary>
		public override bool Löschen()
		{
			// Löschen ist hier nicht zulässig, da Bestellpositionen integraler Teil der Bestellung sind.
			throw new NotSupportedException();
		}
		#endregion

		#region Speichern/Neu
		/// <summary>
		/// Speichern itself is overridden, so the base save flow never reaches Speichern_Neu or
		/// Speichern_Modifizieren.
		/// </summary>
		public override bool Speichern()
		{
			// Speichern ist hier nicht zulässig, da Bestellpositionen integraler Teil der Bestellung sind.
			return false;
		}

		protected override bool Speichern_Neu()
		{
			//Wird von 'Speichern' abgedeckt, da diese Basisobjekt-Variante auf es überschrieben wurde
			return false;
		}

		protected override bool Speichern_Modifizieren()
		{
			// Speichern ist hier nicht zulässig, da Bestellpositionen integraler Teil der Bestellung sind.
			return false;
		}
		#endregion
	}
}
