using Shopware_6.Data.Base;
using System;

namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Objekt, das im <see cref="Cacher{T}"/> gehalten werden kann.
	/// </summary>
	public interface ICacher
	{
		CacheMode Cache { get; }

		/// <summary>
		/// Gültigkeit eines Cache-Eintrags in Sekunden.
		/// </summary>
		int CacheRefresh { get; }

		DateTime? AkualisiertUtc { get; }

		DateTime ErstelltUtc { get; }
	}
}
