using System;
using System.Reflection;

// Die Programmversion; der Mandant muss sie in mandant.aZephirVersion haben (Versionsprüfung beim Anmelden).
[assembly: AssemblyVersion("1.0.0.0")]

namespace Programm
{
    static class Programm
    {
        [STAThread]
        static void Main()
        {
        }
    }
}
