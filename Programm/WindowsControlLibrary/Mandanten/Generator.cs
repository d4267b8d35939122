/*
 * Runs SQL script files against a database connection and applies JSON update blocks embedded in
 * them. Start_Erstelle (after CheckDB) or Start_Update stores the variable table prv_sl and calls
 * Parser, which feeds each file to Parser2; if a file fails, the cleanup files run and the first
 * error code is restored. Parser2 reads characters into sb, FügeHinzu_Phrase moves them into sbSQL
 * or sbJSON while handling $...$ markers, and each statement runs at its ';'. JSON text is
 * deserialized by JSON_Prozessor and written by JSON_DbUpdate. sql_feh carries the status,
 * zeilen_anzahl drives progress, and the static Abbrechen records an Abort choice.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.JSON;

namespace WindowsControlLibrary.Mandanten
{
    public class Generator
    {
        /// <summary>
        /// Static, so it is shared by every Generator; it is set true whenever the user picks Abort
        /// in an error dialog and is not reset anywhere here.
        /// </summary>
        public static bool Abbrechen = false;
        /// <summary>
        /// Receives the result of the last statement run through nonquery.
        /// </summary>
        public int res;
        /// <summary>
        /// Status code: 0 ok, 1 after $EXIT_SCRIPT$, -1 parse error, execution error or abort, -2
        /// $DATABASE1$ missing, -3 database already exists, -4 unsupported database type, -6 file
        /// not found.
        /// </summary>
        public int sql_feh;
        /// <summary>
        /// Only ever incremented, so it counts lines across all files of a run; that count is also
        /// the line number shown in error messages.
        /// </summary>
        public int zeilen_anzahl;
        /// <summary>
        /// Line count treated as 100 percent by OnProgress; 0 switches the percentage events off.
        /// </summary>
        public int max_zeilen = 61000;

        private DbConnection dbConn;
        private static readonly Regex SetNames = new Regex(@"^(/\*!\d+ )?SET NAMES ", RegexOptions.IgnoreCase);

        /// <summary>
        /// sb holds the phrase being read, sbJSON the JSON text of the current block, sbSQL the
        /// statement assembled so far.
        /// </summary>
        private StringBuilder sb = new StringBuilder(100);
        private StringBuilder sbJSON = new StringBuilder(1000);
        private StringBuilder sbSQL = new StringBuilder(100);
        /// <summary>
        /// Maps variable names written with $ delimiters, such as $DATABASE1$, to their replacement
        /// text; set by Start_Erstelle or Start_Update.
        /// </summary>
        private SortedList<string, string> prv_sl;

        /// <summary>
        /// True from a JSON start marker until $JSON_OFF$, $JSON_END$ or the end of the block.
        /// </summary>
        private bool bJSONScan = false;
        /// <summary>
        /// True while inside a quoted literal; txtChr holds the quote character that opened it.
        /// </summary>
        private bool bText = false;
        /// <summary>
        /// Turned on by $VAR_ON$ and off by $VAR_OFF$; Parser2 does not reset it, so it carries
        /// from one file to the next.
        /// </summary>
        private bool bVarScan = false;
        private char txtChr = '\0';
        /// <summary>
        /// Last progress percentage reported; the Start methods set it to 2 and OnProgress raises
        /// it in steps of 2.
        /// </summary>
        private int letztes_prozent = 0;
        /// <summary>
        /// Digit taken from a $DLL_n$ marker; Parser reports it in the Parsing event before the
        /// next file.
        /// </summary>
        private int parser_cnt = 0;

        /// <summary>
        /// When a user is logged in, the permission check for the system client administrator role
        /// runs first; with no current user it is skipped.
        /// </summary>
        public Generator(DbConnection DBConnection)
        {
            if (User.Current != null)
                User.Current.RollePermissionEx(Rolle.System_Mandant_Admin, RolleAccess.V_E_X);

            this.sql_feh = 0;
            this.dbConn = DBConnection;
        }

        /// <summary>
        /// Sets sql_feh to -2, -3 or -4 and shows a message when a check fails; Start_Erstelle only
        /// parses while sql_feh stays 0.
        /// </summary>
        private void CheckDB()
        {
            string dbname = "";
            // prv_sl must already be set, as Start_Erstelle does before calling this.
            if (prv_sl.Count > 0 && prv_sl.ContainsKey("$DATABASE1$"))
                dbname = prv_sl["$DATABASE1$"];

            if (dbname == "")
            {
                this.sql_feh = -2;
                this.ShowMessageBox("Die Variable $DATABASE1$ wurde nicht deklariert.", null);
                return;
            }

            if (this.dbConn.DbType == DB_TYPE.MySQL)
            {
                // A non-null result means SHOW DATABASES returned a row for the lowercased name,
                // i.e. the database already exists.
                if (this.dbConn.gettext("SHOW DATABASES LIKE " + DbTools.ValueToDBValue(dbname.ToLower())) != null)
                {
                    this.sql_feh = -3;
                    this.ShowMessageBox("Es existiert bereits eine Datenbank unter diesem Namen.", null);
                    return;
                }
            }
            else
            {
                this.sql_feh = -4;
                this.ShowMessageBox("Dieser Datenbanktyp wird noch nicht unterstützt.", null);
                return;
            }
        }

        /// <summary>
        /// Moves the text in sb into sbSQL or sbJSON and empties sb; returns true only for
        /// $EXIT_SCRIPT$. With BScan and more than two characters, markers are handled left to
        /// right: the known switches are removed and the scan goes on, and the first other marker
        /// ends the scan. Without BScan, as after a closing quote, the phrase is appended unchanged
        /// outside JSON mode and dropped inside it.
        /// </summary>
        private bool FügeHinzu_Phrase(bool BScan)
        {
            // Stays -1 unless a JSON start marker lies in this same phrase.
            int tcBgn = -1; // JSON-Text-Scan-Begin

            if (sb.Length > 0)
            {
                if (BScan && sb.Length > 2)
                {
                    int p1, p2, p3;
                    string str = sb.ToString();
                    int dmpIdx, dmpLen;
                    string dmpStr = "";
                    bool bMarke = false; // eine unbekannte $...$-Marke wurde gefunden

                    while (true) {
                        // Searching from the start is enough because every handled marker is
                        // removed from str, so the first remaining '$' opens the next candidate.
                        p1 = str.IndexOf('$');

                        // A '$' in the last position cannot open a marker.
                        if (p1 > -1 && p1 < str.Length - 1)
                        {
                            // p2 is the distance to the closing '$'; requiring more than 1 means
                            // "$$" is no marker. Example: "a$VAR_ON$b" gives p1 = 1, closing '$'
                            // at 8, p2 = 7, dmpLen = 8, dmpStr = "$VAR_ON$".
                            p2 = str.IndexOf('$', p1 + 1) - p1;

                            if (p2 > 1)
                            {
                                dmpIdx = p1;
                                dmpLen = p2 + 1;
                                dmpStr = str.Substring(dmpIdx, dmpLen);

                                if (dmpStr == "$VAR_ON$")
                                {
                                    // Replace removes every copy of the marker in the phrase, not
                                    // only this one.
                                    str = str.Replace("$VAR_ON$", "");
                                    bVarScan = true;
                                }
                                else if (dmpStr == "$VAR_OFF$")
                                {
                                    str = str.Replace("$VAR_OFF$", "");
                                    bVarScan = false;
                                }
                                else if (dmpStr == "$JSON_BEGIN$" || dmpStr == "$JSON_BGN$" || dmpStr == "$JSON_ON$")
                                {
                                    bJSONScan = true;
                                    str = str.Remove(dmpIdx, dmpLen);
                                    // The JSON text begins where the removed marker stood.
                                    tcBgn = p1;
                                }
                                else if (dmpStr == "$JSON_OFF$")
                                {
                                    bJSONScan = false;
                                    str = str.Remove(dmpIdx, dmpLen);

                                    // After the end marker is removed, the text from tcBgn to
                                    // where that marker stood is cut out of str, so a JSON block
                                    // opened and closed inside one phrase reaches neither buffer.
                                    p3 = dmpIdx - tcBgn;
                                    string s = str.Substring(tcBgn, p3).Trim();

                                    str = str.Remove(tcBgn, p3);
                                    continue;
                                }
                                else
                                {
                                    // Variable markers such as $DATABASE1$ also end up here;
                                    // dmpStr keeps the marker for the checks below.
                                    bMarke = true;
                                    break;
                                }
                            }
                            else break;
                        }
                        else break;
                    }

                    if (bMarke)
                    {
                        // sql_feh = 1 makes Parser2 stop reading this file; Parser treats it as
                        // success and goes on with the next file.
                        if (dmpStr == "$EXIT_SCRIPT$")
                        {
                            sql_feh = 1;
                            return true;
                        }

                        // Expects a single digit: "$DLL_3$" has the digit at p2 + 5 and the
                        // closing '$' at p2 + 6, so parser_cnt becomes 3 and the whole phrase is
                        // discarded.
                        if (dmpStr.StartsWith("$DLL_"))
                        {
                            p2 = str.IndexOf("$DLL_");

                            if (str[p2 + 6] == '$')
                            {
                                parser_cnt = int.Parse(str[p2 + 5].ToString());
                                sb.Length = 0;
                                return false;
                            }
                        }

                        // Substitution only happens when an unknown marker was found and $VAR_ON$
                        // is active; every key of prv_sl is replaced throughout the phrase, in the
                        // list's sorted order.
                        if (bVarScan)
                            foreach (string key in prv_sl.Keys)
                                if (str.IndexOf(key) > -1)
                                    str = str.Replace(key, prv_sl[key]);
                    }

                    // A JSON start marker in this phrase sends the remaining text to sbJSON.
                    if (bJSONScan)
                        sbJSON.Append(str);
                    else
                        sbSQL.Append(str);

                    sb.Length = 0;
                    return false;
                }

                // Reached when the phrase ends with a closing quote, so markers inside quoted
                // literals are never processed.
                if (!bJSONScan)
                    sbSQL.Append(sb.ToString());

                sb.Length = 0;
            }

            return false;
        }

        /// <summary>
        /// Loads the configured columns of A.tabellenname, stores the parsed JSON of each row's
        /// first reference field and of its update field in helper columns, then matches each
        /// strukkyL2 entry by the GER text of its first reference value. A match gets its language
        /// strings merged into the update field; an unmatched entry becomes a new row when
        /// neueZeilen is set. All changes are written by the single Update at the end.
        /// </summary>
        public void JSON_DbUpdate(strukkyL1 A)
        {
            DbConnection dbc = this.dbConn;
            // Without a connection a new local one is built.
            if (dbc == null) dbc = new DbConnection(new DbConnectionRaw("mand1", "localhost", 3306, "root", ""));

            dbc.EnableCmdQueue(true);

            // Datenkern:   SELECT *
            //              FROM Tabelle;

            SortedList<string, object> sl = new SortedList<string, object>(); // "Value-Type: object" ist egal.

            // The SortedList drops duplicate column names across the lists; updFelde must not be
            // null, since SortedList rejects null keys.
            sl.Add(A.updFelde, null);

            foreach (string str in A.uniSchlüssel)
                if (!sl.ContainsKey(str)) sl.Add(str, null);

            foreach (string str in A.refFelder)
                if (!sl.ContainsKey(str)) sl.Add(str, null);
            
            foreach (string str in A.auxFelder)
                if (!sl.ContainsKey(str)) sl.Add(str, null);

            // The result is cut by one character at each end and its single quotes become
            // backticks; with four or fewer characters all columns ("*") are selected.
            string columns = DbTools.Tuple2String(sl.Keys);
            string fields = "*";

            if (columns.Length > 4)
            {
                columns = columns.Substring(1, columns.Length - 2).Replace('\'', '`');
                fields = columns;
            }

            // a_cd adds the helper columns -Status-, -JSON_Ref- and -JSON_Upd- read below;
            // uniSchlüssel is handed over as the key columns.
            ZephirDataTable dt = new ZephirDataTable(dbc, A.tabellenname, "SELECT " + fields + " FROM " + A.tabellenname, a_cd, A.uniSchlüssel.ToArray());

            dt.AutoInc = A.autoInc;

            int dt_idx_Status = dt.GetOrdinal("-Status-");
            int dt_idx_JSON_Ref = dt.GetOrdinal("-JSON_Ref-");
            int dt_idx_JSON_Upd = dt.GetOrdinal("-JSON_Upd-");
            // Both reference matching and the new-row text go through the GER entry.
            IsoCode isoCode = IsoCode.GER;
            
            dt.First();

            // Each row's JSON is parsed once here so the matching loop below does not parse it
            // again for every entry; refFelder needs at least one entry.
            while (!dt.EOF)
            {
                dt[dt_idx_JSON_Ref] = new ZJson(isoCode, dt.GetString(A.refFelder[0]));
                dt[dt_idx_JSON_Upd] = new ZJson(isoCode, dt.GetString(A.updFelde));
                dt.Next();
            }

            int? nextAvailID = null;
            strukkyL1 upd = A;

            foreach (strukkyL2 L2 in A.strL2)
            {
                // Only the first reference value takes part in the match.
                ZJson json1 = new ZJson(isoCode, L2.refWerte[0]);
                string refText = json1.GetString(isoCode);
                int again;

                do
                {
                    bool wasFound = false;
                    again = 0;

                    dt.First();

                    while (!dt.EOF && !wasFound)
                    {
                        int status = dt.GetInt32(dt_idx_Status); // Nur interessant, wenn noch einmal neu gesucht wird (again > 0)
                        ZJson json2 = dt.GetValue(dt_idx_JSON_Ref) as ZJson;

                        // Rows without reference JSON are marked 1 and never matched.
                        if (json2 == null || json2.IsEmpty)
                        {
                            dt[dt_idx_Status] = 1; // Zeile nie für "Update" betrachten, da nie ein JSON-Text vorhanden war
                            again++;
                            dt.Next();
                            continue;
                        }
                        else if (string.Compare(json2.GetString(isoCode), refText, upd.strCmp) == 0)
                        {
                            json1 = new ZJson(isoCode, L2.updWert);

                            // From here json2 is the row's update JSON; changes to it are written
                            // back to updFelde as json2.JSON.
                            json2 = dt.GetValue(dt_idx_JSON_Upd) as ZJson;

                            wasFound = true;

                            int isoCount = 0;
                            int isoUpd = 0;

                            // For each language: equal texts stay; a differing text is written
                            // only if the row's text is empty or überschreiben is set. Example:
                            // row {GER "Haus", ENG ""} and update {GER "Haus", ENG "House"} set
                            // ENG to "House" and status 3.
                            foreach (IsoCode iso in json1.IsoCodeKeys)
                            {
                                isoCount++;

                                if (iso == IsoCode.GER && upd.refFelder.Contains(upd.updFelde))
                                {   // Schonen wir GER, wenn der beim "Suchen" auch ein Referenzfeld ist
                                    isoUpd++;
                                    continue;
                                }

                                string s1 = json1.GetString(iso);
                                string s2 = json2.GetString(iso);

                                if (s1 == s2) { isoUpd++; continue; }

                                if (string.IsNullOrEmpty(s2) || L2.überschreiben)
                                {   // Wert wird überschrieben
                                    json2.SetString(iso, s1);
                                    dt[upd.updFelde] = json2.JSON;
                                    dt[dt_idx_Status] = 3;
                                    isoUpd++;
                                }
                            }

                            // This replaces a 3 written during merging, so every matched row ends
                            // with status 1.
                            dt[dt_idx_Status] = 1; // Zeile nie "ReUpdate"-en

                            if (wasFound) break;
                        }

                        dt.Next();
                    }

                    // New rows get status 2 and the update value in both the helper column and
                    // updFelde.
                    if (!wasFound && upd.neueZeilen)
                    {   // Zeile erzeugen (wenn "neueZeilen" in der Konfig enthalten ist)

                        dt.AddRow();
                        dt[dt_idx_Status] = 2; // bereits "Updated" -> kein "ReUpdate"
                        dt[dt_idx_JSON_Upd] = L2.updWert;
                        dt[A.updFelde] = L2.updWert;

                        // auxWerte lines up by index with auxFelder and needs at least as many
                        // entries. "@NextAvailID@" asks the database once and then counts up
                        // locally: a first result of 50 gives 50, 51, 52 to later new rows in this
                        // call; "@AI@" stores DBNull.
                        for (int auxCnt = 0; auxCnt < A.auxFelder.Count; auxCnt++)
                        {
                            string w = L2.auxWerte[auxCnt];

                            if (w == "@NextAvailID@")
                            {
                                if (!nextAvailID.HasValue) nextAvailID = dbc.NextAvailableID(upd.tabellenname, upd.auxFelder[auxCnt]);
                                else nextAvailID++;
                                dt[A.auxFelder[auxCnt]] = nextAvailID.Value;
                            }
                            else if (w == "@AI@")
                            {
                                dt[A.auxFelder[auxCnt]] = System.DBNull.Value;
                            }
                            else dt[A.auxFelder[auxCnt]] = w;
                        }
                    }
                }
                while (again < 0);
            }

            // Rows changed, marked or added above are written together here.
            dt.Update();
        }

        /// <summary>
        /// Deserializes sbJSON into a strukkyL1 and applies it, returning 0 on success. On failure
        /// the exception is reported and a message shows the time, the error text, the foreign key
        /// section of the InnoDB status and the queued SQL commands; Abort sets Abbrechen and
        /// sql_feh to -1. Parser2 ignores the return value, so only sql_feh passes an abort on.
        /// </summary>
        private int JSON_Prozessor()
        {
            try
            {   // de-serialisieren
                strukkyL1 L1 = ZJson.DeserializeObject<strukkyL1>(sbJSON.ToString().Trim());

                JSON_DbUpdate(L1);

                return 0;
            }
            catch(Exception e)
            {   // Ein JSON-Fehler ist aufgetreten.
                VerweisManager.SendeAusnahme(e);

                string s = "Aktueller Zeitstempel: " + System.DateTime.Now.ToString() 
                         + "\r\r" + e.Message + "\r\r**********************************\r\r" + InnoDB_Status(this.dbConn)
                         + "\r\rHinweis: Der vollständige InnoDB-Status wurde im TEMP-Ordner gespeichert.";

                List<string> logList = this.dbConn.Datenbankverbindung.GetCommandStrings();
                if (logList != null)
                {
                    s+= "\r\n\r\nSQL-Log:\r\n";
                    foreach (string _s in logList) s += "\r\n" + _s + ";";
                }

                // "$JSON$" as the file name makes ShowMessageBox label the source as JSON.
                DialogResult dr = ShowMessageBox(s, "$JSON$");
                if (dr == DialogResult.Abort)
                {
                    Generator.Abbrechen = true;
                    this.sql_feh = -1;
                }
            }

            return sql_feh;
        }

        /// <summary>
        /// Raises Parsing with 0, then with parser_cnt before each file, and with 6 after a run
        /// without negative codes. The first missing file (-6) or negative Parser2 result stops the
        /// loop. After an error the cleanup files run, stopping at the first nonzero result, and
        /// the original code is then put back.
        /// </summary>
        private void Parser(string[] Säuberungs_dateien, string[] Dateien)
        {
            OnParsing(new ParserEventArgs(0));

            string dat;
            for (int cnt = 0; cnt < Dateien.Length; cnt++)
            {
                dat = Dateien[cnt];

                if (!File.Exists(dat))
                {
                    sql_feh = -6;
                    ShowMessageBox("Die Datei '" + dat + "' konnte nicht gefunden werden.", null);
                    break;
                }

                OnParsing(new ParserEventArgs(parser_cnt));

                // A 1 from $EXIT_SCRIPT$ is not negative, so the next file still runs.
                sql_feh = Parser2(dat);
                if (sql_feh < 0) break; // Es wurde ein Fehler gefunden
            }

            if (sql_feh >= 0)
            {   // Ohne Fehler werden die Säuberungsdateien nicht ausgeführt
                OnParsing(new ParserEventArgs(6));
                return;
            }

            // The cleanup runs overwrite sql_feh, so the first error is kept here and restored at
            // the end.
            int tmp = sql_feh;

            for (int cnt = 0; cnt < Säuberungs_dateien.Length; cnt++)
            {
                dat = Säuberungs_dateien[cnt];

                if (!File.Exists(dat))
                {
                    sql_feh = -6;
                    ShowMessageBox("Die Datei '" + dat + "' konnte nicht gefunden werden.", null);
                    break;
                }

                if (Parser2(dat) != 0) break; // Es wurde ein Fehler gefunden
            }

            sql_feh = tmp;
        }

        private int Parser2(string Dateiname)
        {
            bool bKLV1, bKLV2, bWrite, dateiEnde;
            char d1, d2;

            string zeile = "", rest = "", erg = "";
            StreamReader objReader = null;

            bKLV1 = bKLV2 = bWrite = dateiEnde = false;
            d1 = d2 = '\0';

            // Buffers and text state are reset for each file; bVarScan and zeilen_anzahl are not.
            this.sql_feh = 0;
            this.sb.Length = 0;
            this.sbSQL.Length = 0;
            this.sbJSON.Length = 0;
            this.bJSONScan = false;
            this.bText = false;

            try
            {
                objReader = new StreamReader(Dateiname, Encoding.GetEncoding(1252));

                zeile = objReader.ReadLine();
                dateiEnde = zeile == null;
                if (!dateiEnde)
                {
                    zeilen_anzahl++;
                    OnProgress(null);
                }

                while (!dateiEnde && sql_feh == 0)
                {
                    // z = zeile.Length - i after the decrement, so z > 1 means a following
                    // character exists. Example: for "ab;" z is 3 at i = 0 and 1 at i = 2.
                    for (int i = 0, z = zeile.Length + 1; i < zeile.Length; i++)
                    {
                        z--;
                        d1 = zeile[i];

                        // The backslash and its next character are copied together so an escaped
                        // quote does not end the text; a backslash at the very end of a line is an
                        // error.
                        if (d1 == '\\')
                        {   // Behandlung von Escape-Sequenzen
                            if (z > 1)
                            {
                                if (!bKLV1)
                                {
                                    sb.Append(d1);
                                    sb.Append(zeile[i + 1]);
                                }
                                d2 = '\0';
                                z--;
                                i++;
                                continue;
                            }

                            string errStr = "Fehlerhafte Escape-Sequenz: ";

                            errStr += sbSQL.ToString() + sb.ToString() + d1.ToString();

                            ShowMessageBox(errStr, Dateiname);
                            sql_feh = -1;
                            break;
                        }

                        // Comment delimiters count only outside quoted text; a comment ends at a
                        // '/' that follows '*'.
                        if (!bText && d1 == '/')
                        {
                            if (bKLV1)
                            {
                                if (i > 0 && zeile[i - 1] == '*')
                                {
                                    bKLV1 = false;
                                    d2 = '\0';
                                    continue;
                                }
                            }
                            else if (z > 1 && zeile[i + 1] == '*')
                            {
                                if (z > 2 && zeile[i + 2] == '!')
                                {
                                    sb.Append("/*!");
                                    bKLV1 = false;
                                    z -= 2;
                                    i += 2;
                                    continue;
                                }
                                else
                                {
                                    bKLV1 = true;
                                    z--;
                                    i++;
                                    continue;
                                }
                            }
                        }

                        // In JSON mode each character goes straight to sbJSON, without quote or
                        // comment handling.
                        if (bJSONScan) sbJSON.Append(d1);
                        else if (bKLV1)
                        {   // Kommentar-Behandlung
                            if (bJSONScan) sbJSON.Append(d1);
                        }
                        else

                        if ("'\"".IndexOf(d1) > -1)
                        {   // Text-Begrenzungszeichen

                            if (bText)
                            {   // Übergang vom Text zum Code

                                // A doubled quote, as in 'it''s', is kept as a pair and the text
                                // goes on.
                                if (z > 1 && zeile[i + 1] == d1)
                                {
                                    sb.Append(d1);
                                    sb.Append(d1);
                                    z--;
                                    i++;
                                }
                                else if (d1 != txtChr)
                                    sb.Append(d1);
                                else
                                {   // Ende des Textes
                                    if (txtChr == d1)
                                    {   // Ende des 'Textes' erkannt
                                        bText = false;
                                        txtChr = '\0';
                                    }

                                    sb.Append(d1); // Das Ende-Zeichen immer zum Text packen

                                    if (!bText)
                                        this.FügeHinzu_Phrase(false);   // SQL-Text hinzufügen
                                }
                            }
                            else
                            {   // Übergang vom Code zum Text

                                txtChr = d1;

                                // Code before the opening quote is scanned for markers; a JSON
                                // start marker there switches to the block reading below.
                                if (this.FügeHinzu_Phrase(true))
                                    break; // EXIT_SCRIPT

                                // The opening quote and the rest of the line start the JSON text.
                                // Following lines are collected until a trimmed line reads
                                // $JSON_NEXT$/$JSON_NXT$ (process the block and collect the next
                                // one) or $JSON_END$/$JSON_OFF$ (process it and leave JSON mode).
                                if (bJSONScan)
                                {   // JSON_SCAN (von JSON_BEGIN bis JSON_END) beginnt !!! 
                                    sbJSON.Append(d1);
                                    sbJSON.Append(zeile.Substring(i + 1));

                                    while ((zeile = objReader.ReadLine()) != null)
                                    {
                                        zeilen_anzahl++;
                                        OnProgress(null);

                                        string z_trim = zeile.Trim();

                                        if (z_trim == "$JSON_NEXT$" || z_trim == "$JSON_NXT$")
                                        {
                                            // JSON-Text verarbeitung anstoßen
                                            JSON_Prozessor();

                                            // für den nächsten Text vorbereiten
                                            sbJSON.Length = 0;
                                            sbSQL.Length = 0;
                                            sb.Length = 0;

                                            zeile = "";
                                        }
                                        else if (z_trim == "$JSON_END$" || z_trim == "$JSON_OFF$")
                                        {
                                            bJSONScan = false;

                                            // JSON-Text verarbeitung anstoßen
                                            JSON_Prozessor();

                                            // für den nächsten Text vorbereiten
                                            sbJSON.Length = 0;
                                            sbSQL.Length = 0;
                                            sb.Length = 0;

                                            zeile = "";
                                            break;
                                        }
                                        else
                                        {
                                            sbJSON.Append(zeile);
                                        }
                                    }

                                    // zeile is null only at end of file; otherwise it is "" and
                                    // the outer loop reads the next line.
                                    dateiEnde = zeile == null;
                                    break;
                                }

                                sb.Append(d1);
                                bText = true;

                            }

                            d2 = '\0';
                        }

                        else if (bText)
                        {   // Text (innerhalb " oder ') wird aufgenommen
                            sb.Append(d1);
                            d2 = '\0';
                        }
                        else
                        {   // übrigen Zeichen
                            // '#' anywhere starts a comment, and '-' does when followed by "--" or
                            // "- ", or by a final '-' at line end; the rest of the line is
                            // dropped. "x-1" and "a--b" stay code.
                            if (d1 == '#' || d1 == '-' && ((z == 2 && zeile[i + 1] == '-') || (z >= 3 && (zeile.Substring(i, 3) == "---" || zeile.Substring(i, 3) == "-- ")))) // --
                            {   // Kommentar-Behandlung
                                rest = "";
                                break;
                            }
                            else if (d1 == ';' && !bText)
                            {   // Ende des Befehls
                                // Text after ';' is kept for the next statement: "SELECT 1; SELECT
                                // 2;" leaves " SELECT 2;" in rest.
                                rest = i + 1 < zeile.Length ? zeile.Substring(i + 1) : "";
                                bKLV2 = true;
                                d2 = d1;
                                break;
                            }
                            else if (d1 != ' ' || d2 != ' ')
                            {   // doppelte Leerzeichen werden entfernt.
                                sb.Append(d1);
                                d2 = d1;
                            }
                        }
                    }


                    if (sql_feh != 0)
                        break; // Bereits vorhandene Fehler

                    if (!bKLV2 && !bJSONScan)
                    {
                        // The next line is prefixed with a space so the last word of one line and
                        // the first of the next do not run together.
                        if (rest == "" && (!bText || bKLV1))
                        {
                            zeile = objReader.ReadLine();
                            dateiEnde = zeile == null;
                            if (zeile != null)
                            {
                                if (d2 != ';') zeile = " " + zeile;
                                zeilen_anzahl++;
                                OnProgress(null);
                            }
                        }
                        else if (sb.ToString().StartsWith("'{\\\\rtf"))
                        {   // Behandlung von .Net-RTF-Syntax.
                            zeile = objReader.ReadLine();
                            dateiEnde = zeile == null;
                            if (zeile != null)
                            {
                                if (d2 != ';') zeile = "\r\n" + zeile;
                                zeilen_anzahl++;
                                OnProgress(null);
                            }
                        }
                        else
                        {
                            objReader.Close();
                            string _str = "Zeilenumbruch in einem String: " + sbSQL.ToString() + sb.ToString();
                            ShowMessageBox(_str, Dateiname);
                            sql_feh = -1;
                            return sql_feh;
                        }
                    }
                    else
                    {
                        if (!bJSONScan && (bText || bKLV1)) // der JSON-Scan-Typ bereitet hier nur Probleme, da wir keine zeilenUmbrüche im Falle mehrzeiliger JSON-Blöcke erwarten.
                        {
                            objReader.Close();
                            string _str = bKLV1 ? "Kommentar (/*..*/) unvollständig: " : "Zeilenumbruch in einem String";
                            _str += sbSQL.ToString() + sbJSON.ToString() + sb.ToString();
                            ShowMessageBox(_str, Dateiname);
                            sql_feh = -1;
                            return sql_feh;
                        }
                        else
                        {
                            // The code left in sb is scanned for markers before the statement is
                            // taken from sbSQL.
                            if (this.FügeHinzu_Phrase(true)) break; // EXIT_SCRIPT

                            erg = sbSQL.ToString().Trim();
                            bKLV2 = false;
                            sbSQL.Length = 0;
                            sb.Length = 0;

                            if (erg != "")
                            {
                                // The marker is cut from the front of the statement; if nothing
                                // else is left, the rest of the line is parsed next and the flag
                                // carries over to the following statement.
                                if (erg.Contains("$IGNORE_1_EXCEPTION$"))
                                {
                                    bWrite = true;
                                    erg = erg.Substring("$IGNORE_1_EXCEPTION$".Length).TrimStart(new char[] { ' ' });
                                    zeile = rest;
                                    rest = "";
                                    if(erg.Trim() == "") continue;
                                }

                                DialogResult dr;

                                // Errors show Abort/Retry/Ignore: Retry runs the same statement
                                // again, Ignore moves on, and Abort returns -1. An ignored error
                                // shows nothing and leaves dr at Ignore, and finally clears bWrite
                                // after the first attempt, so only one failure is ignored.
                                do
                                {
                                    dr = DialogResult.Ignore;

                                    try
                                    {
                                        this.dbConn.EnableExceptions();

                                        // Statements starting with SELECT run as a reader and
                                        // their results are ignored. Everything else goes through
                                        // nonquery. The file is already read in its code page and the
                                        // driver encodes every statement in its own character set, so
                                        // a SET NAMES of the script is left out: the server would read
                                        // the text in the wrong set, for the rest of the connection.
                                        if (erg.Length > 5 && erg.Substring(0, 6).ToUpper() == "SELECT")
                                        {    
                                            this.dbConn.getResultReader(erg);
                                        }
                                        else if (!SetNames.IsMatch(erg))
                                        {
                                            this.res = this.dbConn.nonquery(erg);
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        if (!bWrite)
                                        {
                                            string _str = "Aktueller Zeitstempel: " + System.DateTime.Now.ToString()
                                                        + "\r\r" + exc.Message + "\r\r" + erg + "\r\r**********************************\r\r" + InnoDB_Status(this.dbConn)
                                                        + "\r\rHinweis: Der vollständige InnoDB-Status wurde im TEMP-Ordner gespeichert.";

                                            dr = this.ShowMessageBox(_str, Dateiname);
                                            if (dr == DialogResult.Abort)
                                            {
                                                Generator.Abbrechen = true;
                                                this.sql_feh = -1;
                                                return sql_feh;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        bWrite = false;
                                    }
                                // Wir sind im Fehlerfall, wir fragen bei Retry noch einmal den Query ab, usw, bis es keinen Fehler mehr gibt.
                                } while (dr == DialogResult.Retry);

                                sb.Length = 0;

                                // The text after ';' is handled as the next line before the file
                                // is read again.
                                if (rest != "") {
                                    zeile = rest;
                                    rest = "";
                                    continue;
                                }
                            }

                            // d2 is ';' after a finished statement, so the new line gets a leading
                            // space.
                            if (rest == "" && (!bText || bKLV1))
                            {
                                zeile = objReader.ReadLine();
                                dateiEnde = zeile == null;
                                if (zeile != null)
                                {
                                    if (d2 != ' ') zeile = " " + zeile;
                                    zeilen_anzahl++;
                                    OnProgress(null);
                                }
                            }
                            else if (!bJSONScan)
                            {
                                string _str = bKLV1 ? "Kommentar (/*..*/) unvollständig: " : "Zeilenumbruch in einem String";
                                _str += rest;
                                ShowMessageBox(_str, Dateiname);
                                sql_feh = -1;
                                break;
                            }

                            zeile = rest + zeile;
                        }
                    }

                } // Schleife über die Dateizeile

            } // try
            finally
            {
                // This trace line is written on every exit, including errors.
                System.Diagnostics.Trace.WriteLine("The end of the stream has been reached.");
                if (objReader != null) objReader.Close();
            } // finally

            return sql_feh;
        }

        /// <summary>
        /// Raises Progress first, cuts the message to 1000 characters and appends the source,
        /// either the JSON note or the file name with the current value of zeilen_anzahl. Returns
        /// the user's Abort, Retry or Ignore choice.
        /// </summary>
        private DialogResult ShowMessageBox(string MSG, string Dateiname)
        {
            OnProgress(new EventArgs());


            string msg2 = MSG.Length > 1000 ? MSG.Remove(1000, MSG.Length - 1000) : MSG;

            if (Dateiname != null)
            {
                if (Dateiname == "$JSON$") msg2 += "\r\n\r\nQuelle: JSON-Datei";
                else msg2 += "\r\n\r\nDatei: " + Dateiname + "\r\nZeile: " + this.zeilen_anzahl.ToString();
            }

            return VerweisManager.SendeNachricht_OBSOLETE(msg2, Sprachtools.S_Fehler, MessageBoxButtons.AbortRetryIgnore);
        }

        /// <summary>
        /// Creates a database: resets the state, runs CheckDB and parses only if it passes.
        /// Afterwards, with a user logged in, a USE statement points the connection at
        /// DbConnection.Current's database again. Returns sql_feh.
        /// </summary>
        public int Start_Erstelle(SortedList<string, string> SL, string[] Säuberungs_dateien, string[] Dateien)
        {
            this.sql_feh    = 0;
            this.prv_sl     = SL;
            this.letztes_prozent = 2;
            this.parser_cnt = 0;

            this.CheckDB();

            if (this.sql_feh == 0)
            {
                this.Parser(Säuberungs_dateien, Dateien);

                if(User.Current != null)
                    dbConn.nonquery("USE `" + DbConnection.Current.Database + "`");
            }

            return this.sql_feh;
        }

        /// <summary>
        /// Runs update scripts without CheckDB. The USE afterwards is only issued when the current
        /// database name contains "update_db" and the server is one of four fixed host names; its
        /// errors are swallowed.
        /// </summary>
        public int Start_Update(SortedList<string, string> SL, string[] Säuberungs_dateien, string[] Dateien)
        {
            sql_feh = 0;
            prv_sl = SL;
            letztes_prozent = 2;
            parser_cnt = 0;

            this.Parser(Säuberungs_dateien, Dateien);

            if (User.Current != null && DbConnection.Current.Database.Contains("update_db"))
            {
                if (this.dbConn.Server == "127.0.0.1" || this.dbConn.Server == "localhost" || this.dbConn.Server == "172.16.2.57" || this.dbConn.Server == "172.16.2.73")
                {
                    try // Es soll hier keine Ausnahme auftreten, sollte es jemanden geben, der dieses Datenbank schemata nicht anlegen kann!
                    {
                        this.dbConn.EnableExceptions();
                        dbConn.nonquery("USE `" + DbConnection.Current.Database + "`");
                    }
                    catch { }
                }
            }

            return sql_feh;
        }

        private void OnParsing(ParserEventArgs e)
        {
            if (this.Parsing != null)
                this.Parsing(this, e);
        }

        public event ParserEventHandler Parsing;

        public virtual void OnProgress(EventArgs e)
        {
            if (this.Progress != null)
            {
                if (e != null) this.Progress(null, e);
                else if (this.max_zeilen != 0)
                {
                    int v = zeilen_anzahl * 100 / max_zeilen;

                    if (v > this.letztes_prozent && v <= 100)
                    {
                        this.letztes_prozent += 2;
                        this.Progress(null, e);
                    }

                    System.Diagnostics.Trace.WriteLine(string.Format("{0} / {1} / {2} / {3}", zeilen_anzahl.ToString(), max_zeilen.ToString(), v, letztes_prozent), "Progress B");
                }
            }
        }
        public event EventHandler Progress;

        /// <summary>
        /// Reads the Status column of the first row of SHOW ENGINE INNODB STATUS, returns the lines
        /// from "LATEST FOREIGN KEY ERROR" up to the "TRANSACTIONS" header and saves the full text
        /// as Innodb_Status.txt in the temp folder. Without that section the result is empty;
        /// errors are reported and whatever was gathered is returned.
        /// </summary>
        static private string InnoDB_Status(DbConnection DBC)
        {
            StringBuilder sb = new StringBuilder(5000);

            try
            {
                string s = "";

                using (DataReaderEx dr_inno = DBC.getResultReaderEx("SHOW ENGINE INNODB STATUS"))
                {
                    while (dr_inno.Read()) { s = dr_inno.GetString("Status"); break; }
                }

                using (StringReader stReader = new StringReader(s))
                {
                    bool s1 = false;
                    string zeile;

                    while ((zeile = stReader.ReadLine()) != null)
                    {
                        if (zeile == "LATEST FOREIGN KEY ERROR") s1 = true;
                        else if (zeile == "TRANSACTIONS")
                        {
                            if (s1 && sb.Length > 14) sb.Length-=14; // entferne die rudimentären Zeichen noch ("TRANSACTIONS\r\n")
                            break;
                        }

                        if(s1)
                        {
                            sb.Append(zeile);
                            sb.Append("\r\n");
                        }
                    }
                }

                using (StreamWriter sw = new StreamWriter(Path.GetTempPath() + "Innodb_Status.txt"))
                {
                    sw.Write(s); sw.Close();
                }
            }
            catch (Exception exc)
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Fehler bei 'InnoDB_Status'\r{0}", exc.Message));
            }

            return sb.ToString().TrimEnd(new char[] { ' ', '\r', '\n' });
        }

        /// <summary>
        /// The names match the GetOrdinal lookups in JSON_DbUpdate; the static array is shared by
        /// every table built there.
        /// </summary>
        private static ColumnDescriptor[] a_cd = new ColumnDescriptor[] { 
            new ColumnDescriptor("-Status-"),
            new ColumnDescriptor("-JSON_Ref-"),
            new ColumnDescriptor("-JSON_Upd-") 
        };

    } // public class Generator
}
