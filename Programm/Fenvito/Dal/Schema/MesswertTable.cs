/*
 * Describes the messwert table: an auto-incremented MesswertID key, a StichprobenID column and
 * four further columns, all bound to this instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MesswertTable : Table
{
    public readonly TableColumn MesswertID;
    public readonly TableColumn StichprobenID;
    public readonly TableColumn aNummer;
    public readonly TableColumn fpIstVar;
    public readonly TableColumn aIstAttr;
    public readonly TableColumn eErgebnis;

    public MesswertTable(string? alias) : base("messwert", alias)
    {
        // The strings start lower-case ("messwertID", "stichprobenID") while the fields start
        // upper-case; the strings, not the field names, are the column names handed to
        // TableColumn.
        MesswertID = new TableColumn(this, "messwertID");
        PrimaryKey = MesswertID;
        AutoIncrement = true;
        
        StichprobenID = new TableColumn(this, "stichprobenID");
        aNummer = new TableColumn(this, "aNummer");
        fpIstVar = new TableColumn(this, "fpIstVar");
        aIstAttr = new TableColumn(this, "aIstAttr");
        eErgebnis = new TableColumn(this, "eErgebnis");
    }
}
