/*
 * Exports DataTable contents to Excel in two independent ways. DatenexportExcelXML streams a whole
 * DataSet as an XML spreadsheet through one XmlTextWriter: root namespace declarations first, then
 * a Styles block built by the StyleErstellen helpers, then one Worksheet per table. Each cell in a
 * Worksheet references a style by the ID string GetStyleID computes, and GetDatentyp and
 * SonderwertFormatieren decide its Data type and text. ArbeitsblattFüllen instead has Excel itself
 * create a workbook with a header row through late-bound COM (SchreibeDataTableInExcelDatei), then
 * appends every row through the ACE OLE DB provider with parameterized INSERT statements. The
 * style ID constants are the contract between the two halves of the XML export: a style must be
 * emitted under exactly the name GetStyleID returns, or cells point at a style that does not
 * exist.
 */
using System.Reflection;
using System;
using System.Data;

namespace WindowsControlLibrary.Export.Excel
{
    /// <summary>
    /// Erzeugt eine Excel Datei mittels XML welche keinen MS Office (ACE) bzw. Jet Redist benötigt
    /// </summary>
    public class ExcelExportXml
    {

        // The following constants are used for formatting in the spreadsheet.
        // The constants used to uniquely identify each style.
        private const string BooleanProtectedEvenStyle = "BooleanProtectedEven";
        private const string BooleanProtectedOddStyle = "BooleanProtectedOdd";
        private const string BooleanUnprotectedEvenStyle = "BooleanUnprotectedEven";
        private const string BooleanUnprotectedOddStyle = "BooleanUnprotectedOdd";
        /// <summary>
        /// The four DateTime constants carry no type prefix because DateTimeStyleErstellen and
        /// GetStyleID both prepend DateTime, ShortDate or LongTime to them, so they serve three
        /// style families.
        /// </summary>
        private const string DateTimeProtectedEvenStyle = "ProtectedEven";
        private const string DateTimeProtectedOddStyle = "ProtectedOdd";
        private const string DateTimeUnprotectedEvenStyle = "UnprotectedEven";
        private const string DateTimeUnprotectedOddStyle = "UnprotectedOdd";
        private const string DefaultProtectedEvenStyle = "DefaultProtectedEven";
        private const string DefaultProtectedOddStyle = "DefaultProtectedOdd";
        private const string DefaultUnprotectedEvenStyle = "DefaultUnprotectedEven";
        private const string DefaultUnprotectedOddStyle = "DefaultUnprotectedOdd";
        private const string DecimalProtectedEvenStyle = "DecimalProtectedEven";
        private const string DecimalProtectedOddStyle = "DecimalProtectedOdd";
        private const string DecimalUnprotectedEvenStyle = "DecimalUnprotectedEven";
        private const string DecimalUnprotectedOddStyle = "DecimalUnprotectedOdd";
        /// <summary>
        /// Used both as the ID of the header style and as the StyleID of every header row, so both
        /// places stay in step through this one constant.
        /// </summary>
        private const string HeaderStyle = "HeaderStyle";
        private const string IntegerProtectedEvenStyle = "IntegerProtectedEven";
        private const string IntegerProtectedOddStyle = "IntegerProtectedOdd";
        private const string IntegerUnprotectedEvenStyle = "IntegerUnprotectedEven";
        private const string IntegerUnprotectedOddStyle = "IntegerUnprotectedOdd";

        /// <summary>
        /// Every member is static, so the private constructor only keeps callers from creating
        /// instances.
        /// </summary>
        private ExcelExportXml()
        {
        }

        /// <summary>
        /// Writes DT to the file Dateiname in two phases: first a sheet named after DT.TableName
        /// with the column names in row 1, then one appended sheet row per DataRow. Returns true on
        /// success; any failure in either phase reaches the caller as an ApplicationException
        /// carrying only the inner message.
        /// </summary>
        public static bool ArbeitsblattFüllen(DataTable DT, string Dateiname)
        {
            try
            {
                // Must run first: the INSERT below addresses the sheet by DT.TableName and its
                // columns by the header texts, and both exist only after this call has saved the
                // file.
                SchreibeDataTableInExcelDatei(DT, Dateiname);

                // The ACE provider by default reads the first sheet row as column names, which is
                // what makes the bracketed column names in the INSERT resolve to the header cells
                // written in the previous step.
                var cn = new System.Data.OleDb.OleDbConnection(ConnectionStringBilden(Dateiname));
                cn.Open();
                // Collects one ? placeholder per column; it starts with the text that closes the
                // column list, so appending it later completes the statement.
                var valueParams = new System.Text.StringBuilder(") VALUES (");
                int columnCount = DT.Columns.Count;
                var sqlInsert = new System.Text.StringBuilder("INSERT INTO  [");
                // Closing brackets in the sheet name are doubled so they cannot end the bracketed
                // identifier early; the trailing $ addresses the worksheet itself.
                sqlInsert.Append(DT.TableName.Replace("]", "]]"));
                sqlInsert.Append("$] (");
                for (int i = 0; i <= columnCount - 1; i++)
                {
                    // Column names get the same bracket escaping as the sheet name, so a name
                    // containing ] or a space still forms one identifier.
                    sqlInsert.Append("[" + DT.Columns[i].ColumnName.Replace("]", "]]") + "]");
                    valueParams.Append("?");
                    // The separator is skipped only after the last column, so neither list ends in
                    // a comma; with zero columns both lists stay empty.
                    if (i < columnCount - 1) // not last column
                    {
                        sqlInsert.Append(",");
                        valueParams.Append(",");
                    }
                }

                sqlInsert.Append(valueParams);
                sqlInsert.Append(")");
                // Example: table Daten with columns Id and Name yields INSERT INTO  [Daten$]
                // ([Id],[Name]) VALUES (?,?).
                var sql = sqlInsert.ToString();

                foreach (DataRow dataRow in DT.Rows)
                {
                    // A fresh command per row; OLE DB binds ? placeholders by position, not by
                    // name, so parameters are added in DT.Columns order to line up with the column
                    // list built above.
                    var cmd = new System.Data.OleDb.OleDbCommand(sql, cn);
                    foreach (DataColumn dataColumn in DT.Columns)
                        cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter(dataColumn.ColumnName, dataRow[dataColumn]));
                    cmd.ExecuteNonQuery();
                }

                cn.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Every exception, including the ApplicationException already produced inside
                // SchreibeDataTableInExcelDatei, is wrapped again with just its message, so
                // callers always see ApplicationException whatever the source.
                throw new ApplicationException(ex.Message);
            }
        }



        /// <summary>
        /// Emits one Style element for boolean cells: centered, a thin black border on all four
        /// sides, a row-parity background and a Protection flag. Odd and Protected select one of
        /// the four Boolean IDs, the same choice GetStyleID makes for a bool value, so the caller
        /// writes all four combinations for every lookup to resolve.
        /// </summary>
        private static void BooleanStyleErstellen(System.Xml.XmlWriter Schreiber, bool Odd, bool Protected)
        {
            Schreiber.WriteStartElement("Style");
            // ID and Name get the same string; cells in this class refer to styles only through
            // the ID, via ss:StyleID.
            Schreiber.WriteAttributeString("ss", "ID", null, (Odd ? (Protected ? BooleanProtectedOddStyle : BooleanUnprotectedOddStyle) : (Protected ? BooleanProtectedEvenStyle : BooleanUnprotectedEvenStyle)));
            Schreiber.WriteAttributeString("ss", "Name", null, (Odd ? (Protected ? BooleanProtectedOddStyle : BooleanUnprotectedOddStyle) : (Protected ? BooleanProtectedEvenStyle : BooleanUnprotectedEvenStyle)));
            Schreiber.WriteStartElement("Alignment");
            Schreiber.WriteAttributeString("ss", "Horizontal", null, "Center");
            Schreiber.WriteAttributeString("ss", "Vertical", null, "Bottom");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Borders");
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Left");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Top");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Right");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Bottom");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
            // WriteElementString with null content writes an empty element, so Font and
            // NumberFormat carry no settings of their own here.
            Schreiber.WriteElementString("Font", null);
            Schreiber.WriteStartElement("Interior");
            // Must come directly after the Interior start element: HintergrundFarbeFormatieren
            // writes an attribute, which the writer accepts only while that start tag is still
            // open.
            HintergrundFarbeFormatieren(Schreiber, Odd);
            Schreiber.WriteAttributeString("ss", "Pattern", null, "Solid");
            Schreiber.WriteEndElement();
            Schreiber.WriteElementString("NumberFormat", null);
            Schreiber.WriteStartElement("Protection");
            // 1 locks the cell and 0 leaves it editable; locking only takes effect on a worksheet
            // written with ss:Protected set to 1.
            Schreiber.WriteAttributeString("ss", "Protected", null, (Protected ? "1" : "0"));
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
        }


        /// <summary>
        /// Bildet den Verbindungsstring für den Microsoft.ACE.OLEDB.12.0 Provider (Excel 12.0)
        /// </summary>
        private static string ConnectionStringBilden(string Dateiname)
        {
            // Dateiname is inserted as is; Extended Properties names the workbook format the ACE
            // provider opens and sets no header option, so the provider's default header handling
            // applies.
            return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Dateiname + ";Extended Properties=\"Excel 12.0\"";
        }

        /// <summary>
        /// Writes the whole DataSet as one XML spreadsheet file, with one worksheet per DataTable
        /// in DS.Tables order. Protected only sets the worksheet-level ss:Protected flag on each
        /// sheet; whether a cell is locked comes from the style it references.
        /// </summary>
        public static void DatenexportExcelXML(System.Data.DataSet DS, string Dateiname, bool Protected)
        {

            // The writer creates the file, replacing an existing one, and encodes it as UTF-8; it
            // is flushed and closed only at the very end, after the Workbook element has been
            // closed.
            System.Xml.XmlTextWriter Schreiber = new System.Xml.XmlTextWriter(Dateiname, System.Text.Encoding.UTF8);

            //define the formatting
            Schreiber.Formatting = System.Xml.Formatting.Indented;

            //Write it all out
            Schreiber.WriteStartDocument();
            // This processing instruction is what lets the .xml file open as a spreadsheet rather
            // than as plain XML.
            Schreiber.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");

            //define the workbook
            Schreiber.WriteStartElement("Workbook", "urn:schemas-microsoft-com:office:spreadsheet");
            // The o, x, ss and html prefixes declared on the root are what later
            // WriteAttributeString calls resolve when they pass a prefix with a null namespace
            // (ss:ID, x:Margin and so on), so every such call has to happen inside this element.
            Schreiber.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
            Schreiber.WriteAttributeString("xmlns", "x", null, "urn:schemas-microsoft-com:office:excel");
            Schreiber.WriteAttributeString("xmlns", "ss", null, "urn:schemas-microsoft-com:office:spreadsheet");
            Schreiber.WriteAttributeString("xmlns", "html", null, "http://www.w3.org/TR/REC-html40");

            //first general properties
            Schreiber.WriteStartElement("DocumentProperties", "urn:schemas-microsoft-com:office:office");
            // Author and LastAuthor both take the user name of the account running the export.
            Schreiber.WriteElementString("Author", Environment.UserName);
            Schreiber.WriteElementString("LastAuthor", Environment.UserName);
            Schreiber.WriteElementString("Created", DateTime.Now.ToString("u") + "Z");
            Schreiber.WriteElementString("Company", "Unknown");
            Schreiber.WriteElementString("Version", "11.8122");
            Schreiber.WriteEndElement();

            //now the Excel specific properties
            Schreiber.WriteStartElement("ExcelWorkbook", "urn:schemas-microsoft-com:office:excel");
            Schreiber.WriteElementString("WindowHeight", "13170");
            Schreiber.WriteElementString("WindowWidth", "17580");
            Schreiber.WriteElementString("WindowTopX", "120");
            Schreiber.WriteElementString("WindowTopY", "60");
            Schreiber.WriteElementString("ProtectStructure", "False");
            Schreiber.WriteElementString("ProtectWindows", "False");
            Schreiber.WriteEndElement();

            //now the styles for the different field types
            Schreiber.WriteStartElement("Styles");
            // All 29 styles, the header plus four parity and protection variants for each of seven
            // value kinds, are written before any worksheet because cells reference them by ID.
            // Each helper's argument pairs cover all four (Odd, Protected) combinations; dropping
            // one would leave GetStyleID returning an ID with no matching style. The header style
            // itself is only written unprotected.
            HeaderStyleErstellen(Schreiber, false);
            DefaultStyleErstellen(Schreiber, true, true);
            DefaultStyleErstellen(Schreiber, true, false);
            DefaultStyleErstellen(Schreiber, false, true);
            DefaultStyleErstellen(Schreiber, false, false);
            IntegerStyleErstellen(Schreiber, true, true);
            IntegerStyleErstellen(Schreiber, true, false);
            IntegerStyleErstellen(Schreiber, false, true);
            IntegerStyleErstellen(Schreiber, false, false);
            DecimalStyleErstellen(Schreiber, true, true);
            DecimalStyleErstellen(Schreiber, true, false);
            DecimalStyleErstellen(Schreiber, false, true);
            DecimalStyleErstellen(Schreiber, false, false);
            BooleanStyleErstellen(Schreiber, true, true);
            BooleanStyleErstellen(Schreiber, true, false);
            BooleanStyleErstellen(Schreiber, false, true);
            BooleanStyleErstellen(Schreiber, false, false);
            // DateTime, ShortDate and LongTime variants all go through the five-argument
            // DateTimeStyleErstellen and differ only in ID prefix and number format.
            DateTimeStyleErstellen(Schreiber, true, true);
            DateTimeStyleErstellen(Schreiber, true, false);
            DateTimeStyleErstellen(Schreiber, false, true);
            DateTimeStyleErstellen(Schreiber, false, false);
            ShortDateStyleErstellen(Schreiber, true, true);
            ShortDateStyleErstellen(Schreiber, true, false);
            ShortDateStyleErstellen(Schreiber, false, true);
            ShortDateStyleErstellen(Schreiber, false, false);
            LongTimeStyleErstellen(Schreiber, true, true);
            LongTimeStyleErstellen(Schreiber, true, false);
            LongTimeStyleErstellen(Schreiber, false, true);
            LongTimeStyleErstellen(Schreiber, false, false);
            Schreiber.WriteEndElement();

            //Evaluate the tables within the data set
            foreach (System.Data.DataTable MyDataTable in DS.Tables)
            {
                // Write the current table to Excel.
                string worksheetName = MyDataTable.TableName;
                // Each table becomes one Worksheet, and its TableName is used unchanged as the
                // sheet name.
                Schreiber.WriteStartElement("Worksheet");
                Schreiber.WriteAttributeString("ss", "Name", null, worksheetName);
                Schreiber.WriteAttributeString("ss", "Protected", null, (Protected ? "1" : "0"));
                Schreiber.WriteStartElement("Table");
                // The expanded counts describe the used range: all columns, and the data rows plus
                // one header row. Example: 3 columns and 10 rows give ExpandedColumnCount 3 and
                // ExpandedRowCount 11, which matches the one header Row and one Row per DataRow
                // written below.
                Schreiber.WriteAttributeString("ss", "ExpandedColumnCount", null, MyDataTable.Columns.Count.ToString());
                Schreiber.WriteAttributeString("ss", "ExpandedRowCount", null, (MyDataTable.Rows.Count + 1).ToString());
                Schreiber.WriteAttributeString("x", "FullColumns", null, "1");
                Schreiber.WriteAttributeString("x", "FullRows", null, "1");
                Schreiber.WriteAttributeString("ss", "DefaultColumnWidth", null, "60");

                foreach (System.Data.DataColumn MyDataColumn in MyDataTable.Columns)
                {

                    // One Column element per DataColumn, each set to auto-fit width, in the same
                    // order as the cells in every row.
                    Schreiber.WriteStartElement("Column");
                    Schreiber.WriteAttributeString("ss", "AutoFitWidth", null, "1");
                    Schreiber.WriteEndElement();
                }

                //export header
                Schreiber.WriteStartElement("Row");
                // The header style is set on the Row, so the header cells need no StyleID of their
                // own; each one is a String cell holding the column name.
                Schreiber.WriteAttributeString("ss", "StyleID", null, HeaderStyle);

                foreach (System.Data.DataColumn MyDataColumn in MyDataTable.Columns)
                {
                    Schreiber.WriteStartElement("Cell");
                    Schreiber.WriteStartElement("Data");
                    Schreiber.WriteAttributeString("ss", "Type", null, "String");
                    Schreiber.WriteValue(MyDataColumn.ColumnName);
                    Schreiber.WriteEndElement();
                    Schreiber.WriteEndElement();
                }

                Schreiber.WriteEndElement();

                //export each row
                int RowCount = 1;
                // RowCount is the 1-based sheet row number: 1 for the header, incremented before
                // each data row, so the first DataRow is row 2 (even) and the rows alternate from
                // there for the striping chosen in GetStyleID.
                foreach (System.Data.DataRow MyDataRow in MyDataTable.Rows)
                {
                    RowCount += 1;
                    // ColCount is the position within ItemArray, which holds one value per column
                    // in column order, so it picks the matching DataColumn for its extended
                    // properties.
                    int ColCount = 0;
                    Schreiber.WriteStartElement("Row");
                    foreach (object MyItemArray in MyDataRow.ItemArray)
                    {
                        bool Protect = false;

                        Schreiber.WriteStartElement("Cell");
                        // The style follows the value's runtime type, not the column's DataType,
                        // so a DBNull in a numeric column gets the Default style. The column's
                        // SubTyp extended property is consulted only for DateTime values.
                        Schreiber.WriteAttributeString("ss", "StyleID", null, GetStyleID(MyItemArray, RowCount, Protect, MyDataTable.Columns[ColCount].ExtendedProperties["SubTyp"]));
                        Schreiber.WriteStartElement("Data");
                        // Type and text are derived from the same value by GetDatentyp and
                        // SonderwertFormatieren, which must agree; a DateTime, for example, is
                        // typed DateTime and written in the matching ISO-like text.
                        string DatenTyp = GetDatentyp(MyItemArray);
                        string SonderWertFormatiert = null;
                        SonderWertFormatiert = SonderwertFormatieren(MyItemArray);
                        // DBNull and empty strings both have an empty ToString, so both become an
                        // empty String cell regardless of the column's type.
                        if (!string.IsNullOrEmpty(MyItemArray.ToString()))
                        {
                            Schreiber.WriteAttributeString("ss", "Type", null, DatenTyp);
                            // Dates, time spans, strings and booleans are written as their
                            // reformatted text. Numbers have no special form and go to
                            // WriteValue(object), which writes them in XML's culture-independent
                            // notation, so 3.5 stays 3.5 even where the local decimal separator is
                            // a comma.
                            if (SonderWertFormatiert != null)
                                Schreiber.WriteValue(SonderWertFormatiert);
                            else
                                Schreiber.WriteValue(MyItemArray);
                        }
                        else
                        {
                            Schreiber.WriteAttributeString("ss", "Type", null, "String");
                            Schreiber.WriteValue("");
                        }

                        // Closes Data, then Cell.
                        Schreiber.WriteEndElement();
                        Schreiber.WriteEndElement();
                        // Advances in step with the foreach over ItemArray so the next value reads
                        // the next column's extended properties.
                        ColCount += 1;
                    }

                    // Closes the Row for this DataRow.
                    Schreiber.WriteEndElement();
                }

                // Unterteilt das Excel Tabellenblatt in 2 Bereiche (Header U Rest)
                // Weitere Infos :
                // http://msdn.microsoft.com/en-us/library/bb225700(office.12).aspx


                Schreiber.WriteEndElement();
                // PageSetup holds fixed header, footer and page margin values that do not depend
                // on the data.
                Schreiber.WriteStartElement("WorksheetOptions", "urn:schemas-microsoft-com:office:excel");
                Schreiber.WriteStartElement("PageSetup");
                Schreiber.WriteStartElement("Header");
                Schreiber.WriteAttributeString("x", "Margin", null, "0.4921259845");
                Schreiber.WriteEndElement();
                Schreiber.WriteStartElement("Footer");
                Schreiber.WriteAttributeString("x", "Margin", null, "0.4921259845");
                Schreiber.WriteEndElement();
                Schreiber.WriteStartElement("PageMargins");
                Schreiber.WriteAttributeString("x", "Bottom", null, "0.984251969");
                Schreiber.WriteAttributeString("x", "Left", null, "0.78740157499999996");
                Schreiber.WriteAttributeString("x", "Right", null, "0.78740157499999996");
                Schreiber.WriteAttributeString("x", "Top", null, "0.984251969");
                Schreiber.WriteEndElement();
                Schreiber.WriteEndElement();
                // HeaderFixieren writes the freeze-pane settings into the still-open
                // WorksheetOptions element, between PageSetup and the protection flags.
                HeaderFixieren(Schreiber);

                Schreiber.WriteElementString("ProtectObjects", "False");
                Schreiber.WriteElementString("ProtectScenarios", "False");
                // Closes WorksheetOptions; the next call closes the Worksheet for this table.
                Schreiber.WriteEndElement();
                Schreiber.WriteEndElement();
            }

            // Closes the Workbook root opened before the styles; after this the document is
            // complete and can be flushed and closed.
            Schreiber.WriteEndElement();
            Schreiber.Flush();
            Schreiber.Close();
        }

        /// <summary>
        /// Full date-and-time variant: prefix DateTime gives IDs such as DateTimeUnprotectedEven,
        /// the names GetStyleID builds for DateTime values whose column SubTyp is not DATE.
        /// </summary>
        private static void DateTimeStyleErstellen(System.Xml.XmlWriter Schreiber, bool Odd, bool Protected)
        {
            // The C# literal yields a backslash before the space; in a number format a backslash
            // makes the following character, here the space, appear literally.
            DateTimeStyleErstellen(Schreiber, Odd, Protected, "DateTime", "dd/mm/yyyy\\ hh:mm:ss");
        }

        /// <summary>
        /// Creates the date time style.
        /// </summary>
        /// <param name="Schreiber">Der Schreiber.</param>
        /// <param name="Odd">if set to <c>true</c> [odd].</param>
        /// <param name="Protected">if set to <c>true</c> [protected].</param>
        /// <param name="Bezeichnung">The Bezeichnung.</param>
        /// <param name="Format">The Format.</param>
        private static void DateTimeStyleErstellen(System.Xml.XmlWriter Schreiber, bool Odd, bool Protected, string Bezeichnung, string Format)
        {
            Schreiber.WriteStartElement("Style");
            // The ID is Bezeichnung followed by one of the four DateTime suffix constants, e.g.
            // ShortDate plus ProtectedOdd gives ShortDateProtectedOdd. GetStyleID concatenates the
            // same way, so Bezeichnung must be one of the prefixes it uses: DateTime, ShortDate or
            // LongTime.
            Schreiber.WriteAttributeString("ss", "ID", null, (Bezeichnung + (Odd ? (Protected ? DateTimeProtectedOddStyle : DateTimeUnprotectedOddStyle) : (Protected ? DateTimeProtectedEvenStyle : DateTimeUnprotectedEvenStyle))));
            Schreiber.WriteAttributeString("ss", "Name", null, (Bezeichnung + (Odd ? (Protected ? DateTimeProtectedOddStyle : DateTimeUnprotectedOddStyle) : (Protected ? DateTimeProtectedEvenStyle : DateTimeUnprotectedEvenStyle))));
            Schreiber.WriteStartElement("Alignment");

            // Es wird keine Autowidth unterstützt, deswegen zentriert
            Schreiber.WriteAttributeString("ss", "Horizontal", null, "Center");
            Schreiber.WriteAttributeString("ss", "Vertical", null, "Bottom");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Borders");
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Left");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Top");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Right");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Bottom");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
            Schreiber.WriteElementString("Font", null);
            Schreiber.WriteStartElement("Interior");
            HintergrundFarbeFormatieren(Schreiber, Odd);
            Schreiber.WriteAttributeString("ss", "Pattern", null, "Solid");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("NumberFormat");

            // Format is written as the ss:Format value unchanged, so it may be a named format such
            // as Short Date or an explicit pattern such as HH:mm:ss.
            Schreiber.WriteAttributeString("ss", "Format", null, Format);
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Protection");
            Schreiber.WriteAttributeString("ss", "Protected", null, (Protected ? "1" : "0"));
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
        }

        /// <summary>
        /// Decimal style for decimal, float and double values: right-aligned, with the same border,
        /// stripe and protection layout as the other value styles and a fixed number of decimal
        /// places.
        /// </summary>
        private static void DecimalStyleErstellen(System.Xml.XmlWriter Schreiber, bool Odd, bool Protected)
        {
            Schreiber.WriteStartElement("Style");
            Schreiber.WriteAttributeString("ss", "ID", null, (Odd ? (Protected ? DecimalProtectedOddStyle : DecimalUnprotectedOddStyle) : (Protected ? DecimalProtectedEvenStyle : DecimalUnprotectedEvenStyle)));
            Schreiber.WriteAttributeString("ss", "Name", null, (Odd ? (Protected ? DecimalProtectedOddStyle : DecimalUnprotectedOddStyle) : (Protected ? DecimalProtectedEvenStyle : DecimalUnprotectedEvenStyle)));
            Schreiber.WriteStartElement("Alignment");
            Schreiber.WriteAttributeString("ss", "Horizontal", null, "Right");
            Schreiber.WriteAttributeString("ss", "Vertical", null, "Bottom");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Borders");
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Left");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Top");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Right");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Bottom");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
            Schreiber.WriteElementString("Font", null);
            Schreiber.WriteStartElement("Interior");
            HintergrundFarbeFormatieren(Schreiber, Odd);
            Schreiber.WriteAttributeString("ss", "Pattern", null, "Solid");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("NumberFormat");
            // Four fixed decimal places: 2.5 is shown as 2.5000 and 1.23456 as 1.2346; the stored
            // cell value keeps its full precision.
            Schreiber.WriteAttributeString("ss", "Format", null, "0.0000");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Protection");
            Schreiber.WriteAttributeString("ss", "Protected", null, (Protected ? "1" : "0"));
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
        }

        /// <summary>
        /// Fallback style for strings, DBNull and every type GetStyleID does not match. It sets
        /// only vertical alignment, so horizontal alignment is left to the spreadsheet's default.
        /// </summary>
        private static void DefaultStyleErstellen(System.Xml.XmlWriter Schreiber, bool Odd, bool Protected)
        {
            Schreiber.WriteStartElement("Style");
            Schreiber.WriteAttributeString("ss", "ID", null, (Odd ? (Protected ? DefaultProtectedOddStyle : DefaultUnprotectedOddStyle) : (Protected ? DefaultProtectedEvenStyle : DefaultUnprotectedEvenStyle)));
            Schreiber.WriteAttributeString("ss", "Name", null, (Odd ? (Protected ? DefaultProtectedOddStyle : DefaultUnprotectedOddStyle) : (Protected ? DefaultProtectedEvenStyle : DefaultUnprotectedEvenStyle)));
            Schreiber.WriteStartElement("Alignment");
            Schreiber.WriteAttributeString("ss", "Vertical", null, "Bottom");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Borders");
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Left");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Top");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Right");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Bottom");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
            Schreiber.WriteElementString("Font", null);
            Schreiber.WriteStartElement("Interior");
            HintergrundFarbeFormatieren(Schreiber, Odd);
            Schreiber.WriteAttributeString("ss", "Pattern", null, "Solid");
            Schreiber.WriteEndElement();
            Schreiber.WriteElementString("NumberFormat", null);
            Schreiber.WriteStartElement("Protection");
            Schreiber.WriteAttributeString("ss", "Protected", null, (Protected ? "1" : "0"));
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
        }

        /// <summary>
        /// Return Datentyp gemäß spezifischere .NET DataTypes
        /// </summary>
        /// <param name="Wert"></param>
        /// <returns></returns>
        private static string GetDatentyp(object Wert)
        {
            // Maps a CLR value to a SpreadsheetML Data Type. Types not listed here fall through to
            // "String" and are written as text. This list must agree with
            // GetStyleID, or a cell's Type and style will disagree.
            if (Wert is int || Wert is long || Wert is byte || Wert is short || Wert is decimal || Wert is float || Wert is double)
                return "Number";
            // A bool is typed Boolean; its cell text comes from SonderwertFormatieren as 0 or 1.
            if (Wert is bool)
                return "Boolean";
            // A TimeSpan is typed DateTime as well, because SonderwertFormatieren turns it into a
            // full date-time on today's date.
            if (Wert is DateTime || Wert is TimeSpan)
                return "DateTime";
            // Strings, DBNull and any other type, including unsigned integers, are written as
            // String cells.
            return "String";
        }

        /// <summary>
        /// Maps a cell value to the ID of one of the styles written in the Styles block. Index is
        /// the sheet row number and decides the stripe, and Protect picks the locked or unlocked
        /// variant. ZpColTyp is the column's SubTyp extended property; it is read only for DateTime
        /// values and may be null.
        /// </summary>
        private static string GetStyleID(object Wert, int Index, bool Protect, object ZpColTyp)
        {
            // Example: Index 2 is even, so an int value with Protect false yields
            // IntegerUnprotectedEven, and Index 3 yields IntegerUnprotectedOdd. Even IDs name the
            // styles created with Odd false, so parity here and in the style helpers line up.
            bool even = Index % 2 == 0;
            // These groups split GetDatentyp's Number types into whole and fractional ones; an
            // integral type not listed, such as uint, reaches the Default branch here, just as
            // GetDatentyp types it as String.
            if (Wert is int || Wert is long || Wert is byte || Wert is short)
            {
                if (even)
                    return Protect ? ExcelExportXml.IntegerProtectedEvenStyle : ExcelExportXml.IntegerUnprotectedEvenStyle;
                return Protect ? ExcelExportXml.IntegerProtectedOddStyle : ExcelExportXml.IntegerUnprotectedOddStyle;
            }
            else if (Wert is decimal || Wert is float || Wert is double)
            {
                if (even)
                    return Protect ? ExcelExportXml.DecimalProtectedEvenStyle : ExcelExportXml.DecimalUnprotectedEvenStyle;
                return Protect ? ExcelExportXml.DecimalProtectedOddStyle : ExcelExportXml.DecimalUnprotectedOddStyle;
            }
            else if (Wert is bool)
            {
                if (even)
                    return Protect ? ExcelExportXml.BooleanProtectedEvenStyle : ExcelExportXml.BooleanUnprotectedEvenStyle;
                return Protect ? ExcelExportXml.BooleanProtectedOddStyle : ExcelExportXml.BooleanUnprotectedOddStyle;
            }
            else if (Wert is DateTime)
            {
                // ZpColTyp is unboxed to ZephirColumnTypes, so when it is set it must hold a value
                // of that enum. DATE selects the ShortDate prefix, and anything else or null
                // selects the DateTime prefix. Example: a DATE column on row 3 with Protect false
                // gives ShortDateUnprotectedOdd.
                string dateFormat = ZpColTyp != null && (WindowsControlLibrary.BaseControls.ListViewControl.ZephirColumnTypes)ZpColTyp == WindowsControlLibrary.BaseControls.ListViewControl.ZephirColumnTypes.DATE ? "ShortDate" : "DateTime";

                if (even)
                    return dateFormat + (Protect ? ExcelExportXml.DateTimeProtectedEvenStyle : ExcelExportXml.DateTimeUnprotectedEvenStyle);
                return dateFormat + (Protect ? ExcelExportXml.DateTimeProtectedOddStyle : ExcelExportXml.DateTimeUnprotectedOddStyle);
            }
            else if (Wert is TimeSpan)
            {
                // Time spans always get the LongTime prefix, whatever the column's SubTyp holds.
                string timeFormat = "LongTime";

                if (even)
                    return timeFormat + (Protect ? ExcelExportXml.DateTimeProtectedEvenStyle : ExcelExportXml.DateTimeUnprotectedEvenStyle);
                return timeFormat + (Protect ? ExcelExportXml.DateTimeProtectedOddStyle : ExcelExportXml.DateTimeUnprotectedOddStyle);
            }
            else
            {
                // Strings, DBNull and unmatched types get the Default IDs, again split by row
                // parity and Protect.
                if (even)
                    return Protect ? ExcelExportXml.DefaultProtectedEvenStyle : ExcelExportXml.DefaultUnprotectedEvenStyle;
                return Protect ? ExcelExportXml.DefaultProtectedOddStyle : ExcelExportXml.DefaultUnprotectedOddStyle;
            }
        }

        /// <summary>
        /// Writes the pane settings straight into the caller's open WorksheetOptions element and
        /// opens and closes only its own Panes structure, so it must be called after that element
        /// is opened and before it is closed.
        /// </summary>
        private static void HeaderFixieren(System.Xml.XmlWriter Schreiber)
        {
            Schreiber.WriteElementString("Selected", null);
            Schreiber.WriteElementString("FreezePanes", "1");
            Schreiber.WriteElementString("SplitHorizontal", "2");
            Schreiber.WriteElementString("TopRowBottomPane", "2");
            Schreiber.WriteElementString("ActivePane", "2");
            // One Pane entry per pane, numbered 1 and 2, each with its own active row and column.
            Schreiber.WriteStartElement("Panes");
            Schreiber.WriteStartElement("Pane");
            Schreiber.WriteElementString("Number", "1");
            Schreiber.WriteElementString("ActiveRow", "1");
            Schreiber.WriteElementString("ActiveCol", "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Pane");
            Schreiber.WriteElementString("Number", "2");
            Schreiber.WriteElementString("ActiveRow", "2");
            Schreiber.WriteElementString("ActiveCol", "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
        }

        /// <summary>
        /// Header style: bold font, a fixed interior color instead of the row-parity color, and the
        /// usual four thin borders. The Protected argument only sets the Protection flag, and the
        /// export passes false.
        /// </summary>
        private static void HeaderStyleErstellen(System.Xml.XmlWriter Schreiber, bool Protected)
        {
            Schreiber.WriteStartElement("Style");
            Schreiber.WriteAttributeString("ss", "ID", null, HeaderStyle);
            Schreiber.WriteAttributeString("ss", "Name", null, HeaderStyle);
            Schreiber.WriteStartElement("Alignment");
            Schreiber.WriteAttributeString("ss", "Vertical", null, "Bottom");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Borders");
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Left");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Top");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Right");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Bottom");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Font");
            Schreiber.WriteAttributeString("ss", "Bold", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Interior");
            Schreiber.WriteAttributeString("ss", "Color", null, "#4598db");
            Schreiber.WriteAttributeString("ss", "Pattern", null, "Solid");
            Schreiber.WriteEndElement();
            Schreiber.WriteElementString("NumberFormat", null);
            Schreiber.WriteStartElement("Protection");
            Schreiber.WriteAttributeString("ss", "Protected", null, (Protected ? "1" : "0"));
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
        }

        /// <summary>
        /// Erstellt Zeilen gerade ungerade für Schönheit :)
        /// </summary>
        /// <param name="Schreiber">The Schreiber.</param>
        /// <param name="Odd">if set to <c>true</c> [odd].</param>
        private static void HintergrundFarbeFormatieren(System.Xml.XmlWriter Schreiber, bool Odd)
        {
            // Writes only the ss:Color attribute, so it must be called while an Interior start tag
            // is open. Odd and even rows get two different fixed colors, which produces the
            // stripes in every style that calls it.
            Schreiber.WriteAttributeString("ss", "Color", null, (Odd ? "#c8c8c8" : "#e1e1e1"));
        }

        /// <summary>
        /// Integer style for int, long, byte and short values: right-aligned, using the General
        /// Number named format, with the same border, stripe and protection layout as the other
        /// value styles.
        /// </summary>
        private static void IntegerStyleErstellen(System.Xml.XmlWriter Schreiber, bool Odd, bool Protected)
        {
            Schreiber.WriteStartElement("Style");
            Schreiber.WriteAttributeString("ss", "ID", null, (Odd ? (Protected ? IntegerProtectedOddStyle : IntegerUnprotectedOddStyle) : (Protected ? IntegerProtectedEvenStyle : IntegerUnprotectedEvenStyle)));
            Schreiber.WriteAttributeString("ss", "Name", null, (Odd ? (Protected ? IntegerProtectedOddStyle : IntegerUnprotectedOddStyle) : (Protected ? IntegerProtectedEvenStyle : IntegerUnprotectedEvenStyle)));
            Schreiber.WriteStartElement("Alignment");
            Schreiber.WriteAttributeString("ss", "Horizontal", null, "Right");
            Schreiber.WriteAttributeString("ss", "Vertical", null, "Bottom");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Borders");
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Left");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Top");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Right");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Border");
            Schreiber.WriteAttributeString("ss", "Position", null, "Bottom");
            Schreiber.WriteAttributeString("ss", "Color", null, "#000000");
            Schreiber.WriteAttributeString("ss", "LineStyle", null, "Continuous");
            Schreiber.WriteAttributeString("ss", "Weight", null, "1");
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
            Schreiber.WriteElementString("Font", null);
            Schreiber.WriteStartElement("Interior");
            HintergrundFarbeFormatieren(Schreiber, Odd);
            Schreiber.WriteAttributeString("ss", "Pattern", null, "Solid");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("NumberFormat");
            Schreiber.WriteAttributeString("ss", "Format", null, "General Number");
            Schreiber.WriteEndElement();
            Schreiber.WriteStartElement("Protection");
            Schreiber.WriteAttributeString("ss", "Protected", null, (Protected ? "1" : "0"));
            Schreiber.WriteEndElement();
            Schreiber.WriteEndElement();
        }

        /// <summary>
        /// LongTime variant used for TimeSpan values. Their cell text carries today's date, and the
        /// HH:mm:ss format shows only the time of day.
        /// </summary>
        private static void LongTimeStyleErstellen(System.Xml.XmlWriter Schreiber, bool Odd, bool Protected)
        {
            DateTimeStyleErstellen(Schreiber, Odd, Protected, "LongTime", "HH:mm:ss");
        }

        /// <summary>
        /// Erstellt eine neue temporäre Excel Datei welche einfach dazu verwendet  werden dafür gedacht ist in Ole Bzw. Ado Net gelesen zu werden, danach ist sofort wieder zu releasen
        /// </summary>
        /// <param name="DT"></param>
        public static void SchreibeDataTableInExcelDatei(System.Data.DataTable DT, string Dateiname)
        {
            // ReSharper disable once PossibleNullReferenceException
            object objExcelApp = Activator.CreateInstance(System.Type.GetTypeFromProgID("Excel.Application"));
            // via System.Activator.CreateInstance


            object objworkbooks = objExcelApp.GetType().InvokeMember("Workbooks", BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.OptionalParamBinding, null, objExcelApp, new object[] { });
            // Workbooks.Add, Sheets and Sheets.Add are late-bound calls through IDispatch; the
            // empty argument arrays with OptionalParamBinding let each call run with its optional
            // parameters omitted. These calls and the application start-up sit before the try, so
            // failures here propagate as the original exception with no cleanup.
            object objworkbook = objworkbooks.GetType().InvokeMember("Add", BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding, null, objworkbooks, new object[] { });
            object objSheets = objworkbook.GetType().InvokeMember("Sheets", BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.OptionalParamBinding, null, objworkbook, new object[] { });

            // The new sheet is renamed to DT.TableName below, and ArbeitsblattFüllen's INSERT
            // finds it by that name; the workbook can still contain other sheets besides it.
            object objSheet = objSheets.GetType().InvokeMember("Add", BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding, null, objSheets, new object[] { });


            try
            {
                // If Excel refuses the name, the exception lands in the catch below and comes back
                // as ApplicationException.
                objSheet.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, objSheet, new object[] { DT.TableName });
                // count is the 1-based column index, because Cells(row, column) starts at 1: the
                // first DataColumn goes into Cells(1,1), the second into Cells(1,2), and so on.
                int count = 0;

                foreach (DataColumn dc in DT.Columns)
                {
                    count += 1;



                    // Setzen von Header

                    object objCells = objSheet.GetType().InvokeMember("Cells", BindingFlags.GetProperty | BindingFlags.OptionalParamBinding, null, objSheet, new object[] { 1, count });
                    // Only the header row is filled here; the data rows are added afterwards by
                    // the OLE DB INSERTs in ArbeitsblattFüllen.
                    objCells.GetType().InvokeMember("Value", BindingFlags.SetProperty | BindingFlags.OptionalParamBinding, null, objCells, new object[] { dc.ColumnName });

                }

                // Datei speichern

                objworkbook.GetType().InvokeMember("SaveAs", BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding, null, objworkbook, new object[] { Dateiname });

                // Release der Objekte

                System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheet);
                // References are released from the innermost object outward (sheet, sheets
                // collection, workbook, workbooks list) before Quit is called on the application.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheets);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objworkbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objworkbooks);


                // Quit ends the Excel instance started at the top of this method, after the file
                // has been saved.
                objExcelApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, objExcelApp, new object[] { });
            }
            catch (Exception ex)
            {


                // Same release and Quit sequence as the success path, then the exception is
                // rethrown with only its message as ApplicationException.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheet);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheets);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objworkbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objworkbooks);
                objExcelApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, objExcelApp, new object[] { });
                throw new ApplicationException(ex.Message);

            }



        }

        /// <summary>
        /// ShortDate variant using the named Short Date format; GetStyleID picks it for DateTime
        /// values in columns whose SubTyp is DATE.
        /// </summary>
        private static void ShortDateStyleErstellen(System.Xml.XmlWriter Schreiber, bool Odd, bool Protected)
        {
            DateTimeStyleErstellen(Schreiber, Odd, Protected, "ShortDate", "Short Date");
        }

        /// <summary>
        /// Returns the text to write for DateTime, TimeSpan, string and bool values, and null for
        /// every other type, which tells the caller to write the value itself.
        /// </summary>
        private static string SonderwertFormatieren(object Wert)
        {
            if (Wert is DateTime)
            {
                // The quoted separators keep - and : literal instead of culture-dependent, giving
                // the yyyy-MM-ddTHH:mm:ss form the DateTime cell type expects; fractions of
                // seconds and any time zone are dropped.
                return ((DateTime)Wert).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss");
            }
            else if (Wert is TimeSpan)
            {
                // The span is added to today's midnight, so 01:30:00 becomes today's date with
                // T01:30:00. A span of one day or more moves to a later date, and the LongTime
                // format still shows only the time of day, so 1.02:00:00 shows as 02:00:00.
                return DateTime.Now.Date.Add((TimeSpan)Wert).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss");
            }
            else if (Wert is string)
            {
                // Line breaks become literal backslash sequences: for a\r\nb the first Replace
                // gives a, CR, \n, b, and the second turns CR\n into \r\n, so the cell shows the
                // text a\r\nb on one line.
                return Wert.ToString().Replace("\n", "\\n").Replace("\r\\n", "\\r\\n");
            }
            else if (Wert is bool)
            {
                // The Boolean cell type takes 0 or 1, so false is written as 0 and true as 1.
                if (!(bool)Wert)
                    return "0";

                return "1";
            }

            // null means no special form; the caller then passes the original object to
            // WriteValue.
            return null;
        }
    }
}
