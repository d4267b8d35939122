/*
 * Maps the "arbeitsgangdokumente" table for the data-access layer, with one readonly TableColumn
 * per column. Each is built in the constructor against this instance and the given alias, and ID
 * is designated the auto-incrementing primary key. Callers pick columns through these fields
 * rather than by name strings.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArbeitsgangdokumenteTable : Table
{
    public readonly TableColumn Id;
    public readonly TableColumn DokumentenID;
    public readonly TableColumn aPfad;
    public readonly TableColumn aDateiname;
    public readonly TableColumn aVerzeichnis;
    public readonly TableColumn aTyp;
    public readonly TableColumn dateErstellt;
    public readonly TableColumn dateGeaendert;
    public readonly TableColumn fpGroesse;
    public readonly TableColumn bMove;
    public readonly TableColumn aQuelle;
    public readonly TableColumn aBeschreibung;
    public readonly TableColumn dateRunat;
    public readonly TableColumn dateRunto;
    public readonly TableColumn aZielVerzeichnis;
    public readonly TableColumn aPcName;
    public readonly TableColumn aUser;

    public ArbeitsgangdokumenteTable(string alias): base ("arbeitsgangdokumente", alias)
    {
        Id = new TableColumn(this, "ID");
        // This is set only after Id is constructed. Before that line the readonly field is still
        // null, so moving this assignment up would hand the base a null key.
        PrimaryKey = Id;
        AutoIncrement = true;
        DokumentenID = new TableColumn(this, "DokumentenID");
        // The string, not the field name, is the column name handed to TableColumn. Most strings
        // here are upper case while the last three keep mixed case, so renaming a field leaves the
        // mapping unchanged.
        aPfad = new TableColumn(this, "APFAD");
        aDateiname = new TableColumn(this, "ADATEINAME");
        aVerzeichnis = new TableColumn(this, "AVERZEICHNIS");
        aTyp = new TableColumn(this, "ATYP");
        dateErstellt = new TableColumn(this, "DATEERSTELLT");
        dateGeaendert = new TableColumn(this, "DATEGEAENDERT");
        fpGroesse = new TableColumn(this, "FPGROESSE");
        bMove = new TableColumn(this, "BMOVE");
        aQuelle = new TableColumn(this, "AQUELLE");
        aBeschreibung = new TableColumn(this, "ABESCHREIBUNG");
        dateRunat = new TableColumn(this, "DATERUNAT");
        dateRunto = new TableColumn(this, "DATERUNTO");
        aZielVerzeichnis = new TableColumn(this, "aZielVerzeichnis");
        aPcName = new TableColumn(this, "aPcName");
        aUser = new TableColumn(this, "aUser");
    }
}
