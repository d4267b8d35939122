/*
 * Holds ecoDMS API access counters read from JSON.
 */
using Newtonsoft.Json;


namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonObject]
	public class EcoDmsStatistics
	{
		[JsonProperty("downloadCount")]
		public int DownloadCount { get; set; }

		[JsonProperty("maxCount")]
		public int MaxZugriffe { get; set; }

		[JsonProperty("uploadCount")]
		public int UploadCount { get; set; }

		/// <summary>
		/// Derived and not serialized: maxCount 100 with 30 downloads and 20 uploads leaves 50; the
		/// result can go negative.
		/// </summary>
		[JsonIgnore]
		public int VerbleibeneZugriffe => MaxZugriffe - DownloadCount - UploadCount;
	}
}
