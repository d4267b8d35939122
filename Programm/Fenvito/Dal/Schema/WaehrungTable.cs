/*
 * Describes the table waehrung. The constructor creates WaehrungID, makes it the auto-increment
 * primary key before adding aKuerzel, and binds both columns to this instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle waehrung.
    /// </summary>
    public sealed class WaehrungTable : Table
    {
        public readonly TableColumn WaehrungID;
        public readonly TableColumn aKuerzel;

        public WaehrungTable(string alias) : base("waehrung", alias)
        {
            WaehrungID = new TableColumn(this, "WaehrungID");
            PrimaryKey = WaehrungID;
            AutoIncrement = true;
            aKuerzel = new TableColumn(this, "aKuerzel");
        }
    }
}
