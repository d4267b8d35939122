/*
 * Defines the contract a report viewer control offers. It takes a ReportDocumentHolder as its
 * source and reports its viewer type. It pages and zooms through the report. It raises events for
 * navigation, for the last page becoming known, for zoom and focus changes, and for loading. The
 * delegate types give those events their signatures.
 */
using System;

using CrystalDecisions.CrystalReports.Engine;

namespace FormularModul.CRXI_R2
{
    public delegate void CRViewerEvents_LastPageKnown(EventArgs e);
    public delegate void CRViewerEvents_Navigate(NavigateEventArgs e);
    public delegate void CRViewerEvents_ZoomLevelChanged(Zoom_EventArgs e);
    public delegate void ChangeFocus(EventArgs e);

    public enum CRViewerType
    {
        [Obsolete("Wird normalerweise nicht mehr benötigt, s. Klasse 'Kernel'")]
        Obsolete_dotNet = 3,
        /// <summary>
        /// Unknown is 0, the enum's default value. It is also the type FormZ2 passes to each holder
        /// it creates.
        /// </summary>
        Unknown = 0,
        dotNet = 1,
        ActiveX = 2
    }

    public interface ICrystalViewer
    {
        ReportDocumentHolder ReportSource { get; set; }
        CRViewerType ViewerType { get; }
        bool DocChanged { get; set; }
        bool LocateLastPage { get; set; }
        short ZoomLevel { get; set; }
        short ZoomLevel2 { get; }
        string ReportTitle { get; set; }

        bool Focus();
        int GetCurrentPageNumber();
        int GetLastPageNumber();
        void RefreshReport(bool refreshServerData);
        void SetFocus();
        void ShowFirstPage();
        void ShowLastPage();
        void ShowNextPage();
        void ShowNthPage(int PageNumber);
        void ShowPreviousPage();
        void ViewReport();

        event CRViewerEvents_Navigate Navigate_EH;
        event CRViewerEvents_LastPageKnown LastPageKnown_EH;
        event CRViewerEvents_ZoomLevelChanged ZoomLevelChanged_EH;
        event ChangeFocus ChangeFocus_EH;
        event EventHandler CR_Loaded;

    } // Interface ICrystalViewer
} // Namespace Formularmodul.R2
