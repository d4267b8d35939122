/*
 * Wraps one report document for a viewer. It keeps the form's print parameters, viewer type, file
 * name, parameter name and a flag byte. The flag bits give the derived properties Gesperrt,
 * LimitDatarecords and DenyPreview. It also collects paths of temporary picture files, which
 * Dispose passes to KernelBase.DeleteTempFiles. ClearDocument only drops the document reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using CrystalDecisions.CrystalReports.Engine;

namespace FormularModul.CRXI_R2
{
    public class ReportDocumentHolder : IDisposable
    {
        public DateTime TimeStamp;
        //============================================================================
        public PRINTER_PARAMS2 PP;
        public string aFilialdateiXML;
        public List<string> TempPictureFiles;
        //============================================================================
        ~ReportDocumentHolder()
        {
        }

        public ReportDocumentHolder(CRViewerType Typ, object ReportDoc, string FileName, string ParamName, int FormID)
        {
            // The hash code in the category tells holders apart in debug output.
            Debug.WriteLine(Typ.ToString(), "RDH#" + GetHashCode().ToString("X8"));
            this.Typ = Typ;
            FormFlags = 0; // Formularmaske::FormularFlags
            this.ReportDoc = ReportDoc;
            this.ParamName = ParamName;
            this.FileName = FileName;
            this.FormID = FormID;
            // PP starts null. FormZ2 sets it through an object initializer right after
            // construction.
            PP = null;
            TempPictureFiles = new List<string>();
        }
        public CRViewerType Typ { get; }
        /// <summary>
        /// Bit values: 1 is Gesperrt, 2 is LimitDatarecords, 4 is DenyPreview. For example,
        /// FormFlags 5 makes Gesperrt and DenyPreview true and LimitDatarecords false.
        /// </summary>
        public bool DenyPreview => (FormFlags & 4) == 4;
        /// <summary>Nur Vorschau (der ActiveX-Kernel setzt es; ein Demo-Dongle erzwingt es).</summary>
        public bool PreviewMode { get; set; }
        public bool Gesperrt => (FormFlags & 1) == 1;
        public bool LimitDatarecords => (FormFlags & 2) == 2;
        public byte FormFlags { get; set; }
        public int FormID { get; }
        public object ReportDoc { get; private set; }
        public string FileName { get; }
        public string ParamName { get; set; }
        //
        // Freigeben des Dokuments
        //
        public void ClearDocument()
        {
            ReportDoc = null;
            // Dispose() funzt hier nicht, da nach dem Entfernen des ReferenceDocuments das Objekt nach der Verwendung zum Loeschen bestimmt ist...
        }

        public void Dispose()
        {
            //
            // Temporaere Bilddateien loeschen
            //
            KernelBase.DeleteTempFiles(TempPictureFiles);
        }
    } // ReportDocumentHolder
} // Formularmodul.R2
