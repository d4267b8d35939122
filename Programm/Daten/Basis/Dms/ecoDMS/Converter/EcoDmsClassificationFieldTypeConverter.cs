/*
 * Reads an ecoDMS classification field type name from JSON and returns the matching .NET Type,
 * falling back to string for unknown names; writing is not supported and throws.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Daten.Basis.Dms.ecoDms.Converter
{
	/// <summary>
	/// Konvertierung der EcoDms Type zu C# Datentyp.
	/// </summary>
	public class EcoDmsClassificationFieldTypeConverter : JsonConverter
	{
		/// <summary>
		/// Lookup from the ecoDMS field type name to the .NET type; keys match case-sensitively, so
		/// "eco_DateField" gives DateTime but "eco_datefield" does not.
		/// </summary>
		private static Dictionary<string, Type> ecoTypes = new Dictionary<string, Type>
		{
			{"eco_TextField", typeof(string) },
			{"eco_ComboBox", typeof(object) },
			{"eco_DateField", typeof(DateTime) },
			{"eco_CheckBox", typeof(bool) },
			{"eco_Numeric", typeof(decimal) },
		};


		/// <inheritdoc />
		public override bool CanConvert(Type ObjektTyp) => ObjektTyp.IsAssignableFrom(typeof(string));

		/// <inheritdoc />
		public override object ReadJson(JsonReader Reader, Type ObjektTyp, object ExistierenderWert, JsonSerializer Serializer)
		{
			if (ecoTypes.TryGetValue(Reader.Value.ToString(), out Type t))
			{
				return t;
			}

			// Any name not in the table, including a differently cased one, is treated as text.
			return typeof(string);
		}

		/// <inheritdoc />
		public override void WriteJson(JsonWriter Writer, object Value, JsonSerializer Serializer) => throw new NotSupportedException();
	}
}
