// Plain stand-in for the Crystal Reports engine (namespace CrystalDecisions.CrystalReports.Engine): not
// the real engine. A ReportDocument keeps what the program hands it (template file, data sources,
// parameter values, printer and print options); its export, print and preview show these as a plain
// document (PlainDocument). Real report layouts are not rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class EngineException : Exception
    {
        public EngineException(string message) : base(message) { }
    }
    public class LoadSaveReportException : EngineException
    {
        public LoadSaveReportException(string message) : base(message) { }
    }

    public class ReportDocument : IDisposable, IReportSource
    {
        private readonly Dictionary<string, ReportDocument> subreports = new Dictionary<string, ReportDocument>(StringComparer.OrdinalIgnoreCase);

        public ReportDocument()
        {
            Database = new Database(this);
            DataDefinition = new DataDefinition();
            ReportDefinition = new ReportDefinition();
            PrintOptions = new PrintOptions();
            SummaryInfo = new SummaryInfo();
        }

        public string FileName { get; private set; } = "";
        public string Name { get; set; } = "";
        public bool IsLoaded { get; private set; }
        public bool IsSubreport { get; private set; }
        public Database Database { get; }
        public DataDefinition DataDefinition { get; }
        public ReportDefinition ReportDefinition { get; }
        public PrintOptions PrintOptions { get; }
        public SummaryInfo SummaryInfo { get; }
        public ParameterFields ParameterFields => DataDefinition.ParameterFields.Fields;
        public ReportDocument[] Subreports => subreports.Values.ToArray();
        private int useCount;
        /// <summary>Use counter of the document: each call adds one use and returns the new count.</summary>
        public int IncUseCount() => ++useCount;
        /// <summary>Releases one use and returns the remaining count.</summary>
        public int DecUseCount() => useCount > 0 ? --useCount : 0;
        /// <summary>Set by the stand-in on each print: the lines that went to the printer.</summary>
        public List<string> LastPrinted { get; private set; }

        public string GetReportUri() => FileName;

        /// <summary>Event log of the engine; the stand-in keeps no log.</summary>
        public static void EnableEventLog(EventLogLevel level) { }

        /// <summary>Saves the report: the stand-in copies the loaded template file.</summary>
        public void SaveAs(string filename)
        {
            // Nothing is written when no template file exists or the target is the same file, and
            // the data sources and parameter values set on the document are not saved with it.
            if (File.Exists(FileName) && !string.Equals(Path.GetFullPath(FileName), Path.GetFullPath(filename), StringComparison.OrdinalIgnoreCase))
                File.Copy(FileName, filename, true);
        }

        /// <summary>
        /// Only checks that the file exists and keeps its path and name; the template is not read,
        /// so tables, parameters, formulas and sections stay empty until the program fills them,
        /// unlike the engine, which loads them from the file.
        /// </summary>
        public void Load(string filename)
        {
            if (!File.Exists(filename))
                throw new LoadSaveReportException("Ungültiger Berichtsdateipfad: " + filename);
            FileName = filename;
            Name = Path.GetFileNameWithoutExtension(filename);
            if (string.IsNullOrEmpty(SummaryInfo.ReportTitle))
                SummaryInfo.ReportTitle = Name;
            IsLoaded = true;
        }

        public void Load(string filename, object openMethod) => Load(filename);

        public void Close()
        {
            IsLoaded = false;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Refresh does nothing here, as there is no database to read again.
        /// </summary>
        public void Refresh() { }

        public void SetDataSource(DataSet dataSet) => Database.SetDataSource(dataSet);
        public void SetDataSource(DataTable dataTable) => Database.SetDataSource(dataTable);
        public void SetDataSource(IEnumerable enumerable) => Database.SetDataSource(enumerable);
        public void SetDataSource(object val)
        {
            if (val is DataSet ds) SetDataSource(ds);
            else if (val is DataTable dt) SetDataSource(dt);
            else if (val is IEnumerable e) SetDataSource(e);
        }

        /// <summary>
        /// Logon details are ignored, as no database is contacted.
        /// </summary>
        public void SetDatabaseLogon(string user, string password) { }
        public void SetDatabaseLogon(string user, string password, string server, string database) { }

        /// <summary>
        /// As no template declares parameters, an unknown name defines a new string parameter here;
        /// the report-name argument passed to Set is not used.
        /// </summary>
        public void SetParameterValue(string name, object value) => DataDefinition.ParameterFields.Set(name, value, "");
        public void SetParameterValue(string name, object value, string subreport) => OpenSubreport(subreport).SetParameterValue(name, value);
        public void SetParameterValue(int index, object value) => DataDefinition.ParameterFields[index].SetValue(value);

        /// <summary>
        /// Any name, compared without regard to case, gets an empty subreport that shares this
        /// document's file name and is kept for later calls; nothing checks that the template holds
        /// such a subreport.
        /// </summary>
        public ReportDocument OpenSubreport(string subreportName)
        {
            if (!subreports.TryGetValue(subreportName ?? "", out var sub))
            {
                sub = new ReportDocument { Name = subreportName, FileName = FileName, IsLoaded = true, IsSubreport = true };
                subreports[subreportName ?? ""] = sub;
            }
            return sub;
        }

        public void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN)
        {
            var settings = new PrinterSettings { Copies = (short)Math.Max(1, nCopies), Collate = collated };
            if (!string.IsNullOrEmpty(PrintOptions.PrinterName))
                settings.PrinterName = PrintOptions.PrinterName;
            if (startPageN > 0 || endPageN > 0)
            {
                settings.PrintRange = PrintRange.SomePages;
                settings.FromPage = startPageN;
                settings.ToPage = endPageN;
            }
            PrintToPrinter(settings, settings.DefaultPageSettings, false);
        }

        /// <summary>
        /// The reformat flag is ignored; the printed output is the plain line list, kept in
        /// LastPrinted before it is sent.
        /// </summary>
        public void PrintToPrinter(PrinterSettings printerSettings, PageSettings pageSettings, bool reformatReportPageSettings)
        {
            if (PrintOptions.NoPrinter)
                throw new EngineException("Kein Drucker gewählt.");
            LastPrinted = PlainDocument.Lines(this);
            PlainDocument.Print(LastPrinted, printerSettings, pageSettings);
        }

        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            using (var fs = File.Create(fileName))
                PlainDocument.Write(this, formatType, fs);
        }

        public Stream ExportToStream(ExportFormatType formatType)
        {
            var ms = new MemoryStream();
            PlainDocument.Write(this, formatType, ms);
            ms.Position = 0;
            return ms;
        }

        public void Export(ExportOptions options)
        {
            var disk = options?.ExportDestinationOptions as DiskFileDestinationOptions;
            if (disk == null || string.IsNullOrEmpty(disk.DiskFileName))
                throw new EngineException("Kein Exportziel angegeben.");
            ExportToDisk(options.ExportFormatType, disk.DiskFileName);
        }
    }

    public class ReportClass : ReportDocument { }

    /// <summary>Paper size number of the print options: set from a Windows paper kind or a Crystal paper size.</summary>
    public struct PaperSizeValue
    {
        private readonly int value;
        private PaperSizeValue(int value) { this.value = value; }
        public static implicit operator PaperSizeValue(System.Drawing.Printing.PaperKind kind) => new PaperSizeValue((int)kind);
        public static implicit operator PaperSizeValue(CrystalDecisions.Shared.PaperSize size) => new PaperSizeValue((int)size);
        public static implicit operator CrystalDecisions.Shared.PaperSize(PaperSizeValue v) => (CrystalDecisions.Shared.PaperSize)v.value;
        public static explicit operator int(PaperSizeValue v) => v.value;
        public override string ToString() => ((CrystalDecisions.Shared.PaperSize)value).ToString();
    }

    public enum EventLogLevel { LogNoEvents = 0, LogEngineErrors = 1, LogEngineEvents = 2 }

    public class Database
    {
        private readonly ReportDocument owner;
        internal Database(ReportDocument owner) { this.owner = owner; }
        public Tables Tables { get; } = new Tables();

        internal void SetDataSource(DataSet ds)
        {
            foreach (DataTable dt in ds.Tables)
                Tables.For(dt.TableName).SetDataSource(dt);
        }

        /// <summary>
        /// A table without a name is filed under Table, as is any plain enumerable; a DataSet fills
        /// one table per DataTable name.
        /// </summary>
        internal void SetDataSource(DataTable dt)
        {
            Tables.For(string.IsNullOrEmpty(dt.TableName) ? "Table" : dt.TableName).SetDataSource(dt);
        }

        internal void SetDataSource(IEnumerable e)
        {
            Tables.For("Table").SetDataSource(e);
        }
    }

    public class Tables : IEnumerable
    {
        private readonly List<Table> list = new List<Table>();
        public int Count => list.Count;
        public Table this[int index] => list[index];
        public Table this[string name] => list.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        public IEnumerator GetEnumerator() => list.GetEnumerator();
        internal IEnumerable<Table> All => list;

        internal Table For(string name)
        {
            var t = this[name];
            if (t == null)
            {
                t = new Table(name);
                list.Add(t);
            }
            return t;
        }
    }

    public class Table
    {
        internal Table(string name) { Name = name; Location = name; }
        public string Name { get; }
        public string Location { get; set; }
        public DataTable Data { get; private set; }
        public TableLogOnInfo LogOnInfo { get; } = new TableLogOnInfo();
        public DatabaseFieldDefinitions Fields { get; } = new DatabaseFieldDefinitions();

        public void SetDataSource(DataTable dt)
        {
            Data = dt;
            Fields.Clear();
            foreach (DataColumn c in dt.Columns)
                Fields.Add(new DatabaseFieldDefinition(c.ColumnName, Name));
        }

        public void SetDataSource(DataView dv) => SetDataSource(dv.ToTable());

        /// <summary>
        /// Each item becomes one row of a single string column holding its text, so the properties
        /// of the objects do not become fields as they do in the engine.
        /// </summary>
        public void SetDataSource(IEnumerable e)
        {
            var dt = new DataTable(Name);
            dt.Columns.Add("Wert", typeof(string));
            foreach (var o in e)
                dt.Rows.Add(Convert.ToString(o));
            SetDataSource(dt);
        }

        public void SetDataSource(object val)
        {
            if (val is DataTable dt) SetDataSource(dt);
            else if (val is DataView dv) SetDataSource(dv);
            else if (val is IEnumerable e) SetDataSource(e);
        }

        /// <summary>
        /// A null argument gives empty connection details; nothing connects, and TestConnectivity
        /// always reports success.
        /// </summary>
        public void ApplyLogOnInfo(TableLogOnInfo info)
        {
            LogOnInfo.ConnectionInfo = info?.ConnectionInfo ?? new ConnectionInfo();
        }

        public bool TestConnectivity() => true;
    }

    public abstract class FieldDefinition
    {
        public string Name { get; protected set; }
        public string FormulaName => "{" + Name + "}";
        public FieldValueType ValueType { get; set; } = FieldValueType.StringField;
    }

    public class DatabaseFieldDefinition : FieldDefinition
    {
        internal DatabaseFieldDefinition(string name, string table) { Name = name; TableName = table; }
        public string TableName { get; }
    }

    public class DatabaseFieldDefinitions : List<DatabaseFieldDefinition>
    {
        public DatabaseFieldDefinition this[string name] => Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class FormulaFieldDefinition : FieldDefinition
    {
        public FormulaFieldDefinition(string name) { Name = name; }
        public string Text { get; set; } = "";
    }

    public class FormulaFieldDefinitions : List<FormulaFieldDefinition>
    {
        public FormulaFieldDefinition this[string name] => Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class ParameterFieldDefinition : FieldDefinition
    {
        public ParameterFieldDefinition(string name) { Name = name; }
        public string ParameterFieldName => Name;
        public string ReportName { get; set; } = "";
        public ParameterValueKind ParameterValueKind { get; set; } = ParameterValueKind.StringParameter;
        public DiscreteOrRangeKind DiscreteOrRangeKind { get; set; } = DiscreteOrRangeKind.DiscreteValue;
        public ParameterFieldUsage2 ParameterFieldUsage2 { get; set; } = ParameterFieldUsage2.InUse;
        public bool HasCurrentValue => CurrentValues.Count > 0;
        public object MinimumValue { get; set; }
        public object MaximumValue { get; set; }
        public bool EnableAllowMultipleValue { get; set; }
        public bool IsLinked() => false;
        public ParameterValues CurrentValues { get; private set; } = new ParameterValues();
        public ParameterValues DefaultValues { get; } = new ParameterValues();

        public void ApplyCurrentValues(ParameterValues values)
        {
            CurrentValues = values ?? new ParameterValues();
        }

        public void ApplyDefaultValues(ParameterValues values)
        {
            DefaultValues.Clear();
            if (values != null) DefaultValues.AddRange(values);
        }

        internal void SetValue(object value)
        {
            var v = new ParameterValues();
            if (value is ParameterValue pv) v.Add(pv);
            else if (value is ParameterValues pvs) v.AddRange(pvs);
            else if (value is Array arr && !(value is string)) foreach (var o in arr) v.AddValue(o);
            else v.AddValue(value);
            CurrentValues = v;
        }
    }

    public class ParameterFieldDefinitions : IEnumerable
    {
        private readonly List<ParameterFieldDefinition> list = new List<ParameterFieldDefinition>();
        internal ParameterFields Fields { get; } = new ParameterFields();
        public int Count => list.Count;
        public ParameterFieldDefinition this[int index] => list[index];
        public ParameterFieldDefinition this[string name] => list.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// The subreport name is ignored, so a parameter of the main report is returned.
        /// </summary>
        public ParameterFieldDefinition this[string name, string subreport] => this[name];
        public IEnumerator GetEnumerator() => list.GetEnumerator();
        internal IEnumerable<ParameterFieldDefinition> All => list;

        /// <summary>Defines a parameter (the stand-in has no template that declares them).</summary>
        public ParameterFieldDefinition Define(string name, ParameterValueKind kind)
        {
            var p = this[name];
            if (p == null)
            {
                p = new ParameterFieldDefinition(name) { ParameterValueKind = kind };
                list.Add(p);
            }
            return p;
        }

        internal void Set(string name, object value, string report)
        {
            var p = this[name] ?? Define(name, ParameterValueKind.StringParameter);
            p.SetValue(value);
        }
    }

    public class SortField
    {
        public FieldDefinition Field { get; set; }
        public SortDirection SortDirection { get; set; } = SortDirection.AscendingOrder;
    }

    public class SortFields : List<SortField> { }

    public class DataDefinition
    {
        public ParameterFieldDefinitions ParameterFields { get; } = new ParameterFieldDefinitions();
        public FormulaFieldDefinitions FormulaFields { get; } = new FormulaFieldDefinitions();
        public SortFields SortFields { get; } = new SortFields();
        public string RecordSelectionFormula { get; set; } = "";
    }

    public class SummaryInfo
    {
        public string ReportTitle { get; set; } = "";
        public string ReportSubject { get; set; } = "";
        public string ReportAuthor { get; set; } = "";
        public string ReportComments { get; set; } = "";
        public string KeywordsInReport { get; set; } = "";
    }

    public class PrintOptions
    {
        public string PrinterName { get; set; } = "";
        public bool NoPrinter { get; set; }
        public PaperOrientation PaperOrientation { get; set; } = PaperOrientation.DefaultPaperOrientation;
        /// <summary>Paper size; takes the printer's paper kind or Crystal's paper size (same numbers).</summary>
        public PaperSizeValue PaperSize { get; set; }
        public CrystalDecisions.Shared.PaperSource PaperSource { get; set; } = CrystalDecisions.Shared.PaperSource.Auto;
        public PrinterDuplex PrinterDuplex { get; set; } = PrinterDuplex.Default;
        public PageMargins PageMargins { get; private set; } = new PageMargins();
        /// <summary>
        /// Computed from fixed numbers minus the margins, so PaperSize and PaperOrientation never
        /// change these widths and heights.
        /// </summary>
        public int PageContentWidth => 11906 - PageMargins.leftMargin - PageMargins.rightMargin;
        public int PageContentHeight => 16838 - PageMargins.topMargin - PageMargins.bottomMargin;
        public string CustomPaperSource { get; set; }

        public void ApplyPageMargins(PageMargins margins)
        {
            PageMargins = margins ?? new PageMargins();
        }

        /// <summary>
        /// Only the printer name is copied; the page settings argument is not used.
        /// </summary>
        public void CopyFrom(PrinterSettings printer, PageSettings page)
        {
            PrinterName = printer?.PrinterName ?? "";
        }
    }

    public class ReportDefinition
    {
        public Sections Sections { get; } = new Sections();
        public Areas Areas { get; } = new Areas();
        public ReportObjects ReportObjects { get; } = new ReportObjects();
    }

    public class Areas : List<Area>
    {
        public Area this[string name] => Find(a => a.Name == name);
    }

    public class Area
    {
        public string Name { get; set; } = "";
        public AreaFormat AreaFormat { get; } = new AreaFormat();
        public Sections Sections { get; } = new Sections();
        public Shared.AreaSectionKind Kind { get; set; }
    }

    public class AreaFormat
    {
        public bool EnableSuppress { get; set; }
        public bool EnableHideForDrillDown { get; set; }
    }

    public class Sections : List<Section>
    {
        public Section this[string name] => Find(s => s.Name == name);
    }

    public class Section
    {
        public string Name { get; set; } = "";
        public int Height { get; set; }
        public SectionFormat SectionFormat { get; } = new SectionFormat();
        public ReportObjects ReportObjects { get; } = new ReportObjects();
        public Shared.AreaSectionKind Kind { get; set; }
    }

    public class SectionFormat
    {
        public bool EnableSuppress { get; set; }
        public bool EnableKeepTogether { get; set; }
    }

    public class ReportObjects : List<ReportObject>
    {
        public ReportObject this[string name] => Find(o => o.Name == name);
    }

    public class ObjectFormat
    {
        public bool EnableSuppress { get; set; }
        public bool EnableCanGrow { get; set; }
        public Alignment HorizontalAlignment { get; set; }
        internal CrystalDecisions.ReportAppServer.ReportDefModel.ObjectFormat RasProperty { get; } = new CrystalDecisions.ReportAppServer.ReportDefModel.ObjectFormat();
    }

    public class Border
    {
        public LineStyle LeftLineStyle { get; set; }
        public LineStyle RightLineStyle { get; set; }
        public LineStyle TopLineStyle { get; set; }
        public LineStyle BottomLineStyle { get; set; }
        public System.Drawing.Color BorderColor { get; set; }
        public System.Drawing.Color BackgroundColor { get; set; }
    }

    public abstract class ReportObject
    {
        public string Name { get; set; } = "";
        public abstract ReportObjectKind Kind { get; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ObjectFormat ObjectFormat { get; } = new ObjectFormat();
        public Border Border { get; } = new Border();
    }

    public class TextObject : ReportObject
    {
        public override ReportObjectKind Kind => ReportObjectKind.TextObject;
        public string Text { get; set; } = "";
        public System.Drawing.Font Font { get; private set; }
        public System.Drawing.Color Color { get; set; }
        public void ApplyFont(System.Drawing.Font font) { Font = font; }
    }

    public class FieldObject : ReportObject
    {
        public override ReportObjectKind Kind => ReportObjectKind.FieldObject;
        public FieldDefinition DataSource { get; set; }
        public System.Drawing.Font Font { get; private set; }
        public System.Drawing.Color Color { get; set; }
        public void ApplyFont(System.Drawing.Font font) { Font = font; }
    }

    public class SubreportObject : ReportObject
    {
        public override ReportObjectKind Kind => ReportObjectKind.SubreportObject;
        public string SubreportName { get; set; } = "";
        internal ReportDocument Owner { get; set; }
        /// <summary>
        /// Without an owner each call opens on a fresh empty document, so nothing set on the
        /// returned subreport is kept.
        /// </summary>
        public ReportDocument OpenSubreport(string subreportName) => (Owner ?? new ReportDocument()).OpenSubreport(subreportName);
    }

    public class PictureObject : ReportObject
    {
        public override ReportObjectKind Kind => ReportObjectKind.PictureObject;
    }

    public abstract class DrawingObject : ReportObject
    {
        public LineStyle LineStyle { get; set; }
        public int LineThickness { get; set; }
        public System.Drawing.Color LineColor { get; set; }
    }

    public class BoxObject : DrawingObject
    {
        public override ReportObjectKind Kind => ReportObjectKind.BoxObject;
        public System.Drawing.Color FillColor { get; set; }
    }

    public class LineObject : DrawingObject
    {
        public override ReportObjectKind Kind => ReportObjectKind.LineObject;
    }

    /// <summary>Stand-in of the engine's internal format engine; ReportSource is non-public as there.</summary>
    public class FormatEngine
    {
        internal FormatEngine(ReportDocument doc) { ReportSource = doc; }
        internal ReportDocument ReportSource { get; }
    }
}

namespace CrystalDecisions.Shared
{
    public enum AreaSectionKind { ReportHeader = 1, PageHeader = 2, GroupHeader = 3, Detail = 4, GroupFooter = 5, PageFooter = 7, ReportFooter = 8 }
}
