namespace Forms.Mgmt.Pim
{
    /// <summary>
    /// Die Oberfläche zu den Verweisen des PIM-Moduls; das Programm setzt sie beim Start als Instanz.
    /// </summary>
    public class VerweisManager : Daten.Mgmt.Pim.VerweisManager
    {
    }
}
