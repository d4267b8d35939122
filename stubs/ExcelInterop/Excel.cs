// Stand-in (plain) für die Excel-COM-Interop-Typen: nur die Schnittstellen und Aufzählungen, die ExcelConnection
// nennt, ohne Verhalten. Excel selbst gibt es hier nicht: das Anlegen über die COM-CLSID scheitert, der Export meldet den Fehler.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }
    /// <summary>
    /// Only two of Excel's many XlFileFormat values are declared here.
    /// </summary>
    public enum XlFileFormat { xlWorkbookNormal = -4143, xlOpenXMLWorkbook = 51 }
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

    public interface Application
    {
        bool DisplayAlerts { get; set; }
        Workbooks Workbooks { get; }
        Window ActiveWindow { get; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended,
            object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
        Workbook Add(object Template);
    }

    public interface Workbook
    {
        Sheets Sheets { get; }
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup,
            XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local);
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
        object Add(object Before, object After, object Count, object Type);
    }

    public interface Worksheet
    {
        string Name { get; set; }
        Application Application { get; }
        void Activate();
        void Delete();
        void Protect(object Password, object DrawingObjects, object Contents, object Scenarios, object UserInterfaceOnly, object AllowFormattingCells,
            object AllowFormattingColumns, object AllowFormattingRows, object AllowInsertingColumns, object AllowInsertingRows, object AllowInsertingHyperlinks,
            object AllowDeletingColumns, object AllowDeletingRows, object AllowSorting, object AllowFiltering, object AllowUsingPivotTables);
    }

    public interface Window
    {
        int SplitRow { get; set; }
        bool FreezePanes { get; set; }
    }

    /// <summary>
    /// Range has no members in this stub, while Excel's Range exposes cell values, formulas and
    /// formatting.
    /// </summary>
    public interface Range
    {
    }
}
