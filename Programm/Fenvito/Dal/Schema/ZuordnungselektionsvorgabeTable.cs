/*
 * Maps the zuordnungselektionsvorgabe table to public readonly TableColumn fields. The constructor
 * passes the table name and the caller's alias to the base Table, makes ZuordnungID the PrimaryKey
 * with AutoIncrement set, and then creates the InventurID, eArt, paired fp/a Von and Bis columns,
 * eVerknuepfung and bAlleLager columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZuordnungselektionsvorgabeTable : Table
    {
        public readonly TableColumn ZuordnungID;
        public readonly TableColumn InventurID;
        public readonly TableColumn eArt;
        public readonly TableColumn fpVon;
        public readonly TableColumn aVon;
        public readonly TableColumn fpBis;
        public readonly TableColumn aBis;
        public readonly TableColumn eVerknuepfung;
        public readonly TableColumn bAlleLager;

        public ZuordnungselektionsvorgabeTable(string alias) : base("zuordnungselektionsvorgabe", alias)
        {
            // The column string is the uppercase "ZUORDNUNGID", while the field is ZuordnungID;
            // code that builds SQL uses this string, not the field name.
            ZuordnungID = new TableColumn(this, "ZUORDNUNGID");
            PrimaryKey = ZuordnungID;
            AutoIncrement = true;

            InventurID = new TableColumn(this, "InventurID");
            eArt = new TableColumn(this, "eArt");
            fpVon = new TableColumn(this, "fpVon");
            aVon = new TableColumn(this, "aVon");
            fpBis = new TableColumn(this, "fpBis");
            aBis = new TableColumn(this, "aBis");
            eVerknuepfung = new TableColumn(this, "eVerknuepfung");
            bAlleLager = new TableColumn(this, "bAlleLager");
        }
    }
}
