/*
 * Describes the tabelle table: TabelleID is built first and made PrimaryKey with AutoIncrement on,
 * then three name columns follow.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle tabelle.
    /// </summary>
    public sealed class TabelleTable : DatabaseLibrary.Dal.Table
    {
        public TabelleTable(string alias) : base("tabelle", alias)
        {
            TabelleID = new TableColumn(caller: this, aName: "TabelleID");
            // Assigned after TabelleID is created, so the key is never null.
            PrimaryKey = TabelleID;
            AutoIncrement = true;
            // TablejoinTable builds a TabelleID column under the same name as this key.
            aTabellenName = new TableColumn(caller: this, aName: "aTabellenName");
            aBezeichnung = new TableColumn(caller: this, aName: "aBezeichnung");
            aAlias = new TableColumn(caller: this, aName: "aAlias");
        }

        public readonly DatabaseLibrary.Dal.TableColumn TabelleID;
        public readonly DatabaseLibrary.Dal.TableColumn aTabellenName;
        public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung;
        public readonly DatabaseLibrary.Dal.TableColumn aAlias;
    }
}
