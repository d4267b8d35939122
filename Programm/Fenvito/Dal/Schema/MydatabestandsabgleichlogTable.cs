/*
 * Describes the mydatabestandsabgleichlog table: an auto-incremented LoggingID key followed by
 * ZeitpunktStart, ZeitpunktEnde, UserID, Etyp, AnzahlDatensaetze, eStatus and AMeldung, each
 * created in the constructor and bound to this instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MydatabestandsabgleichlogTable : Table
{
    public readonly TableColumn LoggingID;
    public readonly TableColumn ZeitpunktStart;
    public readonly TableColumn ZeitpunktEnde;
    public readonly TableColumn UserID;
    public readonly TableColumn Etyp;
    public readonly TableColumn AnzahlDatensaetze;
    public readonly TableColumn eStatus;
    public readonly TableColumn AMeldung;

    public MydatabestandsabgleichlogTable(string? alias) : base("mydatabestandsabgleichlog", alias)
    {
        LoggingID = new TableColumn(this, "LoggingID");
        PrimaryKey = LoggingID;
        AutoIncrement = true;
        
        ZeitpunktStart = new TableColumn(this, "ZeitpunktStart");
        ZeitpunktEnde = new TableColumn(this, "ZeitpunktEnde");
        UserID = new TableColumn(this, "UserID");
        // The field is Etyp but the column string is "etyp"; the string is what reaches
        // TableColumn.
        Etyp = new TableColumn(this, "etyp");
        AnzahlDatensaetze = new TableColumn(this, "AnzahlDatensaetze");
        eStatus = new TableColumn(this, "eStatus");
        AMeldung = new TableColumn(this, "AMeldung");
    }
}
