// Start des ZEPHIR-Dienstes außerhalb der Windows-Dienststeuerung (WMI und SCM gibt es unter Mono nicht):
// der Testmodus des ServiceManager mit Datenbank, Dienstkonto und Profil aus App.config, dann die Schleife
// des ServiceHost bis Strg+C. Die Lizenzprüfung bleibt: ohne Lizenz meldet der Dienst die Ablehnung.
//   dotnet build Dienst/Dienst.csproj && mono Dienst/bin/Debug/net48/Dienst.exe
using System;
using System.Configuration;
using System.Threading;
using Dienst;
using SyneLin;
using Tools;
using WindowsControlLibrary.Base;

namespace DienstStart
{
    internal static class Programm
    {
        private static int Main()
        {
            var einstellung = ConfigurationManager.AppSettings;
            var typ = EnumWrapper.GetByID<ZephirServiceTyp>(int.Parse(einstellung["Diensttyp"]));
            if (typ == null)
            {
                Console.Error.WriteLine("Unbekannter Diensttyp " + einstellung["Diensttyp"]);
                return 2;
            }
            ServiceManager.TestModus = (typ, einstellung["Server"], einstellung["Datenbank"], einstellung["Benutzer"], einstellung["Passwort"]);
            // die Programmversion, die der Mandant haben muss (ServiceManager.Login)
            CurrentAnwendung.Version = typeof(ServiceHost).Assembly.GetName().Version;

            var ende = new ManualResetEvent(false);
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; ende.Set(); };
            using (var host = new ServiceHost(true) { ServiceName = einstellung["Dienstname"] })
            {
                host.Start();
                ende.WaitOne();
                host.Stop();
            }
            return 0;
        }
    }
}
