using System.Collections;

namespace DatabaseLibrary
{
    /// <summary>Durchläuft die Zeilen (<see cref="ZephirDataRow"/>) einer <see cref="ZephirDataTable"/>, ohne deren Cursor zu bewegen.</summary>
    public class ZDT_Enumerator : IEnumerator
    {
        protected readonly ZephirDataTable table;
        private int pos = -1;

        public ZDT_Enumerator(ZephirDataTable Table)
        {
            table = Table;
        }

        public virtual object Current => table.GetDataRow(pos);

        public virtual bool MoveNext()
        {
            if (pos < table.RowCount) pos++;
            return pos < table.RowCount;
        }

        public virtual void Reset() => pos = -1;
    }
}
