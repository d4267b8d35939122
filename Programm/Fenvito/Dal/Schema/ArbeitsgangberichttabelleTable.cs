/*
 * Describes the "arbeitsgangberichttabelle" table as a Table subclass: the constructor hands the
 * table name and the caller's alias to the base, then creates one readonly TableColumn per column,
 * each bound to this instance.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArbeitsgangberichttabelleTable : Table
{
    public readonly TableColumn PPSBerichtID;
    public readonly TableColumn LaufendeNummer;
    public readonly TableColumn Formatierung;
    public readonly TableColumn aSpalte1;
    public readonly TableColumn aSpalte2;
    public readonly TableColumn aSpalte3;
    public readonly TableColumn aSpalte4;
    public readonly TableColumn Wert;

    /// <summary>
    /// The constructor sets neither PrimaryKey nor AutoIncrement, so both stay at whatever the base
    /// Table leaves them.
    /// </summary>
    public ArbeitsgangberichttabelleTable(string alias): base ("arbeitsgangberichttabelle", alias)
    {
        PPSBerichtID = new TableColumn(this, "PPSBerichtID");
        LaufendeNummer = new TableColumn(this, "LaufendeNummer");
        Formatierung = new TableColumn(this, "Formatierung");
        aSpalte1 = new TableColumn(this, "aSpalte1");
        aSpalte2 = new TableColumn(this, "aSpalte2");
        aSpalte3 = new TableColumn(this, "aSpalte3");
        aSpalte4 = new TableColumn(this, "aSpalte4");
        Wert = new TableColumn(this, "Wert");
    }
}
