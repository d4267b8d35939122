/*
 * Describes the mrl_pskontos table: an auto-incremented PIdx key, sixteen numbered ID columns, and
 * columns for UserID, ConnectionID, State, Counter, TsCreated, TsLocked and LiveTime. All 24
 * columns are created in the constructor and bound to this instance, and the key column is
 * registered as PrimaryKey directly after it is created.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MrlPskontosTable : Table
{
    public readonly TableColumn PIdx;
    public readonly TableColumn Id1;
    public readonly TableColumn Id2;
    public readonly TableColumn Id3;
    public readonly TableColumn Id4;
    public readonly TableColumn Id5;
    public readonly TableColumn Id6;
    public readonly TableColumn Id7;
    public readonly TableColumn Id8;
    public readonly TableColumn Id9;
    public readonly TableColumn Id10;
    public readonly TableColumn Id11;
    public readonly TableColumn Id12;
    public readonly TableColumn Id13;
    public readonly TableColumn Id14;
    public readonly TableColumn Id15;
    public readonly TableColumn Id16;
    public readonly TableColumn UserID;
    public readonly TableColumn ConnectionID;
    public readonly TableColumn State;
    public readonly TableColumn Counter;
    public readonly TableColumn TsCreated;
    public readonly TableColumn TsLocked;
    public readonly TableColumn LiveTime;

    public MrlPskontosTable(string? alias) : base("mrl_pskontos", alias)
    {
        PIdx = new TableColumn(this, "PIdx");
        PrimaryKey = PIdx;
        AutoIncrement = true;
        
        // The fields are named Id1 to Id16 while the strings passed are ID1 to ID16; the string is
        // the column name handed to TableColumn, so renaming a field leaves the column name
        // unchanged.
        Id1 = new TableColumn(this, "ID1");

        Id2 = new TableColumn(this, "ID2");

        Id3 = new TableColumn(this, "ID3");

        Id4 = new TableColumn(this, "ID4");

        Id5 = new TableColumn(this, "ID5");

        Id6 = new TableColumn(this, "ID6");

        Id7 = new TableColumn(this, "ID7");

        Id8 = new TableColumn(this, "ID8");

        Id9 = new TableColumn(this, "ID9");

        Id10 = new TableColumn(this, "ID10");

        Id11 = new TableColumn(this, "ID11");

        Id12 = new TableColumn(this, "ID12");

        Id13 = new TableColumn(this, "ID13");

        Id14 = new TableColumn(this, "ID14");

        Id15 = new TableColumn(this, "ID15");

        Id16 = new TableColumn(this, "ID16");

        // The remaining seven columns use strings identical to their field names.
        UserID = new TableColumn(this, "UserID");
        ConnectionID = new TableColumn(this, "ConnectionID");
        State = new TableColumn(this, "State");
        Counter = new TableColumn(this, "Counter");
        TsCreated = new TableColumn(this, "TsCreated");
        TsLocked = new TableColumn(this, "TsLocked");
        LiveTime = new TableColumn(this, "LiveTime");
    }
}
