/*
 * Wraps a CrystalReportViewer in a UserControl with the viewer's own toolbar, status bar and group
 * tree hidden. The host drives paging and zoom through the ICrystalViewer methods and receives the
 * viewer's Navigate, ViewZoom and Enter events re-raised as Navigate_EH, ZoomLevelChanged_EH and
 * ChangeFocus_EH. Assigning ReportSource binds a ReportDocument, resets the last-page flag and
 * then raises LastPageKnown_EH and CR_Loaded. RefreshReport and ViewReport can raise
 * LastPageKnown_EH again only after that flag has been reset. Zoom is tracked twice: currentZoom
 * follows the factor the viewer reports, and specZoom remembers the fit modes 1 and 2.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;

namespace FormularModul.CRXI_R2
{
    /// <summary>
    /// Vorschau des .NET-Kernels (<see cref="KernelNET"/>): der CrystalReportViewer füllt das Steuerelement;
    /// Seitenwechsel und Zoom werden als Ereignisse der Schnittstelle <see cref="ICrystalViewer"/> weitergegeben.
    /// </summary>
    public class NETReportViewer : UserControl, ICrystalViewer
    {
        /// <summary>Der eingebettete Viewer (die Werkzeugleiste greift auf seine Seitenansicht zu).</summary>
        public CrystalReportViewer rflCrystalReportViewer;

        /// <summary>
        /// Holder last accepted by ReportSource; it is set to null when a holder without a
        /// ReportDocument is assigned.
        /// </summary>
        private ReportDocumentHolder m_reportDocHolder;
        /// <summary>
        /// ReportDocument taken from that holder; ReportTitle and GetLastPageNumber treat null as
        /// "no report bound".
        /// </summary>
        private ReportDocument m_report;
        /// <summary>
        /// Only stored and returned through DocChanged; this class never sets it itself.
        /// </summary>
        private bool bDocChanged;
        /// <summary>
        /// When true (the default), ViewReport raises LastPageKnown_EH if it has not yet been
        /// raised for the current report.
        /// </summary>
        private bool locateLastPage = true;
        /// <summary>
        /// Set once LastPageKnown_EH has fired, so the event fires at most once until ReportSource
        /// or RefreshReport clears it.
        /// </summary>
        private bool lastPageKnown_Evt;
        /// <summary>
        /// Updated only from the viewer's ViewZoom event, so setting ZoomLevel changes it only when
        /// the viewer reports the new factor back.
        /// </summary>
        private short currentZoom = 100;
        /// <summary>
        /// Holds 1 or 2 after ZoomLevel was set to a fit mode, and -1 after a percentage or before
        /// any setting.
        /// </summary>
        private short specZoom = -1;

        public NETReportViewer(IKernel Kernel)
        {
            // Any other kernel, and also null (for which the type test is false), raises
            // ArgumentException before any control is created.
            if (!(Kernel is KernelNET))
                throw new ArgumentException("Parametertyp 'KernelNET' erwartet");
            // The built-in toolbar, status bar and group tree are hidden, so paging and zoom are
            // driven through this control's methods.
            rflCrystalReportViewer = new CrystalReportViewer
            {
                Dock = DockStyle.Fill,
                DisplayToolbar = false,
                DisplayStatusBar = false,
                DisplayGroupTree = false,
                ShowGroupTreeButton = false,
            };
            rflCrystalReportViewer.Navigate += (s, e) =>
            {
                Navigate_EH?.Invoke(new NavigateEventArgs(e.CurrentPageNumber, e.NewPageNumber));
            };
            rflCrystalReportViewer.ViewZoom += (s, e) =>
            {
                // The old factor is read before it is overwritten so the event can carry both
                // values; e.g. 100 → 150 raises Zoom_EventArgs(100, 150) and leaves currentZoom at
                // 150.
                short alt = currentZoom;
                currentZoom = (short)e.NewZoomFactor;
                ZoomLevelChanged_EH?.Invoke(new Zoom_EventArgs(alt, e.NewZoomFactor));
            };
            rflCrystalReportViewer.Enter += (s, e) => ChangeFocus_EH?.Invoke(EventArgs.Empty);
            Controls.Add(rflCrystalReportViewer);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CRViewerType ViewerType => CRViewerType.dotNet;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ReportDocumentHolder ReportSource
        {
            get => m_reportDocHolder;
            set
            {
                Trace.WriteLine("NETReportViewer::set_ReportSource");
                // A null holder, or one whose ReportDoc is not a ReportDocument, clears all three
                // references and returns without raising CR_Loaded.
                if (value?.ReportDoc is not ReportDocument rd)
                {
                    m_reportDocHolder = null;
                    m_report = null;
                    rflCrystalReportViewer.ReportSource = null;
                    return;
                }
                m_reportDocHolder = value;
                m_report = rd;
                // The flag is reset before MeldeLetzteSeite so that a new report gets its own
                // LastPageKnown_EH even if the previous report already raised one.
                lastPageKnown_Evt = false;
                rflCrystalReportViewer.ReportSource = rd;
                MeldeLetzteSeite();
                CR_Loaded?.Invoke(this, EventArgs.Empty);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DocChanged
        {
            get => bDocChanged;
            set => bDocChanged = value;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LocateLastPage
        {
            get => locateLastPage;
            set => locateLastPage = value;
        }

        /// <summary>1 = Seitenbreite, 2 = ganze Seite, sonst 25 bis 400 Prozent.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public short ZoomLevel
        {
            get => currentZoom;
            set
            {
                // Values outside these ranges, such as 0, 10 or 500, are ignored without error;
                // 150 zooms to 150 % and sets specZoom to -1, while 2 sets specZoom to 2.
                if (value == 1 || value == 2 || (value >= 25 && value <= 400))
                {
                    specZoom = value == 1 || value == 2 ? value : (short)-1;
                    rflCrystalReportViewer.Zoom(value);
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public short ZoomLevel2 => specZoom;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ReportTitle
        {
            get => m_report?.SummaryInfo.ReportTitle ?? "";
            set
            {
                if (m_report != null)
                    m_report.SummaryInfo.ReportTitle = value;
            }
        }

        public event ChangeFocus ChangeFocus_EH;
        public event CRViewerEvents_Navigate Navigate_EH;
        public event CRViewerEvents_LastPageKnown LastPageKnown_EH;
        public event CRViewerEvents_ZoomLevelChanged ZoomLevelChanged_EH;
        public event EventHandler CR_Loaded;

        public int GetCurrentPageNumber() => rflCrystalReportViewer.GetCurrentPageNumber();
        /// <summary>
        /// Returns 0 while no report is bound, without asking the viewer.
        /// </summary>
        public int GetLastPageNumber() => m_report == null ? 0 : rflCrystalReportViewer.GetLastPageNumber();

        private void MeldeLetzteSeite()
        {
            // Without a subscriber the flag stays false, so a later call (for example from
            // ViewReport) can still raise the event once someone has subscribed.
            if (!lastPageKnown_Evt && LastPageKnown_EH != null)
            {
                lastPageKnown_Evt = true;
                LastPageKnown_EH(EventArgs.Empty);
            }
        }

        public void RefreshReport(bool refreshServerData)
        {
            // The flag is cleared so that the refreshed report raises LastPageKnown_EH again.
            lastPageKnown_Evt = false;
            rflCrystalReportViewer.RefreshReport();
            MeldeLetzteSeite();
        }

        public void SetFocus() => rflCrystalReportViewer.Focus();
        public void ShowFirstPage() => rflCrystalReportViewer.ShowFirstPage();
        public void ShowPreviousPage() => rflCrystalReportViewer.ShowPreviousPage();
        public void ShowNextPage() => rflCrystalReportViewer.ShowNextPage();
        public void ShowLastPage() => rflCrystalReportViewer.ShowLastPage();
        public void ShowNthPage(int PageNumber) => rflCrystalReportViewer.ShowNthPage(PageNumber);

        public void ViewReport()
        {
            // With LocateLastPage false, this method only moves the focus to the viewer.
            if (locateLastPage)
                MeldeLetzteSeite();
            rflCrystalReportViewer.Focus();
        }
    }
}
