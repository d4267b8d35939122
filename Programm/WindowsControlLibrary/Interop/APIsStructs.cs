using System.Drawing;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Win32-Strukturen für die Treffertests einer Listenansicht.
	/// </summary>
	public static class APIsStructs
	{
		[StructLayout( LayoutKind.Sequential )]
		public struct POINTAPI
		{
			public int x;
			public int y;

			public POINTAPI( Point P )
			{
				x = P.X;
				y = P.Y;
			}
		}

		/// <summary>LVHITTESTINFO für LVM_SUBITEMHITTEST: liefert Zeile und Spalte an einem Punkt.</summary>
		[StructLayout( LayoutKind.Sequential )]
		public struct LVHITTESTINFO
		{
			public POINTAPI pt;
			public int flags;
			public int iItem;
			public int iSubItem;
			public int iGroup;
		}
	}
}
