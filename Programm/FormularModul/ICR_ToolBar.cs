using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using Daten;
using FormularModul.CRXI_R2;
using MapiSupport.SmtpMail;
using WindowsControlLibrary.Benutzerverwaltung;

namespace FormularModul
{
    /// <summary>
    /// Alle CR-ToolBars sollten dieses Interface implementieren
    /// </summary>
    public interface ICR_Toolbar : IDisposable
    {
        /// <summary>
        /// Contract for report toolbars; button clicks are passed on through CR_TB_Click with the
        /// toolbar as sender.
        /// </summary>
        Control Control { get; }
        ReportDocumentHolder Document { get; set; }
        IKernel Kernel { get; }
        //
        // !!! DER Handler -> Resend an Schnittstellen nach aussen..
        //     die bekommen also das ToolBar-Object geschickt (this)
        //
        // !!! Die Schnittstellenroutine 'CR_TB_Click' muss man nach
        //     Erstellen der ICR_Toolbar ebenfalls intialisieren..
        //
        event ToolBarButtonEventHandler CR_TB_Click;
        event EventHandler CR_Loaded2;

        System.DateTime FormDate { get; set; }
        PRINTER_PARAMS2 PP { get; set; }
        User User { get; set; }
        Point Location { get; set; }
        Size Size { get; set; }
        DockStyle Dock { get; set; }
        ZephirMailMessage EmailHeader { get; set; }
        ArrayList DocParams { get; set; }
        bool AutoZoom { get; set; }
        bool Ausgedruckt { get; set; }
        bool ShowExitButton { get; set; }
        bool ShowInfoButton { get; set; }
        bool ShowLoadButton { get; set; }
        bool ShowWarningButton { get; set; }
        int CurrentPage { get; }
        int FormID { get; set; }
        int Pages { get; }
        int TabIndex { get; set; }
        /// <summary>
        /// Zoom is a short value, matching ZoomLevel in ICrystalViewer.
        /// </summary>
        short Zoom { get; set; }
        string FormCodes { get; set; }
        string Name { get; set; }
        string Parameter { get; set; }
        //---------------------------------------------------------------------------
        void Do_EMailPDF();
        void Do_Fax();
        void Do_Print();
        void Do_PrintSetup();
        void ExportCrystalRPT();
        bool ExportToDisk(CrystalDecisions.Shared.ExportFormatType formatType, string fileName);
        void ExportXLS();
        void RefreshReport();
        void RefreshReport(ReportDocument value);
        void SetCRToolbar_RptExport(bool Enabled);
        /// <summary>
        /// Einstellen des internen Status (benutzt von 'CC_Viewer1' und 'CRWPFTB.CRToolbar4WPF')
        /// Diese Routine haelt eine Methode der Form bereit, um den Button $id zugreifbar innerhalb
        /// der Form zu haben. Dazu hat die 'ToolbarForm' ein Attribut 'API_SetTB4', welches auf diese
        /// Form zeigt..
        /// Diese Form hat also die beiden Funktionen:
        ///  1. Sie kommuniziert alle Button-Aufrufe der CR_ToolBar-UC an den 'FormLoader'
        ///  2. Sie stellt die im FormLoader benutzte Methode parat, um auf objekt‑interne Dinge
        ///     zugreifen zu können (z.B. Button Enabled setzen.)
        /// </summary>
        /// <remarks>
        /// Hinweis: Ich hole mir die Button-Instanz manuell aus der Designer.cs Datei herraus,
        /// gebe mal eine Handleinstellung ein und passe die '*.Designer.cs' so an, wie die VS-Klasse
        /// </remarks>
        void SetCRToolbarStatus(sbyte Status);
        void SetRDH4Export(ReportDocumentHolder value);
    } // ICR_Toolbar Interface
} // Namespace FormularModul
