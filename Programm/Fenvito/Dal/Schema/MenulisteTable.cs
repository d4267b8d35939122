/*
 * Describes the menuliste table, with MenuVersID as auto-incremented primary key and a single
 * Liste column.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MenulisteTable : Table
{
    public readonly TableColumn MenuVersID;
    /// <summary>Hier stehen einzelne Einstellungen für die Menu-steuerung drin</summary>
    public readonly TableColumn Liste;

    public MenulisteTable(string? alias) : base("menuliste", alias)
    {
        MenuVersID = new TableColumn(this, "MenuVersID");
        // Set after the key column is created, so PrimaryKey receives the assigned column.
        PrimaryKey = MenuVersID;
        AutoIncrement = true;
        
        Liste = new TableColumn(this, "Liste");
    }
}
