/*
 * Tracks whether the machine is suspended or resumed by listening to
 * SystemEvents.PowerModeChanged. The latest mode and timestamps live in static fields shared by
 * all instances. The first instance constructed records a base time and subscribes, unless the
 * registry value PowerManagement is "0". While disabled, Resumed and ResumedEx report true and
 * Suspended reports false.
 */
using System.Diagnostics;
using System.Threading;

using Microsoft.Win32;

namespace System.PowerManagement
{
	public class PowerMonitor
	{
		private static Microsoft.Win32.PowerModes powerMode;

		private static DateTime baseDT = DateTime.MinValue;
		private static DateTime lastResume = DateTime.MinValue;
		private static DateTime lastSuspend = DateTime.MinValue;

		public static bool Disabled = false;
		private static bool init;
		private static int baseTC;
		private static int lastResumeTC;
		private static int lastSuspendTC;
		private static int instanceCount;

		static PowerMonitor()
		{
			try
			{
				using( var registryKey = Registry.CurrentUser.OpenSubKey( @"SOFTWARE\Valnefen\ZEPHIR" ) )
				{
					// If the key is missing, OpenSubKey returns null, so GetValue throws and the
					// empty catch leaves Disabled false.
					Disabled = registryKey.GetValue( "PowerManagement", "1" ).ToString() == "0";
				}
			}
			catch
			{
			}
			if( PM_Support.Disabled )
				Trace.WriteLine( @"Powermanagement ist AUS-geschaltet!", "ZEPHIR Avenue" );
		}

		public PowerMonitor()
		{
			// Counting happens for every instance, but subscribing happens only while init is
			// false.
			Interlocked.Increment( ref instanceCount );
			if( !init )
			{
				init = true;
				baseDT = DateTime.Now;
				baseTC = Environment.TickCount;

				// Starting in Resume makes the status properties report resumed before any power
				// event arrives.
				powerMode = PowerModes.Resume;
				if( !Disabled )
					SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
			}
		}

		/// <summary>
		/// The last finalized instance unsubscribes for every instance, and a later instance can
		/// subscribe again.
		/// </summary>
		~PowerMonitor()
		{
			if( Interlocked.Decrement( ref instanceCount ) == 0 && init )
			{
				init = false;
				if( !Disabled )
					SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
			}
		}

		public DateTime LastResume
		{
			get { return lastResume; }
		}

		public DateTime LastSuspend
		{
			get { return lastSuspend; }
		}

		public static bool Resumed
		{
			get { return Disabled || ( powerMode == PowerModes.Resume ); }
		}

		public static bool ResumedEx
		{
			// Also requires five seconds since the last resume: after a resume at time t, this
			// stays false until t plus 5 s.
			get { return Disabled || ( ( powerMode == PowerModes.Resume ) && ( lastResume.AddSeconds( 5 ) <= DateTime.Now ) ); }
		}

		public static bool Suspended
		{
			get { return ( Disabled ? false : ( powerMode == PowerModes.Suspend ) ); }
		}

		private static void SystemEvents_PowerModeChanged( object sender, PowerModeChangedEventArgs e )
		{
			// Every mode is stored, including StatusChange, which makes both Resumed and Suspended
			// false.
			powerMode = e.Mode;
			if( e.Mode == PowerModes.Resume )
			{
				lastResume = DateTime.Now;
				lastResumeTC = Environment.TickCount;
				Trace.WriteLine( @"Powermanagement ==> Resume" );
			}
			else if( e.Mode == PowerModes.Suspend )
			{
				lastSuspend = DateTime.Now;
				lastSuspendTC = Environment.TickCount;
				Trace.WriteLine( @"Powermanagement ==> Suspend" );
			}
		}
	}
}
