/*
 * Copies the Win32 header-item layout field by field in order, so it can be passed to
 * header-control messages.
 */
using System;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Eine Spalte eines Header-Controls (Win32 HDITEM, für HDM_GETITEM/HDM_SETITEM).
	/// </summary>
	[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
	public struct HDITEM
	{
		/// <summary>
		/// Bit mask that tells which of the following fields are read or written.
		/// </summary>
		public int mask;
		public int cxy;
		public IntPtr pszText;
		public IntPtr hbm;
		public int cchTextMax;
		public int fmt;
		public IntPtr lParam;
		public int iImage;
		public int iOrder;
		public uint type;
		public IntPtr pvFilter;
		public uint state;
	}
}
