using System;
using System.Drawing.Printing;
using Daten.Basis;
using CrystalDecisions.CrystalReports.Engine;
using Daten;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace FormularModul.CRXI_R2
{
    /// <summary>
    /// Form entry identified by its ID; each entry always gets its own holder with empty printer
    /// parameters.
    /// </summary>
    public class FormZ2
    {
        //================================================================
        public readonly int id;
        public ReportDocumentHolder RDH;
        //
        // Name des Formulars, Kurzer Name so wie im Report angezeigt auf welchem es
        // basiert, ein Report kann mehrere Namen besitzen. 
        // Zuordnung FormZ / ReportDoc AspNET wird über Id gemacht.
        private string name;
        public string Name { get { return name; } }
        public int SprachID;
        //
        // Vorgangs-Timestamp
        public readonly DateTime timestamp;
        /// Form-Id exakt am Timestamp ; entspricht in Verbindung mit der User-Id genau einer Zeile in der Tabelle Komponenten                    
        public int version = 0;
        /// <summary>Vorhandene FormCodes, die dieses Formular unterstützt</summary>
        public string formCodes;
        //================================================================
        public FormZ2(int ID)
        {
            id = ID;
            // The holder starts without a document or file name and with type Unknown, until a
            // report is loaded.
            RDH = new ReportDocumentHolder(CRViewerType.Unknown, null, "", "", ID)
            {
                PP = new PRINTER_PARAMS2()
            };
        }

        public FormZ2(int ID, string Name, string FormCodes, DateTime Timestamp, int Version, int SprachID)
        {
            id = ID;
            this.name = Name;
            // Null form codes become empty, so that searches in the string do not fail on null.
            formCodes = FormCodes ?? "";
            timestamp = Timestamp;
            version = Version;
            this.SprachID = SprachID;
            RDH = new ReportDocumentHolder(CRViewerType.Unknown, null, "", "", ID)
            {
                PP = new PRINTER_PARAMS2()
            };
        }
    } // FormZ class
} // Formularmodul.R2
