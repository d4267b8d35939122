/*
 * An LruCache of strings whose capacity is passed straight through.
 */
using Tools._Caching;

namespace Logik.Web.REST
{
    public class RestRequestCache : LruCache<string>
    {
        public RestRequestCache(int Kapazität) : base(Kapazität)
        {
        }
    }
}
