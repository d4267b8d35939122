/*
 * Turns article data into a one-table DataSet for a label report, then either sends it straight to
 * the printer or returns a preview form. Etikettendruck handles one variant with optional dialog
 * parameters, and EtikettendruckMitSn handles an array of prepared print entries. Both pick the
 * label mask, ask BarcodeHelper whether the form uses barcode datasets only, and build the table
 * between ProtokollCache.ClearCache/BeginCache and EndCache. The two builders fill one row per
 * label with plain text, Code128 text from Code128.Encode plus Misc.Encode4RTF, and paths of
 * generated barcode and GS1 DataMatrix image files. Each path goes into one list that is passed by
 * ref from the entry point through the builder to Drucken, which deletes the files after a quick
 * print or gives the list to the preview form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using FormularModul;
using Daten.Basis.Dms;
using WindowsControlLibrary.Benutzerverwaltung;
using Daten;
using WaWi.Belege.BaseGUI;
using WindowsControlLibrary.Globalization;
using System.Windows.Forms;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Artikel.Artikelstamm
{
    /// <summary>
    /// The class has no fields and all of its methods are static. Each call therefore builds its
    /// own DataSet, table and file list. Calls share only the static ProtokollCache and the setup
    /// lookup used for the printer resolution.
    /// </summary>
    class ArtikelDruck
    {
        /// <summary>
        /// Dokument drucken
        /// </summary>
        private static PreviewForm Drucken(DataSet DS, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubmaskeID, int VarianteID, ArrayList DocParams,
            bool Quick, string Parameter, List<string> PictureFiles)
        {
            // The try block covers both paths. An exception from encoding the ID, from starting
            // the progress manager, from DeleteTempFiles or from the PreviewForm constructor ends
            // in the catch below, and the caller gets null.
            try
            {
                // A quick print sends the report straight to the printer and deletes the temporary
                // barcode images afterwards. It always returns null, so callers can't tell a
                // printed job from a failed one by the return value.
                if (Quick)
                {
                    // Quick printing looks the report up by an ID built from the user-list module,
                    // not from ModulID. The preview path uses ModulID directly.
                    int ID = FormularModul.Tools.EncodeID(ModulNummer.Benutzerlisten, MaskeID, SubmaskeID, VarianteID);
                    // The lambda captures ID, DocParams and DS. The kernel is created and the job
                    // is printed inside the callback, which the progress manager calls with its
                    // dialog.
                    Daten.VerweisManager.Instanz.StarteProgressManager(
                        (IProgressDialog progressDialog) =>
                        {
                            // A new kernel is created for each quick print. It lives only in this
                            // callback's local variable.
                            var b = FormularModul.CRXI_R2.KernelBase.CreateKernel();
                            // The DataSet built by the caller is the data source and DocParams are
                            // the report parameters. The remaining null, true and empty-string
                            // arguments are the same for every quick print from this class.
                            b.QuickPrint(progressDialog, ID, null, DocParams, true, true, null, DS, null, "");
                        }, Daten.ProgressDialogTyp.SinglePhasenProgressbar_ReportLaden);
                    // Runs after RunProgressManager returns, so the files must still exist while
                    // the report is being loaded and printed.
                    FormularModul.CRXI_R2.KernelBase.DeleteTempFiles(PictureFiles);
                    // Null is the normal result of a quick print, because there is no form for the
                    // caller to show.
                    return null;
                }
                else
                {
                    // Alternativ wenn Vorschau erzeugt werden soll.
                    PreviewForm PreView = new PreviewForm(User.Current, ModulID, MaskeID, SubmaskeID, VarianteID, DocParams, Parameter,
                        DS, null, true, true, true, null, null, -1, null, 0, false, true, new SubreportDataSource[] { });
                    // In preview mode the files are not deleted here. The preview form receives
                    // the list and becomes responsible for it.
                    PreView.TempPictureFiles = PictureFiles;
                    // This method hands the form back without showing it. Displaying it and
                    // disposing of it are up to the caller.
                    return PreView;
                }
            }
            catch (Exception ex)
            {
                // Any error, from either path, is reported centrally and turned into a null result
                // instead of reaching the caller.
                Daten.VerweisManager.SendException(ex);
                // The same null is returned in both modes, so a caller of the preview path must
                // also check for null before it uses the form.
                return null;
            }
        }

        /// <summary>
        /// Prints or previews labels for one variant. A null article returns null before any table
        /// or log cache is touched.
        /// </summary>
        public static PreviewForm Etikettendruck(Variante Artikel, ArrayList DocParams, bool Quick)
        {
            // Daten dürfen nicht null sein 
            if (Artikel == null)
            {
                return null;
            }

            // This is the default mask, for labels whose quantity is entered by hand. It stays in
            // place unless the loop below finds a parameter with a matching name.
            Formularmasken.SubMaske subMaske = Formularmasken.SubMaske.Benutzerlisten_Etiketten1;

            // If any parameter is named "Einheit" or "Menge", the second label mask is chosen.
            // That mask takes quantity and unit from the dialog, while the first mask is described
            // as manual quantity.
            if (DocParams != null)
            {
                // The foreach casts each element to FormParam, so an element of any other type
                // throws InvalidCastException here, before any table is built. An empty list
                // leaves the first mask in place.
                foreach (FormParam formParam in DocParams)
                {
                    // Names are compared exactly and case-sensitively, so "einheit" or "Menge "
                    // with a trailing space does not switch the mask. For example, a list whose
                    // first parameter is named "Menge" switches to the second mask at that
                    // element.
                    if (formParam.name == "Einheit")
                    {
                        subMaske = Formularmasken.SubMaske.Benutzerlisten_Etiketten2;
                        // The first matching parameter decides. Once the mask has switched, the
                        // remaining parameters are not examined.
                        break;
                    }
                    else if (formParam.name == "Menge")
                    {
                        subMaske = Formularmasken.SubMaske.Benutzerlisten_Etiketten2;
                        break;
                    }
                }
            }

            // The DataSet name is fixed here. The builder's table, named "Artikel", becomes its
            // only table.
            DataSet ds = new DataSet("Etiketten");
            // This list starts empty and the builder fills it through ref. The same list instance
            // then goes to Drucken, which either deletes the files or gives them to the preview.
            List<string> picturefiles = new List<string>();
            // Asks whether the chosen form uses barcode datasets only. When true, the builder
            // skips generating the drawing number graphic.
            bool onlyBarcodeDataset = BarcodeHelper.OnlyBarcodeDataSets(ModulNummer.Benutzerlisten, Formularmasken.Maske.Benutzerlisten_Etiketten, subMaske, 0);


            // Clears the log cache and starts a fresh one, so only events raised while building
            // this table appear under the context text. EndCache is called once the table is
            // complete.
            ProtokollCache.ClearCache();
            ProtokollCache.BeginCache(false);
            ProtokollCache.SetKontext("Folgende Ereignisse können die Anzeige des Berichtes verhindern:");
            // The builder runs while the cache is open, so the events it raises are recorded under
            // the context text set just above. It reads DocParams again by position, and this read
            // does not depend on the names checked in the loop.
            DataTable Table = EtikettenInDataTable(Artikel, onlyBarcodeDataset, ref picturefiles, DocParams);
            ProtokollCache.EndCache(true);

            // The table and the picture list are complete at this point. Nothing adds image files
            // after the builder returns.
            ds.Tables.Add(Table);


            // The mask, the sub-mask and variant 0 are the same values given to
            // OnlyBarcodeDataSets above, so the graphic mode matches the form that is actually
            // printed. The translated text becomes the preview's parameter, and the quick print
            // path ignores it.
            return Drucken(ds, ModulNummer.Benutzerlisten, Formularmasken.Maske.Benutzerlisten_Etiketten, subMaske, 0, DocParams, Quick,
               subMaske == Formularmasken.SubMaske.Benutzerlisten_Etiketten1 ? Sprachtools.Translate("Artikeletikett: Menge manuell") : Sprachtools.Translate("Artikeletikett: Menge aus Dialog"), picturefiles);
        }

        /// <summary>
        /// Builds labels from prepared print data, one or more rows per entry, and always uses the
        /// first label mask.
        /// </summary>
        public static PreviewForm EtikettendruckMitSn(EtikettenDruckDaten[] Daten, bool Quick)
        {
            // One entry with no article cancels the whole job and returns null. Null entries
            // themselves are skipped here and in the builder. A null array throws
            // NullReferenceException in the foreach.
            foreach (EtikettenDruckDaten sEtikettenDruckDaten in Daten)
            {
                if (sEtikettenDruckDaten != null)
                {
                    // Daten dürfen nicht null sein 
                    if (sEtikettenDruckDaten.Artikel == null)
                    {
                        return null;
                    }
                }
            }
            // From here on, every entry either has an article or is null. The builder depends on
            // this when it reads Artikel.BasisArtikel for each non-null entry.
            DataSet ds = new DataSet("Etiketten");
            List<string> picturefiles = new List<string>();
            // This asks about the first label mask, the same one passed to Drucken below. Unlike
            // Etikettendruck, it is called without a variant number.
            bool onlyBarcodeDataset = BarcodeHelper.OnlyBarcodeDataSets(ModulNummer.Benutzerlisten, Formularmasken.Maske.Benutzerlisten_Etiketten, Formularmasken.SubMaske.Benutzerlisten_Etiketten1);


            // Inside this method the parameter named Daten hides the namespace Daten, so the log
            // cache has to be reached through global::.
            global::Daten.ProtokollCache.ClearCache();
            global::Daten.ProtokollCache.BeginCache(false);
            global::Daten.ProtokollCache.SetKontext("Folgende Ereignisse können die Anzeige des Berichtes verhindern:");
            // Here Daten is the entry array, not the namespace. The builder fills picturefiles
            // through ref, and the cache context collects any events it raises.
            DataTable Table = EtikettenInDataTableMitSn(Daten, onlyBarcodeDataset, ref picturefiles);
            global::Daten.ProtokollCache.EndCache(true);

            ds.Tables.Add(Table);


            // No DocParams are passed, so the report gets no dialog parameters. The parameter text
            // is also not passed through Sprachtools.Translate, unlike the two texts in
            // Etikettendruck.
            return Drucken(ds, ModulNummer.Benutzerlisten, Formularmasken.Maske.Benutzerlisten_Etiketten, Formularmasken.SubMaske.Benutzerlisten_Etiketten1, 0, null, Quick,
               "Artikeletikett: mit Obj.daten", picturefiles);
        }

        /// <summary>
        /// Builds the single-article label table. Every generated image path is appended to
        /// PictureFiles so it can be deleted or handed to the preview later.
        /// </summary>
        private static DataTable EtikettenInDataTable(Variante Artikel, bool NewBarcodeGfxMode, ref List<string> PictureFiles, ArrayList docParams)
        {
            // Both builders name the table "Artikel" and put it into a DataSet named "Etiketten".
            // The form therefore sees the same table name from either entry point.
            DataTable Etiketten = new DataTable("Artikel");
            // Most values come as a group of columns: the plain text, a _C128 column with the
            // Code128 encoding prepared for RTF, a _4BC column that repeats the plain text, and a
            // _Grafikpfad column with the path of a generated image file. Not every value has
            // every column of the group.
            DataColumn PositionNummer = new System.Data.DataColumn("PositionNummer", typeof(System.String));
            DataColumn Bezeichnung = new System.Data.DataColumn("Bezeichnung", typeof(System.String));
            DataColumn Bezeichnung_C128 = new System.Data.DataColumn("Bezeichnung_C128", typeof(System.String));
            DataColumn Bezeichnung_4BC = new System.Data.DataColumn("Bezeichnung_4BC", typeof(System.String));
            DataColumn Bezeichnung_Grafikpfad = new System.Data.DataColumn("Bezeichnung_Grafikpfad", typeof(System.String));
            DataColumn Bezeichnung2 = new System.Data.DataColumn("Bezeichnung2", typeof(System.String));
            DataColumn Bezeichnung2_C128 = new System.Data.DataColumn("Bezeichnung2_C128", typeof(System.String));
            DataColumn Bezeichnung2_4BC = new System.Data.DataColumn("Bezeichnung2_4BC", typeof(System.String));
            DataColumn Bezeichnung2_Grafikpfad = new System.Data.DataColumn("Bezeichnung2_Grafikpfad", typeof(System.String));
            DataColumn Barcode = new System.Data.DataColumn("Barcode", typeof(System.String));
            DataColumn Herstellernr = new System.Data.DataColumn("Herstellernr", typeof(System.String));
            DataColumn Seriennr = new System.Data.DataColumn("Seriennr", typeof(System.String));
            DataColumn Chargennr = new System.Data.DataColumn("Chargennr", typeof(System.String));
            DataColumn Zeichnungsnr = new System.Data.DataColumn("Zeichnungsnr", typeof(System.String));
            DataColumn Artikelnummer = new System.Data.DataColumn("Artikelnummer", typeof(System.String));
            DataColumn Artikelnummer_Grafikpfad = new System.Data.DataColumn("Artikelnummer_Grafikpfad", typeof(System.String));
            DataColumn Artikelnummer2 = new System.Data.DataColumn("Artikelnummer2", typeof(System.String));
            DataColumn Artikelnummer_C128 = new System.Data.DataColumn("Artikelnummer_C128", typeof(System.String));
            DataColumn Artikelnummer2_4BC = new System.Data.DataColumn("Artikelnummer2_4BC", typeof(System.String));
            DataColumn Artikelnummer2_C128 = new System.Data.DataColumn("Artikelnummer2_C128", typeof(System.String));
            DataColumn Artikelnummer2_Grafikpfad = new System.Data.DataColumn("Artikelnummer2_Grafikpfad", typeof(System.String));
            DataColumn Barcode_C128 = new System.Data.DataColumn("Barcode_C128", typeof(System.String));
            DataColumn ChargenNr_C128 = new DataColumn("ChargenNr_C128", typeof(string));
            DataColumn Zeichnungsnummer_CN_C128 = new DataColumn("Zeichnungsnummer_CN_C128", typeof(string));
            DataColumn Grafikpfad_CN_C128 = new System.Data.DataColumn("Grafikpfad_CN_C128", typeof(string));
            DataColumn Grafikpfad_SN_C128 = new System.Data.DataColumn("Grafikpfad_SN_C128", typeof(string));
            DataColumn Grafikpfad_ZN_C128 = new System.Data.DataColumn("Grafikpfad_ZN_C128", typeof(string));
            DataColumn Grafikpfad2_CN_C128 = new System.Data.DataColumn("Grafikpfad2_CN_C128", typeof(string));
            DataColumn Grafikpfad2_SN_C128 = new System.Data.DataColumn("Grafikpfad2_SN_C128", typeof(string));
            DataColumn Grafikpfad2_ZN_C128 = new System.Data.DataColumn("Grafikpfad2_ZN_C128", typeof(string));
            // The plain column is spelled Kundenaufragsnummer. In this table its _C128, _4BC and
            // _Grafikpfad columns are spelled Kundenauftragsnummer, while the serial number
            // builder spells all four without the t.
            DataColumn Kundenaufragsnummer = new System.Data.DataColumn("Kundenaufragsnummer", typeof(System.String));
            DataColumn Kundenauftragsnummer_C128 = new System.Data.DataColumn("Kundenauftragsnummer_C128", typeof(System.String));
            DataColumn Kundenauftragsnummer_4BC = new System.Data.DataColumn("Kundenauftragsnummer_4BC", typeof(System.String));
            DataColumn Kundenauftragsnummer_Grafikpfad = new System.Data.DataColumn("Kundenauftragsnummer_Grafikpfad", typeof(System.String));
            DataColumn Kundenpositionsnummer = new System.Data.DataColumn("Kundenpositionsnummer", typeof(System.String));
            DataColumn Herstellungsdatum = new System.Data.DataColumn("Herstellungsdatum", typeof(System.String));
            DataColumn Belegdatum = new System.Data.DataColumn("Belegdatum", typeof(System.String));
            DataColumn Restmenge = new System.Data.DataColumn("Restmenge", typeof(System.String));
            DataColumn Restmenge_C128 = new System.Data.DataColumn("Restmenge_C128", typeof(System.String));
            DataColumn Restmenge_4BC = new System.Data.DataColumn("Restmenge_4BC", typeof(System.String));
            DataColumn Restmenge_Grafikpfad = new System.Data.DataColumn("Restmenge_Grafikpfad", typeof(System.String));
            DataColumn Einheit = new System.Data.DataColumn("Einheit", typeof(System.String));
            DataColumn Version = new DataColumn("Version", typeof(string));
            DataColumn Version_C128 = new DataColumn("Version_C128", typeof(string));
            DataColumn Version_4BC = new DataColumn("Version_4BC", typeof(string));
            DataColumn Version_Grafikpfad = new System.Data.DataColumn("Version_Grafikpfad", typeof(System.String));
            // The storage location column is named "Lager", not LagerPlatz like its variable.
            DataColumn LagerPlatz = new DataColumn("Lager", typeof(string));
            DataColumn KundenArtikelNummer = new DataColumn("Kundenartikelnummer", typeof(string));
            DataColumn KundenArtikelBezeichnung = new DataColumn("KundenArtikelBezeichnung", typeof(string));
            DataColumn ArtikelWarenNummer = new DataColumn("ArtikelWarenNummer", typeof(string));
            // KundenNummerBeleg, BelegNummer and GeschäftspartnerNummer are int columns and
            // IstEinkaufBeleg is a bool column. Every other column in this table holds strings.
            DataColumn KundenNummerBeleg = new DataColumn("KundenNummerBeleg", typeof(int));
            DataColumn KundenBezeichnungBeleg = new DataColumn("KundenBezeichnungBeleg", typeof(string));
            DataColumn BelegNummer = new DataColumn("BelegNummer", typeof(int));
            DataColumn GeschäftspartnerBezeichnung = new DataColumn("GeschäftspartnerBezeichnung", typeof(string));
            DataColumn GeschäftspartnerNummer = new DataColumn("GeschäftspartnerNummer", typeof(int));
            DataColumn IstEinkaufBeleg = new DataColumn("IstEinkaufBeleg", typeof(bool));
            DataColumn LieferTermin = new DataColumn("LieferTermin", typeof(string));
            DataColumn Gs1Code_Grafikpfad = new DataColumn("Gs1Code_Grafikpfad", typeof(string));
            DataColumn UDI = new DataColumn("UDI", typeof(string));
            DataColumn Stammartikelnummer = new DataColumn("Stammartikelnummer", typeof(string));
            DataColumn Stammartikelbezeichnung = new DataColumn("Stammartikelbezeichnung", typeof(string));
            DataColumn Stammartikelbezeichnung2 = new DataColumn("Stammartikelbezeichnung2", typeof(string));
            DataColumn Objektbezeichnung = new DataColumn("Objektbezeichnung", typeof(string));
            DataColumn Projektnummer = new DataColumn("Projektnummer", typeof(string));
            DataColumn Projektbezeichnung = new DataColumn("Projektbezeichnung", typeof(string));

            // The order of the Add calls sets the column order of the table, and it does not
            // follow the order of the declarations above. For example, Artikelnummer_Grafikpfad is
            // added before Artikelnummer_C128. Cells are addressed through the column objects, so
            // reordering these calls only changes the column order.
            Etiketten.Columns.Add(PositionNummer);
            Etiketten.Columns.Add(Bezeichnung);
            Etiketten.Columns.Add(Bezeichnung_C128);
            Etiketten.Columns.Add(Bezeichnung_4BC);
            Etiketten.Columns.Add(Bezeichnung_Grafikpfad);
            Etiketten.Columns.Add(Bezeichnung2);
            Etiketten.Columns.Add(Bezeichnung2_C128);
            Etiketten.Columns.Add(Bezeichnung2_4BC);
            Etiketten.Columns.Add(Bezeichnung2_Grafikpfad);
            Etiketten.Columns.Add(Barcode);
            Etiketten.Columns.Add(Herstellernr);
            Etiketten.Columns.Add(Seriennr);
            Etiketten.Columns.Add(Chargennr);
            Etiketten.Columns.Add(Artikelnummer);
            Etiketten.Columns.Add(Artikelnummer_Grafikpfad);
            Etiketten.Columns.Add(Artikelnummer_C128);
            Etiketten.Columns.Add(Artikelnummer2);
            Etiketten.Columns.Add(Artikelnummer2_C128);
            Etiketten.Columns.Add(Artikelnummer2_4BC);
            Etiketten.Columns.Add(Artikelnummer2_Grafikpfad);
            Etiketten.Columns.Add(Barcode_C128);
            Etiketten.Columns.Add(ChargenNr_C128);
            Etiketten.Columns.Add(Zeichnungsnummer_CN_C128);
            Etiketten.Columns.Add(Grafikpfad_CN_C128);
            Etiketten.Columns.Add(Grafikpfad_SN_C128);
            Etiketten.Columns.Add(Grafikpfad_ZN_C128);
            Etiketten.Columns.Add(Grafikpfad2_CN_C128);
            Etiketten.Columns.Add(Grafikpfad2_SN_C128);
            Etiketten.Columns.Add(Grafikpfad2_ZN_C128);
            Etiketten.Columns.Add(LagerPlatz);
            Etiketten.Columns.Add(Kundenaufragsnummer);
            Etiketten.Columns.Add(Kundenauftragsnummer_C128);
            Etiketten.Columns.Add(Kundenauftragsnummer_4BC);
            Etiketten.Columns.Add(Kundenauftragsnummer_Grafikpfad);
            Etiketten.Columns.Add(Kundenpositionsnummer);
            Etiketten.Columns.Add(Zeichnungsnr);
            Etiketten.Columns.Add(Belegdatum);
            Etiketten.Columns.Add(Herstellungsdatum);
            Etiketten.Columns.Add(Restmenge);
            Etiketten.Columns.Add(Restmenge_C128);
            Etiketten.Columns.Add(Restmenge_4BC);
            Etiketten.Columns.Add(Restmenge_Grafikpfad);
            Etiketten.Columns.Add(Einheit);
            Etiketten.Columns.Add(Version);
            Etiketten.Columns.Add(Version_C128);
            Etiketten.Columns.Add(Version_4BC);
            Etiketten.Columns.Add(Version_Grafikpfad);
            Etiketten.Columns.Add(KundenArtikelNummer);
            Etiketten.Columns.Add(KundenArtikelBezeichnung);
            Etiketten.Columns.Add(ArtikelWarenNummer);
            Etiketten.Columns.Add(KundenNummerBeleg);
            Etiketten.Columns.Add(KundenBezeichnungBeleg);
            Etiketten.Columns.Add(BelegNummer);
            Etiketten.Columns.Add(GeschäftspartnerBezeichnung);
            Etiketten.Columns.Add(GeschäftspartnerNummer);
            Etiketten.Columns.Add(IstEinkaufBeleg);
            Etiketten.Columns.Add(LieferTermin);
            Etiketten.Columns.Add(Gs1Code_Grafikpfad);
            Etiketten.Columns.Add(UDI);
            Etiketten.Columns.Add(Stammartikelnummer);
            Etiketten.Columns.Add(Stammartikelbezeichnung);
            Etiketten.Columns.Add(Stammartikelbezeichnung2);
            Etiketten.Columns.Add(Objektbezeichnung);
            Etiketten.Columns.Add(Projektnummer);
            // Compared with the serial number builder, this table has Zeichnungsnummer_CN_C128 but
            // lacks SerienNr_C128, ZeichnungsNr_C128, Mindesthaltbarkeitsdatum and Bestellnummer.
            Etiketten.Columns.Add(Projektbezeichnung);


            // Printers set to 203 dpi get the 100_70 barcode size, and every other setting gets
            // 50_35. The same size is used for every graphic in this table.
            LabelSize sizebarcode = ZephirEinrichtung.GetEinrichtung().EtikettenDruckerDPI == 203 ? LabelSize.Grösse_100_70 : LabelSize.Grösse_50_35;


            // This is the number of identical rows to produce. When docParams are given, it is
            // replaced by the value at index 2.
            int Etiketten_Anzahl = 1;
            // Without docParams the label shows one unit in the sales unit of the base article,
            // printed once.
            string Einheit_ = Artikel.BasisArtikel.VKEinheit;
            // This is the quantity shown and encoded on the label. The literal 1M becomes the text
            // "1" through decimal.ToString.
            decimal Menge_ = 1M;


            if (docParams != null)
            {
                // Any non-null docParams must hold at least three FormParam entries in this order:
                // quantity as decimal at index 0, unit as string at index 1, label count as int at
                // index 2. The casts are unboxing casts, so a value of another type (an int
                // quantity, say) throws InvalidCastException, and a shorter list throws
                // ArgumentOutOfRangeException. These reads don't depend on the parameter names
                // checked in Etikettendruck.
                Etiketten_Anzahl = (int)((FormParam)docParams[2]).val;
                // The unit from the parameters replaces the sales unit of the base article that
                // was set as the default above.
                Einheit_ = (string)((FormParam)docParams[1]).val;
                // For example, a quantity of 2.50m with a count of 3 gives three rows whose
                // Restmenge_4BC text is "2.50" under en-US or "2,50" under de-DE, because a
                // decimal keeps the scale it was given.
                Menge_ = (decimal)((FormParam)docParams[0]).val;
            }



            // Every column the report reads is given a value, so the report never sees DBNull.
            // Fields with no article source get empty strings, zero, false or the "1.1.1" fallback
            // used throughout this file for dates.
            DataRow Etikett1 = Etiketten.NewRow();
            // This builder has no document context, so the position, document, customer and
            // partner fields get neutral values. Most of these values stay as they are. Only
            // ArtikelWarenNummer, Grafikpfad_ZN_C128, UDI and Gs1Code_Grafikpfad can be
            // overwritten further down.
            Etikett1[PositionNummer] = "";
            Etikett1[Seriennr] = "";
            Etikett1[Chargennr] = "";
            Etikett1[ChargenNr_C128] = "";
            // Zeichnungsnummer_CN_C128 exists only in this table, and this method never writes
            // anything into it except this empty string.
            Etikett1[Zeichnungsnummer_CN_C128] = "";
            // The batch and serial number graphic columns stay empty for the whole method, because
            // this builder has no batch or serial number to encode.
            Etikett1[Grafikpfad_CN_C128] = "";
            Etikett1[Grafikpfad_SN_C128] = "";
            Etikett1[Grafikpfad_ZN_C128] = "";
            Etikett1[Grafikpfad2_CN_C128] = "";
            Etikett1[Grafikpfad2_SN_C128] = "";
            Etikett1[Grafikpfad2_ZN_C128] = "";
            Etikett1[Belegdatum] = "1.1.1";
            Etikett1[Herstellungsdatum] = "1.1.1";
            Etikett1[KundenArtikelBezeichnung] = "";
            Etikett1[GeschäftspartnerBezeichnung] = "";
            Etikett1[GeschäftspartnerNummer] = 0;
            Etikett1[KundenArtikelBezeichnung] = "";
            Etikett1[Kundenaufragsnummer] = "";
            Etikett1[Kundenpositionsnummer] = "";
            Etikett1[KundenArtikelNummer] = "";
            Etikett1[ArtikelWarenNummer] = "";
            // KundenNummerBeleg and BelegNummer are int columns, so 0 stands for "no document" on
            // these labels.
            Etikett1[KundenNummerBeleg] = 0;
            Etikett1[KundenBezeichnungBeleg] = 0;
            // Here the flag is only data for the form. The UDI built below does not depend on it.
            Etikett1[IstEinkaufBeleg] = false;
            Etikett1[BelegNummer] = 0;
            Etikett1[LieferTermin] = "1.1.1";
            Etikett1[Gs1Code_Grafikpfad] = "";
            Etikett1[UDI] = "";
            Etikett1[Stammartikelnummer] = "";
            Etikett1[Stammartikelbezeichnung] = "";
            Etikett1[Stammartikelbezeichnung2] = "";
            Etikett1[Objektbezeichnung] = "";
            Etikett1[Projektnummer] = "";
            Etikett1[Projektbezeichnung] = "";

            // Barcode and article number treat only null as missing, so an empty string still goes
            // through Code128.Encode. The builder with serial numbers uses IsNullOrEmpty for the
            // same fields.
            if (Artikel.Barcode == null)
            {
                Etikett1[Barcode] = "";
                Etikett1[Barcode_C128] = "";
            }
            else
            {
                // The barcode gets plain text and Code128 text only. This table has no graphic
                // column for it.
                Etikett1[Barcode] = Artikel.Barcode;
                Etikett1[Barcode_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Barcode));
            }
            if (Artikel.Artikelnummer == null)
            {
                Etikett1[Artikelnummer] = "";
                Etikett1[Artikelnummer_C128] = "";
                Etikett1[Artikelnummer_Grafikpfad] = "";
            }
            else
            {
                Etikett1[Artikelnummer] = Artikel.Artikelnummer;
                Etikett1[Artikelnummer_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Artikelnummer));
                // This path is not added to PictureFiles here. The scan over the Grafikpfad
                // columns at the end of the method registers it.
                Etikett1[Artikelnummer_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Artikel.Artikelnummer, false, sizebarcode);
            }
            if (Artikel.Artikelnummer2 == null)
            {
                Etikett1[Artikelnummer2] = "";
                Etikett1[Artikelnummer2_C128] = "";
                Etikett1[Artikelnummer2_4BC] = "";
                Etikett1[Artikelnummer2_Grafikpfad] = "";
            }
            else
            {
                Etikett1[Artikelnummer2] = Artikel.Artikelnummer2;
                Etikett1[Artikelnummer2_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Artikelnummer2));
                Etikett1[Artikelnummer2_4BC] = Artikel.Artikelnummer2 ?? "";
                Etikett1[Artikelnummer2_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Artikel.Artikelnummer2, false, sizebarcode);
                // The path is registered here directly, and the collection loop below skips it as
                // a duplicate.
                PictureFiles.Add(Etikett1[Artikelnummer2_Grafikpfad].ToString());
            }
            // The drawing number graphic is generated only when the form does not use barcode
            // datasets only. Otherwise Grafikpfad_ZN_C128 keeps its empty default.
            if (Artikel.Zeichnungsnummer != null && !NewBarcodeGfxMode)
            {
                // This graphic encodes the variant's own drawing number, while the Zeichnungsnr
                // text column below comes from the base article. The two can therefore differ on
                // one label.
                string code = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Artikel.Zeichnungsnummer, false, sizebarcode);
                Etikett1[Grafikpfad_ZN_C128] = code;
                // An empty path means no file was created, so there is nothing to delete later.
                if (code != "" && PictureFiles != null)
                {
                    PictureFiles.Add(code);
                }
            }

            // The base article was already read for the default unit, so a variant without a base
            // article fails with NullReferenceException before it gets here.
            Basisartikel BasisArtikel = Artikel.BasisArtikel;

            // Description and second description fall back to empty text for display. The encoded
            // and graphic columns are still generated from the raw values.
            Etikett1[Bezeichnung] = Artikel.Bezeichnung ?? "";
            Etikett1[Bezeichnung_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Bezeichnung));
            Etikett1[Bezeichnung_4BC] = Artikel.Bezeichnung ?? "";
            // Neither description graphic is added to PictureFiles here. The closing scan
            // registers both paths.
            Etikett1[Bezeichnung_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Artikel.Bezeichnung, 100, sizebarcode);

            Etikett1[Bezeichnung2] = Artikel.Beschreibung ?? "";
            Etikett1[Bezeichnung2_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Beschreibung));
            Etikett1[Bezeichnung2_4BC] = Artikel.Beschreibung ?? "";
            Etikett1[Bezeichnung2_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Artikel.Beschreibung, 100, sizebarcode);

            Etikett1[Herstellernr] = Artikel.Herstellernummer ?? "";
            Etikett1[Zeichnungsnr] = BasisArtikel.Zeichnungsnummer ?? "";
            Etikett1[Version] = BasisArtikel.Version ?? "";
            Etikett1[Version_C128] = Misc.Encode4RTF(Code128.Encode(BasisArtikel.Version));
            Etikett1[Version_4BC] = BasisArtikel.Version ?? "";
            // The version graphic, like the quantity graphic, is registered only by the closing
            // scan.
            Etikett1[Version_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(BasisArtikel.Version, false, sizebarcode);

            // The unit is either the base article's sales unit or the value from docParams[1].
            Etikett1[Einheit] = Einheit_;
            Etikett1[Restmenge] = Menge_;
            Etikett1[Restmenge_C128] = Misc.Encode4RTF(Code128.Encode(Menge_.ToString()));
            // The text comes from decimal.ToString in the current culture with no fixed format,
            // unlike the "n2" text of the serial number builder. For example, 1M gives "1" and
            // 2.5M gives "2,5" under de-DE.
            Etikett1[Restmenge_4BC] = Menge_.ToString();
            // The quantity graphic is generated once here, and every copy of the row uses the same
            // file.
            Etikett1[Restmenge_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Menge_.ToString(), false, sizebarcode);

            Etikett1[ArtikelWarenNummer] = BasisArtikel.WarenNummer;

            // The UDI and its GS1 DataMatrix image come from the default variant's barcode, not
            // from the variant being printed, and are filled only when that barcode is non-empty.
            if (!string.IsNullOrEmpty(BasisArtikel.DefaultVariante.Barcode))
            {
                // A variant whose own barcode is empty can still get a UDI when the default
                // variant of its base article has one.
                Etikett1[UDI] = BasisArtikel.DefaultVariante.Barcode;
                // The numeric arguments are the same as in the serial number builder. Because the
                // path is added to PictureFiles right away, the closing scan treats it as a
                // duplicate.
                Etikett1[Gs1Code_Grafikpfad] = QRKodierung.GS1DataMatrixCodeGenerierung(BasisArtikel.DefaultVariante.Barcode, 300, 300);
                PictureFiles.Add(Etikett1[Gs1Code_Grafikpfad].ToString());
            }

            // The storage location is shown only for articles with stock keeping. For other
            // articles the column is empty.
            LagerPlatz Lager = Artikel.BasisArtikel.Bestandführung ? Artikel.TempDefaultLager : null;

            // This is the FullName of the default storage location. It stays empty when the
            // article has no stock keeping or no default location.
            Etikett1[LagerPlatz] = Lager == null ? "" : Lager.FullName;

            // The first row is added before the copy loop, so the copies take their values from a
            // row that is already complete.
            Etiketten.Rows.Add(Etikett1);

            // The first row is already in the table, so only Etiketten_Anzahl - 1 copies are
            // added. A count of 3 gives 1 + 2 = 3 identical rows, and a count of 0 or below still
            // yields the single first row.
            for (int i = 0; i < Etiketten_Anzahl - 1; i++)
            {
                DataRow etikett = Etiketten.NewRow();
                // ItemArray copies the cell values, so every copy points at the same temporary
                // graphic files as the first row. No new images are generated per copy.
                etikett.ItemArray = Etikett1.ItemArray;
                Etiketten.Rows.Add(etikett);
            }

            // Collects every non-empty path from all columns whose name contains "Grafikpfad",
            // skipping duplicates. This covers the paths set above without an explicit
            // PictureFiles.Add, so they are cleaned up with the others.
            foreach (DataRow row in Etiketten.Rows)
            {
                // Columns are matched by substring, so every _Grafikpfad column and
                // Gs1Code_Grafikpfad is included. A new image column must keep "Grafikpfad" in its
                // name to be cleaned up. With three identical rows, each path is still added only
                // once because of the Contains check.
                foreach (DataColumn col in Etiketten.Columns.Cast<DataColumn>().Where(c => c.ColumnName.Contains("Grafikpfad")))
                {
                    // Cells this method never assigns, such as Kundenauftragsnummer_Grafikpfad,
                    // hold DBNull, whose ToString gives an empty string. They are skipped like
                    // empty paths.
                    string file = row[col]?.ToString();
                    if (!string.IsNullOrEmpty(file) && !PictureFiles.Contains(file))
                    {
                        PictureFiles.Add(file);
                    }
                }
            }

            // The table always holds at least one row, because the first row is added
            // unconditionally.
            return Etiketten;
        }

        /// <summary>
        /// Each non-null entry adds EtikettenProCharge rows, which may be none. Null entries add
        /// nothing. The "Kundenaufragsnummer" spelling is part of the column names read by the
        /// report.
        /// </summary>
        private static DataTable EtikettenInDataTableMitSn(EtikettenDruckDaten[] Daten, bool NewBarcodeGfxMode, ref List<string> PictureFiles)
        {
            DataTable Etiketten = new DataTable("Artikel");
            DataColumn PositionNummer = new System.Data.DataColumn("PositionNummer", typeof(System.String));
            DataColumn Bezeichnung = new System.Data.DataColumn("Bezeichnung", typeof(System.String));
            DataColumn Bezeichnung_C128 = new System.Data.DataColumn("Bezeichnung_C128", typeof(System.String));
            DataColumn Bezeichnung_4BC = new System.Data.DataColumn("Bezeichnung_4BC", typeof(System.String));
            DataColumn Bezeichnung_Grafikpfad = new System.Data.DataColumn("Bezeichnung_Grafikpfad", typeof(System.String));
            DataColumn Bezeichnung2 = new System.Data.DataColumn("Bezeichnung2", typeof(System.String));
            DataColumn Bezeichnung2_C128 = new System.Data.DataColumn("Bezeichnung2_C128", typeof(System.String));
            DataColumn Bezeichnung2_4BC = new System.Data.DataColumn("Bezeichnung2_4BC", typeof(System.String));
            DataColumn Bezeichnung2_Grafikpfad = new System.Data.DataColumn("Bezeichnung2_Grafikpfad", typeof(System.String));
            DataColumn Barcode = new System.Data.DataColumn("Barcode", typeof(System.String));
            // Here the serial, batch and drawing numbers come from each entry. SerienNr_C128 and
            // ZeichnungsNr_C128 are extra Code128 columns that the single-article table does not
            // have.
            DataColumn Seriennr = new System.Data.DataColumn("Seriennr", typeof(System.String));
            DataColumn Chargennr = new System.Data.DataColumn("Chargennr", typeof(System.String));
            DataColumn Herstellernr = new System.Data.DataColumn("Herstellernr", typeof(System.String));
            DataColumn Zeichnungsnr = new System.Data.DataColumn("Zeichnungsnr", typeof(System.String));
            DataColumn Version = new DataColumn("Version", typeof(string));
            DataColumn Version_C128 = new DataColumn("Version_C128", typeof(string));
            DataColumn Version_4BC = new DataColumn("Version_4BC", typeof(string));
            DataColumn Version_Grafikpfad = new System.Data.DataColumn("Version_Grafikpfad", typeof(System.String));
            DataColumn Artikelnummer = new System.Data.DataColumn("Artikelnummer", typeof(System.String));
            DataColumn Artikelnummer_C128 = new System.Data.DataColumn("Artikelnummer_C128", typeof(System.String));
            DataColumn Artikelnummer_Grafikpfad = new System.Data.DataColumn("Artikelnummer_Grafikpfad", typeof(System.String));
            DataColumn Artikelnummer2 = new System.Data.DataColumn("Artikelnummer2", typeof(System.String));
            DataColumn Artikelnummer2_C128 = new System.Data.DataColumn("Artikelnummer2_C128", typeof(System.String));
            DataColumn Artikelnummer2_4BC = new System.Data.DataColumn("Artikelnummer2_4BC", typeof(System.String));
            DataColumn Artikelnummer2_Grafikpfad = new System.Data.DataColumn("Artikelnummer2_Grafikpfad", typeof(System.String));
            DataColumn Barcode_C128 = new System.Data.DataColumn("Barcode_C128", typeof(System.String));
            DataColumn SerienNr_C128 = new DataColumn("SerienNr_C128", typeof(string));
            DataColumn ChargenNr_C128 = new DataColumn("ChargenNr_C128", typeof(string));
            DataColumn ZeichnungsNr_C128 = new DataColumn("ZeichnungsNr_C128", typeof(string));
            DataColumn Grafikpfad_CN_C128 = new System.Data.DataColumn("Grafikpfad_CN_C128", typeof(string));
            DataColumn Grafikpfad_SN_C128 = new System.Data.DataColumn("Grafikpfad_SN_C128", typeof(string));
            DataColumn Grafikpfad_ZN_C128 = new System.Data.DataColumn("Grafikpfad_ZN_C128", typeof(string));
            DataColumn Grafikpfad2_CN_C128 = new System.Data.DataColumn("Grafikpfad2_CN_C128", typeof(string));
            DataColumn Grafikpfad2_SN_C128 = new System.Data.DataColumn("Grafikpfad2_SN_C128", typeof(string));
            DataColumn Grafikpfad2_ZN_C128 = new System.Data.DataColumn("Grafikpfad2_ZN_C128", typeof(string));
            // The storage location column is named "Lager" here too, so the form finds it under
            // the same name for both entry points.
            DataColumn LagerPlatz = new DataColumn("Lager", typeof(string));
            DataColumn Kundenaufragsnummer = new System.Data.DataColumn("Kundenaufragsnummer", typeof(System.String));
            // In this table the _C128, _4BC and _Grafikpfad columns for the customer order number
            // are spelled Kundenaufragsnummer like the plain column, even though their variables
            // keep the t.
            DataColumn Kundenauftragsnummer_C128 = new System.Data.DataColumn("Kundenaufragsnummer_C128", typeof(System.String));
            DataColumn Kundenauftragsnummer_4BC = new System.Data.DataColumn("Kundenaufragsnummer_4BC", typeof(System.String));
            DataColumn Kundenauftragsnummer_Grafikpfad = new System.Data.DataColumn("Kundenaufragsnummer_Grafikpfad", typeof(System.String));
            DataColumn Kundenpositionsnummer = new System.Data.DataColumn("Kundenpositionsnummer", typeof(System.String));
            DataColumn Belegdatum = new System.Data.DataColumn("Belegdatum", typeof(System.String));
            DataColumn Herstellungsdatum = new System.Data.DataColumn("Herstellungsdatum", typeof(System.String));
            // The best-before date column exists only in this table and is filled from the entry's
            // MHD.
            DataColumn Mindesthaltbarkeitsdatum = new System.Data.DataColumn("Mindesthaltbarkeitsdatum", typeof(System.String));
            DataColumn Restmenge = new System.Data.DataColumn("Restmenge", typeof(System.String));
            DataColumn Restmenge_C128 = new System.Data.DataColumn("Restmenge_C128", typeof(System.String));
            DataColumn Restmenge_4BC = new System.Data.DataColumn("Restmenge_4BC", typeof(System.String));
            DataColumn Restmenge_Grafikpfad = new System.Data.DataColumn("Restmenge_Grafikpfad", typeof(System.String));
            DataColumn Einheit = new System.Data.DataColumn("Einheit", typeof(System.String));
            DataColumn KundenArtikelNummer = new DataColumn("Kundenartikelnummer", typeof(string));
            DataColumn KundenArtikelBezeichnung = new DataColumn("KundenArtikelBezeichnung", typeof(string));
            DataColumn ArtikelWarenNummer = new DataColumn("ArtikelWarenNummer", typeof(string));
            DataColumn KundenNummerBeleg = new DataColumn("KundenNummerBeleg", typeof(int));
            DataColumn KundenBezeichnungBeleg = new DataColumn("KundenBezeichnungBeleg", typeof(string));
            DataColumn BelegNummer = new DataColumn("BelegNummer", typeof(int));
            DataColumn GeschäftspartnerBezeichnung = new DataColumn("GeschäftspartnerBezeichnung", typeof(string));
            DataColumn GeschäftspartnerNummer = new DataColumn("GeschäftspartnerNummer", typeof(int));
            DataColumn IstEinkaufBeleg = new DataColumn("IstEinkaufBeleg", typeof(bool));
            DataColumn LieferTermin = new DataColumn("LieferTermin", typeof(string));
            // Bestellnummer exists only in this table and is copied straight from the entry.
            DataColumn Bestellnummer = new DataColumn("Bestellnummer", typeof(string));
            DataColumn Stammartikelnummer = new DataColumn("Stammartikelnummer", typeof(string));
            DataColumn Stammartikelbezeichnung = new DataColumn("Stammartikelbezeichnung", typeof(string));
            DataColumn Stammartikelbezeichnung2 = new DataColumn("Stammartikelbezeichnung2", typeof(string));
            DataColumn Objektbezeichnung = new DataColumn("Objektbezeichnung", typeof(string));
            DataColumn Gs1Code_Grafikpfad = new DataColumn("Gs1Code_Grafikpfad", typeof(string));
            DataColumn UDI = new DataColumn("UDI", typeof(string));
            DataColumn Projektnummer = new DataColumn("Projektnummer", typeof(string));
            DataColumn Projektbezeichnung = new DataColumn("Projektbezeichnung", typeof(string));

            // The Add order again sets the column order. This table places Version right after
            // Zeichnungsnr and adds the serial and drawing number Code128 columns before the
            // graphic paths.
            Etiketten.Columns.Add(PositionNummer);
            Etiketten.Columns.Add(Bezeichnung);
            Etiketten.Columns.Add(Bezeichnung_C128);
            Etiketten.Columns.Add(Bezeichnung_4BC);
            Etiketten.Columns.Add(Bezeichnung_Grafikpfad);
            Etiketten.Columns.Add(Bezeichnung2);
            Etiketten.Columns.Add(Bezeichnung2_C128);
            Etiketten.Columns.Add(Bezeichnung2_4BC);
            Etiketten.Columns.Add(Bezeichnung2_Grafikpfad);
            Etiketten.Columns.Add(Barcode);
            Etiketten.Columns.Add(Herstellernr);
            Etiketten.Columns.Add(Seriennr);
            Etiketten.Columns.Add(Chargennr);
            Etiketten.Columns.Add(Zeichnungsnr);
            Etiketten.Columns.Add(Version);
            Etiketten.Columns.Add(Version_C128);
            Etiketten.Columns.Add(Version_4BC);
            Etiketten.Columns.Add(Version_Grafikpfad);
            Etiketten.Columns.Add(Artikelnummer);
            Etiketten.Columns.Add(Artikelnummer_C128);
            Etiketten.Columns.Add(Artikelnummer_Grafikpfad);
            Etiketten.Columns.Add(Artikelnummer2);
            Etiketten.Columns.Add(Artikelnummer2_C128);
            Etiketten.Columns.Add(Artikelnummer2_4BC);
            Etiketten.Columns.Add(Artikelnummer2_Grafikpfad);
            Etiketten.Columns.Add(Barcode_C128);
            Etiketten.Columns.Add(SerienNr_C128);
            Etiketten.Columns.Add(ChargenNr_C128);
            Etiketten.Columns.Add(ZeichnungsNr_C128);
            Etiketten.Columns.Add(Grafikpfad_CN_C128);
            Etiketten.Columns.Add(Grafikpfad_SN_C128);
            Etiketten.Columns.Add(Grafikpfad_ZN_C128);
            Etiketten.Columns.Add(Grafikpfad2_CN_C128);
            Etiketten.Columns.Add(Grafikpfad2_SN_C128);
            Etiketten.Columns.Add(Grafikpfad2_ZN_C128);
            Etiketten.Columns.Add(LagerPlatz);
            Etiketten.Columns.Add(Kundenaufragsnummer);
            Etiketten.Columns.Add(Kundenauftragsnummer_C128);
            Etiketten.Columns.Add(Kundenauftragsnummer_4BC);
            Etiketten.Columns.Add(Kundenauftragsnummer_Grafikpfad);
            Etiketten.Columns.Add(Kundenpositionsnummer);
            Etiketten.Columns.Add(Belegdatum);
            Etiketten.Columns.Add(Herstellungsdatum);
            Etiketten.Columns.Add(Restmenge);
            Etiketten.Columns.Add(Restmenge_C128);
            Etiketten.Columns.Add(Restmenge_4BC);
            Etiketten.Columns.Add(Restmenge_Grafikpfad);
            Etiketten.Columns.Add(Einheit);
            Etiketten.Columns.Add(KundenArtikelNummer);
            Etiketten.Columns.Add(KundenArtikelBezeichnung);
            Etiketten.Columns.Add(ArtikelWarenNummer);
            Etiketten.Columns.Add(KundenNummerBeleg);
            Etiketten.Columns.Add(KundenBezeichnungBeleg);
            Etiketten.Columns.Add(BelegNummer);
            Etiketten.Columns.Add(GeschäftspartnerBezeichnung);
            Etiketten.Columns.Add(GeschäftspartnerNummer);
            Etiketten.Columns.Add(IstEinkaufBeleg);
            Etiketten.Columns.Add(LieferTermin);
            Etiketten.Columns.Add(Mindesthaltbarkeitsdatum);
            Etiketten.Columns.Add(Stammartikelnummer);
            Etiketten.Columns.Add(Stammartikelbezeichnung);
            Etiketten.Columns.Add(Stammartikelbezeichnung2);
            Etiketten.Columns.Add(Bestellnummer);
            Etiketten.Columns.Add(Objektbezeichnung);
            Etiketten.Columns.Add(Gs1Code_Grafikpfad);
            Etiketten.Columns.Add(UDI);
            Etiketten.Columns.Add(Projektnummer);
            Etiketten.Columns.Add(Projektbezeichnung);

            // This uses the same rule as the single-article builder: 203 dpi selects Grösse_100_70
            // and any other value selects Grösse_50_35, for every graphic in every row.
            LabelSize sizebarcode = ZephirEinrichtung.GetEinrichtung().EtikettenDruckerDPI == 203 ? LabelSize.Grösse_100_70 : LabelSize.Grösse_50_35;

            // This holds the path of the most recent batch or drawing number graphic and is
            // reassigned before each use.
            string code;
            Variante Artikel;
            // The variable is declared outside the loops, but each label gets a fresh row from
            // NewRow.
            DataRow Etikett1 = null;
            Basisartikel BasisArtikel;
            // Barcodes merken
            Dictionary<string, string> DMBarcodeFiles = new Dictionary<string, string>();

            // Entries are processed in array order and their rows are appended in that order, so
            // the label sequence follows the array.
            foreach (EtikettenDruckDaten etikettenDruckDaten in Daten)
            {
                if (etikettenDruckDaten != null)
                {
                    // The article is never null here, because EtikettendruckMitSn returns null
                    // before calling this builder if any non-null entry has no article.
                    Artikel = etikettenDruckDaten.Artikel;
                    // This is read once per entry. Both branches take stock keeping and the
                    // fallback drawing number and version from it.
                    BasisArtikel = Artikel.BasisArtikel;

                    // An entry with a batch or drawing number takes this branch, and its drawing
                    // number and version come from the entry itself. An entry with neither falls
                    // back to the base article values in the second branch.
                    if (!string.IsNullOrEmpty(etikettenDruckDaten.Chargennr) || !string.IsNullOrEmpty(etikettenDruckDaten.Zeichnungsnr))
                    {
                        // EtikettenProCharge is the number of identical rows for this entry. Zero
                        // or a negative value produces no label for it.
                        for (int i = 1; i <= etikettenDruckDaten.EtikettenProCharge; i++)
                        {
                            // Cells that no later step assigns stay DBNull. In this branch that
                            // happens, for example, to Artikelnummer_Grafikpfad when the article
                            // number is empty, and to UDI and Gs1Code_Grafikpfad when the barcode
                            // is empty.
                            Etikett1 = Etiketten.NewRow();

                            // Empty barcodes and article numbers count as missing here, so no
                            // Code128 text or graphic is produced for them.
                            if (string.IsNullOrEmpty(Artikel.Barcode))
                            {
                                Etikett1[Barcode] = "";
                                Etikett1[Barcode_C128] = "";
                            }
                            else
                            {
                                Etikett1[Barcode] = Artikel.Barcode;
                                // An empty barcode also means the row gets no UDI and no
                                // DataMatrix file, which is checked again further down.
                                Etikett1[Barcode_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Barcode));
                            }

                            if (string.IsNullOrEmpty(Artikel.Artikelnummer))
                            {
                                Etikett1[Artikelnummer] = "";
                                Etikett1[Artikelnummer_C128] = "";
                            }
                            else
                            {
                                Etikett1[Artikelnummer] = Artikel.Artikelnummer;
                                Etikett1[Artikelnummer_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Artikelnummer));
                                // Both branches pass 100 as the second argument for the article
                                // number graphic, while the single-article builder passes false.
                                Etikett1[Artikelnummer_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Artikel.Artikelnummer, 100, sizebarcode);
                                // The graphic path is registered at once, so the file is cleaned
                                // up even though the collection loop below skips the current row.
                                PictureFiles.Add(Etikett1[Artikelnummer_Grafikpfad].ToString());
                            }

                            // A non-empty Artikelnummer2 on the entry overrides the variant's own
                            // value.
                            string artikelnummer2 = string.IsNullOrEmpty(etikettenDruckDaten.Artikelnummer2) ? Artikel.Artikelnummer2 : etikettenDruckDaten.Artikelnummer2;

                            // For example, an entry value "B-2" is used even when the variant has
                            // "A-1", and an empty entry value falls back to "A-1". If both are
                            // empty, all four columns are emptied.
                            if (string.IsNullOrEmpty(artikelnummer2))
                            {
                                Etikett1[Artikelnummer2] = "";
                                Etikett1[Artikelnummer2_C128] = "";
                                Etikett1[Artikelnummer2_4BC] = "";
                                Etikett1[Artikelnummer2_Grafikpfad] = "";
                            }
                            else
                            {
                                Etikett1[Artikelnummer2] = artikelnummer2;
                                Etikett1[Artikelnummer2_C128] = Misc.Encode4RTF(Code128.Encode(artikelnummer2));
                                Etikett1[Artikelnummer2_4BC] = artikelnummer2 ?? "";
                                // The Artikelnummer2 graphic is not added to PictureFiles here. It
                                // is registered only when a later pass of the scan loop below
                                // reads this row.
                                Etikett1[Artikelnummer2_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(artikelnummer2, 100, sizebarcode);
                            }

                            // No serial number graphic is ever generated. Both serial number
                            // graphic columns stay empty or are cleared further down.
                            if (string.IsNullOrEmpty(etikettenDruckDaten.Seriennr))
                            {
                                Etikett1[Seriennr] = "";
                                Etikett1[SerienNr_C128] = "";
                                Etikett1[Grafikpfad2_SN_C128] = "";
                                Etikett1[Grafikpfad_SN_C128] = "";
                            }
                            else
                            {
                                Etikett1[Seriennr] = etikettenDruckDaten.Seriennr;
                                // A serial number gets plain text and Code128 text only. Without a
                                // batch number, the serial graphic columns of the row stay DBNull.
                                Etikett1[SerienNr_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Seriennr));
                            }

                            if (string.IsNullOrEmpty(etikettenDruckDaten.Chargennr))
                            {
                                Etikett1[Chargennr] = "";
                                Etikett1[ChargenNr_C128] = "";
                                // This branch is entered only with a drawing number whenever the
                                // batch number is empty. The drawing number step below then
                                // decides Grafikpfad_ZN_C128 on its own.
                                Etikett1[Grafikpfad_CN_C128] = "";
                                Etikett1[Grafikpfad2_CN_C128] = "";
                            }
                            else
                            {
                                Etikett1[Chargennr] = etikettenDruckDaten.Chargennr;
                                Etikett1[ChargenNr_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Chargennr));
                                // With a batch number present, all batch, serial and drawing
                                // graphic paths are reset before any are regenerated. A graphic
                                // from a later step can then only come from this row's own data.
                                Etikett1[Grafikpfad_SN_C128] = "";
                                Etikett1[Grafikpfad_CN_C128] = "";
                                Etikett1[Grafikpfad2_CN_C128] = "";
                                Etikett1[Grafikpfad_SN_C128] = "";
                                Etikett1[Grafikpfad2_SN_C128] = "";
                                Etikett1[Grafikpfad_ZN_C128] = "";
                                Etikett1[Grafikpfad2_ZN_C128] = "";

                                if (!NewBarcodeGfxMode)
                                {
                                    // Only the batch number graphic is generated and registered
                                    // here, with the same empty-path check as the single-article
                                    // builder.
                                    code = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Chargennr, false, sizebarcode);
                                    Etikett1[Grafikpfad_CN_C128] = code;
                                    if (code != "" && PictureFiles != null)
                                    {
                                        PictureFiles.Add(code);
                                    }
                                }
                            }

                            // Without a drawing number on the entry, drawing number and version
                            // come from the base article, and ZeichnungsNr_C128 stays empty.
                            if (string.IsNullOrEmpty(etikettenDruckDaten.Zeichnungsnr))
                            {
                                // In this case the entry has a batch number, so the batch step has
                                // already cleared both drawing number graphic columns and they
                                // stay empty.
                                Etikett1[Zeichnungsnr] = BasisArtikel.Zeichnungsnummer ?? "";
                                Etikett1[Version] = BasisArtikel.Version ?? "";
                                Etikett1[Version_C128] = Misc.Encode4RTF(Code128.Encode(BasisArtikel.Version));
                                Etikett1[Version_4BC] = BasisArtikel.Version ?? "";
                                Etikett1[Version_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(BasisArtikel.Version, false, sizebarcode);
                                Etikett1[ZeichnungsNr_C128] = "";
                            }
                            else
                            {
                                // The entry's drawing number and version fully replace the base
                                // article values. A null version still falls back to empty text
                                // for the plain and 4BC columns.
                                Etikett1[Zeichnungsnr] = etikettenDruckDaten.Zeichnungsnr;
                                Etikett1[ZeichnungsNr_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Zeichnungsnr));
                                Etikett1[Version] = etikettenDruckDaten.Version ?? "";
                                Etikett1[Version_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Version));
                                Etikett1[Version_4BC] = etikettenDruckDaten.Version ?? "";
                                Etikett1[Version_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Version, false, sizebarcode);

                                // Same rule as for batch numbers: the drawing number graphic
                                // exists only when the form does not use barcode datasets only.
                                if (!NewBarcodeGfxMode)
                                {
                                    code = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Zeichnungsnr, false, sizebarcode);
                                    Etikett1[Grafikpfad_ZN_C128] = code;
                                    // Only the first drawing number graphic column gets a path.
                                    // The second is cleared.
                                    Etikett1[Grafikpfad2_ZN_C128] = "";

                                    if (code != "" && PictureFiles != null)
                                    {
                                        PictureFiles.Add(code);
                                    }
                                }
                            }
                            // In this branch Bezeichnung1 is taken from the entry without falling
                            // back to the article. Bezeichnung2 falls back to the article
                            // description when empty.
                            Etikett1[Bezeichnung] = etikettenDruckDaten.Bezeichnung1;
                            // Only the Code128 text replaces a null Bezeichnung1 with an empty
                            // string. The plain, 4BC and graphic columns take the entry value as
                            // it is.
                            Etikett1[Bezeichnung_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Bezeichnung1 ?? ""));
                            Etikett1[Bezeichnung_4BC] = etikettenDruckDaten.Bezeichnung1;
                            Etikett1[Bezeichnung_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Bezeichnung1, 100, sizebarcode);

                            // Bezeichnung2 falls back to the article description when it is null
                            // or empty. Unlike the other branch, there is no final fallback to
                            // empty text, so beschreibung can be null here.
                            string beschreibung = string.IsNullOrEmpty(etikettenDruckDaten.Bezeichnung2) ? Artikel.Beschreibung : etikettenDruckDaten.Bezeichnung2;

                            Etikett1[Bezeichnung2] = beschreibung;
                            Etikett1[Bezeichnung2_C128] = Misc.Encode4RTF(Code128.Encode(beschreibung));
                            Etikett1[Bezeichnung2_4BC] = beschreibung ?? "";
                            Etikett1[Bezeichnung2_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(beschreibung, 100, sizebarcode);
                            Etikett1[Herstellernr] = Artikel.Herstellernummer ?? "";

                            // The location is resolved from the variant, not from the entry, and
                            // only for articles with stock keeping.
                            LagerPlatz Lager = Artikel.BasisArtikel.Bestandführung ? Artikel.TempDefaultLager : null;

                            Etikett1[LagerPlatz] = Lager == null ? "" : Lager.FullName;

                            // Position, customer order number and customer position come from the
                            // entry with no fallback. The position also ends the GS1 string built
                            // below.
                            Etikett1[PositionNummer] = etikettenDruckDaten.PositionNummer;
                            Etikett1[Kundenaufragsnummer] = etikettenDruckDaten.Kundenaufragsnummer;
                            Etikett1[Kundenauftragsnummer_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Kundenaufragsnummer));
                            Etikett1[Kundenauftragsnummer_4BC] = etikettenDruckDaten.Kundenaufragsnummer ?? "";
                            // In this branch the order number graphic gets false as its second
                            // argument. The other branch passes 100.
                            Etikett1[Kundenauftragsnummer_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Kundenaufragsnummer, false, sizebarcode);
                            Etikett1[Kundenpositionsnummer] = etikettenDruckDaten.KundenPositionsNummer;

                            // Missing dates get the same "1.1.1" fallback as the single-article
                            // labels.
                            Etikett1[Belegdatum] = etikettenDruckDaten.Belegdatum ?? "1.1.1";
                            Etikett1[Herstellungsdatum] = etikettenDruckDaten.Herstellungsdatum ?? "1.1.1";
                            Etikett1[Mindesthaltbarkeitsdatum] = etikettenDruckDaten.MHD ?? "1.1.1";
                            // "n2" uses the current culture, and the same text goes into the
                            // barcodes. For example, 1234.5 becomes "1,234.50" under en-US and
                            // "1.234,50" under de-DE, so the scanned value includes group and
                            // decimal separators.
                            Etikett1[Restmenge] = etikettenDruckDaten.Menge.ToString("n2");
                            Etikett1[Restmenge_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Menge.ToString("n2")));
                            Etikett1[Restmenge_4BC] = etikettenDruckDaten.Menge.ToString("n2");
                            Etikett1[Restmenge_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Menge.ToString("n2"), false, sizebarcode);
                            // The unit comes only from the entry. Unlike Etikettendruck, there is
                            // no fallback to the article's sales unit.
                            Etikett1[Einheit] = etikettenDruckDaten.Einheit;
                            Etikett1[KundenArtikelNummer] = etikettenDruckDaten.Kundenartikelnummer ?? "";
                            Etikett1[KundenArtikelBezeichnung] = etikettenDruckDaten.Kundenartikelbezeichnung ?? "";
                            Etikett1[KundenBezeichnungBeleg] = etikettenDruckDaten.Kundenbezeichnungbeleg ?? "";
                            // Number fields are copied into the int columns exactly as the entry
                            // holds them.
                            Etikett1[KundenNummerBeleg] = etikettenDruckDaten.KundenNummerbeleg;
                            Etikett1[ArtikelWarenNummer] = etikettenDruckDaten.ArtikelWarenNummer ?? "";
                            Etikett1[BelegNummer] = etikettenDruckDaten.BelegNummer;
                            Etikett1[GeschäftspartnerBezeichnung] = etikettenDruckDaten.GeschäftspartnerBezeichnung ?? "";
                            Etikett1[GeschäftspartnerNummer] = etikettenDruckDaten.GeschäftspartnerNummer;
                            Etikett1[IstEinkaufBeleg] = etikettenDruckDaten.IstEinkaufBeleg;
                            Etikett1[LieferTermin] = etikettenDruckDaten.LieferTermin ?? "1.1.1";
                            // The base article, order, object and project texts are copied without
                            // a null fallback, unlike most of the customer fields above.
                            Etikett1[Stammartikelnummer] = etikettenDruckDaten.Stammartikelnummer;
                            Etikett1[Stammartikelbezeichnung] = etikettenDruckDaten.Stammartikelbezeichnung;
                            Etikett1[Stammartikelbezeichnung2] = etikettenDruckDaten.Stammartikelbezeichnung2;
                            Etikett1[Bestellnummer] = etikettenDruckDaten.Bestellnummer;
                            Etikett1[Objektbezeichnung] = etikettenDruckDaten.Objektbezeichnung;
                            Etikett1[Projektnummer] = etikettenDruckDaten.Projektnummer;
                            Etikett1[Projektbezeichnung] = etikettenDruckDaten.Projektbezeichnung;

                            if (!string.IsNullOrEmpty(Artikel.Barcode))
                            {
                                // Builds the GS1 element string behind the DataMatrix as "(01)" +
                                // article barcode + "(10)" + document/position. For example,
                                // barcode 4012345000009, order A100 and position 2 give
                                // "(01)4012345000009(10)A100/2".
                                string sscc = "(01)" + Artikel.Barcode + "(10)";

                                // Purchase documents use the document number as the first part,
                                // all others use the customer order number. Two entries with the
                                // same barcode, number and position therefore produce the same
                                // string and share one image.
                                if (etikettenDruckDaten.IstEinkaufBeleg)
                                {
                                    sscc += string.Format("{0}/{1}", etikettenDruckDaten.BelegNummer, etikettenDruckDaten.PositionNummer);
                                }
                                else
                                {
                                    sscc += string.Format("{0}/{1}", etikettenDruckDaten.Kundenaufragsnummer, etikettenDruckDaten.PositionNummer);
                                }
                                // The UDI column holds the element string itself, parentheses
                                // included. It is the same text the DataMatrix file is generated
                                // from.
                                Etikett1[UDI] = sscc;

                                // Schon generiert?
                                if (!DMBarcodeFiles.ContainsKey(sscc))
                                {
                                    // The file is generated only for the first row that produces
                                    // this string. With EtikettenProCharge 3, all three identical
                                    // rows share one file.
                                    string DMCodeFile = QRKodierung.GS1DataMatrixCodeGenerierung(sscc, 300, 300);
                                    Etikett1[Gs1Code_Grafikpfad] = DMCodeFile;
                                    DMBarcodeFiles.Add(sscc, DMCodeFile);
                                    // The path is registered once, when the file is generated.
                                    // Rows that reuse the cached path do not add it again.
                                    PictureFiles.Add(Etikett1[Gs1Code_Grafikpfad].ToString());
                                }
                                else
                                {
                                    Etikett1[Gs1Code_Grafikpfad] = DMBarcodeFiles[sscc];
                                }
                            }


                            // Scans only the rows already in the table. The row being built here
                            // is added below, so its paths are picked up in the next pass or
                            // through the explicit PictureFiles.Add calls.
                            foreach (DataRow row in Etiketten.Rows)
                            {
                                // The same substring match on "Grafikpfad" as in the
                                // single-article builder decides which cells are treated as image
                                // files.
                                foreach (DataColumn col in Etiketten.Columns.Cast<DataColumn>().Where(c => c.ColumnName.Contains("Grafikpfad")))
                                {
                                    // DBNull cells become an empty string through ToString and are
                                    // skipped, and so are paths that are already listed.
                                    string file = row[col]?.ToString();
                                    if (!string.IsNullOrEmpty(file) && !PictureFiles.Contains(file))
                                    {
                                        PictureFiles.Add(file);

                                    }
                                }
                            }

                            Etiketten.Rows.Add(Etikett1);
                        }
                    }
                    else
                    {
                        // Entries with neither batch nor drawing number get no batch, serial or
                        // drawing number graphic. All those graphic columns are cleared
                        // explicitly.
                        for (int i = 1; i <= etikettenDruckDaten.EtikettenProCharge; i++)
                        {

                            // This branch has no scan over the table. Its image paths reach
                            // PictureFiles only through the explicit Add calls below, or through a
                            // scan run by a later entry that takes the batch/drawing branch.
                            Etikett1 = Etiketten.NewRow();
                            if (string.IsNullOrEmpty(Artikel.Barcode))
                            {
                                Etikett1[Barcode] = "";
                                Etikett1[Barcode_C128] = "";
                            }
                            else
                            {
                                Etikett1[Barcode] = Artikel.Barcode;
                                Etikett1[Barcode_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Barcode));
                            }

                            if (string.IsNullOrEmpty(Artikel.Artikelnummer))
                            {
                                Etikett1[Artikelnummer] = "";
                                Etikett1[Artikelnummer_C128] = "";
                            }
                            else
                            {
                                Etikett1[Artikelnummer] = Artikel.Artikelnummer;
                                Etikett1[Artikelnummer_C128] = Misc.Encode4RTF(Code128.Encode(Artikel.Artikelnummer));
                                Etikett1[Artikelnummer_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Artikel.Artikelnummer, 100, sizebarcode);
                                // The path is registered right away, as in the other branch.
                                PictureFiles.Add(Etikett1[Artikelnummer_Grafikpfad].ToString());
                            }

                            string artikelnummer2 = string.IsNullOrEmpty(etikettenDruckDaten.Artikelnummer2) ? Artikel.Artikelnummer2 : etikettenDruckDaten.Artikelnummer2;

                            if (string.IsNullOrEmpty(artikelnummer2))
                            {
                                Etikett1[Artikelnummer2] = "";
                                Etikett1[Artikelnummer2_C128] = "";
                                Etikett1[Artikelnummer2_4BC] = "";
                                Etikett1[Artikelnummer2_Grafikpfad] = "";
                            }
                            else
                            {
                                Etikett1[Artikelnummer2] = artikelnummer2;
                                Etikett1[Artikelnummer2_C128] = Misc.Encode4RTF(Code128.Encode(artikelnummer2));
                                Etikett1[Artikelnummer2_4BC] = artikelnummer2 ?? "";
                                // Unlike the article number graphic, this path is not added to
                                // PictureFiles here.
                                Etikett1[Artikelnummer2_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(artikelnummer2, 100, sizebarcode);
                            }

                            if (string.IsNullOrEmpty(etikettenDruckDaten.Seriennr))
                            {
                                Etikett1[Seriennr] = "";
                                Etikett1[SerienNr_C128] = "";
                            }
                            else
                            {
                                Etikett1[Seriennr] = etikettenDruckDaten.Seriennr;
                                Etikett1[SerienNr_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Seriennr));
                            }

                            if (string.IsNullOrEmpty(etikettenDruckDaten.Chargennr))
                            {
                                Etikett1[Chargennr] = "";
                                Etikett1[ChargenNr_C128] = "";
                            }
                            else
                            {
                                Etikett1[Chargennr] = etikettenDruckDaten.Chargennr;
                                // In this branch batch and serial numbers stay text only. Their
                                // graphic columns are emptied just below.
                                Etikett1[ChargenNr_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Chargennr));
                            }

                            Etikett1[Grafikpfad_CN_C128] = "";
                            Etikett1[Grafikpfad2_CN_C128] = "";
                            Etikett1[Grafikpfad_SN_C128] = "";
                            Etikett1[Grafikpfad2_SN_C128] = "";

                            // Drawing number and version come from the base article. Code128 text
                            // and the version graphic are built only for non-empty values.
                            if (!string.IsNullOrEmpty(BasisArtikel.Zeichnungsnummer))
                            {
                                Etikett1[Zeichnungsnr] = BasisArtikel.Zeichnungsnummer;
                                Etikett1[ZeichnungsNr_C128] = Misc.Encode4RTF(Code128.Encode(BasisArtikel.Zeichnungsnummer));
                            }
                            else
                            {
                                Etikett1[Zeichnungsnr] = BasisArtikel.Zeichnungsnummer ?? "";
                                Etikett1[ZeichnungsNr_C128] = "";
                            }

                            // The version columns are filled only for a non-empty version, and
                            // otherwise all of them are emptied. The other branch encodes the base
                            // article version even when it is empty.
                            if (!string.IsNullOrEmpty(BasisArtikel.Version))
                            {
                                Etikett1[Version] = BasisArtikel.Version ?? "";
                                Etikett1[Version_C128] = Misc.Encode4RTF(Code128.Encode(BasisArtikel.Version));
                                Etikett1[Version_4BC] = BasisArtikel.Version ?? "";
                                // Here the version graphic gets 100 as its second argument, where
                                // the batch/drawing branch passes false.
                                Etikett1[Version_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(BasisArtikel.Version, 100, sizebarcode);
                            }
                            else
                            {
                                Etikett1[Version] = BasisArtikel.Version ?? "";
                                Etikett1[Version_C128] = "";
                                Etikett1[Version_4BC] = "";
                                Etikett1[Version_Grafikpfad] = "";
                            }

                            if (!string.IsNullOrEmpty(etikettenDruckDaten.Zeichnungsnr))
                            {
                                Etikett1[Zeichnungsnr] = etikettenDruckDaten.Zeichnungsnr;
                                Etikett1[ZeichnungsNr_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Zeichnungsnr));
                                Etikett1[Version] = etikettenDruckDaten.Version ?? "";
                                Etikett1[Version_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Version));
                                Etikett1[Version_4BC] = etikettenDruckDaten.Version ?? "";
                                Etikett1[Version_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Version, 100, sizebarcode);
                            }
                            // Both drawing number graphic columns stay empty in this branch,
                            // whatever the value of NewBarcodeGfxMode.
                            Etikett1[Grafikpfad2_ZN_C128] = "";
                            Etikett1[Grafikpfad_ZN_C128] = "";


                            // Bezeichnung falls back to the article name when the entry has none.
                            // The 4BC and graphic columns always use the article name.
                            string bezeichnung1 = string.IsNullOrEmpty(etikettenDruckDaten.Bezeichnung1) ? Artikel.Bezeichnung ?? "" : etikettenDruckDaten.Bezeichnung1;
                            Etikett1[Bezeichnung] = bezeichnung1;
                            Etikett1[Bezeichnung_C128] = Misc.Encode4RTF(Code128.Encode(bezeichnung1));
                            Etikett1[Bezeichnung_4BC] = Artikel.Bezeichnung;
                            Etikett1[Bezeichnung_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Artikel.Bezeichnung, 100, sizebarcode);
                            // Bezeichnung2 falls back to the article description and then to empty
                            // text, so it is never null here.
                            string beschreibung = string.IsNullOrEmpty(etikettenDruckDaten.Bezeichnung2) ? Artikel.Beschreibung ?? "" : etikettenDruckDaten.Bezeichnung2;
                            Etikett1[Bezeichnung2] = beschreibung;
                            Etikett1[Bezeichnung2_C128] = Misc.Encode4RTF(Code128.Encode(beschreibung));
                            Etikett1[Bezeichnung2_4BC] = beschreibung ?? "";
                            Etikett1[Bezeichnung2_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(beschreibung, 100, sizebarcode);
                            Etikett1[Herstellernr] = Artikel.Herstellernummer ?? "";

                            LagerPlatz Lager = Artikel.BasisArtikel.Bestandführung ? Artikel.TempDefaultLager : null;

                            Etikett1[LagerPlatz] = Lager == null ? "" : Lager.FullName;

                            Etikett1[PositionNummer] = etikettenDruckDaten.PositionNummer;
                            Etikett1[Kundenaufragsnummer] = etikettenDruckDaten.Kundenaufragsnummer;
                            Etikett1[Kundenauftragsnummer_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Kundenaufragsnummer));
                            Etikett1[Kundenauftragsnummer_4BC] = etikettenDruckDaten.Kundenaufragsnummer ?? "";
                            Etikett1[Kundenauftragsnummer_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Kundenaufragsnummer, 100, sizebarcode);

                            Etikett1[Kundenpositionsnummer] = etikettenDruckDaten.KundenPositionsNummer;

                            Etikett1[Belegdatum] = etikettenDruckDaten.Belegdatum ?? "1.1.1";
                            Etikett1[Herstellungsdatum] = etikettenDruckDaten.Herstellungsdatum ?? "1.1.1";
                            Etikett1[Mindesthaltbarkeitsdatum] = etikettenDruckDaten.MHD ?? "1.1.1";
                            // All quantity columns and the graphic use the same "n2"
                            // current-culture text as the other branch.
                            Etikett1[Restmenge] = etikettenDruckDaten.Menge.ToString("n2");
                            Etikett1[Restmenge_C128] = Misc.Encode4RTF(Code128.Encode(etikettenDruckDaten.Menge.ToString("n2")));
                            Etikett1[Restmenge_4BC] = etikettenDruckDaten.Menge.ToString("n2");
                            // The quantity graphic is requested with 100 here and with false in
                            // the batch/drawing branch.
                            Etikett1[Restmenge_Grafikpfad] = LagerBarcode.GeneriereBarcodeUndGrafik_Code128(etikettenDruckDaten.Menge.ToString("n2"), 100, sizebarcode);
                            Etikett1[Einheit] = etikettenDruckDaten.Einheit;
                            Etikett1[KundenArtikelNummer] = etikettenDruckDaten.Kundenartikelnummer ?? "";
                            Etikett1[KundenArtikelBezeichnung] = etikettenDruckDaten.Kundenartikelbezeichnung ?? "";
                            Etikett1[KundenBezeichnungBeleg] = etikettenDruckDaten.Kundenbezeichnungbeleg ?? "";
                            Etikett1[KundenNummerBeleg] = etikettenDruckDaten.KundenNummerbeleg;
                            // ArtikelWarenNummer is copied without the empty-text fallback that
                            // the batch/drawing branch applies.
                            Etikett1[ArtikelWarenNummer] = etikettenDruckDaten.ArtikelWarenNummer;
                            Etikett1[BelegNummer] = etikettenDruckDaten.BelegNummer;
                            Etikett1[GeschäftspartnerBezeichnung] = etikettenDruckDaten.GeschäftspartnerBezeichnung ?? "";
                            Etikett1[GeschäftspartnerNummer] = etikettenDruckDaten.GeschäftspartnerNummer;
                            Etikett1[IstEinkaufBeleg] = etikettenDruckDaten.IstEinkaufBeleg;
                            Etikett1[LieferTermin] = etikettenDruckDaten.LieferTermin ?? "1.1.1";
                            Etikett1[Stammartikelnummer] = etikettenDruckDaten.Stammartikelnummer;
                            Etikett1[Stammartikelbezeichnung] = etikettenDruckDaten.Stammartikelbezeichnung;
                            Etikett1[Stammartikelbezeichnung2] = etikettenDruckDaten.Stammartikelbezeichnung2;
                            Etikett1[Bestellnummer] = etikettenDruckDaten.Bestellnummer;
                            Etikett1[Objektbezeichnung] = etikettenDruckDaten.Objektbezeichnung;
                            Etikett1[Projektnummer] = etikettenDruckDaten.Projektnummer;
                            Etikett1[Projektbezeichnung] = etikettenDruckDaten.Projektbezeichnung;

                            // Same GS1 string rule as in the batch/drawing branch. Only articles
                            // with a barcode get a UDI and DataMatrix image.
                            if (!string.IsNullOrEmpty(Artikel.Barcode))
                            {
                                string sscc = "(01)" + Artikel.Barcode + "(10)";

                                if (etikettenDruckDaten.IstEinkaufBeleg)
                                {
                                    sscc += string.Format("{0}/{1}", etikettenDruckDaten.BelegNummer, etikettenDruckDaten.PositionNummer);
                                }
                                else
                                {
                                    sscc += string.Format("{0}/{1}", etikettenDruckDaten.Kundenaufragsnummer, etikettenDruckDaten.PositionNummer);
                                }
                                // As in the other branch, the element string itself is stored as
                                // the UDI.
                                Etikett1[UDI] = sscc;

                                // Schon generiert?
                                if (!DMBarcodeFiles.ContainsKey(sscc))
                                {
                                    // The cache is shared by both branches. When an entry here
                                    // builds the same string as an earlier entry handled there, it
                                    // reuses that entry's file.
                                    string DMCodeFile = QRKodierung.GS1DataMatrixCodeGenerierung(sscc, 300, 300);
                                    Etikett1[Gs1Code_Grafikpfad] = DMCodeFile;
                                    DMBarcodeFiles.Add(sscc, DMCodeFile);
                                    PictureFiles.Add(Etikett1[Gs1Code_Grafikpfad].ToString());
                                }
                                else
                                {
                                    Etikett1[Gs1Code_Grafikpfad] = DMBarcodeFiles[sscc];
                                }
                            }

                            // The row is appended after all its fields are set, and no image scan
                            // follows for it.
                            Etiketten.Rows.Add(Etikett1);
                        }
                    }
                }
            }
            // Only the local lookup is emptied. The paths stay in the rows and in PictureFiles,
            // for Drucken to delete or pass to the preview.
            DMBarcodeFiles.Clear();
            // The table can have zero rows when every entry is null or asks for zero labels. It is
            // still passed on to the report.
            return Etiketten;
        }
    }
}
