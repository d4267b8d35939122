using System;
using System.Collections.Generic;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;

namespace DatabaseLibrary.Base
	{
	/// <summary>
	/// Managt ein Cachen von Datensätzen. Der Cache wird bei der übergebenen TableDefinition registriert.
	/// </summary>
	/// <typeparam name="T">DatensatzType</typeparam>
	public class TableCache<T> where T : Datensatz
		{
		/// <summary>
		/// Records keyed by ID. The whole cache is dropped after CACHE_RESET_MINUTES rather than
		/// per entry.
		/// </summary>
		private Dictionary<Int32, T> cache = new Dictionary<Int32, T>();
		private DateTime cache_lastReset = DateTime.Now;
		private TableDefinition<T> tableDefinition;
		private string whereSql;
		private Func<T, bool> whereFunc;
		private bool allLoaded = false;

		private const Int32 CACHE_RESET_MINUTES = 30;
		public event EventHandler Changed;

		/// <summary>
		/// Erstellt den Cache. Der Cache ist als "minutengültig" markiert.
		/// Wenn auf den Cache zugegriffen wird, wird die Gültigkeit geprüft
		/// und ggfs. Daten automatisch aus der Datenbank nachgeladen.
		/// </summary>
		public TableCache(TableDefinition<T> TableDefinition)
			{
			tableDefinition = TableDefinition;
			// Registers with the table definition so that saves and deletes through Datensatz
			// reach Update.
			tableDefinition.caches.Add(this);
			}

		/// <param name="WhereSql">where-Teil eines sql-Statements, das nicht mit SELECT FROM bzw. letzten SELECT FROM anfängt.</param>
		/// <param name="WhereFunc">Wird ein Datensatz verändert, muss aber raus aus dem Cache, soll die WhereFunc sagen: Datensatz nicht in den Cache übernehmen, von:
		/// return ((MandantDatensatz)d).Mandant == Mandantverwaltung.Mandant; zu return ((MandantDatensatz)d).aIstHundeMandant == true;
		/// </param>
		public TableCache(TableDefinition<T> TableDefinition, string WhereSql, Func<T, bool> WhereFunc)
			: this(TableDefinition)
			{
			this.whereSql = WhereSql;
			this.whereFunc = WhereFunc;
			}

		/// <summary>
		/// Fragt einen Cache-Datensatz ab. Bei der Größe der Tabelle ist zu prüfen,
		/// welche Datensätze aktuell im Cache stehen. Es wird von dieser Information und der Gültigkeit der Daten ausgegangen.
		/// </summary>
		public T Get(Int32 ID, Boolean LoadIfNotCached = true)
			{
			ResetCacheIfRequired();
			// When LoadIfNotCached is false, a miss returns null.
			if (!cache.TryGetValue(ID, out var datensatz) && LoadIfNotCached)
				{
				// Loads the record and adds it only if it passes whereFunc. It is returned either
				// way.
				datensatz = tableDefinition.datensatzKonstruktor(ID, true);
				Update(datensatz);   // Direktes Laden einzelner Datensätze - sehr langsam!
				return datensatz;
				}
			return datensatz;
			}

		public void Update(T Datensatz)
			{
			// Removes deleted records. Keeps or replaces a changed record only if it still matches
			// whereFunc, otherwise drops it.
			if (Datensatz.Deleted)
				cache.Remove(Datensatz.ID);
			else if (cache.ContainsKey(Datensatz.ID))
				if (whereFunc == null || whereFunc(Datensatz))
					cache[Datensatz.ID] = Datensatz;
				else
					cache.Remove(Datensatz.ID);
			else if (whereFunc == null || whereFunc(Datensatz))
				cache.Add(Datensatz.ID, Datensatz);
			Changed?.Invoke(this, EventArgs.Empty);
			}

		/// <summary>
		/// Prüft, ob die Gültigkeit abgelaufen ist.
		/// </summary>
		public void ResetCacheIfRequired(Int32? Minuten = null)
			{
			// A shorter Minuten forces an earlier reset. For example, 0 resets whenever the last
			// reset lies in the past.
			if (cache_lastReset < DateTime.Now.AddMinutes(-(Minuten ?? CACHE_RESET_MINUTES)))
				ResetCache();
			}

		/// <summary>
		/// Setzt den Cache zurück und setzt die Gültigkeit neu.
		/// Die Daten werden erst geladen, wenn auf den Cache zugegriffen wird.
		/// </summary>
		public void ResetCache()
			{
			cache_lastReset = DateTime.Now;
			cache.Clear();
			allLoaded = false;
			Changed?.Invoke(this, EventArgs.Empty);
			}

		/// <summary>
		/// Lädt direkt alle Datensätze aus der Datenbank.
		/// </summary>
		public IEnumerable<T> LoadAll()
			{
			// The expiry check may clear allLoaded, which triggers a full reload below.
			ResetCacheIfRequired();
			if (!allLoaded)
				{
				// Clears records loaded one by one first, so cache.Add cannot hit a duplicate key.
				ResetCache();
                foreach (var d in tableDefinition.Load(whereSql))
					{
					cache.Add(d.ID, d);
					}
				allLoaded = true;
				Changed?.Invoke(this, EventArgs.Empty);
				}
			// Returns the live value collection of the dictionary, not a copy.
			return cache.Values;
			}
		}
	}
