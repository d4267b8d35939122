using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle personal.
    /// </summary>
    public sealed class PersonalTable : Table
    {

        public PersonalTable(string alias) : base("personal", alias)
        {
        }
    }
}
