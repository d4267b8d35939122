/*
 * Converts Guid and Guid? fields for Newtonsoft. On reading, a JSON null or blank string becomes
 * null for Guid? and Guid.Empty for Guid; any other text goes to Guid.Parse, which accepts it with
 * or without hyphens and throws on anything else. On writing, it always emits the hyphen-free "N"
 * form, or null for a non-Guid value.
 */
using Newtonsoft.Json;
using System;

namespace Shopware_6.Json
{
	/// <summary>
	/// Schreibt GUIDs im "vollen Format" von Shopware (32 Hex-Ziffern ohne Bindestriche, klein) und liest beide Schreibweisen.
	/// </summary>
	public class CompressedGuidConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
			=> objectType == typeof(Guid) || objectType == typeof(Guid?);

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return objectType == typeof(Guid?) ? null : Guid.Empty;

			var s = reader.Value?.ToString();

			if (string.IsNullOrWhiteSpace(s))
				return objectType == typeof(Guid?) ? null : Guid.Empty;

			return Guid.Parse(s);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is Guid g)
				writer.WriteValue(g.ToString("N"));
			else
				writer.WriteNull();
		}
	}
}
