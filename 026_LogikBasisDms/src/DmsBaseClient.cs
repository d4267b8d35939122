using Newtonsoft.Json.Serialization;
using System.IO.Abstractions;
using Tools._Caching;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Daten.Basis.Dms.ecoDms.DTOs.Responses;
using Daten.Basis.Dms.ecoDms.DTOs;
using Newtonsoft.Json.Linq;
using Logik.Web.REST;

namespace Logik.Basis.Dms
{
    /// <summary>
    /// Base for document management clients; each subclass supplies its own connection test, while
    /// the shared request cache is created per instance.
    /// </summary>
    public abstract class DmsBaseClient : ApiBaseClient
    {
        public abstract Task TesteVerbindungAsync();

        public DmsBaseClient(HttpClient Client, IFileSystem DateiSystem = null) : base(Client, DateiSystem)
        {
        }

        /// <summary>
        /// Cache holds at most five recent requests.
        /// </summary>
        protected readonly RestRequestCache anfrageCache = new RestRequestCache(5);
        /// <summary>
        /// Clears the cache when the finalizer runs.
        /// </summary>
        ~DmsBaseClient()
        {
            anfrageCache.ClearAll();
        }

        public RestRequestCache Cache => anfrageCache;
    }
}
