/*
 * Maps the "artikeloptionswerte" table to eleven readonly TableColumn fields created in the
 * constructor for this instance and alias, with ArtikelOptionsWerteID as the auto-incrementing
 * primary key. Besides WerteID and ArtikelOptionID, there are fpEK, six numbered fpPL columns and
 * AufschlagInProzent.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArtikeloptionswerteTable : Table
{
    public readonly TableColumn ArtikelOptionsWerteID;
    public readonly TableColumn WerteID;
    public readonly TableColumn ArtikelOptionID;
    public readonly TableColumn fpEK;
    public readonly TableColumn fpPL1;
    public readonly TableColumn fpPL2;
    public readonly TableColumn fpPL3;
    public readonly TableColumn fpPL4;
    public readonly TableColumn fpPl5;
    public readonly TableColumn fpPL6;
    public readonly TableColumn AufschlagInProzent;

    public ArtikeloptionswerteTable(string alias): base ("artikeloptionswerte", alias)
    {
        ArtikelOptionsWerteID = new TableColumn(this, "ArtikelOptionsWerteID");
        PrimaryKey = ArtikelOptionsWerteID;
        AutoIncrement = true;
        WerteID = new TableColumn(this, "WerteID");
        ArtikelOptionID = new TableColumn(this, "ArtikelOptionID");
        fpEK = new TableColumn(this, "fpEK");
        fpPL1 = new TableColumn(this, "fpPL1");
        fpPL2 = new TableColumn(this, "fpPL2");
        fpPL3 = new TableColumn(this, "fpPL3");
        fpPL4 = new TableColumn(this, "fpPL4");
        // The field is spelled fpPl5 and its column string is "FPPL5", both differing in case from
        // the other five fpPL entries; code must use the field name as written.
        fpPl5 = new TableColumn(this, "FPPL5");
        fpPL6 = new TableColumn(this, "fpPL6");
        AufschlagInProzent = new TableColumn(this, "AufschlagInProzent");
    }
}
