using System;
using System.Collections.Generic;
using DatabaseLibrary.Dal;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.Base.Helper
{
    /// <summary>
    /// Eine generische Tabellendefinition.
    /// </summary>
    public class TableDefinition
    {
        /// <summary>
        /// Der Name der Tabelle.
        /// </summary>
        public virtual string TableName { get; }

        /// <summary>
        /// Der Name des Tabellenalias im Query, oder null.
        /// </summary>
        public virtual string TableAlias { get; }

        /// <summary>
        /// Der Name der Primärspalte der Tabelle. Tabelle muss immer genau eine Primärspalte haben.
        /// </summary>
        public virtual string PrimaryColumnName { get; }

        /// <summary>
        /// Bezeichnung des entsprechenden Datensatzes für Logfiles, Exceptions, etc.
        /// </summary>
        public string DatensatzBezeichnung { get; }

        /// <summary>
        /// Von der Datenbank verwendeter Query, um einen kompletten Satz Daten zu laden. Beim Javaprint ist ein <code>WHERE vVarietanVarianten.VariantenID = ?</code> Clause zu beachten.
        /// </summary>
        public string SelectFromJoin { get; }

        /// <param name="DatensatzBezeichnung">Bezeichnung des entsprechenden Datensatzes für Logfiles, Excepticons, etc</param>
        public TableDefinition(string TableName, string PrimaryColumnName, string DatensatzBezeichnung, string TableAlias = null, string SelectFromJoin = null)
        {
            this.TableName = TableName;
            this.PrimaryColumnName = PrimaryColumnName;
            this.DatensatzBezeichnung = DatensatzBezeichnung;
            this.TableAlias = TableAlias;
            // With no select given, it defaults to "SELECT * FROM " plus the table name.
            this.SelectFromJoin = SelectFromJoin ?? "SELECT * FROM " + this.TableName;
        }

        /// <param name="DatensatzBezeichnung">Bezeichnung des entsprechenden Datensatzes für Logfiles, Excepticons, etc</param>
        public TableDefinition(Table Table, string DatensatzBezeichnung, string TableAlias = null, string SelectFromJoin = null)
            : this(Table.TableName, Table.PrimaryKey.ColumnName, DatensatzBezeichnung, TableAlias, SelectFromJoin) { this.Table = Table; }

        /// <summary>Die Schema-Tabelle, falls die Definition mit ihr angelegt wurde.</summary>
        public Table Table { get; }

        /// <summary>
        /// Aktualisiert die Caches dieser Tabelle mit einem neuen oder aktualisierten Datensatz dieses Typs.
        /// </summary>
        /// <param name="Datensatz">Das bearbeitete Datensatzobjekt, welches an die Caches zu senden ist.</param>
        public virtual void UpdateCaches(object Datensatz) { }
    }

    /// <summary>
    /// Eine Tabellendefinition, welche zu einem bestimmten Datensatztyp zugeordnet sind.
    /// </summary>
    public class TableDefinition<T> : TableDefinition where T : Datensatz
    {
        /// <summary>
        /// Gets (ID, load flag). Get passes true, so the constructor loads the row itself;
        /// LoadByQuery passes false and fills the fields from the reader.
        /// </summary>
        internal readonly Func<int, bool, T> datensatzKonstruktor;
        internal readonly List<TableCache<T>> caches = new List<TableCache<T>>();

        /// <param name="DatensatzBezeichnung">Bezeichnung des entsprechenden Datensatzes für Logfiles, Excepticons, etc</param>
        public TableDefinition(string TableName, string PrimaryColumnName, Func<int, bool, T> DatensatzKonstruktor, string DatensatzBezeichnung, string TableAlias = null, string SelectFromJoin = null)
            : base(TableName, PrimaryColumnName, DatensatzBezeichnung, TableAlias, SelectFromJoin)
        {
            this.datensatzKonstruktor = DatensatzKonstruktor;
        }

        /// <summary>
        /// Läd einen Datensatz laut ID aus der Datenbank bzw der entsprechenden Liste
        /// </summary>
        public T Get(int ID)
        {
            return datensatzKonstruktor(ID, true);
        }

        /// <summary>
        /// Läd eine Liste Datensätze laut Query aus der Datenbank
        /// </summary>
        public List<T> Load(String Where = null, string OrderBy = null)
        {
            // Where and OrderBy are pasted in as given, so they must carry their own WHERE and
            // ORDER BY keywords. Null adds only spaces.
            return LoadByQuery(this.SelectFromJoin + " " + Where + " " + OrderBy);
        }

        /// <summary>
        /// Läd eine Liste Datensätze laut Query aus der Datenbank
        /// </summary>
        public List<T> LoadByQuery(String Query)
        {
            List<T> l = new List<T>();

            using (var idr = DatabaseLibrary.DbConnection.Current.getResultReaderEx(Query))
            {
                while (idr.Read())
                {
                    // Every query must return the primary column.
                    var rec = datensatzKonstruktor(idr.GetInt32(PrimaryColumnName), false);
                    rec.LoadFields(idr);
                    l.Add(rec);
                }
            }

            return l;
        }

        /// <summary>
        /// Aktualisiert die Caches dieser Tabelle mit einem neuen oder aktualisierten Datensatz dieses Typs.
        /// </summary>
        /// <param name="Datensatz">Das bearbeitete Datensatzobjekt vom Typ <see cref="T"/>, welches an die Caches zu senden ist.</param>
        public override void UpdateCaches(object Datensatz)
        {
            // Throws InvalidCastException if the object is not a T.
            foreach (var cache in caches)
                cache.Update((T)Datensatz);
        }
    }
}
