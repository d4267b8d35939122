using System;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Sendet eine beliebige Fensternachricht (user32 SendMessage; unter Mono nicht vorhanden).
	/// </summary>
	public static class WindowsFunction
	{
		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern int SendMessage( IntPtr hWnd, uint msg, int wParam, int lParam );
	}
}
