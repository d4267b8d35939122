/*
 * Describes the tage table with three columns, keyed on TagID without AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle Tage.
    /// </summary>
    public sealed class TageTable : DatabaseLibrary.Dal.Table
    {
        public TageTable(string alias) : base("tage", alias)
        {
            TagID = new TableColumn(caller: this, aName: "TagID");
            // PrimaryKey is set after TagID is built; AutoIncrement is not set, so the Table
            // base's own setting applies.
            PrimaryKey = TagID;
            Tag = new TableColumn(caller: this, aName: "Tag");
            aTagValue = new TableColumn(caller: this, aName: "aTagValue");
        }

        public readonly DatabaseLibrary.Dal.TableColumn TagID;
        public readonly DatabaseLibrary.Dal.TableColumn Tag;
        public readonly DatabaseLibrary.Dal.TableColumn aTagValue;
    }
}
