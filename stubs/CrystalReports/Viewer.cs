// Plain stand-in for the Crystal Reports viewer (CrystalDecisions.Windows.Forms, .ViewerObjectModel,
// .ReportAppServer, .ReportSource): not the real viewer. CrystalReportViewer shows the plain document
// of its ReportSource (see PlainDocument) as text, one "page" of 60 lines at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.ReportAppServer.ReportDefModel
{
    /// <summary>
    /// Viewer control: setting ReportSource rebuilds the text lines from a ReportDocument, empties
    /// them for anything else, returns to page 1 and redraws. The paging methods keep the page
    /// number within range, raise Navigate and redraw. Zoom changes the font size.
    /// </summary>
    public class ObjectFormat
    {
        public string ToolTipText { get; set; } = "";
    }

    public interface ISCRBoxObject { }
}

namespace CrystalDecisions.ReportAppServer
{
    internal static class Namespace { }
}

namespace CrystalDecisions.ReportSource
{
    internal static class Namespace { }
}

namespace CrystalDecisions.CrystalReports.ViewerObjectModel
{
    public class ReportObjectInstance { }

    public class ImageObjectInstance : ReportObjectInstance
    {
        public Stream bitmapStream;
    }

    public class SubreportObjectInstance : ReportObjectInstance
    {
        public PageObject SubreportPage { get; set; }
    }

    public class SectionInstance
    {
        public IList ReportObjectInstances { get; } = new List<ReportObjectInstance>();
    }

    public class PageObject
    {
        public List<SectionInstance> SectionInstances { get; } = new List<SectionInstance>();
        public void CleanUpContent() => SectionInstances.Clear();
    }

    public class PageObjects : List<PageObject> { }
}

namespace CrystalDecisions.Windows.Forms
{
    using CrystalDecisions.CrystalReports.ViewerObjectModel;

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void ExceptionEventHandler(object source, ExceptionEventArgs e);

    public class NavigateEventArgs : EventArgs
    {
        public NavigateEventArgs(int current, int newPage) { CurrentPageNumber = current; NewPageNumber = newPage; }
        public int CurrentPageNumber { get; }
        public int NewPageNumber { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigateEventHandler(object source, NavigateEventArgs e);

    public class ZoomEventArgs : EventArgs
    {
        public ZoomEventArgs(int level) { NewZoomFactor = level; }
        public int NewZoomFactor { get; }
    }

    public delegate void ZoomEventHandler(object source, ZoomEventArgs e);

    public class ReportDocumentBase
    {
        private PageObjects pages = new PageObjects();
        internal ReportDocumentBase(ReportDocument doc) { Document = doc; }
        internal ReportDocument Document { get; }
    }

    public class ReportDocumentManager
    {
        internal readonly List<ReportDocumentBase> docs = new List<ReportDocumentBase>();
        public int ActiveMainDocumentIndex => docs.Count - 1;
        public ReportDocumentBase GetMainReportDocument(int index) => index >= 0 && index < docs.Count ? docs[index] : null;
    }

    public class PageView : Panel
    {
        public ReportDocumentManager ReportDocumentManager { get; } = new ReportDocumentManager();
    }

    public enum ToolPanelViewType { None = 0, GroupTree = 1, ParameterPanel = 2 }

    public class CrystalReportViewer : UserControl
    {
        private const int ZeilenJeSeite = 60;
        private readonly PageView pageView = new PageView { Dock = DockStyle.Fill };
        private readonly TextBox text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };
        private object reportSource;
        private List<string> lines = new List<string>();
        private int page = 1;
        private int zoom = 100;

        public CrystalReportViewer()
        {
            pageView.Controls.Add(text);
            Controls.Add(pageView);
        }

        public event ExceptionEventHandler Error;
        public event NavigateEventHandler Navigate;
        public event ZoomEventHandler ViewZoom;
        public event EventHandler Load2;

        /// <summary>
        /// These display and button flags are only stored and change nothing on screen, unlike the
        /// Crystal viewer, which shows or hides its toolbar, status bar and group tree by them.
        /// </summary>
        public bool DisplayToolbar { get; set; } = true;
        public bool DisplayStatusBar { get; set; } = true;
        public bool DisplayGroupTree { get; set; }
        public bool ShowGroupTreeButton { get; set; }
        public bool ShowRefreshButton { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool EnableDrillDown { get; set; }
        public bool EnableToolTips { get; set; }
        public ToolPanelViewType ToolPanelView { get; set; }
        public string SelectionFormula { get; set; }
        public bool ReuseParameterValuesOnRefresh { get; set; }

        /// <summary>The lines shown (the plain document of the report source).</summary>
        public IReadOnlyList<string> Lines => lines;

        public object ReportSource
        {
            get => reportSource;
            set
            {
                reportSource = value;
                pageView.ReportDocumentManager.docs.Clear();
                if (value is ReportDocument rd)
                {
                    pageView.ReportDocumentManager.docs.Add(new ReportDocumentBase(rd));
                    lines = PlainDocument.Lines(rd);
                }
                else
                    lines = new List<string>();
                page = 1;
                ShowPage();
            }
        }

        public int GetCurrentPageNumber() => page;
        public int GetLastPageNumber() => Math.Max(1, (lines.Count + ZeilenJeSeite - 1) / ZeilenJeSeite);
        public void ShowFirstPage() => ShowNthPage(1);
        public void ShowLastPage() => ShowNthPage(GetLastPageNumber());
        public void ShowNextPage() => ShowNthPage(page + 1);
        public void ShowPreviousPage() => ShowNthPage(page - 1);

        public void ShowNthPage(int pageNumber)
        {
            int neu = Math.Max(1, Math.Min(GetLastPageNumber(), pageNumber));
            Navigate?.Invoke(this, new NavigateEventArgs(page, neu));
            page = neu;
            ShowPage();
        }

        public void Zoom(int zoomLevel)
        {
            zoom = zoomLevel;
            ViewZoom?.Invoke(this, new ZoomEventArgs(zoomLevel));
            // Zoom levels 1 and 2 show at 100% here, while the Crystal viewer fits the page width
            // for 1 and the whole page for 2. Other levels scale the 9-point font, for example 150
            // gives 13.5 points, and the size never goes below 4 points.
            text.Font = new Font(FontFamily.GenericMonospace, Math.Max(4f, 9f * (zoomLevel > 2 ? zoomLevel : 100) / 100f));
        }

        public void RefreshReport()
        {
            ReportSource = reportSource;
        }

        public void PrintReport()
        {
            // This prints one copy at once with no print dialog, and it does nothing when the
            // source is not a ReportDocument.
            if (reportSource is ReportDocument rd)
                rd.PrintToPrinter(1, false, 0, 0);
        }

        /// <summary>
        /// The empty body opens no export dialog, unlike the Crystal viewer.
        /// </summary>
        public void ExportReport() { }

        private void ShowPage()
        {
            text.Lines = lines.Skip((page - 1) * ZeilenJeSeite).Take(ZeilenJeSeite).ToArray();
        }

        internal void RaiseError(Exception e) => Error?.Invoke(this, new ExceptionEventArgs(e));
    }
}
