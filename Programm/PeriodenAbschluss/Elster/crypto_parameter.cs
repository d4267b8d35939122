using System.Runtime.InteropServices;

namespace PeriodenAbschluss.Elster
{
    /// <summary>
    /// Verschlüsselungsparameter des ERiC-Moduls (eric_verschluesselungs_parameter_t): Zertifikat und PIN
    /// für die authentifizierte Übermittlung.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct crypto_parameter
    {
        /// <summary>Version der Struktur</summary>
        public int version;
        /// <summary>Handle des Zertifikats (EricGetHandleToCertificate)</summary>
        public int zertifikatHandle;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pin;
        [MarshalAs(UnmanagedType.LPStr)]
        public string abrufCode;
    }
}
