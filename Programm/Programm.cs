using System;
using System.Reflection;
using Forms._Main;
using Tools;

// Die Programmversion; der Mandant muss sie in mandant.aZephirVersion haben (Versionsprüfung beim Anmelden),
// und sie erreicht die Mindestversion der Diensttypen (ZephirServiceTyp.SupportedMinVersion, bis 4.4.1).
[assembly: AssemblyVersion("4.4.1.0")]

namespace Programm
{
    static class Programm
    {
        [STAThread]
        static void Main()
        {
            // Einzelinstanz prüfen, Oberfläche einrichten; Try endet mit PostMainRelease (Anmeldung, Lizenz, Hauptfenster)
            var helper = new MainHelper(false, true, true);
            try
            {
                Environment.ExitCode = helper.Try(ZephirPaket.Avenue) ? 0 : 1;
            }
            catch (Exception ex)
            {
                helper.Catch(ex);
                Environment.ExitCode = 1;
            }
            finally
            {
                helper.Finally();
            }
        }
    }
}
