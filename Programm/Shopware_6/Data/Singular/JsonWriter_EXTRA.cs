/*
 * Writes single members of an object into a Newtonsoft JTokenWriter by JSON name. A Reflektor's
 * lookup tables map the JSON name to a member name, and the member name to its PropertyInfo or
 * FieldInfo. The writer is either created new or handed in by the caller, so several calls, even
 * for different objects, can build one token tree.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using System.Reflection;

namespace Shopware_6.Data.Singular
{
    public class JsonWriter_EXTRA
    {
        private JTokenWriter jtw;
        private object obJect;
        public JsonWriter_EXTRA(object Value)
        {
            jtw = new JTokenWriter();
            obJect = Value;
        }
        public JsonWriter_EXTRA(JTokenWriter Jtw, object Value)
        {
            jtw = Jtw;
            obJect = Value;
        }
        /// <summary>
        /// Returns false and writes nothing when the name is not in dictJsonTranslateRev or the
        /// value is null, so null members are left out rather than written as null.
        /// </summary>
        public bool WriteJsonKvp(Reflektor Reflektor, string JsonOrMemberName)
        {
            if (Reflektor.dictJsonTranslateRev.TryGetValue(JsonOrMemberName, out string memberName))
            {
                object wert = null;
                FieldInfo fi = null;
                PropertyInfo pi;
                // Properties are looked up first; the field table is only checked when no property
                // matches.
                if (Reflektor.dictJsonPropStc.TryGetValue(memberName, out pi))
                {
                    wert = pi.GetValue(obJect);
                }
                else if (Reflektor.dictJsonFieldStc.TryGetValue(memberName, out fi))
                {
                    wert = fi.GetValue(obJect);
                }
                if (wert != null)
                {
                    jtw.WritePropertyName(JsonOrMemberName);
                    if (wert is System.Guid Guid)
                    {
                        /// Dieser Typkonflikt ist Absicht. Umwandlung von Guid in string beim Schreiben
                        /// Dieser Typkonflikt ist Absicht da der Converter, falls gesetzt, bis auf weiteres keine aufrufe bekommt.
                        jtw.WriteValue(Guid.ToHexString());
                    }
                    else if ((fi != null && fi.FieldType.IsArray) || (pi != null && pi.PropertyType.IsArray))
                    {
                        // The is-array check uses the declared member type; a value that is not a
                        // System.Array writes nothing, yet the method still returns true.
                        var jsonObjecte = wert as System.Array;
                        if (jsonObjecte != null)
                        {
                            jtw.WriteStartArray();
                            for (int i = 0; i < jsonObjecte.Length; ++i)
                            {
                                // Only elements implementing IToJsonString write themselves; any
                                // other element is dropped from the array.
                                if (jsonObjecte.GetValue(i) is IToJsonString jO)
                                    jO.ToJsonString(jtw);
                            }
                            jtw.WriteEndArray();
                        }
                    }
                    else
                    {
                        // Every other value goes straight to WriteValue, so no JsonConverter
                        // attribute on the member is applied.
                        jtw.WriteValue(wert);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
