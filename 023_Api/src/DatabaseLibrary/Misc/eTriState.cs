namespace DatabaseLibrary.Misc
{
    /// <summary>
    /// Dreiwertiger Zustand (nicht gesetzt / ja / nein), im Protokoll als sbyte übertragen.
    /// Die Namensvarianten der Aufrufer sind Aliase desselben Werts.
    /// </summary>
    public enum eTriState : sbyte
    {
        Unset = 0,
        Unchecked = Unset,
        Nix = Unset,
        True = 1,
        ON = True,
        On = True,
        Ja = True,
        wahr = True,
        False = -1,
        Off = False,
        Nein = False,
        falsch = False,
    }
}
