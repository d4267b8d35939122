/*
 * Exports ADO.NET data to Excel in two independent ways. ArbeitsblattFüllen first calls
 * SchreibeDataTableInExcelDatei, which starts Excel through COM and saves a workbook holding one
 * sheet named after the table, with only a header row of column names. It then reopens that file
 * through the ACE OLE DB provider and inserts every DataRow with a parameterized INSERT.
 * DatenexportExcelXML needs no Excel instance: it streams a whole DataSet as SpreadsheetML XML,
 * one worksheet per DataTable, and uses GetDatentyp and DatumFormatieren to choose each cell's
 * type and text.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;

namespace ReWeModul.Buchung.Export
{
    public class ExcelExportXml
    {
        /// <summary>
        /// Every member is static, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private ExcelExportXml()
        {
        }

        /// <summary>
        /// Returns true once all rows are inserted. Any failure throws instead, so false is never
        /// returned. The sheet name, the header row and the table name in the INSERT all come from
        /// DT, which is what lets "[TableName$]" address the sheet the COM step just created.
        /// </summary>
        public static Boolean ArbeitsblattFüllen(DataTable DT, String Filename)
        {
            Boolean success;

            try
            {
                // Must run first, because it creates and saves the file and the sheet, and its
                // header row supplies the column names that the INSERT below refers to.
                SchreibeDataTableInExcelDatei(DT, Filename);
                OleDbConnection myExcelConnection = new OleDbConnection(ConnectionStringBilden(Filename));
                myExcelConnection.Open();
                StringBuilder valueString = new StringBuilder(") VALUES (");
                int columncount = DT.Columns.Count;
                // With the Excel OLE DB provider, the "$" suffix in "[Name$]" addresses a
                // worksheet by its name.
                StringBuilder insert = new StringBuilder("INSERT INTO  [");
                insert.Append(DT.TableName);
                insert.Append("$] (");

                // Column names go into the SQL in square brackets, and values are bound as positional "?"
                // parameters. For three columns this gives "INSERT INTO [T$] ([A],[B],[C]) VALUES
                // (?,?,?)".
                for (int i = 0; i < columncount; i++)
                {
                    insert.Append("[").Append(DT.Columns[i].ColumnName).Append("]");
                    valueString.Append("?");

                    if (i < columncount - 1)
                    {
                        insert.Append(",");
                        valueString.Append(",");
                    }
                }
                insert.Append(valueString.ToString());
                insert.Append(")");

                String myInsert = insert.ToString();
                // Each row gets its own command with fresh parameters. OLE DB binds "?"
                // placeholders by position, so adding the parameters in DT.Columns order matches
                // the column list built above; the parameter names play no part in binding.
                foreach (DataRow b in DT.Rows)
                {
                    OleDbCommand myInsertCommand = new OleDbCommand(myInsert, myExcelConnection);
                    foreach (DataColumn c in DT.Columns)
                    {
                        myInsertCommand.Parameters.Add(new OleDbParameter(c.ColumnName, b[c]));
                    }
                    myInsertCommand.ExecuteNonQuery();
                }
                myExcelConnection.Close();
                success = true;
            }
            catch (Exception e)
            {
                // Only the message is kept; the original exception type and stack trace are not
                // passed on.
                throw new ApplicationException(e.Message);
            }
            return success;
        }

        /// <summary>
        /// Builds an ACE OLE DB 12.0 connection string with "Excel 12.0" extended properties,
        /// placing Filename into Data Source exactly as given.
        /// </summary>
        private static string ConnectionStringBilden(string Filename)
        {
            return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Filename + ";Extended Properties=\"Excel 12.0\"";
        }

        /// <summary>
        /// Writes DS to Filename as an XML spreadsheet, and the mso-application processing
        /// instruction marks it as one Excel opens. Each DataTable becomes a Worksheet named after
        /// the table. Its first Row holds the column names and is followed by one Row per DataRow.
        /// </summary>
        public static void DatenexportExcelXML(DataSet DS, String Filename)
        {
            XmlTextWriter xtw = new XmlTextWriter(Filename, Encoding.UTF8);
            xtw.Formatting = Formatting.Indented;

            xtw.WriteStartDocument();
            xtw.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");

            // Workbook
            xtw.WriteStartElement("Workbook", "urn:schemas-microsoft-com:office:spreadsheet");
            // These declarations bind the o, x, ss and html prefixes. The prefixed attributes
            // written later, such as ss:Name and x:FullRows, resolve against them.
            xtw.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
            xtw.WriteAttributeString("xmlns", "x", null, "urn:schemas-microsoft-com:office:excel");
            xtw.WriteAttributeString("xmlns", "ss", null, "urn:schemas-microsoft-com:office:spreadsheet");
            xtw.WriteAttributeString("xmlns", "html", null, "http://www.w3.org/TR/REC-html40");

            // DocumentProperties
            xtw.WriteStartElement("DocumentProperties", "urn:schemas-microsoft-com:office:office");
            // diverse Properties setzen...
            xtw.WriteElementString("Author", Environment.UserName);
            xtw.WriteElementString("LastAuthor", Environment.UserName);
            xtw.WriteElementString("Created", DateTime.Now.ToString("u") + "Z");
            xtw.WriteElementString("Company", "Unknown");
            xtw.WriteElementString("Version", "11.8122");
            xtw.WriteEndElement();

            // ExcelWorkbook
            xtw.WriteStartElement("ExcelWorkbook", "urn:schemas-microsoft-com:office:excel");
            // diverse Properties setzen...
            xtw.WriteElementString("WindowHeight", "13170");
            xtw.WriteElementString("WindowWidth", "17580");
            xtw.WriteElementString("WindowTopX", "120");
            xtw.WriteElementString("WindowTopY", "60");
            xtw.WriteElementString("ProtectStructure", "False");
            xtw.WriteElementString("ProtectWindows", "False");
            xtw.WriteEndElement();

            // Only one style is defined, with ss:ID "Default", and no cell refers to any other
            // style.
            xtw.WriteStartElement("Styles");
            // Style: Normal
            xtw.WriteStartElement("Style");
            xtw.WriteAttributeString("ss", "ID", null, "Default");
            xtw.WriteAttributeString("ss", "Name", null, "Normal");
            xtw.WriteStartElement("Alignment");
            xtw.WriteAttributeString("ss", "Vertical", null, "Bottom");
            xtw.WriteEndElement();
            xtw.WriteElementString("Borders", null);
            xtw.WriteElementString("Font", null);
            xtw.WriteElementString("Interior", null);
            xtw.WriteElementString("NumberFormat", null);
            xtw.WriteElementString("Protection", null);
            xtw.WriteEndElement();
            // Ende Style
            xtw.WriteEndElement();

            // Einträge des DataSet erläutern. Schleife außerhalb Table heißt: ins DataSet gibt es mehrere Tables, diese
            // als separates Worksheet in der Excelmappe anzeigen.

            foreach (DataTable t in DS.Tables)
            {
                // Worksheet
                xtw.WriteStartElement("Worksheet");
                xtw.WriteAttributeString("ss", "Name", null, t.TableName);

                // Table
                xtw.WriteStartElement("Table");
                // Example: a table with 4 columns and 10 rows gives ExpandedColumnCount 4 and
                // ExpandedRowCount 11.
                xtw.WriteAttributeString("ss", "ExpandedColumnCount", null, t.Columns.Count.ToString());
                // Zeilenanzahl: Anzahl Zeilen Table + 1 (wg. 1. Zeile = Spaltennamen)
                xtw.WriteAttributeString("ss", "ExpandedRowCount", null, (t.Rows.Count + 1).ToString());
                xtw.WriteAttributeString("x", "FullColumns", null, "1");
                xtw.WriteAttributeString("x", "FullRows", null, "1");
                xtw.WriteAttributeString("ss", "DefaultColumnWidth", null, "60");

                // Each column name becomes a String cell in column order. That is the same order
                // as ItemArray below, so values line up under their names.
                xtw.WriteStartElement("Row");
                // Spaltennamen Excel schreiben:
                foreach (DataColumn t2 in t.Columns)
                {
                    xtw.WriteStartElement("Cell");
                    xtw.WriteStartElement("Data");
                    xtw.WriteAttributeString("ss", "Type", null, "String");
                    xtw.WriteValue(t2.ColumnName);
                    xtw.WriteEndElement();
                    xtw.WriteEndElement();
                }
                xtw.WriteEndElement();

                // Row Daten
                foreach (DataRow r in t.Rows)
                {
                    xtw.WriteStartElement("Row");
                    // ItemArray holds one value per column in column order, so every data row has
                    // as many cells as the header.
                    foreach (object o in r.ItemArray)
                    {
                        xtw.WriteStartElement("Cell");
                        xtw.WriteStartElement("Data");

                        // Int32, Int64 and Decimal values are typed Number. Everything else,
                        // including Double and DateTime, is typed String, and a DateTime is
                        // written as its short date text instead of the raw value.
                        String Datentyp = GetDatentyp(o);
                        String Datum = null;
                        Datum = DatumFormatieren(o);
                        // A value whose ToString is empty, such as DBNull or an empty string,
                        // becomes an empty String cell. A null in a numeric column therefore never
                        // yields an empty Number cell.
                        if (!String.IsNullOrEmpty(o.ToString()))
                        {
                            xtw.WriteAttributeString("ss", "Type", null, Datentyp);
                            if (Datum != null)
                            {
                                xtw.WriteValue(Datum);
                            }
                            else
                            {
                                xtw.WriteValue(o);
                            }
                        }
                        else
                        {
                            xtw.WriteAttributeString("ss", "Type", null, "String");
                            xtw.WriteValue("");
                        }
                        // /Data
                        xtw.WriteEndElement();
                        // /Cell
                        xtw.WriteEndElement();
                    }
                    // /Row
                    xtw.WriteEndElement();
                }
                // /Table
                xtw.WriteEndElement();

                // The page setup, pane and protection options written here are the same for every
                // table.
                xtw.WriteStartElement("WorksheetOptions", "urn:schemas-microsoft-com:office:excel");
                xtw.WriteStartElement("PageSetup");
                xtw.WriteStartElement("Header");
                xtw.WriteAttributeString("x", "Margin", null, "0.4921259845");
                xtw.WriteEndElement(); // Header
                xtw.WriteStartElement("Footer");
                xtw.WriteAttributeString("x", "Margin", null, "0.4921259845");
                xtw.WriteEndElement(); // Footer
                xtw.WriteStartElement("PageMargins");
                xtw.WriteAttributeString("x", "Bottom", null, "0.984251969");
                xtw.WriteAttributeString("x", "Left", null, "0.78740157499999996");
                xtw.WriteAttributeString("x", "Right", null, "0.78740157499999996");
                xtw.WriteAttributeString("x", "Top", null, "0.984251969");
                xtw.WriteEndElement(); // PageMargins
                xtw.WriteEndElement();

                xtw.WriteElementString("Selected", null);

                xtw.WriteStartElement("Panes");
                xtw.WriteStartElement("Pane");
                xtw.WriteElementString("Number", "1");
                xtw.WriteElementString("ActiveRow", "1");
                xtw.WriteElementString("ActiveCol", "1");
                xtw.WriteEndElement(); // Pane
                xtw.WriteEndElement(); // Panes

                xtw.WriteElementString("ProtectObjects", "False");
                xtw.WriteElementString("ProtectScenarios", "False");

                xtw.WriteEndElement(); //WorksheetOptions
                xtw.WriteEndElement(); //worksheet
            }
            xtw.WriteEndElement(); // Workbook

            xtw.Flush();
            xtw.Close();
        }

        /// <summary>
        /// A DateTime is returned as ToShortDateString text, which follows the current thread
        /// culture; any other value gives null. The caller treats null as "write the value itself".
        /// </summary>
        private static String DatumFormatieren(Object Wert)
        {
            // siehe Zell- bzw. Spaltenformatierung im ExcelXML
            // ohne diese Anpassung können Datumsangaben nicht korrekt gelesen werden.
            if (Wert is DateTime)
                return ((DateTime)Wert).ToShortDateString();
            return null;
        }

        /// <summary>
        /// Only Int32, Int64 and Decimal count as Number; Int16, Single, Double and any other type
        /// fall back to String.
        /// </summary>
        private static string GetDatentyp(Object Wert)
        {
            if (Wert is Int32 || Wert is Int64 || Wert is Decimal)
            {
                return "Number";
            }
            else
                return "String";
        }

        /// <summary>
        /// Uses late-bound COM through the "Excel.Application" ProgID, so Excel must be registered
        /// on the machine but no interop assembly is referenced. Creates a workbook, adds a sheet
        /// named DT.TableName, writes only the column names into row 1 and saves to Filename; no
        /// data rows are written here.
        /// </summary>
        public static void SchreibeDataTableInExcelDatei(DataTable DT, String Filename)
        {
            //Create a Excel Sheet

            Object objApp = Activator.CreateInstance(System.Type.GetTypeFromProgID("Excel.Application"));
            // Going by the calls, objBook holds the Workbooks collection, objSheets the new
            // workbook from Workbooks.Add, objSheets1 that workbook's Sheets collection and
            // objSheets2 the worksheet returned by Sheets.Add.
            Object objBook = objApp.GetType().InvokeMember("Workbooks", BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.OptionalParamBinding, null, objApp, new object[] { });
            Object objSheets = objBook.GetType().InvokeMember("Add", BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding, null, objBook, new object[] { });
            Object objSheets1 = objSheets.GetType().InvokeMember("Sheets", BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.OptionalParamBinding, null, objSheets, new object[] { });
            Object objSheets2 = objSheets1.GetType().InvokeMember("Add", BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding, null, objSheets1, new object[] { });
            // The sheet takes the table's name so that the later OLE DB INSERT into "[TableName$]"
            // finds it.
            objSheets2.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, objSheets2, new object[] { DT.TableName });
            try
            {
                // Excel cell indices start at 1, so c is incremented before use: the first column
                // goes to Cells(1, 1), the second to Cells(1, 2).
                int c = 0;


                foreach (DataColumn cl in DT.Columns)
                {
                    c++;
                    //Get the Range from Cell(1, c)
                    Object objRange;
                    objRange = objSheets2.GetType().InvokeMember("Cells", BindingFlags.GetProperty | BindingFlags.OptionalParamBinding, null, objSheets2, new object[] { 1, c });

                    //Enter the column name in that range in Excel
                    objRange.GetType().InvokeMember("Value", BindingFlags.SetProperty | BindingFlags.OptionalParamBinding, null, objRange, new object[] { cl.ColumnName });
                }

                objSheets.GetType().InvokeMember("SaveAs", BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding, null, objSheets, new object[] { Filename });

                // The COM references are released from the worksheet outward, and then Excel is
                // told to Quit. The catch block repeats the same cleanup before rethrowing with
                // the message only.
                Marshal.ReleaseComObject(objSheets2);
                Marshal.ReleaseComObject(objSheets1);
                Marshal.ReleaseComObject(objSheets);
                Marshal.ReleaseComObject(objBook);
                objApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, objApp, new object[] { });
            }
            catch (Exception ex)
            {
                Marshal.ReleaseComObject(objSheets2);
                Marshal.ReleaseComObject(objSheets1);
                Marshal.ReleaseComObject(objSheets);
                Marshal.ReleaseComObject(objBook);
                objApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, objApp, new object[] { });
                throw new ApplicationException(ex.Message);
            }
        }
    }
}
