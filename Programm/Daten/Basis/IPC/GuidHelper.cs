using System;

namespace Daten.Basis.IPC
{
    /// <summary>
    /// Besondere GUIDs der Zeiterfassungs-Schnittstelle.
    /// </summary>
    public static class GuidHelper
    {
        /// <summary>
        /// GUID aus lauter 0xFF-Bytes: steht im Admin-Modus für "alle Mandanten" und dient als
        /// Ersatz-Schlüssel, wenn die Datenbank keinen Mandantenschlüssel hat.
        /// </summary>
        public static readonly Guid Full = new Guid(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF });
    }
}
