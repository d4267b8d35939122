/*
 * Abstract base for document-management clients that adds a request cache and Task-returning
 * versions of the synchronous HTTP calls inherited from ApiBaseClient. Each async method runs the
 * blocking call on a thread-pool thread through Task.Run.
 */
using Newtonsoft.Json.Serialization;
using System.IO.Abstractions;
using Tools._Caching;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Daten.Basis.Dms.ecoDms.DTOs;
using Newtonsoft.Json.Linq;
using Logik.Web.REST;

namespace Logik.Basis.Dms
{
    public abstract class DmsBaseClient : ApiBaseClient
    {
        public abstract Task TesteVerbindungAsync();

        public DmsBaseClient(HttpClient Client, IFileSystem DateiSystem = null) : base(Client, DateiSystem)
        {
        }

        /// <summary>
        /// Each client gets its own cache, and the Cache property exposes this same object.
        /// </summary>
        protected readonly RestRequestCache anfrageCache = new RestRequestCache(5);
        /// <summary>
        /// Clears the cache when the garbage collector finalizes the client, which happens on the
        /// finalizer thread at no fixed time.
        /// </summary>
        ~DmsBaseClient()
        {
            anfrageCache.ClearAll();
        }

        public RestRequestCache Cache => anfrageCache;

        #region Asynchrone Aufrufe über die synchronen des ApiBaseClient
        /// <summary>
        /// Because this hides the base Get with new, a caller holding an ApiBaseClient reference
        /// still reaches the synchronous version.
        /// </summary>
        public new Task<HttpResponseMessage> Get(string URL, bool JsonHeaderHinzufügen = false) => Task.Run(() => base.Get(URL, JsonHeaderHinzufügen));
        public Task<byte[]> GetBytesAsync(string URL) => Task.Run(() => GetBytes(URL));
        public Task<T> GetDtoAsync<T>(string URL) => Task.Run(() => GetDto<T>(URL));
        public Task<T[]> GetDtoArrayAsync<T>(string URL) => Task.Run(() => GetDtoArray<T>(URL));
        public Task<string> GetStringAsync(string URL, bool JsonHeaderHinzufügen = false) => Task.Run(() => GetString(URL, JsonHeaderHinzufügen));
        public Task<string> PostDateiAsync(string URL, string DateiPfad, string DateiName, bool Kreisbrecher = true) => Task.Run(() => PostDatei(URL, DateiPfad, DateiName, Kreisbrecher));
        public Task<string> PostObjektAlsJsonAsync(string URL, object Objekt) => Task.Run(() => PostObjektAlsJson(URL, Objekt));
        #endregion
    }
}
