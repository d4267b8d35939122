namespace Forms.Rewe.Fibu
{
    /// <summary>
    /// Die Oberfläche zu den Verweisen der Finanzbuchhaltung; das Programm setzt sie beim Start als Instanz.
    /// </summary>
    public class VerweisManager : Daten.Rewe.Fibu.VerweisManager
    {
    }
}
