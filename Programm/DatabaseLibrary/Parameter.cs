using System;
using System.Data.Odbc;
using DatabaseLibrary.Dal;

namespace DatabaseLibrary
{
    /// <summary>
    /// Ein Wert für eine SQL-Anweisung: Spaltenname (bei Insert/Update) bzw. Platzhalter (? oder @Name) und Wert.
    /// Der Wert wird in <see cref="odbcparm"/> gehalten; <see langword="null"/> und <see cref="DBNull"/> werden NULL.
    /// Ein <see cref="Expression"/> als Wert (z.B. Functions.DateAndTime) wird als SQL-Ausdruck eingesetzt.
    /// </summary>
    public class Parameter
    {
        public readonly OdbcParameter odbcparm = new OdbcParameter();

        public Parameter()
        {
        }

        /// <summary>Parameter ohne Wert: bei InsertSelect wird die Spalte aus der Quellzeile übernommen.</summary>
        public Parameter(string Name)
        {
            this.Name = Name;
        }

        public Parameter(string Name, object Value)
        {
            this.Name = Name;
            this.Value = Value;
        }

        public Parameter(TableColumn Column, object Value) : this(Column.ColumnName, Value)
        {
        }

        public Parameter(string Name, object Value, OdbcType Type, bool IsNullable = false) : this(Name, Value)
        {
            odbcparm.OdbcType = Type;
            odbcparm.IsNullable = IsNullable;
            this.Type = Type;
        }

        public string Name
        {
            get => odbcparm.ParameterName;
            set => odbcparm.ParameterName = value;
        }

        public object Value
        {
            get => odbcparm.Value;
            set => odbcparm.Value = value;
        }

        /// <summary>Vorgegebener ODBC-Typ, falls angegeben (z.B. Date schneidet die Uhrzeit ab).</summary>
        public OdbcType? Type { get; private set; }

        /// <summary>Wert, wie er an den Datenbanktreiber geht.</summary>
        internal object DbValue
        {
            get
            {
                object v = Value;
                if (v == null || v is DBNull) return DBNull.Value;
                if (v is ZephirDate zd) v = zd.Datum;
                if (v is DateTime dt && Type == OdbcType.Date) v = dt.Date;
                if (v is IDatabaseRow row) v = row.ID;
                if (v is WindowsControlLibrary.Base.EnumWrapper ew) v = ew.ID;
                if (v is Enum) v = Convert.ToInt32(v);
                // eine laufende Nummer (Sitzung, Buchung, Kassenbuch ...) wird mit ihrem Text gespeichert
                if (v is WindowsControlLibrary.LaufendeNummern.LaufendeNummer ln) v = ln.Nummer;
                return v;
            }
        }

        public override string ToString() => Name + "=" + Convert.ToString(Value);
    }
}
