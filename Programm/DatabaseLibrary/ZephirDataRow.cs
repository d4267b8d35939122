using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Eine Zeile einer <see cref="ZephirDataTable"/>. Jede Zuweisung über den Indexer markiert die Zeile
    /// als geändert; <see cref="ZephirDataTable.Update(bool)"/> schreibt sie zurück.
    /// </summary>
    public class ZephirDataRow : DataRecordEx
    {
        internal object[] Werte;
        /// <summary>Werte beim Laden bzw. letzten Speichern (für die WHERE-Bedingung des Updates).</summary>
        internal object[] Original;

        internal ZephirDataRow(ZephirDataTable Table, object[] Werte, bool IsNew)
        {
            this.Table = Table;
            this.Werte = Werte;
            this.IsNew = IsNew;
            Original = IsNew ? null : (object[])Werte.Clone();
        }

        public ZephirDataTable Table { get; }

        /// <summary>Noch nicht in der Datenbank (wird beim Update eingefügt).</summary>
        public bool IsNew { get; internal set; }

        public bool IsModified { get; internal set; }

        /// <summary>Position der Zeile in der Tabelle (-1, wenn sie entfernt wurde).</summary>
        public int Cursor => Table.IndexOf(this);

        /// <summary>Ordinalzahl der Hilfsspalte "object", in der das Objekt zur Zeile abgelegt wird.</summary>
        public int ObjektIndex => Table.TryGetOrdinal("object");

        public object this[int i]
        {
            get => Werte[i];
            set
            {
                Werte[i] = value is DBNull ? null : value;
                if (Table.IstDatenbankspalte(i)) IsModified = true;
            }
        }

        public object this[string Name]
        {
            get => this[Table.GetOrdinal(Name)];
            set => this[Table.GetOrdinal(Name)] = value;
        }

        /// <summary>Die Zeile gilt als gespeichert (ohne etwas zu schreiben).</summary>
        public void SetRowUnmodified()
        {
            IsModified = false;
            IsNew = false;
            Original = (object[])Werte.Clone();
        }

        /// <summary>Entfernt die Zeile; beim nächsten Update wird sie in der Datenbank gelöscht.</summary>
        public void Delete() => Table.DeleteRow(Cursor);

        protected override object Feld(int i) => Werte[i];
        public override int FieldCount => Werte.Length;
        public override string GetName(int i) => Table.GetName(i);
        public override Type GetFieldType(int i) => Table.GetFieldType(i);
        public override int TryGetOrdinal(string Name) => Table.TryGetOrdinal(Name);
    }
}
