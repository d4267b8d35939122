using Shopware_6.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Writes single fields of an object as JSON key-value pairs into a JTokenWriter that a caller
    /// can pass in and share.
    /// </summary>
    public class ShopwareJsonWriter_EXTRA
	{
		private JTokenWriter jtw;
		private object obJect;

		public ShopwareJsonWriter_EXTRA(object Value)
		{
			jtw = new JTokenWriter();
			obJect = Value;
		}

		public ShopwareJsonWriter_EXTRA(JTokenWriter Jtw, object Value)
		{
			jtw = Jtw;
			obJect = Value;
		}


		/// <summary>Schreibt einen englischen Json Key-value-pair.</summary>
		/// <param name="JsonOrMemberName">Wert der Json legit odr aber ein MemberName einer Klasse, welche das gefordete ShopwareAttibute besitzt.</param>
		public bool WriteJsonKvp(ShopwareReflektor Reflektor, string JsonOrMemberName)
		{
			// The key is looked up in the reverse translation table; keys it does not know write
			// nothing and return false.
			if(Reflektor.dictJsonTranslateRev.TryGetValue(JsonOrMemberName, out string name))
			{
				//Objekt+Feld da -> Einordnen mit WriteValue, sonst raus
				object? value = null;
				FieldInfo fiRef = null;
				if(Reflektor.dictJsonPropStc.TryGetValue(name, out var prpRef))
					value = prpRef.GetValue(obJect);
				else if(Reflektor.dictJsonFieldStc.TryGetValue(name, out fiRef))
					value = fiRef.GetValue(obJect);


				// Null values write no property at all, not even a JSON null.
				if (value != null)
				{
					jtw.WritePropertyName(JsonOrMemberName);

					// Guids are written in hex form and not in the default Guid format.
					if (value is Guid)
					{
						var tmp = (Guid)value;
						jtw.WriteValue(tmp.ToHexString());
					}
					else if ((fiRef is not null && fiRef.FieldType.IsArray) 
						||(prpRef is not null && prpRef.PropertyType.IsArray))
					{
						Array? ar = value as Array;
						// An empty array is written as an empty JSON array;
						// only elements that implement ShopwareIToJsonString are written,
						// others are skipped.
						if(ar is not null)
						{
							jtw.WriteStartArray();
							for (int ii = 0; ii < ar.Length; ii++)
							{
								if (ar.GetValue(ii) is ShopwareIToJsonString isw)
									isw.ToJsonString(jtw);
							}
							jtw.WriteEndArray();
						}
					}
					else
						jtw.WriteValue(value);

					return true;
				}
			}
			return false;
		}
	}
}
