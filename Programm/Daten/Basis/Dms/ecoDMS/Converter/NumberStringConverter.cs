using Newtonsoft.Json;
using System;

namespace Daten.Basis.Dms.ecoDms.Converter
{
	/// <summary>
	/// Konvertierung eine JSON Zahl in String.
	/// </summary>
	public class NumberStringConverter : JsonConverter
	{
		/// <inheritdoc />
		public override bool CanConvert(Type ObjektTyp) => ObjektTyp == typeof(string);

		/// <inheritdoc />
		public override object ReadJson(JsonReader Reader, Type ObjektTyp, object ExistierenderWert, JsonSerializer Serializer) => Reader.Value?.ToString();

		/// <inheritdoc />
		public override void WriteJson(JsonWriter Writer, object Value, JsonSerializer Serializer) => Writer.WriteValue(Value.ToString());
	}
}
