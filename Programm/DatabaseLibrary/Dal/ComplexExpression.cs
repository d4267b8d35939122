namespace DatabaseLibrary.Dal
{
    /// <summary>
    /// Ausdruck aus fertigem SQL-Text, z.B. ein Literal 'Artikel' oder ein Unterabfrage-Text.
    /// </summary>
    public class ComplexExpression : Expression
    {
        public ComplexExpression(string Sql) : base(Sql)
        {
        }
    }
}
