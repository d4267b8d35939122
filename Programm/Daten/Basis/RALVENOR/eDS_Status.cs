namespace Daten.Basis.RALVENOR
{
    /// <summary>Datensatz-Status der Zeiterfassungsdaten (Mandant, Person, Zugangscode, Ereignisliste).</summary>
    public enum eDS_Status : sbyte
    {
        Undefined = 0,
        Enabled = 1,
        Active = Enabled,
        Inactive = 2,
        Lost = -1,
    }
}
