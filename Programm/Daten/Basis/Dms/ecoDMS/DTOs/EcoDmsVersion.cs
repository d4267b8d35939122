using System;
using Daten.Basis.Dms.ecoDms.Converter;
using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
    /// <summary>
    /// Version of the Eco Dms
    /// </summary>
    [JsonObject]
    public class EcoDmsVersion : IComparable<EcoDmsVersion>
    {
        /// <summary>
        /// Addition number in case of hotfix
        /// </summary>
        [JsonProperty("patchLevel"), JsonConverter(typeof(StringNumberConverter))]
        public int Patch { get; set; }
        /// <summary>
        /// Major Version number.
        /// </summary>
        [JsonProperty("version"), JsonConverter(typeof(StringNumberConverter))]
        public int Version { get; set; }
        /// <summary>
        /// Minor Version number
        /// </summary>
        [JsonProperty("revision"), JsonConverter(typeof(StringNumberConverter))]
        public int Revision { get; set; }
        /// <summary>
        /// The Version as Text e. g. 4.7.0.0
        /// </summary>
        [JsonProperty("fullVersion")]
        public string VollVersion { get; set; }

        /// <summary>
        /// compares the version with another version
        /// </summary>
        /// <param name="Anderes">the version to compare</param>
        /// <returns>compare result</returns>
        public int CompareTo(EcoDmsVersion Anderes)
        {
            // Parts are compared as integers, most significant first, so 4.10 ranks above 4.9
            // where a text comparison would not. For 4.7.2 against 4.7.10, Version and Revision
            // are equal and Patch decides: 2 < 10 gives a negative result. VollVersion plays no
            // part in the ordering.
            var diff = Version.CompareTo(Anderes.Version);
            if (diff != 0) return diff;
            diff = Revision.CompareTo(Anderes.Revision);
            if (diff != 0) return diff;
            diff = Patch.CompareTo(Anderes.Patch);
            return diff;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Returns the server's text as received rather than building it from the three
            // numbers, so it may show more parts than are compared.
            return VollVersion;
        }

        /// <summary>
        /// check if the actual version is less than the other version
        /// </summary>
        /// <param name="actual">actual version</param>
        /// <param name="other">other version</param>
        /// <returns>true if actual is less than other</returns>
        public static bool operator <(EcoDmsVersion actual, EcoDmsVersion other) => actual.CompareTo(other) < 0;
        /// <summary>
        /// check if the actual version is greater than the other version
        /// </summary>
        /// <param name="actual">actual version</param>
        /// <param name="other">other version</param>
        /// <returns>true if actual is greater than other</returns>
        public static bool operator >(EcoDmsVersion actual, EcoDmsVersion other) => actual.CompareTo(other) > 0;
    }
}
