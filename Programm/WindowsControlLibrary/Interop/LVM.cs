namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Nachrichten an eine Win32-Listenansicht (LVM_FIRST = 0x1000).
	/// </summary>
	public enum LVM
	{
		GETITEMRECT = 0x1000 + 14,
		ENSUREVISIBLE = 0x1000 + 19,
		GETTOPINDEX = 0x1000 + 39,
		SETITEMSTATE = 0x1000 + 43,
		SETITEMCOUNT = 0x1000 + 47
	}
}
