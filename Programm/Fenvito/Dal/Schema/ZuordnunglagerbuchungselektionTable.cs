/*
 * Maps the zuordnunglagerbuchungselektion table to public readonly TableColumn fields. The
 * constructor passes the table name and the caller's alias to the base Table, assigns
 * ZuordnungLagerbuchungselektionID as PrimaryKey with AutoIncrement set, and then creates the
 * remaining columns in declaration order.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZuordnunglagerbuchungselektionTable : Table
    {
        public readonly TableColumn ZuordnungLagerbuchungselektionID;
        public readonly TableColumn InventurID, ArtikelID;
        public readonly TableColumn AusgangsLagerOrtID, AusgangsLOBereichID, AusgangsLOPlatzID;
        public readonly TableColumn ZiellagerOrtID, ZielLOBereichID, ZielLOPlatzID;
        public readonly TableColumn Menge, Umlagerungsmenge;

        public ZuordnunglagerbuchungselektionTable(string alias) : base("zuordnunglagerbuchungselektion", alias)
        {
            ZuordnungLagerbuchungselektionID = new TableColumn(this, "ZuordnungLagerbuchungselektionID");
            PrimaryKey = ZuordnungLagerbuchungselektionID;
            AutoIncrement = true;

            InventurID = new TableColumn(this, "InventurID");
            ArtikelID = new TableColumn(this, "ArtikelID");
            // The three Ausgangs columns form one location group of Lagerort, Bereich and Platz
            // IDs; the three Ziel columns below repeat the same pattern.
            AusgangsLagerOrtID = new TableColumn(this, "AusgangsLagerOrtID");
            AusgangsLOBereichID = new TableColumn(this, "AusgangsLOBereichID");
            AusgangsLOPlatzID = new TableColumn(this, "AusgangsLOPlatzID");
            // The column string begins ZiellagerOrtID with a lowercase l, while ZielLOBereichID
            // and ZielLOPlatzID capitalise the L.
            ZiellagerOrtID = new TableColumn(this, "ZiellagerOrtID");
            ZielLOBereichID = new TableColumn(this, "ZielLOBereichID");
            ZielLOPlatzID = new TableColumn(this, "ZielLOPlatzID");
            Menge = new TableColumn(this, "Menge");
            Umlagerungsmenge = new TableColumn(this, "Umlagerungsmenge");
        }
    }
}
