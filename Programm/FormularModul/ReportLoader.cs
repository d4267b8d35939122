/*
 * Loads a report form through a newly created kernel, either by form ID or by module, mask,
 * submask and variant encoded into that ID, returning its timestamp through the out parameter.
 */
using System;

using FormularModul.CRXI_R2;

namespace FormularModul
{
    public sealed class ReportLoader
    {
        private ReportLoader() { }

        public static ReportDocumentHolder LoadReport(Int32 FormularID, out DateTime Timestamp)
        {
            return KernelBase.CreateKernel().LoadFormular(FormularID, out Timestamp);
        }

        public static ReportDocumentHolder LoadReport(ModulNummer Modul, FormularModul.Formularmasken.Maske Maske, FormularModul.Formularmasken.SubMaske Submaske, Int32 Variante, out DateTime Timestamp)
        {
            return LoadReport(Tools.EncodeID(Modul, Maske, Submaske, Variante), out Timestamp);
        }
    }
}
