namespace DatabaseLibrary.Dal
{
    /// <summary>
    /// Spalte einer Schema-Tabelle (<see cref="Table"/>). Als <see cref="Expression"/> steht sie für
    /// <c>Alias.Spalte</c> (bzw. <c>Tabelle.Spalte</c> ohne Alias).
    /// </summary>
    public class TableColumn : Expression
    {
        public TableColumn(Table caller, string aName) : base(aName)
        {
            Table = caller;
            ColumnName = aName;
        }

        public Table Table { get; }

        /// <summary>Name der Spalte in der Datenbank.</summary>
        public string ColumnName { get; }

        /// <summary>Name der Spalte im Ergebnis einer Abfrage.</summary>
        public string Alias => ColumnName;

        /// <summary>Spalte mit vorangestelltem Tabellenalias bzw. Tabellennamen.</summary>
        public string QualifiedName => Table == null ? ColumnName : Table.QualifiedPrefix + "." + ColumnName;

        public override string ExpressionString => QualifiedName;

        public override string ToString() => ColumnName;

        public static Expression operator ==(TableColumn a, TableColumn b) => Vergleich(a, "=", b);
        public static Expression operator !=(TableColumn a, TableColumn b) => Vergleich(a, "<>", b);
        public static Expression operator ==(TableColumn a, object b) => Vergleich(a, "=", b);
        public static Expression operator !=(TableColumn a, object b) => Vergleich(a, "<>", b);
        public static Expression operator ==(TableColumn a, int b) => Vergleich(a, "=", b);
        public static Expression operator !=(TableColumn a, int b) => Vergleich(a, "<>", b);

        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    }
}
