using System.Runtime.InteropServices;

namespace PeriodenAbschluss.Elster
{
    /// <summary>
    /// Druckparameter des ERiC-Moduls (eric_druck_parameter_t): ob und wie das Protokoll als PDF ausgegeben wird.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct druck_parameter
    {
        /// <summary>Version der Struktur</summary>
        public int version;
        /// <summary>1: Vorschau (Wasserzeichen)</summary>
        public int vorschau;
        /// <summary>1: erste Seite mit Deckblatt</summary>
        public int ersteSeite;
        /// <summary>1: Duplexdruck</summary>
        public int duplexDruck;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pdfName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string fussText;
    }
}
