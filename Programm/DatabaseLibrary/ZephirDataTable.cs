using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MySqlConnector;

namespace DatabaseLibrary
{
    /// <summary>
    /// Abfrageergebnis im Speicher mit Cursor (First/Next/Prior/Last, EOF/BOF) und Zugriff auf die aktuelle Zeile
    /// über Indexer und Getter. Ist eine Tabelle mit Schlüsselspalten angegeben, schreibt <see cref="Update(bool)"/>
    /// neue, geänderte und gelöschte Zeilen zurück; geschrieben werden nur die Spalten, die aus dieser Tabelle
    /// stammen (keine Hilfsspalten, keine <see cref="SetHilfsfelder"/>).
    /// </summary>
    public class ZephirDataTable : DataRecordEx, IEnumerable
    {
        private readonly DbConnection dbConn;
        private readonly ColumnDescriptor[] beschreibungen;
        private readonly List<ZephirDataRow> zeilen = new List<ZephirDataRow>();
        private readonly List<ZephirDataRow> gelöscht = new List<ZephirDataRow>();
        private readonly Dictionary<string, int> ordinal = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private List<ColumnDescriptor> spalten = new List<ColumnDescriptor>();
        private List<Type> typen = new List<Type>();
        private bool[] datenbankspalte = new bool[0];
        private readonly HashSet<string> hilfsfelder = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private int cursor = -1;
        private int abfrageSpalten;

        public ZephirDataTable(DbConnection DbConn, string Query) : this(DbConn, null, Query, null, false)
        {
        }

        public ZephirDataTable(DbConnection DbConn, string Query, ColumnDescriptor[] Spalten) : this(DbConn, null, Query, Spalten, false)
        {
        }

        public ZephirDataTable(DbConnection DbConn, string TableName, string Query, ColumnDescriptor[] Spalten, params string[] Keys)
            : this(DbConn, TableName, Query, Spalten, true, Keys)
        {
        }

        public ZephirDataTable(DbConnection DbConn, string TableName, string Query, ColumnDescriptor[] Spalten, bool AutoInc, params string[] Keys)
        {
            dbConn = DbConn;
            this.TableName = TableName;
            this.Query = Query;
            beschreibungen = Spalten ?? new ColumnDescriptor[0];
            this.Keys = Keys ?? new string[0];
            this.AutoInc = AutoInc && this.Keys.Length == 1;
            Laden();
        }

        public string TableName { get; }
        public string Query { get; private set; }
        public string[] Keys { get; }

        /// <summary>Der (einzige) Schlüssel wird beim Einfügen vom Server vergeben, wenn er leer oder 0 ist.</summary>
        public bool AutoInc { get; set; }

        /// <summary>Nur zur Fehlersuche: Vermerk, dass die Tabelle gespeichert werden darf.</summary>
        public bool Fehlerdiagnose_SpeichernErlauben { get; set; }

        public IList<ColumnDescriptor> Columns => spalten.AsReadOnly();

        /// <summary>Die Zeilen; jede ist über die Spaltennummer indizierbar.</summary>
        public IList<ZephirDataRow> Tabelle => zeilen.AsReadOnly();

        public int RowCount => zeilen.Count;
        public int Cursor => cursor;
        public bool EOF => zeilen.Count == 0 || cursor >= zeilen.Count;
        public bool BOF => zeilen.Count == 0 || cursor < 0;
        public ZephirDataRow CurrentDataRow => cursor >= 0 && cursor < zeilen.Count ? zeilen[cursor] : null;

        private ZephirDataRow Aktuell => CurrentDataRow ?? throw new InvalidOperationException("Keine aktuelle Zeile in der Tabelle " + TableName + ".");

        #region Laden
        private void Laden()
        {
            zeilen.Clear();
            gelöscht.Clear();
            var raw = dbConn.Datenbankverbindung ?? throw new InvalidOperationException("Keine Datenbankverbindung vorhanden.");
            raw.Ausführen(Query, null, cmd =>
            {
                using (var rd = cmd.ExecuteReader())
                {
                    var schema = rd.GetColumnSchema();
                    var neu = new List<ColumnDescriptor>();
                    var neuTypen = new List<Type>();
                    var ausTabelle = new List<bool>();
                    ordinal.Clear();
                    for (int i = 0; i < rd.FieldCount; i++)
                    {
                        string name = rd.GetName(i);
                        neu.Add(beschreibungen.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase)) ?? new ColumnDescriptor(name, rd.GetDataTypeName(i)));
                        neuTypen.Add(rd.GetFieldType(i));
                        string basis = schema[i].BaseTableName;
                        ausTabelle.Add(TableName != null && !string.IsNullOrEmpty(basis) && string.Equals(basis, TableName, StringComparison.OrdinalIgnoreCase));
                        if (!ordinal.ContainsKey(name)) ordinal[name] = i;
                    }
                    abfrageSpalten = neu.Count;
                    // Hilfsspalten, die nicht in der Abfrage stehen, werden angehängt
                    foreach (var b in beschreibungen)
                        if (!ordinal.ContainsKey(b.Name))
                        {
                            ordinal[b.Name] = neu.Count;
                            neu.Add(b);
                            neuTypen.Add(typeof(object));
                            ausTabelle.Add(false);
                        }
                    spalten = neu;
                    typen = neuTypen;
                    datenbankspalte = ausTabelle.ToArray();
                    while (rd.Read())
                    {
                        var werte = new object[spalten.Count];
                        for (int i = 0; i < rd.FieldCount; i++)
                            werte[i] = rd.IsDBNull(i) ? null : rd.GetValue(i);
                        // Hilfsspalten vom Typ "int32" beginnen wie ein int mit 0 (die Aufrufer lesen sie ungesetzt als 0)
                        for (int i = rd.FieldCount; i < werte.Length; i++)
                            if (string.Equals(spalten[i].Typ, "int32", StringComparison.OrdinalIgnoreCase)) werte[i] = 0;
                        zeilen.Add(new ZephirDataRow(this, werte, false));
                    }
                }
                return 0;
            });
            cursor = zeilen.Count > 0 ? 0 : -1;
        }

        /// <summary>Liest die Zeilen neu ein, optional mit einer neuen Abfrage; ungespeicherte Änderungen gehen verloren.</summary>
        public void Resync(string Query = null)
        {
            if (Query != null) this.Query = Query;
            Laden();
        }
        #endregion

        #region Spalten
        internal bool IstDatenbankspalte(int i) => i < datenbankspalte.Length && datenbankspalte[i] && !hilfsfelder.Contains(spalten[i].Name);

        /// <summary>Diese Spalten werden angezeigt, aber nicht gespeichert (sie stammen z.B. aus verbundenen Tabellen).</summary>
        public void SetHilfsfelder(string[] Felder)
        {
            foreach (var f in Felder) hilfsfelder.Add(f);
        }

        public override int FieldCount => spalten.Count;

        /// <summary>Zahl der Spalten aus der Abfrage; danach folgen <see cref="AuxColumnCount"/> angehängte Hilfsspalten.</summary>
        public int ColumnCount => abfrageSpalten;
        public int AuxColumnCount => spalten.Count - abfrageSpalten;
        public ColumnDescriptor GetColumnDescr(int i) => spalten[i];
        public override string GetName(int i) => spalten[i].Name;
        public override Type GetFieldType(int i) => typen[i];
        public override int TryGetOrdinal(string Name) => Name != null && ordinal.TryGetValue(Name, out int i) ? i : -1;
        protected override object Feld(int i) => Aktuell[i];
        #endregion

        #region Zugriff
        public object this[int i]
        {
            get => Aktuell[i];
            set => Aktuell[i] = value;
        }

        public object this[string Name]
        {
            get => Aktuell[Name];
            set => Aktuell[Name] = value;
        }

        public object this[int Zeile, int Spalte]
        {
            get => zeilen[Zeile][Spalte];
            set => zeilen[Zeile][Spalte] = value;
        }

        public object this[int Zeile, string Spalte]
        {
            get => zeilen[Zeile][Spalte];
            set => zeilen[Zeile][Spalte] = value;
        }

        public ZephirDataRow GetDataRow(int Zeile) => zeilen[Zeile];

        internal int IndexOf(ZephirDataRow Zeile) => zeilen.IndexOf(Zeile);

        public IEnumerator GetEnumerator() => new ZDT_Enumerator(this);
        #endregion

        #region Cursor
        public void First() => cursor = zeilen.Count > 0 ? 0 : -1;
        public void Last() => cursor = zeilen.Count - 1;
        public void Next() { if (cursor < zeilen.Count) cursor++; }
        public void Prior() { if (cursor >= 0) cursor--; }

        /// <summary>Setzt den Cursor; true, wenn er danach auf einer Zeile steht.</summary>
        public bool MoveTo(int Zeile)
        {
            if (Zeile < -1 || Zeile > zeilen.Count) throw new ArgumentOutOfRangeException(nameof(Zeile));
            cursor = Zeile;
            return CurrentDataRow != null;
        }

        private static bool Gleich(object Wert, object Gesucht)
        {
            if (Wert == null || Gesucht == null) return Wert == null && Gesucht == null;
            return string.Equals(Convert.ToString(Wert, CultureInfo.InvariantCulture), Convert.ToString(Gesucht, CultureInfo.InvariantCulture));
        }

        private bool Suche(int Ab, int[] Spalten, object[] Werte)
        {
            for (int z = Math.Max(Ab, 0); z < zeilen.Count; z++)
            {
                bool passt = true;
                for (int s = 0; s < Spalten.Length && passt; s++)
                    passt = Gleich(zeilen[z][Spalten[s]], Werte[s]);
                if (passt)
                {
                    cursor = z;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Setzt den Cursor auf die erste Zeile, deren Spalte den Wert hat; ohne Treffer bleibt er stehen.</summary>
        public bool Locate(string Spalte, string Wert) => Suche(0, new[] { GetOrdinal(Spalte) }, new object[] { Wert });

        /// <summary>Wie <see cref="Locate"/>; mit <paramref name="VonAnfang"/> = false wird hinter der aktuellen Zeile weitergesucht.</summary>
        public bool Locate2(string Spalte, object Wert, bool VonAnfang) => Suche(VonAnfang ? 0 : cursor + 1, new[] { GetOrdinal(Spalte) }, new[] { Wert });

        public bool LocateEx(string Spalte, string Wert) => Locate(Spalte, Wert);

        /// <summary>Erste Zeile, in der alle Spalten die zugehörigen Werte haben.</summary>
        public bool LocateEx(string[] Spalten, string[] Werte) => Suche(0, Spalten.Select(GetOrdinal).ToArray(), Werte);
        #endregion

        #region Zeilen
        /// <summary>Hängt eine leere Zeile an, setzt den Cursor darauf und liefert die neue Zeilenzahl.</summary>
        public int AddRow()
        {
            AddDataRow();
            return zeilen.Count;
        }

        public ZephirDataRow AddDataRow()
        {
            var werte = new object[spalten.Count];
            // der noch nicht vergebene Schlüssel lautet 0 (Aufrufer lesen die ID neuer Zeilen, z. B. als Tag der Liste)
            if (AutoInc && TryGetOrdinal(Keys[0]) is int k && k >= 0 && typen[k] != typeof(object))
                werte[k] = Convert.ChangeType(0, typen[k], CultureInfo.InvariantCulture);
            var zeile = new ZephirDataRow(this, werte, true);
            zeilen.Add(zeile);
            cursor = zeilen.Count - 1;
            return zeile;
        }

        /// <summary>Hängt eine neue Zeile mit den Werten von <paramref name="Vorlage"/> an und setzt den Cursor darauf.</summary>
        public ZephirDataRow AddDataRow(ZephirDataRow Vorlage)
        {
            var zeile = new ZephirDataRow(this, (object[])Vorlage.Werte.Clone(), true);
            zeilen.Add(zeile);
            cursor = zeilen.Count - 1;
            return zeile;
        }

        /// <summary>Fügt eine leere Zeile an der Position ein und setzt den Cursor darauf.</summary>
        public void InsertRow(int Zeile)
        {
            if (Zeile < 0 || Zeile > zeilen.Count) Zeile = zeilen.Count;
            zeilen.Insert(Zeile, new ZephirDataRow(this, new object[spalten.Count], true));
            cursor = Zeile;
        }

        /// <summary>Fügt hinter der aktuellen Zeile eine neue Kopie von ihr ein (ohne Schlüsselwerte) und setzt den Cursor darauf.</summary>
        public void DuplicateRow()
        {
            var werte = (object[])Aktuell.Werte.Clone();
            foreach (var k in Keys) werte[GetOrdinal(k)] = null;
            var zeile = new ZephirDataRow(this, werte, true);
            zeilen.Insert(cursor + 1, zeile);
            cursor++;
        }

        /// <summary>Löscht die aktuelle Zeile; sie wird beim Update in der Datenbank gelöscht. Liefert die verbleibende Zeilenzahl.</summary>
        public int DeleteRow() => DeleteRow(cursor);

        public int DeleteRow(int Zeile)
        {
            var z = zeilen[Zeile];
            if (!z.IsNew) gelöscht.Add(z);
            return RemoveRow(Zeile);
        }

        public void DeleteAllRows()
        {
            while (zeilen.Count > 0) DeleteRow(zeilen.Count - 1);
        }

        /// <summary>Nimmt die aktuelle Zeile nur aus der Tabelle (in der Datenbank bleibt sie).</summary>
        public int RemoveRow() => RemoveRow(cursor);

        public int RemoveRow(int Zeile)
        {
            zeilen.RemoveAt(Zeile);
            // Der Cursor bleibt auf derselben Position (nun die folgende Zeile); war es die letzte, auf der neuen letzten
            if (cursor >= zeilen.Count) cursor = zeilen.Count - 1;
            return zeilen.Count;
        }

        /// <summary>Entfernt alle Zeilen aus der Tabelle (ohne sie in der Datenbank zu löschen).</summary>
        public void Clear()
        {
            zeilen.Clear();
            gelöscht.Clear();
            cursor = -1;
        }

        public void MoveRow(int Von, int Nach)
        {
            var z = zeilen[Von];
            zeilen.RemoveAt(Von);
            zeilen.Insert(Nach, z);
        }

        /// <summary>Sortiert die Zeilen stabil nach den Werten der Spalte.</summary>
        public void Sort(Comparison<object> Vergleich, int Spalte)
        {
            var sortiert = zeilen.Select((z, i) => new { z, i }).OrderBy(x => x.z[Spalte], Comparer<object>.Create(Vergleich)).ThenBy(x => x.i).Select(x => x.z).ToList();
            zeilen.Clear();
            zeilen.AddRange(sortiert);
        }

        public bool IsNew() => Aktuell.IsNew;
        public bool IsNew(int Zeile) => zeilen[Zeile].IsNew;

        /// <summary>Die Zeile gilt wieder als neu und wird beim nächsten Update eingefügt.</summary>
        public void Reset_IsNew(int Zeile)
        {
            zeilen[Zeile].IsNew = true;
            zeilen[Zeile].Original = null;
        }

        public void SetRowUnmodified() => Aktuell.SetRowUnmodified();

        public bool IsTableModified() => gelöscht.Count > 0 || zeilen.Any(z => z.IsNew || z.IsModified);

        /// <summary>Leere Tabelle mit derselben Struktur (Tabelle, Schlüssel, Spalten) auf der Verbindung.</summary>
        public ZephirDataTable CreateTemplate(DbConnection DbConn)
        {
            return StrukturKopie(DbConn);
        }

        /// <summary>Kopie mit allen Zeilen und ihrem Zustand; Cursor wie hier.</summary>
        public ZephirDataTable Clone()
        {
            var t = StrukturKopie(dbConn);
            foreach (var z in zeilen)
                t.zeilen.Add(new ZephirDataRow(t, (object[])z.Werte.Clone(), z.IsNew) { IsModified = z.IsModified, Original = (object[])z.Original?.Clone() });
            t.gelöscht.AddRange(gelöscht.Select(z => new ZephirDataRow(t, (object[])z.Werte.Clone(), false) { Original = (object[])z.Original?.Clone() }));
            t.cursor = cursor;
            return t;
        }

        private ZephirDataTable StrukturKopie(DbConnection DbConn)
        {
            var t = new ZephirDataTable(DbConn, TableName, Query, beschreibungen, spalten, typen, datenbankspalte, Keys) { AutoInc = AutoInc };
            foreach (var h in hilfsfelder) t.hilfsfelder.Add(h);
            return t;
        }

        private ZephirDataTable(DbConnection DbConn, string TableName, string Query, ColumnDescriptor[] Beschreibungen,
            List<ColumnDescriptor> Spalten, List<Type> Typen, bool[] Datenbankspalte, string[] Keys)
        {
            dbConn = DbConn;
            this.TableName = TableName;
            this.Query = Query;
            beschreibungen = Beschreibungen;
            spalten = Spalten;
            typen = Typen;
            datenbankspalte = Datenbankspalte;
            this.Keys = Keys;
            for (int i = 0; i < spalten.Count; i++)
                if (!ordinal.ContainsKey(spalten[i].Name)) ordinal[spalten[i].Name] = i;
        }
        #endregion

        #region Speichern
        private string Bedingung(ZephirDataRow Zeile, List<Parameter> Parameter)
        {
            if (Keys.Length == 0) throw new InvalidOperationException("Die Tabelle " + TableName + " hat keine Schlüsselspalten und kann nicht gespeichert werden.");
            return string.Join(" AND ", Keys.Select(k =>
            {
                Parameter.Add(new Parameter(k, Zeile.Original[GetOrdinal(k)]));
                return "`" + k + "`=?";
            }));
        }

        /// <summary>
        /// Schreibt gelöschte, neue und geänderte Zeilen in die Datenbank, mit <paramref name="Transaktion"/> in einer
        /// Transaktion. Neue Zeilen erhalten bei <see cref="AutoInc"/> den vergebenen Schlüssel. Liefert, ob etwas geschrieben wurde.
        /// </summary>
        public bool Update(bool Transaktion = false)
        {
            if (!IsTableModified()) return false;
            if (TableName == null) throw new InvalidOperationException("Die Abfrage hat keine Tabelle und kann nicht gespeichert werden.");
            if (Transaktion)
            {
                using (var t = DatabaseLibrary.Transaction.Wrap(dbConn))
                {
                    try { Schreiben(); }
                    catch { t.Rollback(); throw; }
                }
            }
            else Schreiben();
            return true;
        }

        /// <summary>Wie <see cref="Update(bool)"/> ohne eigene Transaktion; bei <see cref="TransMode.DontApply"/> in der des Aufrufers.</summary>
        public bool Update(TransMode Modus) => Update(false);

        private void Schreiben()
        {
            foreach (var z in gelöscht)
            {
                var p = new List<Parameter>();
                string where = Bedingung(z, p);
                dbConn.nonquery("DELETE FROM " + TableName + " WHERE " + where, p.ToArray());
            }
            gelöscht.Clear();

            int autoSpalte = AutoInc ? GetOrdinal(Keys[0]) : -1;
            foreach (var z in zeilen)
            {
                var werte = new List<Parameter>();
                for (int i = 0; i < spalten.Count; i++)
                    if (IstDatenbankspalte(i))
                        werte.Add(new Parameter(spalten[i].Name, z.Werte[i]));
                if (z.IsNew)
                {
                    // leere Spalten bekommen beim Einfügen den Vorgabewert der Tabelle
                    werte.RemoveAll(p => p.Value == null);
                    bool vergeben = AutoLeer(z, autoSpalte);
                    if (vergeben) werte.RemoveAll(p => string.Equals(p.Name, Keys[0], StringComparison.OrdinalIgnoreCase));
                    if (vergeben)
                        z.Werte[autoSpalte] = Convert.ChangeType(dbConn.InsertValues_ID64(TableName, werte.ToArray()), typen[autoSpalte] == typeof(object) ? typeof(long) : typen[autoSpalte], CultureInfo.InvariantCulture);
                    else
                        dbConn.InsertValues(TableName, werte.ToArray());
                }
                else if (z.IsModified)
                {
                    // nur die Spalten, deren Wert sich seit dem Laden/Speichern geändert hat
                    werte.RemoveAll(w => Equals(z.Werte[GetOrdinal(w.Name)], z.Original[GetOrdinal(w.Name)]));
                    var p = new List<Parameter>();
                    string where = Bedingung(z, p);
                    string set = string.Join(",", werte.Select(w => "`" + w.Name + "`=?"));
                    if (werte.Count > 0)
                        dbConn.nonquery("UPDATE " + TableName + " SET " + set + " WHERE " + where, werte.Concat(p).ToArray());
                }
                z.SetRowUnmodified();
            }
        }

        private static bool AutoLeer(ZephirDataRow Zeile, int Spalte)
            => Spalte >= 0 && (Zeile.Werte[Spalte] == null || Convert.ToInt64(Zeile.Werte[Spalte], CultureInfo.InvariantCulture) == 0);
        #endregion
    }
}
