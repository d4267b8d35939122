/*
 * Carries a row index, a column index and a boolean value as event data. The constructor sets all
 * three, and they cannot be changed afterwards.
 */
using System;

namespace WindowsControlLibrary.DataGridColumnStyles
{
    public class BoolValueChangedEventArgs : EventArgs
    {
        public int Row { get; private set; }

        public int Column { get; private set; }

        public bool BoolValue { get; private set; }

        public BoolValueChangedEventArgs(int row, int col, bool val)
        {
            Row = row;
            Column = col;
            BoolValue = val;
        }
    }

}
