/*
 * Wraps a Crystal Reports ActiveX viewer in a WinForms user control that implements
 * ICrystalViewer. Setting ReportSource to a holder whose ReportDoc is a Report hands that report
 * to the inner control, reads its page count and shows the control docked to fill. Paging and zoom
 * calls go straight to the inner control. Its DownloadStarted and DownloadFinished events toggle
 * downloadRunning and report the last page through LastPageKnown_EH. After the download, each
 * ZoomLevelChanged event is turned into ZoomLevelChanged_EH, Navigate_EH and a one-time CR_Loaded.
 */
using CRAXDRT;
using Logik.Basis;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;

namespace FormularModul.CRXI_R2
{
    public class AxReportViewer : UserControl, ICrystalViewer
    {

        /// <summary>
        /// Hosted ActiveX viewer built in InitializeComponent; every navigation method of this
        /// class delegates to it.
        /// </summary>
        private AxCrystalActiveXReportViewerLib11_5.AxCrystalActiveXReportViewer crystalAXReportViewer;

        /// <summary>
        /// Report taken from the holder's ReportDoc; null until a valid ReportSource has been set,
        /// which ReportTitle guards against.
        /// </summary>
        private Report m_report;

        private ReportDocumentHolder m_reportDocHolder;

        private KernelAx kax;

        /// <summary>
        /// Set from outside through DocChanged and cleared by the ZoomLevelChanged handler when it
        /// raises CR_Loaded.
        /// </summary>
        private bool bDocChanged;
        /// <summary>
        /// While true, ZoomLevelChanged events from the inner control are ignored; only
        /// DownloadFinished sets it back to false.
        /// </summary>
        private bool downloadRunning;
        private bool lastPageKnown;
        /// <summary>
        /// Limits LastPageKnown_EH to one raise per loaded report, from GetLPN or DownloadFinished;
        /// ReportSource and RefreshReport reset it.
        /// </summary>
        private bool lastPageKnown_Evt;
        private bool locateLastPage;

        /// <summary>
        /// -1 means no page reported yet, so the first Navigate_EH after a load carries -1 as the
        /// old page.
        /// </summary>
        private int currentPageNumber;
        private int lastPageNumber;

        /// <summary>
        /// currentZoom is the last percentage confirmed by the inner control; specZoom holds 1 or 2
        /// for a special zoom mode and -1 otherwise.
        /// </summary>
        private short currentZoom;
        private short specZoom;

        private string reportSourceFile;

        private IContainer components;

        [Obsolete("Nur für den Designer")]
        public AxReportViewer()
        {

            InitializeComponent();
            // No field is set after InitializeComponent here, so every field keeps its default
            // value, including specZoom at 0 rather than -1.
            if (User.Current == null)
            {
                return;
            }
        }

        public AxReportViewer(IKernel Kernel)
        {

            InitializeComponent();
            // Without a current user the control keeps default field values, kax stays unset and
            // the inner viewer remains visible and docked as InitializeComponent left it.
            if (User.Current == null)
            {
                return;
            }

            specZoom = -1;
            currentZoom = 100;
            currentPageNumber = -1;
            lastPageNumber = -1;
            locateLastPage = true;
            lastPageKnown = false;
            lastPageKnown_Evt = false;
            downloadRunning = true;
            bDocChanged = false;

            // Any kernel that is not a KernelAx fails here, after InitializeComponent has already
            // run.
            kax = Kernel as KernelAx;
            if (kax == null)
                throw new ArgumentException("Parametertyp 'KernelAx' erwartet");

            // The viewer stays hidden and undocked until a valid ReportSource shows it and
            // restores Fill docking.
            crystalAXReportViewer.Hide();
            crystalAXReportViewer.Dock = DockStyle.None;

        }

        ~AxReportViewer()
        {
            Trace.WriteLine(".dtor AxCrystal");
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CRViewerType ViewerType => CRViewerType.ActiveX;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ReportDocumentHolder ReportSource
        {
            get
            {
                return m_reportDocHolder;
            }
            set
            {
                Trace.WriteLine("AxReportViewer::set_ReportSource");
                // Any holder without a Report document clears the source and hides the viewer;
                // m_report keeps the previous report, so ReportTitle still reads it.
                if (value == null || value.ReportDoc == null || !(value.ReportDoc is Report))
                {
                    m_reportDocHolder = null;
                    crystalAXReportViewer.Hide();
                    return;
                }
                m_reportDocHolder = value;
                // Both flags are reset so that GetLPN below can raise LastPageKnown_EH again for
                // the new report.
                lastPageKnown = false;
                lastPageKnown_Evt = false;
                try
                {
                    reportSourceFile = value.FileName;
                    if (value != null)
                    {
                        downloadRunning = true;
                        m_report = (value.ReportDoc as Report);
                        Trace.WriteLine("Form Open");
                    }
                    // The page count is read before the report reaches the viewer; GetLPN swallows
                    // its own failures, so the report is still shown when the count cannot be
                    // read.
                    GetLPN();
                    crystalAXReportViewer.ReportSource = m_report;
                    Trace.WriteLine("Form->View");
                    crystalAXReportViewer.Show();
                    if (crystalAXReportViewer.Dock != DockStyle.Fill)
                        crystalAXReportViewer.Dock = DockStyle.Fill;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "EXC::ReportSource3");
                    if (ex.InnerException != null)
                    {
                        Trace.WriteLine(ex.InnerException.Message, "EXC::ReportSource3");
                    }
                }
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DocChanged
        {
            get { return bDocChanged; }
            set { bDocChanged = value; Trace.WriteLine("SET DocChanged", "%%%"); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LocateLastPage
        {
            get { return locateLastPage; }
            set { locateLastPage = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public short ZoomLevel
        {
            // currentZoom changes only in the ZoomLevelChanged handler, so right after a set the
            // getter can still return the old value.
            get { return currentZoom; }
            set
            {
                Trace.WriteLine("AxRV::ZoomLevel " + value.ToString(), "Prop");
                // Accepts 1, 2 or 25 to 400; any other value is traced and otherwise ignored.
                if (value == 1 || value == 2 || (value >= 25 && value <= 400))
                {
                    if (value == 1 || value == 2)
                        specZoom = value;
                    else
                        specZoom = -1;
                    crystalAXReportViewer.Zoom(value);
                }
                Trace.WriteLine("Prop-Zoom: " + value.ToString());
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public short ZoomLevel2
        {
            // Reads and writes specZoom directly, without calling the inner control.
            get { return specZoom; }
            set { specZoom = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ReportTitle
        {
            get
            {
                if (m_report == null)
                {
                    return "";
                }
                return m_report.ReportTitle;
            }
            set
            {
                if (m_report != null)
                {
                    m_report.ReportTitle = value;
                }
            }
        }

        public event ChangeFocus ChangeFocus_EH;
        public event CRViewerEvents_Navigate Navigate_EH;
        public event CRViewerEvents_LastPageKnown LastPageKnown_EH;
        public event CRViewerEvents_ZoomLevelChanged ZoomLevelChanged_EH;
        public event EventHandler CR_Loaded;


        public int GetCurrentPageNumber()
        {
            return crystalAXReportViewer.GetCurrentPageNumber();
        }

        /// <summary>
        /// Returns 0 until a page count is known; DownloadFinished stores -1 when the count is not
        /// final, which also returns 0 here.
        /// </summary>
        public int GetLastPageNumber()
        {
            if (lastPageKnown)
            {
                return lastPageNumber;
            }
            return 0;
        }

        /// <summary>
        /// Reads the count from the report's PrintingStatus and returns true, raising
        /// LastPageKnown_EH once per load; any exception, including a null m_report, leaves the
        /// flags untouched and returns false.
        /// </summary>
        private bool GetLPN()
        {
            try
            {
                lastPageNumber = m_report.PrintingStatus.NumberOfPages;
                Trace.WriteLine("NumOfPg: " + lastPageNumber.ToString());
                lastPageKnown = true;
                if (lastPageKnown)
                {
                    if (LastPageKnown_EH != null && lastPageKnown_Evt == false)
                    {
                        lastPageKnown_Evt = true;
                        Trace.WriteLine("Heureka LPN_Event");
                        LastPageKnown_EH(EventArgs.Empty);
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        public void RefreshReport(bool RefreshServerData)
        {
            // All page state is reset so that both GetLPN and the next DownloadFinished may raise
            // LastPageKnown_EH anew.
            lastPageNumber = -1;
            currentPageNumber = -1;
            downloadRunning = true;
            lastPageKnown = false;
            lastPageKnown_Evt = false;
            crystalAXReportViewer.RefreshEx(RefreshServerData);
            GetLPN();
        }
        public void SetFocus()
        {
            crystalAXReportViewer.Focus();
        }
        public void ShowFirstPage()
        {
            crystalAXReportViewer.ShowFirstPage();
        }
        public void ShowPreviousPage()
        {
            crystalAXReportViewer.ShowPreviousPage();
        }
        public void ShowNextPage()
        {
            crystalAXReportViewer.ShowNextPage();
        }
        public void ShowLastPage()
        {
            crystalAXReportViewer.ShowLastPage();
        }
        public void ShowNthPage(int pageNumber)
        {
            // The inner control takes a short, so the page number is narrowed by the cast.
            crystalAXReportViewer.ShowNthPage((short)pageNumber);
        }
        public void ViewReport()
        {
            crystalAXReportViewer.ViewReport();
            // Focus moves to the inner viewer so it receives keyboard input, including the
            // shortcuts in its PreviewKeyDown handler.
            crystalAXReportViewer.Focus();
        }

        private void crystalAXReportViewer_DownloadStarted(object sender, AxCrystalActiveXReportViewerLib11_5._ICRViewerEvents_DownloadStartedEvent e)
        {
            downloadRunning = true;
            Trace.WriteLine("DownStart " + e.loadingType.ToString());
        }

        private void crystalAXReportViewer_DownloadFinished(object sender, AxCrystalActiveXReportViewerLib11_5._ICRViewerEvents_DownloadFinishedEvent e)
        {
            downloadRunning = false;
            Trace.WriteLine("DownFinish " + e.loadingType.ToString());
            // With LocateLastPage false, a finished download only clears downloadRunning.
            if (!locateLastPage)
            {
                return;
            }
            crystalAXReportViewer.GetLastPageNumber(out lastPageNumber, out lastPageKnown);
            Trace.WriteLine(lastPageKnown, "Heureka 1");
            // While the count is not final, LastPageKnown_EH is raised on every finished download,
            // ignoring lastPageKnown_Evt; listeners must call GetLastPageNumber, which then
            // returns 0.
            if (!lastPageKnown)
            {
                lastPageNumber = -1;
                if (LastPageKnown_EH != null)
                    LastPageKnown_EH(EventArgs.Empty);
                return;
            }
            if (lastPageKnown)
            {
                if (LastPageKnown_EH != null && lastPageKnown_Evt == false)
                {
                    lastPageKnown_Evt = true;
                    Trace.WriteLine("Heureka LPN_Event");
                    LastPageKnown_EH(EventArgs.Empty);
                }
            }
        }

        private void crystalAXReportViewer_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Modifiers must be exactly Control, so combinations such as Ctrl+Shift fall through
            // to the else branch and do nothing.
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.Home)
                {
                    crystalAXReportViewer.ShowFirstPage();
                }
                else if (e.KeyCode == Keys.Prior)
                {
                    crystalAXReportViewer.ShowPreviousPage();
                }
                else if (e.KeyCode == Keys.Next)
                {
                    crystalAXReportViewer.ShowNextPage();
                }
                else if (e.KeyCode == Keys.End)
                {
                    crystalAXReportViewer.ShowLastPage();
                }
                else if (e.KeyCode == Keys.Multiply)
                {
                    // Ctrl+* and Ctrl+/ go through ZoomLevel, which stores 1 or 2 in specZoom.
                    ZoomLevel = 1;
                }
                else if (e.KeyCode == Keys.Divide)
                {
                    ZoomLevel = 2;
                }
                else if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus)       // 10er aufwärts
                {
                    specZoom = -1;
                    // Rounds down to a multiple of 5 and adds 10: at 123 this gives 120 + 10 =
                    // 130; at 395 it gives 405, which is above 400 and leaves the zoom unchanged.
                    int zl = (currentZoom / 5 * 5) + 10;
                    if (zl <= 400)
                    {
                        ZoomLevel = (short)zl;
                    }
                }
                else if (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus)      // 10er abwärts
                {
                    specZoom = -1;
                    // At 37 this gives 35 - 10 = 25, which is accepted; at 33 it gives 20, which
                    // is below 25 and ignored.
                    int s = (currentZoom / 5 * 5) - 10;
                    if (s >= 25)
                    {
                        ZoomLevel = (short)s;
                    }
                }
                else
                {
                    return;
                }
                // Only Ctrl keys handled above are marked as input keys; other Ctrl keys return
                // first.
                e.IsInputKey = true;
            }   // Ende Taste = Ctrl
            else
            {
                // KeyData includes modifiers, so only F8 with no modifier raises ChangeFocus_EH.
                if (e.KeyData == Keys.F8)
                {
                    if (ChangeFocus_EH != null)
                        ChangeFocus_EH(EventArgs.Empty);
                }
            }
        }


        private void crystalAXReportViewer_ViewChanged(object sender, AxCrystalActiveXReportViewerLib11_5._ICRViewerEvents_ViewChangedEvent e)
        {
            Trace.WriteLine("ViewChanged");
        }


        private void crystalAXReportViewer_ZoomLevelChanged(object sender, AxCrystalActiveXReportViewerLib11_5._ICRViewerEvents_ZoomLevelChangedEvent e)
        {
            // Page tracking and Navigate_EH come from this zoom event, and only after
            // DownloadFinished has cleared downloadRunning.
            if (downloadRunning)
            {
                return;
            }
            try
            {
                if (lastPageKnown)
                {
                    // Listeners receive the old and new zoom; currentZoom is updated even when
                    // nobody listens.
                    if (currentZoom != e.zoomLevel)
                    {
                        if (ZoomLevelChanged_EH != null)
                        {
                            Trace.WriteLine("OZM: " + currentZoom.ToString() + " / CZM: " + e.zoomLevel.ToString(), "CRXI Event [Zoom]");
                            ZoomLevelChanged_EH(new Zoom_EventArgs(currentZoom, e.zoomLevel));
                        }
                        currentZoom = e.zoomLevel;
                    }
                    int num = crystalAXReportViewer.GetCurrentPageNumber();
                    if (num != currentPageNumber)
                    {
                        if (Navigate_EH != null)
                        {
                            Trace.WriteLine("OPN: " + currentPageNumber.ToString() + " / CPN: " + num.ToString(), "CRXI Event [Navigate]");
                            Navigate_EH(new NavigateEventArgs(currentPageNumber, num));
                        }
                        currentPageNumber = num;
                    }
                }
                // DocChanged is consumed here even when the last page is still unknown, so
                // CR_Loaded fires once per set.
                if (bDocChanged)
                {
                    bDocChanged = false;
                    CR_Loaded?.Invoke(this, new EventArgs());
                }
                Trace.WriteLine(currentPageNumber.ToString() + " / " + lastPageNumber.ToString() + " / " + lastPageKnown.ToString(), "CRXI Page");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "CRXI EXC (Z)");
            }
        }



        protected override void Dispose(bool disposing)
        {
            // The inner viewer is a child in Controls, and base.Dispose disposes child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts the viewer docked to fill, with a wait cursor and no tab stop, loads its OcxState
        /// from resources and wires the five event handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxReportViewer));
            this.crystalAXReportViewer = new AxCrystalActiveXReportViewerLib11_5.AxCrystalActiveXReportViewer();
            ((System.ComponentModel.ISupportInitialize)(this.crystalAXReportViewer)).BeginInit();
            this.SuspendLayout();
            // 
            // crystalAXReportViewer
            // 
            this.crystalAXReportViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.crystalAXReportViewer.Enabled = true;
            this.crystalAXReportViewer.Location = new System.Drawing.Point(0, 0);
            this.crystalAXReportViewer.Margin = new System.Windows.Forms.Padding(0);
            this.crystalAXReportViewer.Name = "crystalAXReportViewer";
            this.crystalAXReportViewer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("crystalAXReportViewer.OcxState")));
            this.crystalAXReportViewer.Size = new System.Drawing.Size(545, 312);
            this.crystalAXReportViewer.TabIndex = 1;
            this.crystalAXReportViewer.TabStop = false;
            this.crystalAXReportViewer.UseWaitCursor = true;
            this.crystalAXReportViewer.ViewChanged += new AxCrystalActiveXReportViewerLib11_5._ICRViewerEvents_ViewChangedEventHandler(this.crystalAXReportViewer_ViewChanged);
            this.crystalAXReportViewer.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.crystalAXReportViewer_PreviewKeyDown);
            this.crystalAXReportViewer.DownloadStarted += new AxCrystalActiveXReportViewerLib11_5._ICRViewerEvents_DownloadStartedEventHandler(this.crystalAXReportViewer_DownloadStarted);
            this.crystalAXReportViewer.DownloadFinished += new AxCrystalActiveXReportViewerLib11_5._ICRViewerEvents_DownloadFinishedEventHandler(this.crystalAXReportViewer_DownloadFinished);
            this.crystalAXReportViewer.ZoomLevelChanged += new AxCrystalActiveXReportViewerLib11_5._ICRViewerEvents_ZoomLevelChangedEventHandler(this.crystalAXReportViewer_ZoomLevelChanged);
            // 
            // AxReportViewer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.crystalAXReportViewer);
            this.Name = "AxReportViewer";
            this.Size = new System.Drawing.Size(545, 312);
            ((System.ComponentModel.ISupportInitialize)(this.crystalAXReportViewer)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Focuses this user control itself, while SetFocus focuses the inner viewer.
        /// </summary>
        bool ICrystalViewer.Focus()
        {
            return Focus();
        }
    }
}
