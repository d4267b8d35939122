/*
 * Prints the rows of a list view through a Crystal Reports preview. ListViewDrucken copies the
 * wide-enough columns of each row, in on-screen order, into a string DataTable, pads it to
 * fourteen columns, builds a title and hands everything to a PreviewForm. When the form raises its
 * report-created event, the handler lays out the report. It uses ModifyReportAx for a COM
 * (CRAXDRT) report and ModifyReportNET for the .NET ReportDocument. Either way, the heading and
 * detail fields are placed to match the list view's column order, widths and alignment. The static
 * listView field carries the list view from the print call to the event handler and MakeTitle.
 */
using CrystalDecisions.CrystalReports.Engine;
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls.ListViewControl;

using Area = CrystalDecisions.CrystalReports.Engine.Area;
using DatabaseLibrary;
using System.Diagnostics;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.TreeListView;

namespace FormularModul
{
    public class ListViewDruck
    {
        /// <summary>
        /// The list view being printed. ListViewDrucken sets it, and MakeTitle and both Modify
        /// methods read it later, so each print call replaces the one before.
        /// </summary>
        public static BaseListView listView;
        private static PreviewForm preview;

        /// <summary>
        /// Evaluates to 16 (1440 / 90 is exact integer division); a column width in pixels is
        /// multiplied by it to get report units, e.g. 100 px becomes 1600.
        /// </summary>
        private const float twipsToPixel = 1440 / 90;
        /// <summary>
        /// Columns narrower than this many pixels count as hidden. They are left out of the data
        /// rows and the report layout alike.
        /// </summary>
        private const int minColumnWidth = 15;

        /// <summary>
        /// Linear search by name; returns null when no area matches, which makes ModifyReportAx
        /// stop without changing the report.
        /// </summary>
        private static CRAXDRT.IArea Area(CRAXDRT.IReport RPT, string AreaName)
        {
            foreach (CRAXDRT.IArea area in RPT.Areas)
            {
                if (area.Name == AreaName) return area;
            }
            return null;
        }

        private static CRAXDRT.IFormulaFieldDefinition FormulaFieldDefinition(CRAXDRT.IReport RPT, string FieldName)
        {
            var fName = "{@" + FieldName + "}";
            foreach (CRAXDRT.IFormulaFieldDefinition field in RPT.FormulaFields)
            {
                if (field.Name == fName) return field;
            }
            return null;
        }

        /// <summary>
        /// Builds one string row per item, with column1..columnN filled left to right from the
        /// visible columns in display order, then opens the preview as an MDI child of the list
        /// view's form.
        /// </summary>
        public static void ListViewDrucken(BaseListView LV)
        {
            listView = LV;

            DataSet DS = new DataSet("Listviewdruck");
            DataTable dt = new DataTable("Listviewdruck");
            DS.Tables.Add(dt);

            //F2 Überschriften-Felder setzen
            for (int lauf = 1; lauf <= listView.Columns.Count; lauf++) dt.Columns.Add("column" + lauf.ToString(), typeof(string));

            //Datensätze setzen 

            bool allowAbstractListViewItem = LV.Items is ListViewItemCollection2;
            // For a ListViewItemCollection2 the loop reads items through that type's own indexer
            // rather than the base indexer.
            ListViewItemsBase listViewItems = LV.Items;

            // If the collection is a ListViewItemCollection2, an exception while copying rows ends
            // the loop, but the rows added so far are kept and printed; for other collections the
            // exception propagates.
            try
            {
                for (int i = 0; i < listViewItems.Count; i++)
                {
                    ListViewItem listViewItem;
                    if (allowAbstractListViewItem)
                    {
                        listViewItem = (listViewItems as ListViewItemCollection2)[i];
                    }
                    else
                    {
                        listViewItem = listViewItems[i];
                    }

                    if (listViewItem != null)
                    {
                        // The editable list view's NeuItem row is not printed.
                        if (LV is BaseEditableListView && listViewItem == ((BaseEditableListView)LV).NeuItem)
                            continue;

                        // Items with fewer subitems than table columns are skipped entirely, so
                        // SubItems[colOrder] below stays in range.
                        if (dt.Columns.Count <= listViewItem.SubItems.Count)
                        {
                            DataRow DR = dt.NewRow();
                            int lauf1 = 0;
                            // GetColumnOrder maps each display position to a column index, so the
                            // table columns follow the order the user sees.
                            int[] columnOrder = LV.GetColumnOrder();

                            // lauf1 counts only the columns actually written, so hidden columns
                            // leave no gaps. With display order [2,0,1] and column 0 under 15 px,
                            // the row gets column1 = subitem 2 and column2 = subitem 1.
                            for (int lauf = 0; lauf < LV.Columns.Count; lauf++)
                            {
                                int colOrder = columnOrder[lauf];
                                if (listView.Columns[colOrder].Width < minColumnWidth) continue;
                                DR[lauf1] = listViewItem.SubItems[colOrder].Text;
                                // Tree items get one dash per Level plus "| " in the first display
                                // position, e.g. level 2 "Name" becomes "--| Name". If that first
                                // column is too narrow it was skipped above, and no indent
                                // appears.
                                if (listViewItem is TreeListViewItem && lauf == 0)
                                {
                                    TreeListViewItem tlistViewItem = listViewItem as WindowsControlLibrary.SpecialControls.TreeListView.TreeListViewItem;
                                    DR[lauf1] = new string('-', tlistViewItem.Level) + "| " + DR[lauf1];
                                }
                                lauf1++;
                            }
                            dt.Rows.Add(DR);
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (!allowAbstractListViewItem) throw;
            }
            //F3 freie Spalten besetzen

            for (int lauf = listView.Columns.Count + 1; lauf <= 14; lauf++) dt.Columns.Add("Column" + lauf.ToString(), typeof(string));


            //F4 ausdrucken
            ArrayList PArr = new ArrayList();

            string title = MakeTitle();

            // The computed title reaches the report as the parameter "Titel".
            PArr.Add(new FormParam("Titel", title));

            preview = new PreviewForm();
            // The handler is attached before Laden is called; the column layout of the generated
            // report is adjusted in preview_ReportDocumentErzeugt, not here.
            preview.ReportDocumentErzeugt += preview_ReportDocumentErzeugt;
            preview.DataSet = DS;
            preview.DatenbankAnmeldung = true;
            preview.KomplettesDataSet = true;
            preview.Laden(ModulNummer.WindowsControlLibrary, Formularmasken.Maske.ListViewDruck, Formularmasken.SubMaske.Spalten, 0, null, -1, 0, false, true, PArr);
            // Shows the preview as an MDI child next to the form that contains the list view.
            MdiHelper.AddChild(preview, LV.FindForm());
        }

        /// <summary>
        /// Uses ListenDruckTitel when it is non-empty, and then appends no record. Otherwise it
        /// takes the text of the nearest control with text, starting at the list view and walking
        /// up the parents. A record description is appended only in that case.
        /// </summary>
        private static string MakeTitle()
        {
            var title = listView.ListenDruckTitel;

            if (title == "")
            {
                //suche den Titel der Steuerelements welches die ListView enthält.
                title = "Listenausdruck";
                for (Control c = listView; c != null; c = c.Parent)
                {
                    if (c.Text != "")
                    {
                        // A doubled ampersand is how WinForms control text shows a literal "&", so
                        // it is collapsed for print.
                        title = c.Text.Replace("&&", "&");
                        break;
                    }
                }


                //Wenn es ein Child einer MdiToolbarForm ist, dann ist das Text des Fensters nicht das richtige.
                //denn hier soll eigentlich auch der Datensatz des Fensters drin sein


                if (listView.FindForm() is MdiToolbarForm mdiToolbarForm)
                {
                    // Reads the non-public instance property Datensatz of the form through
                    // reflection.
                    var prop = mdiToolbarForm.GetType().GetProperty("Datensatz", BindingFlags.Instance | BindingFlags.NonPublic);
                    var datensatz = prop.GetValue(mdiToolbarForm) as IDatensatz;
                    
                    if (datensatz != null)
                    {
                        // GetMethod finds the most derived public ToString. A declaring type other
                        // than object means the record type overrides it, so a title such as
                        // "Positionen" becomes "Positionen für Auftrag 17".
                        var methodInfo = datensatz.GetType().GetMethod("ToString", BindingFlags.Instance | BindingFlags.Public);
                        if (methodInfo != null && methodInfo.DeclaringType != typeof(object))
                        {
                            // There is an Toplevel override
                            title += " für " + datensatz.ToString();
                        }
                    }
                }

            }

            return title;
        }

        /// <summary>
        /// Fits the COM report's page-header "heading" fields and their "column" detail fields to
        /// the visible list columns. Each header field named heading&lt;n&gt; gets the next visible
        /// column in display order: its caption as formula text, its alignment, and a left edge and
        /// width from the pixel width. Headings beyond the number of visible columns are suppressed
        /// together with their detail fields.
        /// </summary>
        private static void ModifyReportAx(CRXI_R2.ReportDocumentHolder RDH)
        {

            ColumnHeader header = null;

            int headingCount = 0;
            int hCount = 0;

            int pw = 0;
            int przz = 0;
            int lauf1 = 0;
            int offset = 0;
            int w = 0;

            int findIndex = 0;
            int findIndex1 = 0;

            CRAXDRT.Report rpt = RDH.ReportDoc as CRAXDRT.Report;
            CRAXDRT.IArea headerArea = Area(rpt, "PageHeaderArea1");
            if (headerArea == null) return;


            // The width of the first header section is the limit that column right edges are
            // clamped to.
            pw = headerArea.Sections[1].Width;

            CRAXDRT.IReportObjects RObjs1 = headerArea.Sections[1].ReportObjects;

            foreach (CRAXDRT.IReportObject RObj in RObjs1)
            {
                if (RObj is CRAXDRT.IFieldObject)
                {
                    // hCount counts the header field objects whose name contains "heading" in any
                    // case.
                    if (RObj.Name.IndexOf("heading", StringComparison.OrdinalIgnoreCase) > -1) hCount += 1;
                }
            }

            foreach (ColumnHeader column in listView.Columns)
            {
                if (column.Width >= minColumnWidth) headingCount += 1;
            }

            // headingCount becomes the smaller of visible list columns and heading fields, e.g. 9
            // visible columns and 6 headings give 6.
            if (headingCount > hCount) headingCount = hCount;

            foreach (CRAXDRT.IReportObject RObj in RObjs1)
            {
                var FObj = RObj as CRAXDRT.IFieldObject;
                // The text after the first seven characters is read as the heading number;
                // heading3 gives 3 and is paired with detail field column3 and formula column3.
                // Names whose remainder is not an integer are passed over.
                if (FObj != null && int.TryParse(FObj.Name.Substring("heading".Length), out findIndex1))
                {
                    lauf1 += 1;
                    if (findIndex1 >= 1)
                    {
                        CRAXDRT.IArea detailArea = Area(rpt, "DetailArea1");
                        if (detailArea != null)
                        {
                            var FObj1 = ReportObject(detailArea.Sections[1].ReportObjects, "column" + findIndex1.ToString()) as CRAXDRT.IFieldObject;

                            if (FObj1 != null)
                            {
                                // Once as many headings as headingCount have been placed, every
                                // further heading and its detail field is suppressed.
                                if (offset >= headingCount)
                                {
                                    FObj.Suppress = true;
                                    FObj1.Suppress = true;
                                    continue;
                                }


                                // findIndex walks display positions with the same width rule as
                                // the row copy in ListViewDrucken, skipping narrow columns.
                                while (findIndex < listView.Columns.Count)
                                {
                                    header = listView.Columns[listView.GetColumnOrder()[findIndex]];
                                    if (header.Width >= minColumnWidth) break;
                                    Trace.WriteLine("SKIP COLUMN " + findIndex);
                                    findIndex += 1;
                                }

                                // No visible column is left: the heading is counted as handled but
                                // its objects are left unchanged.
                                if (findIndex >= listView.Columns.Count)
                                {
                                    findIndex += 1;
                                    offset += 1;
                                    continue;
                                }

                                CRAXDRT.IFormulaFieldDefinition formula = FormulaFieldDefinition(rpt, "column" + findIndex1.ToString());

                                CRAXDRT.CRAlignment al;

                                if (listView.HeaderStyle != ColumnHeaderStyle.None)
                                {
                                    string text = header.Text;

                                    // The sort markers "▲ " and "▼ " are removed from the caption
                                    // before printing.
                                    text = text.Replace("▲ ", "").Replace("▼ ", "");

                                    // Each quote becomes a chr() concatenation so the caption
                                    // stays a valid Crystal string literal. For example, 5" Rohr
                                    // ends up as the formula "5"+chr(34)+" Rohr".
                                    text = text.Replace("\"", string.Format("\"+chr({0})+\"", (int)'"'));
                                    text = text.Replace("'", string.Format("\"+chr({0})+\"", (int)'\''));
                                    text = text.Trim('+', '"');
                                    formula.Text = string.Format("\"{0}\"", text);
                                }
                                else
                                {
                                    // Without visible headers the heading formula is an empty
                                    // string.
                                    formula.Text = "\"\"";
                                }

                                if (header.TextAlign == HorizontalAlignment.Left)
                                {
                                    al = CRAXDRT.CRAlignment.crLeftAlign;
                                }
                                else if (header.TextAlign == HorizontalAlignment.Right)
                                {
                                    al = CRAXDRT.CRAlignment.crRightAlign;
                                }
                                else
                                {
                                    // Centered or other alignments map to crDefaultAlign here,
                                    // unlike the .NET path, which uses HorizontalCenterAlign.
                                    al = CRAXDRT.CRAlignment.crDefaultAlign;
                                }

                                // The width is converted and clamped to end at pw. With pw 11000,
                                // przz 10400 and a 60 px column, 960 becomes 600. A width clamped
                                // to zero or below still prints as 60.
                                w = (int)(Math.Round(header.Width * twipsToPixel));
                                if (przz + w > pw) w = pw - przz;

                                FObj.Left = przz;
                                FObj.Width = w > 60 ? w : 60;
                                FObj.HorAlignment = al;

                                // RObj is the same object as FObj, so the detail field takes the
                                // heading's final position and width.
                                FObj1.Left = RObj.Left;
                                FObj1.Width = RObj.Width;
                                FObj1.HorAlignment = al;
                                // The next heading starts 75 units to the right of this field's
                                // end.
                                przz += RObj.Width + 75;

                                // The last placed column loses its right border line.
                                if (offset >= headingCount - 1)
                                {
                                    FObj.RightLineStyle = CRAXDRT.CRLineStyle.crLSNoLine;
                                    FObj1.RightLineStyle = CRAXDRT.CRLineStyle.crLSNoLine;
                                }

                                findIndex += 1;
                                offset += 1;

                                // Stops once more columns have been placed than the header section
                                // holds objects.
                                if (offset > headerArea.Sections[1].ReportObjects.Count) return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same pairing and placement as ModifyReportAx through the .NET engine API. It
        /// differs in a few ways: the width limit is the page content width, sections are taken at
        /// index 0, objects and formulas are looked up by name indexers, and center alignment maps
        /// to HorizontalCenterAlign.
        /// </summary>
        private static void ModifyReportNET(CRXI_R2.ReportDocumentHolder RDH)
        {

            ColumnHeader header = null;

            int headingCount = 0;
            int hCount = 0;

            int pw = 0;
            int przz = 0;
            int lauf1 = 0;
            int offset = 0;
            int w = 0;

            int findIndex = 0;
            int findIndex1 = 0;

            CrystalDecisions.CrystalReports.Engine.ReportDocument rpt = RDH.ReportDoc as CrystalDecisions.CrystalReports.Engine.ReportDocument;
            CrystalDecisions.CrystalReports.Engine.Area headerArea = rpt.ReportDefinition.Areas["PageHeaderArea1"];
            if (headerArea == null) return;


            // Column right edges are clamped to the printable page width instead of a section
            // width.
            pw = rpt.PrintOptions.PageContentWidth;

            CrystalDecisions.CrystalReports.Engine.ReportObjects RObjs1 = headerArea.Sections[0].ReportObjects;

            foreach (CrystalDecisions.CrystalReports.Engine.ReportObject RObj in RObjs1)
            {
                if (RObj is CrystalDecisions.CrystalReports.Engine.FieldObject)
                {
                    if (RObj.Name.IndexOf("heading", StringComparison.OrdinalIgnoreCase) > -1) hCount += 1;
                }
            }

            foreach (ColumnHeader column in listView.Columns)
            {
                if (column.Width >= minColumnWidth) headingCount += 1;
            }

            if (headingCount > hCount) headingCount = hCount;

            foreach (CrystalDecisions.CrystalReports.Engine.ReportObject RObj in RObjs1)
            {
                var FObj = RObj as CrystalDecisions.CrystalReports.Engine.FieldObject;
                if (FObj != null && int.TryParse(FObj.Name.Substring("heading".Length), out findIndex1))
                {
                    lauf1 += 1;
                    if (findIndex1 >= 1)
                    {
                        CrystalDecisions.CrystalReports.Engine.Area detailArea = rpt.ReportDefinition.Areas["DetailArea1"];
                        if (detailArea != null)
                        {
                            // The detail field for heading<n> is looked up by name as column<n>
                            // and cast to a FieldObject.
                            var FObj1 = (CrystalDecisions.CrystalReports.Engine.FieldObject)detailArea.Sections[0].ReportObjects["column" + findIndex1.ToString()];

                            if (FObj1 != null)
                            {
                                if (offset >= headingCount)
                                {
                                    FObj.ObjectFormat.EnableSuppress = true;
                                    FObj1.ObjectFormat.EnableSuppress = true;
                                    continue;
                                }


                                while (findIndex < listView.Columns.Count)
                                {
                                    header = listView.Columns[listView.GetColumnOrder()[findIndex]];
                                    if (header.Width >= minColumnWidth) break;
                                    Trace.WriteLine("SKIP COLUMN " + findIndex);
                                    findIndex += 1;
                                }

                                if (findIndex >= listView.Columns.Count)
                                {
                                    findIndex += 1;
                                    offset += 1;
                                    continue;
                                }

                                // The formula field whose text becomes the heading caption has the
                                // same name as the detail field.
                                CrystalDecisions.CrystalReports.Engine.FormulaFieldDefinition formula = rpt.DataDefinition.FormulaFields["column" + findIndex1.ToString()];

                                CrystalDecisions.Shared.Alignment al;

                                if (listView.HeaderStyle != ColumnHeaderStyle.None)
                                {
                                    string text = header.Text;
                                    
                                    text = text.Replace("▲ ", "").Replace("▼ ", "");

                                    text = text.Replace("\"", string.Format("\"+chr({0})+\"", (int)'"'));
                                    text = text.Replace("'", string.Format("\"+chr({0})+\"", (int)'\''));
                                    text = text.Trim('+', '"');
                                    formula.Text = string.Format("\"{0}\"", text);
                                }
                                else
                                {
                                    formula.Text = "\"\"";
                                }

                                if (header.TextAlign == HorizontalAlignment.Left)
                                {
                                    al = CrystalDecisions.Shared.Alignment.LeftAlign;
                                }
                                else if (header.TextAlign == HorizontalAlignment.Right)
                                {
                                    al = CrystalDecisions.Shared.Alignment.RightAlign;
                                }
                                else
                                {
                                    al = CrystalDecisions.Shared.Alignment.HorizontalCenterAlign;
                                }

                                w = (int)(Math.Round(header.Width * twipsToPixel));
                                if (przz + w > pw) w = pw - przz;

                                FObj.Left = przz;
                                FObj.Width = w > 60 ? w : 60;
                                FObj.ObjectFormat.HorizontalAlignment = al;

                                // The detail field is aligned under its heading, using the
                                // heading's final Left and Width after the 60-unit minimum.
                                FObj1.Left = FObj.Left;
                                FObj1.Width = FObj.Width;
                                FObj1.ObjectFormat.HorizontalAlignment = (al);
                                przz += FObj.Width + 75;

                                if (offset >= headingCount - 1)
                                {
                                    FObj.Border.RightLineStyle = CrystalDecisions.Shared.LineStyle.NoLine;
                                    FObj1.Border.RightLineStyle = CrystalDecisions.Shared.LineStyle.NoLine;
                                }

                                findIndex += 1;
                                offset += 1;

                                if (offset > headerArea.Sections[0].ReportObjects.Count) return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by name in a COM report object collection; returns null when nothing
        /// matches.
        /// </summary>
        private static CRAXDRT.IReportObject ReportObject(CRAXDRT.IReportObjects RObjs, string ObjectName)
        {
            foreach (CRAXDRT.IReportObject ro in RObjs)
            {
                if (ro.Name == ObjectName) return ro;
            }
            return null;
        }

        /// <summary>
        /// Picks the layout path by the exact runtime type name. Only an instance of ReportDocument
        /// itself goes to ModifyReportNET. Every other type, derived report classes included, goes
        /// to ModifyReportAx.
        /// </summary>
        public static void preview_ReportDocumentErzeugt(object sender, ReportDocumentErzeugtEventArgs args)
        {
            // Without event data or a report holder there is nothing to lay out.
            if (args == null || args.RDH == null) return;
            // Writes the report document's type to the trace output, labelled with the plus-sign
            // category.
            Trace.WriteLine(args.RDH.ReportDoc.GetType(), "++++++++++++++");
            if (args.RDH.ReportDoc.GetType().ToString() != "CrystalDecisions.CrystalReports.Engine.ReportDocument")
            {
                ModifyReportAx(args.RDH);

            }

            if (args.RDH.ReportDoc.GetType().ToString() == "CrystalDecisions.CrystalReports.Engine.ReportDocument")
            {
                ModifyReportNET(args.RDH);
            }
        }
    }
}
