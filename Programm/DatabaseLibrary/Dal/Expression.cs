namespace DatabaseLibrary.Dal
{
    /// <summary>
    /// SQL-Ausdruck für den Abfragebaukasten (<see cref="SelectQuery"/>). Vergleiche und Rechenzeichen
    /// mit Spalten, Ausdrücken oder Werten ergeben neue Ausdrücke; <c>&amp;</c>/<c>|</c> verknüpfen mit AND/OR.
    /// Werte werden mit <see cref="DbTools.ValueToDBValue"/> als SQL-Literal eingesetzt.
    /// Als <see cref="bool"/> gelesen ist ein Vergleich nur dann wahr, wenn beide Seiten dasselbe Objekt sind
    /// (so bleibt <c>spalte == null</c> eine Prüfung auf <see langword="null"/>).
    /// </summary>
    public class Expression
    {
        private readonly string text;
        private readonly bool wahr;

        public Expression(string ExpressionString)
        {
            text = ExpressionString;
        }

        private Expression(string ExpressionString, bool Wahr) : this(ExpressionString)
        {
            wahr = Wahr;
        }

        /// <summary>Der SQL-Text des Ausdrucks.</summary>
        public virtual string ExpressionString => text;

        /// <summary>Der Ausdruck als Wert eines <see cref="Parameter"/>s: er wird dann als SQL eingesetzt.</summary>
        public object ExpressionValue => this;

        public override string ToString() => ExpressionString;

        /// <summary>SQL-Text eines Operanden: Ausdruck/Spalte als SQL, sonst als Literal.</summary>
        internal static string Sql(object Wert) => Wert is Expression e ? e.ExpressionString : DbTools.ValueToDBValue(Wert);

        internal static Expression Vergleich(object a, string op, object b)
        {
            bool istNull = b == null || b is System.DBNull;
            if (istNull && (op == "=" || op == "<>"))
                return new Expression(Sql(a) + (op == "=" ? " IS NULL" : " IS NOT NULL"), op == "=" ? a is null : !(a is null));
            return new Expression(Sql(a) + op + Sql(b), op == "=" ? ReferenceEquals(a, b) : op == "<>" && !ReferenceEquals(a, b));
        }

        public static implicit operator bool(Expression e) => !(e is null) && e.wahr;

        public static Expression operator ==(Expression a, object b) => Vergleich(a, "=", b);
        public static Expression operator !=(Expression a, object b) => Vergleich(a, "<>", b);
        public static Expression operator <(Expression a, object b) => new Expression(Sql(a) + "<" + Sql(b));
        public static Expression operator >(Expression a, object b) => new Expression(Sql(a) + ">" + Sql(b));
        public static Expression operator <=(Expression a, object b) => new Expression(Sql(a) + "<=" + Sql(b));
        public static Expression operator >=(Expression a, object b) => new Expression(Sql(a) + ">=" + Sql(b));
        public static Expression operator &(Expression a, Expression b) => new Expression("(" + Sql(a) + " AND " + Sql(b) + ")");
        public static Expression operator |(Expression a, Expression b) => new Expression("(" + Sql(a) + " OR " + Sql(b) + ")");
        public static Expression operator +(Expression a, object b) => new Expression("(" + Sql(a) + "+" + Sql(b) + ")");
        public static Expression operator -(Expression a, object b) => new Expression("(" + Sql(a) + "-" + Sql(b) + ")");
        public static Expression operator *(Expression a, object b) => new Expression("(" + Sql(a) + "*" + Sql(b) + ")");
        public static Expression operator /(Expression a, object b) => new Expression("(" + Sql(a) + "/" + Sql(b) + ")");

        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    }
}
