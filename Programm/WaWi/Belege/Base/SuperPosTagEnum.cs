namespace WaWi.Belege.Base
{
    /// <summary>
    /// Kennzeichnet eine Position als Superposition, als Teil einer Superposition oder als gewöhnliche Position.
    /// </summary>
    public enum SuperPosTagEnum
    {
        Standard = 0,
        SuperPos = 1,
        PartOfSuperPos = 2,
    }
}
