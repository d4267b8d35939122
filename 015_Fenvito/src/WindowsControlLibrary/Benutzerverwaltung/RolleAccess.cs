using System;

namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Each higher level includes all lower bits, so Full equals all four flags (15).
	/// </summary>
	[Flags()]
	public enum RolleAccess : byte
	{
		None = 0,
		Read = 1,
		Write = 2,
		Create = 4,
		Delete = 8,
		WriteX = Read | Write,
		CreateX = WriteX | Create,
		DeleteX = CreateX | Delete,
		Full = DeleteX
	}
}
