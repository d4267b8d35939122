using System;

namespace Shopware_6.Base
{
	/// <summary>
	/// GUIDs im "vollen Format" von Shopware.
	/// </summary>
	public static class GuidExtensions
	{
		public static string ToHexString(this Guid Value) => GuidHelper.ToHexString(Value);
	}
}
