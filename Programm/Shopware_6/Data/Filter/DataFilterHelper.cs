using Newtonsoft.Json;
using Shopware_6.Data.Interfaces;
using Shopware_6.Json;
using System;
using System.Collections.Generic;

namespace Shopware_6.Data.Filter
{
	/// <summary>
	/// Ein Eintrag eines Suchergebnisses, von dem nur wenige Felder (mindestens die ID) geholt werden.
	/// </summary>
	public class DataFilterHelper : IGuid
	{
		/// <summary>
		/// Serialisierung ohne Null-Werte, für Suchkörper.
		/// </summary>
		public static readonly JsonSerializerSettings JssIgnoreNull = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

		[JsonProperty("id"), JsonConverter(typeof(CompressedGuidConverter))]
		public Guid Guid { get; set; }

		/// <summary>
		/// Ein vollständiger Suchkörper: Filter, Seitengröße und Seite.
		/// </summary>
		public class SwFilterHeader
		{
			[JsonProperty("filter")]
			public List<WilderFilter> Filter;

			[JsonProperty("limit")]
			public int? Limit;

			[JsonProperty("page")]
			public int? Page;
		}
	}
}
