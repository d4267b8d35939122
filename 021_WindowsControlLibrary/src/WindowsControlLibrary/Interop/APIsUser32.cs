using System;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// user32 SendMessage für Treffertests (unter Mono nicht vorhanden).
	/// </summary>
	public static class APIsUser32
	{
		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern int SendMessage( IntPtr hWnd, int msg, int wParam, ref APIsStructs.LVHITTESTINFO lParam );
	}
}
