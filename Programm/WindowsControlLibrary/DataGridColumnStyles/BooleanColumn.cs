using System.Windows.Forms;

namespace WindowsControlLibrary.DataGridColumnStyles
{
    public delegate void BoolValueChangedEventHandler(object sender, BoolValueChangedEventArgs e);

    /// <summary>
    /// Bool-Spalte des ZephirDataGrid, die beim Umschalten eines Häkchens BoolValueChanged auslöst
    /// (mit Zeile, Spalte und neuem Wert), damit das Grid ContentChanged melden kann.
    /// </summary>
    public class BooleanColumn : DataGridBoolColumn
    {
        private readonly int spalte;

        public event BoolValueChangedEventHandler BoolValueChanged;

        public BooleanColumn(int column)
        {
            spalte = column;
        }

        protected override void SetColumnValueAtRow(System.Windows.Forms.CurrencyManager source, int rowNum, object value)
        {
            base.SetColumnValueAtRow(source, rowNum, value);
            BoolValueChanged?.Invoke(this, new BoolValueChangedEventArgs(rowNum, spalte, value is bool b && b));
        }
    }
}
