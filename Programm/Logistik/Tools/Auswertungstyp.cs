/*
 * Chooses one of three evaluations. The members have no explicit values, so they are 0 to 2 in
 * declaration order, and reordering them changes their numbers.
 */
using FiBuModul.Base;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Belege;
using PersonalModul;
using static System.Net.Mime.MediaTypeNames;
using WindowsControlLibrary.Globalization;

namespace Logistik.Tools
{
    /// <summary>
    /// Umfasst die Enumeratoren des Fahrtenbuches.
    /// </summary>
    public enum Auswertungstyp
    {
        Fahrtenbuch,
        Kosten,
        Steuerbetrachtung
    }
}
