/*
 * Maps the flsbelegung table to TableColumn fields, with FlsBelegungID as the auto-increment
 * primary key. Its FlsAuftragID column has the same name as the key of FlsauftragTable; no link
 * between the two is declared in this class.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class FlsbelegungTable : Table
    {
        public readonly TableColumn FlsBelegungID;
        public readonly TableColumn FlsAuftragID;
        public readonly TableColumn FapAgID;
        public readonly TableColumn TechPosID;
        public readonly TableColumn eBearbeitungstyp;
        public readonly TableColumn DtBruttoStart;
        public readonly TableColumn DtBruttoEnde;
        public readonly TableColumn NettoMinuten;
        public FlsbelegungTable(string alias)
            : base("flsbelegung", alias)
        {
            FlsBelegungID = new TableColumn(this, "FlsBelegungID");
            PrimaryKey = FlsBelegungID;
            AutoIncrement = true;
            FlsAuftragID = new TableColumn(this, "FlsAuftragID");
            FapAgID = new TableColumn(this, "FapAgID");
            TechPosID = new TableColumn(this, "TechPosID");
            eBearbeitungstyp = new TableColumn(this, "eBearbeitungstyp");
            // Field DtBruttoStart maps to dtBruttoStart with a lower-case d, as does DtBruttoEnde
            // on the next line, so search the schema by the string.
            DtBruttoStart = new TableColumn(this, "dtBruttoStart");
            DtBruttoEnde = new TableColumn(this, "dtBruttoEnde");
            NettoMinuten = new TableColumn(this, "NettoMinuten");
        }
    }
}
