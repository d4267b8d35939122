/*
 * Loads Shopware Admin API entities over HTTP and turns the JSON replies into typed objects. Each
 * entity type T supplies its URL fragment through UrlTerm. The loaders build the address from
 * Triade.Master.HostApiUri and fetch it through SyncHelper or AsyncHelper. They unwrap the JSON
 * "data" member through DataObject or DataArrayObject. Loaded objects that implement
 * IObjectLoaderPostSupport get OnPostLoading invoked after deserialization. The overloads without
 * an HttpClient parameter take a JSON HttpClient wrapper from HttpHelper and hand it back after
 * the call.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Shopware_6.Data.Interfaces;


// Design-Entscheidung: Sämtliche GUID-Referenzen werden wie im folgenden Beispiel immer im "vollen Format" gehalten.

// Beispiel:
//   00112233445566778899aabbccddeeff

namespace Shopware_6.Base
{
    public static class AdminApi_Loader
    {
        public interface IObjectLoaderSupport2<T>
        {
            T GetObject(Guid ID);
        }

        /// <summary>
        /// A fresh T serves only as the object whose GetObject is called once per ID. IDs for which
        /// GetObject yields null are dropped, so the result can be shorter than Guids, and a null
        /// Guids array throws at Guids.Length.
        /// </summary>
        public static ReadOnlyCollection<T> GetAllObjects<T>(Guid[] Guids) where T : IObjectLoaderSupport2<T>, new()
        {
            var src = new T();
            var lst = new List<T>();
            var length = Guids.Length;

            for (int ii = 0; ii < length; ii++)
            {
                var obj = src.GetObject(Guids[ii]);

                if (obj != null)
                {
                    lst.Add(obj);
                }
            }

            return lst.AsReadOnly();
        }

        public static T Load<T>(string ObjectId, bool Caching = true) where T : class, IObjectLoaderSupport, new()
        {
            var HttpClientWrapper = HttpHelper.GetHttpClientWrapperJson();
            var result = AdminApi_Loader.Load<T>(HttpClientWrapper.HttpClient, ObjectId);

            // Rückgabe
            HttpHelper.ReturnHttpClientWrapperJson(HttpClientWrapper);
            return result;
        }

        /// <summary>
        /// The ID is turned into the 32-character hex form used in the request URL.
        /// </summary>
        public static T Load<T>(Guid ID) where T : class, IObjectLoaderSupport, new()
        {
            var HttpClientWrapper = HttpHelper.GetHttpClientWrapperJson();
            var result = AdminApi_Loader.Load<T>(HttpClientWrapper.HttpClient, GuidHelper.ToHexString(ID));

            // Rückgabe
            HttpHelper.ReturnHttpClientWrapperJson(HttpClientWrapper);
            return result;
        }

        /// <summary>
        /// Requests HostApiUri + UrlTerm + "/" + ObjectId. If Item2 of the reply is not a JObject
        /// or holds no data, null is returned.
        /// </summary>
        public static T Load<T>(HttpClient HttpClient, string ObjectId) where T : class, IObjectLoaderSupport, new()
        {
            var _loader = new T();
            var triade = Triade.Master;
            var result = SyncHelper.GetHelper(triade, HttpClient, triade.HostApiUri + _loader.UrlTerm + "/" + ObjectId);

            try
            {
                T loader = ((result.Item2 as JObject)?.ToObject<DataObject<T>>())?.Data;

                if (loader is IObjectLoaderPostSupport ols) ols.OnPostLoading.Invoke();

                return loader;
            }
            catch (Exception ex)
            {
                // This rethrows with the original stack trace kept. The return below is never
                // reached and only gives the method the return path the language requires.
                ExceptionDispatchInfo.Capture(ex).Throw();
                return null;
            }
        }

        public static T[] LoadArray<T>(Guid ObjectId) where T : class, IObjectLoaderSupport, new()
        {
            var HttpClientWrapper = HttpHelper.GetHttpClientWrapperJson();
            var Task_ = LoadArrayAsync<T>(HttpClientWrapper.HttpClient, ObjectId);
            // Blocks until the async load finishes; cancelling Triade.Master.Cts makes Wait throw
            // OperationCanceledException here.
            Task_.Wait(Triade.Master.Cts.Token);
            var result = Task_.Result;

            // Rückgabe
            HttpHelper.ReturnHttpClientWrapperJson(HttpClientWrapper);
            return result;
        }

        public static async Task<T[]> LoadArrayAsync<T>(HttpClient HttpClient, Guid ObjectId) where T : class, IObjectLoaderSupport, new()
        {
            return await LoadArrayAsync<T>(HttpClient, GuidHelper.ToHexString(ObjectId));
        }

        public static async Task<T[]> LoadArrayAsync<T>(HttpClient HttpClient, string ObjectId) where T : class, IObjectLoaderSupport, new()
        {
            var helper = new T();
            var triade = Triade.Master;
            // Unlike the single-object loaders, UrlTerm is used here as a format string, so
            // ObjectId fills its {0} placeholder instead of being appended after a slash.
            var url = triade.HostApiUri + string.Format(helper.UrlTerm, ObjectId);
            var result = await AsyncHelper.GetHelperAsync(triade, HttpClient, url);

            try
            {
                // A reply that is not an object or has no data yields an empty array, never null.
                var loader = ((result.Item2 as JObject)?.ToObject<DataArrayObject<T>>())?.Data ?? Array.Empty<T>();

                // The interface check is made once, on the fresh instance of T; each deserialized
                // item then gets its own OnPostLoading call.
                if (helper is IObjectLoaderPostSupport)
                {
                    foreach (T current in loader)
                    {
                        (current as IObjectLoaderPostSupport)?.OnPostLoading.Invoke();
                    }
                }

                return loader;
            }
            catch (Exception ex)
            {
                _ = ex.Message;
                throw;
            }
        }

        public static async Task<T> LoadAsync<T>(HttpClient HttpClient, string ObjectId) where T : class, IObjectLoaderSupport, new()
        {
            var helper = new T();
            var triade = Triade.Master;
            // Uses the same URL and unwrapping as the synchronous Load(HttpClient, string), but
            // awaits the request.
            var result = await AsyncHelper.GetHelperAsync(triade, HttpClient, triade.HostApiUri + helper.UrlTerm + "/" + ObjectId);

            try
            {
                var loader = ((result.Item2 as JObject)?.ToObject<DataObject<T>>())?.Data;

                if (loader is IObjectLoaderPostSupport ols) ols.OnPostLoading.Invoke();

                return loader;
            }
            catch (Exception ex)
            {
                _ = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Maps a list reply: "data" holds the entities and "total" the count the API reports.
        /// </summary>
        public class DataArrayObject<T>
        {
            [JsonProperty("data")] public T[] Data;
            [JsonProperty("total")] public Int64 Total;
        }

        public class DataObject<T>
        {
            [JsonProperty("data")] public T Data;
        }
    }
}
