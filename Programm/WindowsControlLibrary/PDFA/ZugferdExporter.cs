using System.IO;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace WindowsControlLibrary.PDFA
{
    /// <summary>
    /// ZUGFeRD/Factur-X-Export: legt die Rechnungs-XML als eingebettete Datei "factur-x.xml" in das PDF des
    /// Belegformulars und schreibt es nach <c>Dateipfad</c> (Belegdruck.ExportZugferdOhneGUI, ToolbarBase).
    /// PDF/A-3-Metadaten (XMP) schreibt es nicht.
    /// </summary>
    public class ZugferdExporter
    {
        public const string XmlDateiname = "factur-x.xml";

        private readonly string dateipfad;
        private readonly string xml;
        private readonly Stream pdf;

        public ZugferdExporter(string Dateipfad, string XML, Stream PDF)
        {
            dateipfad = Dateipfad;
            xml = XML;
            pdf = PDF;
        }

        public void Exportieren()
        {
            if (pdf.CanSeek)
                pdf.Position = 0;
            using (PdfDocument dokument = PdfReader.Open(pdf, PdfDocumentOpenMode.Modify))
            using (var xmlDaten = new MemoryStream(Encoding.UTF8.GetBytes(xml ?? "")))
            {
                if (!string.IsNullOrEmpty(xml))
                    dokument.AddEmbeddedFile(XmlDateiname, xmlDaten);
                dokument.Save(dateipfad);
            }
        }
    }
}
