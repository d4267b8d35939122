/*
 * Json.NET binding for a document type: ID, name and deadline settings, with equality based on
 * those three.
 */
using Newtonsoft.Json;
using Tools._Datentypen;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonObject]
	public class EcoDmsDokumentType
	{
		[JsonProperty("frist")]
		public EcoDmsAblauf Ablauf { get; set; }

		public int DokArtIDZephir { get; set; }

		[JsonProperty("id")]
		public int ID { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// Removes every "ZA-" occurrence, so "ZA-Einkauf" becomes "Einkauf"; it throws if Name is
		/// null.
		/// </summary>
		public string NameOhneZA => Name.Replace("ZA-", "");

		public override bool Equals(object Obj)
		{
			// Two types count as equal when their hash codes match, and those codes combine ID,
			// Name and Ablauf.
			return Obj is EcoDmsDokumentType t ? GetHashCode() == t.GetHashCode() : false;
		}

		public override int GetHashCode()
		{
			return ZHashCode.Combine(ID, Name, Ablauf);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
