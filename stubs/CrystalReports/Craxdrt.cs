// Plain stand-in for the Crystal Reports XI RDC (CRAXDRT, COM) and its ActiveX viewer: the COM engine
// is not registered here, so creating CRAXDRT.Application or the ActiveX viewer fails as it does on a
// machine without the RDC (COMException, class not registered). The program then uses the .NET
// engine stand-in (KernelNET). The other types carry only the members the code names.
using System;
using System.Runtime.InteropServices;

namespace CRAXDRT
{
    public enum CRAlignment { crDefaultAlign = 0, crLeftAlign = 1, crHorCenterAlign = 2, crRightAlign = 3, crJustified = 4 }
    public enum CRDiscreteOrRangeKind { crDiscreteValue = 0, crRangeValue = 1, crDiscreteAndRangeValue = 2 }
    public enum CRExportDestinationType { crEDTDiskFile = 1 }
    public enum CRExportFormatType { crEFTExcelDataOnly = 38, crEFTPortableDocFormat = 31 }
    public enum CRFieldValueType
    {
        crInt8sField = 1, crInt8uField = 2, crInt16sField = 3, crInt16uField = 4, crInt32sField = 5, crInt32uField = 6,
        crNumberField = 7, crCurrencyField = 8, crBooleanField = 9, crDateField = 10, crTimeField = 11, crStringField = 12,
        crDateTimeField = 15
    }
    public enum CRLineStyle { crLSNoLine = 0, crLSSingleLine = 1 }
    public enum CRPaperOrientation { crDefaultPaperOrientation = 0, crPortrait = 1, crLandscape = 2 }
    public enum CRPaperSize { crDefaultPaperSize = 0 }
    public enum CRPaperSource { crPRBinAuto = 7 }
    public enum CRPrinterDuplexType { crPRDPDefault = 0, crPRDPSimplex = 1, crPRDPVertical = 2, crPRDPHorizontal = 3 }
    public enum CRRangeInfo { crRangeNotIncludeUpperLowerBound = 0, crRangeIncludeUpperBound = 1, crRangeIncludeLowerBound = 2, crRangeNoUpperBound = 4, crRangeNoLowerBound = 8 }

    public class Application
    {
        public Application()
        {
            throw new COMException("Crystal Reports RDC (CRAXDRT) ist auf diesem Rechner nicht registriert.", unchecked((int)0x80040154));
        }
        public IReport OpenReport(string FilePath, object OpenMethod) => null;
    }

    /// <summary>COM-Auflistung (1-basiert wie im RDC).</summary>
    public class Liste<T> : System.Collections.IEnumerable
    {
        private readonly System.Collections.Generic.List<T> liste = new System.Collections.Generic.List<T>();
        public int Count => liste.Count;
        public T this[int Index] => liste[Index - 1];
        public System.Collections.IEnumerator GetEnumerator() => liste.GetEnumerator();
    }

    public class Database
    {
        public Liste<DatabaseTable> Tables { get; } = new Liste<DatabaseTable>();
    }

    public class ConnectionProperties
    {
        /// <summary>
        /// NameIDs is always empty and Add and Delete change nothing, so the connection properties
        /// the RDC keeps for a table are not kept here.
        /// </summary>
        public object NameIDs => new object[0];
        public void Add(string Name, object Value) { }
        public void Delete(object Index) { }
    }

    public interface IReport
    {
        Database Database { get; }
        ParameterFieldDefinitions ParameterFields { get; }
        Liste<GroupNameFieldDefinition> GroupNameFields { get; }
        Liste<IArea> Areas { get; }
        Liste<IFormulaFieldDefinition> FormulaFields { get; }
    }

    public class Report : IReport
    {
        public Database Database { get; } = new Database();
        public ParameterFieldDefinitions ParameterFields { get; } = new ParameterFieldDefinitions();
        public Liste<GroupNameFieldDefinition> GroupNameFields { get; } = new Liste<GroupNameFieldDefinition>();
        public Liste<IArea> Areas { get; } = new Liste<IArea>();
        public Liste<IFormulaFieldDefinition> FormulaFields { get; } = new Liste<IFormulaFieldDefinition>();
        public Liste<Section> Sections { get; } = new Liste<Section>();
        public ExportOptions ExportOptions { get; } = new ExportOptions();
        public string ReportTitle { get; set; }
        public string KeywordsInReport { get; set; }
        public string PrinterName { get; set; } = "";
        public CRPrinterDuplexType PrinterDuplex { get; set; }
        public CRPaperOrientation PaperOrientation { get; set; }
        public CRPaperSize PaperSize { get; set; }
        public CRPaperSource PaperSource { get; set; }
        public int TopMargin { get; set; }
        public int LeftMargin { get; set; }
        public int RightMargin { get; set; }
        public int BottomMargin { get; set; }
        public bool HasSavedData { get; set; }
        public PrintingStatus PrintingStatus { get; } = new PrintingStatus();
        public void DiscardSavedData() { }
        /// <summary>
        /// Only the printer name is kept; the driver and port names are dropped.
        /// </summary>
        public void SelectPrinter(string DriverName, string PrinterName, string PortName) => this.PrinterName = PrinterName;
        /// <summary>
        /// Export, PrintOut and PrintOutEx do nothing here, where the RDC exports or prints the
        /// report.
        /// </summary>
        public void Export(object PromptUser) { }
        public void PrintOut(object PromptUser, object NumberOfCopy, object Collated, object StartPageN, object StopPageN) { }
        public void PrintOutEx(object PromptUser, object NumberOfCopy, object Collated, object StartPageN, object StopPageN, object PrinterName) { }
    }

    public class ExportOptions
    {
        public CRExportFormatType FormatType { get; set; }
        public CRExportDestinationType DestinationType { get; set; }
        public string DiskFileName { get; set; }
        public bool PDFExportAllPages { get; set; }
        public bool ExcelExportAllPages { get; set; }
        public bool ExcelShowGridlines { get; set; }
        public bool ExcelUseConstantColumnWidth { get; set; }
    }

    public interface IDatabaseTable
    {
        string Name { get; }
        Liste<IFieldDefinition> Fields { get; }
        void SetLogOnInfo(string ServerName, string DatabaseName, string UserID, string Password);
        void SetDataSource(object Data, object DataTag);
    }

    public class DatabaseTable : IDatabaseTable
    {
        public string Name { get; set; }
        public Liste<IFieldDefinition> Fields { get; } = new Liste<IFieldDefinition>();
        public string DllName { get; set; } = "";
        public string Location { get; set; }
        public string SubLocation { get; set; }
        public string ConnectBufferString { get; set; }
        public Liste<object> Qualifiers { get; } = new Liste<object>();
        public ConnectionProperties ConnectionProperties { get; } = new ConnectionProperties();
        public void SetTableLocation(string Location, string SubLocation, string ConnectBufferString) { }
        /// <summary>
        /// Always false here, as no connection is tried; SetTableLocation, SetLogOnInfo and
        /// SetDataSource store nothing either.
        /// </summary>
        public bool TestConnectivity() => false;
        public void SetLogOnInfo(string ServerName, string DatabaseName, string UserID, string Password) { }
        public void SetDataSource(object Data, object DataTag) { }
    }

    public interface IReportObject
    {
        string Name { get; }
        int Left { get; set; }
        int Width { get; set; }
        bool Suppress { get; set; }
    }
    public interface IReportObjects : System.Collections.IEnumerable
    {
        int Count { get; }
    }
    public interface ITextObject : IReportObject
    {
        string Text { get; }
    }
    public interface IFieldObject : IReportObject
    {
        CRAlignment HorAlignment { get; set; }
        CRLineStyle RightLineStyle { get; set; }
    }
    public interface ISubreportObject : IReportObject
    {
        string SubreportName { get; }
        Report OpenSubreport();
    }
    public class SubreportObject : ISubreportObject
    {
        public string Name { get; set; }
        public int Left { get; set; }
        public int Width { get; set; }
        public bool Suppress { get; set; }
        public string SubreportName { get; set; }
        /// <summary>
        /// Each call gives a new empty report, not the subreport the RDC opens from the template,
        /// so changes made to one are not seen on the next call.
        /// </summary>
        public Report OpenSubreport() => new Report();
    }
    public interface ISection
    {
        string Name { get; }
        int Width { get; }
        IReportObjects ReportObjects { get; }
    }
    public class Section : ISection
    {
        public string Name { get; set; } = "";
        public int Width { get; set; }
        public IReportObjects ReportObjects { get; set; }
    }
    public interface IArea
    {
        string Name { get; }
        Liste<ISection> Sections { get; }
    }
    public interface IFieldDefinition
    {
        string Name { get; }
    }
    public interface IParameterFieldDefinition : IFieldDefinition
    {
        void SetCurrentValue(object CurrentValue, object ValueType);
    }
    public class ParameterFieldDefinition : IParameterFieldDefinition
    {
        public string Name { get; set; }
        public string ParameterFieldName { get; set; } = "";
        public string ReportName { get; set; } = "";
        public CRFieldValueType ValueType { get; set; }
        public CRDiscreteOrRangeKind DiscreteOrRangeKind { get; set; }
        public bool EnableMultipleValues { get; set; }
        public bool IsCurrentValueSet { get; set; }
        public int NumberOfCurrentValues { get; set; }
        public int NumberOfDefaultValues { get; set; }
        public object MinimumValue { get; set; }
        public object MaximumValue { get; set; }
        /// <summary>
        /// Values read back are always null, and the current values and ranges added or set are not
        /// stored.
        /// </summary>
        public object GetNthCurrentValue(int N) => null;
        public object GetNthDefaultValue(int N) => null;
        public void ClearCurrentValueAndRange() { }
        public void AddCurrentValue(object CurrentValue) { }
        public void AddCurrentRange(object Start, object End, CRRangeInfo RangeInfo) { }
        public void SetCurrentValue(object CurrentValue, object ValueType) { }
    }
    public class ParameterFieldDefinitions : Liste<ParameterFieldDefinition> { }
    public interface IFormulaFieldDefinition : IFieldDefinition
    {
        string Text { get; set; }
    }
    public class GroupNameFieldDefinition : IFieldDefinition
    {
        public string Name { get; set; }
        public string GroupNameFieldName { get; set; }
    }
    /// <summary>Print status of an RDC report; without the engine no page count is known.</summary>
    public class PrintingStatus
    {
        public int NumberOfPages { get; set; }
    }
}

namespace AxCrystalActiveXReportViewerLib11_5
{
    public class _ICRViewerEvents_DownloadStartedEvent { public int loadingType; }
    public class _ICRViewerEvents_DownloadFinishedEvent { public int loadingType; }
    public class _ICRViewerEvents_ViewChangedEvent { }
    public class _ICRViewerEvents_ZoomLevelChangedEvent { public short zoomLevel; }
    public delegate void _ICRViewerEvents_DownloadStartedEventHandler(object sender, _ICRViewerEvents_DownloadStartedEvent e);
    public delegate void _ICRViewerEvents_DownloadFinishedEventHandler(object sender, _ICRViewerEvents_DownloadFinishedEvent e);
    public delegate void _ICRViewerEvents_ViewChangedEventHandler(object sender, _ICRViewerEvents_ViewChangedEvent e);
    public delegate void _ICRViewerEvents_ZoomLevelChangedEventHandler(object sender, _ICRViewerEvents_ZoomLevelChangedEvent e);

    public class AxCrystalActiveXReportViewer : System.Windows.Forms.Control
    {
        public AxCrystalActiveXReportViewer()
        {
            throw new COMException("Crystal ActiveX Report Viewer ist auf diesem Rechner nicht registriert.", unchecked((int)0x80040154));
        }
        public event _ICRViewerEvents_DownloadStartedEventHandler DownloadStarted;
        public event _ICRViewerEvents_DownloadFinishedEventHandler DownloadFinished;
        public event _ICRViewerEvents_ViewChangedEventHandler ViewChanged;
        public event _ICRViewerEvents_ZoomLevelChangedEventHandler ZoomLevelChanged;
        public System.Windows.Forms.AxHost.State OcxState { get; set; }
        public object ReportSource { get; set; }
        public void ViewReport() { }
        public void RefreshEx(bool RefreshServerData) { }
        public void Zoom(int ZoomLevel) { }
        public int GetCurrentPageNumber() => 0;
        public void GetLastPageNumber(out int LastPageNumber, out bool LastPageKnown) { LastPageNumber = 0; LastPageKnown = false; }
        public void ShowFirstPage() { }
        public void ShowLastPage() { }
        public void ShowNextPage() { }
        public void ShowPreviousPage() { }
        public void ShowNthPage(short PageNumber) { }
    }

}
