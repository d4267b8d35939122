using System;
using System.Collections.Generic;

namespace DatabaseLibrary
{
	/// <summary>
	/// Zwischenspeicher für Abfrageergebnisse (Speicher und Platte) mit Zugriffsprotokoll. Nur die Glieder, die
	/// das Protokoll (WindowsControlLibrary.ZephirEinrichtung.DataCacheLog) nennt: der Speicher selbst steht nicht
	/// im Baum, keine Abfrage liest über ihn, daher meldet CacheIdle noch nichts.
	/// </summary>
	public static class DataCache
	{
		/// <summary>Art eines Cache-Zugriffs im Protokoll.</summary>
		public enum LogKey { Read_OnlyMemory, Read_HD, MemoryBlockDeleted, ZeroExistsAccess, MemoryClearedByTimer }

		/// <summary>Schlüssel eines zwischengespeicherten Ergebnisses: seine Abfrage.</summary>
		public class CacheKey { public string Select { get; set; } }

		/// <summary>Aufrufstelle, von der die protokollierten Zugriffe ausgingen.</summary>
		public class Aufruf { public string Metadata { get; set; } public string StackPlace { get; set; } public string StackTrace { get; set; } }

		/// <summary>Ein protokollierter Zugriff.</summary>
		public class Zugriff : Aufruf { public LogKey LogKey { get; set; } public CacheKey CacheKey { get; set; } }

		/// <summary>Zugriffe werden protokolliert, solange dies gesetzt ist.</summary>
		public static bool LogIsEnabled { get; set; }

		/// <summary>Meldet, wenn der Cache ruht, die seit der letzten Meldung protokollierten Zugriffe je Aufrufstelle.</summary>
		public static event Action<List<Tuple<Aufruf, List<Zugriff>>>> CacheIdle;
	}
}
