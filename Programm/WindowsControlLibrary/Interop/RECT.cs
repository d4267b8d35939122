using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Rechteck in Fensterkoordinaten (Win32 RECT).
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
