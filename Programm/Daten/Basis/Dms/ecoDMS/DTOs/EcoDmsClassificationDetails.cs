/*
 * Json.NET binding for one classification field: "fieldType" is turned into a System.Type by a
 * custom converter, and the raw value, content strings, field ID and name are kept alongside it.
 */
using System;
using Daten.Basis.Dms.ecoDms.Converter;
using Newtonsoft.Json;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonObject]
	public class EcoDmsClassificationDetails
	{
		[JsonProperty("fieldType")]
		[JsonConverter(typeof(EcoDmsClassificationFieldTypeConverter))]
		public Type Typ { get; set; }

		[JsonProperty("fieldValue")]
		public object Wert { get; set; }

		[JsonProperty("classificationContent")]
		public string[] KlassifizierungsInhalt { get; set; }

		[JsonProperty("fieldID")]
		public string ID { get; set; }

		[JsonProperty("fieldName")]
		public string Name { get; set; }
	}
}
