/*
 * Passes certificate holder data to native code: sequential layout keeps the fields in declared
 * order, and every string crosses as a pointer to a null-terminated ANSI string.
 */
using System.Runtime.InteropServices;

namespace PeriodenAbschluss.Elster
{
    /// <summary>
    /// Angaben zum Inhaber eines neu zu erzeugenden Zertifikats (eric_zertifikat_parameter_t).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct zertifikat_parameter
    {
        /// <summary>Version der Struktur</summary>
        public int version;
        /// <summary>
        /// Field order and types must match the native struct, so fields must not be reordered or
        /// inserted.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string name;
        [MarshalAs(UnmanagedType.LPStr)]
        public string land;
        [MarshalAs(UnmanagedType.LPStr)]
        public string ort;
        [MarshalAs(UnmanagedType.LPStr)]
        public string adresse;
        [MarshalAs(UnmanagedType.LPStr)]
        public string email;
        [MarshalAs(UnmanagedType.LPStr)]
        public string organisation;
        [MarshalAs(UnmanagedType.LPStr)]
        public string abteilung;
        [MarshalAs(UnmanagedType.LPStr)]
        public string beschreibung;
    }
}
