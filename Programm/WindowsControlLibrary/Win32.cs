using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WindowsControlLibrary
{
	/// <summary>
	/// Tastatur- und Bildlaufzustand eines Fensters.
	/// </summary>
	public static class Win32
	{
		/// <summary>Bildlaufleisten für <see cref="GetScrollPos"/>.</summary>
		public enum BarFlags
		{
			SB_HORZ = 0,
			SB_VERT = 1,
			SB_CTL = 2,
			SB_BOTH = 3
		}

		[DllImport( "user32.dll", EntryPoint = "GetScrollPos" )]
		private static extern int NativeGetScrollPos( IntPtr hWnd, int nBar );

		/// <summary>
		/// Position der Bildlaufleiste; 0, wo user32 fehlt (Mono).
		/// </summary>
		public static int GetScrollPos( IntPtr hWnd, int nBar )
		{
			try
			{
				return NativeGetScrollPos( hWnd, nBar );
			}
			catch ( Exception e ) when ( e is DllNotFoundException || e is EntryPointNotFoundException )
			{
				return 0;
			}
		}

		/// <summary>
		/// Zustand einer Umschalttaste wie user32 GetKeyState: Bit 0x8000 gesetzt, solange die Taste gedrückt ist
		/// (VK_SHIFT 0x10, VK_CONTROL 0x11, VK_MENU 0x12); aus <see cref="Control.ModifierKeys"/> gelesen.
		/// </summary>
		public static short GetKeyState( int nVirtKey )
		{
			Keys taste;
			switch ( nVirtKey )
			{
				case 0x10: taste = Keys.Shift; break;
				case 0x11: taste = Keys.Control; break;
				case 0x12: taste = Keys.Alt; break;
				default: return 0;
			}
			return ( Control.ModifierKeys & taste ) == taste ? unchecked( (short)0x8000 ) : (short)0;
		}
	}
}
