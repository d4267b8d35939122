using Newtonsoft.Json.Linq;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.ExceptionServices;

namespace Shopware_6.Data.Base
{
	#region Class Cacher<T>
	/// <summary>
	/// Optionale CacheFunktionen für ("geerbte") beliebige ICacher-Objekte mit UUIDs.
	/// </summary>
	/// <typeparam name="T">Ein Objekt aus dem Bereich ICacher</typeparam>
	public class Cacher<T> where T : class, ICacher, IObjectId, new()
	{
		#region Delegaten

		/// <summary>
		/// Lädt ein einzelnes Objekt anhand seiner ID.
		/// </summary>
		/// <param name="id">Die ID des Objekts.</param>
		/// <param name="caching">Legt fest, ob der Cache verwendet wird.</param>
		public delegate T LadeItemDelegate(Guid id, bool caching = true);

		#endregion Delegaten

		#region statische Felder

		/// <summary>
		/// Die Funktion, mit der ein nicht (mehr) gültiger Cache-Eintrag neu geladen wird.
		/// </summary>
		public static LadeItemDelegate LadeItemDlgt;

		/// <summary>
		/// Enthält alle im Cache "zwischengelagerten" Objekte mit einem Zeitspeicher, der beim letzten Zugriff oder beim Hinzufügen angelegt wurde.
		/// </summary>
		protected static readonly Dictionary<Guid, (DateTime TimeStamp, T Item)> DictCacheTS = [];

		/// <summary>
		/// Enthält alle im Cache aktuell angemeldeten Objekttypen und deren Cache-Modus sowie die Cache-Zugriffssperre im Sekundenintervall.
		/// Die Sperre kommt von dem "CacheRefresh"-Wert.
		/// </summary>
		protected static readonly Dictionary<Type, (CacheMode CacheMode, int CacheRefresh)> DictCacheTO = [];
		#endregion statische Felder

		#region Public Methoden

		/// <summary>
		/// Fügt ein neues oder aktualisiertes Objekt in den Cache hinzu (oder ersetzt ein existierendes).
		/// </summary>
		/// <param name="NValue">Der neue Wert.</param>
		/// <returns>-1, wenn der Wert aktualisiert/ersetzt wurde. 0, wenn kein tatsächliches Update vorlag. 1 bei einem neuen Eintrag im Objektcache</returns>
		public static int AddUpdateCachedItem(T NValue)
		{
			// Objects without an ID cannot be keyed, so they are never cached and count as "no
			// update".
			if (NValue.Id == Guid.Empty)
			{
				return 0;
			}

			CacheMode CM;
			// A type not yet registered is entered with mode None and refresh 0, so caching stays
			// off until AddUpdateCachedType sets a mode.
			if (DictCacheTO.TryGetValue(typeof(T), out var vo))
			{
				CM = vo.CacheMode;
			}
			else
			{
				CM = CacheMode.None;
				DictCacheTO.Add(typeof(T), (CM, 0));
			}

			if (CM == CacheMode.None)
			{
				return 0;
			}

			if (DictCacheTS.TryGetValue(NValue.Id, out var vt))
			{
				var ov = vt.Item;

				// A cached entry is kept when its update time is not older than the new object's
				// update time (or creation time if it was never updated). Example: cached 10:00,
				// new 09:59 gives 0. A cached entry without an update time is always replaced.
				if ((ov.AkualisiertUtc != null) && !(ov.AkualisiertUtc < (NValue.AkualisiertUtc ?? NValue.ErstelltUtc)))
				{
					return 0;
				}

				// Replacing also resets the cache timestamp to now, which restarts the refresh
				// window.
				DictCacheTS[NValue.Id] = (DateTime.UtcNow, NValue);
				return -1;
			}

			DictCacheTS.Add(NValue.Id, (DateTime.UtcNow, NValue));

			return 1;
		}

		/// <summary>
		/// Fügt mehrere neue oder aktualisierte Objekte in den Cache hinzu.
		/// </summary>
		/// <param name="Values">Die neuen Werte.</param>
		/// <returns>true, wenn mindestens ein Eintrag hinzugefügt oder ersetzt wurde.</returns>
		public static bool AddUpdateCachedItems(T[] Values)
		{
			// Null or empty input returns false without registering the type.
			if (Values?.Length is not > 0)
			{
				return false;
			}

			CacheMode CM;
			if (DictCacheTO.TryGetValue(typeof(T), out var vo))
			{
				CM = vo.CacheMode;
			}
			else
			{
				CM = CacheMode.None;
				DictCacheTO.Add(typeof(T), (CM, 0));
			}

			if (CM == CacheMode.None)
			{
				return false;
			}

			bool rv = false;

			foreach (var NValue in Values)
			{
				if (NValue.Id == Guid.Empty)
				{
					continue;
				}

				if (DictCacheTS.TryGetValue(NValue.Id, out var vt))
				{
					var ov = vt.Item;

					if ((ov.AkualisiertUtc != null) && !(ov.AkualisiertUtc < (NValue.AkualisiertUtc ?? NValue.ErstelltUtc)))
					{
						continue;
					}

					DictCacheTS[NValue.Id] = (DateTime.UtcNow, NValue);
					rv = true;
				}
				else
				{
					DictCacheTS.Add(NValue.Id, (DateTime.UtcNow, NValue));
					rv = true;
				}
			}

			return rv;
		}

		/// <summary>
		/// Fügt mehrere neue oder aktualisierte Objekte aus einer Liste in den Cache hinzu.
		/// </summary>
		/// <param name="Values">Die neuen Werte.</param>
		/// <returns>true, wenn mindestens ein Eintrag hinzugefügt oder ersetzt wurde.</returns>
		public static bool AddUpdateCachedItemsList(List<T> Values)
		{
			// Copies the list into an array; a null list is not accepted here.
			return AddUpdateCachedItems([.. Values]);
		}

		/// <summary>
		/// Fügt einem Instanztypen einen Cache-Mechanismus hinzu.
		/// </summary>
		/// <param name="b">Der Typ, der durch Cacher&lt;b&gt; eingestellt wurde.</param>
		/// <param name="Cm">Der Cache-Modus.</param>
		/// <param name="Time">Die Cache-Zeitsperre zwischen zwei aufeinanderfolgenden Zugriffen innerhalb der Zeitsperre, in der auf den im Cache abgelegten Wert zurückgegriffen wird. Der Wert muss größer Null sein. Ansonsten ist die Cache-Funktion bedeutungslos.</param>
		public static void AddUpdateCachedType(Type b, CacheMode Cm, int Time)
		{
			// Overwrites any earlier setting, so the last call decides mode and refresh for the
			// type.
			if (DictCacheTO.ContainsKey(b))
			{
				DictCacheTO[b] = (Cm, Time);
			}
			else
			{
				DictCacheTO.Add(b, (Cm, Time));
			}
		}

		/// <summary>
		/// Bereinigt den gesamten Cache vollständig.
		/// </summary>
		public static void ClearCache()
		{
			// The dictionary is static per closed generic type, so this clears only entries of T.
			DictCacheTS.Clear();
		}

		/// <summary>
		/// Wandelt die Antwort einer Abfrage in eine Liste von Objekten um. Bei aktivem Cache-Modus wird der Cache neu befüllt.
		/// </summary>
		/// <param name="Tuple">Die Antwort der Abfrage samt gelesenem Inhalt.</param>
		/// <returns>Die Liste der gelesenen Objekte.</returns>
		public static List<T> getAllItems((HttpResponseMessage, object) Tuple)
		{
			try
			{
				// An instance is built only to read the cache mode, which is an instance property.
				var instance = new T();
				List<T> items = [];

				if (Tuple.Item2 is JObject jo && jo["data"] is JArray data)
				{
					if (jo.TryGetValue("total", out var totalToken))
					{
						int total = Convert.ToInt32(totalToken);

						// With a "total" value, items are taken only if total is above zero and
						// equals the number of entries; otherwise the result is empty.
						if ((total > 0) && (total == data.Count))
						{
							for (int i = 0; i < total; i++)
							{
								var item = data[i].ToObject<T>();
								if (item != null)
								{
									items.Add(item);
								}
							}
						}
					}
					else
					{
						// Without "total", each entry is read as an ID plus attributes wrapper and
						// the ID is set from the wrapper.
						for (int i = 0; i < data.Count; i++)
						{
							var vnd = (data[i] as JObject)?.ToObject<VndJson>();
							if (vnd != null)
							{
								var item = vnd.Attribute?.ToObject<T>();
								if (item != null)
								{
									item.SetId(vnd.Id);
									items.Add(item);
								}
							}
						}
					}
				}

				if (instance.Cache != CacheMode.None)
				{
					// The cache for T is rebuilt from this response, so entries not contained in
					// it are dropped.
					ClearCache();
					foreach (var item in items)
					{
						AddUpdateCachedItem(item);
					}
				}

				return items;
			}
			catch (Exception E)
			{
				// Rethrows with the original stack trace; the return below only satisfies the
				// compiler.
				ExceptionDispatchInfo.Capture(E).Throw();
				return null;
			}
		}

		/// <summary>
		/// Wandelt die Antwort einer Abfrage in ein Array von Objekten um.
		/// </summary>
		/// <param name="Tuple">Die Antwort der Abfrage samt gelesenem Inhalt.</param>
		/// <returns>Das Array der gelesenen Objekte.</returns>
		public static T[] GetAllItems((HttpResponseMessage, object) Tuple)
		{
			return getAllItems(Tuple).ToArray();
		}

		/// <summary>
		/// Ruft ein Objekt aus dem Cache ab, vorausgesetzt der Eintrag ist im Cache enthalten. 
		/// Bei einer Cache-Sperre wird der Wert jedoch nicht geliefert.
		/// </summary>
		/// <param name="ID"></param>
		/// <returns>Gibt null, wenn der Wert im Cache nicht enthalten ist, ansonsten den Cache-Eintrag.</returns>
		public static T GetCachedValue(Guid ID, bool IgnoreTimestamp = false)
		{
			int refresh = 0;

			if (DictCacheTO.TryGetValue(typeof(T), out var ov))
			{
				// An unregistered type uses 0 seconds, so entries are only returned with
				// IgnoreTimestamp.
				refresh = ov.CacheRefresh;
			}

			if (DictCacheTS.TryGetValue(ID, out var otv))
			{
				var rv = otv.Item;

				// Example: refresh 60 and stored at 10:00:00 means the entry is returned until
				// 10:01:00.
				if (IgnoreTimestamp || (otv.TimeStamp >= DateTime.UtcNow.AddSeconds(-refresh)))
				{
					return rv;
				}
			}

			return null;
		}

		/// <summary>
		/// Ruft ein Objekt aus dem Cache ab oder lädt es neu, wenn der Eintrag fehlt oder veraltet ist.
		/// </summary>
		/// <param name="ID">Die ID des Objekts.</param>
		/// <param name="CacheRefresh">Die Gültigkeit eines Cache-Eintrags in Sekunden.</param>
		/// <returns>Gibt das im Cache hinterlegte oder neu geladene Objekt zurück oder null, wenn es nicht gefunden wurde.</returns>
		public static T GetCachedValue_or_Reload(Guid? ID, int CacheRefresh)
		{
			if (ID == null)
			{
				return null;
			}

			if (DictCacheTS.TryGetValue(ID.Value, out var ov))
			{
				var rv = ov.Item;
				// Here the refresh comes from the caller, not from the type registration.
				if (ov.TimeStamp >= DateTime.UtcNow.AddSeconds(-CacheRefresh))
				{
					return rv;
				}
			}

			var id = ID.Value;
			// Without a registered load function np is null and the entry is removed.
			var np = LadeItemDlgt?.Invoke(id);

			if (np == null)
			{
				// Das Objekt wurde nicht gefunden, also nehmen wir es aus dem Cache weg:
				RemoveCachedItem(ref id);
			}
			else
			{
				AddUpdateCachedItem(np);
			}

			return np;
		}

		/// <summary>
		/// Entfernt einen Eintrag aus dem Cache.
		/// </summary>
		/// <param name="RD">Die ID des Eintrags.</param>
		/// <returns>Gibt true bei erfolgreicher Löschung zurück (d.h. der Eintrag war enthalten und konnte aus der Datenstruktur entfernt werden.</returns>
		public static bool RemoveCachedItem(ref Guid RD)
		{
			if (DictCacheTS.ContainsKey(RD))
			{
				_ = DictCacheTS.Remove(RD);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Ersetzt stub-Einträge, die nur aus der ID bestehen, durch den effektiven Eintrag. 
		/// </summary>
		/// <param name="Values"></param>
		public static void Replace_Stub2Instance(T[] Values)
		{
			try
			{
				if (Values == null)
				{
					throw new ArgumentNullException(nameof(Values));
				}

				for (int i = 0; i < Values.Length; i++)
				{
					var v = Values[i];
					// Each element uses its own CacheRefresh; if nothing can be loaded, the
					// original element stays in place.
					if (GetCachedValue_or_Reload(v.Id, v.CacheRefresh) is var pv && pv != null)
					{
						Values[i] = pv;
					}
				}
			}
			catch (Exception E)
			{
				ExceptionDispatchInfo.Capture(E).Throw();
			}
		}

		#endregion
	}
	#endregion Class Cacher<T>
}
