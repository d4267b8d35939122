/*
 * Runs a form search against the formulare table and lists the hits in a list view, passing
 * selection and activation on to the host through the panel's own events. Init supplies the
 * database connection and unlocks searching; before it, every search trigger is ignored. Typing
 * restarts a delay timer, while Enter, the search-field combo, the group picker and the module
 * combo search at once. Every path ends in the private SucheBeginnen, which splits the text into
 * words and builds one SQL WHERE clause from them, the chosen group and the ID range from
 * SetFormularFilter. It then fills the list and the result label, applying the module combo while
 * reading rows rather than in SQL.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.KategorienControls ;
using WindowsControlLibrary.Base;
using DatabaseLibrary.JSON;
using VersionHelper = Tools.VersionHelper;

namespace FormularModul {
    /// <summary>
    /// Stellt das Search-Panel für Formulare dar.
    /// </summary>
    public partial class FormularSuchPanel : WindowsControlLibrary.Base.SuchPanel {
        #region Attribute

        private static string csAlleFelder = Sprachtools.Translate("Alle Felder");
        private static string csModul = Sprachtools.Translate("Modul");
        private static string csName = Sprachtools.Translate("Name");
        private IsoCode iso;
        private bool bInitDone = false;
        /// <summary>
        /// Incremented once per search that gets past the empty-text check; it is only appended to
        /// the hidden query display.
        /// </summary>
        private int counter;
        /// <summary>
        /// Zero means no ID range filter; otherwise the search restricts FormularID to
        /// minID..maxID.
        /// </summary>
        private int formularFilter;
        /// <summary>
        /// Filled by SetFormularFilter through Tools; both bounds are inclusive in the WHERE
        /// clause.
        /// </summary>
        private int minID;
        private int maxID;
        private string vn1;
        private string vn2;
        #endregion

        /// <summary>
        /// SelectedIndexChanged-Event des Listviews
        /// </summary>
        public new event EventHandler LVSelectedIndexChanged;
        /// <summary>
        /// Itemactivate-Event des Listviews
        /// </summary>
        public new event EventHandler LVItemActivate;
        #region Properties

        /// <summary>
        /// Gibt das Listview zurück.
        /// </summary>
        public override BaseListView AktivesListView {
            get { return lvPrimary; }
        }

        /// <summary>
        /// Serves as the SQL LIMIT and as the threshold above which the result label reports a
        /// shortened list and a separate COUNT query runs.
        /// </summary>
        private int displayMax;
        /// <summary>
        /// !! Funktionslos in dieser Klasse !!
        /// </summary>
        public new int DisplayMax {
            get { return displayMax; }
            set { }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Räumt die von diesem Control verwalteten Ressourcen auf.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Resets two session variables on the shared connection when it is open; any exception
            // is swallowed so the component disposal below still runs.
            try {
                DbConnection con = DbConnection.Current;
                if (con != null && con.State == ConnectionState.Open) {
                    con.nonquery("SET " + vn1 + ":=NULL");
                    con.nonquery("SET " + vn2 + ":=NULL");
                }
            } catch {
            }
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void DisplayResultStatus(int Count) {
            // Three messages: more hits than displayMax names both the total and the shown amount,
            // zero has its own text, and anything else gives just the count.
            if (Count > displayMax) {
                tbSearchResult.Text = Sprachtools.Translate("Es wurden {0} Formulare gefunden, die Ersten {1} werden angezeigt.", Count, displayMax);
            } else if (Count == 0) {
                tbSearchResult.Text = Sprachtools.Translate("Es wurden keine Formulare gefunden.");
            } else {
                tbSearchResult.Text = Sprachtools.Translate("Es wurden {0} Formulare gefunden.", Count);
            }
        }
        /// <summary>
        /// Übernimmt die Datenbankverbindung des Benutzers und startet die Suche.
        /// </summary>
        /// <param name="User">Benutzer, dessen Datenbankverbindung verwendet wird</param>
        public void Init(User User) {
            // Until this runs bInitDone stays false, so every search trigger before Init is
            // ignored.
            dbConn = User.Datenbankverbindung;
            ucFormulargruppe.KategorienTyp = KategorieTyp.Formulare;
            bInitDone = true;
            SucheBeginnen();
        }
        /// <summary>
        /// Legt den Filter für die Formularsuche fest.
        /// </summary>
        /// <param name="FormularFilter">der zu setzende Filter</param>
        /// <param name="VariantenLaden"></param>
        public void SetFormularFilter(int FormularFilter, bool VariantenLaden) {
            // Only stores the filter and its range; no search is started, so the change takes
            // effect on the next SucheBeginnen.
            formularFilter = FormularFilter;
            if (VariantenLaden)
                Tools.GetMinMaxVariante(formularFilter, out minID, out maxID, false);
            else
                Tools.GetMinMaxSubmaske(formularFilter, out minID, out maxID);
        }

        /// <summary>
        /// Splits the text at spaces outside double quotes and turns each piece into a LIKE
        /// fragment: quotes and edge spaces are trimmed, backslash, apostrophe and inner quote get
        /// a backslash, * becomes % and ? becomes _. Example: abc "x y" d*e? yields abc, x y and
        /// d%e_; empty pieces from repeated spaces are dropped.
        /// </summary>
        private string[] Splitter(string S) {
            int counter2 = 0;
            int start = 0;
            int i = 0;
            char[] delims = { ' ', '\"' };  // Define delimiter characters.
            bool blockquote = false;
            string addString;

            // Create an ArrayList object to store the words.
            ArrayList wordCollection = new ArrayList();

            // Retrieve the words in S.
            foreach (char ch in S) {
                // Each quote toggles quoted mode, so spaces between a pair of quotes stay inside
                // one word.
                if (ch == '\"') {
                    blockquote = !blockquote;
                } else if ((ch == ' ') & (!blockquote)) {
                    addString = S.Substring(start,
                                            i - start).
                        Trim(delims)
                        .Replace(@"\", @"\\")   // Wandelt ein '\' in eine '\\'
                        .Replace("'", "\\'")    // Wandelt ein ' in ein \'
                        .Replace("\"", "\\\""); // Wandelt ein " in ein \"
                    addString = addString.Replace('*', '%');
                    addString = addString.Replace('?', '_');
                    if (addString.Length > 0)
                        wordCollection.Add(addString);
                    start = i + 1;
                }
                i++;
            }

            // The text after the last separating space has no trailing space to reach the loop
            // branch, so it is added here.
            if (start != i) {
                // Get last word.
                addString = S.Substring(start,
                                        i - start).
                    Trim(delims)
                    .Replace(@"\", @"\\")
                    .Replace("'", "\\'")
                    .Replace("\"", "\\\"");
                addString = addString.Replace('*', '%');
                addString = addString.Replace('?', '_');
                if (addString.Length > 0)
                    wordCollection.Add(addString);
            }
            counter2 = 0;
            // Copy words from the list to a string array.
            string[] words = new string[wordCollection.Count];
            foreach (string s in wordCollection) {
                words[counter2] = s;
                counter2++;
            }
            return words;
        }

        /// <summary>
        /// Startet die Suche anhand der Textbox-Eingaben.
        /// </summary>
        public override void SucheBeginnen() {
            // Stopping the delay timer keeps a pending keystroke search from running again after
            // this explicit one.
            if (suchVerzögerungsTimer.Enabled == true)
                suchVerzögerungsTimer.Stop();
            if (bInitDone)
                SucheBeginnen(tbSuchText.Text, cbSuchFelder.SelectedIndex);
        }

        private void SucheBeginnen(string Search, int SearchLocationIdx) {
            char[] pat = { 'ä', 'ö', 'ü', 'ß' };

            if (dbConn is null)
                return;

            // An empty or blank text clears the list and the label without querying.
            Search = Search.Trim();
            if (Search == "") {
                lvPrimary.Items.Clear();
                tbSearchResult.Text = "";
                return;
            }

            this.Cursor = Cursors.WaitCursor;

            // The first selected form's ID is remembered and its selection removed before
            // clearing; the handler is called directly so listeners learn the selection is gone,
            // and a refilled item with the same ID is reselected below.
            int ID = 0;
            if (lvPrimary.SelectedItems.Count > 0) {
                ID = (int)lvPrimary.SelectedItems[0].Tag;
                lvPrimary.SelectedItems[0].Selected = false;
                lvPrimary_SelectedIndexChanged(null, null);
            }
            lvPrimary.Items.Clear();

            counter++;

            tbSearchResult.Text = "";

            // Split up the string
            string[] Searches = Splitter(Search);
            // Text made only of quotes or spaces yields no words; the panel then reports zero hits
            // and tells listeners nothing is selected.
            if (Searches.Length == 0) {
                DisplayResultStatus(0);
                OnLVSelectedIndexChanged(null);
                this.Cursor = Cursors.Default;
                return;
            }

            string searchString=null;
            string sql = " FROM formulare f";
            string where = @" WHERE (";

            // Each word becomes its own parenthesised group joined with AND, so a form must match
            // every word; for two words the clause reads WHERE (cond1)AND(cond2).
            for (int s=0;s<Searches.Length; s++) {
                searchString = Searches[s];
                if (s > 0)
                    where += ")AND(";

                // Check for more consecutive '%'
                while (searchString.IndexOf("%%") > -1) {
                    searchString=searchString.Replace("%%", "%");
                }
                if (searchString.EndsWith("%"))
                    searchString = searchString.Remove(searchString.Length - 1, 1);

                // Index 1 searches the name only, index 2 treats the word as a minimum form ID,
                // and any other index searches the name plus a transliterated variant.
                switch (SearchLocationIdx) {       // Je nachdem, was als Suchort angegeben wurde ...
                    case 1:
                        searchString = searchString.StartsWith("%") ? searchString : "%" + searchString;
                        if (!searchString.EndsWith("%")) searchString += "%";
                        searchString = searchString is null ? "" : DbTools.Escape(searchString);
                        where += "f.aName LIKE '" + searchString + "'";
                        break;
                    case 2:
                        try {
                            // Wildcards are removed before parsing, so 12* searches
                            // FormularID>=12; a word that still is not a number, including one
                            // made only of wildcards, ends the search with zero hits and an empty
                            // list.
                            searchString = searchString.Replace("%", "").Replace("_", "");
                            int res = Int32.Parse(searchString);
                            where += "f.FormularID>=" + res.ToString() + "";
                        }
                        catch {
                            DisplayResultStatus(0);
                            OnLVSelectedIndexChanged(null);
                            Cursor = Cursors.Default;
                            return;
                        }
                        break;
                    default:    // SearchLocationIdx == 0 oder etwas anderes...
                        // Both ends get % so the word may occur anywhere in the name.
                        searchString = searchString.StartsWith("%") ? searchString : "%" + searchString;
                        if (!searchString.EndsWith("%")) searchString += "%";
                        searchString = searchString is null ? "" : DbTools.Escape(searchString);
                        where += "f.aName LIKE '" + searchString + "'";

                        // When the lowercased pattern contains ä, ö, ü or ß, a second LIKE on the
                        // transliterated form is ORed in; for example %Müll% also searches %muell%
                        // through ZJson.SubSearchString for the user's language.
                        var help = searchString.ToLower();
                        if (help.IndexOfAny(pat) > -1) {
                            help = help.Replace("ä", "ae");
                            help = help.Replace("ö", "oe");
                            help = help.Replace("ü", "ue");
                            help = help.Replace("ß", "ss");
                            if (!help.StartsWith("%")) help = "%" + help;
                            if (!help.EndsWith("%")) help = help + "%";
                            where += " OR f.aName LIKE '{" + ZJson.SubSearchString(User.Current.IsoCode, help) + "}'";
                        }
                        break;
                }
            }

            where += ")";
            // A group only applies when the picker's ID exceeds the KategorieTyp.Formulare value;
            // then the chosen category and every category whose lft/rgt lie inside its bounds
            // under the same root match, as in a nested-set tree.
            if (ucFormulargruppe.KategorieID > (int)KategorieTyp.Formulare) {
                sql += " JOIN kategorien k ON k.KategorienID=f.FormularGrpID ";
                Kategorie kat = ucFormulargruppe.Kategorie;
                where += $" AND k.root={kat.KategorieTyp.ID} AND k.lft>={kat.Left} AND k.rgt<={kat.Right}";
            }

            // The LEFT JOIN keeps forms without a language row; their language name becomes empty
            // through IFNULL.
            sql += " LEFT JOIN sprache sp ON f.SpracheID=sp.glSprachID";

            // Wenn ein Filter gesetzt wurde...
            if (formularFilter != 0)
                where += string.Format(" AND f.FormularID>={0} AND f.FormularID<={1}", minID, maxID);

            string query = "SELECT f.FormularID,f.aName AS aName,f.Timestamp,f.Version,f.bGesperrt,f.SpracheID,"
                + "IFNULL(sp.aSprache,'') AS aSprache,GueltigAb,GueltigBis" + sql + where
                + string.Format(" ORDER BY aName,FormularID LIMIT {0}", displayMax);
            // The hidden query box shows the SQL followed by the search counter.
            string s2 = query + " " + counter;
            tbQuery.Text = s2;
            DataReaderEx ss = dbConn.getResultReaderEx(query);

            int cc = 0;
            while (ss.Read()) {
                // Names are stored as ZJson and rendered for the current user's ISO code.
                ListViewItem item = new ListViewItem(new ZJson(User.Current.IsoCode, ss.GetString("aName")).GetString());
                int formID = ss.GetInt32("FormularID");
                item.Tag = formID;
                // The ID itself is decoded into module, mask, submask and variant, which fill
                // those columns without extra database fields.
                Tools.DecodeID(formID, out ModulNummer modulNummer, out Formularmasken.Maske maske, out Formularmasken.SubMaske subMaske, out int variante);
                // The module combo filters here, after the SQL LIMIT, so the list can hold fewer
                // rows than the database returned; index 0 or no selection means all modules.
                bool ok = comboBox.SelectedItem is null || comboBox.SelectedIndex == 0    // -- Modul--
                            || modulNummer == (comboBox.SelectedItem as ModulNummer);
                if (ok) {
                    // Subitems follow the designer's column order; the last column puts a dot on
                    // forms whose SpracheID is NULL.
                    item.SubItems.Add(variante.ToString());
                    item.SubItems.Add(modulNummer.Bezeichnung);
                    item.SubItems.Add(((int)maske).ToString());
                    item.SubItems.Add(((int)subMaske).ToString());
                    item.SubItems.Add(ss.GetDateTime("Timestamp").ToString());
                    item.SubItems.Add(ss.GetString("Version"));
                    bool bSperr = ss.GetBoolean("bGesperrt");
                    item.SubItems.Add(bSperr ? "●" : "");
                    item.SubItems.Add(ss.GetString("aSprache"));
                    int? ab = ss.GetNullableInt("GueltigAb");
                    item.SubItems.Add(ab.HasValue ? VersionHelper.Format(VersionHelper.ConvertFromInt(ab.Value, true), true, '.') : "");
                    int? bis = ss.GetNullableInt("GueltigBis");
                    item.SubItems.Add(bis.HasValue ? VersionHelper.Format(VersionHelper.ConvertFromInt(bis.Value, true), true, '.') : "");
                    item.SubItems.Add(ss.IsDBNull("SpracheID") ? "●" : "");
                    // Locked forms get a grey background in addition to the dot in the locked
                    // column.
                    if (bSperr) {
                        item.BackColor = Color.LightGray;
                    }
                    lvPrimary.Items.AddOptimiert(item);
                    // Reselects the form that was selected before the search, if it is among the
                    // new rows.
                    if (formID == ID) item.Selected = true;
                    cc++;
                }
            }
            // Items queued with AddOptimiert appear only after this call.
            lvPrimary.Items.ShowAddedListViewItems();
            // The total is counted in the database only when the shown count reaches displayMax;
            // that count uses the same FROM and WHERE but not the module combo filter.
            DisplayResultStatus(cc >= displayMax ? Convert.ToInt32(dbConn.getScalar("SELECT COUNT(f.FormularID)" + sql + where)) : cc);
            this.Cursor = Cursors.Default;
            lvPrimary.SortBy();
        }

        /// <summary>
        /// Setzt den Fokus auf das Suchfeld.
        /// </summary>
        public override void SuchfeldFokussieren() {
            tbSuchText.Focus();
        }
        #endregion

        #region Events
        private void cbSuchFelder_SelectedIndexChanged(object sender, EventArgs e) {
            SucheBeginnen();
        }
        /// <summary>
        /// Weiter geben des LVItemActivate-Events aus dem Listview
        /// </summary>
        private void lvPrimary_ItemActivate(object sender, EventArgs e) {
            OnLVItemActivate(e);
        }
        /// <summary>
        /// Weiter geben des LVSelectedIndexChanged-Events aus dem Listview
        /// </summary>
        private void lvPrimary_SelectedIndexChanged(object sender, EventArgs e) {
            // Any change first cancels a pending empty-selection notice.
            SelectionTimer.Stop();
            // An empty selection is reported only when SelectionTimer ticks (the default 100 ms,
            // since the designer sets no interval). When a click moves the selection, the list
            // view briefly passes through no selection; the following change stops the timer, so
            // listeners see only the new item.
            switch (lvPrimary.SelectedItems.Count) {
                case 0:
                    SelectionTimer.Start();
                    return;
                case 1:
                    // A single selected item tagged 0 raises no event.
                    if (lvPrimary.SelectedItems[0].Tag.ToString() == "0") return;
                    break;
                default:
                    break;
            }
            OnLVSelectedIndexChanged(e);
        }
        /// <summary>
        /// Löst das Ereignis LVItemActivate aus.
        /// </summary>
        protected virtual void OnLVItemActivate(EventArgs e) {
            // Wird ausgelöst, wenn LVItem doppelt geklickt oder Enter gedrückt
            LVItemActivate?.Invoke(this, e);
        }
        /// <summary>
        /// Löst das Ereignis LVSelectedIndexChanged aus.
        /// </summary>
        protected virtual void OnLVSelectedIndexChanged(EventArgs e) {
            LVSelectedIndexChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Löst die LVSelectedIndexChanged-Ereignis aus.
        /// </summary>
        private void SelectionTimer_Tick(object sender, EventArgs e) {
            // Stopped before raising, so the empty-selection notice fires once per timer start.
            SelectionTimer.Stop();
            OnLVSelectedIndexChanged(null);
        }
        private void suchVerzögerungsTimer_Tick(object sender, System.EventArgs e) {
            SucheBeginnen();
        }

        private void ucFormulargruppe_AuswahlGeändert(object sender, EventArgs e) {
            SucheBeginnen();
        }

        private void tbSuchText_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Enter searches at once; SucheBeginnen also stops any pending delayed search.
            if (e.KeyCode == Keys.Return) {
                SucheBeginnen();
            }
        }

        private void tbSuchText_TextChanged(object sender, System.EventArgs e) {
            // Restarting the 750 ms timer on each keystroke makes the search run only once typing
            // pauses that long.
            if (suchVerzögerungsTimer.Enabled == true)
                suchVerzögerungsTimer.Stop();
            suchVerzögerungsTimer.Start();
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e) {
            SucheBeginnen();
        }

        #endregion
    }
}
