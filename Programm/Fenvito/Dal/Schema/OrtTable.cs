/*
 * Maps the ort table to seven columns, with OrtID as the PrimaryKey.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle ort.
    /// </summary>
    public sealed class OrtTable : Table
    {
        public readonly TableColumn OrtID;
        public readonly TableColumn BundID;
        public readonly TableColumn LandID;
        public readonly TableColumn aOrt;
        public readonly TableColumn aPLZ;
        public readonly TableColumn aVorwahl;
        public readonly TableColumn bBenutzerdefiniert;

        public OrtTable(string alias) : base("ort", alias)
        {
            OrtID = new TableColumn(this, "OrtID");
            // AutoIncrement is never assigned in this constructor. Every other table in this
            // schema that sets a PrimaryKey also sets AutoIncrement to true right after it.
            PrimaryKey = OrtID;
            BundID = new TableColumn(this, "BundID");
            LandID = new TableColumn(this, "LandID");
            aOrt = new TableColumn(this, "aOrt");
            aPLZ = new TableColumn(this, "aPLZ");
            aVorwahl = new TableColumn(this, "aVorwahl");
            bBenutzerdefiniert = new TableColumn(this, "bBenutzerdefiniert");
        }
    }
}
