using System;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Kopf jeder WM_NOTIFY-Nachricht (Win32 NMHDR).
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct NMHDR
	{
		public IntPtr hwndFrom;
		public int idFrom;
		public int code;
	}
}
