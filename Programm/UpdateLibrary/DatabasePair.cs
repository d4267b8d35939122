/*
 * Compares a reference database (N, dbConnectionNeu) with the database to be updated (A,
 * dbConnectionAlt), pairs tables, fields, keys, foreign keys and views, and tags each definition
 * with a StatusTag. TabulaRasa loads both definitions on its first run, runs the Compare* methods,
 * spreads changes from fields to keys to constraints, and writes the tags out as ordered SQL in
 * numbered files under UpdatePath, which DoUpdateDatabase then runs on the old connection.
 * Scipts_n_Mapping_LoadStream fills the rename maps Table_Mapping and Tab_Field_Map before the
 * comparison reads them, and SaveZ stores them back. Tags are shared state, so later runs reset
 * the table definitions first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Tools;
using Daten;
using DatabaseLibrary;
using WindowsControlLibrary.Mandanten;
using Fenvito.Berichtsgenerator;

namespace UpdateLibrary
{
    // ****************************************************************************

    public class DatabasePair : DatabaseDef
    {


        /// <summary>
        /// Connection to the database being updated; dbDefA is built from it, and DoUpdateDatabase
        /// runs every generated script file against it.
        /// </summary>
        public DbConnection dbConnectionAlt;
        /// <summary>
        /// Connection to the reference database whose structure is the target; dbDefN is built from
        /// it unless a stored stream is loaded. In autopilot mode it is skipped for the version
        /// check and for the script header.
        /// </summary>
        public DbConnection dbConnectionNeu;
        /// <summary>
        /// Connection to the metadata database whose updates, scripts, tabellen_zuo, felder_zuo and
        /// xbr tables are read by Scipts_n_Mapping_LoadStream and written by SaveZ.
        /// </summary>
        public DbConnection dbConnectionUpdate;
        /// <summary>
        /// Old (A) and new (N) structure definitions; their table, field, key and constraint
        /// objects carry the StatusTag values that script generation in TabulaRasa turns into SQL.
        /// </summary>
        public DatabaseDef dbDefA;
        public DatabaseDef dbDefN;


        /// <summary>
        /// Rows of the scripts table for this update, one per Position; SaveZ copies them into
        /// scripts, and outside autopilot Append_Script reads the statements straight from here.
        /// </summary>
        public ZephirDataTable zdtScripts;
        /// <summary>
        /// tabellen_zuo rows (old table name, new table name) for this update, opened with an extra
        /// Exists column that SaveZ uses to find rows no longer needed.
        /// </summary>
        public ZephirDataTable zdtTab;
        /// <summary>
        /// The single updates row for Version; its UpdateID links the scripts, tabellen_zuo and xbr
        /// rows to this update.
        /// </summary>
        public ZephirDataTable zdtUpd;
        /// <summary>
        /// Report filled by CheckDuplicateKeys: two lines per duplicate (the earlier key and the
        /// repeated one), and an empty line after each table that had any.
        /// </summary>
        public List<string> aldup = new List<string>(512);
        /// <summary>
        /// Matches a leading char(d) or varchar(d) with one digit; Split keeps the captured groups,
        /// so "varchar(1)" splits into 4 parts: "", "var", "1", "". A type that does not match
        /// yields a single part.
        /// </summary>
        private static Regex regexSTX = new Regex(@"^(var|)char\((\d{1})\)");
        /// <summary>
        /// Statement blocks collected by TabulaRasa and Append_Script in execution order;
        /// TabulaRasa writes them to the numbered files, switching file at each $DLL_n$ marker.
        /// </summary>
        private List<string> script = new List<string>();
        /// <summary>
        /// Paired old/new tables and views produced by CompareTables and CompareViews;
        /// Add_/Drop_TablePair and Add_/Drop_FieldPair change them afterwards.
        /// </summary>
        public Table_Pair[] tab_pairs;
        public View_Pair[] view_pairs;
        /// <summary>
        /// Target version; it selects the stream files, names UpdatePath, and is written into
        /// mandant by the last generated statement.
        /// </summary>
        public readonly Version Version;
        /// <summary>
        /// Version read from the old database on the first TabulaRasa run; used only in the script
        /// header line.
        /// </summary>
        private Version version_alt;
        /// <summary>
        /// Built from the packed target version; decides which script positions 1 to 5 are active,
        /// and so how many files the script is split into.
        /// </summary>
        private Support support;
        /// <summary>
        /// slx_minus collects tables that disappear (dropped, or old names of renamed tables);
        /// slx_plus collects tables touched by the script; slx_optimized records tables
        /// Update_OldDbStruct reread from the database.
        /// </summary>
        public SortedList<string, object> slx_minus = new SortedList<string, object>(512, new StringIComparer<string>());
        public SortedList<string, object> slx_plus = new SortedList<string, object>(512, new StringIComparer<string>());
        public SortedList<string, object> slx_optimized = new SortedList<string, object>(512, new StringIComparer<string>());
        /// <summary>
        /// Old table name to (old field name to new field name); filled from felder_zuo or the TFM
        /// stream and shared with the old tables' Field_Mapping lists.
        /// </summary>
        public SortedList<string, SortedList<string, string>> Tab_Field_Map;
        /// <summary>
        /// Old table name to new table name; StrIComparer searches it by value, so a new name finds
        /// the old table it came from.
        /// </summary>
        public SortedList<string, string> Table_Mapping;
        /// <summary>
        /// When true, NewDB_LoadStream fills missing charset and collation of the new definition
        /// through UpdateCollation.
        /// </summary>
        public bool AutoCollation;
        private bool bAllEqual;
        /// <summary>
        /// In autopilot mode the user statements come from the scripts array instead of zdtScripts,
        /// and the new side is always loaded from its stream.
        /// </summary>
        public bool bAutopilot;
        /// <summary>
        /// Set when Scipts_n_Mapping_LoadStream read all stream files; while true, SaveZ and that
        /// method do not write the stream files again.
        /// </summary>
        public bool bDeserializeN;
        /// <summary>
        /// Constructor flags: Load reads a stored definition file instead of building from a
        /// connection, Save writes one after building; N and A choose the new and old side.
        /// </summary>
        private bool bLoadStreamA;
        private bool bLoadStreamN;
        private bool bSaveStreamA;
        public bool bSaveStreamN;
        public readonly string[] tableNames;
        /// <summary>
        /// User statements indexed by Position 0 to 6; a Position of 7 or more in the scripts table
        /// makes the loading loops throw.
        /// </summary>
        public string[] scripts = new string[7];
        /// <summary>
        /// XML contents of reports that DoUpdateDatabase imports after a successful update run.
        /// </summary>
        public string[] xbrFiles = new string[0];
        internal int last_percent;
        /// <summary>
        /// Progress counter raised once per table or view during comparison and once per table and
        /// old-table pass during script generation.
        /// </summary>
        public int line_count;
        /// <summary>
        /// Number of lines written into the script files; DoUpdateDatabase uses it as the progress
        /// total and hands it to Generator2.
        /// </summary>
        public int max_lines;
        /// <summary>
        /// Number of numbered script files: 1 plus one for each position from 1 to 5 that support
        /// reports as active.
        /// </summary>
        public readonly int max_scripts;
        private string db_alt;
        private string db_neu;
        /// <summary>
        /// Contents of the FRM stream file; when not empty, DoUpdateDatabase writes it as one more
        /// .sql file after the numbered ones.
        /// </summary>
        private string formulare = "";
        /// <summary>
        /// Code page 1252 is used for every script file and for the foreign-key report written by
        /// this class.
        /// </summary>
        public static System.Text.Encoding Encoding = System.Text.Encoding.GetEncoding(1252);
        /// <summary>
        /// Path prefix in the temp directory; the script files are named from it as prefix + "_" +
        /// index + ".sql".
        /// </summary>
        public readonly string UpdatePath = "";
        private string _SQL = "SHOW /*!50002 FULL*/ TABLES";

        // ==========================================================================

        public DatabasePair(DbConnection DbConnectionNeu,
                            DbConnection DbConnectionAlt,
                            DbConnection DbConnectionUpdate,
                            Version      Version,

                            bool         Autopilot,
                            bool         LoadStreamN,
                            bool         SaveStreamN,
                            bool         LoadStreamA,
                            bool         SaveStreamA
                           )
        {
            dbConnectionNeu = DbConnectionNeu;
            dbConnectionAlt = DbConnectionAlt;
            dbConnectionUpdate = DbConnectionUpdate;
            this.Version = Version;
            bAutopilot = Autopilot;
            bLoadStreamN = LoadStreamN;
            bSaveStreamN = SaveStreamN;
            bLoadStreamA = LoadStreamA;
            bSaveStreamA = SaveStreamA;
            // The version is formatted with '-' as separator so the name holds no extra dots
            // before the ".sql" extension.
            UpdatePath = System.IO.Path.GetTempPath() + "DBUpdate_" + Tools.VersionHelper.Format(Version, false, '-');
            // File 0 always exists; positions 0 and 6 never start a new file, so only active
            // positions 1 to 5 add to this count.
            max_scripts = 1;

            // Packs Major, Minor and Build into one number with three decimal places per part;
            // e.g. 3.12.5 gives 3,012,005,000. Revision is ignored.
            long v = (Convert.ToInt32(Version.Major) * 1000000000L) +
                     (Convert.ToInt32(Version.Minor) * 1000000) +
                     (Convert.ToInt32(Version.Build) * 1000);
            support = new Support(v);
            // Each active position adds a file; with positions 2 and 4 active, max_scripts ends at
            // 3.
            for (int i = 1; i < 6; i++)
            {
                if (support.Aktiv(i))
                    max_scripts++;
            }
        }

        // --------------------------------------------------------------------------

        public Support Support { get { return support; } }


        /// <summary>
        /// Returns true if the structure of database is equal to the structure of update.
        /// Returns false if the structure of database is not equal to the structure of update.
        /// </summary>
        public bool AllEqual { get { return bAllEqual; } }


        /// <summary>
        /// Pairs an old field with a new one by hand: records the mapping in the old table's
        /// Field_Mapping and in Tab_Field_Map, tags both fields Modify and appends a Not_Equal
        /// Field_Pair to the table pair at TP_idx.
        /// </summary>
        public void Add_FieldPair(int TP_idx, FieldDef FDN, FieldDef FDA)
        {
            // The pair is read into a local, its FP array replaced, and the local stored back into
            // tab_pairs at the end so the array holds the new field list.
            Table_Pair TP = tab_pairs[TP_idx];

            // A field already mapped to a different new name raises ArgumentException; mapping it
            // again to the same name passes.
            if (Tab_Field_Map.ContainsKey(TP.A.Name) && Tab_Field_Map[TP.A.Name].ContainsKey(FDA.Name) && Tab_Field_Map[TP.A.Name][FDA.Name] != FDN.Name)
                throw new ArgumentException("Es existiert bereits ein Mapping: " + FDA.Name + " -> " + FDN.Name);

            // Field_Mapping keeps the first mapping of a field; an existing entry is not
            // overwritten.
            if (!TP.A.Field_Mapping.ContainsKey(FDA.Name))
                TP.A.Field_Mapping.Add(FDA.Name, FDN.Name);

            // Old_Name is set only for a real rename, so FieldDef script methods know the old
            // column name; same-name pairs keep theirs.
            if (FDN.Name != FDA.Name)
                FDN.Old_Name = FDA.Name;

            FDN.Tag = StatusTag.Modify;
            FDA.Tag = StatusTag.Modify;
            // Grows the pair array by one, copying every existing pair, and puts the new pair in
            // the last slot.
            int Len = TP.FP.Length;
            Field_Pair[] FP = new Field_Pair[Len + 1];
            Array.Copy(TP.FP, FP, Len);
            FP[Len].N = FDN;
            FP[Len].A = FDA;
            FP[Len].Tag = StatusTag.Not_Equal;
            TP.FP = FP;
            tab_pairs[TP_idx] = TP;

            //Tab_Field_Map
            SortedList <string, string> TFM;
            // Gets or creates the table's entry in Tab_Field_Map.
            if (Tab_Field_Map.ContainsKey(TP.A.Name))
                TFM = Tab_Field_Map[TP.A.Name];
            else
            {
                TFM = new SortedList<string, string>();
                Tab_Field_Map.Add(TP.A.Name, TFM);
            }
            
            // When Field_Mapping and this entry are the same list object, as Refresh_FieldMapping
            // and CompareTables arrange, the add above already put the field here, so only the
            // name check runs.
            if (TFM.ContainsKey(FDA.Name))
            {
                if (TFM[FDA.Name].ToString() != FDN.Name)
                    throw new ArgumentException("Es existiert bereits ein Mapping: " + FDA.Name + " -> " + FDN.Name);
            }
            else
                TFM.Add(FDA.Name, FDN.Name);
        }


        /// <summary>
        /// Pairs an old table with a new one by hand: records the rename in Table_Mapping, tags
        /// both tables Modify and appends a Table_Pair whose fields are compared at once.
        /// </summary>
        public void Add_TablePair(TableDef TDN, TableDef TDA)
        {
            // SortedList.Add throws ArgumentException when the old table already has a mapping.
            Table_Mapping.Add(TDA.Name, TDN.Name);

            // Each side stores the other's name, so N knows its source table and A knows the name
            // it will carry after the rename.
            if (TDN.Name != TDA.Name)
            {
                TDN.Old_Name = TDA.Name;
                TDA.Old_Name = TDN.Name;
            }

            TDN.Tag = StatusTag.Modify;
            TDA.Tag = StatusTag.Modify;
            int Len = tab_pairs.Length;
            Table_Pair[] TP = new Table_Pair[Len + 1];
            Array.Copy(tab_pairs, TP, Len);
            TP[Len].N = TDN;
            TP[Len].A = TDA;
            // Only the field pairs and their status are computed here; the keys and constraints of
            // the new pair are not compared.
            TP[Len].FP = CompareFields(TDA, TDN.sl_fielddef, out TP[Len].PStat);
            tab_pairs = TP;
        }


        /// <summary>
        /// Adds the user statement block for position Pos to script; for active positions 1 to 5 it
        /// first adds a $DLL_n$ marker line, which TabulaRasa uses to start the next output file.
        /// </summary>
        private void Append_Script(int Pos)
        {
            // Positions 0 and 6 never get a marker, which keeps the marker count equal to
            // max_scripts - 1.
            switch (Pos)
            {
                case 0:
                case 6:
                    break;
                default:
                    if (support.Aktiv(Pos))
                        script.Add("\r\n$DLL_" + Pos.ToString() + "$;");
                    break;
            }
            
            // Autopilot reads the statements from the scripts array; otherwise the row with the
            // matching Position is looked up in zdtScripts.
            if (bAutopilot)
            {
                if (scripts[Pos] != null)
                {
                    script.Add("--");
                    script.Add(scripts[Pos]);
                }
            }
            else
            {
                // The cursor is saved and restored after a successful Locate so callers that
                // iterate zdtScripts keep their current row.
                int idx = zdtScripts.Cursor;
                if (zdtScripts.Locate("Position", Pos.ToString()))
                {
                    script.Add("--");
                    script.Add(zdtScripts.GetString("Statements"));
                    zdtScripts.MoveTo(idx);
                }
            }
        }


        /// <summary>
        /// Walks every table of the new definition and reports keys with identical column lists and
        /// foreign keys with identical local columns and reference into aldup; nothing is removed.
        /// </summary>
        public void CheckDuplicateKeys()
        {
            int StartIdx, lpks;
            int ldup;
            string KeyName;
            string KeyColumns;
            SortedList<string, string> Keys = new SortedList<string, string>(256, new StringIComparer<string>());
            List<string> aldup = this.aldup;

            foreach (TableDef TDN in dbDefN.tblDef)
            {
                // Referenctables aktualisieren
                foreach (ConstraintDef CD in TDN.Constraints)
                {
                    // Each constraint's referenced-table data is refreshed from the new table list
                    // before the constraint checks below read ref_f_key.
                    CD.Update_R_Table(dbDefN.sl_tblDef);
                }

                // StartIdx runs across keys and constraints of one table, so unnamed items get
                // distinct names; two unnamed keys become KEY_GEN_1 and KEY_GEN_2, and an unnamed
                // constraint after them KEY_GEN_3.
                StartIdx = 1;
                ldup = 0;
                Keys.Clear();
                foreach (KeyDef KD in TDN.Keys)
                {
                    if (KD.Name == "")
                    {
                        if (KD.KeyType == KeyType.Primary)
                            KeyName = "PRIMARY";
                        else
                        {
                            KeyName = "KEY_GEN_" + StartIdx.ToString();
                            StartIdx++;
                        }
                    }
                    else
                        KeyName = KD.Name;

                    // StrIComparer searches the values, i.e. the column strings, ignoring case,
                    // and returns the index of the first key with the same columns or -1.
                    lpks = StrIComparer(Keys, KD.Columns_Str);
                    if (lpks == -1)
                        Keys.Add(KeyName, KD.Columns_Str);
                    else
                    {
                        // Reports the key seen first (its name and columns from Keys) and then the
                        // repeated key.
                        aldup.Add(TDN.Name + ":  " + Keys.Keys[lpks].ToString() + "  ->  " + Keys.Values[lpks].ToString());
                        aldup.Add(TDN.Name + ":  " + KD.Name + "  ->  " + KD.Columns_Str);
                        ldup++;
                    }
                } // next KD
                if (ldup > 0)
                    aldup.Add("");

                // The same check for foreign keys; the list is cleared so keys and constraints are
                // never compared with each other.
                ldup = 0;
                Keys.Clear();
                foreach (ConstraintDef CD in TDN.Constraints)
                {
                    if (CD.Name == "")
                    {
                        KeyName = "KEY_GEN_" + StartIdx.ToString();
                        StartIdx++;
                    }
                    else
                        KeyName = CD.Name;

                    // Local columns, referenced table and referenced columns are joined into one
                    // string, so two constraints count as duplicates only when all three agree.
                    KeyColumns = CD.ref_f_key[0].Columns_Str + CD.RefTable + "." + CD.RefColumns_Str;
                    lpks = StrIComparer(Keys, KeyColumns);
                    if (lpks == -1)
                        Keys.Add(KeyName, KeyColumns);
                    else
                    {
                        aldup.Add(TDN.Name + ":  " + Keys.Keys[lpks].ToString() + "  ->  " + Keys.Values[lpks].ToString());
                        aldup.Add(TDN.Name + ":  " + CD.Name + "  ->  " + KeyColumns);
                        ldup++;
                    }
                } // next CD
                if (ldup > 0)
                    aldup.Add("");
            } // next TDN
        }


        /// <summary>
        /// Pairs new and old foreign keys that agree on referenced table, foreign key, referenced
        /// key, ON DELETE and ON UPDATE; unmatched new ones become Add, unmatched old ones Drop,
        /// and PS is Constr only when every constraint found a partner.
        /// </summary>
        private Constraint_Pair[] CompareConstraints(string TableName, ConstraintDef[] ConstraintsN, ConstraintDef[] ConstraintsA, out PairStatus PS)
        {
            // Equal counts are required: with 2 new and 3 old constraints PS is None even if both
            // new ones match.
            if (ConstraintsN.Length == ConstraintsA.Length)
                PS = PairStatus.Constr;
            else
                PS = PairStatus.None;

            int maxlen = ConstraintsN.Length;
            if (maxlen < ConstraintsA.Length)
                maxlen = ConstraintsA.Length;
            Constraint_Pair[] CP = new Constraint_Pair[maxlen];
            int Idx = 0;

            // Each old constraint can be matched once, because a Checked one is skipped; the first
            // fitting old constraint wins.
            foreach (ConstraintDef CDN in ConstraintsN)
            {
                foreach (ConstraintDef CDA in ConstraintsA)
                {
                    // Relies on the old constraints' tags not being Checked from an earlier
                    // comparison, which is why TabulaRasa resets the definitions on later runs.
                    if (CDA.Tag != StatusTag.Checked &&
                        CDN.RefTable == CDA.RefTable &&
                        CompareKeysEx(CDN.foreignKey, CDA.foreignKey) &&
                        CompareKeysEx(CDN.referenceKey, CDA.referenceKey) &&
                        CDN.Delete == CDA.Delete &&
                        CDN.Update == CDA.Update)
                    {
                        CDN.Tag = StatusTag.Checked;
                        CDA.Tag = StatusTag.Checked;
                        CP[Idx].N = CDN;
                        CP[Idx].A = CDA;
                        CP[Idx].Tag = StatusTag.Equal;
                        Idx++;
                        break;
                    }
                }
                if (CDN.Tag != StatusTag.Checked)
                    CDN.Tag = StatusTag.Add;
            }

            foreach (ConstraintDef CDA in ConstraintsA)
            {
                if (CDA.Tag != StatusTag.Checked)
                    CDA.Tag = StatusTag.Drop;
            }

            // With equal counts, matching every new constraint also uses up every old one; e.g. 2
            // and 2 with one match leaves Idx 1 and PS None.
            if (PS == PairStatus.Constr)
            {
                if (Idx != ConstraintsN.Length)
                    PS = PairStatus.None;
            }

            // The pair array was sized for the larger side; it is trimmed to the Idx pairs
            // actually filled.
            if (CP.Length == Idx)
                return CP;

            Constraint_Pair[] CP2 = new Constraint_Pair[Idx];
            Array.Copy(CP, CP2, Idx);
            return CP2;
        }


        /// <summary>
        /// Pairs every new field with an old one through the stored mapping, a case-only name
        /// difference or the same name; tags pairs Equal, Modify or Rename, unpaired new fields Add
        /// and leftover old fields Drop. PS stays Fields only when nothing differs.
        /// </summary>
        private Field_Pair[] CompareFields(TableDef TableA, SortedList<string, FieldDef> FieldsN, out PairStatus PS)
        {
            SortedList<string, FieldDef> FieldsA = TableA.sl_fielddef;
            PS = PairStatus.Fields;
            int maxlen = FieldsN.Count;
            if (maxlen < FieldsA.Count)
                maxlen = FieldsA.Count;
            Field_Pair[] FP = new Field_Pair[maxlen];
            bool bDone;
            string FieldName;
            string KeyName;
            int lpks;
            int Idx = 0;


            foreach (FieldDef FDN in FieldsN.Values)
            {
                FieldName = FDN.Name;

                // The mapping is searched by value: with Field_Mapping {"strasse":"anschrift"} the
                // new field "anschrift" finds index 0, and its key "strasse" is the old field
                // name.
                lpks = StrIComparer(TableA.Field_Mapping, FieldName);
                if (lpks == -1)
                {
                    bDone = false;
                    KeyName = "";
                    // Without a mapping, an old field whose name differs only in case counts as a
                    // rename; an exact name match found first ends the scan and is handled as a
                    // normal same-name pair below.
                    foreach (FieldDef FD in TableA.Fields)
                    {
                        if (FieldName == FD.Name)   // Wenn der Name gefunden wurde, nicht weitermachen,
                            break;                  // aus der Schleife 'rausspringen...
                        
                        if (string.Compare(FieldName, FD.Name, true) == 0)
                        {
                            KeyName = FD.Name;
                            bDone = true;
                            break;
                        }
                    }
                }
                else
                {
                    KeyName = TableA.Field_Mapping.Keys[lpks];

                    // A mapping is ignored when old and new name differ only in case, or when the
                    // old table no longer has the mapped field; the same-name lookup below then
                    // applies.
                    if (string.Compare(FieldName, KeyName, true)==0 || !TableA.sl_fielddef.ContainsKey(KeyName))
                    {
                        bDone = false;
                        KeyName = "";
                    }
                    else
                        bDone = true;
                }

                // Looks up the mapped or case-differing old name; if none was chosen or it is
                // missing, the new field's own name is tried.
                lpks = FieldsA.IndexOfKey(KeyName);
                if (lpks == -1)
                {
                    lpks = FieldsA.IndexOfKey(FieldName);
                    Toolz.IstCstm(FieldName);
                }
                
                if (lpks > -1)  // Wenn der Fieldname gefunden wurde
                {
                    FieldDef FDA = FieldsA.Values[lpks];
                    FDA.Tag = StatusTag.Checked;
                    FP[Idx].N = FDN;
                    FP[Idx].A = FDA;
                    
                    // A same-name pair is Equal when CompareFieldsEx finds no difference or both
                    // names count as custom for Toolz.IstCstm; a rename is always Not_Equal so the
                    // rename script is emitted.
                    if (!bDone && (CompareFieldsEx(FDN, FDA) || (Toolz.IstCstm(FDN.Name) && Toolz.IstCstm(FDA.Name))))
                    {
                        FDN.Tag = StatusTag.Checked;
                        FP[Idx].Tag = StatusTag.Equal;
                    }
                    else
                    {
                        if (bDone)
                        {
                            // Old_Name gives the rename script its source column; e.g. new
                            // "kundenr" paired with old "KundeNr" yields Rename with Old_Name
                            // "KundeNr".
                            FDN.Tag = StatusTag.Rename;
                            FDN.Old_Name = FDA.Name;
                        }
                        else
                            FDN.Tag = StatusTag.Modify;
                        
                        FP[Idx].Tag = StatusTag.Not_Equal;
                        // stat is set to 'm' on every field that ends up Not_Equal.
                        FDN.stat = 'm';
                        PS = PairStatus.None;
                    }
                    Idx++;
                }
                else            // Wenn der Fieldname nicht gefunden wurde
                {
                    // Custom fields are tagged Cstm instead of Add, but still break the Fields
                    // status.
                    FDN.Tag = Toolz.IstCstm(FDN.Name) ? StatusTag.Cstm : StatusTag.Add;
                    PS = PairStatus.None;
                }

            } // Field_Pair der Datenbank neuer Strucktur sind zuende

            // Old fields still tagged None were not paired with any new field; this depends on the
            // tags having been reset before the comparison.
            foreach (FieldDef FDA in FieldsA.Values)
            {
                if (FDA.Tag == StatusTag.None)              // wenn die DB-strukturen im FieldpairArray noch nicht 
                {                                           // vorhanden sind, dröfen diese gelöscht werden
                    FDA.Tag = Toolz.IstCstm(FDA.Name) ? StatusTag.Cstm : StatusTag.Drop;
                    PS = PairStatus.None;
                }
            }

            if (FP.Length == Idx)
                return FP;

            Field_Pair[] FP2 = new Field_Pair[Idx];
            Array.Copy(FP, FP2, Idx);
            return FP2;
        }


        /// <summary>
        /// Decides whether two fields need no change: types, flags, default, charset and collation
        /// must agree, with charset and collation compared ignoring case.
        /// </summary>
        private bool CompareFieldsEx(FieldDef FDN, FieldDef FDA)
        {
            string DefaultA      = FDA.Default == null ? "" : FDA.Default.Trim().ToUpper().Replace("CURRENT_TIMESTAMP()", "CURRENT_TIMESTAMP");
            string DefaultN      = FDN.Default == null ? "" : FDN.Default.Trim().ToUpper().Replace("CURRENT_TIMESTAMP()", "CURRENT_TIMESTAMP");
            bool TypeIsEqual = FDN.Type == FDA.Type;


            // Types that differ as strings still count as equal when both are char(d)/varchar(d)
            // with the same digit: "char(1)" and "varchar(1)" both split into 4 parts with "1" at
            // index 2.
            if (!TypeIsEqual)
            {
                // char(1) ->  char
                // varchar(1) ->  varchar
                // char(1) ist equal varchar(1)
                string[] N = regexSTX.Split(FDN.Type.ToLower()); if (N.Length == 4)
                {
                    string[] A = regexSTX.Split(FDA.Type.ToLower());
                    TypeIsEqual = (A.Length == 4) && (N[2] == A[2]);
                }
            }

            bool Default;

            // The normalized defaults are used only when the old default is the ON UPDATE form, so
            // "current_timestamp() on update current_timestamp" style spellings still match.
            if ("CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP" == DefaultA)
                Default = DefaultA == DefaultN;
            else
                Default = (FDN.Default == FDA.Default) ||
                          (FDN.Default != null && FDA.Default != null && FDN.Default.Trim('\'') == FDA.Default.Trim('\'')) ||
                          (FDN.Default == "NULL" && FDA.Default == "") ||
                          (FDA.Default == "NULL" && FDN.Default == "");


            return TypeIsEqual &&
                   FDN.Binary == FDA.Binary &&
                   FDN.Zerofill == FDA.Zerofill &&
                   FDN.Auto_Inc == FDA.Auto_Inc &&
                   FDN.Not_Null == FDA.Not_Null &&
                   FDN.Unsigned == FDA.Unsigned &&
                   Default &&
                   string.Compare(FDN.Charset, FDA.Charset, true) == 0 &&
                   string.Compare(FDN.Collation, FDA.Collation, true) == 0;
        }


        /// <summary>
        /// Pairs keys by name ignoring case; a pair is Equal when type and columns agree, otherwise
        /// both keys become Modify. Unpaired new keys become Add and old keys still tagged None
        /// become Drop, or Cstm for custom names.
        /// </summary>
        private Key_Pair[] CompareKeys(string TableName, KeyDef[] KeysN, KeyDef[] KeysA, out PairStatus PS)
        {
            // PS stays KeyIdx only when every new key found an equal partner and no old key was
            // left over.
            PS = PairStatus.KeyIdx;
            int maxlen = KeysN.Length;
			if (maxlen < KeysA.Length)
				maxlen = KeysA.Length;
            Key_Pair[] KP = new Key_Pair[maxlen];
			bool bFound;
            string KeyName;
            int Idx = 0;
            
            foreach (KeyDef KDN in KeysN)
            {
                KeyName = KDN.Name;
                bFound = false;

                foreach (KeyDef KDA in KeysA)
                {
					if (string.Compare(KeyName, KDA.Name, true) == 0)
					{
                        bFound = true;
                        // The old key is marked Checked first so the leftover scan below does not
                        // drop it, then changed to Modify when the definitions differ.
                        KDA.Tag = StatusTag.Checked;
                        KP[Idx].N = KDN;
                        KP[Idx].A = KDA;
                        if (CompareKeysEx(KDN, KDA))
                        {
                            KDN.Tag = StatusTag.Checked;
                            KP[Idx].Tag = StatusTag.Equal;
                        }
                        else
                        {
                            KDA.Tag = StatusTag.Modify;
                            KDN.Tag = StatusTag.Modify;

                            KP[Idx].Tag = StatusTag.Not_Equal;
                            PS = PairStatus.None;
                        }
                        Idx++;
                        break;
                    }
                }

                if (!bFound)
                {
                    KDN.Tag = StatusTag.Add;
                    PS = PairStatus.None;
                }

            }

            foreach (KeyDef KDA in KeysA)
            {
                if (KDA.Tag == StatusTag.None)
                {
                    KDA.Tag = Toolz.IstCstm(KDA.Name) ?  StatusTag.Cstm : StatusTag.Drop;
                    PS = PairStatus.None;
                }
            }
            
            // The array was sized for the larger side; it is trimmed to the Idx pairs actually
            // filled.
            if (KP.Length == Idx)
                return KP;

            Key_Pair[] KP2 = new Key_Pair[Idx];
            Array.Copy(KP, KP2, Idx);

            return KP2;
        }


        /// <summary>
        /// Keys match when they have the same KeyType and the same column string ignoring case; key
        /// names are not compared.
        /// </summary>
        private bool CompareKeysEx(KeyDef KeyN, KeyDef KeyA)
        {
            return KeyN.KeyType == KeyA.KeyType &&
                   string.Compare(KeyN.Columns_Str, KeyA.Columns_Str, true) == 0;
        }


        /// <summary>
        /// Pairs every new table with an old one, directly by name or through Table_Mapping for
        /// renames, compares fields, keys and constraints of each pair, and ORs their status flags
        /// into PStat. Unpaired new tables and all their keys and constraints become Add; old
        /// tables still tagged None become Drop or Cstm.
        /// </summary>
        private Table_Pair[] CompareTables(TableDef[] TablesN, TableDef[] TablesA, DatabasePair DBdef)
        {
            string TabName;
            bool bDone;
            bool bRename;
            int Idx = 0;
            int lpks;
            int lenN = TablesN.Length, lenA = TablesA.Length, maxlen = lenN;
            if (maxlen < lenA)
                maxlen = lenA;
            Table_Pair[] TP = new Table_Pair[maxlen];
            Table_Pair rc_TP;
            PairStatus PS = PairStatus.None;
            foreach (TableDef TDN in TablesN)
            {
                bRename = false;
                TabName = TDN.Name;

                // DBdef is the instance itself when TabulaRasa calls this, so line_count is the
                // same progress counter.
                DBdef.line_count++;

                // Table_Mapping is searched by value, so a new table name finds the old table it
                // was renamed from; the mapping is used only when that old table still exists.
                lpks = StrIComparer(Table_Mapping, TabName);
                if (lpks > -1)  // wenn der Fieldname gefunden wurde
                {
                    string sKey = Table_Mapping.Keys[lpks];

                    if (dbDefA.sl_tblDef.ContainsKey(sKey))
                    {
                        TabName = sKey;
                        bRename = true;
                    }
                }


                bDone = false;
                lpks = dbDefA.sl_tblDef.IndexOfKey(TabName);
                if (lpks > -1)  // wenn der Tablename gefunden wurde
                {
                    TableDef TDA = dbDefA.sl_tblDef.Values[lpks];

                    SortedList<string, string> val;
                    // The old table's Field_Mapping is pointed at the same list stored in
                    // Tab_Field_Map, so later mapping changes affect both.
                    if (Tab_Field_Map.TryGetValue(TDA.Name, out val))
                        TDA.Field_Mapping = val;

                    bDone = true;
                    if (bRename)
                    {
                        TDN.Old_Name = TDA.Name;
                        TDA.Old_Name = TDN.Name;
                        TDN.Tag = StatusTag.Rename;
                    }
                    else
                        TDN.Tag = StatusTag.Checked;

                    TDA.Tag = StatusTag.Checked;

                    // The pair is built in a local and written back into TP[Idx] after all fields
                    // are set.
                    rc_TP = TP[Idx];
                    rc_TP.N = TDN;
                    rc_TP.A = TDA;
                    rc_TP.Tag = StatusTag.None;
                    // Fields, keys and constraints each add their flag only when that part matched
                    // completely; TabulaRasa treats a pair as unchanged only when PStat equals
                    // PairStatus.Full.
                    rc_TP.FP = CompareFields(TDA, TDN.sl_fielddef, out PS);
                    rc_TP.PStat |= PS;
                    rc_TP.KP = CompareKeys(TabName, TDN.Keys, TDA.Keys, out PS);
                    rc_TP.PStat |= PS;
                    rc_TP.CP = CompareConstraints(TabName, TDN.Constraints, TDA.Constraints, out PS);
                    rc_TP.PStat |= PS;

                    // A changed engine, charset or collation makes the table Modify, or Ren_Mdfy
                    // when it is also renamed; the Table flag is set only for an unchanged,
                    // non-renamed table, so a renamed pair never reaches Full.
                    if (TDN.engine != TDA.engine ||
                        string.Compare(TDN.Charset, TDA.Charset, true) != 0 ||
                        string.Compare(TDN.Collation, TDA.Collation, true) != 0)
                        TDN.Tag = TDN.Tag == StatusTag.Rename ? StatusTag.Ren_Mdfy : StatusTag.Modify;
                    else if (!bRename)
                        rc_TP.PStat |= PairStatus.Table;

                    TP[Idx] = rc_TP;

                    Idx++;

                } // if (lpks > -1)  // wenn der Tablename gefunden wurde

                // A new table gets a create script; its keys and constraints are tagged Add as
                // well so the later create-key and create-foreign-key passes include them.
                if (!bDone)
                {
                    TDN.Tag = StatusTag.Add;

                    // Add_Keys
                    foreach (KeyDef KD in TDN.Keys)
                    {
                        KD.Tag = StatusTag.Add;
                    }

                    // Add_Constraints
                    foreach (ConstraintDef CD in TDN.Constraints)
                    {
                        CD.Tag = StatusTag.Add;
                    }
                } // if (!bDone)


            } // Table_Pair der Datenbank neuer Strucktur sind zuende

            // Any old table no new table claimed is dropped unless Toolz.IstCstm marks it custom.
            foreach (TableDef TDA in TablesA)
            {
                if (TDA.Tag == StatusTag.None)              // wenn die DB-strukturen im TablepairArray noch nicht 
                {                                           // vorhanden sind, dröfen diese gelöscht werden
                    TDA.Tag = Toolz.IstCstm(TDA.Name) ? StatusTag.Cstm : StatusTag.Drop;
                }
            }

            // The array was sized for the larger side; it is trimmed to the Idx pairs actually
            // filled.
            if (TP.Length == Idx)
                return TP;

            Table_Pair[] TP2 = new Table_Pair[Idx];
            Array.Copy(TP, TP2, Idx);

            return TP2;
        }


        /// <summary>
        /// Pairs views by exact name; a pair whose algorithm, check option, security type and
        /// definition all agree gets tag Checked, otherwise the new view becomes Modify. Unpaired
        /// new views become Add, old ones still None become Drop or Cstm.
        /// </summary>
        private View_Pair[] CompareViews(ViewDef[] ViewsN, ViewDef[] ViewsA, DatabasePair DBdef)
        {
            string ViewName;
            bool bDone;
            int Idx = 0;
            int lpks;
            int lenN = ViewsN.Length, lenA = ViewsA.Length, maxlen = lenN;
            if (maxlen < lenA)
                maxlen = lenA;
            View_Pair[] VP = new View_Pair[maxlen];
            View_Pair rc_VP;
            foreach (ViewDef VDN in ViewsN)
            {
                ViewName = VDN.Name;
                
                DBdef.line_count++;

                bDone = false;
                lpks = dbDefA.sl_viewDef.IndexOfKey(ViewName);
                if (lpks > -1)  // Wenn der ViewName gefunden wurde
                {
                    ViewDef VDA = dbDefA.sl_viewDef.Values[lpks];
                    bDone = true;
                    VDN.Tag = StatusTag.Checked;
                    VDA.Tag = StatusTag.Checked;
                    rc_VP = VP[Idx];
                    rc_VP.N = VDN;
                    rc_VP.A = VDA;
                    rc_VP.Tag = StatusTag.None;
                    
                    if (VDN.algorithm == VDA.algorithm &&
                        VDN.check_option == VDA.check_option &&
                        VDN.security_type == VDA.security_type &&
                        VDN.definition == VDA.definition)
                        rc_VP.Tag = StatusTag.Checked;
                    else
                        VDN.Tag = StatusTag.Modify;

                    VP[Idx] = rc_VP;
                    Idx++;
                }

                if (!bDone)
                {
                    VDN.Tag = StatusTag.Add;
                }

            } // View_Pair der Datenbank neuer Strucktur sind zuende

            foreach (ViewDef VDA in ViewsA)
            {
                if (VDA.Tag == StatusTag.None)  // wenn die DB-strukturen im TablepairArray noch nicht 
                {                               // vorhanden sind, dröfen diese gelöscht werden
                    VDA.Tag = Toolz.IstCstm(VDA.Name) ? StatusTag.Cstm : StatusTag.Drop;
                }
            }

            if (VP.Length == Idx)
                return VP;

            View_Pair[] VP2 = new View_Pair[Idx];
            Array.Copy(VP, VP2, Idx);

            return VP2;
        }


        /// <summary>
        /// Runs the generated files on the old database through Generator2 with a progress bar,
        /// imports the stored reports when the run succeeded, and finally queries each old view
        /// once.
        /// </summary>
        public void DoUpdateDatabase(IProgressDialog ProgressLevel)
        {
            int NumOfFiles = max_scripts;
            // The FRM contents become one extra file after the numbered ones: with max_scripts 3
            // it is written as "_3.sql" and NumOfFiles becomes 4.
            if (!string.IsNullOrEmpty(formulare))
            {
                StreamWriter sw = new StreamWriter(UpdatePath + "_" + NumOfFiles.ToString() + ".sql", false, Encoding, 1024);
                sw.Write(formulare);
                sw.Close();
                NumOfFiles++;
            }

            string[] xf = new string[NumOfFiles];

            // The file list is in index order, which matches the order TabulaRasa split the script
            // into.
            for (int i = 0; i < NumOfFiles; i++)
                xf[i] = UpdatePath + "_" + i.ToString() + ".sql";

            using (var progress = ProgressLevel.UseIncrement(max_lines, "Zeilen", "werden verarbeitet"))
            {
                Generator2 A = new Generator2(dbConnectionAlt);
                A.max_zeilen = max_lines;
                // Only progress events with a null argument advance the bar.
                A.Progress += (sender, e) => 
                {
                    if (e == null)
                        progress.BeginIncrement(null);
                };
                // Parser events pass their value to support.DoAction; support is given the old
                // connection before the run starts.
                A.Parsing += ParserEvent_Handler;
                support.Datenbankverbindung = dbConnectionAlt;
                // Reports are imported only when Start_Update returns zero or more.
                if (A.Start_Update(new SortedList<string, string>(new StringIComparer<string>()), new string[0], xf) >= 0)
                {
                    if (xbrFiles.Length > 0)
                    {
                        XMLExport X = new XMLExport();
                        int ii;
                        for (ii = 0; ii < xbrFiles.Length; ii++)
                        {
                            X.ImportBericht(dbConnectionAlt, xbrFiles[ii]);
                        }
                    }   // if (xbrFiles.Length > 0)
                }   // if (A.Start_Update...
            }

            // Applies only to MySQL servers whose ServerVers is at least 5000000L and only when
            // the old definition has views.
            if (dbConnectionAlt.DbType == DB_TYPE.MySQL && dbConnectionAlt.ServerVers >= 5000000L && dbDefA.viewDef != null)
            {
                foreach (var vdf in dbDefA.viewDef)
                {
                    // WHERE false makes each query return a count without reading rows.
                    var sql = "SELECT COUNT(*) FROM `" + vdf.Name + "` WHERE false";
                    this.dbConnectionAlt.getSingleColumn(sql);
                }
            }
        }


        /// <summary>
        /// Finds the first field pair whose old field has the given name and removes it; does
        /// nothing when none matches.
        /// </summary>
        public void Drop_FieldPair(int TP_idx, FieldDef FD)
        {
            Table_Pair TP = tab_pairs[TP_idx];
            for (int i = 0; i < TP.FP.Length; i++)
            {
                if (TP.FP[i].A.Name == FD.Name)
                {
                    Drop_FieldPair(TP_idx, i);
                    return;
                }
            }
        }


        /// <summary>
        /// Undoes a field pairing: removes its mapping from both maps, makes the new field Add and
        /// the old field Drop (Cstm for custom names), and removes the pair from the table pair.
        /// </summary>
        public void Drop_FieldPair(int TP_idx, int FP_idx)
        {
            Table_Pair TP = tab_pairs[TP_idx];
            TP.A.Field_Mapping.Remove(TP.FP[FP_idx].A.Name);
            if (Tab_Field_Map.ContainsKey(TP.A.Name))
                Tab_Field_Map[TP.A.Name].Remove(TP.FP[FP_idx].A.Name);
            FieldDef FD = TP.FP[FP_idx].N;
            FD.Old_Name = "";
            FD.Tag = Toolz.IstCstm(FD.Name) ? StatusTag.Cstm : StatusTag.Add;

            FD = TP.FP[FP_idx].A;
            FD.Tag = Toolz.IstCstm(FD.Name) ? StatusTag.Cstm : StatusTag.Drop;

            int Len = TP.FP.Length -1;
			
			// Removal moves the last pair into the freed slot, so order is not kept; removing
			// index 0 from [p0, p1, p2] leaves [p2, p1].
			if (FP_idx != Len)
                TP.FP[FP_idx] = TP.FP[Len];

			Field_Pair[] FP = new Field_Pair[Len];
            if (Len > 0)
                Array.Copy(TP.FP, FP, Len);
            TP.FP = FP;
            tab_pairs[TP_idx] = TP;
            
            // The table's entry is removed from Tab_Field_Map once its field map is empty.
            if (Tab_Field_Map.ContainsKey(TP.A.Name) && Tab_Field_Map[TP.A.Name].Count == 0)
                Tab_Field_Map.Remove(TP.A.Name);
        }


        /// <summary>
        /// Finds the first table pair whose old table has the given name and removes it; does
        /// nothing when none matches.
        /// </summary>
        public void Drop_TablePair(TableDef TD)
        {
            for (int i = 0; i < tab_pairs.Length; i++)
            {
                if (tab_pairs[i].A.Name == TD.Name)
                {
                    Drop_TablePair(i);
                    return;
                }
            }
        }


        /// <summary>
        /// Undoes a table pairing: removes the rename from Table_Mapping, makes the new table Add
        /// with no old name and the old table Drop (Cstm for custom names), and removes the pair
        /// with the same move-last-into-slot step as Drop_FieldPair.
        /// </summary>
        public void Drop_TablePair(int TP_idx)
        {
            Table_Mapping.Remove(tab_pairs[TP_idx].A.Name);
            tab_pairs[TP_idx].N.Old_Name = "";
            tab_pairs[TP_idx].N.Tag = StatusTag.Add;

            TableDef TD = tab_pairs[TP_idx].A;
            TD.Tag = Toolz.IstCstm(TD.Name) ? StatusTag.Cstm : StatusTag.Drop;

            int Len = tab_pairs.Length - 1;
            if (TP_idx != Len)
                tab_pairs[TP_idx] = tab_pairs[Len];
  
            Table_Pair[] TP = new Table_Pair[Len];
            if (Len > 0)
                Array.Copy(tab_pairs, TP, Len);
            tab_pairs = TP;
        }


        /// <summary>
        /// Writes a text report listing, for every referenced table and column set of the new
        /// definition, which tables point at it and through which columns.
        /// </summary>
        public void ExportForeignKeys(string Filename)
        {
            SortedList<string, SortedList<string, List<string>>> FKeyList = new SortedList<string, SortedList<string, List<string>>>(150, new StringIComparer<string>());

            string tmp;
            string fKeyNames;

            List<string> ForeignKeys;
            SortedList<string, List<string>> FKeys;

            StreamWriter sw;
            int len;
            foreach (TableDef TDN in dbDefN.tblDef)
            {
                foreach (ConstraintDef CD in TDN.Constraints)
                {
                    tmp = "";
                    foreach (string s in CD.RefColumns)
                    {
                        if (tmp == "")
                            tmp = s;
                        else
                            tmp += "," + s;
                    }
                    // Groups are keyed as "table (col1,col2)" so constraints referencing the same
                    // columns of one table end up together.
                    tmp = CD.RefTable + " (" + tmp + ")";

                    if (FKeyList.ContainsKey(tmp))
                    {
                        FKeys = FKeyList[tmp];
                        if (FKeys.ContainsKey(TDN.Name))
                            ForeignKeys = FKeys[TDN.Name];
                        else
                        {
                            ForeignKeys = new List<string>(5);
                            FKeys.Add(TDN.Name, ForeignKeys);
                        }
                        if (CD.ForKeyColumns.Length == 1)
                            fKeyNames = CD.ForKeyColumns[0];
                        else
                        {
                            fKeyNames = "(";
                            foreach (string s in CD.ForKeyColumns)
                            {
                                if (fKeyNames == "(")
                                    fKeyNames = s;
                                else
                                    fKeyNames += "," + s;
                            }
                            fKeyNames += ")";
                        }
                        ForeignKeys.Add(fKeyNames);
                    }
                    else
                    {
                        // The first constraint of a group records only its first foreign column.
                        ForeignKeys = new List<string>(5);
                        ForeignKeys.Add(CD.ForKeyColumns[0]);

                        FKeys = new SortedList<string, List<string>>(16, new StringIComparer<string>());
                        FKeys.Add(TDN.Name, ForeignKeys);

                        FKeyList.Add(tmp, FKeys);
                    }
                }

            }

            // When the file cannot be opened a message is shown and nothing is written.
            try
            {
                sw = new StreamWriter(Filename, false, Encoding, 1024);
            }
            catch (Exception ex)
            {
                VerweisManager.SendMessage("Die Datei '" + Filename + "' kann nicht zum Schreiben geöffnet werden.\r(" + ex.Message + ")");
                return;
            }

            foreach (KeyValuePair<string, SortedList<string, List<string>>> item in FKeyList)
            {
                tmp = item.Key.ToString() + ":";
                sw.WriteLine(tmp);
                foreach (KeyValuePair<string, List<string>> ssource in item.Value)
                {
                    // The table name is printed once per list; later entries are indented by its
                    // width, e.g. table "kunde" gives the prefix "kunde  " of 7 characters, so the
                    // following lines start 7 spaces further in.
                    len = 0;
                    foreach (string s in ssource.Value)
                    {
                        if (len == 0)
                        {
                            tmp = ssource.Key.ToString() + "  ";
                            len = tmp.Length;
                            tmp += s;
                            sw.WriteLine("\t\t" + tmp.PadLeft(tmp.Length, ' '));
                        }
                        else
                        {
                            tmp = s;
                            sw.WriteLine("\t\t" + tmp.PadLeft(len + tmp.Length, ' '));
                        }
                    }
                }
                sw.WriteLine();
            }

            sw.Close();
        }


        /// <summary>
        /// Returns the index of the first constraint pair whose new constraint references TableName
        /// and lists KeyName among its referenced columns, or -1.
        /// </summary>
        private int FindConstrKey(Constraint_Pair[] C_pairs, string TableName, string KeyName)
        {
            int idx = 0;
            ConstraintDef CD;
            foreach (Constraint_Pair CP in C_pairs)
            {
                CD = CP.N;
                if (CD.RefTable == TableName)
                {
                    foreach (string key in CD.RefColumns)
                    {
                        if (key == KeyName)
                        {
                            return idx;
                        }
                    }
                }
                idx++;
            }
            return -1;
        }


        /// <summary>
        /// Returns the first index after StartIdx whose new constraint references TableName with
        /// exactly KeyNames_Str as referenced columns and has no referenced key tagged Checked, or
        /// -1. Callers pass the previous result back in to walk all matches.
        /// </summary>
        private int FindConstrKey_Str(Constraint_Pair[] C_pairs, string TableName, string KeyNames_Str, bool bOld, int StartIdx)
        {
            int idx = 0;
            ConstraintDef CD;
            foreach (Constraint_Pair CP in C_pairs)
            {
                // Passing -1 starts at index 0; with matches at 1 and 3, calls with -1, 1 and 3
                // return 1, 3 and -1.
                if (idx <= StartIdx)
                {
                    idx++;
                    continue;
                }

                CD = CP.N;

                if (CD.RefTable == TableName)
                {
                    if (KeyNames_Str == CD.RefColumns_Str)
                    {
                        bool bChecked = false;
                        foreach (KeyDef KD in CD.ref_r_key)
                        {
                            if (KeyNames_Str == CD.RefColumns_Str && KD.Tag == StatusTag.Checked)
                            {
                                bChecked = true;
                                break;
                            }
                        }

                        if (!bChecked) { return idx; }
                    }
                }
                idx++;
            }
            return -1;
        }


        /// <summary>
        /// Writes Table_Mapping and Tab_Field_Map to the TFM file: a header, then both maps
        /// serialized in that order and compressed. Errors are only shown as a message.
        /// </summary>
        private void Mapping_SaveStream()
        {
            try
            {
                MemoryStream MS = new MemoryStream();
                Toolz.SchreibeMagischenKopf(ref MS);
                // Each header entry is a section letter followed by a format byte; the loader
                // reads these pairs as PosLengths and expects 2 for the generic SortedList form
                // written here.
                MS.WriteByte((byte)'t');
                MS.WriteByte(2);
                MS.WriteByte((byte)'f');
                MS.WriteByte(2);
                
                Toolz.SchreibeKopfGröße(ref MS);
                byte[] Kopf = MS.ToArray();

                MS = new MemoryStream();
                BinaryFormatter BF = new BinaryFormatter();
                // The order matters: the loader deserializes the 't' section first and the 'f'
                // section after it.
                BF.Serialize(MS, Table_Mapping);
                BF.Serialize(MS, Tab_Field_Map);

                Toolz.Komprimiere(MS, Kopf, Toolz.LadeUpdateDatei(Version, "TFM", true));

                MS.Close();
            }
            catch (Exception ex)
            {
                VerweisManager.SendMessage(ex.Message);
            }
        }


        /// <summary>
        /// Builds or loads the new definition, optionally fills default collations, and runs the
        /// duplicate-key check.
        /// </summary>
        public void NewDB_LoadStream(IProgressDialog ProgressLevel, bool BLoadStream, bool BSaveStream)
        {
            bool BObjectsAreOk = false;
            Version rc_v;
            DbConnection dbDB;

            if (!bAutopilot)
            {
                dbDB = dbConnectionNeu;
                db_neu = dbDB.Database;

                // Outside autopilot and without a stored stream, the reference database must
                // already carry the target version, otherwise ApplicationException reports both
                // versions.
                if (!BLoadStream)
                {
                    rc_v = VersionHelper.TryParse(dbDB.gettext("SELECT aZephirVersion FROM mandant"), false);
                    if (rc_v != Version)
                        throw new ApplicationException("Verschiedene Version:\r   DB = '" + (rc_v == null ? null : VersionHelper.Format(rc_v, false, '.')) + "'\r   Angefordert = '" + VersionHelper.Format(Version, false, '.') + "'");
                }
            }

            dbDefN = new DatabaseDef();

            if (BLoadStream)
            {
                // LoadStream returning 0 counts as success; any other result falls back to reading
                // the structure from the connection.
                if (dbDefN.LoadStream(Version, "N") == 0)
                    BObjectsAreOk = true;
            }

            if (!BObjectsAreOk)
            {
                dbDefN.Build(ProgressLevel, dbConnectionNeu, _SQL);
            }

            if (AutoCollation)
                UpdateCollation();

            CheckDuplicateKeys();

            // A stream is saved only when the definition was just built and saving was requested.
            if (!BObjectsAreOk && BSaveStream)
                dbDefN.SaveStream(Version, "N");
        }


        /// <summary>
        /// Bestimmt die Version des zu aktualisierenden Systems
        /// </summary>
        public Version OldDB_LoadStream(IProgressDialog ProgressLevel, bool BLoadStream, bool BSaveStream)
        {
            // The local Version hides the readonly field of the same name, so the A stream file is
            // looked up under the old database's version and that version is returned.
            Version Version = null;
            db_alt = dbConnectionAlt.Database;
            // The null-coalescing throw turns an unparsable or missing version into an exception,
            // so every failure reaches the same prompt; OK continues with a null version, Cancel
            // throws ApplicationException.
            try { Version = VersionHelper.TryParse(dbConnectionAlt.gettext("SELECT aZephirVersion FROM mandant"), false) ?? throw new Exception(); }
            catch { if (VerweisManager.SendMessage_OBSOLETE("Keine alte Version gefunden", "Versionsfehler", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel) throw new ApplicationException("Versionsfehler"); }

            bool BObjectsAreOk = false;
            dbDefA = new DatabaseDef();

            if (BLoadStream)
            {
                if (dbDefA.LoadStream(Version, "A") == 0)
                    BObjectsAreOk = true;
            }

            if (!BObjectsAreOk)
            {
                dbDefA.Build(ProgressLevel, dbConnectionAlt, _SQL);
                // A freshly built definition gets each table's Field_Mapping from Tab_Field_Map.
                Refresh_FieldMapping();
            }

            // Every old constraint's referenced-table data is refreshed from the old table list,
            // whether loaded or built.
            foreach (TableDef TDA in dbDefA.tblDef)
            {
                foreach (ConstraintDef CD in TDA.Constraints)
                {
                    CD.Update_R_Table(dbDefA.sl_tblDef);
                }
            }

            if (!BObjectsAreOk && BSaveStream)
            {
                try
                {
                    // Only the table array is stored, compressed without a header.
                    BinaryFormatter BF = new BinaryFormatter();
                    MemoryStream MS = new MemoryStream();
                    BF.Serialize(MS, dbDefA.tblDef);
                    Toolz.Komprimiere(MS, null, Toolz.LadeUpdateDatei(Version, "A", false));
                    MS.Close();
                }
                catch (Exception ex)
                {
                    VerweisManager.SendMessage(ex.Message);
                }
            }
            return Version;
        }


        public void Optimize()
        {
        }


        /// <summary>
        /// Points each old table's Field_Mapping at its list in Tab_Field_Map, or clears it when
        /// the table has no entry.
        /// </summary>
        public void Refresh_FieldMapping()
        {
            int idx = 0;
            foreach (TableDef TD in dbDefA.tblDef)
            {
                int Pos = Tab_Field_Map.IndexOfKey(TD.Name);
                // The table receives the same list object as Tab_Field_Map, so later additions
                // through either reference show up in both.
                if (Pos > -1)
                    dbDefA.tblDef[idx].Field_Mapping = Tab_Field_Map.Values[Pos];
                else
                    dbDefA.tblDef[idx].Field_Mapping.Clear();
                idx++;
            }
        }


        /// <summary>
        /// Stores the edited scripts and the current rename mappings in the metadata database:
        /// saves zdtScripts, reloads scripts, then adds or updates tabellen_zuo and felder_zuo rows
        /// and deletes the rows this run did not mark. Any exception is shown as a message and
        /// stops the rest.
        /// </summary>
        public void SaveZ()
        {
            try
            {
                zdtScripts.Update();

                // The array is cleared first so positions deleted in the table do not keep their
                // old statements.
                for (int i = 0; i < scripts.Length; i++)
                    scripts[i] = null;

                zdtScripts.First();
                while (!zdtScripts.EOF)
                {
                    scripts[zdtScripts.GetInt32("Position")] = zdtScripts.GetString("Statements");
                    zdtScripts.Next();
                };

                int f_pk = zdtTab.GetOrdinal("UpdateID");
                int f_aName = zdtTab.GetOrdinal("aName");
                int f_aName_Neu = zdtTab.GetOrdinal("aName_Neu");
                int NewPos;
                int TableID;
                string TableName;
                string FieldName;
                ZephirDataTable zdtFelder;

                foreach (Table_Pair TP in tab_pairs)
                {
                    TableName = TP.A.Name;
                    NewPos = Table_Mapping.IndexOfKey(TableName);
                    // A table gets a tabellen_zuo row when it is renamed or has field mappings.
                    if (NewPos > -1 || TP.A.Field_Mapping.Count > 0)
                    {
                        if (!zdtTab.LocateEx("aName", TableName))
                        {
                            zdtTab.AddRow();
                            zdtTab[f_aName] = TableName;
                            zdtTab[f_aName_Neu] = NewPos == -1 ? "" : Table_Mapping[TableName];
                            // A new row is linked to the current updates row.
                            zdtTab[f_pk] = zdtUpd.GetInt32("UpdateID");
                        }
                        else
                        {
                            if (zdtTab.GetString(f_aName) != TableName)
                                zdtTab[f_aName] = TableName;
                            if (NewPos > -1 && zdtTab.GetString(f_aName_Neu) != Table_Mapping[TableName].ToString())
                                zdtTab[f_aName_Neu] = Table_Mapping[TableName];
                        }

                        zdtTab["Exists"] = 1;

                        if (TP.A.Field_Mapping.Count > 0)
                        {
                            // A new row is written first, then its first column is read as TableID
                            // for the felder_zuo query.
                            if (zdtTab.IsNew())
                                zdtTab.Update();
                            TableID = zdtTab.GetInt32(0);
                            // The field rows are opened with an extra Exists column; every mapping
                            // marks its row, and unmarked rows are deleted below.
                            zdtFelder = new ZephirDataTable(dbConnectionUpdate, "felder_zuo", "SELECT * FROM felder_zuo WHERE TabelleID=" + TableID, new ColumnDescriptor[] { new ColumnDescriptor("Exists", "Byte") }, new string[] { "FeldID" });

                            foreach (var pk in TP.A.Field_Mapping.Keys)
                            {
                                FieldName = pk;

                                if (!zdtFelder.LocateEx("aName", FieldName))
                                {
                                    zdtFelder.AddRow();
                                    zdtFelder["TabelleID"] = TableID;
                                    zdtFelder["aName"] = FieldName;
                                    zdtFelder["aName_Neu"] = TP.A.Field_Mapping[FieldName];
                                }
                                else
                                {
                                    if (zdtFelder.GetString("aName") != FieldName)
                                        zdtFelder["aName"] = FieldName;
                                    string tmp = TP.A.Field_Mapping[FieldName].ToString();
                                    if (zdtFelder.GetString("aName_Neu") != tmp)
                                        zdtFelder["aName_Neu"] = tmp;
                                }
                                zdtFelder["Exists"] = 1;
                            }
                            // überflüssige Felder
                            zdtFelder.Last();
                            // Walks backwards from the last row; only kept rows call Prior, so
                            // after DeleteRow the loop checks the row the cursor lands on.
                            while (!zdtFelder.BOF)
                            {
                                if (zdtFelder.GetValue("Exists") == null)
                                    zdtFelder.DeleteRow();
                                else
                                    zdtFelder.Prior();
                            }
                            if (zdtFelder.IsTableModified())
                                zdtFelder.Update();
                        }
                    }
                    else
                    {
                        // überflüssige DatensätzeFelder
                        if (zdtTab.LocateEx("aName", TableName))
                        {
                            // A table without mappings loses all its field rows; its table row is
                            // deleted right away when it has no new name.
                            dbConnectionUpdate.nonquery("DELETE FROM felder_zuo WHERE TabelleID=" + zdtTab.GetString("TabelleID"));
                            if (zdtTab.GetString("aName_Neu") == "")
                                zdtTab.DeleteRow();
                        }
                    }
                }

                // überflüssige DatensätzeTabellen
                zdtTab.Last();
                // Table rows not marked Exists in this pass are removed the same way as the field
                // rows.
                while (!zdtTab.BOF)
                {
                    if (zdtTab.GetValue("Exists") == null)
                        zdtTab.DeleteRow();
                    else
                        zdtTab.Prior();
                }
                if (zdtTab.IsTableModified())
                    zdtTab.Update();

                // The stream files are rewritten only when this run did not load them from streams
                // and saving N is enabled.
                if (!bDeserializeN && bSaveStreamN)
                {
                    dbDefN.SaveStream(Version, "N");
                    Mapping_SaveStream();
                    Script_SaveStream();
                    XBR_SaveStream();
                }
            }
            catch (Exception ex)
            {
                VerweisManager.SendMessage(ex.Message, "Fehler");
            }
        }


        /// <summary>
        /// Loads scripts and rename mappings, first from the metadata database and then, when
        /// enabled, from the TFM, SCR, FRM and XBR stream files, which replace them on success. If
        /// no stream was loaded and saving is enabled, the stream files are written from the
        /// database contents.
        /// </summary>
        public void Scipts_n_Mapping_LoadStream()
        {
            if (dbConnectionUpdate != null)
            {
                // Table_Mapping:
                zdtUpd = new ZephirDataTable(dbConnectionUpdate, "updates", "SELECT * FROM updates WHERE aVersion='" + VersionHelper.Format(Version, false, '.') + "'", null, new string[] { "UpdateID" });
                // A missing updates row for this version is inserted with editor 'auto' and then
                // read back.
                if (zdtUpd.RowCount==0)
                {
                    dbConnectionUpdate.nonquery("INSERT INTO updates (aVersion, aBearbeiter, dateAngelegt) VALUES ('"+ VersionHelper.Format(Version,false, '.')+ "', 'auto', CURRENT_TIMESTAMP)");
                    zdtUpd = new ZephirDataTable(dbConnectionUpdate, "updates", "SELECT * FROM updates WHERE aVersion='" + VersionHelper.Format(Version, false, '.') + "'", null, new string[] { "UpdateID" });
                }
                zdtScripts = new ZephirDataTable(dbConnectionUpdate, "scripts", "SELECT * FROM scripts WHERE UpdateID=" + zdtUpd.GetString("UpdateID"), null, new string[] { "ScriptID" });
                zdtScripts.First();
                while (!zdtScripts.EOF)
                {
                    scripts[zdtScripts.GetInt32("Position")] = zdtScripts.GetString("Statements");
                    zdtScripts.Next();
                }

                zdtTab = new ZephirDataTable(dbConnectionUpdate, "tabellen_zuo", "SELECT * FROM tabellen_zuo WHERE UpdateID=" + zdtUpd.GetString("UpdateID"), new ColumnDescriptor[] { new ColumnDescriptor("Exists", "Byte") }, new string[] { "TabelleID" });
                Tab_Field_Map = new SortedList<string, SortedList<string, string>>(zdtTab.RowCount, new StringIComparer<string>());
                Table_Mapping = new SortedList<string, string>(new StringIComparer<string>());
                SortedList<string, string> TabFieldMap;
                string pri, sec;
                int TableID;
                ZephirDataTable zdtFelder;
                zdtTab.First();
                while (!zdtTab.EOF)
                {
                    pri = zdtTab.GetString("aName"); sec = zdtTab.GetString("aName_Neu");
                    // Only rows with a new name go into Table_Mapping; rows with an empty new name
                    // still contribute field mappings.
                    if (sec != "") Table_Mapping.Add(pri, sec);
                    TableID = zdtTab.GetInt32(0);
                    
                    zdtFelder = new ZephirDataTable(dbConnectionUpdate, "felder_zuo", "SELECT * FROM felder_zuo WHERE TabelleID=" + TableID.ToString(), null, new string[] { "FeldID" });
                    // Tables without felder_zuo rows get no Tab_Field_Map entry.
                    if (zdtFelder.RowCount > 0)
                        TabFieldMap = new SortedList<string, string>(zdtFelder.RowCount, new StringIComparer<string>());
                    else
                    {
                        zdtTab.Next();
                        continue;
                    }
                    zdtFelder.First();
                    while (!zdtFelder.EOF)
                    {
                        TabFieldMap.Add(zdtFelder.GetString("aName"), zdtFelder.GetString("aName_Neu"));
                        zdtFelder.Next();
                    }
                    // A second row for the same old table name is ignored; the first one's fields
                    // are kept.
                    try { Tab_Field_Map.Add(pri, TabFieldMap); } catch { ; }             
                    zdtTab.Next();
                }
            }
            if (bLoadStreamN)
            {
                SortedList<string, string> T_Map = null;
                SortedList<string, SortedList<string, string>> TF_Map = null;
                try
                {
                    IFormatter BF = new BinaryFormatter();
                    ((BinaryFormatter)BF).Binder = new UpdateDeserializationBinder();
                    
                    Dictionary<char, byte> PosLengths;
                    MemoryStream MS = Toolz.VorbereiteStream(Toolz.LadeUpdateDatei(Version, "TFM", false), out PosLengths);

                    // The 't' section: missing gives an empty map, format below 2 is a non-generic
                    // SortedList copied entry by entry, format 2 is the generic map as written by
                    // Mapping_SaveStream.
                    char key = 't';
                    if (!PosLengths.ContainsKey(key))
                        T_Map = new SortedList<string, string>(new StringIComparer<string>());
                    else
                    {
                        if (2 > PosLengths[key])
                        {
                            SortedList bf = BF.Deserialize(MS) as SortedList;
                            T_Map = new SortedList<string, string>(bf.Count, new StringIComparer<string>());
                            foreach (string slKey in bf.Keys)
                            {
                                T_Map.Add(slKey, (string)bf[slKey]);
                            }
                        }
                        else if (2 == PosLengths[key])
                            T_Map = BF.Deserialize(MS) as SortedList<string, string>;
                    }

                    // The 'f' section is read from the stream VorbereiteStream returns for the
                    // remaining data.
                    MemoryStream xMS = Toolz.VorbereiteStream(MS);

                    key = 'f';
                    if (!PosLengths.ContainsKey(key))
                        TF_Map = new SortedList<string, SortedList<string, string>>();
                    else
                    {
                        if (2 > PosLengths[key])
                        {
                            SortedList bf = BF.Deserialize(xMS) as SortedList;
                            TF_Map = new SortedList<string, SortedList<string, string>>(bf.Count, new StringIComparer<string>());
                            foreach (string slKey in bf.Keys)
                            {
                                SortedList x = bf[slKey] as SortedList;
                                // Inner field maps converted from the old format are created
                                // without the StringIComparer that the outer map uses.
                                SortedList<string, string> rt = new SortedList<string, string>(x.Count);
                                foreach (string slKey2 in x.Keys)
                                {
                                    rt.Add(slKey2, (string)x[slKey2]);
                                }
                                TF_Map.Add(slKey, rt);
                            }
                        }
                        else if (2 == PosLengths[key])
                            TF_Map = BF.Deserialize(xMS) as SortedList<string, SortedList<string, string>>;
                    }

                    MS.Close();
                    xMS.Close();

                    // The SCR file replaces the whole scripts array, including its length.
                    using (MemoryStream xMSET = Toolz.Dekomprimiere(Toolz.LadeUpdateDatei(Version, "SCR", false), out PosLengths))
                    {
                        scripts = (string[])BF.Deserialize(xMSET);
                        int cnt =0;
                        if (scripts[4] != null)
                        {
                            StringReader sr = new StringReader(scripts[4]);
                            while (sr.ReadLine() != null)
                                cnt++;
                        }
                    }
                    if (File.Exists(Toolz.LadeUpdateDatei(Version, "FRM", false)))
                    {
                        using (MemoryStream xMSET = Toolz.Dekomprimiere(Toolz.LadeUpdateDatei(Version, "FRM", false), out PosLengths))
                        {
                            key = 'o';
                            // The FRM text is accepted only when its 'o' entry carries format 2,
                            // and is decoded with Encoding.Default rather than the 1252 Encoding
                            // field.
                            if (!PosLengths.ContainsKey(key) ||
                                (PosLengths.ContainsKey(key) && 2 != PosLengths[key]))
                            {
                                formulare = "";
                                // stream ist nicht lesbar...
                            }
                            else
                                formulare = Encoding.Default.GetString(xMSET.ToArray());
                        }
                    }
                    else
                        formulare = "";
                        

                    if (File.Exists(Toolz.LadeUpdateDatei(Version, "XBR", false)))
                    {
                        using (MemoryStream xMSET = Toolz.Dekomprimiere(Toolz.LadeUpdateDatei(Version, "XBR", false), out PosLengths))
                        {
                            key = 'b';
                            // The XBR file is read when its 'b' entry is missing or 1, the value
                            // XBR_SaveStream writes; any other value leaves no reports.
                            if (!PosLengths.ContainsKey(key) ||
                                (PosLengths.ContainsKey(key) && 1 == PosLengths[key]))
                            {
                                xbrFiles = (string[])BF.Deserialize(xMSET);

                            }
                            else
                                xbrFiles = new string[0];
                        }
                    }
                    else
                        xbrFiles = new string[0];

                    // Set only after all files were processed; on an exception the maps are not
                    // replaced, though scripts, formulare or xbrFiles may already hold stream
                    // values.
                    bDeserializeN = true;
                }
                catch (Exception ex)
                {
                    VerweisManager.SendMessage(ex.Message);
                    bDeserializeN = false;
                }

                if (bDeserializeN)
                {
                    this.Table_Mapping = T_Map;
                    this.Tab_Field_Map = TF_Map;
                }
            }
            // When nothing came from streams, the mappings and scripts just read from the database
            // are written as stream files, and the reports are read from the xbr table and written
            // too.
            if (!bDeserializeN && bSaveStreamN)
            {
                Mapping_SaveStream();
                Script_SaveStream();

                ZephirDataTable zdt = new ZephirDataTable(dbConnectionUpdate, "xbr", "SELECT * FROM xbr WHERE UpdateID=" + zdtUpd.GetString("UpdateID"), null, new string[] { "XBRID" });
                xbrFiles = new string[zdt.RowCount];
                zdt.First(); int cnt = 0;
                while (!zdt.EOF)
                {
                    xbrFiles[cnt] = zdt.GetString("XML");

                    zdt.Next();
                    cnt++;
                }
                XBR_SaveStream();
            }
        }


        /// <summary>
        /// Writes the scripts array to the SCR file behind a header with section 's', format 1;
        /// errors are only shown as a message.
        /// </summary>
        private void Script_SaveStream()
        {
            try
            {
                MemoryStream MS = new MemoryStream();

                Toolz.SchreibeMagischenKopf(ref MS);
                MS.WriteByte((byte)'s');
                MS.WriteByte(1);
                Toolz.SchreibeKopfGröße(ref MS);
                byte[] Kopf = MS.ToArray();

                MS = new MemoryStream();
                BinaryFormatter BF = new BinaryFormatter();
                BF.Serialize(MS, scripts);

                Toolz.Komprimiere(MS, Kopf, Toolz.LadeUpdateDatei(Version, "SCR", true));

                MS.Close();
            }
            catch (Exception ex)
            {
                VerweisManager.SendMessage(ex.Message);
            }
        }


        /// <summary>
        /// Compares both structures and, when they differ, writes the update script into
        /// max_scripts files and sets max_lines. Returns true when the structures are equal and no
        /// files are written, false after writing.
        /// </summary>
        public bool TabulaRasa(IProgressDialog ProgressLevel, bool BFirstRun)
        {
            this.max_lines = 0;

            // The first run loads both definitions; in autopilot the new side is always read from
            // its stream and never saved.
            if (BFirstRun)
            {
                if (bAutopilot)
                    NewDB_LoadStream(ProgressLevel, true, false);
                else
                    NewDB_LoadStream(ProgressLevel, bLoadStreamN, bSaveStreamN);

                version_alt = OldDB_LoadStream(ProgressLevel, bLoadStreamA, bSaveStreamA);
            }
            else
            {
                // Later runs reset the tags, because every Compare* method turns whatever is still
                // None into Drop or Cstm and skips old constraints already Checked.
                foreach (TableDef TD_A in dbDefA.tblDef) { TD_A.Reset(); }
                foreach (TableDef TD_N in dbDefN.tblDef) { TD_N.Reset(); }
            }

            if (dbDefN.tblDef != null && dbDefA.tblDef != null)
                tab_pairs = CompareTables(dbDefN.tblDef, dbDefA.tblDef, this);
            
            if (dbDefN.viewDef != null && dbDefA.viewDef != null)
                view_pairs = CompareViews(dbDefN.viewDef, dbDefA.viewDef, this);

            bAllEqual = true;

            if (tab_pairs != null)
            {
                // Any added or dropped table makes the counts differ and rules out equality before
                // the pairs are examined.
                bAllEqual &= (tab_pairs.Length == dbDefA.tblDef.Length) && (dbDefA.tblDef.Length == dbDefN.tblDef.Length);
            }
            if (view_pairs != null)
            {
                bAllEqual &= (view_pairs.Length == dbDefA.viewDef.Length) && (dbDefA.viewDef.Length == dbDefN.viewDef.Length);
            }

            if (bAllEqual)
            {
                foreach (Table_Pair TP in tab_pairs)
                {
                    if (TP.PStat != PairStatus.Full)
                    {
                        bAllEqual = false;
                        break;
                    }
                }

                if (bAllEqual && view_pairs != null)
                {
                    foreach (View_Pair VP in view_pairs)
                    {
                        if (VP.Tag != StatusTag.Checked)
                        {
                            bAllEqual = false;
                            break;
                        }
                    }
                }
            }


            if (bAllEqual)
            {
                // Only the bare UpdatePath name is removed; numbered files from an earlier run are
                // left in place.
                if (System.IO.File.Exists(UpdatePath))
                {
                    try 
                    {
                        System.IO.File.SetAttributes(UpdatePath, FileAttributes.Normal);
                        System.IO.File.Delete(UpdatePath);
                    }
                    catch { }
                }
                return true;
            }
            


            string aString;
            string TableName;
            string NewTable;
            string FieldName;
            int DBIdx;
            int idx = -1;

            // First propagation: a changed field marks every key pair whose new key uses that
            // column as Not_Equal and both keys Modify, and clears the Fields and KeyIdx flags.
            // Changes are written through tab_pairs[idx] and TP.KP[DBIdx] by index.
            foreach (Table_Pair TP in tab_pairs)
            {
                line_count++;
                idx++;

                if (TP.PStat != PairStatus.Full)
                {
                    foreach (Field_Pair FP in TP.FP)
                    {
                        if (FP.Tag != StatusTag.Equal)
                        {
                            // Schlüssel, die verändert wurden, berücksichtigen
                            DBIdx = 0;
                            FieldName = FP.N.Name;
                            foreach (Key_Pair KP in TP.KP)
                            {
                                foreach (string key in KP.N.Columns)
                                {
                                    if (key == FieldName)
                                    {
                                        TP.KP[DBIdx].Tag = StatusTag.Not_Equal;
                                        KP.N.Tag = StatusTag.Modify;
                                        KP.A.Tag = StatusTag.Modify;
                                        tab_pairs[idx].PStat &= ~(PairStatus.Fields | PairStatus.KeyIdx);
                                    }
                                }
                                DBIdx++;
                            }
                        }
                    }
                }
            }


            // Second propagation: for each changed key, all tables are searched for foreign keys
            // that reference this table with the same column string; each hit becomes Modify on
            // both sides and clears Constr.
            foreach (Table_Pair TP in tab_pairs)
            {
                if (TP.PStat != PairStatus.Full)
                {
                    foreach (Key_Pair KP in TP.KP)
                    {
                        if (KP.Tag != StatusTag.Equal)
                        {
                            // Bedingungen, die auch verändert wurden, berücksichtigen

                            TableName = TP.N.Name;
                            idx = -1;

                            foreach (Table_Pair TP2 in tab_pairs)
                            {
                                idx++;
                                DBIdx = -1;
                                // FindConstrKey_Str gets the previous hit as start index, so the
                                // do-while visits every matching constraint of TP2 once and stops
                                // at -1.
                                do
                                {
                                    DBIdx = FindConstrKey_Str(TP2.CP, TableName, KP.N.Columns_Str, false, DBIdx);
                                    if (DBIdx > -1)
                                    {
                                        TP2.CP[DBIdx].N.Tag = StatusTag.Modify;
                                        TP2.CP[DBIdx].A.Tag = StatusTag.Modify;
                                        TP2.CP[DBIdx].Tag = StatusTag.Not_Equal;
                                        tab_pairs[idx].PStat &= ~PairStatus.Constr;
                                    }
                                }
                                while (DBIdx != -1);
                            }
                        }
                    }



                    // Old keys that are dropped or modified invalidate foreign keys referencing
                    // them: those constraints are rebuilt as Drop on the old side and Add on the
                    // new side.
                    foreach (KeyDef KD in TP.A.Keys)
                    {
                        if (KD.Tag == StatusTag.Drop || KD.Tag == StatusTag.Modify)
                        {
                            NewTable = TP.N.Name;
                            idx = -1;

                            foreach (Table_Pair tb_P in tab_pairs)
                            {
                                idx++;
                                DBIdx = FindConstrKey_Str(tb_P.CP, NewTable, KD.Columns_Str, true, -1);
                                if (DBIdx > -1)
                                {
                                    tb_P.CP[DBIdx].A.Tag = StatusTag.Drop;
                                    tb_P.CP[DBIdx].N.Tag = StatusTag.Add;
                                    tb_P.CP[DBIdx].Tag = StatusTag.Not_Equal;
                                    tab_pairs[idx].PStat &= ~PairStatus.Constr;
                                }
                            }

                            // The table's own Equal constraints are rebuilt too when none of the
                            // old side's foreign keys is Checked and their foreign columns include
                            // the key's first column.
                            foreach (Constraint_Pair cs_P in TP.CP)
                            {
                                if (cs_P.Tag == StatusTag.Equal)
                                {
                                    bool checked_ = false;
                                    foreach (KeyDef fk in cs_P.A.ref_f_key)
                                    {
                                        if (fk.Tag == StatusTag.Checked)
                                        {
                                            checked_ = true;
                                            break;
                                        }
                                    }

                                    if (!checked_)
                                    {
                                        foreach (string key in cs_P.A.ForKeyColumns)
                                        {
                                            if (key == KD.Columns[0])
                                            {
                                                cs_P.A.Tag = StatusTag.Drop;
                                                cs_P.N.Tag = StatusTag.Add;
                                            }
                                        }
                                    }
                                }
                            }

                        } // if (KD.Tag == StatusTag.Drop)
                    } // next 

                } // if (TP.PStat != PairStatus.Full)

            } // next TP

            // The output lists are rebuilt from scratch on every run that generates a script.
            slx_plus.Clear();
            slx_minus.Clear();
            script.Clear();
            StringBuilder Gen_Script = new StringBuilder(512);

            // =======================================

            Gen_Script.Append("-- Updatescript: ");
            Gen_Script.Append(dbConnectionAlt.Database);
            Gen_Script.Append(" (V");
            Gen_Script.Append(version_alt == null ? null : VersionHelper.Format(version_alt, false, '.'));
            Gen_Script.Append(")  ->  ");
            if (!bAutopilot)
                Gen_Script.Append(dbConnectionNeu.Database);
            Gen_Script.Append(" (V");
            Gen_Script.Append(VersionHelper.Format(Version, false, '.'));
            Gen_Script.Append(')');
            script.Add(Gen_Script.ToString());
            // Fixed latin1 client character set for the whole script, written as a MySQL versioned
            // comment.
            script.Add("/*!40101 SET NAMES latin1 */;");
            Gen_Script.Length = 0;


            // Script order: header, position 0, drop foreign keys, position 1, AUTO_INCREMENT
            // removal, drop keys, position 3, create/rename tables and fields, position 2, drop
            // tables and fields, position 4, create keys, position 5, create foreign keys,
            // position 6, maintenance statements.
            Append_Script(0);
            script.Add("\r\n-- delete (modified) foreign keys");

            // SLA_keys maps old table names to their definitions so the foreign-key creation pass
            // can hand Add_Script that table's constraintNames list.
            Dictionary<string, TableDef> SLA_keys = new Dictionary<string, TableDef>();
            Dictionary<string, TableDef> SLN_keys = new Dictionary<string, TableDef>();

            foreach (TableDef TDA in dbDefA.tblDef)
            {
                SLA_keys.Add(TDA.Name, TDA);
                line_count++;
                // A dropped table drops all its constraints; otherwise all its constraint names
                // are collected into constraintNames first.
                if (TDA.Tag == StatusTag.Drop)
                {
                    foreach (ConstraintDef KD in TDA.Constraints)
                    {
                        KD.Tag = StatusTag.Drop;
                    }
                } else {
                    foreach (ConstraintDef KD in TDA.Constraints)
                    {
                        TDA.constraintNames.Add(KD.Name);
                    }
                }
                Gen_Script.Length = 0;
                // Dropped constraints also leave constraintNames; Modify ones are dropped in SQL
                // but their names stay in the list that Add_Script receives later.
                foreach (ConstraintDef KD in TDA.Constraints)
                {
                    if (KD.Tag == StatusTag.Drop)
                    {
                        Gen_Script.Append(KD.Drop_Script());
                        TDA.constraintNames.Remove(KD.Name);
                    }
                    else if (KD.Tag == StatusTag.Modify)
                    {
                        Gen_Script.Append(KD.Drop_Script());
                    }
                }
                if (Gen_Script.Length > 0)
                {
                    script.Add("ALTER TABLE `" + TDA.Name + "`");
                    // The two trailing characters are cut and the character before them becomes
                    // ';', so the final fragment's separator ends the ALTER TABLE statement.
                    Gen_Script.Length -= 2;
                    Gen_Script[Gen_Script.Length - 1] = ';';
                    script.Add(Gen_Script.ToString());
                    // slx_plus lists every table the script alters, which Update_OldDbStruct later
                    // rereads from the database.
                    if (!slx_plus.ContainsKey(TDA.Name))
                        slx_plus.Add(TDA.Name, "");
                }
            }

            Append_Script(1);

            // AUTO_INCREMENT is removed from fields that will be dropped before the key
            // drops and field drops run.
            script.Add("\r\n-- delete (modified) AUTO_INC's");
            foreach (TableDef TDA in dbDefA.tblDef)
            {
                if (TDA.Tag != StatusTag.Drop)
                {
                    Gen_Script.Length = 0;
                    foreach (FieldDef FDA in TDA.Fields)
                    {
                        if (FDA.Tag == StatusTag.Drop && FDA.Auto_Inc)
                        {
                            // The flag is cleared on the old definition itself, so Modify_Script
                            // emits the column without AUTO_INCREMENT.
                            FDA.Auto_Inc = false;
                            Gen_Script.Append(FDA.Modify_Script());
                        }
                    }
                    if (Gen_Script.Length > 0)
                    {
                        script.Add("ALTER TABLE `" + TDA.Name + "`");
                        Gen_Script.Length -= 2;
                        Gen_Script[Gen_Script.Length - 1] = ';';
                        script.Add(Gen_Script.ToString());
                        if (!slx_plus.ContainsKey(TDA.Name))
                            slx_plus.Add(TDA.Name, "");
                    }
                }
            }

            script.Add("\r\n-- delete (modified) keys");
            foreach (TableDef TDA in dbDefA.tblDef)
            {
                Gen_Script.Length = 0;
                foreach (KeyDef KD in TDA.Keys)
                {
                    // Modified primary keys are not dropped here; the create/rename pass replaces
                    // them through KD.Modify_Script.
                    if (KD.Tag == StatusTag.Drop || (KD.Tag == StatusTag.Modify && KD.KeyType != KeyType.Primary))
                    {
                        Gen_Script.Append(KD.Drop_Script());
                    }
                }
                if (Gen_Script.Length > 0)
                {
                    script.Add("ALTER TABLE `" + TDA.Name + "`");
                    Gen_Script.Length -= 2;
                    Gen_Script[Gen_Script.Length - 1] = ';';
                    script.Add(Gen_Script.ToString());
                    if (!slx_plus.ContainsKey(TDA.Name))
                        slx_plus.Add(TDA.Name, "");
                }
            }
            

            Append_Script(3);
            script.Add("\r\n-- create/rename tables/fields");
            // NO_AUTO_VALUE_ON_ZERO is active for all structural changes and the previous mode is
            // restored right after them.
            script.Add("\r\n/*!40101 SET @OLD_SQL_MODE=@@SQL_MODE, SQL_MODE='NO_AUTO_VALUE_ON_ZERO' */;\r\n");
            foreach (TableDef TDN in dbDefN.tblDef)
            {
                SLN_keys.Add(TDN.Name, TDN);
                // Added tables get a complete create script and skip the ALTER part; renamed
                // tables record the old name as gone and the new one as touched, then fall through
                // to the field changes.
                switch (TDN.Tag)
                {
                    case StatusTag.Add:
                        script.Add(TDN.Create_Script());
                        if (!slx_plus.ContainsKey(TDN.Name))
                            slx_plus.Add(TDN.Name, "");
                        continue;

                    case StatusTag.Rename:
                        if (!slx_minus.ContainsKey(TDN.Old_Name))
                            slx_minus.Add(TDN.Old_Name, "");
                        if (!slx_plus.ContainsKey(TDN.Name))
                            slx_plus.Add(TDN.Name, "");
                        script.Add(TDN.Rename_Script());
                        break;

                    case StatusTag.Ren_Mdfy:
                        if (!slx_minus.ContainsKey(TDN.Old_Name))
                            slx_minus.Add(TDN.Old_Name, "");
                        if (!slx_plus.ContainsKey(TDN.Name))
                            slx_plus.Add(TDN.Name, "");
                        script.Add(TDN.Rename_Script());
                        break;
                }


                // Primärschlüssel löschen, wenn gelöscht
                Gen_Script.Length = 0;
                foreach (KeyDef KD in TDN.Keys)
                {
                    if (KD.Tag == StatusTag.Drop && KD.KeyType == KeyType.Primary)
                        Gen_Script.Append(KD.Drop_Script());
                }

                // Prüfen ob überhaupt Felder vorhanden sind
                if (TDN.Fields.Length > 0)
                {
                    // Primärschlüssel modifizieren
                    foreach (KeyDef KD in TDN.Keys)
                    {
                        if (KD.KeyType == KeyType.Primary)
                        {
                            // Fields of an added or modified primary key are emitted first and set
                            // to Checked, so the general field loop below skips them and the key
                            // is defined only after its columns exist.
                            if (KD.Tag == StatusTag.Add || KD.Tag == StatusTag.Modify)
                            {
                                foreach (FieldDef FDN in KD.ref_fields)
                                {
                                    switch (FDN.Tag)
                                    {
                                        case StatusTag.Add:
                                            Gen_Script.Append(FDN.Add_Script());
                                            break;
                                        case StatusTag.Modify:
                                            Gen_Script.Append(FDN.Modify_Script());
                                            break;
                                        case StatusTag.Rename:
                                            Gen_Script.Append(FDN.Rename_Script());
                                            break;
                                    }
                                    FDN.Tag = StatusTag.Checked;
                                }
                                if (KD.Tag == StatusTag.Modify)
                                    Gen_Script.Append(KD.Modify_Script());
                                else
                                    Gen_Script.Append(KD.Add_Script());
                                // Marking the key Checked keeps the create-keys pass below from
                                // adding it a second time.
                                KD.Tag = StatusTag.Checked;
                            }
                        }
                    }

                    // Felder abarbeiten
                    foreach (FieldDef FDN in TDN.Fields)
                    {
                        switch (FDN.Tag)
                        {
                            case StatusTag.Add:
                                Gen_Script.Append(FDN.Add_Script());
                            break;
                            case StatusTag.Modify:
                                Gen_Script.Append(FDN.Modify_Script());
                            break;
                            case StatusTag.Rename:
                                Gen_Script.Append(FDN.Rename_Script());
                            break;
                        }
                    }

                    // An ALTER is written when there are field fragments or table options changed;
                    // for Modify and Ren_Mdfy TDN.Gen_Script supplies the statement end instead of
                    // the trimming step.
                    if (Gen_Script.Length > 0 || TDN.Tag == StatusTag.Ren_Mdfy || TDN.Tag == StatusTag.Modify)
                    {
                        script.Add("ALTER TABLE `" + TDN.Name + "`");
                        if (TDN.Tag == StatusTag.Ren_Mdfy || TDN.Tag == StatusTag.Modify)
                        {
                            Gen_Script.Append(TDN.Gen_Script());
                        }
                        else
                        {
                            if (Gen_Script.Length > 0)
                                Gen_Script.Length -= 2;
                            Gen_Script[Gen_Script.Length - 1] = ';';
                        }
                        script.Add(Gen_Script.ToString());
                        if (!slx_plus.ContainsKey(TDN.Name))
                            slx_plus.Add(TDN.Name, "");
                    }
                } // if (TDN.Fields.Length > 0)
            } // next TDN

            script.Add("\r\n/*!40101 SET SQL_MODE=@OLD_SQL_MODE */;\r\n");


            Append_Script(2);
            script.Add("\r\n-- delete tables/fields");

            foreach (TableDef TD_A in dbDefA.tblDef)
            {
                // Dropped old tables become DROP statements and count as gone; others get one
                // ALTER that drops their dropped fields.
                if (TD_A.Tag == StatusTag.Drop)  // wird gelöscht
                {
                    script.Add(TD_A.Drop_Script());
                    if (!slx_minus.ContainsKey(TD_A.Name))
                        slx_minus.Add(TD_A.Name, "");
                }
                else
                {
                    Gen_Script.Length = 0;
                    foreach (FieldDef FD_A in TD_A.Fields)
                    {

                        if (FD_A.Tag == StatusTag.Drop)
                        {
                            Gen_Script.Append(FD_A.Drop_Script());
                        }
                    }

                    if (Gen_Script.Length > 0)
                    {
                        // Alter Tabellen-Name : sollte der Alter Name existieren, ist ok, denn der Rename-Script muss als NEXT kommen
                        script.Add("ALTER TABLE `" + (TD_A.Old_Name == "" || TD_A.Old_Name == TD_A.Name ? TD_A.Name : TD_A.Old_Name) + "`");
                        Gen_Script.Length -= 2;
                        Gen_Script[Gen_Script.Length - 1] = ';';
                        script.Add(Gen_Script.ToString());
                        if (!slx_plus.ContainsKey(TD_A.Name))
                            slx_plus.Add(TD_A.Name, "");
                    }
                }
            }


            Append_Script(4);
            script.Add("\r\n-- create keys");

            foreach (TableDef TD_N in dbDefN.tblDef)   // Neue Struktur erstellen
            {
                Gen_Script.Length = 0;
                foreach (KeyDef KD in TD_N.Keys)
                {
                    // Only keys tagged Add or Modify are created; primary keys already handled in
                    // the create/rename pass are Checked by now.
                    if (KD.Tag == StatusTag.Add || KD.Tag == StatusTag.Modify)
                    {
                        Gen_Script.Append(KD.Add_Script());
                    }
                }

                if (Gen_Script.Length > 0)
                {
                    script.Add("ALTER TABLE `" + TD_N.Name + "`");
                    Gen_Script.Length -= 2;
                    Gen_Script[Gen_Script.Length - 1] = ';';
                    script.Add(Gen_Script.ToString());
                    if (!slx_plus.ContainsKey(TD_N.Name))
                        slx_plus.Add(TD_N.Name, "");
                }
            }


            Append_Script(5);
            script.Add("\r\n-- create foreign keys");
            foreach (TableDef TD_N in dbDefN.tblDef)   // Neue Struktur erstellen
            {
                Gen_Script.Length = 0;
                foreach (ConstraintDef CD in TD_N.Constraints)
                {
                    if (CD.Tag == StatusTag.Add || CD.Tag == StatusTag.Modify)
                    {
                        // Add_Script receives the old table's constraint-name list when one with
                        // the same name exists, otherwise an empty list.
                        if (SLA_keys.ContainsKey(TD_N.Name))
                            Gen_Script.Append(CD.Add_Script(ref SLA_keys[TD_N.Name].constraintNames));
                        else
                        {
                            List<string> lns = new List<string>();
                            Gen_Script.Append(CD.Add_Script(ref lns));
                        }
                    }
                }

                if (Gen_Script.Length > 0)
                {
                    script.Add("ALTER TABLE `" + TD_N.Name + "`");
                    Gen_Script.Length -= 2;
                    Gen_Script[Gen_Script.Length - 1] = ';';
                    script.Add(Gen_Script.ToString());
                    if (!slx_plus.ContainsKey(TD_N.Name))
                        slx_plus.Add(TD_N.Name, "");
                }
            }


            Append_Script(6);

            // Tables that vanished are taken out of slx_plus so Update_OldDbStruct does not try to
            // reread them.
            foreach (string aString2 in slx_minus.Keys)
                if (slx_plus.ContainsKey(aString2))
                    slx_plus.Remove(aString2);

            slx_plus.TrimExcess();
            slx_minus.TrimExcess();
            // The timestamp comes from the reference server when its connection is open, otherwise
            // from the local clock.
            DateTime d = dbConnectionNeu != null && dbConnectionNeu.State == ConnectionState.Open
                ? dbConnectionNeu.GetDateTime(false) : DateTime.Now;
            script.Add("\r\n");
            // @DT is the login date of the 1001st newest row (LIMIT 1000,1 skips 1000 rows); older
            // rows are deleted, and with fewer rows @DT is NULL and the fixed fallback date
            // applies.
            script.Add("SET @DT:=(SELECT DATE(dateLogin) FROM dbverbindungen ORDER BY 1 DESC LIMIT 1000,1);");
            script.Add("DELETE FROM dbverbindungen WHERE dateLogin<IFNULL(@DT,'2000-01-01');");

            foreach (TableDef TDN in dbDefN.tblDef)
            {
                // The maintenance log row is added only when the new definition has a table named
                // dbwartung, compared ignoring case, and at most once.
                if (string.Compare(TDN.Name, "dbwartung", true) == 0)
                {
                    script.Add(string.Format("INSERT INTO dbwartung (WartungID,Zeitpunkt,eTyp,aVersion,aBemerkung) VALUES (NULL,{0},1,'{1}','DB-Update');",
                                      DatabaseLibrary.DbTools.ValueToDBValue(d),
                                      VersionHelper.Format(Version, false, '.'))
                    );
                    break;
                }
            }
            // The version stamp in mandant is the last statement, so it is written only after all
            // structural changes ran.
            script.Add("UPDATE mandant SET aZephirVersion=" + DatabaseLibrary.DbTools.ValueToDBValue(VersionHelper.Format(Version, false, '.')) + ";");

            try
            {
                string aFile;
                // Existing files get normal attributes so the writers below can overwrite them; a
                // failure here is only reported.
                for (int i = 0; i < max_scripts; i++)
                {
                    aFile = UpdatePath + "_" + i.ToString() + ".sql";
                    if (File.Exists(aFile))
                        File.SetAttributes(aFile, FileAttributes.Normal);
                }
            }
            catch (Exception ex)
            {
                VerweisManager.SendMessage(ex.Message, "tabula_rasa #2");
            }

            this.max_lines = 0;
            StreamWriter[] sw = new StreamWriter[max_scripts];
            for (int i = 0; i < max_scripts; i++)
            {
                aString = UpdatePath + "_" + i.ToString() + ".sql";
                sw[i] = new StreamWriter(aString, false, Encoding, 1024);
            }

            int assemblyIdx = 0;
            StreamWriter act = sw[0];
            foreach (string s in script)
            {
                // A marker line is written into the current file and then output moves to the next
                // file; with positions 1 and 3 active, file 0 ends with $DLL_1$, file 1 with
                // $DLL_3$, and file 2 holds the rest.
                if (s.StartsWith("\r\n$DLL_"))
                {
					act.WriteLine(s);
                    this.max_lines++;
					assemblyIdx++;
					act = sw[assemblyIdx];
                }
                else
                {
                    // max_lines counts each '\n' inside a block plus one for WriteLine; "\r\n--
                    // create keys" counts as 2.
                    foreach (char c in s.ToCharArray())
                    {
                        if (c == '\n')
                            this.max_lines++;
                    }
                    act.WriteLine(s);
                    this.max_lines++;
                }
            }
            
            try
            {
                for (int i = 0; i < max_scripts; i++)
                {
                    sw[i].Close();
                }
            }
            catch (Exception ex)
            {
                VerweisManager.SendMessage(ex.Message, "tabula_rasa #3");
            }
            // Reaching here means differences were found and the files were written.
            return false;
        }


        /// <summary>
        /// Rebuilds the old table list after the update: vanished tables are removed, touched and
        /// new tables are reread from the database, and every new-side table missing from the list
        /// is read too. Returns old count minus new count.
        /// </summary>
        public int Update_OldDbStruct()
        {
            DbConnection dbDB = dbConnectionAlt;
            // Reconnects first, because TableDef(dbDB, name) reads the structure from this
            // connection.
            if (dbDB.State != ConnectionState.Open) dbDB.Reconnect();

            TableDef[] tbl = dbDefA.tblDef;
            List<TableDef> TD = new List<TableDef>(tbl.Length + 32);
            for (int i = 0; i < tbl.Length; i++)
            {
                // slx_minus and slx_plus entries are consumed as they are matched, so the loops
                // after this one see only names not found in the old list.
                if (slx_minus.ContainsKey(tbl[i].Name))
                {
                    slx_minus.Remove(tbl[i].Name);
                    if (slx_optimized.ContainsKey(tbl[i].Name))
                        slx_optimized.Remove(tbl[i].Name);
                }
                else
                {
                    if (slx_plus.ContainsKey(tbl[i].Name))
                    {
                        TD.Add(new TableDef(dbDB, tbl[i].Name));
                        if (!slx_optimized.ContainsKey(tbl[i].Name))
                            slx_optimized.Add(tbl[i].Name, null);
                    }
                    else
                        TD.Add(tbl[i]);

                    slx_plus.Remove(tbl[i].Name);
                }
            }


            // Remaining slx_plus names are new tables; e.g. old [a,b,c], slx_minus {b}, slx_plus
            // {c,d}: a is kept, b removed, c and d reread.
            foreach (string tmp in slx_plus.Keys)
            {
                TD.Add(new TableDef(dbDB, tmp));
                if (!slx_optimized.ContainsKey(tmp))
                    slx_optimized.Add(tmp, null);
            }

            slx_plus.Clear();
            // slx_plus is refilled with all new-side names and everything already in the list is
            // removed, leaving the tables still missing.
            foreach (TableDef TD2 in this.dbDefN.tblDef)
            {
                slx_plus.Add(TD2.Name, null);
            }

            foreach (TableDef tmpTD in TD)
            {
                if (slx_plus.ContainsKey(tmpTD.Name))
                {
                    slx_plus.Remove(tmpTD.Name);
                }
            }

            foreach (string tmp in slx_plus.Keys)
            {
                TD.Add(new TableDef(dbDB, tmp));
                if (!slx_optimized.ContainsKey(tmp))
                    slx_optimized.Add(tmp, null);
            }


            tbl = new TableDef[TD.Count];
            TD.CopyTo(tbl);
            this.dbDefA.tblDef = tbl;
            // Zero when the rebuilt list has as many tables as the new definition; in the example
            // above 3 - 3 = 0.
            return tbl.Length - this.dbDefN.tblDef.Length;
        }


        /// <summary>
        /// Only for MySQL: gives new tables and their char, varchar and text fields latin1 with
        /// latin1_german2_ci when they have none, then clears a field's charset when it equals the
        /// table's charset and collation.
        /// </summary>
        private void UpdateCollation()
        {
            if (dbConnectionAlt == null || dbConnectionAlt.DbType != DB_TYPE.MySQL) return;

            string tmp;

            foreach (TableDef TDN in dbDefN.tblDef)
            {
                if (TDN.Charset == "") TDN.Charset = "latin1";
                if (TDN.Collation == "" && TDN.Charset == "latin1")
                    TDN.Collation = "latin1_german2_ci";

                foreach (FieldDef FDN in TDN.Fields)
                {
                    tmp = FDN.Type.ToUpper();
                    // Matches any type starting with CHAR or VARCHAR or containing TEXT, such as
                    // MEDIUMTEXT.
                    if (tmp.StartsWith("CHAR") || tmp.StartsWith("VARCHAR") || tmp.IndexOf("TEXT") != -1)
                    {
                        if (FDN.Charset == "") FDN.Charset = "latin1";
                        if (FDN.Collation == "" && FDN.Charset == "latin1")
                            FDN.Collation = "latin1_german2_ci";

                        // The field charset is cleared only when both charset and collation equal
                        // the table's; a differing collation keeps the explicit charset.
                        if (TDN.Charset == FDN.Charset && TDN.Collation == FDN.Collation)
                            FDN.Charset = "";
                    }
                }
            }
        }


        /// <summary>
        /// Writes xbrFiles to the XBR file behind a header with section 'b', format 1; with no
        /// reports it offers to delete an existing file instead.
        /// </summary>
        private void XBR_SaveStream()
        {
            string FileName = Toolz.LadeUpdateDatei(Version, "XBR", true);
            if (xbrFiles.Length == 0)
            {
                // Datei löschen
                if (File.Exists(FileName))
                {
                    if (VerweisManager.SendMessage_OBSOLETE("Für diese Version sind keine XBR-Dateien mehr auf den Server gespeichert.\r\nMöchten sie die Datei '" + FileName + "' löschen?", "XBR", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        File.Delete(FileName);
                }

                return;
            }

            try
            {
                MemoryStream MS = new MemoryStream();

                Toolz.SchreibeMagischenKopf(ref MS);
                MS.WriteByte((byte)'b');
                MS.WriteByte(1);
                Toolz.SchreibeKopfGröße(ref MS);
                byte[] Kopf = MS.ToArray();

                MS = new MemoryStream();
                BinaryFormatter BF = new BinaryFormatter();
                BF.Serialize(MS, xbrFiles);

                Toolz.Komprimiere(MS, Kopf, FileName);

                MS.Close();

            }
            catch (Exception ex)
            {
                VerweisManager.SendMessage(ex.Message);
            }
        }

        // ==========================================================================

        private void Database_Pair_Progress2(object sender, EventArgs e)
        {

        }


		private void ParserEvent_Handler(object sender, ParserEventArgs e)
		{
			// Hands each parser value to support.DoAction.
			support.DoAction(e.Wert);
		}


        /// <summary>
        /// Linear search over the values, not the keys, ignoring case; returns the index of the
        /// first match or -1. With {"kunden_alt":"kunden"} and "KUNDEN" it returns 0, whose key is
        /// the old name.
        /// </summary>
        private static int StrIComparer(SortedList<string, string> L, string S)
        {
            int idx = 0;
            object val;
            foreach (string key in L.Keys)
            {
                val = L.Values[idx];
                if (val != null && string.Compare(val.ToString(), S, true) == 0)
                    return idx;
                idx++;

            }
            return -1;
        }

        // ****************************************************************************

        sealed class UpdateDeserializationBinder : SerializationBinder
        {
            /// <summary>
            /// Serialization binder for reading update stream files: BinaryFormatter may only
            /// create string, Guid, primitives, SortedList types and their nested types, the listed
            /// comparers, arrays of these, and closed generics built entirely from them.
            /// </summary>
            private static readonly List<Type> BekannteTypen = ErstelleBekannteTypen();

            private static List<Type> ErstelleBekannteTypen()
            {
                List<Type> typen = new List<Type>
                {
                    typeof(string),
                    typeof(Guid),
                    typeof(SortedList),
                    typeof(SortedList<,>),
                    typeof(Comparer),
                    typeof(System.Globalization.CompareInfo),
                    typeof(System.Globalization.SortVersion),
                    typeof(StringIComparer<string>),
                    Comparer<string>.Default.GetType()
                };
                // Nested types of both SortedList classes, public and non-public, are added as
                // well.
                typen.AddRange(typeof(SortedList).GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic));
                typen.AddRange(typeof(SortedList<,>).GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic));
                return typen;
            }

            private static bool IstBekannt(Type typ)
            {
                // Arrays are checked by their element type, so string[] is accepted.
                if (typ.IsArray)
                    return IstBekannt(typ.GetElementType());
                if (typ.IsPrimitive || BekannteTypen.Contains(typ))
                    return true;
                // A generic type passes only when it is closed, its definition is listed and each
                // argument passes recursively; SortedList<string, SortedList<string, string>>
                // passes through two levels.
                if (!typ.IsGenericType || typ.IsGenericTypeDefinition || !BekannteTypen.Contains(typ.GetGenericTypeDefinition()))
                    return false;
                foreach (Type arg in typ.GetGenericArguments())
                {
                    if (!IstBekannt(arg))
                        return false;
                }
                return true;
            }

            public override Type BindToType(string AssemblyName, string TypeName)
            {
                // Any type name starting with UpdateLibrary.StringIComparer maps to
                // StringIComparer<string>, whatever assembly or argument the stream names.
                if (TypeName.StartsWith("UpdateLibrary.StringIComparer"))
                    return typeof(StringIComparer<string>);

                // Other types are resolved from "type, assembly"; unresolved or unlisted types
                // raise SerializationException, which the stream loaders report as a message.
                Type typ = Type.GetType(string.Format("{0}, {1}", TypeName, AssemblyName));
                if (typ == null || !IstBekannt(typ))
                    throw new SerializationException("Der Typ '" + TypeName + "' wird in Updatedateien nicht unterstützt.");
                return typ;
            }
        }

    } // class DatabasePair

    // ******************************************************************************
} // namespace UpdateLibrary
