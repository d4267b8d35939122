using Microsoft.Win32;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

using static System.PowerManagement.Kernel32;

namespace System.PowerManagement
{
	#region LibPMSupport

	/// <summary>
	/// Suppresses or enables standby for the application.
	/// Can be switched off with the registry value PowerManagement = "0".
	/// </summary>
	public static class PM_Support
	{
		/// <summary>
		/// Assigned only in the static constructor.
		/// </summary>
		public static readonly bool Disabled = false;

		// Data
		private static IntPtr currentPowerRequest;
		private static bool useLegacyFunctions;
		private static bool enableExceptions = true;
		private static int lastError = 0;

		[DllImport( "kernel32.dll", SetLastError = true )]
		private static extern bool CloseHandle( IntPtr hObject );

		/// <summary>
		/// Static constructor
		/// </summary>
		static PM_Support()
		{
			try
			{
				// If the key is missing, OpenSubKey returns null and the NullReferenceException is
				// swallowed, so Disabled stays false.
				using( var registryKey = Registry.CurrentUser.OpenSubKey( @"SOFTWARE\Valnefen\ZEPHIR" ) )
				{
					Disabled = registryKey.GetValue( "PowerManagement", "1" ).ToString() == "0";
				}
			}
			catch
			{
			}
			if( Disabled )
				Trace.WriteLine( @"Powermanagement ist AUS-geschaltet!", "ZEPHIR Avenue" );

			try
			{
				// PowerSetRequest exists only on newer Windows versions; without it,
				// SetThreadExecutionState is used instead.
				useLegacyFunctions = !PowerAvailabilityRequestsSupported();
			}
			catch
			{
				useLegacyFunctions = true;
			}
		}

		/// <summary>
		/// Enable standby for the application
		/// </summary>
		public static void EnableStandby()
		{
			if( Disabled )
				return;

			try
			{
				if( useLegacyFunctions )
				{
					PM_Support_Legacy.EnableStandby();
					return;
				}

				// Clear the request that was created by SuppressStandby
				if( currentPowerRequest != IntPtr.Zero )
				{
					// The handle is cleared whether or not the clear request succeeds, so a failed
					// clear is never retried.
					if( PowerClearRequest( currentPowerRequest, PowerRequestType.PowerRequestSystemRequired ) )
					{
						CloseHandle( currentPowerRequest );
						currentPowerRequest = IntPtr.Zero;
						Trace.WriteLine( @"Powermanagement ==> Enable Standby (PowerClearRequest)" );
					}
					else
					{
						currentPowerRequest = IntPtr.Zero;
						LogLastError();
						// An exception is thrown only when Windows reported a nonzero error code.
						if( lastError != 0 && enableExceptions )
							throw new Win32Exception( lastError );
					}
				}
			}
			catch
			{
				if( enableExceptions )
					throw;
			}
		}

		/// <summary>
		/// Returns the last Win32 error, or zero. 
		/// </summary>
		/// <returns>Last Win32 error. 0 = No error</returns>
		public static int GetLastError()
		{
			if( useLegacyFunctions )
				return PM_Support_Legacy.GetLastError();
			else
				return lastError;
		}

		/// <summary>
		/// Logs the last Win32 Error
		/// </summary>
		public static void LogLastError()
		{
			// This is only meaningful right after a P/Invoke declared with SetLastError = true.
			lastError = Marshal.GetLastWin32Error();
			Trace.WriteLine( @"Powermanagement ==> Last Win32 Error: )" + lastError.ToString() );
		}

		private static bool PowerAvailabilityRequestsSupported()
		{
			// kernel32 is always loaded in a Win32 process, so the handle is only used for the
			// lookup.
			var handle = LoadLibrary( @"kernel32.dll" );
			return GetProcAddress( handle, @"PowerSetRequest" ) != IntPtr.Zero;
		}

		/// <summary>
		/// Enable or disable exceptions being thrown when an error occurs. Class will always start with EnableExceptions = true.
		/// </summary>
		/// <param name="Enable">True = Enable</param>
		/// <returns>The prior status of this setting</returns>
		public static bool SetEnableExceptions( bool Enable )
		{
			try
			{
				// In legacy mode the setting lives in PM_Support_Legacy, and this class's flag
				// stays unchanged.
				if( useLegacyFunctions ) return PM_Support_Legacy.SetEnableExceptions( Enable );
				bool status = enableExceptions;
				enableExceptions = Enable;
				return status;
			}
			catch
			{
				// If Exceptions are enabled (default), then we will throw any error caught
				if( enableExceptions ) throw;
			}
			// Reached only when an exception was caught while exceptions were disabled.
			return true;
		}

		/// <summary>
		/// Suppress Standby for the application
		/// </summary>
		public static void SuppressStandby()
		{
			if( Disabled )
				return;

			try
			{
				if( useLegacyFunctions )
				{
					PM_Support_Legacy.SuppressStandby();
					return;
				}

				// Check if we already have made a request
				if( currentPowerRequest != IntPtr.Zero )
				{
					// Any earlier request is released first so that only one handle is ever held.
					PowerClearRequest( currentPowerRequest, PowerRequestType.PowerRequestSystemRequired );
					currentPowerRequest = IntPtr.Zero;
				}

				// Ask again
				var context = new POWER_REQUEST_CONTEXT();
				// Flags and Version must match the union layout declared in POWER_REQUEST_CONTEXT.
				context.Flags = POWER_REQUEST_CONTEXT_SIMPLE_STRING;
				context.Version = POWER_REQUEST_CONTEXT_VERSION;
				context.SimpleReasonString = "Standby suppressed by ZEPHIR_Main.exe";
				currentPowerRequest = PowerCreateRequest( ref context );
				if( currentPowerRequest == IntPtr.Zero )
				{
					LogLastError();
					if( lastError != 0 && enableExceptions )
					{
						throw new Win32Exception( lastError );
					}
				}
				// Also reached with a zero handle when exceptions are disabled.
				if( PowerSetRequest( currentPowerRequest, PowerRequestType.PowerRequestSystemRequired ) )
				{
					Trace.WriteLine( @"Powermanagement ==> Suppress Standby (PowerRequestSystemRequired)" );
				}
				else
				{
					currentPowerRequest = IntPtr.Zero;
					LogLastError();
					if( lastError != 0 && enableExceptions )
					{
						throw new Win32Exception( lastError );
					}
				}
			}
			catch
			{
				if( enableExceptions )
					throw;
			}
		}
	}

	/// <summary>
	/// Thread option
	/// </summary>
	internal static class PM_Support_Legacy
	{
		private static bool enableExceptions = true;
		private static int lastError = 0;

		/// <summary>
		/// Enable standby for the thread
		/// </summary>
		internal static void EnableStandby()
		{
			try
			{
				// ES_CONTINUOUS alone resets the thread's requirement so standby is allowed again.
				// A return of 0 means the call failed.
				if( SetThreadExecutionState( ES_CONTINUOUS ) == 0 )
				{
					LogLastError();
					if( lastError != 0 && enableExceptions )
						throw new Win32Exception( lastError );
				}
				else
				{
					Trace.WriteLine( @"Powermanagement ==> Enable Standby (Legacy)" );
				}
			}
			catch
			{
				if( enableExceptions )
					throw;
			}
		}

		/// <summary>
		/// Returns the last Win32 error, or zero. 
		/// </summary>
		/// <returns>Last Win32 error. 0 = No error</returns>
		internal static int GetLastError()
		{
			return lastError;
		}

		/// <summary>
		/// Logs the last Win32 Error
		/// </summary>
		internal static void LogLastError()
		{
			lastError = Marshal.GetLastWin32Error();
			Trace.WriteLine( @"Powermanagement ==> Last Win32 Error: )" + lastError.ToString() );
		}

		/// <summary>
		/// Enable or disable exceptions being thrown when an error occurs. Class will always start with EnableExceptions = true.
		/// </summary>
		/// <param name="Enable">True = Enable</param>
		/// <returns>The prior status of this setting</returns>
		internal static bool SetEnableExceptions( bool Enable )
		{
			bool status = enableExceptions;
			enableExceptions = Enable;
			return status;
		}

		/// <summary>
		/// Suppress Standby for the thread
		/// </summary>
		internal static void SuppressStandby()
		{
			try
			{
				// ES_CONTINUOUS keeps the state in effect until the next call on this same thread,
				// so EnableStandby must run on the same thread.
				if( SetThreadExecutionState( ES_CONTINUOUS | ES_SYSTEM_REQUIRED ) == 0 )
				{
					LogLastError();
					if( lastError != 0 && enableExceptions )
						throw new Win32Exception( lastError );
				}
				else
				{
					Trace.WriteLine( @"Powermanagement ==> Suppress Standby (Legacy)" );
				}
			}
			catch
			{
				if( enableExceptions )
					throw;
			}
		}
	}
	#endregion
}
