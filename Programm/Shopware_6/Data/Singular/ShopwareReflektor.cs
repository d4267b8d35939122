/*
 * Builds lookup tables for one type by reflection over its instance properties and fields, public
 * and non-public, that carry a JsonPropertyAttribute. Members are keyed by their C# name. When the
 * attribute gives a JSON name, the forward table maps member name to JSON name and the reverse
 * table maps it back. Members marked NotExportableAttribute or NonSerializedAttribute are left
 * out, but properties and fields handle that differently. All tables are filled in the
 * constructor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Shopware_6.Data.Singular
{
    public class ShopwareReflektor
    {
        /// <summary>
        /// Properties and fields have separate member tables but share both translation tables, so
        /// any two members with the same JSON name make the second Add to the reverse table throw
        /// an ArgumentException.
        /// </summary>
        public readonly Dictionary<string, PropertyInfo> dictJsonPropStc = new Dictionary<string, PropertyInfo>();
        public readonly Dictionary<string, FieldInfo> dictJsonFieldStc = new Dictionary<string, FieldInfo>();
        public readonly Dictionary<string, string> dictJsonTranslateFwd = new Dictionary<string, string>();
        public readonly Dictionary<string, string> dictJsonTranslateRev = new Dictionary<string, string>();
        public ShopwareReflektor(Type Typ)
        {
            foreach(var prop in Typ.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                bool add = false;
                // Stays null when the attribute names no JSON name, as with a bare [JsonProperty];
                // the member is then recorded without translation entries.
                string key = null;
                // suchen nach JsonProperty-Attributen
                foreach(var attr in prop.CustomAttributes)
                {
                    // kein Serialisieren und nicht Deserialisieren
                    if (attr.AttributeType.Equals(typeof(Json.NotExportableAttribute)) ||
                        attr.AttributeType.Equals(typeof(NonSerializedAttribute)))
                    {
                        add = false;
                        break;
                    }
                    // gefunden
                    else if (attr.AttributeType.Equals(typeof(JsonPropertyAttribute)))
                    {
                        add = true;

                        // falls alias vorgegeben ist den selben auch scannen
                        if (attr.ConstructorArguments.Count > 0)
                            key = attr.ConstructorArguments[0].Value as string;
                        // A PropertyName named argument overrides the constructor argument; for
                        // example, [JsonProperty("a", PropertyName = "b")] yields "b".
                        for (int i=0; i< attr.NamedArguments.Count; i++)
                        {
                            var name = attr.NamedArguments[i];
                            if(name.MemberName == "PropertyName")
                            {
                                key = name.TypedValue.Value.ToString();
                                break;
                            }
                        }

                        // wenn gefunden dann in jedem Fall die Schleife beenden.
                        if (key != null)
                            break;
                    }
                }

                // For properties the attribute scan stops once a JSON name is found. An exclusion
                // attribute the scan would reach after [JsonProperty("x")] is never seen, so the
                // property is still added; an exclusion reached first wins.
                if (add)
                {  
                    // Property merken              
                    dictJsonPropStc.Add(prop.Name, prop);

                    // bei angabe eines alias diesen auch mit aufnehmen.
                    if (key != null)
                    {
                        dictJsonTranslateFwd.Add(prop.Name, key);
                        dictJsonTranslateRev.Add(key, prop.Name);
                    }
                }
            }


            // Unlike the property scan, the field scan goes on after a JSON name is found, so an
            // exclusion attribute anywhere on a field removes it.
            foreach (var field in Typ.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                bool add = false;
                string key = null;
                // suchen nach JsonProperty-Attributen
                foreach (var attr in field.CustomAttributes)
                {
                    // kein Serialisieren und nicht Deserialisieren
                    if (attr.AttributeType.Equals(typeof(Json.NotExportableAttribute)) ||
                        attr.AttributeType.Equals(typeof(NonSerializedAttribute)))
                    {
                        add = false;
                        break;
                    }
                    else if (attr.AttributeType.Equals(typeof(JsonPropertyAttribute)))
                    {
                        add = true;

                        // falls alias vorgegeben ist den selben auch scannen
                        if (attr.ConstructorArguments.Count > 0)
                            key = attr.ConstructorArguments[0].Value as string;
                        for (int i = 0; i < attr.NamedArguments.Count; i++)
                        {
                            var name = attr.NamedArguments[i];
                            if (name.MemberName == "PropertyName")
                            {
                                key = name.TypedValue.Value.ToString();
                                break;
                            }
                        }
                    }
                }

                if (add)
                {
                    // The field name is used unchanged as key, with its original casing.
                    var lowerKey = field.Name;

                    // Field merken      
                    dictJsonFieldStc.Add(lowerKey, field); 

                    // bei angabe eines alias diesen auch mit aufnehmen.
                    if (key != null)
                    {
                        dictJsonTranslateFwd.Add(lowerKey, key);
                        dictJsonTranslateRev.Add(key, lowerKey);
                    }

                }
            }
        }
    }
}
