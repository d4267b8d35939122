/*
 * Turns a list of package label records into one DataTable row per label and renders their values
 * as Code 39 barcode images in temporary files. WarenanhängerDrucken calls
 * GeneriereBarcodeUndGrafik_Code39 for each barcode field and collects every image path it creates
 * in one list. It can write the table to an XML file when the current user's registry enables it,
 * then hands table and image list to a PreviewForm for printing. Fehlermeldungen is a separate
 * check that callers can run on each record before printing.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using WaWi.Artikel.Artikelstamm;
using System.Data;
using FormularModul;
using System.IO;
using static FormularModul.Formularmasken;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;


namespace WaWi.Pakete
{
    public class Druck_Warenanhänger
    {
        /// <summary>
        /// Requested label size: groß forces the large layout, klein forces the small one, and
        /// automatisch leaves it to LabelkennungCode.
        /// </summary>
        public VDAlabelkennung Labelkennung = VDAlabelkennung.automatisch;
        /// <summary>
        /// Date printed when MHD is null or holds DateTime.MinValue.
        /// </summary>
        public DateTime Datum = DateTime.MinValue;
        /// <summary>
        /// When set to a real date, this wins over Datum on the label and is marked with "U"
        /// instead of "D".
        /// </summary>
        public ZephirDate MHD;
        public string Empfänger = "";
        public string EmpfängerStrasse = "";
        public string EmpfängerOrt = "";
        public string Abladestelle = "";
        public string Lagerort = "";
        public string Zeichenkunde = "";
        public string Verwschl = "";
        public string LieferscheinNummer = "";
        public string Lieferant1 = "";
        public string Lieferant2 = "";
        public int AnzahlPackstücke = 0;
        public string SachnummerKunde = "";
        public decimal Füllmenge;
        public string ArtikelBezeichnung = "";
        public string SachnummerLieferant = "";
        public string PackmittelNummer = "";
        public string LieferantenNr = "";
        /// <summary>
        /// Package number; it is zero-padded to three digits and joined to LieferscheinNummer to
        /// build the printed package ID.
        /// </summary>
        public int PSN = 0;
        /// <summary>
        /// Label kind S, M or another value, which selects the barcode prefix, the label size under
        /// automatisch, the page break flag and the checks in Fehlermeldungen.
        /// </summary>
        public EnumLabelkennung LabelkennungCode = EnumLabelkennung.M;
        public string ChargenNr = "";
        public string MasseBrutto = "";
        public string MasseNetto = "";
        public string Änderung = "";
        public string HerstellerNummer = "";

        public Druck_Warenanhänger ()
        { }

        /// <summary>
        /// Copies every field of SRC one by one. MHD is assigned as is, so whether both objects
        /// then share one date object depends on ZephirDate.
        /// </summary>
        public Druck_Warenanhänger(Druck_Warenanhänger SRC)
        {
            this.Labelkennung = SRC.Labelkennung;
            this.Empfänger = SRC.Empfänger;
            this.EmpfängerStrasse = SRC.EmpfängerStrasse;
            this.EmpfängerOrt = SRC.EmpfängerOrt;
            this.Abladestelle = SRC.Abladestelle;
            this.Zeichenkunde = SRC.Zeichenkunde;
            this.Lagerort = SRC.Lagerort;
            this.Verwschl = SRC.Verwschl;
            this.LieferscheinNummer = SRC.LieferscheinNummer;
            this.Lieferant1 = SRC.Lieferant1;
            this.Lieferant2 = SRC.Lieferant2;
            this.AnzahlPackstücke = SRC.AnzahlPackstücke;
            this.SachnummerKunde = SRC.SachnummerKunde;
            this.Füllmenge = SRC.Füllmenge;
            this.ArtikelBezeichnung = SRC.ArtikelBezeichnung;
            this.SachnummerLieferant = SRC.SachnummerLieferant;
            this.PackmittelNummer = SRC.PackmittelNummer;
            this.LieferantenNr = SRC.LieferantenNr;
            this.Datum = SRC.Datum;
            this.PSN = SRC.PSN;
            this.LabelkennungCode = SRC.LabelkennungCode;
            this.ChargenNr = SRC.ChargenNr;
            this.MasseBrutto = SRC.MasseBrutto;
            this.MasseNetto = SRC.MasseNetto;
            this.Änderung = SRC.Änderung;
            this.HerstellerNummer = SRC.HerstellerNummer;
            this.MHD = SRC.MHD;
        }


        // Testet die Anhängern auf Fehler im Ausdruck
        public string Fehlermeldungen()
        {
            // Messages are appended without a separator, so two errors come back as one run-on
            // string.
            string ret = "";

            // Only S labels are checked, because they need both a customer part number and a
            // delivery note number.
            if (this.LabelkennungCode == EnumLabelkennung.S)
            {
                if (this.SachnummerKunde == "")
                    ret += WindowsControlLibrary.Globalization.Sprachtools.Translate("Packstück {0}: Keine Sachnummer für Artikel angegeben", this.PSN);

                if (this.LieferscheinNummer == "")
                    ret += WindowsControlLibrary.Globalization.Sprachtools.Translate("Packstück {0}: Kein Lieferschein angegeben", this.PSN);
            }

            return ret; // leer lassen wenn es keine Fehler gab
        }


        // Erstellt für einen Barcode ein Grafik
        public static string GeneriereBarcodeUndGrafik_Code39(string Text, bool KleinerBC, List<string> TempBarcodeFiles)
        {
            // GetTempFileName creates an empty file and returns its path; the path is passed by
            // ref, so the helper may return a different one.
            string TempGrafikPfad = Path.GetTempFileName();
            // The text is upper-cased because the standard Code 39 character set has no lower-case
            // letters. KleinerBC switches both size arguments to the smaller pair.
            if (BarcodeHelper.Barcode2Grafik(BarcodeTyp.Code_39, Text.ToUpper(), "Code 3 de 9", KleinerBC ? 100 : 149, false, true, KleinerBC ? 135 : 150, 0, ref TempGrafikPfad))
            {
                // Only successful images are recorded, so the caller's list holds every file that
                // the preview must reach. On failure an empty string goes into the cell.
                TempBarcodeFiles.Add(TempGrafikPfad);
                return TempGrafikPfad;
            }
            return "";
        }


        /// <summary>
        /// Returns the preview form without showing it. An empty list still yields an empty table,
        /// the optional XML export and a form.
        /// </summary>
        public static PreviewForm WarenanhängerDrucken(List<Druck_Warenanhänger> Liste)
        {
            List<string> TempPictureFiles = new List<string>();

            /* Tabelle mit den Daten erstellen */
            DataTable Tabelle = new DataTable("ArbeitsgangBerichtZusammenfassung");

            /* Spalten erzeugen */
            DataColumn Ladeeinheittyp = Tabelle.Columns.Add("i1Tag", typeof(int)); // ### Manueller Tag ###
            DataColumn Seitenumbruch = Tabelle.Columns.Add("iSeitenumbruch", typeof(int)); // ### Manueller Tag ###

            DataColumn Empfänger = Tabelle.Columns.Add("a1Empfänger", typeof(string));
            DataColumn EmpfängerStrasse = Tabelle.Columns.Add("a1EmpfängerStrasse", typeof(string));
            DataColumn EmpfängerOrt = Tabelle.Columns.Add("a1EmpfängerOrt", typeof(string));
            DataColumn Abladestelle = Tabelle.Columns.Add("a1Abladestelle", typeof(string));
            DataColumn Lagerort = Tabelle.Columns.Add("a1Lagerort", typeof(string));
            DataColumn Zeichenkunde = Tabelle.Columns.Add("a1Zeichenkunde", typeof(string));
            DataColumn Verwschl = Tabelle.Columns.Add("a1Verwschl", typeof(string));
            DataColumn LieferscheinNummer = Tabelle.Columns.Add("a1LFnummer", typeof(string));
            DataColumn Lieferant1 = Tabelle.Columns.Add("a1Lieferant1", typeof(string));
            DataColumn Lieferant2 = Tabelle.Columns.Add("a1Lieferant2", typeof(string));
            DataColumn AnzahlPS = Tabelle.Columns.Add("a1AnzahlPS", typeof(string));
            DataColumn SachnummerK = Tabelle.Columns.Add("a1SachnummerK", typeof(string));
            DataColumn Fuellmenge = Tabelle.Columns.Add("a1Fuellmenge", typeof(string));
            DataColumn BezeichnungK = Tabelle.Columns.Add("a1BezeichnungK", typeof(string));
            DataColumn SachnummerL = Tabelle.Columns.Add("a1SachnummerL", typeof(string));
            DataColumn BezeichnungL = Tabelle.Columns.Add("a1BezeichnungL", typeof(string));
            DataColumn Lieferantennr = Tabelle.Columns.Add("a1Lieferantennr", typeof(string));
            DataColumn Datum = Tabelle.Columns.Add("a1Datum", typeof(string));
            DataColumn MHD = Tabelle.Columns.Add("MHD", typeof(string));
            DataColumn PSN = Tabelle.Columns.Add("a1PSN", typeof(string));
            DataColumn PSNbeschriftung = Tabelle.Columns.Add("a1PSNbeschriftung", typeof(string));
            DataColumn Chargennr = Tabelle.Columns.Add("a1Chargennr", typeof(string));
            DataColumn MasseBrutto = Tabelle.Columns.Add("a1MasseBrutto", typeof(string));
            DataColumn MasseNetto = Tabelle.Columns.Add("a1MasseNetto", typeof(string));
            DataColumn Aenderung = Tabelle.Columns.Add("a1Aenderung", typeof(string));
            // Each _Pict column holds the path of a barcode image file, or an empty string when no
            // barcode is made for that value.
            DataColumn PSN_Pict = Tabelle.Columns.Add("a1PSN_Pict", typeof(string));
            DataColumn LFnummer_Pict = Tabelle.Columns.Add("a1LFnummer_Pict", typeof(string));
            DataColumn Chargennr_Pict = Tabelle.Columns.Add("a1Chargennr_Pict", typeof(string));
            DataColumn Fuellmenge_Pict = Tabelle.Columns.Add("a1Fuellmenge_Pict", typeof(string));
            DataColumn SachnummerK_Pict = Tabelle.Columns.Add("a1SachnummerK_Pict", typeof(string));
            DataColumn SachnummerL_Pict = Tabelle.Columns.Add("a1SachnummerL_Pict", typeof(string));
            DataColumn BezeichnungL_Pict = Tabelle.Columns.Add("a1BezeichnungL_Pict", typeof(string));
            DataColumn Lieferantennr_Pict = Tabelle.Columns.Add("a1Lieferantennr_Pict", typeof(string));
            DataColumn HerstellerNr = Tabelle.Columns.Add("HerstellerNr", typeof(string));
            DataColumn HerstellerNr_Pict = Tabelle.Columns.Add("HerstellerNr_Pict", typeof(string));

            /* Datenzeile hinzufügen */
            DataRow HeaderZeile;

            ///////////////////////////////////////////////////////////////////
            //  MODUL -- WARENANHÄNGER                                       //
            ///////////////////////////////////////////////////////////////////

            foreach (Druck_Warenanhänger item in Liste)
            {
                // Picks the layout: groß gives 0, klein or an S code gives 1, everything else
                // gives 0. For example, automatisch with code S gives 1, so the barcodes are
                // small.
                int Typ = item.Labelkennung == VDAlabelkennung.groß ? 0 : (item.Labelkennung == VDAlabelkennung.klein || item.LabelkennungCode == EnumLabelkennung.S ? 1 : 0);
                bool KleinerBC = Typ == 1;

                HeaderZeile = Tabelle.NewRow();

                HeaderZeile[Ladeeinheittyp] = Typ;
                // Every label except S gets a page break.
                HeaderZeile[Seitenumbruch] = item.LabelkennungCode != EnumLabelkennung.S;
                HeaderZeile[Empfänger] = item.Empfänger;
                HeaderZeile[EmpfängerStrasse] = item.EmpfängerStrasse;
                HeaderZeile[EmpfängerOrt] = item.EmpfängerOrt;
                HeaderZeile[Abladestelle] = item.Abladestelle;
                HeaderZeile[Lagerort] = item.Lagerort;
                HeaderZeile[Zeichenkunde] = item.Zeichenkunde;
                HeaderZeile[Verwschl] = item.Verwschl;
                HeaderZeile[LieferscheinNummer] = item.LieferscheinNummer;
                HeaderZeile[Lieferant1] = item.Lieferant1;
                HeaderZeile[Lieferant2] = item.Lieferant2;
                HeaderZeile[AnzahlPS] = item.AnzahlPackstücke.ToString();
                HeaderZeile[SachnummerK] = item.SachnummerKunde;
                // "n0" rounds to whole numbers and adds culture-specific group separators; 1234.6
                // becomes "1.235" under German settings, and the same text goes into the Q
                // barcode.
                HeaderZeile[Fuellmenge] = item.Füllmenge.ToString("n0");
                HeaderZeile[BezeichnungK] = item.ArtikelBezeichnung;
                HeaderZeile[SachnummerL] = item.SachnummerLieferant;
                HeaderZeile[BezeichnungL] = item.PackmittelNummer;
                HeaderZeile[Lieferantennr] = item.LieferantenNr;
                // Yields "D " or "U " followed by the date in yy.MM.dd form.
                HeaderZeile[Datum] = ((item.MHD == null) || (item.MHD.Datum == DateTime.MinValue)) ? "D " + item.Datum.ToString("yy.MM.dd") : "U " + item.MHD.Datum.ToString("yy.MM.dd"); // ggf. als MHD-Datum angeben
                HeaderZeile[Chargennr] = item.ChargenNr;
                HeaderZeile[MasseBrutto] = item.MasseBrutto;
                HeaderZeile[MasseNetto] = item.MasseNetto;
                HeaderZeile[Aenderung] = item.Änderung;
                HeaderZeile[HerstellerNr] = item.HerstellerNummer;
                // Each barcode text starts with a letter code (V, B, 30S, Q, H, N, P) that marks
                // the field. Only the manufacturer number is encoded without one.
                HeaderZeile[Lieferantennr_Pict] = GeneriereBarcodeUndGrafik_Code39("V" + item.LieferantenNr, KleinerBC, TempPictureFiles);
                HeaderZeile[BezeichnungL_Pict] = GeneriereBarcodeUndGrafik_Code39("B" + item.PackmittelNummer, KleinerBC, TempPictureFiles);
                HeaderZeile[SachnummerL_Pict] = GeneriereBarcodeUndGrafik_Code39("30S" + item.SachnummerLieferant, KleinerBC, TempPictureFiles);
                HeaderZeile[Fuellmenge_Pict] = GeneriereBarcodeUndGrafik_Code39("Q" + item.Füllmenge.ToString("n0"), KleinerBC, TempPictureFiles);
                // Optional fields get no barcode when they are empty, so their image columns stay
                // empty. The four fields above always get one, even when empty.
                HeaderZeile[Chargennr_Pict] = string.IsNullOrEmpty(item.ChargenNr) ? "" : GeneriereBarcodeUndGrafik_Code39("H" + item.ChargenNr, KleinerBC, TempPictureFiles);
                HeaderZeile[LFnummer_Pict] = string.IsNullOrEmpty(item.LieferscheinNummer) ? "" : GeneriereBarcodeUndGrafik_Code39("N" + item.LieferscheinNummer, KleinerBC, TempPictureFiles);
                HeaderZeile[SachnummerK_Pict] = string.IsNullOrEmpty(item.SachnummerKunde) ? "" : GeneriereBarcodeUndGrafik_Code39("P" + item.SachnummerKunde, KleinerBC, TempPictureFiles);
                HeaderZeile[HerstellerNr_Pict] = string.IsNullOrEmpty(item.HerstellerNummer) ? "" : GeneriereBarcodeUndGrafik_Code39( item.HerstellerNummer, KleinerBC, TempPictureFiles);

                // Pads PSN to three digits by its decimal length: 7 becomes "007" and 42 becomes
                // "042". Values with three or more digits stay unchanged.
                int L = item.PSN.ToString().Length;
                String PackstueckNr = "";

                if (L == 1)
                    PackstueckNr = "00" + item.PSN.ToString();
                else if (L == 2)
                    PackstueckNr = "0" + item.PSN.ToString();
                else
                    PackstueckNr = item.PSN.ToString();

                HeaderZeile[PSNbeschriftung] = "(15) " + WindowsControlLibrary.Globalization.Sprachtools.Translate("Packstück-Nr.") + "(" + item.LabelkennungCode + ")";
                String s = item.LieferscheinNummer + PackstueckNr;
                // Keeps only the last nine characters. Delivery note "12345678" with PSN 7 gives
                // "12345678007", which is cut to "345678007".
                if (s.Length > 9)
                    s = s.Substring(s.Length - 9, 9);
                HeaderZeile[PSN] = s;

                // Any code other than S or M is encoded as G.
                string TempType = item.LabelkennungCode == EnumLabelkennung.S ? "S" : (item.LabelkennungCode == EnumLabelkennung.M ? "M" : "G");
                // Unlike the printed text in the PSN column, this barcode carries the type letter
                // in front of the ID.
                HeaderZeile[PSN_Pict] = GeneriereBarcodeUndGrafik_Code39(TempType + s, KleinerBC, TempPictureFiles);

                Tabelle.Rows.Add(HeaderZeile);
            }


            // Exportfunktion: Eine Datei VDA4902.xml wird erzeugt. Die Datenstruktur ist die der Warenanhängertabelle

            // In der Registry muss DSExportPath als String definiert sein (Pfadangabe), an der die Datei hineingelegt wird
            // Weiterhin muss ExportDataSets als String unter HKEY_CURRENT_USER\Software\Valnefen\ZEPHIR definiert sein, welche angibt, ob Daten exportiert werden sollen.
            DataSet Info = new DataSet();
            // The table is wrapped in a DataSet because both WriteXml and PreviewForm receive the
            // DataSet.
            Info.Tables.Add(Tabelle);
            // CreateSubKey opens the key and creates it if missing, so the GetValue defaults below
            // apply on a fresh user profile.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
            {
                // Export happens only for the exact value "1" after trimming; a missing value
                // defaults to "0".
                string wert = regKey.GetValue("ExportDataSets", "0").ToString().Trim();
                if (wert == "1")
                {
                    wert = regKey.GetValue("DSExportPath", "").ToString().Trim();
                    // The export is silently skipped when the path is empty or the folder does not
                    // exist.
                    if ((wert != "") && Directory.Exists(wert))
                    {
                        // WriteSchema stores the column types next to the data. An existing file
                        // of the same name is overwritten.
                        Info.WriteXml(wert + @"\VDA4902.xml", XmlWriteMode.WriteSchema);
                    }
                }
            }

            // Nun den Druck starten:
            return new PreviewForm(WindowsControlLibrary.Benutzerverwaltung.User.Current, ModulNummer.LogistikModul, Maske.Warenanhänger, SubMaske.Warenanhänger, 0, true, null, -1, Info, 0, false, true) { TempPictureFiles = TempPictureFiles };
        }

    }
}
