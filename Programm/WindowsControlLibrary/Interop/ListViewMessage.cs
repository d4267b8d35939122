using System;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Sendet <see cref="LVM"/>-Nachrichten an eine Listenansicht (user32 SendMessage; unter Mono nicht vorhanden).
	/// </summary>
	public static class ListViewMessage
	{
		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern int SendMessage( IntPtr hWnd, LVM msg, int wParam, int lParam );

		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern int SendMessage( IntPtr hWnd, LVM msg, int wParam, ref LVITEM lParam );

		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern int SendMessage( IntPtr hWnd, LVM msg, int wParam, ref RECT lParam );
	}
}
