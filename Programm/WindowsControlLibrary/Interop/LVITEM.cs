/*
 * Mirrors the native Win32 LVITEM structure with sequential layout, so list view items can be
 * passed to native list view messages; reordering fields breaks the native offsets.
 */
using System;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Ein ListView-Eintrag im Aufbau der Win32-Struktur LVITEM (LVM_GETITEM/LVM_SETITEMSTATE, LVN_GETDISPINFO).
	/// </summary>
	[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
	public struct LVITEM
	{
		public LVIF mask;
		public int iItem;
		public int iSubItem;
		public LVIS state;
		public LVIS stateMask;
		/// <summary>
		/// Text is a raw pointer, so no string is marshalled; cchTextMax gives the buffer length in
		/// characters.
		/// </summary>
		public IntPtr pszText;
		public int cchTextMax;
		public int iImage;
		public IntPtr lParam;
		public int iIndent;
		public int iGroupId;
		public int cColumns;
		public IntPtr puColumns;
	}
}
