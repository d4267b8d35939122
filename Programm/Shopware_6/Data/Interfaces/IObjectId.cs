using System;

namespace Shopware_6.Data.Interfaces
{
	/// <summary>
	/// Objekt mit einer Shopware-UUID.
	/// </summary>
	public interface IObjectId
	{
		Guid Id { get; }

		void SetId(Guid Value);

		void SetEmptyId();
	}
}
