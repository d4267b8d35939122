/*
 * Maps the "aufgaben" table: the constructor creates four readonly TableColumn fields bound to
 * this instance and its alias, and marks AufgabenID as the auto-incrementing primary key once that
 * column exists.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class AufgabenTable : Table
{
    public readonly TableColumn AufgabenID;
    public readonly TableColumn AufgabenNummer;
    public readonly TableColumn aBeschreibung;
    public readonly TableColumn aBezeichnung;

    public AufgabenTable(string alias): base ("aufgaben", alias)
    {
        AufgabenID = new TableColumn(this, "AufgabenID");
        PrimaryKey = AufgabenID;
        AutoIncrement = true;
        AufgabenNummer = new TableColumn(this, "AufgabenNummer");
        aBeschreibung = new TableColumn(this, "aBeschreibung");
        aBezeichnung = new TableColumn(this, "aBezeichnung");
    }
}
