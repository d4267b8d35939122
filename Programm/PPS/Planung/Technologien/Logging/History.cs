using System;
using System.Collections.Generic;
using System.Text;
using Daten;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary.Base;
using PPS.Planung.Technologien.Logging;

namespace PPS.Planung.Technologien.Logging
{
    /// <summary>
    /// Beinhaltet Funktionen für die History-Funktionalität
    /// </summary>
    public abstract class History
    {

        /// <summary>
        /// erstellt einen Logeintrag mit den übergebenen Daten
        /// </summary>
        /// <param name="oldValue">Alter Wert</param>
        /// <param name="newValue">Neuer Wert</param>
        /// <param name="logreason">Grund der Änderung (+Änderung)</param>
        /// <param name="datensatzNr">Datensatz-Nummer</param>
        /// <param name="datensatzBez">Datensatz-Bezeichnung</param>
        /// <param name="feldname">Welches Feld wurde geändert</param>
        /// <param name="ds">der veränderte Datensatz</param>
        /// <param name="tabelle">in welcher Tabelle befand sich der Datensatz</param>
        public static void SaveLogInfo(string oldValue, string newValue, string logreason, string datensatzNr, string datensatzBez, string feldname, IDatensatz ds, HistoryTables tabelle)
        {
            // Passes an empty copyFrom, so no " als Kopie von" suffix is appended.
            History.SaveLogInfo(oldValue, newValue, logreason, datensatzNr, datensatzBez, feldname, ds, tabelle, "");
        }


        /// <summary>
        /// erstellt einen Logeintrag mit den übergebenen Daten
        /// </summary>
        /// <param name="oldValue">Alter Wert</param>
        /// <param name="newValue">Neuer Wert</param>
        /// <param name="logreason">Grund der Änderung (+Änderung)</param>
        /// <param name="datensatzNr">Datensatz-Nummer</param>
        /// <param name="datensatzBez">Datensatz-Bezeichnung</param>
        /// <param name="feldname">Welches Feld wurde geändert</param>
        /// <param name="ds">der veränderte Datensatz</param>
        /// <param name="tabelle">in welcher Tabelle befand sich der Datensatz</param>
        /// <param name="copyFrom">Datensatznummer des Originals, wenn es sich um eine Kopie handelt</param>
        public static void SaveLogInfo(string oldValue, string newValue, string logreason, string datensatzNr, string datensatzBez, string feldname, IDatensatz ds, HistoryTables tabelle, string copyFrom)
        {

            // The reason text is plain concatenation with no separators between parts. Example:
            // Bez "Werkzeug", Nr "600", reason " wurde verändert", old "5", new "7" gives "Der
            // Datensatz Werkzeug 600  wurde verändertAlter Wert X:5Neuer Wert X:7".
            string änderungsgrund = "Der Datensatz " + datensatzBez + " " + datensatzNr + " " + logreason;

            // Comparison with "" only: a null oldValue, newValue or copyFrom is not equal to "",
            // so its part is appended with an empty value.
            if (oldValue != "")
                änderungsgrund += "Alter Wert " + feldname + ":" + oldValue;
            if (newValue != "")
                änderungsgrund += "Neuer Wert " + feldname + ":" + newValue;
            if (copyFrom != "")
                änderungsgrund += " als Kopie von " + copyFrom;

            // Unlike the shorter overloads, this one does not check ds or ds.ID, so a null ds
            // throws here. The user name is taken from User.Current at the moment of writing.
            DbConnection.Current.InsertValues("LoggingTabelle",
                new Parameter("TabellenID", tabelle),
                new Parameter("DatensatzID", ds.ID),
                new Parameter("aBemerkung", änderungsgrund),
                new Parameter("aUserName", User.Current.VollName)
            );
        }


        /// <summary>
        /// erstellt einen Logeintrag mit den übergebenen Daten
        /// </summary>
        /// <param name="änderungsgrund">der Grund für die Änderung</param>
        /// <param name="ds">der veränderte Datensatz</param>
        /// <param name="tabelle">in welcher Tabelle befand sich der Datensatz</param>
        public static void SaveLogInfo(string änderungsgrund, IDatensatz ds, HistoryTables tabelle)
        {
            // Records without a positive ID (for example, not yet stored) are skipped silently,
            // and nothing is logged for them.
            if (ds != null && ds.ID > 0)
            {
                DbConnection.Current.InsertValues("LoggingTabelle",
                    new Parameter("TabellenID", tabelle),
                    new Parameter("DatensatzID", ds.ID),
                    new Parameter("aBemerkung", änderungsgrund),
                    new Parameter("aUserName", User.Current.VollName)
                );
            }
        }


        /// <summary>
        ///  erstellt einen Logeintrag mit den übergebenen Daten
        /// </summary>
        /// <param name="änderungsgrund">der Grund für die Änderung</param>
        /// <param name="datensatzID">die ID des geänderten Datensatzes</param>
        /// <param name="tabelle">in welcher Tabelle befand sich der Datensatz</param>
        public static void SaveLogInfo(string änderungsgrund, int datensatzID, HistoryTables tabelle)
        {
            // Non-positive IDs are ignored without any feedback to the caller.
            if (datensatzID > 0)
            {
                DbConnection.Current.InsertValues("LoggingTabelle",
                    new Parameter("TabellenID", tabelle),
                    new Parameter("DatensatzID", datensatzID),
                    new Parameter("aBemerkung", änderungsgrund),
                    new Parameter("aUserName", User.Current.VollName)
                );
            }
        }


        /// <summary>
        /// Holt alle Einträge zu einem Datensatz
        /// </summary>
        /// <param name="tb">Tabelle, in der sich der Datensatz befindet</param>
        /// <param name="id">Datensatz-ID</param>
        /// <param name="volleNummer">Datensatznummer (nur bei Fertigungsaufträgen benötigt)</param>
        /// <returns>eine Liste von Historieneinträgen</returns>
        public static List<HistoryObjekt> GetHistoryObjekteByID(HistoryTables tb, int id, string volleNummer)
        {
            List<HistoryObjekt> HistoryObjectList = new List<HistoryObjekt>();
            // The id and the table number are ints, so concatenating them into the SQL cannot
            // inject text. Only volleNummer below is user text.
            string query = "SELECT dateDatum, aBemerkung, aUserName FROM LoggingTabelle WHERE DatensatzID =" + id.ToString() + " AND TabellenID=" + ((int)tb).ToString();

            /* Workaround für FA's:
             * falls mehrere Fertigungsaufträge mit dem selben Namen vorhanden sind, werden in der Historie nur bestimmte Aufträge angezeigt.
             * Ansonsten würden die Einträge doppelt vorkommen.
             * Bsp : a) 600-1, 600-2, 600-3 (Werkzeugnummer 600)
             *       b) Technologiepos. (600, 1); (600, 2)
             *       b) wurden dem Auftag 600-1 die Technologien 600-1 und 600-2 zugeordnet, werden im Historien-Fenster nur die
             *          von dem Auftrag 600-1 gemachten Änderungen i.d. Technologien angezeigt.
             */
            //Falls der Datensatz in der FA-Tabelle befindet und der FA auch unterpositionen hat, wird nach änderungsgrunden gesucht, die beginnen mit der Workauftragsnummer
            // z.B. "1.   Fertigungsauftrag 600.1" oder "Kopiere Fertigungsauftrag 600.1 aus Arbeitsbereich AUFTRAG nach Arbeitsbereich AUFTRAG ..." usw.
            if (tb == HistoryTables.Fertigungsauftrag && volleNummer != null && volleNummer != "")
            {
                // Matches remarks that end with or start with the full number, never ones that
                // merely contain it in the middle. The value is escaped with
                // DbTools.EscapeFullText before being embedded.
                query += " AND (aBemerkung LIKE '%" +
                    DbTools.EscapeFullText(volleNummer) +
                    "' OR aBemerkung LIKE '" +
                    DbTools.EscapeFullText(volleNummer) +
                    "%')";
            }

            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(query))
            {
                while (dr.Read())
                {
                    // The table is fixed to Technologie and the record to null, whatever tb was
                    // queried. The objects are for display only and are not meant to be saved
                    // again.
                    HistoryObjekt ho = new HistoryObjekt(null, HistoryTables.Technologie);
                    ho.DatumÄnderung = dr.GetDateTime("dateDatum");
                    ho.Bezeichnung = dr.GetString("aBemerkung");

                    // Stored remarks may contain the literal markup \rightarrow, which is replaced
                    // by an arrow sign for display.
                    if (TextContainsPfeile(ho.Bezeichnung))
                    {
                        ho.Bezeichnung = ChangeZeichen(ho.Bezeichnung);
                    }

                    ho.UserName = dr.GetString("aUserName");
                    HistoryObjectList.Add(ho);
                }
            }

            return HistoryObjectList;
        }


        /// <summary>
        /// Gibt den SQL-Query zum Holen aller Einträge zu einem Datensatz zurück
        /// </summary>
        /// <param name="tb">Tabelle, in der sich der Datensatz befindet</param>
        /// <param name="id">Datensatz-ID</param>
        /// <param name="volleNummer">Datensatznummer (nur bei Fertigungsaufträgen benötigt)</param>
        /// <returns>SQL-Query als string</returns>
        public static string GetQueryByID(HistoryTables tb, int id, string volleNummer)
        {
            // Same filter as GetHistoryObjekteByID, but it also selects LogID and returns the SQL
            // instead of running it. Both must be kept in step.
            string query = "SELECT dateDatum, aBemerkung,aUserName,LogID FROM LoggingTabelle WHERE DatensatzID =" + id.ToString() + " AND TabellenID=" + ((int)tb).ToString();

            /* Workaround für FA's:
             * falls mehrere Fertigungsaufträge mit dem selben Namen vorhanden sind, werden in der Historie nur bestimmte Aufträge angezeigt.
             * Ansonsten würden die Einträge doppelt vorkommen.
             * Bsp : a) 600-1, 600-2, 600-3 (Werkzeugnummer 600)
             *       b) Technologiepos. (600, 1); (600, 2)
             *       b) wurden dem Auftag 600-1 die Technologien 600-1 und 600-2 zugeordnet, werden im Historien-Fenster nur die
             *          von dem Auftrag 600-1 gemachten Änderungen i.d. Technologien angezeigt.
             */
            //Falls der Datensatz in der FA-Tabelle befindet und der FA auch unterpositionen hat, wird nach änderungsgrunden gesucht, die beginnen mit der Workauftragsnummer
            // z.B. "1.   Fertigungsauftrag 600.1" oder "Kopiere Fertigungsauftrag 600.1 aus Arbeitsbereich AUFTRAG nach Arbeitsbereich AUFTRAG ..." usw.
            if (tb == HistoryTables.Fertigungsauftrag && volleNummer != null && volleNummer != "")
            {
                query += " AND (aBemerkung LIKE '%" +
                    DbTools.EscapeFullText(volleNummer) +
                    "' OR aBemerkung LIKE '" +
                    DbTools.EscapeFullText(volleNummer) +
                    "%')";
            }
            return query;
        }

        /// <summary>
        /// Lädt alle Historieneinträge nach übergebenen Parametern
        /// </summary>
        /// <param name="tb">Tabelle</param>
        /// <param name="dtVon">Von wann Historieneinträge anzeigen</param>
        /// <param name="dtBis">bis wann</param>
        /// <param name="user">nach welchem User filtern ("" für alle User)</param>
        /// <param name="Änderung">nach welchem Aenderunggrund soll gefiltert werden</param>
        /// <param name="start">startdatensatz für paginierung</param>
        public static List<HistoryObjekt> GetHistoryObjekteByOptionen(HistoryTables tb, DateTime dtVon, DateTime dtBis, string user, string Änderung, string start)
        {
            // One row more than the limit (501) is requested, so that the code can tell whether
            // further rows exist without a separate count query.
            int progrLimit = 500; // Enduser-Datensatzlimit, zusätzl. max. 1 m. mehr Datensätze werden geladen, werden aber nicht auf dem Bildschrim verlassen
            int datensätze = 0; // Anzahl der momentan im Bildschirm verfueg. Datensätze
            List<HistoryObjekt> HistoryObjectList = new List<HistoryObjekt>();
            List<Parameter> parameters = new List<Parameter>();
            int topRows;
            string query = "select dateDatum,aBemerkung,aUserName from LoggingTabelle where TabellenID=" + ((int)tb).ToString() + " ";

            // DateTime.MinValue means "no bound". Either end can be left open on its own.
            if (dtVon != DateTime.MinValue) query += "AND dateDatum >= '" + DbConnection.DateTimeToDBString(dtVon) + "' ";
            if (dtBis != DateTime.MinValue) query += "AND dateDatum <= '" + DbConnection.DateTimeToDBString(dtBis) + "' ";
            if (user != null && user != "")
            {
                // The user is bound as a positional parameter, so the order of "?" markers must
                // match the parameter list.
                query += "AND aUserName = ?";
                parameters.Add(new Parameter("aUserName", user));
            }

            topRows = 0;
            // Non-numeric input aborts with a message box and an empty list, and no query is run.
            if (!int.TryParse(start, out topRows))
            {
                VerweisManager.SendMessage_OBSOLETE(
                                    Sprachtools.Translate("Bitte geben Sie einen gültigen Wert in das Feld \"Start\" ein!"),
                                    Sprachtools.Translate("Falsche Eingabe"),
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                return HistoryObjectList;
            }

            // The user enters a 1-based start position, while LIMIT needs a 0-based offset.
            // Example: start "1" gives offset 0, and both "0" and "1" begin at the first row.
            if (topRows > 0) topRows--; // mit index 1 datensatz wird datensatzposition 1 angezeigt
            else if (topRows < 0)
            {
                VerweisManager.SendMessage_OBSOLETE(
                                    Sprachtools.Translate("Bitte geben Sie einen positiven Wert in das Feld \"Start\" ein!"),
                                    Sprachtools.Translate("Falsche Eingabe"),
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                return HistoryObjectList;
            }
            // MySQL-style "LIMIT offset,count". Example: start 501 gives "LIMIT 500,501".
            query += " LIMIT " + topRows.ToString() + "," + (progrLimit + 1).ToString();

            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(query, parameters.ToArray()))
            {
                // The datensätze check stops at 500 rows even though up to 501 were fetched.
                // topRows then points past the last row read, for the follow-up hint.
                while (dr.Read() && datensätze < progrLimit)
                {
                    datensätze++;
                    topRows++;
                    HistoryObjekt ho = new HistoryObjekt(null, HistoryTables.Technologie);
                    ho.DatumÄnderung = dr.GetDateTime("dateDatum");
                    ho.Bezeichnung = dr.GetString("aBemerkung");

                    if (TextContainsPfeile(ho.Bezeichnung))
                    {
                        ho.Bezeichnung = ChangeZeichen(ho.Bezeichnung);
                    }

                    ho.UserName = dr.GetString("aUserName");
                    // da aBemerkung die letzte Änderung enthält fast immer ein REGEXP benutzt werden

                    if (Änderung != null)
                    {
                        if (Änderung != "")
                        {
                            // The text filter is applied here in memory as a regular expression,
                            // not in SQL. Rows that fail it still count towards the 500 limit, so
                            // a page can show fewer rows.
                            bool treffer;
                            try
                            {
                                treffer = System.Text.RegularExpressions.Regex.IsMatch(ho.Bezeichnung, Änderung);
                            }
                            catch (ArgumentException)
                            {
                                // Kein gültiger regulärer Ausdruck: als einfacher Text suchen
                                treffer = ho.Bezeichnung.Contains(Änderung);
                            }
                            if (treffer)
                            {
                                HistoryObjectList.Add(ho);
                            }
                        }
                        else
                        {
                            // An empty filter keeps every row. A null filter keeps none, because
                            // the outer check skips the Add.
                            HistoryObjectList.Add(ho);
                        }
                    }
                }
                // dr.Rows above 500 means the extra probe row came back. The hint names the next
                // 1-based start position, for example 501 after the first page.
                if (dr.Rows > progrLimit)
                {
                    VerweisManager.SendMessage_OBSOLETE(
                                    Sprachtools.Translate("Zusätzlich zu den folgenden {0} Datensätzen sind ab Position {1} weitere Datensätze verfügbar!", progrLimit.ToString(), (topRows + 1).ToString()),
                                    Sprachtools.Translate("Anzeigelimit erreicht"),
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            return HistoryObjectList;
        }

        /// <summary>
        /// gibt die SQL-Abfrage aller Historieneinträge nach übergebenen Parametern zurück
        /// </summary>
        /// <param name="tb">Tabelle</param>
        /// <param name="dtVon">Von wann anzeigen</param>
        /// <param name="dtBis">bis wann</param>
        /// <param name="user">nach welchem User filtern ("" für alle User)</param>
        /// <param name="Änderung">nach welchem Aenderunggrund soll gefiltert werden</param>
        /// <param name="start">startdatensatz für paginierung</param>
        /// <returns>SQL-Query als string</returns>
        public static string GetQueryByOptionen(HistoryTables tb, DateTime dtVon, DateTime dtBis, string user, string Änderung, string start)
        {
            string query = "select dateDatum,aBemerkung,aUserName,LogID from LoggingTabelle where TabellenID=" + ((int)tb).ToString() + " ";

            if (dtVon != DateTime.MinValue) query += "AND dateDatum >= '" + DbConnection.DateTimeToDBString(dtVon) + "' ";
            if (dtBis != DateTime.MinValue) query += "AND dateDatum <= '" + DbConnection.DateTimeToDBString(dtBis) + "' ";
            // Here the user is embedded as a double-quoted literal instead of a parameter, so
            // EscapeStringLiteral must escape quotes and backslashes.
            if (user != null && user != "") query += "AND aUserName = \"" + EscapeStringLiteral(user) + "\"";
            // Unlike the loading method, this builds a SQL LIKE substring match rather than a
            // regular expression. Whitespace-only input is treated as no filter.
            if (!string.IsNullOrWhiteSpace(Änderung)) query += "AND aBemerkung LIKE '%" + DbTools.EscapeFullText(Änderung) + "%'";
            return query;
        }

        /// <summary>
        /// Maskiert Backslashes und Anführungszeichen für die Verwendung in einem SQL-Stringliteral.
        /// </summary>
        private static string EscapeStringLiteral(string value)
        {
            // Backslashes must be doubled first, otherwise the backslashes added for the quotes
            // would be doubled again.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");
        }

        /// <summary>
        /// Prüft um in der Historie Pfeile(\rightarrow) enthalten sind.
        /// </summary>
        /// <param name="text">Text der durchsucht und geprüft werden soll.</param>
        /// <returns>Gibt <code>true</code> wenn \rightarrow im text enthalten ist , sonst <code>false</code></returns>
        public static bool TextContainsPfeile(string text)
        {
            // A null text throws here. Strings of length 0 or 1 cannot hold the marker and return
            // false early.
            if (text.Length > 1)
            {
                if (text.IndexOf(@"\rightarrow") != -1)
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;

        }
        /// <summary>
        /// Ersetzt das Zeichen im Text wobei die zu ersetztenden Zeichen bzw. diese Zeichenkette auch mehrere mal vorhanden sein kann.
        /// </summary>
        /// <param name="text">Text in dem die Zeichen ersetzt werden sollen.</param>
        /// <returns>gibt den ersetzen Text als String zurück.</returns>
        public static string ChangeZeichen(string text)
        {
            return text.Replace(@"\rightarrow", @"➞");
        }


        public static void CleanHistory(DateTime upto)
        {
            // Strictly earlier than upto. Entries stamped exactly at upto remain. This deletes
            // across all tables.
            DbConnection.Current.nonquery("delete from LoggingTabelle where dateDatum<?", new Parameter("dateDatum", upto));
        }
        public static void CleanHistory(DateTime upto, int tabellenID)
        {
            DbConnection.Current.nonquery("delete from LoggingTabelle where tabellenid=" + tabellenID.ToString() + " AND dateDatum<?", new Parameter("dateDatum", upto));
        }
        /// <summary>
        /// löscht alle Historyeinträge zu einem Datensatz
        /// </summary>
        /// <param name="datensatzID">DatensatzID</param>
        /// <param name="tabelle">Tabelle in der Datensatz liegt (Achtung: "HistoryTable" muss übergeben werden)</param>
        public static void Delete(int datensatzID, HistoryTables tabelle)
        {
            try
            {
                // Any database error is swallowed, so callers cannot tell whether the delete
                // succeeded.
                DbConnection.Current.nonquery("delete from LoggingTabelle where DatensatzID = " + datensatzID.ToString() + " AND TabellenID = " + tabelle.ID.ToString());
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }
    }
}
