/*
 * Describes tabcontrolorder with four columns. aTabControlGuid, Tabindex and ProfileID are each
 * passed to PrimaryKey right after being built, aTabPage is not, and AutoIncrement is never set.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle tabcontrolorder.
    /// </summary>
    public sealed class TabcontrolorderTable : DatabaseLibrary.Dal.Table
    {
        public TabcontrolorderTable(string alias) : base("tabcontrolorder", alias)
        {
            aTabControlGuid = new TableColumn(caller: this, aName: "aTabControlGuid");
            // Every PrimaryKey line follows the creation of its column; the order of these pairs
            // matters for that reason.
            PrimaryKey = aTabControlGuid;
            Tabindex = new TableColumn(caller: this, aName: "Tabindex");
            PrimaryKey = Tabindex;
            aTabPage = new TableColumn(caller: this, aName: "aTabPage");
            ProfileID = new TableColumn(caller: this, aName: "ProfileID");
            PrimaryKey = ProfileID;
        }

        public readonly DatabaseLibrary.Dal.TableColumn aTabControlGuid;
        public readonly DatabaseLibrary.Dal.TableColumn Tabindex;
        public readonly DatabaseLibrary.Dal.TableColumn aTabPage;
        public readonly DatabaseLibrary.Dal.TableColumn ProfileID;
    }
}
