/*
 * Describes stklstbild with two columns, the key StklstBildID and blBild, built in the
 * constructor.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle StklstBild.
    /// </summary>
    public sealed class StklstbildTable : DatabaseLibrary.Dal.Table
    {
        public StklstbildTable(string alias) : base("stklstbild", alias)
        {
            StklstBildID = new TableColumn(caller: this, aName: "StklstBildID");
            // PrimaryKey is set here, but AutoIncrement is not touched, so the Table base's own
            // setting applies.
            PrimaryKey = StklstBildID;
            BlBild = new TableColumn(caller: this, aName: "blBild");
        }

        public readonly DatabaseLibrary.Dal.TableColumn StklstBildID;
        public readonly DatabaseLibrary.Dal.TableColumn BlBild;
    }
}
