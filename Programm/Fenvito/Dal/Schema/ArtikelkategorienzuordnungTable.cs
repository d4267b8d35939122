/*
 * Maps the "artikelkategorienzuordnung" table to two readonly TableColumn fields, KategorienID and
 * BasisArtikelID, each created in the constructor for this instance and alias; unlike the
 * neighbouring tables, AutoIncrement is not set.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArtikelkategorienzuordnungTable : Table
{
    public readonly TableColumn KategorienID;
    public readonly TableColumn BasisArtikelID;

    public ArtikelkategorienzuordnungTable(string alias): base ("artikelkategorienzuordnung", alias)
    {
        KategorienID = new TableColumn(this, "KategorienID");
        PrimaryKey = KategorienID;
        BasisArtikelID = new TableColumn(this, "BasisArtikelID");
        PrimaryKey = BasisArtikelID;
    }
}
