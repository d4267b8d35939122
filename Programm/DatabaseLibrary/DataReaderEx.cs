/*
 * Buffers a whole result set in memory: the constructor copies column names, types and all row
 * values out of the given reader and disposes it. Read then walks the stored rows with a cursor,
 * and the typed getters of DataRecordEx read the current row through Feld. Close only sets a flag,
 * and the buffered rows stay readable afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace DatabaseLibrary
{
    /// <summary>
    /// Gepuffertes Abfrageergebnis: alle Zeilen werden beim Erzeugen gelesen, so dass die Verbindung
    /// sofort für weitere Befehle frei ist (auch während über das Ergebnis gelesen wird).
    /// </summary>
    public class DataReaderEx : DataRecordEx, IDataReaderEx
    {
        private readonly string[] namen;
        private readonly Type[] typen;
        private readonly List<object[]> zeilen = new List<object[]>();
        /// <summary>
        /// Case-insensitive name lookup; with duplicate column names the first occurrence wins,
        /// because the constructor skips later ones.
        /// </summary>
        private readonly Dictionary<string, int> ordinal = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// -1 means before the first row; after the last row pos stays at Count, so further Read
        /// calls keep returning false.
        /// </summary>
        private int pos = -1;
        private bool geschlossen;

        /// <summary>Liest das Ergebnis von <paramref name="Reader"/> vollständig ein und schließt ihn.</summary>
        public DataReaderEx(IDataReader Reader)
        {
            using (Reader)
            {
                namen = new string[Reader.FieldCount];
                typen = new Type[Reader.FieldCount];
                for (int i = 0; i < namen.Length; i++)
                {
                    namen[i] = Reader.GetName(i);
                    typen[i] = Reader.GetFieldType(i);
                    if (!ordinal.ContainsKey(namen[i])) ordinal[namen[i]] = i;
                }
                while (Reader.Read())
                {
                    var werte = new object[namen.Length];
                    Reader.GetValues(werte);
                    zeilen.Add(werte);
                }
            }
        }

        public int Rows => zeilen.Count;
        public override int FieldCount => namen.Length;
        public int Depth => 0;
        public bool IsClosed => geschlossen;
        public int RecordsAffected => -1;

        public bool Read()
        {
            // Example with two rows: pos goes -1, 0, 1, 2 and Read returns true, true, false, then
            // false again without moving further.
            if (pos < zeilen.Count) pos++;
            return pos < zeilen.Count;
        }

        public bool NextResult() => false;
        public void Close() => geschlossen = true;
        public void Dispose() => Close();
        public DataTable GetSchemaTable() => null;

        private object[] Zeile
        {
            get
            {
                if (pos < 0 || pos >= zeilen.Count) throw new InvalidOperationException("Keine aktuelle Zeile (Read() aufrufen).");
                return zeilen[pos];
            }
        }

        public override string GetName(int i) => namen[i];
        public override Type GetFieldType(int i) => typen[i];

        public override int TryGetOrdinal(string Name)
        {
            if (Name != null && ordinal.TryGetValue(Name, out int i)) return i;
            // "tabelle.spalte" findet auch die Spalte "spalte"
            int p = Name?.LastIndexOf('.') ?? -1;
            if (p >= 0 && ordinal.TryGetValue(Name.Substring(p + 1), out i)) return i;
            return -1;
        }

        protected override object Feld(int i)
        {
            object v = Zeile[i];
            // DBNull becomes null here, which is the convention the DataRecordEx getters expect
            // from Feld.
            return v is DBNull ? null : v;
        }

        public object this[int i] => GetValue(i);
        public object this[string Name] => GetValue(Name);
    }
}
