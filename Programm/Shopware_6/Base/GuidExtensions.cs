using System;
using System.Text;

namespace Shopware_6.Base
{
	/// <summary>
	/// GUIDs im "vollen Format" von Shopware.
	/// </summary>
	public static class GuidExtensions
	{
		public static string ToHexString(this Guid Value) => GuidHelper.ToHexString(Value);

		/// <summary>
		/// GUID aus einer binär gespeicherten Spalte (z.B. SwGuid, geschrieben mit <see cref="GuidHelper.ToByteArray(Guid)"/>),
		/// die als Text gelesen wurde, ein Zeichen je Byte (Latin-1, wie DataRecordEx.GetString sie liest). Leer oder null gibt null.
		/// </summary>
		public static Guid? FromBinaryAnsiString(this string Value)
		{
			if (string.IsNullOrEmpty(Value))
				return null;
			return GuidHelper.FromByteArray(Encoding.GetEncoding(28591).GetBytes(Value));
		}
	}
}
