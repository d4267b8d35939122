/*
 * Two roles with explicit values 1 and 2, so default 0 matches neither.
 */
using WindowsControlLibrary.Interfaces;

namespace PPS.Planung.Arbeitsgänge
{
    public enum RessourcenRolle
    {
        Einrichter = 1,
        Bearbeiter = 2
    }
}
