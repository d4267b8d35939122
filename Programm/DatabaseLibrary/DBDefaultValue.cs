using DatabaseLibrary.Dal;

namespace DatabaseLibrary
{
    /// <summary>
    /// Wert eines Parameters, mit dem die Spalte beim Einfügen oder Ändern ihren Vorgabewert der Tabelle erhält (SQL DEFAULT).
    /// </summary>
    public static class DBDefaultValue
    {
        public static readonly Expression Value = new Expression("DEFAULT");
    }
}
