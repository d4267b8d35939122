/*
 * Describes the feauftragbelegzuordnung table to the DatabaseLibrary data layer. The constructor
 * creates one TableColumn per column and passes this instance to each one. ZuordnungID is the
 * primary key and is marked as auto-incremented. Callers reach the columns through readonly
 * fields, whose C# names do not always match the column strings.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Belegbezogene Zuordnung eines Fertigungsauftrag
    /// </summary>
    public sealed class FeauftragbelegzuordnungTable : Table
    {
        public readonly TableColumn ZuordnungID;
        public readonly TableColumn FeAuftragID;
        public readonly TableColumn WaWiBelegID;
        public readonly TableColumn KundenID;
        public readonly TableColumn BestellungArtikelPositionenID;
        public readonly TableColumn fpMenge;
        public readonly TableColumn FpmengeWE;
        public readonly TableColumn fpMengeZusatz;
        public readonly TableColumn fpMengeZusatzWE;
        public readonly TableColumn VariantenID;

        /// <summary>
        /// The table name is fixed here and only the alias comes from the caller. Every TableColumn
        /// below receives this instance as its owning table.
        /// </summary>
        public FeauftragbelegzuordnungTable(string alias) : base("feauftragbelegzuordnung", alias)
        {
            ZuordnungID = new TableColumn(this, "ZuordnungID");
            // PrimaryKey has to be assigned after ZuordnungID is created, because until then the
            // readonly field is still null.
            PrimaryKey = ZuordnungID;
            AutoIncrement = true;
            FeAuftragID = new TableColumn(this, "FeAuftragID");
            WaWiBelegID = new TableColumn(this, "WaWiBelegID");
            KundenID = new TableColumn(this, "KundenID");
            BestellungArtikelPositionenID = new TableColumn(this, "BestellungArtikelPositionenID");
            fpMenge = new TableColumn(this, "fpMenge");
            // The field is called FpmengeWE but the column string is fpmengeWE. TableColumn
            // receives only the string, so renaming the field does not change which column is
            // named.
            FpmengeWE = new TableColumn(this, "fpmengeWE");
            fpMengeZusatz = new TableColumn(this, "fpMengeZusatz");
            fpMengeZusatzWE = new TableColumn(this, "fpMengeZusatzWE");
            VariantenID = new TableColumn(this, "VariantenID");
        }
    }
}
