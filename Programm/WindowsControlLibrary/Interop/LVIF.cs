using System;

using System.Diagnostics.CodeAnalysis;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Members are bit flags that may be combined.
	/// </summary>
	[Flags]
	[SuppressMessage( "Microsoft.Design", "CA1027:MarkEnumsWithFlags" )]
	[SuppressMessage( "Microsoft.Design", "CA1028:EnumStorageShouldBeInt32" )]
	public enum LVIF // Bedeutungen: https://msdn.microsoft.com/de-de/library/windows/desktop/bb761740(v=vs.85).aspx
	{
		LVIF_NULL = 0,
		NONE = LVIF_NULL,
		TEXT = 0x0001,          // The pszText member is valid or must be set
		IMAGE = 0x0002,         // The iImage member is valid or must be set.
		PARAM = 0x0004,         // The lParam member is valid or must be set
		STATE = 0x0008,         // The state member is valid or must be set
		INDENT = 0x0010,        // The iIndent member is valid or must be set
		/// <summary>
		/// 2048 is 0x0800.
		/// </summary>
		NORECOMPUTE = 2048,   // The LVM_GETITEM message does not calculate the values for pszText, cchTextMax, iImage, lParam, iIndent or cColumns. This flag is useful for virtual list views, where these values may cause unnecessary work or could be a source of error. This flag is only for receiving item attributes.

		/// <summary>
		/// 256 is 0x0100 and 512 below is 0x0200.
		/// </summary>
		GROUPID = 256,   // ListView 4.71  https://msdn.microsoft.com/en-us/library/windows/desktop/hh298389(v=vs.85).aspx
		COLUMNS = 512,   // ListView 4.71

		/// <summary>
		/// NMHDR muss ausgefüllt sein vor dem Aufruf
		/// LParam muss meinen indirekten Pointer enthalten
		/// </summary>
		DI_SETITEM = 4096 // Siehe WM_NOTIFY und LV_DISPINFO https://msdn.microsoft.com/de-de/library/windows/desktop/bb775972(v=vs.85).aspx
	}
}
