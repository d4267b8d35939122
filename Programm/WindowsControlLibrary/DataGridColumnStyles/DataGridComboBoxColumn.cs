using System.Drawing;
using System.Windows.Forms;

namespace WindowsControlLibrary.DataGridColumnStyles
{
    /// <summary>
    /// Textspalte des ZephirDataGrid, deren Zellen über eine Auswahlliste (Combo) bearbeitet werden:
    /// beim Bearbeiten liegt die Combo über der Zelle, beim Übernehmen wird ihr Text in die Zeile geschrieben.
    /// </summary>
    public class DataGridComboBoxColumn : DataGridTextBoxColumn
    {
        public ComboBox Combo { get; } = new ComboBox { Visible = false };

        protected override void Edit(System.Windows.Forms.CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
        {
            base.Edit(source, rowNum, bounds, readOnly, displayText, cellIsVisible);
            if (readOnly || !cellIsVisible)
                return;
            TextBox.Visible = false;
            Combo.Parent = TextBox.Parent;
            Combo.Bounds = bounds;
            Combo.Text = GetColumnValueAtRow(source, rowNum)?.ToString();
            Combo.Visible = true;
            Combo.BringToFront();
        }

        protected override bool Commit(System.Windows.Forms.CurrencyManager dataSource, int rowNum)
        {
            if (Combo.Visible)
            {
                TextBox.Text = Combo.Text;
                SetColumnValueAtRow(dataSource, rowNum, Combo.Text);
                Combo.Visible = false;
            }
            return base.Commit(dataSource, rowNum);
        }
    }
}
