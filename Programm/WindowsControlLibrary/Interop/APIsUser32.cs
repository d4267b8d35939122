using System;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// user32 SendMessage für Treffertests (unter Mono nicht vorhanden) und GetDlgItem.
	/// </summary>
	public static class APIsUser32
	{
		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern int SendMessage( IntPtr hWnd, int msg, int wParam, ref APIsStructs.LVHITTESTINFO lParam );

		[DllImport( "user32.dll", EntryPoint = "GetDlgItem" )]
		private static extern IntPtr GetDlgItemNativ( IntPtr hWnd, int nIDDlgItem );

		/// <summary>
		/// Kindfenster hWnd mit der Kennung nIDDlgItem. Stand-in unter Mono: dort steht "user32.dll" für
		/// libMonoSupportW, das nur SendMessage, FindWindowEx, GetWindowLong und SetWindowPos kennt; ein
		/// Steuerelement hat dort keine Win32-Kindfenster, also gibt es kein Handle (IntPtr.Zero).
		/// </summary>
		public static IntPtr GetDlgItem( IntPtr hWnd, int nIDDlgItem )
		{
			try
			{
				return GetDlgItemNativ( hWnd, nIDDlgItem );
			}
			catch ( EntryPointNotFoundException )
			{
				return IntPtr.Zero;
			}
		}
	}
}
