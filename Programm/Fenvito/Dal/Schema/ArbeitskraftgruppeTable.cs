/*
 * Maps the "arbeitskraftgruppe" table into nine readonly TableColumn fields created in the
 * constructor against this instance and its alias, with ARBEITSKRAFTGRUPPENID made the
 * auto-incrementing primary key.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArbeitskraftgruppeTable : Table
{
    public readonly TableColumn ArbeitskraftgruppenID;
    public readonly TableColumn RessourcenHeaderID;
    public readonly TableColumn fpProduktivitat;
    public readonly TableColumn fpSolloutput;
    public readonly TableColumn fpIstoutput;
    public readonly TableColumn OrganisationsebeneID;
    public readonly TableColumn aBemerkung;
    public readonly TableColumn aBemerkunghistory;
    public readonly TableColumn eStatus;

    public ArbeitskraftgruppeTable(string alias): base ("arbeitskraftgruppe", alias)
    {
        ArbeitskraftgruppenID = new TableColumn(this, "ARBEITSKRAFTGRUPPENID");
        // This comes after the column is created because the field is null until that line runs.
        PrimaryKey = ArbeitskraftgruppenID;
        AutoIncrement = true;
        RessourcenHeaderID = new TableColumn(this, "RessourcenHeaderID");
        fpProduktivitat = new TableColumn(this, "FPPRODUKTIVITAT");
        fpSolloutput = new TableColumn(this, "FPSOLLOUTPUT");
        fpIstoutput = new TableColumn(this, "FPISTOUTPUT");
        OrganisationsebeneID = new TableColumn(this, "ORGANISATIONSEBENEID");
        aBemerkung = new TableColumn(this, "ABEMERKUNG");
        aBemerkunghistory = new TableColumn(this, "ABEMERKUNGHISTORY");
        // eStatus and RessourcenHeaderID keep mixed case in their column strings, while the rest
        // are upper case.
        eStatus = new TableColumn(this, "eStatus");
    }
}
