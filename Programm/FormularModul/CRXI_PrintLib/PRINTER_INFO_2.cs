/*
 * Managed form of the Win32 PRINTER_INFO_2 record, for marshalling printer data between .NET and
 * the Windows spooler API. Every string field is marshalled as an ANSI string pointer, so it
 * matches the ANSI form of the record.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace FormularModul.CRXI_PrintLib
{
    /// <summary>
    /// Keep the field order: a struct has sequential layout by default, and the marshaller maps the
    /// fields by position onto the native record.
    /// </summary>
    public struct PRINTER_INFO_2 
     { 
        [MarshalAs(UnmanagedType.LPStr)]
        public string pServerName; 
        [MarshalAs(UnmanagedType.LPStr)]
        public string pPrinterName; 
        [MarshalAs(UnmanagedType.LPStr)] 
        public string pShareName; 
        [MarshalAs(UnmanagedType.LPStr)] 
        public string pPortName; 
        [MarshalAs(UnmanagedType.LPStr)] 
        public string pDriverName; 
        [MarshalAs(UnmanagedType.LPStr)] 
        public string pComment; 
        [MarshalAs(UnmanagedType.LPStr)] 
        public string pLocation; 
        /// <summary>
        /// The DEVMODE block stays a raw pointer, so it has to be read with separate marshalling
        /// calls.
        /// </summary>
        public IntPtr pDevMode;
        [MarshalAs(UnmanagedType.LPStr)]
        public string pSepFile;
        [MarshalAs(UnmanagedType.LPStr)] 
        public string pPrintProcessor; 
        [MarshalAs(UnmanagedType.LPStr)] 
        public string pDatatype; 
        [MarshalAs(UnmanagedType.LPStr)] 
        public string pParameters; 
        public IntPtr pSecurityDescriptor; 
        /// <summary>
        /// Attributes and Status are Win32 bit-flag fields, passed through as plain integers.
        /// </summary>
        public int Attributes;
        public int Priority; 
        public int DefaultPriority; 
        public int StartTime; 
        public int UntilTime; 
        public int Status; 
        public int cJobs; 
        public int AveragePPM; 
     }
}
