using System;
using PPS.Planung.Technologien.Verantwortungsbereich;
using WindowsControlLibrary.Interfaces;
using DatabaseLibrary;

namespace PPS.Planung.Technologien.Verantwortungsbereich
{
    /// <summary>
    /// Enum, wie ein VB angelegt wurde
    /// </summary>
    public enum ArtAngelegtVerantwortungsBereich
    {
        /// <summary>
        /// Durch den Nutzer
        /// </summary>
        User = 0,
        /// <summary>
        /// Automatisch durch das System
        /// </summary>
        System = 1
    }
}
