/*
 * Describes stuecklistenkategorienzuordnung with the two columns KategorienID and StuecklistenID,
 * each passed to PrimaryKey right after it is built and neither marked AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle stuecklistenkategorienzuordnung.
    /// </summary>
    public sealed class StuecklistenkategorienzuordnungTable : DatabaseLibrary.Dal.Table
    {
        public StuecklistenkategorienzuordnungTable(string alias) : base("stuecklistenkategorienzuordnung", alias)
        {
            KategorienID = new TableColumn(caller: this, aName: "KategorienID");
            // Each PrimaryKey assignment comes after the column it names has been created.
            PrimaryKey = KategorienID;
            StuecklistenID = new TableColumn(caller: this, aName: "StuecklistenID");
            PrimaryKey = StuecklistenID;
        }

        public readonly DatabaseLibrary.Dal.TableColumn KategorienID;
        public readonly DatabaseLibrary.Dal.TableColumn StuecklistenID;
    }
}
