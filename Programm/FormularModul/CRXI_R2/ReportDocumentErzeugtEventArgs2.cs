/*
 * Event arguments that hand a ReportDocumentHolder to the event's handlers.
 */
using Daten;
using Daten.Basis;
using Daten.Basis.Formulare;
using Daten.Wawi;
using Forms.Basis;
using Forms.Basis.Formulare;
using Logik.Basis;
using System;

namespace FormularModul.CRXI_R2
{
    public class ReportDocumentErzeugtEventArgs2 : EventArgs
    {
        /// <summary>
        /// No constructor sets this, so it stays null until the event's raiser assigns it.
        /// </summary>
        public ReportDocumentHolder ReportDocument;        
    }
}
