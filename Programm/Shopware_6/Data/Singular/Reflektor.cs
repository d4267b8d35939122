/*
 * Builds, for one type, lookup tables over its instance properties and fields that carry
 * Newtonsoft's JsonProperty attribute. Both member kinds are registered by their C# name, and the
 * JSON name taken from the attribute is recorded in a forward map (C# name to JSON name) and a
 * reverse map (JSON name back to C# name). Properties are scanned first, then fields, and both
 * scans share the two translation maps. Because of this, two members that declare the same JSON
 * name make Dictionary.Add throw an ArgumentException while the constructor runs. A member marked
 * NotExportable or NonSerialized is left out when that marker is reached before the attribute scan
 * stops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    public class Reflektor
    {
        /// <summary>
        /// Holds only members whose attribute supplied a string name; a member with a bare
        /// JsonProperty is registered by C# name but missing here.
        /// </summary>
        public readonly Dictionary<string, string> dictJsonTranslateFwd = new Dictionary<string, string>();
        public readonly Dictionary<string, string> dictJsonTranslateRev = new Dictionary<string, string>();
        public readonly Dictionary<string, FieldInfo> dictJsonFieldStc = new Dictionary<string, FieldInfo>();
        public readonly Dictionary<string, PropertyInfo> dictJsonPropStc = new Dictionary<string, PropertyInfo>();

        public Reflektor(Type Typ)
        {
            // Public and non-public instance properties are both included; static properties are
            // never considered.
            foreach (var pi in Typ.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
            {
                bool valid = false;
                string TranslatedName = null;
                foreach (var attrib in pi.CustomAttributes)
                {
                    // Attributes are checked in the order reflection returns them. The exclusion
                    // takes effect only if it is reached before the loop breaks.
                    if (attrib.AttributeType.Equals(typeof(NotExportableAttribute)) ||
                        attrib.AttributeType.Equals(typeof(NonSerializedAttribute)))
                    {
                        valid = false;
                        break;
                    }
                    else if (attrib.AttributeType.Equals(typeof(Newtonsoft.Json.JsonPropertyAttribute)))
                    {
                        valid = true;
                        if (attrib.ConstructorArguments.Count > 0)
                        {
                            // For example, [JsonProperty("productId")] yields "productId". A
                            // non-string first argument becomes null through the as cast.
                            TranslatedName = attrib.ConstructorArguments[0].Value as string;
                        }
                        for (int i = 0; i < attrib.NamedArguments.Count; i++)
                        {
                            var na = attrib.NamedArguments[i];
                            if (na.MemberName == "PropertyName")
                            {
                                // A JsonProperty given only a constructor argument has no named
                                // arguments; its name comes from the constructor argument above.
                                TranslatedName = na.TypedValue.Value.ToString();
                                break;
                            }
                        }
                        // Stops the attribute scan once a name is known. An exclusion attribute
                        // listed after a named JsonProperty is then never seen for properties,
                        // while a bare [JsonProperty] lets the scan continue.
                        if (TranslatedName != null)
                        {
                            break;
                        }
                    }
                }
                if (valid)
                {
                    // Add throws if the C# name is already a key, so each property name can occur
                    // once.
                    dictJsonPropStc.Add(pi.Name, pi);
                    if (TranslatedName != null)
                    {
                        dictJsonTranslateFwd.Add(pi.Name, TranslatedName);
                        // Throws when another property already claimed the same JSON name.
                        dictJsonTranslateRev.Add(TranslatedName, pi.Name);
                    }
                }
            }

            // Fields are added to the same translation maps that the properties filled. A field
            // whose JSON name matches a property's therefore fails at the reverse-map Add.
            foreach (var fi in Typ.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
            {
                bool valid = false;
                string TranslatedName = null;
                // Unlike the property scan, this loop does not stop after JsonProperty, so an
                // exclusion attribute later in the list still sets valid back to false.
                foreach (var attrib in fi.CustomAttributes)
                {
                    if (attrib.AttributeType.Equals(typeof(NotExportableAttribute)) ||
                        attrib.AttributeType.Equals(typeof(NonSerializedAttribute)))
                    {
                        valid = false;
                        break;
                    }
                    else if (attrib.AttributeType.Equals(typeof(Newtonsoft.Json.JsonPropertyAttribute)))
                    {
                        valid = true;
                        if (attrib.ConstructorArguments.Count > 0)
                        {
                            TranslatedName = attrib.ConstructorArguments[0].Value as string;
                        }
                        for (int i = 0; i < attrib.NamedArguments.Count; i++)
                        {
                            // As in the property loop, only the PropertyName setting is read as
                            // the JSON name.
                            if (attrib.NamedArguments[i].MemberName == "PropertyName")
                            {
                                TranslatedName = attrib.NamedArguments[i].TypedValue.Value.ToString();
                                break;
                            }
                        }
                    }
                }
                if (valid)
                {
                    string Ursprungsname = fi.Name;
                    dictJsonFieldStc.Add(Ursprungsname, fi);
                    if (TranslatedName != null)
                    {
                        dictJsonTranslateFwd.Add(Ursprungsname, TranslatedName);
                        dictJsonTranslateRev.Add(TranslatedName, Ursprungsname);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs a name-to-flag map for properties with one for fields; the class itself adds no
    /// entries.
    /// </summary>
    public class Reflektor2
    {
        public readonly Dictionary<string, bool> dictJsonProp = new Dictionary<string, bool>();
        public readonly Dictionary<string, bool> dictJsonField = new Dictionary<string, bool>();
    }
}
