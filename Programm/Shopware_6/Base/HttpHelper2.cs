/*
 * Fetches a Shopware API scope at Triade.Master.HostApiUri plus Scope and an optional range.
 * AllObjects borrows an authorized standard-language client from HttpHelper's pool, runs
 * SyncHelper.GetHelper synchronously and then hands the client back.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Shopware_6.Base
{
    public class HttpHelper2<T>
    {
        public static (HttpResponseMessage response, object value) AllObjects(string Scope,
            ShopwareDeliveryRangeUrl Range = null)
        {
            var hc = HttpHelper.GetHttpClientWrapperJson();
            var r = getObjects(Scope, hc.HttpClient, Range);
            HttpHelper.ReturnHttpClientWrapperJson(hc);
            return r;
        }

        private static (HttpResponseMessage response, object value) getObjects(string Ccope,
            HttpClient HttpClient, ShopwareDeliveryRangeUrl Range = null)
        {
            var triade = Triade.Master;
            var URL = triade.HostApiUri + Ccope;
            // The range is appended in its string form directly after the scope.
            if (Range != null) URL += $"{Range}";

            return SyncHelper.GetHelper(triade, HttpClient, URL);
        }

        /// <summary>
        /// Builds the same URL as getObjects but awaits AsyncHelper.GetHelperAsync with the
        /// caller's client.
        /// </summary>
        private static async Task<(HttpResponseMessage response, object value)> getObjectsAsync(string Scope,
            HttpClient HttpClient, ShopwareDeliveryRangeUrl Range = null)
        {
            var triade = Triade.Master;
            var URL = triade.HostApiUri + Scope;
            if (Range != null) URL += $"{Range}";

            return await AsyncHelper.GetHelperAsync(triade, HttpClient, URL);
        }
    }
}
