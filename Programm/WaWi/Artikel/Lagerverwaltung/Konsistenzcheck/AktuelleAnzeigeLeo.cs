/*
 * Bundles a grid cell, its data row and the LagerEinzelobjekt read from column 16 of that row. The
 * object is read once in the constructor, so setting Zeile later does not change LagerObjekt.
 */
using System.Data;
using System.Windows.Forms;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    public class AktuelleAnzeigeLeo
    {
        private DataGridCell dgc;
        private DataRow dr;
        private object o = new object();

        public AktuelleAnzeigeLeo(DataGridCell DGCell, DataRow DRow)
        {
            dgc = DGCell;
            dr = DRow;
            // Because of the as cast, any other value in column 16 leaves LagerObjekt null instead
            // of throwing.
            o = DRow.ItemArray[16] as LagerEinzelobjekt;
        }
        public DataGridCell Zelle { get { return dgc; } set { dgc = value; } }
        public DataRow Zeile { get { return dr; } set { dr = value; } }
        public LagerEinzelobjekt LagerObjekt { get { return (LagerEinzelobjekt)o; } set { o = value; } }

    }
}
