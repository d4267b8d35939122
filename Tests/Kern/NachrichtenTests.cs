using System;
using System.IO;
using Daten;
using Logik;
using Tools;
using Xunit;
using VerweisManager = Daten.VerweisManager;

namespace Tests.Kern
{
    // Nachrichten über den VerweisManager eines Dienstes (LogVerweisManager, Ausgabe auf die Konsole)
    public class NachrichtenTests
    {
        [Fact]
        public void NachrichtUndAusnahmeErreichenDieKonsole()
        {
            var vorher = VerweisManager.Instanz;
            var alt = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            try
            {
                VerweisManager.Instanz = new LogVerweisManager(ZephirPaket.Services, true);
                VerweisManager.SendeNachricht("Dienst gestartet");
                try { throw new InvalidOperationException("kaputt"); }
                catch (Exception ex) { VerweisManager.SendeAusnahme(ex, Zusatzinfo: "SQL: SELECT 1"); }
            }
            finally
            {
                Console.SetOut(alt);
                VerweisManager.Instanz = vorher;
            }

            string aus = text.ToString();
            Assert.Contains("Dienst gestartet", aus);
            Assert.Contains("[FEHLER]", aus);
            Assert.Contains("System.InvalidOperationException: kaputt", aus);
            Assert.Contains("SQL: SELECT 1", aus);
        }
    }
}
