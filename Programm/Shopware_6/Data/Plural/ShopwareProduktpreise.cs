using Shopware_6.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shopware_6.Data.Plural
{
    using Interfaces;
    using Shopware_6.Data.Base;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Shopware Produkt-Preise aus Datenbank auslesen
    /// </summary>
    public static class ShopwareProduktpreise
    {
        #region Public-Methoden
        /// <summary>
        /// Liste aller Produkt Preise zu einer Produkt ID
        /// </summary>
        /// <param name="ProductId">Produkt ID</param>
        /// <returns>ReadOnlyCollection&lt;ShopwareArtikelpreis&gt;</returns>
        public static ReadOnlyCollection<ShopwareArtikelpreis> GetAllProductPricesById(Guid ProductId)
        {
            // An empty rule list leaves only the productId condition, so prices for every rule are
            // returned.
            Guid[] ids=GetProductPriceIDsByRuleIDs(ProductId, []);

            return AdminApi_Loader.GetAllObjects<ShopwareArtikelpreis>(ids);
        }
        /// <summary>
        /// Liste aller Produkt Preise zu einer Produkt ID und den Regeln
        /// </summary>
        /// <param name="ProductId">Produkt ID</param>
        /// <param name="RuleIDs">Regeln</param>
        /// <returns>ReadOnlyCollection&lt;ShopwareArtikelpreis&gt;</returns>
        public static ReadOnlyCollection<ShopwareArtikelpreis> GetAllProductPricesByRuleIds(Guid ProductId, Guid[] RuleIDs)
        {
            Guid[] ids=GetProductPriceIDsByRuleIDs(ProductId, RuleIDs);

            return AdminApi_Loader.GetAllObjects<ShopwareArtikelpreis>(ids);
        }
        /// <summary>
        /// Preis zu einer ProduktPriceID GUID
        /// </summary>
        /// <param name="ProductId">Produkt Preis ID</param>
        /// <returns>Singular.ShopwareArtikelpreis</returns>
        public static ShopwareArtikelpreis GetProductPrice(Guid ProductId)
        {
            return AdminApi_Loader.Load<ShopwareArtikelpreis>(ProductId);
        }
        /// <summary>
        /// Liste an Produktpreis IDs mit Filter durchsuchen
        /// 
        /// Filter Beispiel: 
        /// { 
        ///  "includes":{"product_price":["id","productId"]},
        ///  "filter":[{"type":"equals","field":"productId","value":"018cd1c9316671859b6b75fffaf3191a"}]
        /// } 
        /// </summary>
        /// <param name="Filter"></param>
        /// <returns>List&lt;ShopwareProductPriceDataFilterHelper&gt;</returns>
        public static List<ShopwareProductPriceDataFilterHelper> GetProductPriceIDs(string Filter="")
        {
            // Limits the response to id and productId, because only the price IDs are needed here.
            string includes=SearchHelper.CreateIncludes(
                "product_price", 
                ["id", "productId"]
                );

            // The helper returns the message and also hands the same message back through
            // requestMessage.
            var request = HttpHelper.CreateHttpRequestMessage(
                HttpRequest.Post,
                "search/product-price",
                SearchHelper.Join([Filter, includes]),
                out System.Net.Http.HttpRequestMessage requestMessage
                );

            try
            {
                HttpClientWrapper httpClient = HttpHelper.GetHttpClientWrapperJson();
                using Task<System.Net.Http.HttpResponseMessage> task = httpClient.HttpClient.SendAsync(request);

                // Blocks the calling thread until the response arrives.
                try
                {
                    task.Wait();
                }
                catch
                {
                    HttpHelper.ReturnHttpClientWrapperJson(httpClient);
                    throw;
                }

                System.Net.Http.HttpResponseMessage result = task.Result;

                // The wrapper is handed back once the response arrives; a failed send hands it
                // back above.
                HttpHelper.ReturnHttpClientWrapperJson(httpClient);

                // On a failed status the body is decoded for the message, then
                // EnsureSuccessStatusCode throws, and catch turns that into an empty list.
                if (!result.IsSuccessStatusCode)
                {
                    _ = AsyncHelper.DecodeHttpResponseMessage(result); // für Fehlermeldung
                    _ = result.EnsureSuccessStatusCode(); // für Fehlercode
                }

                // A 204 answer has no body, so it falls through to the empty result.
                if (result.StatusCode != System.Net.HttpStatusCode.NoContent)
                {
                    Task<string> conttask = result.Content.ReadAsStringAsync();

                    conttask.Wait();

                    return SearchHelper<ShopwareProductPriceDataFilterHelper, ShopwareProductPriceFilterHelper>.DataArrayEntpacken(conttask.Result);
                }
            }
            catch (Exception ex)
			{
				// Any error, whether network, HTTP status or parsing, is swallowed, so callers
				// cannot tell a failure from "no prices".
				_=ex.Message;
			}

			  return [];
        }
        /// <summary>
        /// PreisIDs (Preisgruppenspezifisch) zu einer ProduktID
        /// </summary>
        /// <param name="ProductID">Produkt ID</param>
        /// <param name="RuleIDs">Regelgruppen</param>
        /// <returns>Guid[]</returns>
        public static Guid[] GetProductPriceIDsByRuleIDs(Guid ProductID, Guid[] RuleIDs)
        {
			// Every condition becomes an equals filter on the hex form of the GUID.
			List<(string, object)> li=
			[
				("productId",GuidHelper.ToHexString(ProductID))
			];
			
			for (int i=0;i<RuleIDs.Length;i++)
            {
                // Guid.Empty entries are skipped, so they do not filter on an empty rule ID.
                if (RuleIDs[i]!=Guid.Empty)
                {
					// Each rule adds its own ruleId equals condition; how several of them are
					// combined is decided by JsonEqualsFilter.
					li.Add(("ruleId", GuidHelper.ToHexString(RuleIDs[i])));
				}
			}

            List<ShopwareProductPriceDataFilterHelper> list= GetProductPriceIDs(JsonEqualsFilter.CreateFilterString([..li]));

            int x=0;
            // The helper items are copied into an IGuid array so that GuidHelper.GetIDs can pull
            // out their IDs.
            IGuid[] result= new IGuid[list.Count];

			foreach (ShopwareProductPriceDataFilterHelper item in list)
			{
				result[x] = item;

                x++;
			}

			return GuidHelper.GetIDs(result);
        }
        #endregion
    }
}
