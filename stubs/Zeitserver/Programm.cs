// Konsolenstart des Zeitserver-Ersatzes (Stand-in): dotnet build und dann
//   mono bin/Debug/net48/Zeitserver.exe [Pipename]
// Eingabe "kommen <Person-GUID>" bzw. "gehen <Person-GUID>" legt eine Buchung an, eine leere Zeile beendet.
using System;
using Daten.Basis.RALVENOR;

namespace Stubs.Zeitserver
{
    internal static class Programm
    {
        private static void Main(string[] args)
        {
            using var server = new ZeitserverErsatz(args.Length > 0 ? args[0] : "ZeitServer").Start();
            Console.WriteLine($"Zeitserver-Ersatz auf Pipe {server.PipeBasis}Slot_Info");
            string zeile;
            while (!string.IsNullOrWhiteSpace(zeile = Console.ReadLine()))
            {
                var teile = zeile.Split(' ');
                if (teile.Length == 2 && Guid.TryParse(teile[1], out Guid person))
                    server.Stempeln(person, teile[0] == "gehen" ? GUID.Gehen : GUID.Kommen, DateTime.Now);
            }
        }
    }
}
