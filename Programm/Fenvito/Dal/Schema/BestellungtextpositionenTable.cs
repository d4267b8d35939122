/*
 * Maps the bestellungtextpositionen table, with its auto-increment key BestellungTextPositionenID
 * and the columns for BestellungID, BelegPosition, QuellBelegID, the text and the format type. As
 * in the other tables, the key column is created first and registered before the remaining
 * columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle bestellungtextpositionen (Textzeilen eines Belegs).
    /// </summary>
    public sealed class BestellungtextpositionenTable : Table
    {
        public readonly TableColumn BestellungTextPositionenID;
        public readonly TableColumn BestellungID;
        public readonly TableColumn BelegPosition;
        public readonly TableColumn QuellBelegID;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn aText;
        public readonly TableColumn eFormatPositionsTyp;

        public BestellungtextpositionenTable(string alias) : base("bestellungtextpositionen", alias)
        {
            BestellungTextPositionenID = new TableColumn(this, "BestellungTextPositionenID");
            // PrimaryKey and AutoIncrement are base-class members; the explicit this. has the same
            // effect as the unqualified assignments in the other tables.
            this.PrimaryKey = BestellungTextPositionenID;
            this.AutoIncrement = true;
            // The remaining columns are created in declaration order, and each is tied to this
            // instance.
            BestellungID = new TableColumn(this, "BestellungID");
            BelegPosition = new TableColumn(this, "BelegPosition");
            QuellBelegID = new TableColumn(this, "QuellBelegID");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
            aText = new TableColumn(this, "aText");
            eFormatPositionsTyp = new TableColumn(this, "eFormatPositionsTyp");
        }
    }
}
