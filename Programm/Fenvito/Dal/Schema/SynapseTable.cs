/*
 * Describes the synapse table: SynapseID is built first and made PrimaryKey with AutoIncrement on,
 * then nine text, flag and hash columns follow, each stored in a readonly field.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle Synapse.
    /// </summary>
    public sealed class SynapseTable : DatabaseLibrary.Dal.Table
    {
        /// <summary>
        /// The table name is fixed as synapse; the alias is the only argument that varies.
        /// </summary>
        public SynapseTable(string alias) : base("synapse", alias)
        {
            SynapseID = new TableColumn(caller: this, aName: "SynapseID");
            // SynapseID exists before this assignment, so PrimaryKey is never null.
            PrimaryKey = SynapseID;
            AutoIncrement = true;
            aModul = new TableColumn(caller: this, aName: "aModul");
            aFormular = new TableColumn(caller: this, aName: "aFormular");
            aMethode = new TableColumn(caller: this, aName: "aMethode");
            aPfad = new TableColumn(caller: this, aName: "aPfad");
            aKlasse = new TableColumn(caller: this, aName: "aKlasse");
            aBeschreibung = new TableColumn(caller: this, aName: "aBeschreibung");
            aNecessaryInterface = new TableColumn(caller: this, aName: "aNecessaryInterface");
            bEnabled = new TableColumn(caller: this, aName: "bEnabled");
            // VersionHash is built with the same name as the column of that name in
            // StuecklistenTable.
            VersionHash = new TableColumn(caller: this, aName: "VersionHash");
        }

        /// <summary>
        /// Readonly fields, set only in the constructor; a field without an assignment there would
        /// stay null.
        /// </summary>
        public readonly DatabaseLibrary.Dal.TableColumn SynapseID;
        public readonly DatabaseLibrary.Dal.TableColumn aModul;
        public readonly DatabaseLibrary.Dal.TableColumn aFormular;
        public readonly DatabaseLibrary.Dal.TableColumn aMethode;
        public readonly DatabaseLibrary.Dal.TableColumn aPfad;
        public readonly DatabaseLibrary.Dal.TableColumn aKlasse;
        public readonly DatabaseLibrary.Dal.TableColumn aBeschreibung;
        public readonly DatabaseLibrary.Dal.TableColumn aNecessaryInterface;
        public readonly DatabaseLibrary.Dal.TableColumn bEnabled;
        public readonly DatabaseLibrary.Dal.TableColumn VersionHash;
    }
}
