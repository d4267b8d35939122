using System;

namespace PersonalModul.PersonalEinrichtung.Urlaubsart
{
    /// <summary>
    /// Bits der Spalte krankmeldungsart.eOptionen.
    /// </summary>
    [Flags]
    public enum KrankmeldungsartOptionen
    {
        /// <summary>Art ist nicht mehr aktiv.</summary>
        Inaktiv = 1,
        /// <summary>Die Krankmeldungstage dieser Art gehen in die Auswertung am Personal ein.</summary>
        AuswertungKrankmeldungstageAnPersonalübergeben = 2
    }
}
