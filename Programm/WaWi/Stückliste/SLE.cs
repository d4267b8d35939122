/*
 * Enumerates a Stückliste by stepping the current row of its DataTable and wrapping that row in a
 * new StücklistenPosition on each read of Current. The enumerator shares the table's row pointer,
 * so moving the table elsewhere during enumeration changes what Current returns.
 */
namespace WaWi.Stückliste
{
    #region Enumerator

    public class SLE : System.Collections.IEnumerator
    {
        private Stückliste stklst = null;
        private bool bInvalid = false;
        /// <summary>
        /// -1 means before the first row and -2 means past the end; otherwise it holds the table's
        /// cursor.
        /// </summary>
        private int cursor = -1;

        public SLE(Stückliste Stklst)
        {
            stklst = Stklst;
        }

        public object Current
        {
            get
            {
                if (bInvalid || cursor < 0)
                    throw new System.InvalidOperationException();

                return new StücklistenPosition(stklst, stklst.DataTable.CurrentDataRow);
            }
        }

        public bool MoveNext()
        {
            if (bInvalid)
                throw new System.InvalidOperationException();

            switch (cursor)
            {
                case -1: stklst.DataTable.First();
                    break;
                // Once the end is reached, further calls return false without touching the table
                // until Reset.
                case -2: return false;
                default: stklst.DataTable.Next();
                    break;
            }

            if (stklst.DataTable.EOF)
            {
                cursor = -2;
                return false;
            }

            cursor = stklst.DataTable.Cursor;

            return true;
        }

        public void Reset()
        {
            if (bInvalid)
                throw new System.InvalidOperationException();

            // Only the local state is reset; the next MoveNext moves the table back to its first
            // row.
            cursor = -1;
        }
    }

    #endregion
}
