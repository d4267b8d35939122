using System.Drawing;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Benachrichtigung einer Listenansicht über ein geändertes Element (Win32 NMLISTVIEW, z.B. LVN_ITEMCHANGED).
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct NMLISTVIEW
	{
		public NMHDR hdr;
		public int iItem;
		public int iSubItem;
		public uint uNewState;
		public uint uOldState;
		public uint uChanged;
		public Point ptAction;
		public System.IntPtr lParam;
	}
}
