/*
 * Maps the lagereinzelobjekte table to four columns with no PrimaryKey or AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle lagereinzelobjekte.
    /// </summary>
    public sealed class LagereinzelobjekteTable : Table
    {
        public readonly TableColumn LagerplatzID;
        public readonly TableColumn VariantenID;
        /// <summary>
        /// fpEKP and fpMenge are stored as separate columns; this class computes no value from the
        /// two of them.
        /// </summary>
        public readonly TableColumn fpEKP;
        public readonly TableColumn fpMenge;

        public LagereinzelobjekteTable(string alias) : base("lagereinzelobjekte", alias)
        {
            LagerplatzID = new TableColumn(this, "LagerplatzID");
            VariantenID = new TableColumn(this, "VariantenID");
            fpEKP = new TableColumn(this, "fpEKP");
            fpMenge = new TableColumn(this, "fpMenge");
        }
    }
}
