/*
 * Event data carrying the ReportDocument that was created. The document is set once in the
 * constructor and can only be read from outside.
 */
using WindowsControlLibrary.Interfaces;

using MapiSupport.SmtpMail;
using CrystalDecisions.CrystalReports.Engine;

namespace FormularModul
{
    public class ReportDocumentErzeugtEventArgs
    {
        public ReportDocument Document { get; private set; }

        public ReportDocumentErzeugtEventArgs( ReportDocument Document )
        {
            this.Document = Document;
        }
    }
}
