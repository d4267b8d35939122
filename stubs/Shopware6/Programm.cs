// Konsolenstart des Shopware-6-Ersatzservers (Stand-in): dotnet build und dann
//   mono bin/Debug/net48/Shopware6Ersatz.exe [port] [clientId] [clientSecret]
using System;

namespace Stubs.Shopware6
{
	internal static class Programm
	{
		private static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8600;
			using var server = new ShopwareErsatz(port, args.Length > 1 ? args[1] : "ersatz", args.Length > 2 ? args[2] : "geheim").Start();
			Console.WriteLine($"Shopware-6-Ersatz auf {server.HostUri} (Ende mit Enter)");
			Console.ReadLine();
		}
	}
}
