/*
 * Manages access to the client server: it reads and writes connection settings under the current
 * user's registry key, exports and imports them as a .reg text file, queries the mandanten table
 * and opens the connection. Verbinde(bool) chains these pieces: it loads server and port from the
 * registry, connects with an optional retry dialog and, on success, writes the settings it used
 * back. Export and import share the .reg layout of bracketed key headers followed by quoted
 * name=value lines.
 */
using DatabaseLibrary;
using Daten;
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CallaTia;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Mandanten
{
    public static class MandantenServerHelper
    {
        public const DB_INTERFACE Standard_INTERFACE = DB_INTERFACE.MYSQLI;
        private const uint def_port = 3306;
        /// <summary>
        /// 3306 is the usual MySQL port, and it is the fallback whenever no valid port is stored.
        /// </summary>
        public const uint Standard_PORT = def_port;
        public const string MANDANTEN_DATENBANK = "mandanten";
        public const string MANDANTEN_USER = "client";

        /// <summary>
        /// Builds the query from its parts: Where is appended verbatim after WHERE, rows are sorted
        /// by aName, and Limit adds a LIMIT clause only when positive. Example: Where "aktiv=1"
        /// with Limit 5 gives SELECT * FROM mandanten WHERE aktiv=1 ORDER BY aName LIMIT 5. MandID
        /// is passed as the key column, and the raw connection is closed only after the table
        /// object is built.
        /// </summary>
        public static ZephirDataTable Erstelle(DbConnectionRaw DbMandantenConnection, string Where = null, bool OrderByName = true, int Limit = 0, bool SchließeConnection = false)
        {
            string sql = "SELECT * FROM " + MANDANTEN_DATENBANK;
            if (!string.IsNullOrEmpty(Where)) { sql += " WHERE " + Where; }
            if (OrderByName) { sql += " ORDER BY aName"; }
            if (Limit > 0) { sql += string.Format(" LIMIT {0}", Limit); }

            var dt = new ZephirDataTable(new DbConnection(DbMandantenConnection), MANDANTEN_DATENBANK, sql, null, new string[] { "MandID" });
            if (SchließeConnection) { DbMandantenConnection.Close(); }
            return dt;
        }

        public static void ExportRegDatei(string Dateiname)
        {
            // Attributes are reset so that a read-only existing file can be overwritten; failures
            // here are ignored, and a real problem surfaces when the writer opens the file.
            try
            {
                if (File.Exists(Dateiname))
                {
                    File.SetAttributes(Dateiname, FileAttributes.Normal);
                }
            }
            catch { }

            RegistryKey rk = null;
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(Dateiname, false, Encoding.Default);
                // This header line marks the text as a Registry Editor import file.
                sw.WriteLine("Windows Registry Editor Version 5.00");
                sw.WriteLine();
                rk = Registry.CurrentUser.CreateSubKey(DbConnectionRaw.RK_BASE);
                sw.WriteLine(@"[HKEY_CURRENT_USER\SOFTWARE\Valnefen\ZEPHIR]");
                sw.WriteLine(string.Format(@"""User""=""{0}""", rk.GetValue(DbConnectionRaw.RK_USER)));
                // The password is always exported empty, and so is StationKey further down.
                sw.WriteLine(@"""Password""=""""");
                sw.WriteLine(string.Format(@"""Port""=""{0}""", rk.GetValue(DbConnectionRaw.RK_PORT)));
                sw.WriteLine(string.Format(@"""Database""=""{0}""", rk.GetValue(DbConnectionRaw.RK_DATABASE)));
                sw.WriteLine(string.Format(@"""Interface""=""{0}""", rk.GetValue(DbConnectionRaw.RK_INTERFACE)));
                sw.WriteLine(string.Format(@"""Server""=""{0}""", rk.GetValue(DbConnectionRaw.RK_SERVER)));
                sw.WriteLine(@"""StationKey""=""""");
                sw.WriteLine();
                rk.Close();

                // The client section is written with an empty value.
                sw.WriteLine(@"[HKEY_CURRENT_USER\SOFTWARE\Valnefen\ZEPHIR\Mandant]");
                sw.WriteLine(@"""Mandant""=""""");
                sw.WriteLine();

                rk = Registry.CurrentUser.CreateSubKey(DbConnectionRaw.RK_BASE + @"\MySQL_Direct");
                sw.WriteLine(@"[HKEY_CURRENT_USER\SOFTWARE\Valnefen\ZEPHIR\MySQL_Direct]");
                sw.Write(@"""Option""=dword:");
                // The option is read with a default of 0 and written as an eight-digit hex dword;
                // the remaining driver entries are fixed values.
                sw.WriteLine(Convert.ToUInt32(rk.GetValue(CMySqlDirect.RK_MYSQL_OPTION, 0)).ToString("X8"));
                sw.WriteLine(@"""Compress""=""""");
                sw.WriteLine(@"""Connection Timeout""=dword:0000003c");
                sw.WriteLine(@"""CR_Driver""=""MySQL ODBC 3.51 Driver""");
                sw.WriteLine();

                sw.WriteLine(@"[HKEY_CURRENT_USER\SOFTWARE\Valnefen\ZEPHIR\Updater]");
                sw.WriteLine(@"""Aktiv""=dword:00000001");
            }
            finally
            {
                // Closes whichever key is still open and the writer, even when an exception aborts
                // the export; the first key is closed at the end of its section before the
                // variable is reused.
                rk?.Close();
                sw?.Close();
            }
        }

        /// <summary>
        /// Returns true when the whole file was processed, and false when the file is missing or a
        /// line fails; both failure messages go through VerweisManager.
        /// </summary>
        public static bool ImportRegDatei(string Dateiname)
        {
            RegistryKey rk = null;
            StreamReader sr = null;

            if (!File.Exists(Dateiname))
            {
                VerweisManager.SendeNachricht("Die Datei '" + Dateiname + "' wurde nicht gefunden");
                return false;
            }

            try
            {
                sr = new StreamReader(Dateiname, Encoding.Default);
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine().Trim();
                    if (line.StartsWith(@"[HKEY_CURRENT_USER"))
                    {
                        // Removes the 19 characters of "[HKEY_CURRENT_USER\" so the rest is the
                        // subkey path, which is then created or opened under the current user
                        // after the previous key is closed.
                        line = line.Substring(19, line.Length - 19).Replace("]", "");
                        rk?.Close();
                        rk = Registry.CurrentUser.CreateSubKey(line);
                    }
                    else if (line.StartsWith(@"[HKEY_"))
                    {
                        if (rk != null)
                        {
                            rk.Close();
                            rk = null;
                        }
                    }
                    else
                    {
                        if (rk != null && line.StartsWith(@""""))
                        {
                            // Lines with more than one '=' split into more than two parts and are
                            // skipped.
                            string[] spl = line.Split('=');
                            if (spl.Length == 2)
                            {
                                spl[0] = spl[0].Replace(@"""", "");
                                if (string.Compare(spl[0], DbConnectionRaw.RK_STATIONKEY, true) == 0)
                                {
                                    // An imported StationKey is always replaced by an empty
                                    // string.
                                    spl[1] = @"""""";
                                }
                                // Dword values are parsed as hexadecimal after the 6-character
                                // prefix, and quoted strings have all their quotes removed; any
                                // other value form is ignored.
                                if (spl[1].StartsWith("dword:", StringComparison.OrdinalIgnoreCase))
                                {
                                    rk.SetValue(spl[0], Convert.ToUInt32(spl[1].Substring(6, spl[1].Length - 6), 16));
                                }
                                else if (spl[1].StartsWith(@""""))
                                {
                                    rk.SetValue(spl[0], spl[1].Replace(@"""", ""));
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex, "Fehler in der Datei '{0}'.".Translate(Dateiname) + "\r\r" + ex.Message);
                return false;
            }
            finally
            {
                rk?.Close();
                sr?.Close();
            }
        }

        /// <summary>
        /// Returns true when a non-blank server is stored. The port falls back to Standard_PORT
        /// when it is missing or not a number, and CreateSubKey creates the base key if it does not
        /// exist.
        /// </summary>
        public static bool LadeClientZugang(out string Server, out uint Port)
        {
            bool found;
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(DbConnectionRaw.RK_BASE))
            {
                Server = rk.GetValue(DbConnectionRaw.RK_SERVER, "").ToString();
                Port = uint.TryParse(rk.GetValue(DbConnectionRaw.RK_PORT, Standard_PORT).ToString(), out uint tPort) ? tPort : Standard_PORT;
                found = !string.IsNullOrWhiteSpace(Server);
            }
            return found;
        }

        public static void SpeichereMandantenZugang(DbConnectionRaw DbcMandanten)
        {
            // Each value is written only when it differs from the stored one; errors while writing
            // are swallowed.
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(DbConnectionRaw.RK_BASE))
            {
                try
                {
                    if (DbcMandanten.Server != rk.GetValue(DbConnectionRaw.RK_SERVER)?.ToString()) { rk.SetValue(DbConnectionRaw.RK_SERVER, DbcMandanten.Server); }
                    // A missing or unparsable stored port compares as null, so it always triggers
                    // a write.
                    if (DbcMandanten.Port != (uint.TryParse(rk.GetValue(DbConnectionRaw.RK_PORT)?.ToString() ?? "", out uint tPort) ? tPort : null)) { rk.SetValue(DbConnectionRaw.RK_PORT, DbcMandanten.Port); }
                    if (DbcMandanten.Database != rk.GetValue(DbConnectionRaw.RK_DATABASE)?.ToString()) { rk.SetValue(DbConnectionRaw.RK_DATABASE, DbcMandanten.Database); }
                    if (DbcMandanten.User != rk.GetValue(DbConnectionRaw.RK_USER)?.ToString()) { rk.SetValue(DbConnectionRaw.RK_USER, DbcMandanten.User); }
                    if (DbcMandanten.Interface.ToString() != rk.GetValue(DbConnectionRaw.RK_INTERFACE)?.ToString()) { rk.SetValue(DbConnectionRaw.RK_INTERFACE, DbcMandanten.Interface.ToString()); }
                }
                catch { }
            }
        }

        /// <summary>
        /// Settings are saved back only in dialog mode, where the user may have edited them; the
        /// values taken from the resulting connection are stored.
        /// </summary>
        public static DbConnectionRaw Verbinde(bool ZeigeFehlerDialog)
        {
            MandantenServerHelper.LadeClientZugang(out string tServer, out uint tPort);
            var verb = Verbinde(ref tServer, ref tPort, ZeigeFehlerDialog);
            if (ZeigeFehlerDialog && verb != null) { SpeichereMandantenZugang(verb); }
            return verb;
        }

        public static DbConnectionRaw Verbinde(ref string Server, ref uint Port, bool ZeigeFehlerDialog)
        {
            string tName = MandantenServerHelper.MANDANTEN_DATENBANK;
            (string User, string Pass) = ZugangsDaten.Reticulum();

            DbConnectionRaw DbcMandanten = null;
            // Retries until a connection object is built; an empty server throws so that it takes
            // the same dialog path as a connection error.
            while (DbcMandanten == null)
            {
                try
                {
                    if (string.IsNullOrEmpty(Server))
                    {
                        throw new Exception("Kein Server hinterlegt.");
                    }

                    DbcMandanten = new DbConnectionRaw(tName, Server, Port, User, Pass);
                }
                catch (Exception ex)
                {
                    // A BadImageFormatException, whether direct or wrapped, is rethrown without
                    // showing a dialog.
                    if (ex is BadImageFormatException) { throw; }
                    else if (ex?.InnerException is BadImageFormatException) { throw ex.InnerException; }
                    // Without the dialog, or when the user cancels it, the method returns null.
                    // Otherwise the dialog may change server, port, user, password and database
                    // name through the refs, and the loop retries with them; the changed server
                    // and port also reach the caller.
                    if (!ZeigeFehlerDialog || !VerweisManager.Instanz.ShowVerbindungsFehlerDialog(ex, "zum Lizenz-/Index-Server".Translate(), ref Server, ref Port, ref User, ref Pass, ref tName, ServerPortEditieren: true)) { return null; }
                }
            }
            return DbcMandanten;
        }
    }
}
