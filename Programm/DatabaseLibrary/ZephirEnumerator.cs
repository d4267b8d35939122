namespace DatabaseLibrary
{
    /// <summary>
    /// Zählt die Objekte auf, die in der Hilfsspalte "object" der Zeilen einer <see cref="ZephirDataTable"/> liegen
    /// (jede Zeile trägt ihr Objekt über <see cref="ZephirDataRow.ObjektIndex"/> ein), statt der Zeilen selbst.
    /// </summary>
    public class ZephirEnumerator : ZDT_Enumerator
    {
        public ZephirEnumerator(ZephirDataTable Table) : base(Table)
        {
        }

        public override object Current
        {
            get
            {
                ZephirDataRow row = (ZephirDataRow)base.Current;
                return row[row.ObjektIndex];
            }
        }
    }
}
