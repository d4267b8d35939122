/*
 * Describes the mitarbeiterzahl table with an aAnzahl column and MitarbeiterzahlID as primary key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MitarbeiterzahlTable : Table
{
    public readonly TableColumn aAnzahl;
    public readonly TableColumn MitarbeiterzahlID;

    public MitarbeiterzahlTable(string? alias) : base("mitarbeiterzahl", alias)
    {
        aAnzahl = new TableColumn(this, "aAnzahl");
        
        MitarbeiterzahlID = new TableColumn(this, "MitarbeiterzahlID");
        // AutoIncrement is not set for this key.
        PrimaryKey = MitarbeiterzahlID;
    }
}
