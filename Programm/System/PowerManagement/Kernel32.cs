/*
 * Declares the kernel32 entry points, flag constants and marshalled types that the
 * power-management classes use to keep the system awake. The ES_ values are bit flags combined for
 * SetThreadExecutionState. The power request functions instead work on a handle from
 * PowerCreateRequest, whose context struct picks a simple reason string through its Flags field.
 */
using System.Runtime.InteropServices;

namespace System.PowerManagement
{
	internal static class Kernel32
	{
		internal const uint ES_AWAYMODE_REQUIRED = 0x00000040;
		/// <summary>
		/// Combined with other ES_ flags, the setting stays in effect until the next call; passed
		/// alone, it clears earlier requirements.
		/// </summary>
		internal const uint ES_CONTINUOUS = 0x80000000;
		internal const uint ES_DISPLAY_REQUIRED = 0x00000002;
		internal const uint ES_SYSTEM_REQUIRED = 0x00000001;
		internal const uint ES_USER_PRESENT = 0x00000004;

		internal const int POWER_REQUEST_CONTEXT_DETAILED_STRING = 2;
		internal const int POWER_REQUEST_CONTEXT_SIMPLE_STRING = 1;
		internal const int POWER_REQUEST_CONTEXT_VERSION = 0;

		/// <summary>
		/// GetProcAddress takes only an ANSI procedure name, hence Ansi with exact spelling;
		/// ThrowOnUnmappableChar makes a non-ANSI name fail rather than be best-fit mapped.
		/// </summary>
		[DllImport( "kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true )]
		internal static extern IntPtr GetProcAddress( IntPtr hModule, string procName );

		[DllImport( "kernel32.dll", CharSet = CharSet.Unicode )]
		internal static extern IntPtr LoadLibrary( string dllToLoad );

		[DllImport( "kernel32.dll", SetLastError = true )]
		internal static extern bool PowerClearRequest( IntPtr PowerRequestHandle, PowerRequestType RequestType );

		[DllImport( "kernel32.dll", SetLastError = true )]
		internal static extern IntPtr PowerCreateRequest( ref POWER_REQUEST_CONTEXT Context );

		[DllImport( "kernel32.dll", SetLastError = true )]
		internal static extern bool PowerSetRequest( IntPtr PowerRequestHandle, PowerRequestType RequestType );

		[DllImport( "kernel32.dll", SetLastError = true )]
		internal static extern uint SetThreadExecutionState( uint esFlags );

		/// <summary>
		/// Sequential Unicode layout matches the native context struct, with the reason passed as a
		/// pointer to a wide string.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
		internal struct POWER_REQUEST_CONTEXT
		{
			public uint Version;
			public uint Flags;
			[MarshalAs( UnmanagedType.LPWStr )]
			public string SimpleReasonString;
		}

		internal enum PowerRequestType
		{
			PowerRequestDisplayRequired = 0,
			PowerRequestSystemRequired = 1,
			PowerRequestAwayModeRequired = 2,
			PowerRequestExecutionRequired = 3
		}
	}
}
