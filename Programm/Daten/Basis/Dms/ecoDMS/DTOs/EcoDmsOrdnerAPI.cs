/*
 * Maps an ecoDMS folder JSON object to C# properties, using converters for the space-separated
 * buzzwords and the numeric folder ID.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonObject]
	public class EcoDmsOrdnerAPI
	{
		[JsonProperty("buzzwords")]
		[JsonConverter(typeof(Converter.BuzzwordConverter))]
		public List<string> Schlagworte { get; set; }

		[JsonProperty("active")]
		public bool IstAktiv { get; set; }

		[JsonProperty("mainFolder")]
		public bool IstHauptOrdner { get; set; }

		[JsonProperty("dataString")]
		public string DatenString { get; set; }

		[JsonProperty("externalKey")]
		public string ExternerSchlüssel { get; set; }

		/// <summary>
		/// The oId arrives as a JSON number and is held as a string; a JSON null yields null.
		/// </summary>
		[JsonProperty("oId")]
		[JsonConverter(typeof(Converter.NumberStringConverter))]
		public string ID { get; set; }

		[JsonProperty("foldername")]
		public string Name { get; set; }
	}
}
