using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using DatabaseLibrary.Dal;

namespace DatabaseLibrary
{
    /// <summary>
    /// Datenbankzugriff des Programms. <see cref="Current"/> ist die Hauptverbindung des angemeldeten Benutzers;
    /// die Serververbindung selbst (<see cref="Datenbankverbindung"/>) wird bei der Anmeldung mit
    /// <see cref="ReplaceMainConnection(DbConnectionRaw)"/> eingesetzt.
    /// Transaktionen werden gezählt: nur die äußerste startet bzw. bestätigt, ein Rollback verwirft alles.
    /// </summary>
    public class DbConnection
    {
        public static DbConnection Current { get; } = new DbConnection();

        private int transactionLevel;
        private TimeSpan serverZeitVersatz;
        private bool serverZeitBekannt;
        private int maxPacketSize;

        public DbConnection()
        {
        }

        public DbConnection(DbConnectionRaw Datenbankverbindung)
        {
            this.Datenbankverbindung = Datenbankverbindung;
        }

        /// <summary>Die Serververbindung (kann <see langword="null"/> sein, solange niemand angemeldet ist).</summary>
        public DbConnectionRaw Datenbankverbindung { get; private set; }

        private DbConnectionRaw Raw => Datenbankverbindung ?? throw new InvalidOperationException("Keine Datenbankverbindung vorhanden.");

        /// <summary>Setzt die Serververbindung ein und liefert die bisherige zurück.</summary>
        public DbConnectionRaw ReplaceMainConnection(DbConnectionRaw Neu)
        {
            var alt = Datenbankverbindung;
            Datenbankverbindung = Neu;
            transactionLevel = 0;
            serverZeitBekannt = false;
            maxPacketSize = 0;
            return alt;
        }

        public string Database => Datenbankverbindung?.Database;
        public string Server => Datenbankverbindung?.Server;
        public uint Port => Datenbankverbindung?.Port ?? 0;
        public string User => Datenbankverbindung?.User;
        public string Password => Datenbankverbindung?.Password;
        public DB_INTERFACE Interface => Datenbankverbindung?.Interface ?? DB_INTERFACE.Undefined;
        public DB_TYPE DbType => DB_TYPE.MySql;
        public ConnectionState State => Datenbankverbindung?.State ?? ConnectionState.Closed;
        public int ConnectionID => Raw.ConnectionID;
        public int ServerVers => Raw.ServerVers;
        public string ConnectionString => ToStringConnection(false);

        /// <summary>max_allowed_packet des Servers in Bytes.</summary>
        public int MaxPacketSize
        {
            get
            {
                if (maxPacketSize == 0)
                    maxPacketSize = Convert.ToInt32(getScalar("SELECT @@max_allowed_packet"));
                return maxPacketSize;
            }
        }

        public Functions Functions { get; } = new Functions();

        public string ToStringConnection(bool MitDatenbank = true)
            => User + "@" + Server + ":" + Port + (MitDatenbank ? "/" + Database : "");

        public override string ToString() => ToStringConnection();

        // Fehler des Servers werden immer als Ausnahme weitergegeben.
        public bool ExceptionsEnabled { get; private set; } = true;
        public bool EnableExceptionsPermanent { get; set; } = true;
        public void EnableExceptions() => ExceptionsEnabled = true;
        public void EnableCmdQueue(bool Aktiv) { }

        public void Close()
        {
            Datenbankverbindung?.Close();
            transactionLevel = 0;
        }

        /// <summary>Öffnet die Serververbindung mit denselben Anmeldedaten neu.</summary>
        public void Reconnect()
        {
            var r = Raw;
            r.Close();
            Datenbankverbindung = new DbConnectionRaw(r.Interface, r.Database, r.Server, r.Port, r.User, r.Password);
            transactionLevel = 0;
        }

        #region Abfragen
        public int nonquery(string Sql, params Parameter[] Parameter) => Raw.nonquery(Sql, Parameter);
        public object getScalar(string Sql, params Parameter[] Parameter) => Raw.getScalar(Sql, Parameter);
        public DataReaderEx getResultReaderEx(string Sql, params Parameter[] Parameter) => Raw.getResultReaderEx(Sql, Parameter);
        public IDataReader getResultReader(string Sql, params Parameter[] Parameter) => Raw.getResultReaderEx(Sql, Parameter);

        /// <summary>Erster Wert als Text; <see langword="null"/>, wenn es keine Zeile gibt oder der Wert NULL ist.
        /// Ein Flag (TINYINT(1)) kommt als "1" oder "0", wie die Aufrufer es vergleichen. Ein Datum kommt als Text des Servers (yyyy-MM-dd HH:mm:ss), wie <see cref="DBStringToDate"/> ihn liest.</summary>
        public string gettext(string Sql, params Parameter[] Parameter)
        {
            object o = getScalar(Sql, Parameter);
            return o == null || o is DBNull ? null : o is byte[] b ? System.Text.Encoding.UTF8.GetString(b) : o is bool f ? (f ? "1" : "0")
                : o is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(o);
        }

        public IList getSingleColumn(string Sql, params Parameter[] Parameter) => Raw.getSingleColumn(Sql, Parameter);
        public IList getSingleColumn_Raw(string Sql, params Parameter[] Parameter) => Raw.getSingleColumn_Raw(Sql, Parameter);
        public List<int> getSingleColumn_Int32(string Sql, params Parameter[] Parameter)
            => Raw.getSingleColumn_Raw(Sql, Parameter).Cast<object>().Where(o => !(o is DBNull)).Select(o => Convert.ToInt32(o)).ToList();
        public IList getSingleRow_Raw(string Sql, params Parameter[] Parameter) => Raw.getSingleRow_Raw(Sql, Parameter);

        /// <summary>Alle Spalten der ersten Zeile als Text (NULL wird ""); <see langword="null"/>, wenn es keine Zeile gibt.</summary>
        public IList getSingleRow(string Sql, params Parameter[] Parameter)
            => Raw.getSingleRow_Raw(Sql, Parameter)?.Cast<object>().Select(o => o is DBNull ? "" : Convert.ToString(o)).ToList();

        /// <summary>Alle Zeilen, jede als Liste ihrer Werte.</summary>
        public IList[] getmore(string Sql, params Parameter[] Parameter)
        {
            var zeilen = new List<IList>();
            using (var rd = getResultReaderEx(Sql, Parameter))
                while (rd.Read())
                {
                    var werte = new object[rd.FieldCount];
                    rd.GetValues(werte);
                    zeilen.Add(new ArrayList(werte));
                }
            return zeilen.ToArray();
        }
        #endregion

        #region Schreiben
        private static string Spalten(IEnumerable<Parameter> Parameter) => string.Join(",", Parameter.Select(p => "`" + p.Name + "`"));

        private static string Werte(IEnumerable<Parameter> Parameter) => string.Join(",", Parameter.Select(p => p.Value is Expression e ? e.ExpressionString : "?"));

        private static Parameter[] Gebunden(IEnumerable<Parameter> Parameter) => Parameter.Where(p => !(p.Value is Expression)).ToArray();

        /// <summary>
        /// Tabellennamen stehen im Schema klein; der Code schreibt sie teils groß (z.B. "Anschrift"), wie es ein Server
        /// mit lower_case_table_names=1 annimmt. Die Schreibhelfer geben den Namen daher klein weiter.
        /// </summary>
        private static string Tab(string Tabelle) => Tabelle.ToLowerInvariant();

        public int InsertValues(string Tabelle, params Parameter[] Parameter)
            => nonquery("INSERT INTO " + Tab(Tabelle) + " (" + Spalten(Parameter) + ") VALUES (" + Werte(Parameter) + ")", Gebunden(Parameter));

        /// <summary>Fügt die Zeile ein und liefert den vergebenen AUTO_INCREMENT-Wert.</summary>
        public int InsertValues_ID(string Tabelle, params Parameter[] Parameter) => (int)InsertValues_ID64(Tabelle, Parameter);

        public long InsertValues_ID64(string Tabelle, params Parameter[] Parameter)
        {
            InsertValues(Tabelle, Parameter);
            return Convert.ToInt64(getScalar("SELECT LAST_INSERT_ID()"));
        }

        public int UpdateValues(string Tabelle, string Bedingung, params Parameter[] Parameter)
        {
            string set = string.Join(",", Parameter.Select(p => "`" + p.Name + "`=" + (p.Value is Expression e ? e.ExpressionString : "?")));
            return nonquery("UPDATE " + Tab(Tabelle) + " SET " + set + (string.IsNullOrEmpty(Bedingung) ? "" : " WHERE " + Bedingung), Gebunden(Parameter));
        }

        public int UpdateValues(string Tabelle, string Bedingung, ParameterArray Parameter) => UpdateValues(Tabelle, Bedingung, Parameter.ToArray());

        public void DeleteRow(string Tabelle, string Bedingung) => nonquery("DELETE FROM " + Tab(Tabelle) + " WHERE " + Bedingung);

        public int DeleteMultipleRows(string Tabelle, string Bedingung) => nonquery("DELETE FROM " + Tab(Tabelle) + " WHERE " + Bedingung);

        /// <summary>Größter Wert der Spalte plus eins (1 bei leerer Tabelle).</summary>
        public int NextAvailableID(string Tabelle, string Spalte) => Convert.ToInt32(getScalar("SELECT IFNULL(MAX(" + Spalte + "),0)+1 FROM " + Tabelle));

        /// <summary>
        /// Kopiert Zeilen von <paramref name="Quelle"/> nach <paramref name="Ziel"/>: die Spalten sind die Parameter;
        /// ein Parameter ohne Wert übernimmt die Spalte der Quellzeile, einer mit Wert setzt ihn.
        /// </summary>
        public int InsertSelect(string Ziel, string Quelle, string Bedingung, params Parameter[] Parameter)
        {
            string auswahl = string.Join(",", Parameter.Select(p => p.Value == null ? "`" + p.Name + "`" : p.Value is Expression e ? e.ExpressionString : "?"));
            var gebunden = Parameter.Where(p => p.Value != null && !(p.Value is Expression)).ToArray();
            return nonquery("INSERT INTO " + Tab(Ziel) + " (" + Spalten(Parameter) + ") SELECT " + auswahl + " FROM " + Quelle
                + (string.IsNullOrEmpty(Bedingung) ? "" : " WHERE " + Bedingung), gebunden);
        }

        public int InsertSelect_ID(string Ziel, string Quelle, string Bedingung, params Parameter[] Parameter)
        {
            InsertSelect(Ziel, Quelle, Bedingung, Parameter);
            return Convert.ToInt32(getScalar("SELECT LAST_INSERT_ID()"));
        }

        public byte[] ReadBlob(string Tabelle, string Spalte, string IDSpalte, int ID)
        {
            object o = getScalar("SELECT " + Spalte + " FROM " + Tab(Tabelle) + " WHERE " + IDSpalte + "=?", new Parameter(IDSpalte, ID));
            return o as byte[];
        }

        /// <summary>Schreibt das Blob des Datensatzes; die Bildtabellen (Maschine_Bild, AnlagegutBild, …) erhalten ihre Zeile beim ersten Schreiben.</summary>
        public void WriteBlob(string Tabelle, string Spalte, string IDSpalte, int ID, byte[] Daten)
        {
            if (nonquery("UPDATE " + Tab(Tabelle) + " SET " + Spalte + "=? WHERE " + IDSpalte + "=?", new Parameter(Spalte, Daten), new Parameter(IDSpalte, ID)) == 0)
                nonquery("INSERT INTO " + Tab(Tabelle) + " (" + IDSpalte + ", " + Spalte + ") VALUES (?, ?)", new Parameter(IDSpalte, ID), new Parameter(Spalte, Daten));
        }

        public void UnlockTables() => nonquery("UNLOCK TABLES");
        #endregion

        #region Transaktionen
        public int TransactionLevel => transactionLevel;
        public bool InTransaction => transactionLevel > 0;

        public IDbTransaction BeginTransaction()
        {
            if (transactionLevel == 0) Raw.BeginTransaction();
            transactionLevel++;
            return new Transaction(this, false);
        }

        public void Commit()
        {
            if (transactionLevel == 0) return;
            transactionLevel--;
            if (transactionLevel == 0) Raw.Commit();
        }

        /// <summary>Verwirft die gesamte (auch äußere) Transaktion.</summary>
        public void Rollback()
        {
            if (transactionLevel == 0) return;
            transactionLevel = 0;
            Raw.Rollback();
        }

        public IDbTransaction BeginTransaction_OBSOLETE() => BeginTransaction();
        public void Commit_OBSOLETE() => Commit();
        public void Rollback_OBSOLETE() => Rollback();

        /// <summary>Wirft, wenn noch eine Transaktion offen ist (sie wird dabei verworfen).</summary>
        public void TestTransactionComplete()
        {
            if (transactionLevel == 0) return;
            Rollback();
            throw new InvalidOperationException("Eine Datenbanktransaktion wurde nicht abgeschlossen und daher verworfen.");
        }
        #endregion

        #region Datum
        /// <summary>Heutiges Datum des Datenbankservers.</summary>
        public DateTime GetDate() => GetDateTime(false).Date;

        /// <summary>
        /// Aktuelle Zeit des Datenbankservers. Mit <paramref name="Gepuffert"/> wird sie aus der Uhr des
        /// Rechners und dem zuletzt ermittelten Versatz zum Server berechnet.
        /// </summary>
        public DateTime GetDateTime(bool Gepuffert = false)
        {
            if (!Gepuffert || !serverZeitBekannt)
            {
                DateTime jetzt = Convert.ToDateTime(getScalar("SELECT NOW()"));
                serverZeitVersatz = jetzt - DateTime.Now;
                serverZeitBekannt = true;
                return jetzt;
            }
            return DateTime.Now + serverZeitVersatz;
        }
        #endregion

        #region Umwandlungen
        public static int NullsafeInt(object Wert) => Wert == null || Wert is DBNull ? 0 : Convert.ToInt32(Wert);
        /// <summary>Eine ID als Parameterwert: keine gültige ID (0, -1) wird NULL (Fremdschlüssel ohne Verweis; Aufrufer vergleichen mit null und suchen mit IS NULL).</summary>
        public static object NullsafeInt(int Wert) => Wert > 0 ? Wert : null;
        public static string NullsafeString(object Wert) => Wert == null || Wert is DBNull ? "" : Convert.ToString(Wert);
        /// <summary>NULL wird -1 (kein Verweis): die Aufrufer prüfen darauf, z.B. Standardbuchung.Load, BelegBase.Laden, ProduktionsvorschlagPPS.</summary>
        public static int DBToInt(object Wert) => Wert == null || Wert is DBNull ? -1 : Convert.ToInt32(Wert);

        /// <summary>0 wird NULL (für Fremdschlüssel ohne Verweis).</summary>
        public static object IntToDB(int Wert) => Wert == 0 ? DBNull.Value : Wert;

        /// <summary>Datum als Text für SQL ohne Anführungszeichen, z.B. 2024-03-01.</summary>
        public static string DateTimeToDBString(DateTime Wert) => Wert.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        public static string DateToDBString(DateTime Wert) => DateTimeToDBString(Wert);
        public static DateTime DBStringToDate(string Wert) => DateTime.Parse(Wert, CultureInfo.InvariantCulture);
        public static ZephirDate DBStringToZephirDate(string Wert) => string.IsNullOrEmpty(Wert) ? null : new ZephirDate(DBStringToDate(Wert));
        /// <summary>Spaltenwert eines Readers (DateTime, Text oder DBNull) als Datum; DBNull/null wird null.</summary>
        public static ZephirDate DBStringToZephirDate(object Wert) => Wert is DateTime d ? new ZephirDate(d) : Wert == null || Wert is DBNull ? null : DBStringToZephirDate(Convert.ToString(Wert, CultureInfo.InvariantCulture));
        public static string DecimalToDBDecimal(decimal Wert) => Wert.ToString(CultureInfo.InvariantCulture);

        /// <summary>Bezeichner (Datenbank-, Tabellen-, Spaltenname) in Backticks, z. B. `Port`; so rufen es alle Aufrufer.</summary>
        public static string Quote(string Wert) => "`" + (Wert ?? "").Replace("`", "``") + "`";
        #endregion
    }
}
