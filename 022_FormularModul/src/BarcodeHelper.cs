using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZXing;
using ZXing.Common;

namespace FormularModul
{
    /// <summary>
    /// Barcodes in Formularen: Bildobjekte mit dem Tooltip "ZPAV@Typ@{Tabelle.Datenfeld}@{Tabelle.Bildfeld}" bekommen
    /// je Datenzeile ein Bild des Barcodes; die Einstellungen stehen in der Filialdatei (XML) des Formulars.
    /// </summary>
    public static class BarcodeHelper
    {
        /// <summary>Das Formular hat eine Filialdatei (XML-DataSet) mit Barcode-Einstellungen.</summary>
        public static bool IsSidecarData(string FilialdateiXML) => !string.IsNullOrWhiteSpace(FilialdateiXML) && FilialdateiXML.TrimStart().StartsWith("<");

        private static BarcodeFormat Format(string Typ)
        {
            switch ((Typ ?? "").Replace(" ", "").Replace("_", "").ToUpperInvariant())
            {
                case "CODE39": case "CODE3DE9": return BarcodeFormat.CODE_39;
                case "EAN13": return BarcodeFormat.EAN_13;
                case "EAN8": return BarcodeFormat.EAN_8;
                case "QR": case "QRCODE": return BarcodeFormat.QR_CODE;
                case "DATAMATRIX": case "DMTX": return BarcodeFormat.DATA_MATRIX;
                case "PDF417": return BarcodeFormat.PDF_417;
                case "I25": case "ITF": return BarcodeFormat.ITF;
                default: return BarcodeFormat.CODE_128;
            }
        }

        /// <summary>
        /// Zeichnet den Barcode für <paramref name="Inhalt"/> in die Datei <paramref name="Dateipfad"/> (PNG, sonst EMF);
        /// mit <paramref name="InZeileSchreiben"/> kommt das Bild auch in die Spalte <paramref name="Bildspalte"/> der Zeile.
        /// Gleiche Daten und Typen zeichnet es nur einmal (<paramref name="Bilder"/>).
        /// </summary>
        public static bool Barcode2Grafik(DataSet Einstellungen, DataColumn Bildspalte, DataRow Zeile, string Inhalt, string Typ, bool metafileFormat, bool disposeGraphics, bool InZeileSchreiben, ref string Dateipfad, ref Dictionary<string, KeyValuePair<string, Bitmap>> Bilder)
        {
            try
            {
                string schlüssel = Typ + "@" + Inhalt;
                if (!Bilder.TryGetValue(schlüssel, out var vorhanden))
                {
                    var schreiber = new BarcodeWriter
                    {
                        Format = Format(Typ),
                        Options = new EncodingOptions { Height = 150, Width = 400, Margin = 2, PureBarcode = false },
                    };
                    var bild = schreiber.Write(Inhalt);
                    bild.Save(Dateipfad, metafileFormat ? ImageFormat.Emf : ImageFormat.Png);
                    vorhanden = new KeyValuePair<string, Bitmap>(Dateipfad, bild);
                    Bilder[schlüssel] = vorhanden;
                }
                else if (!string.Equals(vorhanden.Key, Dateipfad, StringComparison.OrdinalIgnoreCase))
                    File.Copy(vorhanden.Key, Dateipfad, true);

                if (InZeileSchreiben && Bildspalte != null && Zeile != null)
                    Zeile[Bildspalte] = Bildspalte.DataType == typeof(byte[]) ? (object)File.ReadAllBytes(Dateipfad) : Dateipfad;
                return true;
            }
            catch (Exception ex)
            {
                Daten.ProtokollCache.FügeHinzuNachricht(new Daten.ZephirMessage(ex.Message, null, ex, null, Daten.MessageType.Error, null));
                return false;
            }
        }
    }
}
