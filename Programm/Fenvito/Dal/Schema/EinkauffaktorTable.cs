using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle einkauffaktor.
    /// </summary>
    public sealed class EinkauffaktorTable : Table
    {
        public readonly TableColumn EKFaktorID;

        public EinkauffaktorTable(string alias) : base("einkauffaktor", alias)
        {
            EKFaktorID = new TableColumn(this, "EKFaktorID");
        }
    }
}
