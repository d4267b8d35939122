/*
 * Extends a Windows Forms data grid so that cell reads and writes, DataSet and table changes and
 * finished cell edits are reported through its own events, and replaces the grid's row selection
 * and keyboard navigation. Moving the current cell through CurrentDataGrid3Cell detaches a fixed
 * set of handlers from the old column's edit text box and attaches them to the new one, so text
 * box events reach the shared ZephirDataGrid3CurrentCell. A mouse-up on a read-only cell runs the
 * selection logic, and one on an editable cell makes that cell current. ProcessCmdKey and the text
 * box PreviewKeyDown handler share the CellEventIsRunning flag so that one key press moves the
 * cell only once.
 */
using Daten;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;


namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Stellt einen verbessertes Datenraster dar.
    /// Verbesserung: 
    /// *Alle Events werden bei der Eingabe bzw. Auswahl aufgerufen, nicht erst wenn das Datenraster verlassen wird.
    /// *Man hat die Zelltypen(Header, Inhalt,...), da man weiß in welche Zelle man schreibt, weil man sie angibt.
    /// </summary>
    public class ZephirDataGrid3 : ZephirDataGrid
    {
        /// <summary>
        /// DataSet kept beside the grid's own binding; the table methods below act on it and return
        /// false or null while it is null.
        /// </summary>
        private DataSet dataSet;
        /// <summary>
        /// Disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Raised by LeaveEditMode with the table, the cell position, the old value and the value
        /// now in the cell.
        /// </summary>
        public event EventHandler<ZephirDataGrid3TableContentChageEventArgs> TableContentChange;
        /// <summary>
        /// Raised after InsertDataTableToDataSet, DeleteDataTableFromDataSet or
        /// UpdateDataTableAttDataSet changes dataSet, tagged Insert, Delete or Update.
        /// </summary>
        public event EventHandler<ZephirDataGrid3DataTableChageEventArgs> TableChange;
        /// <summary>
        /// Raised by the DataSetQuelle setter with the new and the previous DataSet.
        /// </summary>
        public event EventHandler<ZephirDataGrid3DataSetChageEventArgs> DataSetChange;
        /// <summary>
        /// Raised on every read and write through the two indexers of this class, including the
        /// reads made inside LeaveEditMode.
        /// </summary>
        public event EventHandler<ZephirDataGrid3CellContentReadAndWriteEventArgs> CellAccess;

        /// <summary>
        /// Receives the forwarded key, mouse, focus, text, resize and validation events of the
        /// attached edit text box; exposed through CurrentCellForCellEvents.
        /// </summary>
        private ZephirDataGrid3CurrentCell zdg3cc = new ZephirDataGrid3CurrentCell();
        /// <summary>
        /// Stays -1 until the first left mouse-down on a cell. From then on, each later mouse-down
        /// on a cell first raises TableContentChange for the cell that was current.
        /// </summary>
        private int LastRowIndex = -1;
        /// <summary>
        /// Direction of the last Ctrl/Shift+arrow extension or range toggle (up or down). Mouse
        /// events and plain navigation keys reset it to none so a new extension starts fresh.
        /// </summary>
        private MSelect sel;
        /// <summary>
        /// Set true by dgtb_PreviewKeyDown after it has already moved the cell for Left, Right or
        /// Return; ProcessCmdKey then skips its own handling of that key once and clears the flag.
        /// </summary>
        private bool CellEventIsRunning;
        /// <summary>
        /// Set by ProcessCmdKey when a key with the Control modifier arrives, cleared by OnKeyUp on
        /// release and by mouse presses outside a cell; read by Get_Pressed_Key.
        /// </summary>
        private bool ControlKeyPressed;
        /// <summary>
        /// Set by OnDoubleClick for the left button and consumed by the next left-button OnMouseUp.
        /// </summary>
        private bool IsDoubleClick;
        /// <summary>
        /// Set by ProcessCmdKey when a key with the Shift modifier arrives, cleared by OnKeyUp on
        /// release and by mouse presses outside a cell; read by Get_Pressed_Key.
        /// </summary>
        private bool ShiftKeyPressed;
        /// <summary>
        /// Row index from the last left mouse-down on a cell, held boxed;
        /// Auswertung_des_OnKlickEvents parses it back with int.Parse(ToString()). Before any such
        /// press it holds 0, i.e. row 0.
        /// </summary>
        private object ActiveControlByMouseDown = 0;
        /// <summary>
        /// Inititalisiert eine neue Instanz der WindowsControlLibrary.BaseControls.ZephirDataGrid3-Klasse.
        /// </summary>
        public ZephirDataGrid3()
        {
            User u;

            InitializeComponent();

            u = User.Current;
	    }

        /// <summary>
        /// Inititalisiert eine neue Instanz der WindowsControlLibrary.BaseControls.ZephirDataGrid3-Klasse.
        /// </summary>
        /// <param name="DS">Das DataSet</param>
        public ZephirDataGrid3(DataSet DS)
            : this()
        {
            // With no current user the DataSet is not stored, so dataSet stays null and the table
            // methods return false or null.
            if (User.Current == null)
                return;
            // Assigned to the field directly, not through DataSetQuelle, so DataSetChange is not
            // raised for the constructor argument.
            this.dataSet = DS;
        }
        /// <summary>
        /// Der Zellenzugriff auf das Datenraster nach Zellinformation
        /// </summary>
        /// <param name="Cell">Die Zelle, bestehend au Zeilenindex und Spaltenindex</param>
        /// <returns>Wert mit der Zellevariable</returns>
        public new object this[DataGridCell Cell]
        {
            get
            {
                object zelle;

                // Read first so the event can report the value; for a read the same value is
                // passed as both old and new value.
                zelle= base[Cell];

                if (this.CellAccess != null)
                {
                    CellAccess(this, new ZephirDataGrid3CellContentReadAndWriteEventArgs(Cell, zelle, zelle, AccessModus.Read));
                }

                return zelle;
            }

            set
            {
                object zelle, NZW;

                zelle = value;
                // The previous value must be captured before the base write overwrites it; the
                // event gets it first and the assigned value second.
                NZW = base[Cell];
                base[Cell] = value;

                if (this.CellAccess != null)
                {
                    // Raised only after the base grid has accepted the value, so a handler that
                    // reads the cell sees the new content.
                    CellAccess(this, new ZephirDataGrid3CellContentReadAndWriteEventArgs(Cell, NZW, zelle, AccessModus.Write));
                }

            }
        }

        /// <summary>
        /// Der Zellenzugriff auf das Datenraster nach Zeilen und Spaltenindex.
        /// </summary>
        /// <param name="RowIndex">Zeilenindex</param>
        /// <param name="ColumIndex">Spaltenindex</param>
        /// <returns>Wert mit der Zellevariable</returns>
        public new object this[int RowIndex, int ColumIndex]
        {
            get
            {
                object zelle;

                // Row comes first here and in the DataGridCell built for the event, matching
                // DataGridCell(row, column).
                zelle = base[RowIndex, ColumIndex];

                if (this.CellAccess != null)
                {
                    CellAccess(this, new ZephirDataGrid3CellContentReadAndWriteEventArgs(new DataGridCell(RowIndex, ColumIndex), zelle, zelle, AccessModus.Read));
                }

                return zelle;
            }

            set
            {
                object zelle, NZW;

                zelle = value;
                // Captured before the write, as in the DataGridCell indexer, so the Write event
                // carries both values.
                NZW = base[RowIndex, ColumIndex];
                base[RowIndex, ColumIndex] = value;

                if (this.CellAccess != null)
                {
                    CellAccess(this, new ZephirDataGrid3CellContentReadAndWriteEventArgs(new DataGridCell(RowIndex, ColumIndex), NZW, zelle, AccessModus.Write));
                }
            }
        }

        /// <summary>
        /// Das momentane DataSet
        /// </summary>
        public DataSet DataSetQuelle
        {
            get
            {
                return dataSet;
            }

            set
            {
                DataSet n;

                // The old DataSet is kept so the event can report both; the order passed is new
                // first, then old.
                n = dataSet;
                dataSet = value;

                if (this.DataSetChange != null)
                {
                    DataSetChange(this, new ZephirDataGrid3DataSetChageEventArgs(value, n));
                }
            }
        }
        /// <summary>
        /// Die ausgewählte zelle des Datenrasters.
        /// </summary>
        public DataGridCell CurrentDataGrid3Cell
        {
            get
            {
                return base.CurrentCell;
            }

            set
            {
                int index;
                List<Control> NZW;

                // Snapshot of the child controls; the edit text box of column c is expected at
                // position firstIndex + c, after the leading scroll bars.
                NZW = new List<Control>(Controls.OfType<Control>());

                // For example, with children [HScrollBar, VScrollBar, box0, box1, box2] the index
                // is 2, so column 1 maps to the entry at position 3.
                index = GetFirstCellIndex(NZW);
                // Detaches the handlers from the old column's box first so that box stops
                // forwarding events. Removing a handler that is not attached is a no-op in .NET,
                // so this is harmless on the first move.
                if ((NZW[base.CurrentCell.ColumnNumber + index]) is DataGridTextBox)
                {
                    EventsRegistrierenUndUnregistrieren((DataGridTextBox)NZW[base.CurrentCell.ColumnNumber + index], false);
                }
                // After this assignment base.CurrentCell reports the new column, so the same
                // expression below points at the new column's box in the same snapshot.
                base.CurrentCell = value;
                if ((NZW[base.CurrentCell.ColumnNumber + index]) is DataGridTextBox)
                {

                    // Attaches the handlers to the box of the new column. Setting the same cell
                    // again detaches and re-attaches, leaving one set of handlers.
                    EventsRegistrierenUndUnregistrieren((DataGridTextBox)NZW[base.CurrentCell.ColumnNumber + index], true);
                }
            }
        }
        /// <summary>
        /// Der Informationsträger über die ausgewählte Zelle und angestoßene Events
        /// </summary>
        public ZephirDataGrid3CurrentCell CurrentCellForCellEvents
        {
            get
            {
                return zdg3cc;
            }

        }
        /// <summary>
        /// Gibt den Wert, ob im Datenraster mehrere Zelle ausgewählt werden dürfen.
        /// </summary>
        [DefaultValue(false)]
        public bool Multiselect { get; set; } = false;
        /// <summary>
        /// Wertet den Mausklick auf das Datenraster aus, um zu sehen, ob Zellen ausgewählt werden dürfen.
        /// </summary>
        /// <param name="OD">Zelle, bei der die Maustaste gedrückt wurde.</param>
        /// <param name="OU">Zelle, bei der die Maustaste wieder freigegeben wurde.</param>
        /// <param name="K">Gedrückte ergänzende Taste</param>
        private void Auswertung_des_OnKlickEvents(object OD, object OU, Keys K)
        {
            // OD is the row under the mouse-down and OU the row under the mouse-up, both boxed;
            // nothing happens unless both lie in 0..Rows.Count-1 of the current table. K is
            // Keys.ControlKey, Keys.ShiftKey or Keys.None from Get_Pressed_Key.
            if (IsIndexPossible(int.Parse(OD.ToString()), int.Parse(OU.ToString())))
            {
                //Gleicher ZeilenIndex wie darunter.
                if ((int.Parse(OD.ToString()) == int.Parse(OU.ToString())))
                {
                    //Strg ist gedrückt
                    if (K == Keys.ControlKey)
                    {
                        // Ctrl click on one row: unless Multiselect is on, the other rows are
                        // cleared first; then the clicked row toggles and becomes current.
                        if (!Multiselect)
                        {
                            UnSelectOllEnthris();
                        }
                        if ((IsSelected(int.Parse(OD.ToString()))))
                        {
                            base.CurrentRowIndex = int.Parse(OD.ToString());
                            UnSelect(int.Parse(OD.ToString()));
                        }
                        else
                        {
                            base.CurrentRowIndex = int.Parse(OD.ToString());
                            Select(int.Parse(OD.ToString()));
                        }
                    }
                    else
                    {
                        //Shift ist gedrückt
                        if (K == Keys.ShiftKey)
                        {
                            // Shift click on one row: every row is cleared first, so IsSelected is
                            // false afterwards and the clicked row ends up as the only selected
                            // row.
                            UnSelectOllEnthris();
                            if ((IsSelected(int.Parse(OD.ToString()))))
                            {
                                base.CurrentRowIndex = int.Parse(OD.ToString());
                                UnSelect(int.Parse(OD.ToString()));
                            }
                            else
                            {
                                base.CurrentRowIndex = int.Parse(OD.ToString());
                                Select(int.Parse(OD.ToString()));
                            }
                        }
                        else
                        {
                            // Plain click on one row: the selection state is tested before
                            // clearing, so clicking a selected row leaves nothing selected and
                            // clicking an unselected row leaves only that row selected.
                            if ((IsSelected(int.Parse(OD.ToString()))))
                            {
                                base.CurrentRowIndex = int.Parse(OD.ToString());
                                UnSelectOllEnthris();
                                UnSelect(int.Parse(OD.ToString()));
                            }
                            else
                            {
                                base.CurrentRowIndex = int.Parse(OD.ToString());
                                UnSelectOllEnthris();
                                Select(int.Parse(OD.ToString()));
                            }
                        }
                    }
                }
                //Unterschiedlicher ZeilenIndex wie darunter.
                else
                {
                    // Press and release on different rows. With Multiselect, Ctrl toggles every
                    // row of the dragged range and keeps the rest of the selection, while Shift or
                    // no modifier clears everything first, so the range ends up selected. Example:
                    // press on row 2, release on row 5 gives rows 2 to 5 selected, row 5 current
                    // and sel set to down.
                    if ((Multiselect))
                    {
                        if (K == Keys.ControlKey)
                        {
                            SelectOrUnselectAllEntryBetween(int.Parse(OD.ToString()), int.Parse(OU.ToString()));
                            base.CurrentRowIndex = int.Parse(OU.ToString());
                        }
                        else
                        {
                            //Shift ist gedrückt
                            if (K == Keys.ShiftKey)
                            {
                                UnSelectOllEnthris();
                                SelectOrUnselectAllEntryBetween(int.Parse(OD.ToString()), int.Parse(OU.ToString()));
                                base.CurrentRowIndex = int.Parse(OU.ToString());
                            }
                            else
                            {
                                UnSelectOllEnthris();
                                SelectOrUnselectAllEntryBetween(int.Parse(OD.ToString()), int.Parse(OU.ToString()));
                                base.CurrentRowIndex = int.Parse(OU.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Without Multiselect only the release row counts; it is tested after the
                        // clear, so it ends up selected and current.
                        UnSelectOllEnthris();
                        if (IsSelected(int.Parse(OU.ToString())))
                        {
                            base.CurrentRowIndex = int.Parse(OU.ToString());
                            UnSelect(int.Parse(OU.ToString()));
                        }
                        else
                        {
                            base.CurrentRowIndex = int.Parse(OU.ToString());
                            Select(int.Parse(OU.ToString()));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Entfernt die uebergebene DataTable aus dem aktuellen DataSet.
        /// </summary>
        /// <param name="DT">Die zu entfernende DataTable aus dem DataSet.</param>
        /// <returns>Gibt an, ob die Table erfolgreich enfernt wurde.</returns>
        public bool DeleteDataTableFromDataSet(DataTable DT)
        {
            // Existence is tested by name but the table is removed by reference; DT must not be
            // null since its TableName is read. Returns false when there is no DataSet or no table
            // of that name.
            if (dataSet != null && dataSet.Tables.Contains(DT.TableName))
            {
                dataSet.Tables.Remove(DT);
                if (this.TableChange != null)
                {
                    TableChange(this, new ZephirDataGrid3DataTableChageEventArgs(dataSet, DT, ChageStyle.Delete));
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Registriert bzw. unregistriert die Events (mit Ausnahme des OnKlickswitch-Events) von einer DataGridTextBox
        /// </summary>
        /// <param name="DGTB">Die Datagridtextbox, dei registriert bzw.unregistriert werden soll.</param>
        /// <param name="Reg">Die entscheidung, ob sie auf registrieren "true" oder auf unregistrieren "false" steht.</param>
        private void EventsRegistrierenUndUnregistrieren(DataGridTextBox DGTB, bool Reg)
        {
            // Twelve handlers are attached; PreviewKeyDown does navigation and all others forward
            // to zdg3cc. Calling this twice with true without a false in between would attach each
            // handler twice.
            if (Reg == true)
            {
                DGTB.TextChanged += new EventHandler(this.ZephirDataGrid3_TextChanged);
                DGTB.LostFocus += new EventHandler(this.dgtb_LostFocus);
                DGTB.KeyPress += new KeyPressEventHandler(this.dgtb_KeyPress);
                DGTB.KeyUp += new KeyEventHandler(this.dgtb_KeyUp);
                DGTB.MouseClick += new MouseEventHandler(this.dgtb_MouseClick);
                DGTB.MouseDoubleClick += new MouseEventHandler(this.dgtb_MouseDoubleClick);
                DGTB.MouseHover += new EventHandler(this.dgtb_MouseHover);
                DGTB.MouseUp += new MouseEventHandler(this.dgtb_MouseUp);
                DGTB.Resize += new EventHandler(this.dgtb_Resize);
                DGTB.Validated += new EventHandler(this.dgtb_Validated);
                DGTB.Validating += new System.ComponentModel.CancelEventHandler(this.dgtb_Validating);
                DGTB.PreviewKeyDown += new PreviewKeyDownEventHandler(dgtb_PreviewKeyDown);
            }
            else
            {
                // Removal is wrapped so an exception here is passed to
                // VerweisManager.SendeAusnahme instead of aborting the cell move.
                try
                {
                    DGTB.TextChanged -= new EventHandler(this.ZephirDataGrid3_TextChanged);
                    DGTB.LostFocus -= new EventHandler(this.dgtb_LostFocus);
                    DGTB.KeyPress -= new KeyPressEventHandler(this.dgtb_KeyPress);
                    DGTB.KeyUp -= new KeyEventHandler(this.dgtb_KeyUp);
                    DGTB.MouseClick -= new MouseEventHandler(this.dgtb_MouseClick);
                    DGTB.MouseDoubleClick -= new MouseEventHandler(this.dgtb_MouseDoubleClick);
                    DGTB.MouseHover -= new EventHandler(this.dgtb_MouseHover);
                    DGTB.MouseUp -= new MouseEventHandler(this.dgtb_MouseUp);
                    DGTB.Resize -= new EventHandler(this.dgtb_Resize);
                    DGTB.Validated -= new EventHandler(this.dgtb_Validated);
                    DGTB.Validating -= new System.ComponentModel.CancelEventHandler(this.dgtb_Validating);
                    DGTB.PreviewKeyDown -= new PreviewKeyDownEventHandler(dgtb_PreviewKeyDown);
                }
                catch (Exception exce)
                {
                    VerweisManager.SendeAusnahme(exce);
                }
            }
        }

        /// <summary>
        /// Gibt die gedrückte Taste zurück.
        /// </summary>
        /// <returns>Gedrückte Taste</returns>
        private Keys Get_Pressed_Key()
        {
            // Turns the modifier flags into the key values that Auswertung_des_OnKlickEvents
            // compares against. Without Multiselect the result is always Keys.None, so a click
            // behaves like a plain click.
            if (this.Multiselect)
            {
                // Ctrl and Shift held together count as no modifier.
                if ((ControlKeyPressed == true) && (ShiftKeyPressed == true))
                {
                    return Keys.None;
                }
                else
                {
                    if ((ControlKeyPressed == true) && (ShiftKeyPressed == false))
                    {
                        return Keys.ControlKey;
                    }
                    else
                    {
                        if ((ControlKeyPressed == false) && (ShiftKeyPressed == true))
                        {
                            return Keys.ShiftKey;
                        }
                        else
                        {
                            return Keys.None;
                        }
                    }
                }
            }
            else
                return Keys.None;
        }

        /// <summary>
        /// Gibt die vom Datenraster angezeigte Tabelle mit dessen Indexen zurück.
        /// </summary>
        /// <returns>Die DataTable des DataSets mit dem Index 0</returns>
        public DataTable GetDataTableFromDataSet()
        {
            // Shorthand for the first table of dataSet.
            return GetDataTableFromDataSet(0);
        }
        /// <summary>
        /// Gibt die vom Datenraster angezeigte Tabelle mit dessen Indexen zurück.
        /// </summary>
        /// <param name="Index">Der Index der Tabelle im DataSet</param>
        /// <returns>Die DataTable im DS für den Index</returns>
        public DataTable GetDataTableFromDataSet(int Index)
        {
            if (dataSet != null)
            {
                // Only the upper bound is checked: with 2 tables, Index 1 returns the second table
                // and Index 2 returns null.
                if (Index <= dataSet.Tables.Count - 1)
                    return dataSet.Tables[Index];
                else
                    return null;
            }
            else return null;
        }
        /// <summary>
        /// Looks the table up by name in dataSet; returns null when there is no DataSet or no table
        /// of that name.
        /// </summary>
        public DataTable GetDataTableFromDataSet(string Name)
        {
            if (dataSet != null)
            {
                if (dataSet.Tables.Contains(Name))
                    return dataSet.Tables[Name];
                else
                    return null;
            }
            else return null;
        }

        /// <summary>
        /// Ermittelt den ersten Index mit den Inhalten
        /// </summary>
        /// <returns>Gibt ein ganzzahlige Wert zurück, wo die Inhalte anfangen</returns>
        private int GetFirstCellIndex(List<Control> Liste)
        {
            // Counts the leading scroll bars and returns the position of the first other control.
            // Example: [HScrollBar, VScrollBar, box0] gives 2; an empty list or a list of scroll
            // bars only gives -1.
            int index = 0;

            foreach (Control ZK in Liste)
            {
                if (!(ZK is HScrollBar) && !(ZK is VScrollBar))
                {
                    return index;
                }
                else
                {
                    index++;
                }
            }
            return -1;
        }
        /// <summary>
        /// Gibt eine Liste zurück, wo alle gedrückten Tasten angezeigt werden.
        /// </summary>
        /// <param name="Keydata">Die Tastenkomposition zu einer Taste</param>
        /// <returns>Gibt Schlüsselwerte zurück.</returns>
        private List<Keys> GetPressedOrUnpressedKeys(Keys Keydata)
        {
            // Keys.ToString gives a comma-separated list of names, e.g. Keys.Up | Keys.Shift
            // becomes "Up, Shift". Each part keeps a leading space after the split, which is why
            // parts are searched by substring rather than compared for equality.
            List<Keys> keylist = new List<Keys>();
            foreach (string NZW in Keydata.ToString().Split(new char[]
			{
				','
			}))
            {
                // Tested in the order Control, Shift, Return, Up, Down, Left, Right, and only the
                // first match per part counts. Because the test is a substring search,
                // "ControlKey" counts as Control and "ShiftKey" as Shift, which lets OnKeyUp see
                // the release of the modifier keys themselves.
                if (NZW.IndexOf(Keys.Control.ToString()) >= 0)
                {
                    if (!keylist.Contains(Keys.Control))
                    {
                        keylist.Add(Keys.Control);
                    }
                }
                else
                {
                    if (NZW.IndexOf(Keys.Shift.ToString()) >= 0)
                    {
                        if (!keylist.Contains(Keys.Shift))
                        {
                            keylist.Add(Keys.Shift);
                        }
                    }
                    else
                    {
                        if (NZW.IndexOf("Return") >= 0)
                        {
                            if (!keylist.Contains(Keys.Return))
                            {
                                keylist.Add(Keys.Return);
                            }
                        }
                        else
                        {
                            // Substring search also means a part such as PageUp counts as Up and
                            // PageDown as Down.
                            if (NZW.IndexOf(Keys.Up.ToString()) >= 0)
                            {
                                if (!keylist.Contains(Keys.Up))
                                {
                                    keylist.Add(Keys.Up);
                                }
                            }
                            else
                            {
                                if (NZW.IndexOf(Keys.Down.ToString()) >= 0)
                                {
                                    if (!keylist.Contains(Keys.Down))
                                    {
                                        keylist.Add(Keys.Down);
                                    }
                                }
                                else
                                {
                                    if (NZW.IndexOf(Keys.Left.ToString()) >= 0)
                                    {
                                        if (!keylist.Contains(Keys.Left))
                                        {
                                            keylist.Add(Keys.Left);
                                        }
                                    }
                                    else
                                    {
                                        if (NZW.IndexOf(Keys.Right.ToString()) >= 0)
                                        {
                                            if (!keylist.Contains(Keys.Right))
                                            {
                                                keylist.Add(Keys.Right);
                                            }
                                        }
                                    }

                                }

                            }

                        }

                    }

                }

            }
            // Each key appears at most once; parts matching none of the names are dropped, so a
            // plain letter gives an empty list.
            return keylist;
        }

        /// <summary>
        /// Fügt eine neue DataTable in das aktuelle DataSet hinzu.
        /// </summary>
        /// <param name="DT">Die einzufügende DataTable</param>
        /// <returns>Gibt an, ob die Table erfolgreich enfügt wurde.</returns>
        public bool InsertDataTableToDataSet(DataTable DT)
        {
            // Rejected when there is no DataSet or a table with the same name already exists; DT
            // must not be null.
            if (dataSet != null && !(dataSet.Tables.Contains(DT.TableName)))
            {
                dataSet.Tables.Add(DT);
                if(this.TableChange !=null)
                {
                    TableChange(this, new ZephirDataGrid3DataTableChageEventArgs(dataSet, DT, ChageStyle.Insert));
                }
                return true;
            }
            else
                return false;
        }
          
        /// <summary>
        /// Prüft, ob die Zelle, die gerade ausgewählt ist, schreibgeschützt ist.
        /// </summary>
        /// <param name="P">Die Ausgewählte Zelle.</param>
        /// <returns>Gibt "true" an, wenn die Zelle schreibgeschützt ist und "false" wenn nicht.</returns>
        private bool IsCurrentCellReadOnly(Point P)
        {
            string mapping;
            // Only P.X (the column) is used; its column name is matched against the MappingName of
            // every column style of every table style.
            mapping = Table.Columns[P.X].ColumnName;

            foreach (DataGridTableStyle DGTS in this.TableStyles)
            {
                foreach (DataGridColumnStyle DGCS in DGTS.GridColumnStyles)
                {
                    if (DGCS.MappingName == mapping)
                    {
                        // Any matching style marked ReadOnly is enough. Example: if column 2 is
                        // named "Menge" and one table style maps "Menge" as read-only, a click in
                        // column 2 is treated as row selection instead of editing.
                        if (DGCS.ReadOnly)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Prüft, ob die übergebenen Indexe im erlaubten Bereich liegen.
        /// </summary>
        /// <param name="Index1">Der erste Index</param>
        /// <param name="Index2">Der zweite Index</param>
        /// <returns>Gibt an, ob die Indexe im erlaubten Bereich liegen.</returns>
        private bool IsIndexPossible(int Index1, int Index2)
        {
            // Both indexes must lie in 0..Rows.Count-1 of the current table. Example: with 5 rows,
            // (0, 4) passes and (4, 5) fails. Single-row callers pass the same index twice.
            if (Index1 <= CurrentRow.Table.Rows.Count - 1 && Index1 >= 0 && Index2 <= CurrentRow.Table.Rows.Count - 1 && Index2 >= 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Starte das Event, wenn die ausgewählte Zeile das Datenraster verlässt.
        /// </summary>
        /// <param name="P">Der Punkt, wo in der Zeile der Inhalt steht.</param>
        /// <param name="Old">Der Wert in der Zelle, bevor der Inhalt geändert wurde.</param>
        private void LeaveEditMode(Point P, object Old)
        {
            if (this.TableContentChange!=null)
            {
                // P.X is the column and P.Y the row. The new value is read through this[row,
                // column], so CellAccess (Read) fires before TableContentChange.
                this.TableContentChange(this, new ZephirDataGrid3TableContentChageEventArgs(CurrentRow.Table, P, Old, this[P.Y, P.X]));
            }
        }

        /// <summary>
        /// Wählt alle Einträge im Datenraster aus.
        /// </summary>
        public void SelectAllEntrys()
        {
            // Without a current row nothing is selected. Selects rows 0..Rows.Count-1 but leaves
            // sel unchanged; the Ctrl+A branch of ProcessCmdKey resets it.
            if (CurrentRow != null)
            {
                for (int i = 0; i <= CurrentRow.Table.Rows.Count - 1; i++)
                {
                    Select(i);
                }
            }
        }
        /// <summary>
        /// Es werden die Zellen, die sich zwischen den angegebenen Indexnummern befinden ausgewählt bzw. deren Auswahl wird aufgehoben.
        /// </summary>
        /// <param name="Begin">Der kleinere der beiden Indexe</param>
        /// <param name="End">Der größere der beiden Indexe</param>
        public void SelectOrUnselectAllEntryBetween(int Begin, int End)
        {
            // Both bounds are inclusive and may come in either order; each row in between toggles.
            // Example: Begin 5, End 2 visits rows 5, 4, 3, 2 and sets sel to up. Does nothing
            // without Multiselect or with a negative bound.
            if ((this.Multiselect == true && Begin >=0 && End >= 0))
            {
                if (Begin > End)
                {
                    for (int i = Begin; i >= End; i--)
                    {
                        if ((IsSelected(i)))
                        {
                            UnSelect(i);
                            continue;
                        }
                        else
                        {
                            Select(i);
                            continue;
                        }
                    }
                    sel = MSelect.up;
                }
                else
                {
                    for (int i = Begin; i <= End; i++)
                    {
                        if ((IsSelected(i)))
                        {
                            UnSelect(i);
                            continue;
                        }
                        else
                        {
                            Select(i);
                            continue;
                        }
                    }
                    sel = MSelect.down;
                }
            }
        }

        /// <summary>
        /// Hebt die Auswahl von allen Einträgen im Datenraster auf.
        /// </summary>
        public void UnSelectOllEnthris()
        {
            // Requires a current row, since its table supplies the row count. Only rows reported
            // as selected are unselected.
            for (int i = 0; i <= this.CurrentRow.Table.Rows.Count - 1; i++)
            {
                if ((IsSelected(i)))
                {
                    UnSelect(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// Setzt die Auswahlfarbe und zeichnet das Datenraster neu.
        /// </summary>
        public new void Update()
        {
            // Declared with new rather than override, so only a call through a
            // ZephirDataGrid3-typed reference sets the selection colour; a call through a
            // base-typed reference runs the base Update only.
            SelectionBackColor = WindowsControlLibrary.Misc.ZephirColors.Scrollfarbe;
            base.Update();
        }
        /// <summary>
        /// Überschreibt die DataTable im aktuellen DataSet.
        /// </summary>
        /// <param name="DT">Die neue DataTable, die in das DataSet eingefügt werden soll.</param>
        /// <returns>Gibt an, ob die Table erfolgreich überschrieben wurde.</returns>
        public bool UpdateDataTableAttDataSet(DataTable DT)
        {
            if (dataSet != null && dataSet.Tables.Contains(DT.TableName))
            {
                // The old table is removed by its position and the new one is added at the end, so
                // its index changes. Example: with 3 tables, replacing the one at index 0 moves
                // its name to index 2, and GetDataTableFromDataSet() then returns a different
                // table.
                dataSet.Tables.RemoveAt(dataSet.Tables.IndexOf(DT.TableName));
                dataSet.Tables.Add(DT);
                if (this.TableChange != null)
                {
                    TableChange(this, new ZephirDataGrid3DataTableChageEventArgs(dataSet, DT, ChageStyle.Update));
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Event wenn eine Taste gedrückt wurde.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausglöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Forwarded to zdg3cc tagged as a KeyPress.
            zdg3cc.Key(sender, e, OriginalKeyEvent.Pressed);
        }
        /// <summary>
        /// Event wenn eine gedrückte Taste wieder freigegeben wurde.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_KeyUp(object sender, KeyEventArgs e)
        {
            // Forwarded to zdg3cc tagged as a KeyUp.
            zdg3cc.Key(sender, e, OriginalKeyEvent.Up);
        }
        /// <summary>
        /// Event wenn eine Zelle das Fokus verliert.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_LostFocus(object sender, EventArgs e)
        {
            // Forwarded to zdg3cc as a focus event.
            zdg3cc.Focus(sender, e);
        }
        /// <summary>
        /// Event wenn eine klick auf eine Zelle gemacht wurde.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks inside the edit box end any running Ctrl/Shift+arrow extension.
            this.sel = MSelect.none;
            zdg3cc.MouseEvent(sender, e, OriginalMouseEvent.Click);
        }
        /// <summary>
        /// Event wenn ein doppelklick auf eine Zelle gemacht wurde.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double clicks also end any running extension before forwarding.
            this.sel = MSelect.none;
            zdg3cc.MouseEvent(sender, e, OriginalMouseEvent.DoubleClick);
        }
        /// <summary>
        /// Event wenn sich der Mauspointer über einer Zelle befindet und einen kurzen Moment dort verweilt.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_MouseHover(object sender, EventArgs e)
        {
            // Hover does not touch sel.
            zdg3cc.MouseEvent(sender, e, OriginalMouseEvent.Hover);
        }
        /// <summary>
        /// Event wenn eine gedrückte Maustaste über einer Zelle wieder freigegeben wurde.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the mouse in the edit box ends any running extension before forwarding.
            this.sel = MSelect.none;
            zdg3cc.MouseEvent(sender, e, OriginalMouseEvent.Up);
        }


        #region Pfeiltasteneventhandling
        /// <summary>
        /// Event vor der Verarbeitung einer gedrückten Taste (Pfeiltasten und Eingabetaste)
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Left: the box's text is written through this indexer (raising CellAccess Write)
            // before the move, then the selection is cleared. In column 0 of a row above 0 the
            // cell wraps to the last column of the previous row; in row 0, column 0 the same cell
            // is set again.
            if (GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Left))
            {
						if (sender is DataGridTextBox)
						{
							this[base.CurrentCell] = ((DataGridTextBox)sender).Text;
						}
						this.sel = MSelect.none;
						UnSelectOllEnthris();
						if (base.CurrentCell.ColumnNumber > 0)
						{
							// zdg3cc is notified before every move so it still refers to the cell
							// being left.
							this.zdg3cc.Focus(sender, new EventArgs());
							this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber, base.CurrentCell.ColumnNumber - 1);
						}
						else
						{
							if (base.CurrentCell.ColumnNumber == 0 && base.CurrentCell.RowNumber > 0)
							{
								List<Control> list = new List<Control>(this.Controls.OfType<Control>());
								this.zdg3cc.Focus(sender, new EventArgs());
								// The target column is the row's item count minus one. For
								// example, with 5 items this gives column 4.
								this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber - 1, base.CurrentRow.ItemArray.Length - 1);
							}
							else
							{
								this.zdg3cc.Focus(sender, new EventArgs());
								this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber, base.CurrentCell.ColumnNumber);
							}
						}
						// Tells ProcessCmdKey that this Left has already been handled. When
						// ProcessCmdKey itself calls this method it passes the grid as sender, so
						// no text is written on that path.
						this.CellEventIsRunning = true;
					}
            else
            {
				// Right mirrors Left. The last column index is Controls.Count - firstIndex - 1;
				// with 2 scroll bars and 4 boxes that is 6 - 2 - 1 = 3. In the last column of a
				// row below the last row the cell wraps to column 0 of the next row.
				if(GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Right))
				{
					if (sender is DataGridTextBox)
					{
						this[base.CurrentCell] = ((DataGridTextBox)sender).Text;
					}
					this.sel = MSelect.none;
					UnSelectOllEnthris();
					List<Control> steuerelemente = new List<Control>(this.Controls.OfType<Control>());
					if (base.CurrentCell.ColumnNumber < this.Controls.Count - this.GetFirstCellIndex(steuerelemente) - 1)
					{
						this.zdg3cc.Focus(sender, new EventArgs());
						this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber, base.CurrentCell.ColumnNumber + 1);
					}
					else
					{
						if (base.CurrentCell.ColumnNumber == this.Controls.Count - this.GetFirstCellIndex(steuerelemente) - 1 && base.CurrentCell.RowNumber < base.CurrentRow.Table.Rows.Count - 1)
						{
							this.zdg3cc.Focus(sender, new EventArgs());
							this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber + 1, 0);
						}
						else
						{
							this.zdg3cc.Focus(sender, new EventArgs());
							this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber, base.CurrentCell.ColumnNumber);
						}
					}
					this.CellEventIsRunning = true;
				}
				else
				{
					// Up and Down only commit the text and notify zdg3cc; the move itself is done
					// by ProcessCmdKey. The text is written only when the sender is the box of the
					// current column.
					if (GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Up) || GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Down))
					{
						if (sender is DataGridTextBox && ((DataGridTextBox)sender).Equals(this.Controls[this.GetFirstCellIndex(new List<Control>(this.Controls.OfType<Control>())) + base.CurrentCell.ColumnNumber]))
						{
							this[base.CurrentCell] = ((DataGridTextBox)sender).Text;
						}
						this.zdg3cc.Focus(sender, new EventArgs());
					}
					else
					{
						// Exact comparison, so Return with a modifier falls through to the
						// forwarding branch.
						if (e.KeyData == Keys.Return)
						{
							if (sender is DataGridTextBox)
							{
								this[base.CurrentCell] = ((DataGridTextBox)sender).Text;
							}
							this.UnSelectOllEnthris();
							this.zdg3cc.Focus(sender, new EventArgs());
							// Moves one row down in the same column; setting CellEventIsRunning
							// keeps ProcessCmdKey from advancing a second row for the same Return.
							this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber + 1, base.CurrentCell.ColumnNumber);
							this.CellEventIsRunning = true;
						}
						else
						{
							// Every other key is forwarded to zdg3cc as a preview event.
							this.zdg3cc.Key(sender, e, OriginalKeyEvent.Preview);
						}
					}
				}
			}
		}
        #endregion
        /// <summary>
        /// Event wenn der Inhalt einer Zelle geändert wurde.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void ZephirDataGrid3_TextChanged(object sender, EventArgs e)
        {
            // Each text change in the edit box is forwarded at once, not only when the grid is
            // left.
            zdg3cc.Text(sender, e);
        }

        
        /// <summary>
        /// Event wenn sich die Größe einer Zelle ändert.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_Resize(object sender, EventArgs e)
        {
            // Forwarded to zdg3cc as a resize of the edit box.
            zdg3cc.Resised(sender, e);
        }
        /// <summary>
        /// Event wenn eine Zelle verlassen wird.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_Validated(object sender, EventArgs e)
        {
            // Forwarded to zdg3cc tagged Validated.
            zdg3cc.Validate(sender, e, OriginalValidateEvent.Validated);
        }
        /// <summary>
        /// Event wenn das Datenraster verlassen wird.
        /// </summary>
        /// <param name="sender">Das Objekt, wo der Event ausgelöst wird</param>
        /// <param name="e">Die Informationen zum Event</param>
        private void dgtb_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Forwarded with the cancel-capable args, so zdg3cc can act on e during validation.
            zdg3cc.Validate(sender, e, OriginalValidateEvent.Validating);
        }

        #region Eventhandling bezüglich der Syntheisierung von Mausereignis und Tastaturereignis.
        /// <summary>
        /// Überschreibt den DoppelklickEvent von DataGrid
        /// </summary>
        /// <param name="e">DieInformationen zum Event</param>
        protected override void OnDoubleClick(EventArgs e)
        {
            // The cast relies on the runtime args being MouseEventArgs. Only the flag is set here;
            // the cell move happens in OnMouseUp.
            if (((MouseEventArgs)e).Button == MouseButtons.Left)
            {
                IsDoubleClick = true;
            }
            base.OnDoubleClick(e);
        }
        /// <summary>
        /// Überschreibt den Event wenn eine Taste losgelassen wird
        /// </summary>
        /// <param name="e">Die Informationen zum Event</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releasing Shift alone gives KeyData ShiftKey, which counts as Shift, while e.Shift
            // is already false, so the flag is cleared. The same holds for Control below.
            if (GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Shift) && !(e.Shift))
            {
                ShiftKeyPressed = false;
            }
            else
            {
                if (GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Control) && !(e.Control))
                {
                    ControlKeyPressed = false;
                }
                else
                {
                    // Up, Down, Left and Shift releases are kept from the base grid, as are the
                    // modifier releases handled above.
                    if (!GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Up) && !GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Down) && !GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Left) && !GetPressedOrUnpressedKeys(e.KeyData).Contains(Keys.Shift))
                    {
                        base.OnKeyUp(e);
                    }
                }
            }
        }
        /// <summary>
        /// Überschreibt den Event wenn die Maustaste gedrückt wird
        /// </summary>
        /// <param name="e">Die Informationen zum Event</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only a left press on a cell is handled here, and the base grid never sees it; any
            // other press clears both modifier flags and goes to the base.
            if (e.Button == MouseButtons.Left)
            {
                DataGrid.HitTestInfo HTI;

                HTI = HitTest(e.X, e.Y);

                if (HTI.Type == DataGrid.HitTestType.Cell)
                {
                    // Stored boxed; OnMouseUp passes it as the press row to
                    // Auswertung_des_OnKlickEvents.
                    ActiveControlByMouseDown = HTI.Row;
                    if (LastRowIndex != -1)
                    {
                        // From the second cell press on, the cell that is still current reports
                        // its content change before the mouse moves focus. The old value comes
                        // from the row's ItemArray, the new one through the indexer.
                        LeaveEditMode(new Point(base.CurrentCell.ColumnNumber, base.CurrentCell.RowNumber), base.CurrentRow.ItemArray[base.CurrentCell.ColumnNumber]);
                    }
                    // Records the row that was current at this press, not the row that was hit.
                    LastRowIndex = base.CurrentRowIndex;
                }
                else
                {
                    ControlKeyPressed = false;
                    ShiftKeyPressed = false;

                    base.OnMouseDown(e);
                }
            }
            else
            {
                ControlKeyPressed = false;
                ShiftKeyPressed = false;

                base.OnMouseDown(e);
            }
        }
        /// <summary>
        /// Überschreibt den Event wenn die Maustaste freigegeben wird
        /// </summary>
        /// <param name="e">Die Informationen zum Event</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any mouse release ends a running Ctrl/Shift+arrow extension.
            this.sel = MSelect.none;
            if (e.Button == MouseButtons.Left)
            {
                if (IsDoubleClick)
                {
                    DataGrid.HitTestInfo HTI;
                    HTI = HitTest(e.X, e.Y);
                    if (HTI.Type == DataGrid.HitTestType.Cell)
                    {
                        // Row index first, then the full cell, so the handlers move to the box of
                        // the double-clicked column.
                        this.CurrentRowIndex = HTI.Row;
                        CurrentDataGrid3Cell = new DataGridCell(HTI.Row, HTI.Column);
                    }
                    IsDoubleClick = false;
                }
                else
                {
                    DataGrid.HitTestInfo HTI;

                    HTI = HitTest(e.X, e.Y);

                    if (HTI.Type == DataGrid.HitTestType.Cell)
                    {
                        // A read-only cell is treated as a row click: press row, release row and
                        // modifier decide the selection. An editable cell clears the selection and
                        // becomes the current cell for editing.
                        if ((IsCurrentCellReadOnly(new Point(HTI.Column, HTI.Row))))
                        {
                            Auswertung_des_OnKlickEvents(ActiveControlByMouseDown, HTI.Row, Get_Pressed_Key());
                        }
                        else
                        {
                            UnSelectOllEnthris();
                            CurrentDataGrid3Cell = new DataGridCell(HTI.Row, HTI.Column);
                        }
                    }
                    else
                    {
                        // Releases outside a cell clear both modifier flags and go to the base
                        // grid.
                        ControlKeyPressed = false;
                        ShiftKeyPressed = false;

                        base.OnMouseUp(e);
                    }
                }
            }
            else
            {
                ControlKeyPressed = false;
                ShiftKeyPressed = false;
                base.OnMouseUp(e);
            }
        }
        #endregion

        #region Tastenauswertung
        /// <summary>
        /// Returning true consumes the key. Combinations are tested before single keys because
        /// Ctrl+Up also contains Control and would otherwise only set ControlKeyPressed.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            #region Tastenkombinationen:
            #region Ziffer A mit Strg drücken.
            // Exactly Ctrl+A, with no other modifier.
            if (keyData == (Keys.A | Keys.Control))
            {
                this.SelectAllEntrys();
                this.sel = MSelect.none;
                return true;
            }
            #endregion
            #region Ziffer Strg und Ziffer Pfeil runter oder Ziffer Strg u. Ziffer Pfeil hoch drücken.
            else
            {
                if (GetPressedOrUnpressedKeys(keyData).Contains(Keys.Control) && GetPressedOrUnpressedKeys(keyData).Contains(Keys.Up))
                {
                    // Reports the content of the cell being left before anything moves.
                    this.LeaveEditMode(new Point(base.CurrentCell.ColumnNumber, base.CurrentCell.RowNumber), this.CurrentRow.ItemArray[base.CurrentCell.ColumnNumber]);
                    // Reversing a downward extension drops the current row from the selection.
                    if (this.sel == MSelect.down)
                    {
                        this.UnSelect(base.CurrentRowIndex);
                    }
                    if (this.IsIndexPossible(base.CurrentRowIndex - 1, base.CurrentRowIndex - 1))
                    {
                        // When moving upward onto a row that is already selected, the row being
                        // left is deselected first; in both branches the new row above is
                        // selected.
                        if (this.sel == MSelect.up && this.IsSelected(base.CurrentRowIndex - 1))
                        {
                            this.UnSelect(base.CurrentRowIndex);

                            this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber - 1, base.CurrentCell.ColumnNumber);
                            this.Select(base.CurrentCell.RowNumber);
                        }
                        else
                        {
                            this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber - 1, base.CurrentCell.ColumnNumber);
                            this.Select(base.CurrentCell.RowNumber);
                        }
                    }
                    // Set even at the top row, so the next Ctrl+Down counts as a reversal.
                    this.sel = MSelect.up;
                    return true;
                }
                else
                {
                    if (GetPressedOrUnpressedKeys(keyData).Contains(Keys.Control) && GetPressedOrUnpressedKeys(keyData).Contains(Keys.Down))
                    {
                        // Mirror of Ctrl+Up for the row below; at the last row only sel changes.
                        this.LeaveEditMode(new Point(base.CurrentCell.ColumnNumber, base.CurrentCell.RowNumber), this.CurrentRow.ItemArray[base.CurrentCell.ColumnNumber]);
                        if (this.sel == MSelect.up)
                        {
                            this.UnSelect(base.CurrentRowIndex);
                        }
                        if (this.IsIndexPossible(base.CurrentRowIndex + 1, base.CurrentRowIndex + 1))
                        {

                            if (this.sel == MSelect.down && this.IsSelected(base.CurrentRowIndex + 1))
                            {
                                this.UnSelect(base.CurrentRowIndex);
                                this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber + 1, base.CurrentCell.ColumnNumber);
                                this.Select(base.CurrentCell.RowNumber);
                            }
                            else
                            {
                                this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber + 1, base.CurrentCell.ColumnNumber);
                                this.Select(base.CurrentCell.RowNumber);
                            }
                        }
                        this.sel = MSelect.down;
                        return true;
                    }
                }
            }
            #endregion
            #region Ziffer Shift und Ziffer Pfeil runter oder Ziffer Shift und Ziffer Pfeil hoch drücken.
            // Shift+Up deselects the row being left whenever a row above exists, then selects the
            // new row. At row 0 the same cell is set again and selected.
            if (GetPressedOrUnpressedKeys(keyData).Contains(Keys.Shift) && GetPressedOrUnpressedKeys(keyData).Contains(Keys.Up))
            {

                this.LeaveEditMode(new Point(base.CurrentCell.ColumnNumber, base.CurrentCell.RowNumber), this.CurrentRow.ItemArray[base.CurrentCell.ColumnNumber]);
                if (this.sel == MSelect.down)
                {
                    this.UnSelect(base.CurrentRowIndex);
                }
                if (this.IsIndexPossible(base.CurrentRowIndex - 1, base.CurrentRowIndex - 1))
                {
                    this.UnSelect(base.CurrentRowIndex);
                    this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber - 1, base.CurrentCell.ColumnNumber);
                    this.Select(base.CurrentCell.RowNumber);
                }
                else
                {
                    this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber, base.CurrentCell.ColumnNumber);
                    this.Select(base.CurrentCell.RowNumber);
                }
                this.sel = MSelect.up;
                return true;
            }
            else
            {
                // Shift+Down behaves like Ctrl+Down: reversing an upward run deselects the current
                // row, and continuing downward onto a selected row deselects the row being left.
                if (GetPressedOrUnpressedKeys(keyData).Contains(Keys.Shift) && GetPressedOrUnpressedKeys(keyData).Contains(Keys.Down))
                {
                    this.LeaveEditMode(new Point(base.CurrentCell.ColumnNumber, base.CurrentCell.RowNumber), this.CurrentRow.ItemArray[base.CurrentCell.ColumnNumber]);
                    if (this.sel == MSelect.up)
                    {
                        this.UnSelect(base.CurrentRowIndex);
                    }
                    if (this.IsIndexPossible(base.CurrentRowIndex + 1, base.CurrentRowIndex + 1))
                    {

                        if (this.sel == MSelect.down && this.IsSelected(base.CurrentRowIndex + 1))
                        {
                            this.UnSelect(base.CurrentRowIndex);
                            this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber + 1, base.CurrentCell.ColumnNumber);
                            this.Select(base.CurrentCell.RowNumber);
                        }
                        else
                        {
                            this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber + 1, base.CurrentCell.ColumnNumber);
                            this.Select(base.CurrentCell.RowNumber);
                        }
                    }
                    this.sel = MSelect.down;
                    return true;
                }
            }
            #endregion
            #endregion

            #region Einzeltastenauswertung
            // Any remaining key with Control, for example Ctrl+C, is consumed here and only sets
            // the flag.
            if ((GetPressedOrUnpressedKeys(keyData).Contains(Keys.Control)))
            {
                this.ControlKeyPressed = true;
                return true;
            }
            else
            {
                // Likewise any remaining key with Shift is consumed and only sets ShiftKeyPressed.
                if ((GetPressedOrUnpressedKeys(keyData).Contains(Keys.Shift)))
                {
                    this.ShiftKeyPressed = true;
                    return true;
                }
                else
                {
                    if ((GetPressedOrUnpressedKeys(keyData).Contains(Keys.Return)))
                    {
                        // Skipped when the edit box already handled Return. The old value is read
                        // through this indexer too, so both values in the event come from the cell
                        // as it is now.
                        if (this.CellEventIsRunning == false)
                        {
                            this.LeaveEditMode(new Point(base.CurrentCell.ColumnNumber, base.CurrentCell.RowNumber), this[base.CurrentCell]);
                            // At the last row the cell stays, but the content change is still
                            // reported.
                            if (base.CurrentRowIndex < this.CurrentRow.Table.Rows.Count - 1)
                            {
                                this.UnSelectOllEnthris();
                                this.CurrentRowIndex++;
                            }
                        }
                        // Cleared in every case so the next Return is handled here again.
                        this.CellEventIsRunning = false;
                        this.sel = MSelect.none;
                        return true;
                    }
                    else
                    {
                        if ((GetPressedOrUnpressedKeys(keyData).Contains(Keys.Up)))
                        {
                            // Plain Up clears the selection and moves one row; at row 0 only sel
                            // is reset.
                            if (base.CurrentRowIndex > 0)
                            {
                                this.UnSelectOllEnthris();
                                this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber - 1, base.CurrentCell.ColumnNumber);
                            }
                            this.sel = MSelect.none;
                            return true;
                        }
                        else
                        {
                            if ((GetPressedOrUnpressedKeys(keyData).Contains(Keys.Down)))
                            {
                                // Plain Down clears the selection and moves one row; at the last
                                // row only sel is reset.
                                if (base.CurrentRowIndex < this.CurrentRow.Table.Rows.Count - 1)
                                {
                                    this.UnSelectOllEnthris();
                                    this.CurrentDataGrid3Cell = new DataGridCell(base.CurrentCell.RowNumber + 1, base.CurrentCell.ColumnNumber);
                                }
                                this.sel = MSelect.none;
                                return true;
                            }
                            else
                            {
                                if ((GetPressedOrUnpressedKeys(keyData).Contains(Keys.Left)))
                                {
                                    if (this.CellEventIsRunning == false)
                                    {
                                        // Runs the same navigation as the edit box's Left, with
                                        // the grid as sender, so no text is written.
                                        this.dgtb_PreviewKeyDown(this, new PreviewKeyDownEventArgs(keyData));
                                    }

                                    this.CellEventIsRunning = false;
                                    this.sel = MSelect.none;
                                    return true;
                                }
                                else
                                {
                                    if ((GetPressedOrUnpressedKeys(keyData).Contains(Keys.Right)))
                                    {
                                        if (this.CellEventIsRunning == false)
                                        {
                                            // Same path for Right when the edit box has not
                                            // already moved the cell.
                                            this.dgtb_PreviewKeyDown(this, new PreviewKeyDownEventArgs(keyData));
                                        }
                                        this.CellEventIsRunning = false;
                                        this.sel = MSelect.none;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // Everything not matched above goes to the base grid.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Disposen/Löschen (ist immer bei Controls mit im Designer)
        /// <summary>
        /// Gibt alle benutzten Ressourcen frei.
        /// </summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed resources held in components are released here, then the base grid
            // disposes itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Vom Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion
    }
}
