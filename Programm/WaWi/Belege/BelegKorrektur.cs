/*
 * Closes unfinished goods-receipt documents whose positions are all fully invoiced.
 * CreateTempTable_Belege must run first on the same connection, because it fills the temporary
 * table tmp_belege with one row per document and per distinct invoiced flag of its positions.
 * Auswertung reads that table, asks for confirmation and marks the qualifying documents as
 * finished and received. DropTempTable_Belege removes the table afterwards.
 */
using DatabaseLibrary;
using System;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege
{
    /// <summary>
    /// Hilfsklasse zum Abschließen offener Eingangsbelege ohne Restmenge.
    /// </summary>
    public static class BelegKorrektur
    {
        /// <summary>
        /// Schließt alle Eingangsbelege der temporären Tabelle ab, deren Positionen vollständig in Rechnung gestellt sind.
        /// </summary>
        public static void Auswertung()
        {
            DbConnection db = DbConnection.Current;
            // tmp_belege holds at most one row per document and flag value. A single group row
            // with flag 1 therefore means no position has a remaining quantity, and a document
            // with rows for both 0 and 1 is skipped.
            ZephirDataTable zdt = new ZephirDataTable(db, "SELECT BelegID,OhneRestmenge\n FROM tmp_belege\n GROUP BY BelegID\n HAVING OhneRestmenge=1 AND COUNT(*)=1");
            if (zdt.RowCount == 0)
            {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Es wurden keine offenen Belege gefunden,\r\nes ist somit keine Korrektur notwendig."), Sprachtools.S_Hinweis);
                return;
            }
            else if (zdt.RowCount == 1)
            {
                if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurde 1 Beleg gefunden.\r\nMöchten sie diesen korrigieren?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }
            else
            {
                if (Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurden {0} Belege gefunden.\r\nMöchten sie diese korrigieren?", zdt.RowCount), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }
            // The placeholder receives the ID list with its leading comma replaced by an opening
            // parenthesis, e.g. ',7,12' becomes '(7,12', and the pattern closes it to 'IN(7,12)'.
            // The VersionHash mask repeats the filter used when the table was filled.
            string SQLUpdate = @"UPDATE einkaufbeleg SET bVorgangabgeschlossen=1,bWareErhalten=1 WHERE BelegID IN{0}) AND (VersionHash & 0x7F00000000FFFFFF)=0";
            System.Text.StringBuilder temp = new System.Text.StringBuilder();
            // All batch updates run in one transaction that is committed after the loop.
            db.BeginTransaction_OBSOLETE();
            int count = 0;
            zdt.First();
            while (!zdt.EOF)
            {
                temp.Append(',').Append(zdt.GetInt32(0));
                zdt.Next();
                // IDs are flushed in batches of 25, or once the last row has been read. With 60
                // IDs, three updates of 25, 25 and 10 IDs are issued.
                if (!zdt.EOF)
                    if (++count != 25)
                        continue;
                temp[0] = '(';
                db.nonquery(string.Format(SQLUpdate, temp.ToString()));
                // Clearing the builder lets the next batch start with a comma again.
                temp.Length = 0;
                count       = 0;
            }
            db.Commit_OBSOLETE();
            Daten.VerweisManager.SendMessage(Sprachtools.Translate("Die Belegkorrektur wurde abgeschlossen."), Sprachtools.S_Hinweis);
        }

        /// <summary>
        /// Erstellt die temporäre Tabelle mit Eingangsbelegen und ob sie alle Artikel zugewiesen haben.
        /// </summary>
        /// <param name="BelegAbgeschlossen">Gibt ob die temporäre nur die Eingangsbelege mit abgeschlossenem Status enthalten soll,
        /// oder ob der Wert beim Aufruf abgefragt werden soll (<see langword="null"/>).</param>
        /// <returns>Die Anzahl der selektierten Belege. -1, wenn der Benutzer den Vorgang abgebrochen hat.</returns>
        public static int CreateTempTable_Belege(bool? BelegAbgeschlossen)
        {
            bool Abgeschlossen;
            if (!BelegAbgeschlossen.HasValue)
            {
                // With no preset value the user chooses, and Cancel returns -1 without touching
                // the temporary table.
                DialogResult dr = Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Möchten sie nur abgeschlossene Belege auswerten?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNoCancel);
                if (dr == DialogResult.Cancel)
                    return -1;
                Abgeschlossen = dr == DialogResult.Yes;
            }
            else
                Abgeschlossen = BelegAbgeschlossen.Value;
            DbConnection db = DbConnection.Current;
            // Dropping the table first lets repeated calls in the same session rebuild it from
            // scratch.
            db.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_belege");
            db.nonquery("CREATE TEMPORARY TABLE tmp_belege (BelegID INT NOT NULL, OhneRestmenge TINYINT NOT NULL, KEY (BelegID))");
            // OhneRestmenge is 1 for a position whose quantity equals its invoiced quantity.
            // Grouping by document and flag collapses the positions, so each document gets one or
            // two rows. Booked-only filtering applies when Abgeschlossen is set.
            db.nonquery(string.Format(@"INSERT INTO tmp_belege
 SELECT ebid.BelegID,(eap.fpMenge=eap.fpInRechnung) AS OhneRestmenge
 FROM einkaufartikelpositionen eap
 JOIN (
  SELECT BelegID
   FROM einkaufbeleg
   WHERE BelegTyp={0}{1} AND bVorgangabgeschlossen=0
    AND (VersionHash & 0x7F00000000FFFFFF)=0
 ) ebid ON eap.BelegID=ebid.BelegID
 GROUP BY eap.BelegID,OhneRestmenge", (int)WindowsControlLibrary.Belege.BelegTyp.Wareneingang, Abgeschlossen ? " AND bGebucht=1" : ""));
            // The count is of table rows, so a document with both flag values counts twice.
            return Convert.ToInt32(db.getScalar("SELECT COUNT(*) FROM tmp_belege"));
        }

        /// <summary>
        /// Droppt die temporäre Tabelle der Eingangsbelege.
        /// </summary>
        public static void DropTempTable_Belege()
        {
            DbConnection.Current.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_belege");
        }
    }
}
