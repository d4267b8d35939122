/*
 * Four explicit states combining whether an item is optional and whether it is selected.
 * NonOptional is 0, so a default value reads as non-optional.
 */
using System.Windows.Forms;
using DatabaseLibrary;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Interfaces;
using PPS.Enumerations;
using FiBuModul;



namespace PPS.Planung.Technologien
{
    public enum OptionalSelected 
    {
        NonOptional = 0,
        OptionalAndNonSelected = 1,
        OptionalAndSelected = 2,
        OptionalAndNonSelectedVariante = 3
    };
}
