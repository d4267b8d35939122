using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Typed description of the "raeume" table of rooms. GebaeudebereichID refers to the building
    /// area, BerechtigungsID to a permission entry.
    /// </summary>
    public sealed class RaeumeTable : Table
    {
        public RaeumeTable (string alias) : base ("raeume", alias)
        {
            RaumID = new TableColumn (this, "RaumID");
            PrimaryKey = RaumID;
            aKennzeichen = new TableColumn (this, "aKennzeichen");
            aBezeichnung = new TableColumn (this, "aBezeichnung");
            GebaeudebereichID = new TableColumn (this, "GebaeudebereichID");
            BerechtigungsID = new TableColumn (this, "BerechtigungsID");
        }

        public readonly TableColumn RaumID;
        public readonly TableColumn aKennzeichen;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn GebaeudebereichID;
        public readonly TableColumn BerechtigungsID;
    }
}
