/*
 * Lets Json.NET keep strings Base64-encoded in JSON: CanConvert accepts only the String type,
 * ReadJson passes each read value through VonBase64, and WriteJson writes ZuBase64 of the value.
 */
using Newtonsoft.Json;
using System;
using WindowsControlLibrary.Misc;

namespace Daten.Basis.Dms.ecoDMS.Converter
{
  internal class Base64StringConverter : JsonConverter
  {
    public override bool CanConvert(Type ObjektTyp)
    {
      return ObjektTyp == typeof(String);
    }

    /// <summary>
    /// Values read from JSON are decoded from Base64 and written back Base64-encoded.
    /// </summary>
    public override object ReadJson(JsonReader Reader, Type ObjektTyp, object ExistierenderWert, JsonSerializer Serializer)
    {
      // A JSON null stays null and is never passed to VonBase64.
      if (Reader.Value == null)
        return null;
      return Reader.Value.ToString().VonBase64();
    }

    public override void WriteJson(JsonWriter Writer, object Value, JsonSerializer Serializer)
    {
      var encoded = Value.ToString().ZuBase64();
      Writer.WriteValue(encoded);
    }
  }
}
