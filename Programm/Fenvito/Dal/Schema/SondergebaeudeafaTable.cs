/*
 * Maps the sondergebaeudeafa table onto a Table subclass whose public readonly TableColumn fields
 * each stand for one column. The constructor passes the fixed table name and the caller's alias to
 * the base class, creates every column against this instance, and marks SonderGebaeudeAfaID as the
 * auto-increment primary key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SondergebaeudeafaTable : Table
    {
        public SondergebaeudeafaTable (string alias) : base ("sondergebaeudeafa", alias)
        {
            SonderGebaeudeAfaID = new TableColumn (this, "SonderGebaeudeAfaID");            
            // This must come after the column is created above, because until then the readonly
            // field is still null.
            PrimaryKey = SonderGebaeudeAfaID;
            AutoIncrement = true;
            aAfaArt = new TableColumn (this, "aAfaArt");
            dateGueltigVon = new TableColumn (this, "dateGueltigVon");
            dateGueltigBis = new TableColumn (this, "dateGueltigBis");
            fpSatzMax = new TableColumn (this, "fpSatzMax");
            // The column name is the lowercase string "zeitraum", not the field name.
            Zeitraum = new TableColumn (this, "zeitraum");
            Mindestverbleib = new TableColumn (this, "Mindestverbleib");
            aZusatzangaben = new TableColumn (this, "aZusatzangaben");
            bSonderAfa = new TableColumn (this, "bSonderAfa");
            VersionHash = new TableColumn (this, "VersionHash");
        }

        public readonly TableColumn SonderGebaeudeAfaID;
        public readonly TableColumn aAfaArt;
        public readonly TableColumn dateGueltigVon;
        public readonly TableColumn dateGueltigBis;
        public readonly TableColumn fpSatzMax;
        public readonly TableColumn Zeitraum;
        public readonly TableColumn Mindestverbleib;
        public readonly TableColumn aZusatzangaben;
        public readonly TableColumn bSonderAfa;
        public readonly TableColumn VersionHash;
    }
}
