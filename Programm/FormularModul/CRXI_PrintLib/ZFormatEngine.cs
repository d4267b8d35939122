/*
 * Turns a report's text objects into raw printer bytes and sends them through the spooler to the
 * report's printer, bypassing the report's own rendering. The constructor reads the control-code
 * set name from the report's leading sections and loads that set. PrintToPrinter then calls
 * Rohdaten, which needs Processor. A static helper posts an existing file as a fax to the
 * configured fax server's outbox.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using FormularModul.CRXI_R2;
using Interop.DvApi32;

namespace FormularModul.CRXI_PrintLib
{
    /// <summary>
    /// Nadeldruck: gibt einen Bericht als Rohdaten mit den Steuercodes des Satzes aus, den das
    /// Textobjekt DRUCKERCODE im Berichtskopf nennt (Prolog, die Texte der Berichtsobjekte Zeile für
    /// Zeile, Epilog; "^[" wird zu ESC), über den Windows-Spooler an den Drucker des Berichts.
    /// </summary>
    public class ZFormatEngine
    {
        private readonly ReportDocument report;

        /// <summary>Name des Steuercode-Satzes aus dem Bericht, null ohne DRUCKERCODE.</summary>
        public string EngineCode { get; }

        /// <summary>Der geladene Steuercode-Satz, null wenn keiner passt.</summary>
        public CC Processor { get; }

        public ZFormatEngine(ReportDocument Report)
        {
            report = Report;
            EngineCode = SucheText(Report, "DRUCKERCODE");
            if (string.IsNullOrEmpty(EngineCode))
                return;
            // A set that fails to load is only traced, which leaves Processor null while
            // EngineCode is set. Callers therefore need a non-null Processor before printing.
            try
            {
                Processor = new CC_Custom(EngineCode, true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ZFormatEngine");
            }
        }

        public void PrintToPrinter(int Kopien, bool Sortiert, int SeiteAnfang, int SeiteEnde)
        {
            byte[] daten = Rohdaten();
            string drucker = report.PrintOptions.PrinterName;
            if (!PrinterSupport.OpenPrinter(drucker, out IntPtr hPrinter, 0))
                throw new IOException("Der Drucker '" + drucker + "' konnte nicht geöffnet werden (" + Marshal.GetLastWin32Error() + ").");
            // The bytes are copied once into unmanaged memory that all jobs share. The finally
            // block frees it and closes the printer handle even when a job fails to start.
            IntPtr puffer = Marshal.AllocHGlobal(daten.Length);
            try
            {
                Marshal.Copy(daten, 0, puffer, daten.Length);
                var info = new PrinterSupport.DOC_INFO_1 { pDocName = report.Name, pDataType = "RAW" };
                // Each copy is a separate RAW spool job carrying the whole byte block. For
                // example, Kopien 0 or 1 prints once, and 3 submits three jobs.
                for (int i = 0; i < Math.Max(1, Kopien); i++)
                {
                    if (PrinterSupport.StartDocPrinter(hPrinter, 1, ref info) == 0)
                        throw new IOException("Der Druckauftrag konnte nicht begonnen werden (" + Marshal.GetLastWin32Error() + ").");
                    PrinterSupport.StartPagePrinter(hPrinter);
                    PrinterSupport.WritePrinter(hPrinter, puffer, daten.Length, out _);
                    PrinterSupport.EndPagePrinter(hPrinter);
                    PrinterSupport.EndDocPrinter(hPrinter);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(puffer);
                PrinterSupport.ClosePrinter(hPrinter);
            }
        }

        /// <summary>
        /// Prolog, je Berichtsobjekt mit Text eine Zeile, Epilog; Steuercodes mit ESC, Text in der
        /// Codepage des Satzes (850 oder ISO 8859-1).
        /// </summary>
        private byte[] Rohdaten()
        {
            var text = new StringBuilder(Steuercode(Processor.Prolog));
            // Sections and their objects are visited in the report definition's order. DRUCKERCODE
            // itself is skipped regardless of case, and objects other than text objects, such as
            // fields, add nothing.
            foreach (Section section in report.ReportDefinition.Sections)
                foreach (ReportObject ro in section.ReportObjects)
                {
                    if (ro is TextObject t && string.Compare(t.Name, "DRUCKERCODE", true) != 0)
                        text.Append(t.Text).Append("\r\n");
                }
            text.Append(Steuercode(Processor.Epilog));
            // Characters missing from the chosen code page are replaced by the encoding's fallback
            // character instead of throwing.
            return Encoding.GetEncoding(Processor.CP850 ? 850 : 28591).GetBytes(text.ToString());
        }

        /// <summary>
        /// Replaces every occurrence of the set's escape marker with the ESC character. A null code
        /// yields an empty string.
        /// </summary>
        private string Steuercode(string Code) => (Code ?? "").Replace(Processor.esc, "\u001b");

        private static string SucheText(ReportDocument Report, string Name)
        {
            if (Report == null)
                return null;
            foreach (Section s in Report.ReportDefinition.Sections)
            {
                // The search ends at the first section whose name begins with an uppercase D, so
                // only the sections before it are examined. The object name itself is compared
                // ignoring case.
                if (s.Name.StartsWith("D"))
                    break;
                foreach (ReportObject ro in s.ReportObjects)
                    if (ro.Kind == ReportObjectKind.TextObject && string.Compare(ro.Name, Name, true) == 0)
                        return ((TextObject)ro).Text;
            }
            return null;
        }

        /// <summary>
        /// Übergibt die gedruckte Datei dem Tobit-David-Faxserver (Postausgang) für die Zielnummer.
        /// </summary>
        public static void TobitFAX(StructFAX Fax)
        {
            // Nothing is sent unless the file already exists on disk.
            if (!File.Exists(Fax.Filename))
                throw new IOException("Die Faxdatei '" + Fax.Filename + "' ist noch nicht vorhanden.");
            // Logs on locally to the server named in the setup with empty credentials. It then
            // adds one recipient with a FAX: address built from the target number, attaches the
            // file, sends and logs off.
            DavidAPIClass david = new DavidAPIClass { LoginOptions = DvLoginOptions.DvLogonLocal };
            Account account = david.Logon(WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().TobitServer, "", "", "", "", "NOAUTH");
            Archive outbox = account.GetSpecialArchive(DvArchiveTypes.DvOutbox);
            MailItem fax = (MailItem)outbox.NewItem(DvItemTypes.DvMailItem);
            fax.Subject = Fax.Betreff;
            fax.Recipients.Add("FAX:" + Fax.ZielNummer, Fax.ZielNummer, "");
            fax.Attachments.Add(Fax.Filename, null);
            fax.Send(Type.Missing, Type.Missing);
            account.Logoff();
        }
    }
}
