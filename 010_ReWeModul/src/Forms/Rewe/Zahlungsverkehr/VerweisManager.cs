using System;

namespace Forms.Rewe.Zahlungsverkehr
{
    /// <summary>
    /// Die Oberfläche zu den Verweisen des Zahlungsverkehrs; das Programm setzt sie beim Start als Instanz.
    /// Den Dialog zum Berichtigen einer Zeichenkette (SEPA-Verwendungszweck) enthält der Baum nicht;
    /// er kommt mit dem Zahlungsverkehr.
    /// </summary>
    public class VerweisManager : Daten.Rewe.Zahlungsverkehr.VerweisManager
    {
        public override string ShowZeichenkettenDialog(string Zeichenkette)
        {
            throw new NotImplementedException();
        }

        public override string ShowZeichenkettenDialog(string Zeichenkette, string Sonderzeichen)
        {
            throw new NotImplementedException();
        }
    }
}
