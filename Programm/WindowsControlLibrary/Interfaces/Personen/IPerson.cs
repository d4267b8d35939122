namespace WindowsControlLibrary.Interfaces.Personen
{
    /// <summary>
    /// Eine Person (Mitarbeiter, Geschäftspartner, Ansprechpartner), über die Kontaktdaten erreichbar.
    /// </summary>
    public interface IPerson
    {
        Kontaktdaten Kontaktdaten { get; }
    }
}
