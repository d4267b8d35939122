using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Daten.Basis.Dms.ecoDms.Converter
{
	/// <summary>
	/// Konvertierung der EcoDms Schlagworte zwischen EcoDms Sting mit Leerzeichen getrennt und C# List<string>.
	/// </summary>
	public class BuzzwordConverter : JsonConverter
	{

		/// <inheritdoc />
		public override bool CanConvert(Type ObjektTyp) => ObjektTyp == typeof(string);

		/// <inheritdoc />
		public override object ReadJson(JsonReader Reader, Type ObjektTyp, object ExistierenderWert, JsonSerializer Serializer) => Reader.Value.ToString().Split(' ').ToList();

		/// <inheritdoc />
		public override void WriteJson(JsonWriter Writer, object Value, JsonSerializer Serializer)
		{
			// Joining with a single space reverses the split in ReadJson. A word that contains a
			// space would come back as two words.
			var o = (List<string>)Value;
			Writer.WriteValue(string.Join(" ", o));
		}

	}
}
