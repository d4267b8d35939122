using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Hinweis einer virtuellen Listenansicht, welche Zeilen sie gleich anzeigen wird (LVN_ODCACHEHINT).
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct NMLVCACHEHINT
	{
		public NMHDR hdr;
		public int iFrom;
		public int iTo;
	}
}
