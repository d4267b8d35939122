namespace Daten.Basis.Dms.ecoDms.DTOs
{
    using Daten.Basis.Dms.ecoDms.Converter;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Repräsentiert die Ordner in ecoDms.
    /// </summary>
    [JsonObject]
    public class EcoDmsFolder
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the schlagworte.
        /// Buzzwörter, sowas ähnliches wie tags.
        /// </summary>
        /// <value>
        /// The schlagworte.
        /// </value>
        [JsonProperty("buzzwords")]
        [JsonConverter(typeof(BuzzwordConverter))]
        public List<String> Schlagworte { get; set; }

        /// <summary>
        /// Gets a value indicating whether [ist aktiv].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ist aktiv]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty("active")]
        public Boolean IstAktiv { get; set; }

        /// <summary>
        /// Gets a value indicating whether [ist haupt ordner].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ist haupt ordner]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty("mainFolder")]
        public Boolean IstHauptOrdner { get; set; }

        /// <summary>
        /// Gets or sets the name of the werte.
        /// </summary>
        /// <value>
        /// The werte.
        /// </value>
        [JsonProperty("dataString")]
        public String DatenString { get; set; }

        /// <summary>
        /// Gets or sets the name of the schlüssel.
        /// </summary>
        /// <value>
        /// The schlüssel.
        /// </value>
        [JsonProperty("externalKey")]
        public String ExternerSchlüssel { get; set; }

        /// <summary>
        /// Gets or sets the name of the id.
        /// Die ID des Ordners.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [JsonProperty("oId")]
        [JsonConverter(typeof(NumberStringConverter))]
        public String ID { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// Der name des Ordners.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [JsonProperty("foldername")]
        public String Name { get; set; }
        #endregion
    }
}
