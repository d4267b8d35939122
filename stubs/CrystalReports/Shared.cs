// Plain stand-in for the Crystal Reports runtime (namespace CrystalDecisions.Shared): not the real
// engine. It only keeps what the program hands it; see ReportDocument.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CrystalDecisions.Shared
{
    /// <summary>
    /// Enums and small holder classes that only keep what the program sets: parameter fields with
    /// discrete or range values, table logon and connection data, page margins and export options.
    /// None of them connects to a database, checks a value or exports anything.
    /// </summary>
    public enum ExportFormatType
    {
        NoFormat = 0, CrystalReport = 1, RichText = 2, WordForWindows = 3, Excel = 4, PortableDocFormat = 5,
        HTML32 = 6, HTML40 = 7, ExcelRecord = 8, Text = 9, CharacterSeparatedValues = 10, TabSeperatedText = 11,
        EditableRTF = 12, Xml = 13, RPTR = 14, ExcelWorkbook = 15
    }
    public enum ExportDestinationType { NoDestination = 0, DiskFile = 1, ExchangeFolder = 2, MicrosoftMail = 3 }
    public enum ParameterValueKind
    {
        NumberParameter = 0, CurrencyParameter = 1, BooleanParameter = 2, DateParameter = 3, StringParameter = 4,
        DateTimeParameter = 5, TimeParameter = 6
    }
    public enum DiscreteOrRangeKind { DiscreteValue = 0, RangeValue = 1, DiscreteAndRangeValue = 2 }
    public enum RangeBoundType { NoBound = 0, BoundExclusive = 1, BoundInclusive = 2 }
    public enum ParameterFieldUsage2 { NotInUse = 0, InUse = 1, ShowOnPanel = 4, DataFetching = 8, Unknown = 16 }
    public enum ConnectionInfoType { Unknown = 0, CRQE = 1, MetaData = 2, SQL = 3 }
    public enum PaperOrientation { DefaultPaperOrientation = 0, Portrait = 1, Landscape = 2 }
    public enum PrinterDuplex { Default = 0, Simplex = 1, Vertical = 2, Horizontal = 3 }
    public enum PaperSize
    {
        DefaultPaperSize = 0, PaperLetter = 1, PaperLetterSmall = 2, PaperTabloid = 3, PaperLedger = 4, PaperLegal = 5,
        PaperStatement = 6, PaperExecutive = 7, PaperA3 = 8, PaperA4 = 9, PaperA4Small = 10, PaperA5 = 11,
        PaperB4 = 12, PaperB5 = 13, PaperFolio = 14, PaperQuarto = 15, Paper10x14 = 16, Paper11x17 = 17,
        PaperNote = 18, PaperEnvelope9 = 19, PaperEnvelope10 = 20, PaperEnvelope11 = 21, PaperEnvelope12 = 22,
        PaperEnvelope14 = 23, PaperCsheet = 24, PaperDsheet = 25, PaperEsheet = 26, PaperEnvelopeDL = 27,
        PaperEnvelopeC5 = 28, PaperEnvelopeC3 = 29, PaperEnvelopeC4 = 30, PaperEnvelopeC6 = 31, PaperEnvelopeC65 = 32,
        PaperEnvelopeB4 = 33, PaperEnvelopeB5 = 34, PaperEnvelopeB6 = 35, PaperEnvelopeItaly = 36,
        PaperEnvelopeMonarch = 37, PaperEnvelopePersonal = 38, PaperFanfoldUS = 39, PaperFanfoldStdGerman = 40,
        PaperFanfoldLegalGerman = 41
    }
    public enum PaperSource
    {
        Upper = 1, Lower = 2, Middle = 3, Manual = 4, Envelope = 5, EnvManual = 6, Auto = 7, Tractor = 8,
        SmallFormat = 9, LargeFormat = 10, LargeCapacity = 11, Cassette = 14, FormSource = 15
    }
    public enum FieldValueType
    {
        Int8sField = 0, Int8uField = 1, Int16sField = 2, Int16uField = 3, Int32sField = 4, Int32uField = 5,
        NumberField = 6, CurrencyField = 7, BooleanField = 8, DateField = 9, TimeField = 10, StringField = 11,
        TransientMemoField = 12, PersistentMemoField = 13, BlobField = 14, DateTimeField = 15, BitmapField = 16,
        IconField = 17, PictureField = 18, OleField = 19, ChartField = 20, SameAsInputField = 21, UnknownField = 22
    }
    public enum Alignment { DefaultAlign = 0, LeftAlign = 1, HorizontalCenterAlign = 2, RightAlign = 3, Justified = 4 }
    public enum LineStyle { NoLine = 0, SingleLine = 1, DoubleLine = 2, DashLine = 3, DotLine = 4 }
    public enum ReportObjectKind
    {
        FieldObject = 1, TextObject = 2, LineObject = 3, BoxObject = 4, SubreportObject = 5, OleObject = 6,
        ChartObject = 7, CrossTabObject = 8, BlobFieldObject = 9, MapObject = 10, PictureObject = 11, FieldHeadingObject = 12
    }
    public enum SortDirection { DescendingOrder = 0, AscendingOrder = 1, BottomNOrder = 2, TopNOrder = 3, OriginalOrder = 4, SpecifiedOrder = 5 }

    public abstract class ParameterValue
    {
        public abstract DiscreteOrRangeKind Kind { get; }
        public string Description { get; set; }
        public bool IsRange => Kind == DiscreteOrRangeKind.RangeValue;
    }

    public class ParameterDiscreteValue : ParameterValue
    {
        public object Value { get; set; }
        public override DiscreteOrRangeKind Kind => DiscreteOrRangeKind.DiscreteValue;
        public override string ToString() => Convert.ToString(Value);
    }

    public class ParameterRangeValue : ParameterValue
    {
        public object StartValue { get; set; }
        public object EndValue { get; set; }
        public RangeBoundType LowerBoundType { get; set; } = RangeBoundType.BoundInclusive;
        public RangeBoundType UpperBoundType { get; set; } = RangeBoundType.BoundInclusive;
        public override DiscreteOrRangeKind Kind => DiscreteOrRangeKind.RangeValue;
        public override string ToString() => Convert.ToString(StartValue) + " .. " + Convert.ToString(EndValue);
    }

    public class ParameterValues : List<ParameterValue>
    {
        public void AddValue(object value)
        {
            Add(new ParameterDiscreteValue { Value = value });
        }

        public void AddRange(object startValue, object endValue, RangeBoundType lowerBound, RangeBoundType upperBound)
        {
            Add(new ParameterRangeValue { StartValue = startValue, EndValue = endValue, LowerBoundType = lowerBound, UpperBoundType = upperBound });
        }

        /// <summary>
        /// The copy is a new list that holds the same ParameterValue objects, so a change made to a
        /// value inside the copy also shows in the original.
        /// </summary>
        public object Clone()
        {
            var c = new ParameterValues();
            c.AddRange(this);
            return c;
        }
    }

    public class ParameterField
    {
        public string Name { get; set; }
        public string ParameterFieldName { get => Name; set => Name = value; }
        public ParameterValues CurrentValues { get; set; } = new ParameterValues();
        public ParameterValues DefaultValues { get; set; } = new ParameterValues();
        public ParameterValueKind ParameterValueType { get; set; } = ParameterValueKind.StringParameter;
        public DiscreteOrRangeKind DiscreteOrRangeKind { get; set; }
        public string ReportName { get; set; } = "";
    }

    public class ParameterFields : List<ParameterField>
    {
        public ParameterField this[string name] => Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class PageMargins
    {
        public PageMargins() { }
        public PageMargins(int left, int top, int right, int bottom)
        {
            leftMargin = left; topMargin = top; rightMargin = right; bottomMargin = bottom;
        }
        public int leftMargin { get; set; }
        public int topMargin { get; set; }
        public int rightMargin { get; set; }
        public int bottomMargin { get; set; }
    }

    public class ConnectionInfo
    {
        public string ServerName { get; set; } = "";
        public string DatabaseName { get; set; } = "";
        public string UserID { get; set; } = "";
        public string Password { get; set; } = "";
        public bool IntegratedSecurity { get; set; }
        public bool AllowCustomConnection { get; set; }
        public ConnectionInfoType Type { get; set; }
        /// <summary>Connection attributes (e.g. "Database DLL"); the stand-in has none.</summary>
        public DbConnectionAttributes Attributes { get; set; } = new DbConnectionAttributes();
        public ConnectionInfo Clone() => (ConnectionInfo)MemberwiseClone();
    }

    public class TableLogOnInfo
    {
        public ConnectionInfo ConnectionInfo { get; set; } = new ConnectionInfo();
        public string TableName { get; set; } = "";
        public string ReportName { get; set; } = "";
    }

    public class TableLogOnInfos : List<TableLogOnInfo> { }

    public class NameValuePairs2 : Dictionary<string, object>
    {
        public object Lookup(string name) => TryGetValue(name, out var v) ? v : null;
    }

    public class DbConnectionAttributes
    {
        public NameValuePairs2 Collection { get; } = new NameValuePairs2();
    }

    public interface IReportSource
    {
        string GetReportUri();
    }

    public class ExportDestinationOptions { }
    public class ExportFormatOptions { }

    public class DiskFileDestinationOptions : ExportDestinationOptions
    {
        public string DiskFileName { get; set; }
    }

    public class ExcelFormatOptions : ExportFormatOptions
    {
        public bool ExcelUseConstantColumnWidth { get; set; } = true;
        public double ExcelConstantColumnWidth { get; set; }
        public bool ExcelTabHasColumnHeadings { get; set; }
        public bool ShowGridLines { get; set; }
    }

    public class ExportOptions
    {
        public ExportDestinationType ExportDestinationType { get; set; }
        public ExportFormatType ExportFormatType { get; set; }
        public object ExportDestinationOptions { get; set; }
        public object ExportFormatOptions { get; set; }
        public static ExcelFormatOptions CreateExcelFormatOptions() => new ExcelFormatOptions();
        public static DiskFileDestinationOptions CreateDiskFileDestinationOptions() => new DiskFileDestinationOptions();
    }
}
