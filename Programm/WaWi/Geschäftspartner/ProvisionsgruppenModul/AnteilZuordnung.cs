namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
    /// <summary>
    /// Wie die Vertreteranteile eines importierten Belegs zugeordnet werden.
    /// </summary>
    public enum AnteilZuordnung
    {
        Automatisch = 0,
        ManuellZuordnen,
    }
}
