namespace DatabaseLibrary.Misc
{
    /// <summary>
    /// Ja, Nein oder nicht gesetzt (als ein Byte gespeichert).
    /// </summary>
    public enum eTriState : sbyte
    {
        Unset = -1,
        Off = 0,
        On = 1,

        // andere Schreibweisen
        Nix = Unset,
        False = Off, falsch = Off, Nein = Off, Unchecked = Off,
        True = On, ON = On, wahr = On, Ja = On,
    }
}
