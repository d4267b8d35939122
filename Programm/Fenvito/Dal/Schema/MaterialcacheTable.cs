/*
 * Describes the materialcache table as a Table with three columns, each created in the constructor
 * and bound to this instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema;


public sealed class MaterialcacheTable : Table
{
    public readonly TableColumn UserID;
    public readonly TableColumn LieferantID;
    public readonly TableColumn VariantenID;

    /// <summary>
    /// No PrimaryKey or AutoIncrement is set here, unlike the keyed tables.
    /// </summary>
    public MaterialcacheTable(string? alias) : base("materialcache", alias)
    {
        UserID = new TableColumn(this, "UserID");
        LieferantID = new TableColumn(this, "LieferantID");
        VariantenID = new TableColumn(this, "VariantenID");
    }
}
