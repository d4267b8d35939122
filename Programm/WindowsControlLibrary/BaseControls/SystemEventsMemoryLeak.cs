using Microsoft.Win32;

using System;

using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Utility class to avoid the memory leak in SystemEvents.
	/// From http://support.microsoft.com/default.aspx?scid=kb;en-us;820304
	/// </summary>
	public sealed class SystemEventsMemoryLeak
	{
		// Can't construct
		private SystemEventsMemoryLeak()
		{
		}

		// Remove the leak by removing a delegate to the 'target' object.
		// This should be called when the target (or the control the target is within)
		// is being dispose()d.
		public static void Workaround( Object Target )
		{
			// Delegate.CreateDelegate binds to a method named UserPreferenceChanged on Target; if
			// Target has no such method it throws, and the error is logged instead of escaping
			// Dispose.
			try
			{
				SystemEvents.UserPreferenceChanged -=
					(UserPreferenceChangedEventHandler)Delegate.CreateDelegate( typeof( UserPreferenceChangedEventHandler ),
					Target, "UserPreferenceChanged" );
			}
			catch( Exception ex )
			{
				// The second argument to Logger.Log is passed as true; its meaning lies in Logger.
				Logger.Log( ex, true );
			}
		}
	}
}
