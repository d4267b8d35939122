using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MySqlConnector;

namespace DatabaseLibrary
{
    /// <summary>
    /// Die eigentliche Verbindung zum Datenbankserver (MariaDB/MySQL über MySqlConnector).
    /// Jede Instanz hält eine eigene Serververbindung; die Verbindung wird im Konstruktor geöffnet,
    /// ein Anmeldefehler wird dort geworfen.
    /// </summary>
    public class DbConnectionRaw : IDisposable
    {
        // Namen der Werte unter HKCU\<RK_BASE>, in denen die Verbindung zur Mandantenverwaltung steht
        public static readonly string RK_BASE = @"SOFTWARE\Valnefen\ZEPHIR";
        public static readonly string RK_SERVER = "Server";
        public static readonly string RK_PORT = "Port";
        public static readonly string RK_USER = "User";
        public static readonly string RK_DATABASE = "Database";
        public static readonly string RK_INTERFACE = "Interface";
        public static readonly string RK_STATIONKEY = "StationKey";

        private readonly MySqlConnection verbindung;
        private MySqlTransaction transaktion;

        public DbConnectionRaw(string Database, string Server, uint Port, string User, string Password)
            : this(DB_INTERFACE.MySql, Database, Server, Port, User, Password)
        {
        }

        public DbConnectionRaw(DB_INTERFACE Interface, string Database, string Server, uint Port, string User, string Password)
        {
            this.Interface = Interface;
            this.Database = Database;
            this.Server = Server;
            this.Port = Port;
            this.User = User;
            this.Password = Password;
            var csb = new MySqlConnectionStringBuilder
            {
                Server = Server,
                Port = Port == 0 ? 3306u : Port,
                UserID = User ?? "",
                Password = Password ?? "",
                Database = Database ?? "",
                CharacterSet = "utf8mb4",
                AllowUserVariables = true,
                ConvertZeroDateTime = true,
                AllowZeroDateTime = false,
                Pooling = false,
                SslMode = MySqlSslMode.None,
                AllowPublicKeyRetrieval = true,
                DefaultCommandTimeout = 600
            };
            verbindung = new MySqlConnection(csb.ConnectionString);
            verbindung.Open();
        }

        public DB_INTERFACE Interface { get; }
        public string Database { get; private set; }
        public string Server { get; }
        public uint Port { get; }
        public string User { get; private set; }
        public string Password { get; private set; }

        /// <summary>Die Verbindung des Datenbanktreibers.</summary>
        public object Real_DB_Connection => verbindung;

        /// <summary>Neue (verschlüsselte) Anmeldedaten nach einer Kennwortänderung; sie gelten für die nächste Verbindung (Reconnect).</summary>
        public void SetEncryptedData(string Login, string Passwort)
        {
            User = Login;
            Password = Passwort;
        }

        private const int LOG_LÄNGE = 50;
        private readonly Queue<string> befehlsLog = new Queue<string>();

        /// <summary>Die zuletzt ausgeführten Befehle (höchstens 50), älteste zuerst.</summary>
        public List<string> GetCommandStrings()
        {
            lock (befehlsLog) return befehlsLog.ToList();
        }
        public bool EnableExceptionsPermanent { get; set; }

        public ConnectionState State => verbindung.State;

        /// <summary>Verbindungsnummer des Servers (CONNECTION_ID()).</summary>
        public int ConnectionID => verbindung.ServerThread;

        /// <summary>Hauptversion des Servers mal 10000 plus Nebenversion mal 100 plus Release, z.B. 101106.</summary>
        public int ServerVers
        {
            get
            {
                var v = verbindung.ServerVersion.Split('-')[0].Split('.');
                int Teil(int i) => v.Length > i && int.TryParse(v[i], out int n) ? n : 0;
                return Teil(0) * 10000 + Teil(1) * 100 + Teil(2);
            }
        }

        internal MySqlConnection Verbindung => verbindung;
        internal bool InTransaction => transaktion != null;

        public static uint GetTickCount() => unchecked((uint)Environment.TickCount);
        public static ulong GetTickCount64() => unchecked((ulong)(System.Diagnostics.Stopwatch.GetTimestamp() * 1000 / System.Diagnostics.Stopwatch.Frequency));

        // unter derselben Sperre wie Ausführen: der Finalizer eines DataRowLocker im Editiermodus schreibt auf
        // dem Finalizer-Thread über dieselbe Verbindung (sonst "connection is already in use")
        internal void BeginTransaction() { lock (verbindung) transaktion = verbindung.BeginTransaction(); }

        internal void Commit()
        {
            lock (verbindung) { var t = transaktion; transaktion = null; t?.Commit(); }
        }

        internal void Rollback()
        {
            lock (verbindung) { var t = transaktion; transaktion = null; t?.Rollback(); }
        }

        /// <summary>
        /// Baut den Befehl. Stehen im SQL Platzhalter "?", werden die Parameter der Reihe nach eingesetzt,
        /// sonst über ihren Namen (@Name).
        /// </summary>
        internal MySqlCommand Befehl(string Sql, Parameter[] Parameter)
        {
            lock (befehlsLog)
            {
                befehlsLog.Enqueue(Sql);
                if (befehlsLog.Count > LOG_LÄNGE) befehlsLog.Dequeue();
            }
            var cmd = new MySqlCommand { Connection = verbindung, Transaction = transaktion };
            if (Parameter == null || Parameter.Length == 0)
            {
                cmd.CommandText = Sql;
                return cmd;
            }
            var sb = new StringBuilder(Sql.Length + 16);
            int nr = 0;
            char quote = '\0';
            for (int i = 0; i < Sql.Length; i++)
            {
                char c = Sql[i];
                if (quote != '\0')
                {
                    if (c == '\\' && i + 1 < Sql.Length) { sb.Append(c).Append(Sql[++i]); continue; }
                    if (c == quote) quote = '\0';
                    sb.Append(c);
                }
                else if (c == '\'' || c == '"' || c == '`') { quote = c; sb.Append(c); }
                else if (c == '?' && nr < Parameter.Length) sb.Append("@p__").Append(nr++);
                else sb.Append(c);
            }
            cmd.CommandText = sb.ToString();
            if (nr > 0)
                for (int i = 0; i < nr; i++)
                    cmd.Parameters.AddWithValue("@p__" + i, Parameter[i].DbValue);
            else
                foreach (var p in Parameter)
                {
                    string name = p.Name.StartsWith("@") ? p.Name : "@" + p.Name;
                    if (!cmd.Parameters.Contains(name)) cmd.Parameters.AddWithValue(name, p.DbValue);
                }
            return cmd;
        }

        /// <summary>Führt den Befehl aus und übersetzt Serverfehler in die Ausnahmen der Bibliothek.</summary>
        internal T Ausführen<T>(string Sql, Parameter[] Parameter, Func<MySqlCommand, T> Aktion)
        {
            try
            {
                // Nach Close öffnet die nächste Anweisung die Verbindung wieder (die Mandantenverwaltung prüft mit
                // VerifiziereDatenbank, das schließt, und fragt danach über dieselbe Verbindung weiter ab).
                // eine Verbindung nimmt nur eine Anweisung zur Zeit an: Threads, die sie teilen, warten hier
                lock (verbindung)
                {
                    if (verbindung.State == System.Data.ConnectionState.Closed)
                        verbindung.Open();
                    using (var cmd = Befehl(Sql, Parameter))
                        return Aktion(cmd);
                }
            }
            catch (MySqlException ex)
            {
                throw Übersetze(ex, Sql);
            }
        }

        internal static Exception Übersetze(MySqlException ex, string Sql)
        {
            string text = ex.Message + "\r\n" + Sql;
            switch (ex.ErrorCode)
            {
                case MySqlErrorCode.DuplicateKeyEntry:
                    return new ZephirDuplicateEntryException(text, ex);
                case MySqlErrorCode.RowIsReferenced2:
                case MySqlErrorCode.NoReferencedRow2:
                case MySqlErrorCode.RowIsReferenced:
                case MySqlErrorCode.NoReferencedRow:
                    return new ZephirConstraintException(text, ex);
                case MySqlErrorCode.LockDeadlock:
                    return new ZephirDeadLockException(text, ex);
                case MySqlErrorCode.TableNotLockedForWrite:
                case MySqlErrorCode.TableNotLocked:
                    return new ZephirTableNotLockedException(text, ex);
                default:
                    return ex;
            }
        }

        public int nonquery(string Sql, params Parameter[] Parameter) => Ausführen(Sql, Parameter, c => c.ExecuteNonQuery());

        /// <summary>Erste Spalte der ersten Zeile; SQL-NULL wird <see langword="null"/> wie keine Zeile (die Aufrufer prüfen auf null).</summary>
        public object getScalar(string Sql, params Parameter[] Parameter) => Ausführen(Sql, Parameter, c => c.ExecuteScalar() is var o && o is DBNull ? null : o);

        public DataReaderEx getResultReaderEx(string Sql, params Parameter[] Parameter) => Ausführen(Sql, Parameter, c => new DataReaderEx(c.ExecuteReader()));

        /// <summary>Erste Spalte aller Zeilen als Text; SQL-NULL wird <see langword="null"/> (die Aufrufer prüfen auf null,
        /// Convert.To* einer leeren Summe gibt 0).</summary>
        public IList getSingleColumn(string Sql, params Parameter[] Parameter)
        {
            var liste = new List<string>();
            using (var rd = getResultReaderEx(Sql, Parameter))
                while (rd.Read()) liste.Add(rd.IsDBNull(0) ? null : Convert.ToString(rd.GetValue(0)));
            return liste;
        }

        /// <summary>Erste Spalte aller Zeilen mit den Werten, wie sie der Server liefert.</summary>
        public IList getSingleColumn_Raw(string Sql, params Parameter[] Parameter)
        {
            var liste = new List<object>();
            using (var rd = getResultReaderEx(Sql, Parameter))
                while (rd.Read()) liste.Add(rd.GetValue(0));
            return liste;
        }

        /// <summary>Alle Spalten der ersten Zeile mit den Werten, wie sie der Server liefert, SQL-NULL als <see langword="null"/>;
        /// <see langword="null"/>, wenn es keine Zeile gibt (die Aufrufer prüfen auf beides).</summary>
        public IList getSingleRow_Raw(string Sql, params Parameter[] Parameter)
        {
            using (var rd = getResultReaderEx(Sql, Parameter))
            {
                if (!rd.Read()) return null;
                var liste = new List<object>();
                for (int i = 0; i < rd.FieldCount; i++) liste.Add(rd.IsDBNull(i) ? null : rd.GetValue(i));
                return liste;
            }
        }

        public void LockTables(string Tabelle, string Rest) => nonquery("LOCK TABLES " + Tabelle + " " + Rest);

        /// <summary>Erhöht die Spalte um <paramref name="Differenz"/> und liefert den neuen Wert (Zeile wird dabei gesperrt).</summary>
        public decimal Select_Update_mit_Differenzwert(string Spalte, string Tabelle, string Bedingung, decimal Differenz)
        {
            nonquery("UPDATE " + Tabelle + " SET " + Spalte + "=IFNULL(" + Spalte + ",0)+? WHERE " + Bedingung, new Parameter("Differenz", Differenz));
            object wert = getScalar("SELECT " + Spalte + " FROM " + Tabelle + " WHERE " + Bedingung + " FOR UPDATE");
            return wert == null || wert is DBNull ? 0m : Convert.ToDecimal(wert);
        }

        public void Close()
        {
            transaktion = null;
            verbindung.Close();
        }

        public void Dispose() => Close();

        public override string ToString() => User + "@" + Server + ":" + Port + "/" + Database;
    }
}
