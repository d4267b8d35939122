/*
 * Maps the "arbeitsplaetze" table: the constructor creates a TableColumn for each of its ten
 * columns, bound to this instance and alias, and sets ArbeitsplatzID as the auto-incrementing
 * primary key.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArbeitsplaetzeTable : Table
{
    public readonly TableColumn ArbeitsplatzID;
    public readonly TableColumn Nummer;
    public readonly TableColumn aMatchCode;
    public readonly TableColumn aBezeichnung;
    public readonly TableColumn BereicheID;
    public readonly TableColumn aRaum;
    public readonly TableColumn eStatus;
    public readonly TableColumn aBemerkung;
    public readonly TableColumn bMehrfachBelegbar;
    public readonly TableColumn VersionHash;

    public ArbeitsplaetzeTable(string alias): base ("arbeitsplaetze", alias)
    {
        ArbeitsplatzID = new TableColumn(this, "ArbeitsplatzID");
        // This needs ArbeitsplatzID already constructed; swapping the two lines would pass null.
        PrimaryKey = ArbeitsplatzID;
        AutoIncrement = true;
        Nummer = new TableColumn(this, "Nummer");
        aMatchCode = new TableColumn(this, "aMatchCode");
        aBezeichnung = new TableColumn(this, "aBezeichnung");
        BereicheID = new TableColumn(this, "BereicheID");
        aRaum = new TableColumn(this, "aRaum");
        eStatus = new TableColumn(this, "eStatus");
        aBemerkung = new TableColumn(this, "aBemerkung");
        bMehrfachBelegbar = new TableColumn(this, "bMehrfachBelegbar");
        // VersionHash is declared like every other column, and nothing in this class computes or
        // checks its value.
        VersionHash = new TableColumn(this, "VersionHash");
    }
}
