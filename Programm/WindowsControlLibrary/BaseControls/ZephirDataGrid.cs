using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.DataGridColumnStyles;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.BaseControls
{

    /// <summary>
    /// Data grid that shows read-only state through colours, stretches its last column to the
    /// client width, translates column headers and raises ContentChanged for user edits. FillGrid
    /// must run before FillWidth, because FillWidth binds to the table that FillGrid creates.
    /// </summary>
    public class ZephirDataGrid : DataGrid, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IGlobalization
    {

        /// <summary>
        /// Created by FillGrid together with dataTable; both stay null until then, and Table
        /// returns null in that state.
        /// </summary>
        private DataSet dataSet = null;
        private DataTable dataTable = null;
        private string tablename = null;
        private System.ComponentModel.IContainer components;



        /// <summary>
        /// Wird nach jeder Änderung, die vom Benutzer vorgenommen wird, aufgerufen.
        /// </summary>
        public virtual event EventHandler ContentChanged;



        public ZephirDataGrid()
        {
            InitializeComponent();
            // Without a current user the selection colour is left at the DataGrid default.
            if (User.Current == null)
                return;

            SelectionBackColor = ZephirColors.Scrollfarbe;
        }




        #region ----- Eigenschaften -----

        /// <summary>
        /// Gibt den aktuellen Manager dieses Grids zurück.
        /// </summary>
        [Browsable(false)]
        public CurrencyManager DefaultCurrencyManager
        {
            get
            {
                return this.ListManager;
            }
        }


        /// <summary>
        /// Liefert die aktuelle Datenzeile.
        /// </summary>
        [Browsable(false)]
        public DataRow CurrentRow
        {
            get
            {
                // The manager is looked up by DataSource and DataMember, so it matches the binding
                // set by SetDataBinding. If nothing is selected (Position -1) the result is null
                // instead of a row.
                CurrencyManager cm = (CurrencyManager)this.BindingContext[DataSource, DataMember];
                if (cm.Position == -1)
                    return null;

                // The cast assumes the bound list yields DataRowView items, as a DataTable or
                // DataSet source does.
                return ((DataRowView)cm.Current).Row;
            }
        }


        /// <summary>
        /// Gibt die zu diesem Grid zugeordnete Datatable zurück.
        /// </summary>
        [Browsable(false)]
        public DataTable Table
        {
            get
            {
                return dataTable;
            }
        }


        public bool Protected
        {
            get
            {
                return ReadOnly;
            }
            set
            {
                // ReadOnly is always set, even without a current user; only the colouring is
                // skipped in that case.
                ReadOnly = value;
                if (User.Current == null)
                    return;

                if (value == true)
                {
                    // With no table style there is nothing to colour, so only the grid-level
                    // colours are set.
                    if (TableStyles.Count > 0)
                    {
                        TableStyles[GetCurrentTableStyle()].BackColor = ZephirColors.ProtectedBackColor;
                        TableStyles[GetCurrentTableStyle()].AlternatingBackColor = ZephirColors.ProtectedBackColor;
                        TableStyles[GetCurrentTableStyle()].ForeColor = ZephirColors.ProtectedFontColor;
                    }
                    BackgroundColor = ZephirColors.ProtectedBackColor;
                    AlternatingBackColor = ZephirColors.ProtectedBackColor;
                    BackColor = ZephirColors.ProtectedBackColor;
                    ForeColor = ZephirColors.ProtectedFontColor;
                }
                else
                {
                    if (TableStyles.Count > 0)
                    {
                        TableStyles[GetCurrentTableStyle()].BackColor = ZephirColors.DefaultBackColor;
                        TableStyles[GetCurrentTableStyle()].AlternatingBackColor = ZephirColors.DefaultBackColor;
                        // The foreground of the style stays at ProtectedFontColor even when
                        // unprotected; only the grid-level ForeColor switches to DefaultFontColor.
                        TableStyles[GetCurrentTableStyle()].ForeColor = ZephirColors.ProtectedFontColor;
                    }
                    BackgroundColor = ZephirColors.DefaultBackColor;
                    AlternatingBackColor = ZephirColors.DefaultBackColor;
                    BackColor = ZephirColors.DefaultBackColor;
                    ForeColor = ZephirColors.DefaultFontColor;
                }
            }
        }

        #endregion



        #region ----- Methoden -----

        /// <summary>
        /// Legt die Tabelle neu an und richtet das Grid ein.
        /// Spalten können vom Aufrufer hinzugefügt werden.
        /// </summary>
        /// <param name="Tablename">Der Name der Tabelle</param>
        public virtual void FillGrid(string Tablename)
        {
            // Each call replaces the table and data set, so rows in the previous table are no
            // longer reachable through Table.
            tablename = Tablename;

            // Tabelle anlegen
            dataTable = new DataTable(tablename);

            // DataSet anlegen und die Tabelle hinzufügen
            dataSet = new DataSet("MyDataSet");
            dataSet.Tables.Add(dataTable);

            // Requires at least one table style; with none, GetCurrentTableStyle returns an empty
            // name and the lookup finds no style. With several styles, one must be mapped to the
            // table name.
            TableStyles[GetCurrentTableStyle()].GridLineStyle = DataGridLineStyle.None;
            TableStyles[GetCurrentTableStyle()].RowHeadersVisible = false;
            TableStyles[GetCurrentTableStyle()].RowHeaderWidth = 10;

            // The handlers are added again on every call, so calling FillGrid more than once makes
            // each event fire its handler several times.
            CurrentCellChanged += new EventHandler(Grid_CurCellChange);
            Enter += new EventHandler(GridEntered);
            // Parent must already be set when this runs; the grid re-stretches its last column
            // whenever the parent is resized.
            Parent.Resize += new EventHandler(ParentWasResized);

            // Only columns that are already BooleanColumn or DataGridComboBoxColumn at this point
            // get change handlers. Plain bool columns are replaced later in FillWidth, which wires
            // its own handler.
            foreach (DataGridColumnStyle dgcs in TableStyles[GetCurrentTableStyle()].GridColumnStyles)
            {
                if (dgcs is BooleanColumn)
                    ((BooleanColumn)dgcs).BoolValueChanged += new BoolValueChangedEventHandler(BoolValueWasChanged);
                if (dgcs is DataGridComboBoxColumn)
                    ((DataGridComboBoxColumn)dgcs).Combo.SelectedIndexChanged += new EventHandler(TextWasChanged);
            }
        }


        /// <summary>
        /// positioniert die Von Zephir festgelegte Grids-Breite. (erste Stelle)
        /// </summary>
        public void FillWidth()
        {

            // Binds lazily on first use so the caller can add columns after FillGrid. Any existing
            // binding is kept.
            if (DataSource == null)
                SetDataBinding(dataSet, tablename);


            // Despite its name, this is the number of column styles, not a width.
            int gridwidth = TableStyles[GetCurrentTableStyle()].GridColumnStyles.Count;

            // The last column gets whatever space is left. For example, a client width of 404
            // gives 400 usable pixels; with hidden row headers and the first columns summing to
            // 300, the last column becomes 100 wide. If the others already fill the width, the
            // last column keeps its width. With zero columns nothing is changed.
            int mycw = ClientSize.Width - 4;
            int tw = TableStyles[GetCurrentTableStyle()].RowHeadersVisible ? TableStyles[GetCurrentTableStyle()].RowHeaderWidth : 0;

            for (int i = 0; i < gridwidth - 1; i++)
            {
                tw += TableStyles[GetCurrentTableStyle()].GridColumnStyles[i].Width;
            }

            if (gridwidth > 0 && tw < mycw)
                TableStyles[GetCurrentTableStyle()].GridColumnStyles[gridwidth - 1].Width = mycw - tw;

            for (int c = 0; c < TableStyles[GetCurrentTableStyle()].GridColumnStyles.Count; c++)
            {
                DataGridColumnStyle dgc = TableStyles[GetCurrentTableStyle()].GridColumnStyles[c];

                // Standard bool columns are swapped for BooleanColumn so that toggling a checkbox
                // raises ContentChanged. AllowNull is false, so only true and false can be chosen.
                if (dgc is DataGridBoolColumn)
                {
                    BooleanColumn mdgbc = new BooleanColumn(c);
                    mdgbc.HeaderText = dgc.HeaderText;
                    mdgbc.MappingName = dgc.MappingName;
                    mdgbc.AllowNull = false;
                    mdgbc.Width = dgc.Width;
                    mdgbc.BoolValueChanged += new BoolValueChangedEventHandler(mdgbc_BoolValueChanged);
                    // ReplaceColumnStyle rebuilds the collection, but the loop re-reads Count and
                    // the element on each pass, so index c stays valid. Each call from a resize
                    // replaces only DataGridBoolColumn instances.
                    ReplaceColumnStyle(c, mdgbc);
                }
            }
        }


        /// <summary>
        /// Gibt den Stil zurück, der zur Zeit verwendet wird.
        /// </summary>
        /// <returns>aktueller Stil</returns>
        private string GetCurrentTableStyle()
        {

            // With exactly one style it is used whatever its mapping name; with several, the one
            // mapped to the table name from FillGrid is used.
            if (TableStyles.Count == 0)
                return string.Empty;
            else if (TableStyles.Count == 1)
                return TableStyles[0].MappingName;
            else
                return TableStyles[tablename].MappingName;
        }


        /// <summary>
        /// Initialisiert die Übersetzung
        /// </summary>
        public void InitializeTranslate()
        {
            foreach (DataGridTableStyle ts in TableStyles)
            {
                foreach (DataGridColumnStyle dgc in ts.GridColumnStyles)
                {
                    // Translates the current header text, so calling this twice passes already
                    // translated text through the translator again.
                    dgc.HeaderText = Sprachtools.TranslateVar(dgc.HeaderText);
                }
            }
        }


        /// <summary>
        /// Ruft das ContentChanged-Event auf, falls es existiert.
        /// </summary>
        private void OnContentChanged()
        {
            // Edits on a read-only grid are not reported.
            if (!ReadOnly)
                if (ContentChanged != null)
                    ContentChanged(this, null);
        }

        /// <summary>
        /// Ersetzt einen DataGridColumnStyle mit einem eigenen.
        /// </summary>
        /// <param name="Pos">Position der zu ersetzenden Spalte</param>
        /// <param name="NewStyle">Der neue DataGridColumnStyle</param>
        public void ReplaceColumnStyle(int Pos, DataGridColumnStyle NewStyle)
        {
            // GridColumnStyles has no indexed setter, so the whole collection is copied, one entry
            // is swapped, and the collection is rebuilt in the same order. Pos must lie inside the
            // current column range.
            DataGridColumnStyle[] tempArr = new DataGridColumnStyle[TableStyles[GetCurrentTableStyle()].GridColumnStyles.Count];
            TableStyles[GetCurrentTableStyle()].GridColumnStyles.CopyTo(tempArr, 0);
            tempArr[Pos] = NewStyle;
            TableStyles[GetCurrentTableStyle()].GridColumnStyles.Clear();
            TableStyles[GetCurrentTableStyle()].GridColumnStyles.AddRange(tempArr);
        }


        /// <summary>
        /// aktualisiert die angezeigten Daten.
        /// </summary>
        public new void Update()
        {
            // Reapplies the selection colour, as the constructor does; this also happens when
            // there is no current user.
            SelectionBackColor = ZephirColors.Scrollfarbe;
            base.Update();
        }


        /// <summary>
        /// Prüft alle Daten des Controls und schreibt die Inhalte
        /// in die Datenquelle zurück.
        /// </summary>
        /// <returns>Gibt true zurück, wenn alle Tests erfolgreich abgeschlossen wurden.</returns>
        public bool ValidateAndAcceptChanges()
        {

            // -------------------------------------------------
            // Bearbeiten aus Grid raus
            //
            // Das muss hier durch diesen Hack gemacht werden, da
            // sonst DataGridComboBoxColumns einen Fehlzustand bekommen.
            if (ContainsFocus)
            {
                // aktuelle Zellen merken
                int mCol = CurrentCell.ColumnNumber;
                // Assumes the grid has at least two columns and two rows to move the cell to.
                // Otherwise the temporary cell points outside the grid.
                int mRow = CurrentCell.RowNumber;

                // kleine Wackelei im Grid
                DataGridCell dgc = CurrentCell;
                if (dgc.ColumnNumber != 0)
                    dgc.ColumnNumber = 0;
                else
                    dgc.ColumnNumber = 1;

                if (dgc.RowNumber != 0)
                    dgc.RowNumber = 0;
                else
                    dgc.RowNumber = 1;

                // Moving the current cell away and then back forces the grid to finish editing the
                // active cell, including combo box columns, before the binding edit is ended.
                CurrentCell = dgc;

                // zuvor gemerkte Zelle setzen
                dgc.ColumnNumber = mCol;
                dgc.RowNumber = mRow;
                // DoEvents then lets queued messages from the cell change be processed before
                // EndCurrentEdit commits the row to the source.
                CurrentCell = dgc;

                // sind Änderungen vorgenommen worden?
                // wenn ja, erstmal abarbeiten
                System.Windows.Forms.Application.DoEvents();

                // Bearbeitung des Bindings beenden
                BindingContext[DataSource, DataMember].EndCurrentEdit();
            }



            // -------------------------------------------------
            CancelEventArgs mE = new CancelEventArgs();
            // Raises the normal Validating event so subscribers can veto by setting Cancel.
            OnValidating(mE);

            // Row errors set on the table win over a successful Validating result.
            if (Table != null && Table.HasErrors)
                return false;

            if (mE.Cancel)
                return false;

            // -------------------------------------------------
            // Änderungen in der Tabelle annehmen
            if (Table != null)
                Table.AcceptChanges();

            return true;
        }

        #endregion



        #region ----- Eventhandler -----

        /// <summary>
        /// Eventhandler, der ausgelöst wird, wenn in einem boolschen Wert
        /// etwas geändert wird.
        /// </summary>
        private void BoolValueWasChanged(object sender, BoolValueChangedEventArgs e)
        {
            OnContentChanged();
        }


        /// <summary>
        /// Eventhandler, der ausgelöst wird, wenn sich der Inhalt des Grids ändert.
        /// </summary>
        private void ColumnWasChanged(object sender, DataColumnChangeEventArgs e)
        {
            OnContentChanged();
        }


        /// <summary>
        /// Eventhandler für Änderungen im Grid
        /// </summary>
        protected virtual void Grid_CurCellChange(object sender, System.EventArgs e)
        {
            // Kept as an override point for derived grids; the base reacts to nothing here.
            return;
        }

        /// <summary>
        /// Wird beim Betreten des Grids aufgerufen
        /// </summary>
        private void GridEntered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Eventhandler, der ausgelöst wird, wenn in einem boolschen Wert
        /// etwas geändert wird.
        /// </summary>
        private void mdgbc_BoolValueChanged(object sender, BoolValueChangedEventArgs e)
        {
            OnContentChanged();
        }


        /// <summary>
        /// Überschriebene OnPaint-Methode. Zeichnet zusätzlich die Gitternetzlinien.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (User.Current == null)
                return;
            // Own lines are only drawn when GridLineStyle is not None and data is bound. FillGrid
            // turns off the style's built-in lines, so these drawn lines replace them.
            if (GridLineStyle == DataGridLineStyle.None || DataSource == null)
                return;

            Color gridlinecolor = TableStyles[GetCurrentTableStyle()].GridLineColor;
            // Vertical lines start below the header: the preferred row height plus 6 when headers
            // show, otherwise 1.
            int rowheight = ColumnHeadersVisible ? TableStyles[GetCurrentTableStyle()].PreferredRowHeight + 6 : 1;
            int columns = TableStyles[GetCurrentTableStyle()].GridColumnStyles.Count;
            // Starts at minus the horizontal scroll offset so the lines move with scrolled
            // columns.
            int columnwidth = -HorizScrollBar.Value;
            if (TableStyles[GetCurrentTableStyle()].RowHeadersVisible)
                columnwidth += TableStyles[GetCurrentTableStyle()].RowHeaderWidth;
            for (int i = 0; i < columns; i++)
            {
                columnwidth += TableStyles[GetCurrentTableStyle()].GridColumnStyles[i].DataGridTableStyle.GridColumnStyles[i].Width;
                // One vertical line is drawn just right of each column's end, down to the bottom
                // of the client area.
                pe.Graphics.DrawLine(new Pen(gridlinecolor, 1), columnwidth + 1, rowheight, columnwidth + 1, this.ClientSize.Height);
            }

            int anzEntries = this.BindingContext[DataSource].Count;
            int mRowheight = TableStyles[GetCurrentTableStyle()].PreferredRowHeight + 2;
            int mColheight = rowheight + mRowheight;

            // Horizontal lines fill the whole client height at a spacing of preferred row height +
            // 2, drawn even below the last data row. For example, a 200-pixel height with a
            // 20-pixel spacing draws 10 lines.
            for (int i = 0; i < this.ClientSize.Height / mRowheight; i++)
            {
                pe.Graphics.DrawLine(new Pen(gridlinecolor, 1), 3, mColheight, this.ClientSize.Width, mColheight);
                mColheight += mRowheight;
            }
        }


        private void ParentWasResized(object sender, EventArgs e)
        {
            FillWidth();
        }

        /// <summary>
        /// Process Cursor keys in datagrid control
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Return:
                    break;

                case Keys.Escape:
                    break;

                default:
                    // Every key outside the arrow range (Left, Up, Right, Down), apart from Return
                    // and Escape, counts as a content change. Unlike OnContentChanged, this also
                    // fires while the grid is read-only.
                    if (keyData < Keys.Left || keyData > Keys.Down)
                        if (ContentChanged != null)
                            ContentChanged(this, null);
                    break;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// EventHandler, der ausgelöst wird, wenn in den Daten einer Zeile Änderungen stattfinden.
        /// </summary>
        private void RowWasChanged(object sender, DataRowChangeEventArgs e)
        {
            OnContentChanged();
        }


        /// <summary>
        /// Eventhandler, der ausgelöst wird, wenn in einem Text etwas geändert wird.
        /// </summary>
        private void TextWasChanged(object sender, EventArgs e)
        {
            OnContentChanged();
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // ZephirDataGrid
            // 
            this.BackgroundColor = System.Drawing.SystemColors.Window;
            this.CaptionVisible = false;
            this.ParentRowsVisible = false;
            this.RowHeadersVisible = false;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }

}
