namespace DatabaseLibrary.Dal
{
    /// <summary>
    /// Schema einer Datenbanktabelle: Name, optionaler Alias in Abfragen, Primärschlüssel und ob dieser
    /// automatisch vergeben wird. Die Spalten legen die abgeleiteten Klassen (Fenvito.Dal.Schema) an.
    /// </summary>
    public abstract class Table
    {
        protected TableColumn primaryKey;
        protected bool autoInc;

        protected Table(string name, string alias)
        {
            TableName = name;
            Alias = alias;
        }

        /// <summary>Name der Tabelle; Hilfstabellen (Berichtsgenerator) liefern je nach Arbeitsschritt ihren eigenen.</summary>
        public virtual string TableName { get; }

        /// <summary>Alias in Abfragen oder <see langword="null"/>.</summary>
        public virtual string Alias { get; }

        /// <summary>
        /// Dieselbe Tabelle unter einem anderen Alias (für Joins derselben Tabelle). Die Tabellenklasse wird
        /// neu angelegt, damit ihre Spalten den neuen Alias tragen; jede Tabellenklasse hat dazu den
        /// Konstruktor (alias).
        /// </summary>
        public Table CreateAlias(string alias) => (Table)System.Activator.CreateInstance(GetType(), alias);

        public TableColumn PrimaryKey
        {
            get => primaryKey;
            set => primaryKey = value;
        }

        public bool AutoIncrement
        {
            get => autoInc;
            set => autoInc = value;
        }

        /// <summary>Präfix der Spalten in Abfragen: der Alias, sonst der Tabellenname.</summary>
        public string QualifiedPrefix => string.IsNullOrEmpty(Alias) ? TableName : Alias;

        /// <summary>Alle Spalten (<c>Alias.*</c>).</summary>
        public Expression All => new Expression(QualifiedPrefix + ".*");

        /// <summary>Tabelle für FROM/JOIN: <c>name alias</c>.</summary>
        public string FromString => string.IsNullOrEmpty(Alias) ? TableName : TableName + " " + Alias;

        public override string ToString() => TableName;
    }
}
