/*
 * Wraps one Excel automation instance for building, reading and saving workbooks. The constructors
 * start Excel, and the second one also opens a file, so myWorkBook is set. Later calls share the
 * fields myApp, myWorkBook and mySheet. AddWorkSheet, SaveWorkBook and LeereSheetsEntfernen first
 * create a default workbook when none exists, while GetSheetNames, SetAktSheet and both Sheets
 * methods expect one already. GetSheetNames and SetAktSheet report failures through VerweisManager
 * instead of throwing, and Close ends the cycle by quitting Excel and releasing the COM
 * references.
 */
using Daten;

using Microsoft.Office.Interop.Excel;

using System;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WindowsControlLibrary.Export.Excel
{
    public class ExcelConnection
    {
        private Application myApp;
        private Workbook myWorkBook;
        /// <summary>
        /// Current sheet, set by SetAktSheet or AddWorkSheet. It stays null until one of them
        /// succeeds.
        /// </summary>
        private Worksheet mySheet;
        private Microsoft.Office.Interop.Excel.Range myRange;

        public ExcelConnection()
        {
            // Creates Excel by its COM CLSID through late activation. DisplayAlerts is turned off
            // so dialogs do not block automation.
            Type type = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
            myApp = (Application)Activator.CreateInstance(type);
            myApp.DisplayAlerts = false;
        }

        /// <summary>
        /// Runs this() first, so Excel is started before the file opens. The arguments follow the
        /// positional order of Workbooks.Open, and schreibgeschützt fills the ReadOnly slot.
        /// </summary>
        public ExcelConnection(string pfad, bool schreibgeschützt)
            : this()
        {
            myWorkBook = myApp.Workbooks.Open(
                pfad,
                0,                    // UpdateLinks
                schreibgeschützt,     // ReadOnly
                5,
                "",
                "",
                true,
                Microsoft.Office.Interop.Excel.XlPlatform.xlWindows,
                "\t",
                false,
                false,
                0,
                true,
                1,
                0);
        }

        /// <summary>
        /// Closes without saving and quits Excel, then releases the COM references so the Excel
        /// process can end. This needs an open workbook, or the first call throws.
        /// </summary>
        public void Close()
        {
            myWorkBook.Close(false, null, System.Type.Missing);
            myApp.Quit();
            // References are released child before parent: range and sheet first, then workbook,
            // then application.
            if (myRange != null)
                NAR(myRange);
            if (mySheet != null)
                NAR(mySheet);
            NAR(myWorkBook);
            NAR(myApp);
            // Forces a collection so that any remaining runtime wrappers still pointing at Excel
            // objects are finalized.
            System.GC.Collect();
        }

        private void NAR(object o)
        {
            try
            {
                // An exception from the release is swallowed, so one failed release does not stop
                // the rest of Close.
                Marshal.ReleaseComObject(o);
            }
            catch { }
            finally
            {
                // This only clears the local parameter. The caller's field still holds the
                // released object.
                o = null;
            }
        }

        public string[] GetSheetNames()
        {
            try
            {
                // The count sizes the array, and i is then reused as the write index, so names
                // keep workbook order. On error the method returns null, which callers must
                // handle.
                int i = myWorkBook.Sheets.Count;
                string[] sheets = new string[i];
                i = 0;
                foreach (Worksheet sh in myWorkBook.Sheets)
                {
                    sheets[i] = sh.Name;
                    i++;
                }
                return sheets;
            }
            catch (Exception e)
            {
                VerweisManager.SendeAusnahme(e, "Error while reading Excel sheet");
                return null;
            }
        }

        public void SetAktSheet(string sheetname)
        {
            try
            {
                foreach (Worksheet sheet in myWorkBook.Sheets)
                {
                    // Names are compared with exact, case-sensitive ==. If no sheet matches,
                    // mySheet keeps its previous value.
                    if (sheet.Name == sheetname)
                    {
                        mySheet = sheet;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                VerweisManager.SendeAusnahme(e, "Error while setting the actual sheet");
            }
        }

        public Microsoft.Office.Interop.Excel.Workbook AddWorkBook(object template)
        {
            // With Missing.Value as template Excel creates a default workbook. The new workbook
            // replaces myWorkBook, and the old reference is dropped without closing it.
            myWorkBook = myApp.Workbooks.Add(template);
            return myWorkBook;
        }

        public Worksheet AddWorkSheet()
        {
            if (myWorkBook == null)
                AddWorkBook(System.Reflection.Missing.Value);
            // With Before and After missing, Excel inserts the sheet before the active one, and
            // the new sheet becomes the current sheet.
            return mySheet = (Worksheet)(myWorkBook.Sheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing));
        }

        public void SaveWorkBook(string filename, int filterindex)
        {
            if (myWorkBook == null)
                AddWorkBook(System.Reflection.Missing.Value);
            // A filterindex of 1 saves in the Open XML workbook format, and any other value, such
            // as 2, gives xlWorkbookNormal.
            myWorkBook.SaveAs(filename,
                filterindex == 1 ? XlFileFormat.xlOpenXMLWorkbook : XlFileFormat.xlWorkbookNormal,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        public void LeereSheetsEntfernen()
        {
            if (myWorkBook == null)
                AddWorkBook(System.Reflection.Missing.Value);
            // Deletes at most three sheets from the end, and always keeps at least one.
            int i = 3;
            // Example: with five sheets the loop deletes sheets 5, 4 and 3 and stops when i
            // reaches 0. With two sheets it deletes one and stops at the Count check.
            while (myWorkBook.Sheets.Count > 1)
            {
                ((Worksheet)myWorkBook.Sheets[myWorkBook.Sheets.Count]).Delete();
                i--;
                if (i == 0)
                    break;
            }
        }

        public void SheetsSchützen()
        {
            // Only an empty collection returns early. myWorkBook must already be set.
            if (myWorkBook.Sheets.Count == 0)
                return;
            // Protects each sheet without a password, locking contents and scenarios. Of the Allow
            // flags, only column formatting is permitted.
            foreach (Worksheet ws in myWorkBook.Sheets)
                ws.Protect(null, false, true, true, false, false, true, false, false, false, false, false, false, false, false, false);
        }

        public void SheetsObersteZeileEinfrieren()
        {
            if (myWorkBook.Sheets.Count == 0)
                return;
            foreach (Worksheet ws in myWorkBook.Sheets)
            {
                ws.Activate();
                // Freeze panes act on the active window, so each sheet is activated first.
                // Afterwards the first sheet is activated again.
                ws.Application.ActiveWindow.SplitRow = 1;
                // SplitRow 1 places the split under the first row, so freezing keeps that row
                // visible while scrolling.
                ws.Application.ActiveWindow.FreezePanes = true;
            }
            foreach (Worksheet ws in myWorkBook.Sheets)
            {
                ws.Activate();
                break;
            }

        }

        /// <summary>
        /// Open only means an Excel instance exists. Close does not set myApp to null, so this
        /// still reports Open afterwards.
        /// </summary>
        public System.Data.ConnectionState State
        {
            get
            {
                if (myApp != null)
                    return System.Data.ConnectionState.Open;
                return System.Data.ConnectionState.Closed;
            }
        }

        public Worksheet MySheet
        {
            get { return mySheet; }
        }

        public string SheetName
        {
            // Throws while no sheet has been set.
            get { return mySheet.Name; }
        }

        /// <summary>
        /// The setter only stores the reference. Close releases whatever range is stored here.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Range MyRange
        {
            get
            {
                return myRange;
            }
            set
            {
                myRange = value;
            }
        }

    }
}
