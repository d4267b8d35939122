using System;

namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Objekt, das nur über seine ID gefragt wird (z.B. Suchergebnisse).
	/// </summary>
	public interface IGuid
	{
		Guid Guid { get; }
	}
}
