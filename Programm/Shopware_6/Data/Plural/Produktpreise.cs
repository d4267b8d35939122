/*
 * Finds product prices by product and optional rule ids: GetProductPriceIDsByRuleIDs builds an
 * equals filter, GetProductPriceIDs posts it to the product-price search route and unpacks only id
 * and productId, and the ids are then loaded as full Artikelpreis objects through AdminApi_Loader.
 * The search blocks on the HTTP call and turns any failure into an empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Shopware_6.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Singular;
using Shopware_6.Data.Singular.Aufgabe;
using Shopware_6.Data.Singular.DatenSync;
using Shopware_6.Data.Singular.Shopware.ShopSync;

namespace Shopware_6.Data.Plural
{
    public static class Produktpreise
    {
        public static ReadOnlyCollection<Artikelpreis> GetAllProductPricesById(Guid ProductId)
        {
            // An empty rule array leaves only the productId condition in the filter.
            Guid[] ids = GetProductPriceIDsByRuleIDs(ProductId, Array.Empty<Guid>());
            return AdminApi_Loader.GetAllObjects<Artikelpreis>(ids);
        }

        public static ReadOnlyCollection<Artikelpreis> GetAllProductPricesByRuleIds(Guid ProductId, Guid[] RuleIDs)
        {
            Guid[] ids = GetProductPriceIDsByRuleIDs(ProductId, RuleIDs);
            return AdminApi_Loader.GetAllObjects<Artikelpreis>(ids);
        }

        public static Artikelpreis GetProductPrice(Guid ProductId)
        {
            // The argument is passed straight to Load as the id of the price record itself.
            Artikelpreis result = AdminApi_Loader.Load<Artikelpreis>(ProductId);
            return result;
        }

        public static List<ProductPriceDataFilterHelper> GetProductPriceIDs(string Filter = "")
        {
            // Limiting the response to id and productId keeps the search reply small; full records
            // are fetched afterwards by id.
            string includes = SearchHelper.CreateIncludes("product_price", new List<string> { "id", "productId" });
            string route = "search/product-price";
            string Content = SearchHelper.Join(new List<string> { Filter, includes });
            HttpRequestMessage hrm = HttpHelper.CreateHttpRequestMessage(
                HttpRequest.Post,
                route,
                Content,
                out HttpRequestMessage _);

            try
            {
                // The client wrapper is borrowed from a pool and returned on both paths: in the
                // catch before rethrowing, and right after a successful wait.
                HttpClientWrapper hcw = HttpHelper.GetHttpClientWrapperJson();
                using (Task<HttpResponseMessage> task = hcw.HttpClient.SendAsync(hrm))
                {
                    try
                    {
                        task.Wait();
                    }
                    catch
                    {
                        HttpHelper.ReturnHttpClientWrapperJson(hcw);
                        throw;
                    }
                    HttpResponseMessage httpResponseMessage = task.Result;
                    HttpHelper.ReturnHttpClientWrapperJson(hcw);
                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        // After the failed response is decoded, EnsureSuccessStatusCode throws;
                        // the outer catch takes it and the method returns an empty list.
                        AsyncHelper.DecodeHttpResponseMessage(httpResponseMessage);
                        httpResponseMessage.EnsureSuccessStatusCode();
                    }

                    // A 204 No Content reply skips unpacking and falls through to the empty list.
                    if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.NoContent)
                    {
                        Task<string> responseContents_task = httpResponseMessage.Content.ReadAsStringAsync();
                        responseContents_task.Wait();
                        return SearchHelper<ProductPriceDataFilterHelper, ProductPriceFilterHelper>.DataArrayEntpacken(responseContents_task.Result);
                    }
                }
            }
            catch (Exception e)
            {
                string x = e.Message;
            }

            return new List<ProductPriceDataFilterHelper>();
        }

        public static Guid[] GetProductPriceIDsByRuleIDs(Guid ProductID, Guid[] RuleIDs)
        {
            List<(string, object)> values = new List<(string, object)>
        {
            ("productId", ProductID.ToHexString())
        };
            for (int i = 0; i < RuleIDs.Length; i++)
            {
                // Guid.Empty entries are skipped; for example, rules {A, Empty, B} add two ruleId
                // conditions next to the productId one.
                if (RuleIDs[i] != Guid.Empty)
                {
                    values.Add(("ruleId", RuleIDs[i].ToHexString()));
                }
            }

            string filter = JsonEqualsFilter.CreateFilterString(values.ToArray());
            List<ProductPriceDataFilterHelper> list = GetProductPriceIDs(filter);
            int index = 0;
            // Each helper is copied into an IGuid array so the GetIDs extension can extract the
            // ids; an empty search result gives an empty Guid array.
            IGuid[] ids = new IGuid[list.Count];
            foreach (ProductPriceDataFilterHelper item in list)
            {
                ids[index] = item;
                index++;
            }

            return ids.GetIDs();
        }
    }
}
