/*
 * Maps the "artikeldokumente" table with the same seventeen column fields as the Arbeitsgang
 * document table. Each is a readonly TableColumn created in the constructor for this instance and
 * alias, and ID is the auto-incrementing primary key.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArtikeldokumenteTable : Table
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

    public ArtikeldokumenteTable(string alias): base ("artikeldokumente", alias)
    {
        Id = new TableColumn(this, "ID");
        // This is assigned after Id exists, because the readonly field is null until the preceding
        // line.
        PrimaryKey = Id;
        AutoIncrement = true;
        // Here the column string is "DOKUMENTENID", whereas the Arbeitsgang document table passes
        // "DokumentenID"; the string given is the name TableColumn receives.
        DokumentenID = new TableColumn(this, "DOKUMENTENID");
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
        // The last three column strings keep mixed case, unlike the upper-case ones above.
        aZielVerzeichnis = new TableColumn(this, "aZielVerzeichnis");
        aPcName = new TableColumn(this, "aPcName");
        aUser = new TableColumn(this, "aUser");
    }
}
