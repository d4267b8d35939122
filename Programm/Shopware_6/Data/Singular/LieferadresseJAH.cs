namespace Shopware_6.Data.Singular
{
    using System;
    using Newtonsoft.Json;
    using Shopware_6.Data.Base;

    /// <summary>
    /// Paginatormeldung Lieferdaten.
    /// Paginator speziell für LieferAdressen.
    /// Wird als Liste (Array mit Data etc.) geliefert.
    /// </summary>
    public class LieferAdresseJAH : JArrayHelperBase
    {
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        [JsonProperty("data")]
        public Lieferdaten[] Data { get; set; } = [];
    }
}
