/*
 * Maps kundenkategorienzuordnung to KategorienID and KundenID with no PrimaryKey. KundenID has the
 * same column name as KundenTable's key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle kundenkategorienzuordnung.
    /// </summary>
    public sealed class KundenkategorienzuordnungTable : Table
    {
        public readonly TableColumn KategorienID;
        public readonly TableColumn KundenID;

        public KundenkategorienzuordnungTable(string alias) : base("kundenkategorienzuordnung", alias)
        {
            KategorienID = new TableColumn(this, "KategorienID");
            KundenID = new TableColumn(this, "KundenID");
        }
    }
}
