/*
 * Holds an ecoDMS expiry span in years, months and days plus a type string, bound to the JSON keys
 * jahre, monate, tage and type.
 */
using Newtonsoft.Json;
using Tools._Datentypen;

namespace Daten.Basis.Dms.ecoDms.DTOs
{
	[JsonObject]
	public class EcoDmsAblauf
	{

		[JsonProperty("jahre")]
		public int Jahre
		{
			get;
			set;
		}

		[JsonProperty("monate")]
		public int Monate
		{
			get;
			set;
		}

		[JsonProperty("tage")]
		public int Tage
		{
			get;
			set;
		}

		[JsonProperty("type")]
		public string Type
		{
			get;
			set;
		}
		/// <summary>
		/// Two instances count as equal when their combined hash over Type, Tage, Monate and Jahre
		/// matches; null or any other type gives false.
		/// </summary>
		public override bool Equals(object Obj)
		{
			EcoDmsAblauf Ablauf = Obj as EcoDmsAblauf;
			if (Ablauf == null) { return false; }
			return GetHashCode() == Ablauf.GetHashCode();
		}

		public override int GetHashCode()
		{
			return ZHashCode.Combine(Type, Tage, Monate, Jahre);
		}
	}
}
