using Newtonsoft.Json;

namespace Shopware_6.Data.Filter
{
	/// <summary>
	/// Eine Filterbedingung auf ein Feld; geschrieben als {"type":"equals","field":…,"value":…}.
	/// </summary>
	public class WilderFilter
	{
		[JsonProperty("field")]
		public string Feld;

		[JsonIgnore]
		public WfParameter_Equals Parameter_Equals;

		[JsonProperty("type")]
		public string Typ => Parameter_Equals != null ? "equals" : null;

		[JsonProperty("value")]
		public object Wert => Parameter_Equals?.Wert;
	}
}
