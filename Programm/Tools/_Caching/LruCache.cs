using System;
using System.Collections.Generic;

namespace Tools._Caching
{
	/// <summary>
	/// Ein generischer LRU Cache mit fixer Schlüsselwahl.
	/// </summary>
	/// <typeparam name="TKey"></typeparam>
	public class LruCache<TKey>
	{
		/// <summary>
		/// Number of stored entries, never more than the capacity.
		/// </summary>
		public int Größe { get { return gecachdeWerte.Count; } }

		/// <summary>
		/// Stays NaN while there have been no requests, because 0/0 in double arithmetic is NaN.
		/// </summary>
		public double Trefferrate { get { return (double)cacheTreffer / cacheAnfragen; } }

		protected int cacheTreffer;
		protected int cacheAnfragen;

		/// <summary>
		/// The most recently used key is first and the least recently used is last; eviction takes
		/// from the end.
		/// </summary>
		protected LinkedList<TKey> cacheSchlüsselOrdnung = new LinkedList<TKey>();
		protected Dictionary<TKey, object> gecachdeWerte = new Dictionary<TKey, object>();

		protected int kapazität;

		public LruCache( int Kapazität )
		{
			// Capacity is at least 1, so eviction always has an entry to remove.
			kapazität = Math.Max( 1, Kapazität );
		}

		/// <summary>
		/// The finalizer disposes cached IDisposable values, but values that are themselves
		/// finalizable may already have been finalized.
		/// </summary>
		~LruCache()
		{
			ClearAll();
		}

		public void Cache( TKey Schlüssel, object Wert )
		{
			lock( gecachdeWerte )
			{
				// An existing key is replaced and moved to the front without eviction. The old
				// value is not disposed.
				if( gecachdeWerte.TryGetValue( Schlüssel, out var vWert ) )
				{
					cacheSchlüsselOrdnung.Remove( Schlüssel );
					cacheSchlüsselOrdnung.AddFirst( Schlüssel );
					gecachdeWerte[ Schlüssel ] = Wert;
					return;
				}

				// Cache ist voll ==> Ältesten Wert entfernen
				if( gecachdeWerte.Count >= kapazität )
				{
					// Count reaching the capacity means the list is non-empty, so Last is not
					// null.
					var vÄltesterSchlüssel = cacheSchlüsselOrdnung.Last.Value;
					if( gecachdeWerte.TryGetValue( vÄltesterSchlüssel, out var vAlterWert ) )
					{
						( vAlterWert as IDisposable )?.Dispose();
						gecachdeWerte.Remove( vÄltesterSchlüssel );
					}
					cacheSchlüsselOrdnung.RemoveLast();
				}

				// Neuen Wert ablegen
				gecachdeWerte.Add( Schlüssel, Wert );
				// The key cannot already be in the list after the dictionary add, so this is a
				// linear scan kept only as a guard.
				if( !cacheSchlüsselOrdnung.Contains( Schlüssel ) )
				{
					cacheSchlüsselOrdnung.AddFirst( Schlüssel );
				}
			}
		}

		/// <summary>
		/// Disposes every IDisposable value before clearing, so callers must not keep using values
		/// they got from the cache.
		/// </summary>
		public void ClearAll()
		{
			foreach( var schlüsselWert in gecachdeWerte )
			{
				( schlüsselWert.Value as IDisposable )?.Dispose();
			}
			gecachdeWerte.Clear();
			cacheSchlüsselOrdnung.Clear();
		}

		public bool HasKey( TKey Schlüssel )
		{
			return gecachdeWerte.ContainsKey( Schlüssel );
		}

		/// <summary>
		/// Returns null both for a missing key and for a stored null. This method takes the same
		/// lock used by Cache.
		/// </summary>
		public object Get( TKey Schlüssel )
		{
			lock( gecachdeWerte )
			{
				if( !gecachdeWerte.ContainsKey( Schlüssel ) )
				{
					return null;
				}
				// Wert im Cacheverlauf nach vorne setzen
				cacheSchlüsselOrdnung.Remove( Schlüssel );
				cacheSchlüsselOrdnung.AddFirst( Schlüssel );

				return gecachdeWerte[ Schlüssel ];
			}
		}

		/// <summary>
		/// Fragt den Cache für den gegebenen Schlüssel ab, und gibt den im Cache liegenden Wert zurück.
		/// Liegt kein Wert im Cache wird der default zurückgegeben.
		/// </summary>
		/// <typeparam name="TType">Der als Referenz liegende Objekttyp.</typeparam>
		/// <param name="Schlüssel"></param>
		/// <returns></returns>
		public TType GetAs<TType>( TKey Schlüssel )
		{
			if( gecachdeWerte == null )
			{
				return default;
			}
			lock( gecachdeWerte )
			{
				if( !gecachdeWerte.TryGetValue( Schlüssel, out var vWert ) )
				{
					return default;
				}
				// A stored null also throws here, even when TType is a reference type.
				if( vWert == null || !typeof( TType ).IsAssignableFrom( vWert.GetType() ) )
				{
					throw new InvalidCastException( $"Der Wert kann nicht in ein Objekt vom Typen {typeof( TType )} umgewandelt werden." );
				}

				if( cacheSchlüsselOrdnung != null )
				{
					// Wert im Cacheverlauf nach vorne setzen
					cacheSchlüsselOrdnung.Remove( Schlüssel );
					cacheSchlüsselOrdnung.AddFirst( Schlüssel );
				}

				return (TType)vWert;
			}
		}
	}
}
