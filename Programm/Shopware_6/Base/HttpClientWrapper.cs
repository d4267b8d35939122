/*
 * Holds a pooled HttpClient, whether it carries the standard-language header, and a sequence
 * number taken under a static lock from a counter that goes up by one for each wrapper created.
 */
using System.Net.Http;

namespace Shopware_6.Base
{
    /// <summary>
    /// ist nur eine Karteikarte für die Pool-Benutzung
    /// </summary>
    public class HttpClientWrapper
    {
        private static int _counter_ = 0;
        private static object _locker_ = new object();

        public HttpClient HttpClient;

        // ReSharper disable once InconsistentNaming
        public HttpClientWrapper(HttpClient httpClient, bool mitStandardSprache)
        {
            lock (_locker_)
                Counter = _counter_ = _counter_ + 1;
            HttpClient = httpClient;
            MitStandardSprache = mitStandardSprache;
        }

        public bool MitStandardSprache { get; }
        public int Counter { get; }
    }
}
