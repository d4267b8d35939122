namespace Daten
{
    /// <summary>
    /// QR-Code eines Belegs (aus dem UBL-2.1-XML-Export gelesen) als Bild für den Belegdruck.
    /// </summary>
    public class QRKodierung
    {
        /// <summary>
        /// Bilddaten des QR-Codes; der Belegdruck legt sie in die Tabelle DruckBelegStamm (Spalte blobBild).
        /// </summary>
        public byte[] BildListe { get; set; }

        /// <summary>
        /// Zeichnet <paramref name="Inhalt"/> (GS1-Elementstrings, z. B. eine SSCC oder UDI) als DataMatrix-Bild
        /// von <paramref name="Breite"/> x <paramref name="Höhe"/> Pixeln in eine Temporärdatei (PNG) und gibt deren
        /// Pfad zurück; die Etikettendrucke legen ihn in die Grafikpfad-Spalte und löschen die Datei nach dem Druck.
        /// ZXing.Net 0.16 setzt kein führendes FNC1-Zeichen in DataMatrix, der Code trägt die Elementstrings als Text.
        /// </summary>
        public static string GS1DataMatrixCodeGenerierung(string Inhalt, int Breite, int Höhe)
        {
            var schreiber = new ZXing.BarcodeWriter
            {
                Format = ZXing.BarcodeFormat.DATA_MATRIX,
                Options = new ZXing.Datamatrix.DatamatrixEncodingOptions
                {
                    Width = Breite,
                    Height = Höhe,
                    Margin = 0,
                    SymbolShape = ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_SQUARE,
                },
            };
            string pfad = System.IO.Path.GetTempFileName();
            using (System.Drawing.Bitmap bild = schreiber.Write(Inhalt))
                bild.Save(pfad, System.Drawing.Imaging.ImageFormat.Png);
            return pfad;
        }
    }
}
