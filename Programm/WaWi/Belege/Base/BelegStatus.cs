/*
 * Flag set of document states with one bit each, combinable with bitwise OR.
 */
using System;

namespace WaWi.Belege.Base
{
    [Flags]
    public enum BelegStatus
    {
        DirektLieferbar = 0x1,
        IndirektLieferbar = 0x2, 
        /// <summary>
        /// None is 0 and sets no bit; for example, DirektLieferbar | Fällig gives 0x5.
        /// </summary>
        None = 0x0,
        Fällig = 0x4,
        Liefererinnerung = 0x8,
        Auftragsbestätigung = 0x10,
        Bestellbestätigung = 0x20,
        Angebotswiedervorlage = 0x40,
        AngebotGültig = 0x80,
        PreisanfrageGültig = 0x100,
        Preisanfragewiedervorlage = 0x200,
        AblaufterminÜberschritten = 0x400
    }
}
