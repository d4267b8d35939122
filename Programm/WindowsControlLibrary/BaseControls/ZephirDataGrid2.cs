using System;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using System.ComponentModel;

namespace WindowsControlLibrary.BaseControls
{

    /// <summary>
    /// Variant without its own data table. It works on whatever the caller binds, stretches the
    /// last column on resize and on first display, and also reports clicks as content changes.
    /// </summary>
    public class ZephirDataGrid2 : DataGrid, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl
    {
        #region Membervariablen

        /// <summary>
        /// Makes sure the width is stretched only on the first time the grid becomes visible; later
        /// size changes are handled by OnSizeChanged.
        /// </summary>
        private bool widthInited = false;
        private System.ComponentModel.IContainer components;

        #endregion



        /// <summary>
        /// Wird nach jeder Änderung, die vom Benutzer vorgenommen wird, aufgerufen.
        /// </summary>
        public event EventHandler ContentChanged;




        #region ----- Konstruktor -----

        public ZephirDataGrid2()
        {
            InitializeComponent();
            if (User.Current == null)
                return;

            SelectionBackColor = ZephirColors.Scrollfarbe;
        }

        #endregion



        #region ----- Eigenschaften -----

        public bool Protected
        {
            get
            {
                return ReadOnly;
            }
            set
            {
                // Unlike ZephirDataGrid, the colours are applied even when there is no current
                // user.
                ReadOnly = value;
                if (value == true)
                {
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
                        // The style foreground stays at ProtectedFontColor in the unprotected
                        // state; only the grid ForeColor changes.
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
        /// positioniert die Von Zephir festgelegte Grids-Breite. (erste Stelle)
        /// </summary>
        public void FillWidth()
        {
            // Skipped without table styles, which makes it harmless when a resize or visibility
            // change happens before styles are set up.
            if (TableStyles.Count > 0)
            {
                int gridwidth = TableStyles[GetCurrentTableStyle()].GridColumnStyles.Count;

                // Same calculation as in ZephirDataGrid: the last column takes the client width
                // minus 4, minus the row header and the other columns, and only grows into free
                // space. A style with no columns is left as it is.
                int mycw = ClientSize.Width - 4;
                int tw = TableStyles[GetCurrentTableStyle()].RowHeadersVisible ? TableStyles[GetCurrentTableStyle()].RowHeaderWidth : 0;

                for (int i = 0; i < gridwidth - 1; i++)
                {
                    tw += TableStyles[GetCurrentTableStyle()].GridColumnStyles[i].Width;
                }

                if (gridwidth > 0 && tw < mycw)
                    TableStyles[GetCurrentTableStyle()].GridColumnStyles[gridwidth - 1].Width = mycw - tw;
            }
        }


        /// <summary>
        /// Gibt den Stil zurück, der zur Zeit verwendet wird.
        /// </summary>
        /// <returns>aktueller Stil</returns>
        private string GetCurrentTableStyle()
        {

            if (TableStyles.Count == 0)
                return string.Empty;
            else if (TableStyles.Count == 1)
                return TableStyles[0].MappingName;
            else
                return DataMember;
        }


        /// <summary>
        /// aktualisiert die angezeigten Daten.
        /// </summary>
        public new void Update()
        {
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
                int mRow = CurrentCell.RowNumber;

                // kleine Wackelei im Grid
                DataGridCell dgc = CurrentCell;
                // The current cell is moved away and back to force the active cell, including
                // combo box columns, to commit. This needs at least two columns and two rows.
                if (dgc.ColumnNumber != 0)
                    dgc.ColumnNumber = 0;
                else
                    dgc.ColumnNumber = 1;

                if (dgc.RowNumber != 0)
                    dgc.RowNumber = 0;
                else
                    dgc.RowNumber = 1;

                CurrentCell = dgc;

                // zuvor gemerkte Zelle setzen
                dgc.ColumnNumber = mCol;
                dgc.RowNumber = mRow;
                CurrentCell = dgc;

                // sind Änderungen vorgenommen worden?
                // wenn ja, erstmal abarbeiten
                System.Windows.Forms.Application.DoEvents();

                // Bearbeitung des Bindings beenden
                BindingContext[DataSource, DataMember].EndCurrentEdit();
            }



            // -------------------------------------------------
            CancelEventArgs mE = new CancelEventArgs();
            // No AcceptChanges and no row-error check here, unlike ZephirDataGrid; only the
            // Validating result decides.
            this.OnValidating(mE);

            return !mE.Cancel;
        }

        #endregion


        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            FillWidth();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible == true && widthInited == false)
            {
                FillWidth();
                widthInited = true;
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
                    // Any key except Return, Escape and the arrow keys raises ContentChanged,
                    // whatever the ReadOnly state.
                    if (keyData < Keys.Left || keyData > Keys.Down)
                        if (ContentChanged != null)
                            ContentChanged(this, EventArgs.Empty);
                    break;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Löst beim Klicken in das Grid das ContentChanged-Event aus.
        /// </summary>
        private void ZephirDataGrid2_Click(object sender, EventArgs e)
        {
            // A click alone is reported as a change, even if no value was edited.
            if (ContentChanged != null)
                ContentChanged(this, EventArgs.Empty);

        }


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
            // ZephirDataGrid2
            // 
            this.Click += new System.EventHandler(this.ZephirDataGrid2_Click);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }

}
