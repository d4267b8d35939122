/*
 * Describes the materialentnahmeschein table. The constructor creates MaterialentnahmescheinID
 * first and registers it as the auto-incremented primary key, then creates the remaining columns,
 * VersionHash included, each bound to this instance under the same name as its field.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MaterialentnahmescheinTable : Table
{
    public readonly TableColumn MaterialentnahmescheinID;
    
    public readonly TableColumn AuftragID;
    public readonly TableColumn aMaterialentnahmescheinnummer;
    public readonly TableColumn dateAngelegt;
    public readonly TableColumn Bearbeiter;
    /// <summary>Feld soll dazu dienen, zu prüfen, ob die Materialentnahme verändert wurde und somit erneut gedruckt werden muss</summary>
    public readonly TableColumn VersionHash;

    public MaterialentnahmescheinTable(string? alias) : base("materialentnahmeschein", alias)
    {
        MaterialentnahmescheinID = new TableColumn(this, "MaterialentnahmescheinID");
        // PrimaryKey is set only after the key column has been assigned on the line above; placed
        // earlier, it would read the field before it holds a column.
        PrimaryKey = MaterialentnahmescheinID;
        AutoIncrement = true;
        
        AuftragID = new TableColumn(this, "AuftragID");
        aMaterialentnahmescheinnummer = new TableColumn(this, "aMaterialentnahmescheinnummer");
        dateAngelegt = new TableColumn(this, "dateAngelegt");
        Bearbeiter = new TableColumn(this, "Bearbeiter");
        VersionHash = new TableColumn(this, "VersionHash");
    }
}
