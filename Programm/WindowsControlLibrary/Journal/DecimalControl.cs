/*
 * Read-only NumericUpDown showing a decimal with two places. Its range is set to the full decimal
 * range, so any value can be assigned to Wert without NumericUpDown rejecting it as out of range.
 */
using System.Windows.Forms;

namespace WindowsControlLibrary.Journal
{
    /// <summary>Anzeige eines Dezimal-Journalfelds mit zwei Nachkommastellen (<see cref="JournalfeldAttribute.ControlTyp"/>).</summary>
    public class DecimalControl : NumericUpDown
    {
        public DecimalControl()
        {
            DecimalPlaces = 2;
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            ReadOnly = true;
        }

        public decimal Wert
        {
            get => Value;
            set => Value = value;
        }
    }
}
