using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Base
{
	/// <summary>
	/// Ein Eintrag einer Antwort im Format "application/vnd.api+json": ID, Typ und die Attribute getrennt.
	/// </summary>
	public class VndJson
	{
		[JsonProperty("id"), JsonConverter(typeof(CompressedGuidConverter))]
		public Guid Id;

		[JsonProperty("type")]
		public string Type;

		[JsonProperty("attributes")]
		public JObject Attribute;
	}
}
