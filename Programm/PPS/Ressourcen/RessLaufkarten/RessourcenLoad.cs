/*
 * Builds print previews of resource run cards for labour and for machines. Each public method
 * fills a one-table DataSet from a query that can be narrowed to a range of resource numbers, then
 * hands the set to Drucken, which wraps it in a PreviewForm. The user and database connection are
 * taken once from User.Current in the constructor, and the DataSet field is replaced on every
 * call. If a query returns no rows or reading fails, a warning is shown and null is returned.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using Daten;
using FormularModul;
using static FormularModul.Formularmasken;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace PPS.Ressourcen.RessLaufkarten {
    public class RessourcenLoad {
        private DataSet ds;
        private readonly User user;
        /// <summary>
        /// Both this and user stay unset when no user is current at construction time.
        /// </summary>
        private readonly DbConnection dbconn;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public RessourcenLoad() {
            if (User.Current != null) {
                user = User.Current;
                dbconn = user.Datenbankverbindung;
            }
        }

        /// <summary>
        /// Ressourcentyp Arbeitskraft
        /// </summary>
        public PreviewForm InitRessTypArbeitskraft(string von_akNr, string bis_akNr) {
            ds = new DataSet("RessLaufkarten");
            var dt = new DataTable("dtRessÜbersicht");
            dt.Columns.Add("RessID", typeof( int));
            dt.Columns.Add("RessArt", typeof(string));
            dt.Columns.Add("RessNummer", typeof(string));
            dt.Columns.Add("RessBarcode", typeof(string));
            dt.Columns.Add("RessGrafikpfad", typeof(string));
            dt.Columns.Add("RessBezeichnung", typeof(string));
            
            ds.Tables.Add(dt);

            string sql = $"SELECT DISTINCT a.ArbeitskraftID,h.aNummer,h.aBezeichnung FROM arbeitskraft a LEFT JOIN ressourcenheader h ON h.RessourcenHeaderID=a.RessourcenHeaderID WHERE h.TypID={(int)FapTyp.Arbeitskraft}";

            // Numbers are split into a leading character and a numeric rest, so both bounds need
            // at least two characters. For example, "A5" to "A20" gives BETWEEN 5 AND 20 plus LIKE
            // 'A%', while "A5" to "B20" keeps only the numeric range, so any prefix with a rest
            // between 5 and 20 matches.
            if (von_akNr!=null && bis_akNr != null && von_akNr.Length>1 && bis_akNr.Length>1) {
                string von_aster = von_akNr.Substring(0, 1);
                sql += " AND CAST(SUBSTRING(h.aNummer,2) AS UNSIGNED) BETWEEN " + DbTools.ValueToDBValue(von_akNr.Substring(1)) + " AND " + DbTools.ValueToDBValue(bis_akNr.Substring(1));

                // The prefix filter is added only when both bounds start with the same character.
                if(bis_akNr.Substring(0, 1) == von_aster) {
                    sql += " AND h.aNummer LIKE " + DbTools.ValueToDBValue(von_aster + "%");
                }
            }

            /******ORDER BY*******/
            sql += " ORDER BY SUBSTRING(h.aNummer,1,1),CAST(SUBSTRING(h.aNummer,2) AS UNSIGNED)";

            using(var rdrAK = dbconn.getResultReaderEx(sql)) {
                try {
                    // Throwing inside the try sends an empty result to the catch below, where the
                    // input hint is shown after the no-labour message.
                    if(rdrAK.Rows == 0) { throw new ApplicationException($"{Sprachtools.Translate($"\r\n\nBitte überprüfen Sie Ihre Eingaben.")}"); }
                    while(rdrAK.Read()) {
                        DataRow dr = dt.NewRow();
                        dr["RessID"] = rdrAK.GetInt32("ArbeitskraftID");
                        dr["RessNummer"] = rdrAK.GetString("aNummer");
                        // The barcode is a type prefix plus the ID, so ID 42 becomes "07:42".
                        // Machines use "10:" instead.
                        dr["RessBarcode"] = "07:" + rdrAK.GetInt32("ArbeitskraftID");
                        // The description is resolved through ZJson with the current user's
                        // IsoCode.
                        dr["RessBezeichnung"] = new ZJson(User.Current.IsoCode, rdrAK.GetString("aBezeichnung")).GetString();
                        dr["RessArt"] = "Arbeitskraft";
                        dr["RessGrafikpfad"] = "";

                        dt.Rows.Add(dr);
                    } 
                    
                    // The return happens inside the using block, so the reader is disposed after
                    // Drucken has built the form.
                    return Drucken(ds);
                } catch(Exception ex) { VerweisManager.SendMessage_OBSOLETE($"{Sprachtools.Translate($"Es ist keine Arbeitskraft vorhanden.")}\r\n\r\n{ex.Message}", Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Warning); }
            }
            return null;
        }

        /// <summary>
        /// Ressourcentyp Maschine
        /// </summary>
        public PreviewForm InitRessTypMaschinen(string von_akNr, string bis_akNr) {
            ds = new DataSet("RessLaufkarten");
            var dt = new DataTable("dtRessÜbersicht");
            dt.Columns.Add("RessID", typeof(int));
            dt.Columns.Add("RessArt", typeof(string));
            dt.Columns.Add("RessNummer", typeof(string));
            dt.Columns.Add("RessBarcode", typeof(string));
            dt.Columns.Add("RessGrafikpfad", typeof(string));
            dt.Columns.Add("RessBezeichnung", typeof(string));

            ds.Tables.Add(dt);

            string sql = $"SELECT DISTINCT m.MaschinenID,h.aNummer,h.aBezeichnung FROM maschine m JOIN ressourcenHeader h ON h.RessourcenHeaderID=m.RessourcenHeaderID WHERE h.TypID={(int)FapTyp.Maschine}";
            
            // Unlike the labour filter, both bounds are compared as whole strings and inclusively,
            // so "M10" sorts before "M9". The filter applies whenever both bounds are non-null,
            // including empty strings.
            if(von_akNr != null && bis_akNr != null) {
                sql += $" AND h.aNummer>={DbTools.ValueToDBValue(von_akNr)} AND h.aNummer<={DbTools.ValueToDBValue(bis_akNr)}";
            }
            
            /******ORDER BY*******/
            sql += " ORDER BY 2";
            
            using(var rdrAK = dbconn.getResultReaderEx(sql)) {
                try {	
                    if(rdrAK.Rows == 0) { throw new ApplicationException($"{Sprachtools.Translate($"\r\n\nBitte überprüfen Sie Ihre Eingaben.")}"); }
                    while(rdrAK.Read()) {
                        var dr = dt.NewRow();
                        dr["RessID"] = rdrAK.GetInt32("MaschinenID");
                        dr["RessBarcode"] = "10:" + rdrAK.GetInt32("MaschinenID");
                        dr["RessBezeichnung"] = new ZJson(User.Current.IsoCode, rdrAK.GetString("aBezeichnung")).GetString();
                        dr["RessNummer"] = rdrAK.GetString("aNummer");
                        dr["RessArt"] = "Maschine";
                        dr["RessGrafikpfad"] = "";

                        dt.Rows.Add(dr);
                    }
                    return Drucken(ds);
                } catch(Exception ex) { VerweisManager.SendMessage_OBSOLETE($"{Sprachtools.Translate($"Es ist keine Maschine vorhanden.")}\r\n\r\n{ex.Message}", Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Warning); }
            }
            return null;
        }

        private PreviewForm Drucken(DataSet aktds) {
            // Null comes back only for a null set. Both callers always pass a freshly built one.
            return aktds != null ? new PreviewForm(User.Current, ModulNummer.PPSModul, Maske.PPSDruckvorschauMaske, SubMaske.Mask, 0, true, null, -1, aktds, 0) : null;
        }
    }
}
