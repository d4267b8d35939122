using System;

namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Erstellungs- und Änderungszeit eines Shopware-Objekts.
	/// </summary>
	public interface ITimestamps_CU
	{
		DateTime ErstelltLocal { get; set; }

		DateTime? AkualisiertLocal { get; set; }
	}
}
