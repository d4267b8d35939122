/*
 * Read-only NumericUpDown for whole numbers.
 */
using System.Windows.Forms;

namespace WindowsControlLibrary.Journal
{
    /// <summary>Anzeige eines ganzzahligen Journalfelds (<see cref="JournalfeldAttribute.ControlTyp"/>).</summary>
    public class Int32Control : NumericUpDown
    {
        public Int32Control()
        {
            DecimalPlaces = 0;
            Minimum = int.MinValue;
            Maximum = int.MaxValue;
            ReadOnly = true;
        }

        public int Wert
        {
            // Minimum and Maximum keep Value inside the Int32 range, so the cast cannot overflow.
            // A fraction assigned directly to Value would be truncated.
            get => (int)Value;
            set => Value = value;
        }
    }
}
