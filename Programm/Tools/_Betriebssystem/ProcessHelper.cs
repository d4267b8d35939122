/*
 * Runs a command through cmd.exe, optionally elevated via the runas verb. It waits up to the
 * timeout and throws if the process is still running or exited with a non-zero code.
 */
using System;
using System.Diagnostics;

namespace Tools._Betriebssystem
{
	public static class ProcessHelper
	{
		public static void RunProcess( string Command, string DisplayName, bool WithAdminPrivileges = false, int TimeoutSekunden = 30 )
		{
			Process prozess = new Process();
			prozess.StartInfo.FileName = "cmd.exe";
			if( WithAdminPrivileges )
			{
				prozess.StartInfo.Verb = "runas";
			}
			// If the command fails, cmd waits 7 seconds and then exits with 1, so failure always
			// yields a non-zero code.
			prozess.StartInfo.Arguments = "/c " + Command + " || ( timeout 7 & exit 1 )";
			prozess.StartInfo.UseShellExecute = true;

			prozess.Start();
			prozess.WaitForExit( TimeoutSekunden * 1000 ); // Sollte sehr schnell fertig sein, Bug in mapsupd.exe

			if( !prozess.HasExited || prozess.ExitCode != 0 )
			{
				throw new Exception( DisplayName + " fehlgeschlagen" + ( prozess.HasExited ?
					$"(Exit-Code {prozess.ExitCode})" :
					$" (Timeout von {TimeoutSekunden} s überschritten)" ) );
			}
		}
	}
}
