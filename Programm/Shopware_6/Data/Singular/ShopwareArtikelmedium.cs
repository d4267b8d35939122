/*
 * Models one product-to-media link of the Shopware "product-media" entity, with its position, and
 * reads, creates, patches and deletes such links through HttpHelper. The static constructor
 * registers the type with the Cacher as uncached, so reads always go to Shopware. GetMediaIDs is
 * the single search path: it posts a filter plus a field include list to search/product-media and
 * unpacks the rows into ShopwareProductMediaDataFilterHelper objects. The product and
 * product-plus-media lookups only build an equality filter and pass it to GetMediaIDs. Neu builds
 * a link and, by default, creates it at once.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;

namespace Shopware_6.Data.Singular
{
	/// <summary>
	/// Zwischentabelle, welche die m:n-Beziehung zwischen Artikel und Medien charakterisiert.
	/// 
	/// Quelle: https://shopware.stoplight.io/docs/admin-api/34614fje4ufoy-post-api-product-media
	/// </summary>
	public class ShopwareArtikelmedium : Timestamps_CU, Data.Interfaces.ICacher
	{
		#region Shopware API: Attribute/Properties
		/// <summary>
		/// Article ID.
		/// </summary>
		[JsonProperty("productId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public Guid ProductId;

		/// <summary>
		/// Attachment ID.
		/// </summary>
		[JsonProperty("mediaId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public Guid MediaId;
		#endregion

		#region Valnefen.CS: Attribute/Properties
		[JsonIgnore]
		public const string className = "ShopwareArtikelmedium";
		#endregion

		#region Shopware API: Konstanten
		/// <summary>
		/// Interner Kode im die Shopware-API.
		/// </summary>
		public const string StaticApiAlias = "product-media";

		/// <summary>
		/// Bezeichner im Shopware-Web-UI.
		/// </summary>
		public const string StaticKeyAlias = "product_media";
		#endregion

		#region Shopware API: Artikelmedium-Eigenschaft
		/// <summary>
		/// Position.
		/// </summary>
		[JsonProperty("position")]
		public long Position;
		#endregion

        #region Cache-Einstellung
        /// <summary>
        /// The -1 refresh value passed here matches CacheRefresh below.
        /// </summary>
        static ShopwareArtikelmedium()
		{
			// Cache-Einstellung:
			//
			// Artikelmedium-Daten werden NICHT im Cache vorgehalten,
			// stattdessen wird immer eine aktuelle Datensatzinformation
			// von Shopware direkt eingelesen.
			Cacher<ShopwareArtikelmedium>.AddUpdateCachedType(typeof(ShopwareArtikelmedium), CacheMode.None, -1);
		}

		[JsonIgnore]
		public override CacheMode Cache { get => CacheMode.None; }
		#endregion

		#region Cache, Static Member
		/// <summary>
		/// Daten werden nicht vorgehalten.
		/// </summary>
		[JsonIgnore]
		public int CacheRefresh { get => -1; }
        #endregion

        #region ICacher / Abgeleitet, Member
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        #endregion

        #region Löschmethoden
        /// <summary>
        /// The base Löschen works on the current Id; its out value is discarded and only the
        /// success flag comes back.
        /// </summary>
        private bool delete()
		{
			return Löschen(Id, StaticApiAlias, out _);
		}

		public override bool Löschen()
		{
            return delete();
		}
        #endregion

        #region Speichern
        /// <summary>
        /// Vorhandene Shopware-Artikelmedium speichern.
        /// </summary>
        protected override bool Speichern_Modifizieren()
		{
			// The same serializer is used for the PATCH body; the copy request hrmKopie is handed
			// to the response helper along with the original.
			string json = SwSerializer(true);

			var hrm = HttpHelper.CreateHttpRequestMessage(HttpRequest.PATCH, "product-media/" + Id.ToHexString(), json, out HttpRequestMessage hrmKopie);

			var rt = HttpHelper.GetHttpResponseMessage_and_ObjectJAH<ShopwareArtikelmedium>(hrm, hrmKopie, out ShopwareArtikelmedium itm, out string error, out HttpStatusCode statuscode);

			// Error always fails; UnableToDecode counts as success without an echoed object; any
			// other code succeeds only if the returned record has this Id, so a reply for another
			// Id gives false.
			return rt != HttpHelper.ResultCode.Error && ((rt == HttpHelper.ResultCode.UnableToDecode) || (itm != null && Id == itm.Id));
		}

		/// <summary>
		/// Neues Shopware-Artikelmedium speichern.
		/// </summary>
		protected override bool Speichern_Neu()
		{
			bool rt = HttpHelper.Speichern_Neu(StaticApiAlias, this, out ShopwareArtikelmedium typ);

			// Fields and timestamps are copied from the server's record, so this instance picks up
			// values Shopware assigns, such as Id. If rt is true but typ is null, the call still
			// reports success and the fields stay as they were.
			if (rt && typ is not null)
			{
				UpdateFields(typ);
				UpdateTimestamps(typ);
			}

			return rt;
		}

		protected ShopwareArtikelmedium Speichern_Neu_Obj()
		{
			// Neu uses this to return the server's object instead of a bool.
			return BaseObject<ShopwareArtikelmedium>.Speichern_Neu_Obj(StaticApiAlias, this);
		}
		#endregion

		#region Spezial-Ladefunktionen
		/// <summary>
		/// Runs synchronously by blocking on the HTTP task. Any non-success status, thrown
		/// exception or 204 reply ends in an empty list, so callers can't tell a failure from no
		/// matches.
		/// </summary>
		public static System.Collections.Generic.List<ShopwareProductMediaDataFilterHelper> GetMediaIDs(string Filter = "", bool MitArtikelId = false)
		{
			// Only these fields are requested; with MitArtikelId false, productId is not requested
			// and ArtikelId in the rows stays Guid.Empty.
			System.Collections.Generic.List<string> Selects = [C_ObjectID, "mediaId", "position"];
			if(MitArtikelId) Selects.Add("productId");
			string SelectString = SearchHelper.CreateIncludes(StaticKeyAlias, Selects);
			System.Collections.Generic.List<string> lst = [Filter, SelectString];
			string URLPar = SearchHelper.Join(lst);
			Trace.WriteLine("Shopware produkt-media Anfrage:");
			Trace.WriteLine(URLPar);

			var req = HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, "search/product-media", URLPar, out _);

			try
			{
				// The client wrapper is handed back right after the response arrives, before the
				// body is read.
				var hc = HttpHelper.GetHttpClientWrapperJson();
				using var task1 = hc.HttpClient.SendAsync(req);
				task1.Wait();
				var res1 = task1.Result;
				HttpHelper.ReturnHttpClientWrapperJson(hc);

				if(!res1.IsSuccessStatusCode)
				{
					string? Fehler = res1.DecodeHttpResponseMessage();
                    Trace.WriteLine("Fehler beim Laden der Shopware-Artikelmedien.\r\n" +
						$"HTTP-Status: {(int)res1.StatusCode} ({res1.StatusCode})\r\n" +
						$"Shopware-Fehler: {Fehler ?? "(keine Fehlermeldung)"}\r\n" +
						$"Request:\r\n{URLPar}");
                    // This throws HttpRequestException, which the catch below logs, so a failed
                    // request returns the empty list after both trace messages.
                    res1.EnsureSuccessStatusCode();
                }

                // A 204 reply has no body to unpack and falls through to the empty list.
                if (res1.StatusCode != HttpStatusCode.NoContent)
				{
					var task2 = res1.Content.ReadAsStringAsync();
					task2.Wait();
					Trace.WriteLine("Shopware produkt-media Antowrt:");
					Trace.WriteLine(task2.Result);
					return SearchHelper<ShopwareProductMediaDataFilterHelper, ShopwareProductMediaFilterHelper>.DataArrayEntpacken(task2.Result);
				}
			}
			catch(Exception ex)
			{
				Trace.WriteLine("GetMediaIDs Exception:");
				Trace.WriteLine(ex.ToString());
			}
			return [];
		}

		/// <summary>
		/// MediaIds keep the order of the search rows, and an unlinked product gives an empty
		/// array.
		/// </summary>
		public static Guid[] GetMediaIDsFromProduct(Guid ProductID)
		{
			ShopwareProductMediaDataFilterHelper[] tmp = GetProductMediaDataFilterHelper(ProductID);
			var lst = new System.Collections.Generic.List<Guid>();

			for(int i=0; i<tmp.Length; i++)
				lst.Add(tmp[i].MediaId);

			return lst.ToArray();
		}

        /// <summary>
        /// This takes two requests: one to collect the media ids of the links, then one to load the
        /// ShopwareMedium records by those ids.
        /// </summary>
        public static ShopwareMedium[] GetMedienFromProduct(Guid ProductID)
        {
            ShopwareProductMediaDataFilterHelper[] tmp = GetProductMediaDataFilterHelper(ProductID);
            string[] ids = new string[tmp.Length];

            for(int i=0; i<tmp.Length; i++)
                ids[i] = tmp[i].MediaId.ToHexString();

            return ShopwareMedien.GetMedien(JsonSimpleFilter.CreateIDsFilterString(ids));
        }

        /// <summary>
        /// Filters only on productId and does not request it, so the rows carry id, mediaId and
        /// position.
        /// </summary>
        public static ShopwareProductMediaDataFilterHelper[] GetProductMediaDataFilterHelper(Guid ProductID)
        {
            string s;

            s = JsonEqualsFilter.CreateFilterString("productId", ProductID.ToHexString());

			return GetMediaIDs(s).ToArray();
        }

		/// <summary>
		/// Lädt ein Artikelmedium nach Artikel- und Medium-ID.
		/// </summary>
		public static ShopwareProductMediaDataFilterHelper LadenNachArtikelUndMedium(Guid ArtikelId, Guid MediaId)
		{
			try
			{
                // Both equalities go into one filter, so only the link between this exact product
                // and medium matches.
                string filter = JsonEqualsFilter.CreateFilterString(("productId", ArtikelId.ToHexString()), ("mediaId", MediaId.ToHexString()));

                var li = GetMediaIDs(filter);

				// Returns null when no link exists; if several match, only the first row returned
				// is used.
				if(li.Count == 0) return null;
				return li[0];
			}
			catch (Exception ex)
			{
				// Rethrows with the original stack trace. GetMediaIDs catches its own errors, so
				// only errors from building the filter get here; the return below only satisfies
				// C# flow analysis.
				ExceptionDispatchInfo.Capture(ex).Throw();
			}
            return null;
        }
        #endregion

        #region Factory
        /// <summary>
        /// With AutoSave true the result is the object Shopware returned, not tmp; with false it is
        /// an unsaved instance that has no server Id yet.
        /// </summary>
        public static ShopwareArtikelmedium Neu(Guid ProductId, Guid MediaId, long Position = 0, bool AutoSave = true)
		{
			var tmp = new ShopwareArtikelmedium()
			{
				MediaId = MediaId,
				Position = Position,
				ProductId = ProductId,
			};

			if (!AutoSave) return tmp;
			return tmp.Speichern_Neu_Obj();
		}
		#endregion
	}

	public class ShopwareProductMediaFilterHelper : Filter.ShopwareFilterHelper<ShopwareProductMediaDataFilterHelper>;

	/// <summary>
	/// One search row. Position is a string here, while the entity stores it as a long.
	/// </summary>
	public class ShopwareProductMediaDataFilterHelper : Filter.DataFilterHelper
	{
		#region Felder
		#region Shopware-spezifische Member

		/// <summary>
		/// Article ID.
		/// </summary>
		[JsonProperty("productId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public Guid ArtikelId;
        /// <summary>
        /// Attachment ID.
        /// </summary>
        [JsonProperty("mediaId")]
		[JsonConverter(typeof(CompressedGuidConverter))]
		public Guid MediaId;

		/// <summary>
		/// Position.
		/// </summary>
		[JsonProperty("position")]
		public string Position;
		#endregion

		#endregion        
	}
}
