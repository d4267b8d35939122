namespace PPS.Planung.Technologien.Kalkulation
{
    /// <summary>
    /// Wann soll eine Neu-Kalkulation in der KalkulationHauptForm automatisch durchgeführt werden?
    /// </summary>
    public enum KalkFormAutoNeu
    {
        /// <summary>
        /// Immer is 0, so an unset value of this type means Immer.
        /// </summary>
        Immer,
        BeiBedarf,
        DefaultKalkulation,
        Nie
    }
}
