/*
 * Enumerates items from 1 upward, with None set to -1, so no member equals 0.
 */
namespace PPS.Enumerations
{
    public enum eIC_FA_F
    {
        None=-1,
        tsFunktionen = 1,
        tsFertigungsAngebotAbgelaufen,
        tsDruckenDropDown,
        tsNeuDropDown,
    }
}
