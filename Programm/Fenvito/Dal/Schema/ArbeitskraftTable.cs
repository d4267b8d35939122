/*
 * Maps the "arbeitskraft" table: the constructor binds one readonly TableColumn per column to this
 * instance under the given alias and declares ARBEITSKRAFTID the auto-incrementing primary key.
 * The remaining fields are ID-suffixed columns, two aBemerkung columns and three fp-prefixed
 * columns, all addressed through these fields.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArbeitskraftTable : Table
{
    public readonly TableColumn ArbeitskraftID;
    public readonly TableColumn PersID;
    public readonly TableColumn LeiharbeiterID;
    public readonly TableColumn LieferantID;
    public readonly TableColumn UntertypID;
    public readonly TableColumn TeamID;
    public readonly TableColumn EinsatzortID;
    public readonly TableColumn DetailID;
    public readonly TableColumn RessourcenHeaderID;
    public readonly TableColumn aBemerkung;
    public readonly TableColumn aBemerkunghistory;
    public readonly TableColumn fpVkfaktor;
    public readonly TableColumn fpLohnkosten;
    public readonly TableColumn fpVkpreis;
    public readonly TableColumn KostentraegerID;
    public readonly TableColumn KostenstelleID;
    public readonly TableColumn EinheitLohnID;

    public ArbeitskraftTable(string alias): base ("arbeitskraft", alias)
    {
        ArbeitskraftID = new TableColumn(this, "ARBEITSKRAFTID");
        // This is assigned after ArbeitskraftID is built; earlier, the readonly field would still
        // be null.
        PrimaryKey = ArbeitskraftID;
        AutoIncrement = true;
        PersID = new TableColumn(this, "PersID");
        LeiharbeiterID = new TableColumn(this, "LeiharbeiterID");
        LieferantID = new TableColumn(this, "LieferantID");
        // From here the column strings switch between upper case and mixed case. The string, not
        // the field name, is what reaches TableColumn.
        UntertypID = new TableColumn(this, "UNTERTYPID");
        TeamID = new TableColumn(this, "TEAMID");
        EinsatzortID = new TableColumn(this, "EINSATZORTID");
        DetailID = new TableColumn(this, "DETAILID");
        RessourcenHeaderID = new TableColumn(this, "RessourcenHeaderID");
        aBemerkung = new TableColumn(this, "ABEMERKUNG");
        aBemerkunghistory = new TableColumn(this, "ABEMERKUNGHISTORY");
        fpVkfaktor = new TableColumn(this, "FPVKFAKTOR");
        fpLohnkosten = new TableColumn(this, "FPLOHNKOSTEN");
        fpVkpreis = new TableColumn(this, "FPVKPREIS");
        KostentraegerID = new TableColumn(this, "KOSTENTRAEGERID");
        KostenstelleID = new TableColumn(this, "KOSTENSTELLEID");
        // EinheitLohnID keeps mixed case in its column string, unlike the upper-case columns just
        // above it.
        EinheitLohnID = new TableColumn(this, "EinheitLohnID");
    }
}
