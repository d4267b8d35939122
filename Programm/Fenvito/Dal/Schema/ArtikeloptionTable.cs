/*
 * Maps the "artikeloption" table: the constructor builds five readonly TableColumn fields against
 * this instance and alias and makes ArtikelOptionID the auto-incrementing primary key, which must
 * come after that column is created.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArtikeloptionTable : Table
{
    public readonly TableColumn ArtikelOptionID;
    public readonly TableColumn BasisartikelID;
    public readonly TableColumn OptionenID;
    public readonly TableColumn Position;
    public readonly TableColumn aBezeichnung;

    public ArtikeloptionTable(string alias): base ("artikeloption", alias)
    {
        ArtikelOptionID = new TableColumn(this, "ArtikelOptionID");
        PrimaryKey = ArtikelOptionID;
        AutoIncrement = true;
        BasisartikelID = new TableColumn(this, "BasisartikelID");
        OptionenID = new TableColumn(this, "OptionenID");
        Position = new TableColumn(this, "Position");
        aBezeichnung = new TableColumn(this, "aBezeichnung");
    }
}
