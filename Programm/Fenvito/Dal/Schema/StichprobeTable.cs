/*
 * Describes the stichprobe table as a sealed Table subclass whose constructor builds one
 * TableColumn per column, each tied to this instance through caller. The key column stichprobenID
 * is built first and made PrimaryKey with AutoIncrement switched on, then the remaining four
 * columns follow.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle Stichprobe.
    /// </summary>
    public sealed class StichprobeTable : DatabaseLibrary.Dal.Table
    {
        /// <summary>
        /// The table name is fixed, so two instances differ only in the alias handed to the base
        /// class.
        /// </summary>
        public StichprobeTable(string alias) : base("stichprobe", alias)
        {
            StichprobenID = new TableColumn(caller: this, aName: "stichprobenID");
            // PrimaryKey is assigned only after StichprobenID has been constructed; moving this
            // line up would assign null.
            PrimaryKey = StichprobenID;
            AutoIncrement = true;
            AnweisungID = new TableColumn(caller: this, aName: "anweisungID");
            aNummer = new TableColumn(caller: this, aName: "aNummer");
            dateDatum = new TableColumn(caller: this, aName: "dateDatum");
            PrueferID = new TableColumn(caller: this, aName: "prueferID");
        }

        public readonly DatabaseLibrary.Dal.TableColumn StichprobenID;
        public readonly DatabaseLibrary.Dal.TableColumn AnweisungID;
        public readonly DatabaseLibrary.Dal.TableColumn aNummer;
        public readonly DatabaseLibrary.Dal.TableColumn dateDatum;
        public readonly DatabaseLibrary.Dal.TableColumn PrueferID;
    }
}
