/*
 * Notification header followed by the list-view item, in this order.
 */
namespace WindowsControlLibrary.Interop
{
	public struct LVDISPINFO // http://msdn.microsoft.com/en-us/library/bb761784%28v=vs.85%29.aspx
	{
		public NMHDR hdr;
		public LVITEM item;
	}
}
