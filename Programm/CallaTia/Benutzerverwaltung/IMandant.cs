namespace CallaTia.Benutzerverwaltung
{
    /// <summary>
    /// Der Mandant, für den ein Benutzer angemeldet ist.
    /// </summary>
    public interface IMandant
    {
        int ID { get; }
    }
}
