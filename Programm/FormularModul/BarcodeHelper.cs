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
                    Zeile[Bildspalte] = Bildspalte.DataType == typeof(byte[]) ? File.ReadAllBytes(Dateipfad) : Dateipfad;
                return true;
            }
            catch (Exception ex)
            {
                Daten.ProtokollCache.FügeHinzuNachricht(new Daten.ZephirMessage(ex.Message, null, ex, null, Daten.MessageType.Error, null));
                return false;
            }
        }

        /// <summary>
        /// Zeichnet den Barcode <paramref name="Text"/> als Bild in <paramref name="Dateipfad"/> (PNG, sonst EMF):
        /// <paramref name="Zoom"/> ist die Breite in Prozent einer Grundbreite von 2 Pixeln je Modul, <paramref name="Höhe"/>
        /// die Bildhöhe in Pixeln, <paramref name="Rand"/> der Ruhebereich. <paramref name="Schriftart"/> ist die
        /// Barcode-Schrift, in der das Formular den Klartext zeigt; das Bild braucht sie nicht. Die Etikettengröße ändert
        /// das Bild nicht: das Formular skaliert es in seinen Rahmen.
        /// </summary>
        public static bool Barcode2Grafik(BarcodeTyp Typ, string Text, string Schriftart, int Zoom, bool metafileFormat, bool disposeGraphics, int Höhe, int Rand, ref string Dateipfad,
            WaWi.Artikel.Artikelstamm.LabelSize Etikettengröße = WaWi.Artikel.Artikelstamm.LabelSize.Unknown)
        {
            try
            {
                var schreiber = new BarcodeWriter
                {
                    Format = Typ == BarcodeTyp.Code_39 ? BarcodeFormat.CODE_39 : BarcodeFormat.CODE_128,
                    Options = new EncodingOptions { Height = Höhe, Margin = Rand, PureBarcode = true },
                };
                var matrix = schreiber.Encode(Text);
                schreiber.Options.Width = matrix.Width * 2 * System.Math.Max(Zoom, 1) / 100;
                using (Bitmap bild = schreiber.Write(Text))
                    bild.Save(Dateipfad, metafileFormat ? ImageFormat.Emf : ImageFormat.Png);
                return true;
            }
            catch (Exception ex)
            {
                Daten.ProtokollCache.FügeHinzuNachricht(new Daten.ZephirMessage(ex.Message, null, ex, null, Daten.MessageType.Error, null));
                return false;
            }
        }

        /// <summary>
        /// Das Formular, das der Druck für Modul/Maske/Untermaske/Variante wählt (Tools.FormularIDAusgeben), hat eine
        /// Filialdatei mit Barcode-Einstellungen: dann zeichnet der Kernel die Barcodebilder selbst aus den Datenfeldern
        /// (KernelNET.Prep_Barcode), und der Aufrufer muss keine Bilddateien erzeugen.
        /// </summary>
        public static bool OnlyBarcodeDataSets(ModulNummer ModulID, Formularmasken.Maske Maske, Formularmasken.SubMaske SubMaske, int Variante = 0)
        {
            int formularID = Tools.FormularIDAusgeben(ModulID, Maske, SubMaske, Variante, null, -1, null);
            if (formularID <= 0)
                return false;
            var filialdatei = DatabaseLibrary.DbConnection.Current.getScalar("SELECT aFilialdateiXML FROM formulare WHERE FormularID=@FormularID", new DatabaseLibrary.Parameter("@FormularID", formularID)) as string;
            return IsSidecarData(filialdatei);
        }
    }
}
