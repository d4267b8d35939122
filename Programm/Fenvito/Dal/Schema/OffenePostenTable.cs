/*
 * Maps the offene_posten table to OPID, which is the PrimaryKey with AutoIncrement, and
 * bMahnVorschlag.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Strukturinformationen der Datenbank-Tabelle 'offene_posten'
    /// </summary>
    public sealed class OffenePostenTable : Table
    {
        public readonly TableColumn OPID;
        public readonly TableColumn bMahnVorschlag;

        /// <summary>
        /// The alias defaults to null, so callers may write new OffenePostenTable(); every other
        /// table in this schema requires an alias argument.
        /// </summary>
        public OffenePostenTable(string alias = null) : base("offene_posten", alias)
        {
            OPID = new TableColumn(this, "OPID");
            PrimaryKey = OPID;
            AutoIncrement = true;
            bMahnVorschlag = new TableColumn(this, "bMahnVorschlag");
        }
    }
}
