// Konsolenstart des ecoDMS-Ersatzservers (Stand-in): dotnet build und dann
//   mono bin/Debug/net48/EcoDmsErsatz.exe [port] [benutzer] [passwort]
using System;

namespace Stubs.EcoDms
{
	internal static class Programm
	{
		private static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8180;
			using var server = new EcoDmsErsatz(port, args.Length > 1 ? args[1] : "ecodms", args.Length > 2 ? args[2] : "ecodms").Start();
			Console.WriteLine($"ecoDMS-Ersatz auf {server.BasisUri} (Ende mit Enter)");
			Console.ReadLine();
		}
	}
}
