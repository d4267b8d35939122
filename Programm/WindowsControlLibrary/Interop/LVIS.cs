using System;

namespace WindowsControlLibrary.Interop
{
	/// <summary>
	/// Zustände eines ListView-Eintrags (Win32 LVIS_*).
	/// </summary>
	[Flags]
	public enum LVIS : uint
	{
		NOSTATE = 0,
		FOCUSED = 0x0001,
		SELECTED = 0x0002,
		CUT = 0x0004,
		DROPHILITED = 0x0008,
		OVERLAYMASK = 0x0F00,
		STATEIMAGEMASK = 0xF000
	}
}
