using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Shopware_6.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Json;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Shopware_6.Data.Base
{
	#region Class BaseObject
	/// <summary>
	/// Basis aller Shopware-Objekte mit UUID: Speichern (neu oder modifizieren), Löschen, Serialisierung.
	/// </summary>
	public abstract class BaseObject : BaseObjectSimple, IBaseObject
	{
		#region statische Felder

		/// <summary>
		/// JSON-Name der Objekt-ID.
		/// </summary>
		public const string C_ObjectID = "id";

		#endregion statische Felder

		#region Public Properties

		[JsonProperty("id", Order = -100004), JsonConverter(typeof(CompressedGuidConverter))]
		public Guid Id { get; private set; }

		/// <summary>
		/// Der Shopware-Objekttyp ("apiAlias").
		/// </summary>
		[JsonIgnore]
		public virtual string ApiAlias => "";

		#endregion Public Properties

		#region Public Methoden

		public void SetId(Guid Value) => Id = Value;

		public void SetEmptyId() => Id = Guid.Empty;

		/// <summary>
		/// Ein Objekt ohne ID wird neu angelegt, sonst modifiziert.
		/// </summary>
		public virtual bool Speichern()
		{
			var rv = Id == Guid.Empty ? Speichern_Neu() : Speichern_Modifizieren();

			if (rv)
				Status = ObjectStatus.Unverändert;

			return rv;
		}

		public virtual bool Löschen() => false;

		/// <summary>
		/// Das Objekt als JSON für Shopware (ohne nicht exportierbare Mitglieder).
		/// </summary>
		/// <param name="OhneNullWerte">true: Null-Werte werden weggelassen.</param>
		public string SwSerializer(bool OhneNullWerte)
		{
			using var sw = new StringWriter();
			Create_ShopwareSerializer(OhneNullWerte).Serialize(new JsonTextWriter(sw), this);
			return sw.ToString();
		}

		#endregion Public Methoden

		#region Überschreibbare Methoden

		protected virtual bool Speichern_Neu() => false;

		protected virtual bool Speichern_Modifizieren() => false;

		/// <summary>
		/// Meldet eine Änderung an einem Feld des Objekts.
		/// </summary>
		protected virtual void NotifyChanged([CallerMemberName] string MemberName = "")
		{
			if (Status == ObjectStatus.Unverändert)
				Status = ObjectStatus.Geändert;
		}

		/// <summary>
		/// Übernimmt die Basisfelder eines neu geladenen Objekts.
		/// </summary>
		protected virtual void UpdateFields(IBaseObject Value)
		{
			Id = Value.Id;

			if (this is Timestamps_CU t && Value is ITimestamps_CU v)
				t.UpdateTimestamps(v);
		}

		#endregion Überschreibbare Methoden

		#region Statische Methoden

		/// <summary>
		/// Löscht das Objekt alias/id in Shopware (DELETE).
		/// </summary>
		protected static bool Löschen(Guid ID, string ApiAlias, out string PlainErrorMsg)
		{
			var result = HttpHelper.GetHttpResponseMessage_and_ObjectJAH<object>(
				HttpHelper.CreateHttpRequestMessage(HttpRequest.DELETE, ApiAlias + "/" + ID.ToHexString(), null, out var clone),
				clone, out _, out PlainErrorMsg, out _);

			return result != HttpHelper.ResultCode.Error;
		}

		/// <summary>
		/// Baut den Teil "associations" eines Suchkörpers, z.B. "associations":{"type":{},"numberRangeSalesChannels":{}}.
		/// </summary>
		public static string CreateAssociations(params string[] Names)
			=> "\"associations\":{" + string.Join(",", Names.Select(n => $"\"{n}\":{{}}")) + "}";

		/// <summary>
		/// Serializer für Anfragen an Shopware: Mitglieder mit <see cref="NotExportableAttribute"/> werden nicht geschrieben.
		/// </summary>
		/// <param name="OhneNullWerte">true: Null-Werte werden weggelassen.</param>
		public static JsonSerializer Create_ShopwareSerializer(bool OhneNullWerte)
		{
			return JsonSerializer.Create(new JsonSerializerSettings
			{
				NullValueHandling = OhneNullWerte ? NullValueHandling.Ignore : NullValueHandling.Include,
				ContractResolver = new ExportResolver()
			});
		}

		private class ExportResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);

				if (member.GetCustomAttribute<NotExportableAttribute>(true) != null)
					p.ShouldSerialize = _ => false;

				return p;
			}
		}

		#endregion Statische Methoden
	}
	#endregion Class BaseObject

	#region Class BaseObject<T>
	/// <summary>
	/// Typisierte Hilfen für das Anlegen von Objekten.
	/// </summary>
	public static class BaseObject<T> where T : BaseObject, ICacher, new()
	{
		/// <summary>
		/// Legt das Objekt in Shopware an (POST ?_response=basic) und liefert das von Shopware zurückgegebene Objekt oder null.
		/// </summary>
		public static T Speichern_Neu_Obj(string ApiAlias, T Value)
		{
			if (Shopware_6.Base.HttpHelper.Speichern_Neu(ApiAlias, Value, out var result, true))
			{
				result ??= Value;
				result.Status = ObjectStatus.Unverändert;
				Cacher<T>.AddUpdateCachedItem(result);
				return result;
			}

			return null;
		}
	}
	#endregion Class BaseObject<T>
}
