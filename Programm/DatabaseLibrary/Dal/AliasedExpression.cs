namespace DatabaseLibrary.Dal
{
    /// <summary>
    /// Ausdruck mit Spaltennamen im Ergebnis: <c>Ausdruck AS Alias</c>.
    /// </summary>
    public class AliasedExpression : Expression
    {
        public AliasedExpression(Expression Expression, string Alias) : base(Expression.ExpressionString + " AS `" + Alias + "`")
        {
            this.Expression = Expression;
            this.Alias = Alias;
        }

        public Expression Expression { get; }
        public string Alias { get; }
    }
}
