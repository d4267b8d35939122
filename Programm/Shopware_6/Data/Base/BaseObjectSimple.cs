using Newtonsoft.Json;
using System.Threading;

namespace Shopware_6.Data.Base
{
	#region Class BaseObjectSimple
	/// <summary>
	/// Basis aller Objekte mit Zusatzfunktionen.
	/// </summary>
	public abstract class BaseObjectSimple
	{
		#region eindeutige UUIDs

		/// <summary>
		/// One counter for the whole process, shared by every derived type; it is not stored and
		/// starts again at each program start.
		/// </summary>
		[JsonIgnore] private static int uuidCounter;
		[JsonIgnore] public int UUID { get; }

		#endregion eindeutige UUIDs

		#region Konstruktoren

		protected BaseObjectSimple()
		{
			// Interlocked keeps values unique when objects are built on several threads; the first
			// object gets 1.
			UUID = Interlocked.Increment(ref uuidCounter);
		}

		#endregion Konstruktoren

		#region Abstrakte Eigenschaften

		/// <summary>
		/// CacheMode legt das Caching-Verhalten fest.
		/// Wird in den abgeleiteten Klassen als "override" definiert.
		/// </summary>
		[JsonIgnore] public abstract CacheMode Cache { get; }

		#endregion Abstrakte Eigenschaften

		#region Public Properties

		/// <summary>
		/// Lokaler kommuniziert der Zustand und Zugriffsart auf Änderungen auf dem Wert.
		/// </summary>
		[JsonIgnore] public ObjectStatus Status { get; set; }

		#endregion Public Properties
	}
	#endregion Class BaseObjectSimple
}
