// Plain stand-in for the Crystal Reports engine: how a ReportDocument is shown. Instead of a rendered
// layout it lists what the program handed over: template, title, printer, parameters, data rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// Builds the text lines for a ReportDocument: its title, template and printer, then parameter
    /// values and the rows of each table that carries data, for the main report and then for each
    /// subreport indented by two spaces. Those lines are either written to a stream as PDF, XML or
    /// text, or sent straight to a printer.
    /// </summary>
    public static class PlainDocument
    {
        public static List<string> Lines(ReportDocument doc)
        {
            var l = new List<string>
            {
                "Formular: " + doc.SummaryInfo.ReportTitle,
                "Vorlage: " + doc.FileName,
                "Drucker: " + doc.PrintOptions.PrinterName,
            };
            AddBody(doc, l, "");
            foreach (var sub in doc.Subreports)
            {
                l.Add("Unterbericht: " + sub.Name);
                AddBody(sub, l, "  ");
            }
            return l;
        }

        private static void AddBody(ReportDocument doc, List<string> l, string indent)
        {
            foreach (ParameterFieldDefinition p in doc.DataDefinition.ParameterFields)
                l.Add(indent + "Parameter " + p.Name + " = " + string.Join(", ", p.CurrentValues.Select(v => v.ToString())));
            foreach (var t in doc.Database.Tables.All)
            {
                l.Add(indent + "Tabelle " + t.Name + (t.Data == null ? "" : " (" + t.Data.Rows.Count + " Zeilen)"));
                if (t.Data == null) continue;
                l.Add(indent + "  " + string.Join(" | ", t.Data.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow r in t.Data.Rows)
                    if (r.RowState != DataRowState.Deleted)
                        l.Add(indent + "  " + string.Join(" | ", r.ItemArray.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture))));
            }
        }

        /// <summary>
        /// Any format other than PDF and XML, Excel and Word included, is written here as UTF-8
        /// text lines, whereas the Crystal engine renders each export format in its own layout.
        /// </summary>
        public static void Write(ReportDocument doc, ExportFormatType format, Stream output)
        {
            var lines = Lines(doc);
            byte[] bytes;
            switch (format)
            {
                case ExportFormatType.PortableDocFormat:
                    bytes = Pdf(lines);
                    break;
                case ExportFormatType.Xml:
                    var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Bericht>\n");
                    foreach (var s in lines)
                        sb.Append("  <Zeile>").Append(System.Security.SecurityElement.Escape(s)).Append("</Zeile>\n");
                    bytes = Encoding.UTF8.GetBytes(sb.Append("</Bericht>\n").ToString());
                    break;
                default:
                    bytes = Encoding.UTF8.GetBytes(string.Join("\r\n", lines) + "\r\n");
                    break;
            }
            output.Write(bytes, 0, bytes.Length);
        }

        /// <summary>A minimal PDF (one Helvetica text page per 60 lines).</summary>
        public static byte[] Pdf(IList<string> lines)
        {
            var pages = new List<IList<string>>();
            // Math.Max makes even an empty line list produce one blank page, so the PDF always has
            // at least one page object.
            for (int i = 0; i < Math.Max(1, lines.Count); i += 60)
                pages.Add(lines.Skip(i).Take(60).ToList());
            var objs = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            foreach (var page in pages)
            {
                var c = new StringBuilder("BT /F1 9 Tf 40 800 Td 12 TL\n");
                foreach (var s in page)
                    c.Append('(').Append(s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
                c.Append("ET");
                int n = objs.Count + 2;
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + n + " 0 R >>");
                var content = c.ToString();
                objs.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
            }
            var enc = Encoding.GetEncoding(1252);
            var ms = new MemoryStream();
            var offsets = new List<long>();
            void W(string s) { var b = enc.GetBytes(s); ms.Write(b, 0, b.Length); }
            W("%PDF-1.4\n");
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(ms.Position);
                W((i + 1) + " 0 obj\n" + objs[i] + "\nendobj\n");
            }
            long xref = ms.Position;
            W("xref\n0 " + (objs.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var o in offsets)
                W(o.ToString("D10") + " 00000 n \n");
            W("trailer\n<< /Size " + (objs.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return ms.ToArray();
        }

        /// <summary>Prints the lines on the machine's printer named in the settings.</summary>
        public static void Print(List<string> lines, PrinterSettings settings, PageSettings page)
        {
            using (var pd = new PrintDocument())
            {
                pd.PrinterSettings = settings ?? new PrinterSettings();
                if (page != null) pd.DefaultPageSettings = page;
                int next = 0;
                using (var font = new Font(FontFamily.GenericMonospace, 9f))
                {
                    pd.PrintPage += (s, e) =>
                    {
                        float y = e.MarginBounds.Top;
                        while (next < lines.Count && y + font.Height <= e.MarginBounds.Bottom)
                        {
                            e.Graphics.DrawString(lines[next++], font, Brushes.Black, e.MarginBounds.Left, y);
                            y += font.Height;
                        }
                        e.HasMorePages = next < lines.Count;
                    };
                    pd.Print();
                }
            }
        }
    }
}
