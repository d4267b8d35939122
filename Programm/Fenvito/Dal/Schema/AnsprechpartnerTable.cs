/*
 * Maps the ansprechpartner table as four TableColumns for its ID columns, under the alias given to
 * the constructor. It sets neither PrimaryKey nor AutoIncrement, so both keep whatever the base
 * class holds.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle ansprechpartner.
    /// </summary>
    public sealed class AnsprechpartnerTable : Table
    {
        public readonly TableColumn AnredeID;
        public readonly TableColumn AnschriftID;
        public readonly TableColumn KundenID;
        public readonly TableColumn TitelID;

        public AnsprechpartnerTable(string alias) : base("ansprechpartner", alias)
        {
            AnredeID = new TableColumn(this, "AnredeID");
            AnschriftID = new TableColumn(this, "AnschriftID");
            KundenID = new TableColumn(this, "KundenID");
            TitelID = new TableColumn(this, "TitelID");
        }
    }
}
