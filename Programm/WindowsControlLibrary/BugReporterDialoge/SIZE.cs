/*
 * Width and height pair with sequential layout for native interop calls.
 */
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.BugReporterDialoge
{
	[StructLayout( LayoutKind.Sequential )]
	public struct SIZE
	{
		public int cx;
		public int cy;
	}
}
