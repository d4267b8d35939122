/*
 * Describes the anschrift table for the DatabaseLibrary data layer. Each readonly field is a
 * TableColumn bound to this table instance. The constructor passes the fixed table name and the
 * caller's alias to the base.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle anschrift.
    /// </summary>
    public sealed class AnschriftTable : Table
    {
        public readonly TableColumn AnschriftID;
        public readonly TableColumn BundeslandID;
        public readonly TableColumn LandID;
        public readonly TableColumn aBundesland;
        public readonly TableColumn aOrt;
        public readonly TableColumn aPLZ;
        public readonly TableColumn aPostfach;
        public readonly TableColumn aStrasse;

        public AnschriftTable(string alias) : base("anschrift", alias)
        {
            AnschriftID = new TableColumn(this, "AnschriftID");
            // The key column has to exist before it can be assigned, so PrimaryKey and
            // AutoIncrement are set right after AnschriftID is created.
            PrimaryKey = AnschriftID;
            AutoIncrement = true;
            BundeslandID = new TableColumn(this, "BundeslandID");
            LandID = new TableColumn(this, "LandID");
            aBundesland = new TableColumn(this, "aBundesland");
            aOrt = new TableColumn(this, "aOrt");
            aPLZ = new TableColumn(this, "aPLZ");
            aPostfach = new TableColumn(this, "aPostfach");
            aStrasse = new TableColumn(this, "aStrasse");
        }
    }
}
