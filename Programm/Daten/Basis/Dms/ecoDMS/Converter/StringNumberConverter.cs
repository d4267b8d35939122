using Newtonsoft.Json;
using System;

namespace Daten.Basis.Dms.ecoDms.Converter
{
	/// <summary>
	/// Konvertierung eines JSON String in Zahl.
	/// </summary>
	public class StringNumberConverter : JsonConverter
	{
		/// <inheritdoc />
		public override bool CanConvert(Type ObjektTyp) => ObjektTyp == typeof(string);

		/// <inheritdoc />
		public override object ReadJson(JsonReader Reader, Type ObjektTyp, object ExistierendeWert, JsonSerializer Serializer) => Convert.ToInt32(Reader.Value.ToString());

		/// <inheritdoc />
		public override void WriteJson(JsonWriter Writer, object Wert, JsonSerializer Serializer) => Writer.WriteValue(Wert.ToString());
	}
}
