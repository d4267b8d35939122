/*
 * Holds trees of labelled categories stored as nested sets in the strukturtyp table: each node's
 * lft and rgt enclose those of all its descendants, and root names the tree. Struktur loads one
 * node or lists a whole tree with each node's depth, and changes the table by adding children,
 * renaming and deleting subtrees. StrukturTools turns a node into a separator-joined path by
 * walking up through enclosing nodes. It also turns a path back into an ID and rebuilds the stored
 * multilingual full paths (aFullSubPath) that ParsePath searches first. Labels are JSON texts with
 * one string per language, read in the current user's language.
 */
using DatabaseLibrary;
using System;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;
using System.Collections.Generic;
using WindowsControlLibrary.KategorienControls;
using DatabaseLibrary.JSON;
using WindowsControlLibrary;
using System.Collections;
using Daten;
using static WindowsControlLibrary.Benutzerverwaltung.User;

namespace WindowsControlLibrary.Strukturen
{
    /// <summary>
    /// Beschreibt eine Struktur mit den linken Border-Werten
    /// </summary>
    public class Struktur
    {
        /// <summary>
        /// Loads lft, rgt, root and the label of the row with this ID over the user's connection,
        /// and throws when no row exists; the label is read in the current user's language.
        /// </summary>
        public Struktur(User User, int ID)
        {
            dbConn = User.Datenbankverbindung;
            this.user = User;
            this.ID = ID;
            using (var dr = dbConn.getResultReaderEx("SELECT * FROM strukturtyp WHERE StrukturTypID=" + ID.ToString()))
                if (!dr.Read())
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Struktur (ID:{0}) konnte nicht gefunden werden!", this.ID));
                else
                {
                    this.Left = dr.GetInt32("lft");
                    this.Right = dr.GetInt32("rgt");
                    this.RootID = dr.GetInt32("root");
                    this.zjBezeichnung = new ZJson(User.Current.IsoCode, dr.GetString("aBezeichnung"));
                }
        }

        /// <summary>
        /// Same loading as the ID constructor, with the ID taken from the StrukturTyp's integer
        /// conversion; the type itself is also kept so it can be read back.
        /// </summary>
        public Struktur(User User, StrukturTyp StrukturTyp)
        {
            dbConn = User.Datenbankverbindung;
            this.user = User;
            this.ID = (int)StrukturTyp;
            this.StrukturTyp = StrukturTyp;
            using (var dr = dbConn.getResultReaderEx("SELECT * FROM strukturtyp WHERE StrukturTypID=" + ID.ToString()))
                if (!dr.Read())
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Struktur (ID:{0}) konnte nicht gefunden werden!", ID));
                else
                {
                    this.Left = dr.GetInt32("lft");
                    this.Right = dr.GetInt32("rgt");
                    this.RootID = dr.GetInt32("root");
                    this.zjBezeichnung = new ZJson(User.Current.IsoCode, dr.GetString("aBezeichnung"));
                }
        }

        /// <summary>
        /// Stellt die neue Struktur anhand deren Bezeichnung und StructID dar
        /// </summary>
        public Struktur(int ID, string Bezeichnung)
        {
            // user and dbConn stay null here, so AddChild, Delete, Rename and Löschen need an
            // instance from a loading constructor; Left, Right and RootID stay 0 unless a GetListe
            // overload sets them.
            this.ID = ID;
            this.zjBezeichnung = new ZJson(User.Current.IsoCode, Bezeichnung);
        }

        /// <summary>
        /// Stellt die neue Struktur anhand deren Bezeichnung und StructID dar
        /// </summary>
        public Struktur(int ID, ZJson Bezeichnung_JSON)
        {
            // Keeps the given JSON as the label, with all of its languages.
            this.ID = ID;
            this.zjBezeichnung = Bezeichnung_JSON;
        }

        /// <summary>
        /// Erstellt eine neue Struktur-Instanz anhand der StructID und des Pfades, welcher vom Stammelement zurück zur gesuchten Struktur führt
        /// </summary>
        public Struktur(User User, int ID, string Path)
        {
            // The given path is stored so the FullPath getter returns it without walking the tree;
            // an empty path falls back to that walk.
            this.ID = ID;
            this.Path = Path;
            FullPath = this.Path;
            dbConn = User.Datenbankverbindung;
            this.user = User;
            using (var dr = dbConn.getResultReaderEx("SELECT * FROM strukturtyp WHERE StrukturTypID=" + this.ID.ToString()))
            {
                if (dr.Read() == false)
                    throw new ApplicationException(Sprachtools.Translate("Die Struktur konnte nicht gefunden werden!"));
                else
                {
                    Left = dr.GetInt32("lft");
                    Right = dr.GetInt32("rgt");
                    RootID = dr.GetInt32("root");
                    zjBezeichnung = new ZJson(User.Current.IsoCode, dr.GetString("aBezeichnung"));
                }
            }
        }

        /// <summary>
        /// Cache behind FullPath; empty means not yet computed.
        /// </summary>
        public string Path { get; private set; } = "";
        private User user;
        private DbConnection dbConn;
        public int ID { get; private set; }
        public int Left { get; private set; }
        /// <summary>
        /// Depth in the tree counted with the node itself, so the root is 1 and its direct children
        /// 2; only the GetListe overloads set it.
        /// </summary>
        public int Level { get; private set; }
        public int Right { get; private set; }
        public int RootID { get; private set; }
        public StrukturTyp StrukturTyp { get; private set; }
        private ZJson zjBezeichnung;

        /// <summary>
        /// Gibt die Bezeichnung des letzten Elementes (Blatt) zurück, welches im vollen-qualifizierten-Namen enthalten ist
        /// </summary>
        public string Bezeichnung { get { return zjBezeichnung.GetString(); } set { zjBezeichnung.SetString(value); } }

        /// <summary>
        /// Gibt den ganzen Pfad von der Wurzel bis hin zur Struktur zurück (__Fullname)
        /// </summary>
        public string FullPath
        {
            get
            {
                // Computed on first read and cached in Path; passing RootID with ISRoot true makes
                // StrukturTools.FullPath cut the root's own label off once the walk reaches that
                // root.
                if (String.IsNullOrEmpty(Path))
                    Path = StrukturTools.FullPath(User.Current, ID, RootID, true);
                return Path;
            }
            set { Path = value; }
        }
        public string Name { get { return this.ToString(); } }

        /// <summary>
        /// Fügt innerhalb de DB ein neues Element hinzu
        /// </summary>
        /// <param name="Name">Neuer Elementname (Pfad)</param>
        public Struktur AddChild(string Name)
        {
            try
            {
                // A fresh JSON means the new child stores only the name in the current
                // language, not the parent's other translations.
                ZJson zjNeu = new ZJson(User.Current.IsoCode);
                zjNeu.SetString(Name);
                // Nested-set insert as the last child: nodes right of the parent's rgt move two
                // places, the parent and its ancestors grow by two, and the new node takes the
                // parent's old rgt and rgt+1. Example: parent lft=2, rgt=5 ends with rgt=7 and a
                // child lft=5, rgt=6.
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("UPDATE strukturtyp SET lft=lft+2 WHERE root=? AND lft>?",
                    new Parameter("root", RootID), new Parameter("rgt", Right));
                dbConn.nonquery("UPDATE strukturtyp SET rgt=rgt+2 WHERE root=? AND rgt>=?",
                    new Parameter("root", RootID), new Parameter("rgt", Right));
                int neueID = dbConn.InsertValues_ID("strukturtyp", new Parameter("aBezeichnung", zjNeu.JSON),
                        new Parameter("root", RootID), new Parameter("lft", Right),
                        new Parameter("rgt", Right + 1));
                dbConn.Commit_OBSOLETE();
                // Keeps this instance's rgt in step with the updated row; other Struktur instances
                // of the same tree still hold the old numbers.
                Right += 2;
                // The returned child carries only ID and label, no connection or bounds.
                return new Struktur(neueID, Name);
            }
            catch
            {
                // A failure in any of the three statements undoes the renumbering as well, so
                // shifted numbers are not kept without the new row.
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Löscht die gesamte Struktur inkl. deren Unterstrukturen und Unterkategorien
        /// </summary>
        public void Delete()
        {
            // Removes every row of this tree whose bounds lie within this node's, that is the node
            // and all its descendants, using the bounds held in this instance.
            user.Datenbankverbindung.nonquery(
                "DELETE FROM strukturtyp WHERE lft>=" + Left.ToString() + " AND rgt<=" + Right.ToString() + " AND root=" + RootID.ToString());
        }

        public bool HatBezeichung(IsoCode ISO, string Bezeichnung)
        {
            // Tries the label in the given language first, then every language the JSON holds; the
            // comparison is exact and case-sensitive.
            if (zjBezeichnung.GetString(ISO) == Bezeichnung)
                return true;
            foreach (var s in zjBezeichnung.Values)
                if (s == Bezeichnung)
                    return true;
            return false;
        }

        /// <summary>
        /// Works on ST alone; the instance it is called on supplies only the database connection.
        /// </summary>
        public bool Löschen(Struktur ST)
        {
            try
            {
                // Yes by default, so an unreferenced subtree is deleted without asking.
                DialogResult dr = DialogResult.Yes;
                // Sums row counts from eight tables whose type or category column points at any
                // node in ST's subtree; a sum above zero asks the user, with No as the default
                // button.
                if (Convert.ToInt32(user.Datenbankverbindung.getScalar(
                    @"SELECT SUM(Cnt) FROM ((SELECT Count(*) AS Cnt FROM ARBEITSGANG  ag JOIN strukturtyp s ON s.strukturtypid=ag.untertypid WHERE lft>="
                        + ST.Left + " AND rgt<=" + ST.Right + " AND root=" + ST.RootID + @") UNION ALL (SELECT Count(*) AS Cnt FROM Arbeitskraft  ak JOIN strukturtyp s
                    ON s.strukturtypid=ak.untertypid WHERE lft>=" + ST.Left + " AND rgt<=" + ST.Right + " AND root=" + ST.RootID + @") UNION ALL (SELECT Count(*) AS Cnt FROM Werkzeug w 
                    JOIN strukturtyp s ON s.strukturtypid=w.untertypid WHERE lft>=" + ST.Left + " AND rgt<=" + ST.Right + " AND root=" + ST.RootID + @") UNION ALL (SELECT Count(*) AS Cnt FROM Maschine m 
                    JOIN strukturtyp s ON s.strukturtypid=m.untertypid WHERE lft>=" + ST.Left + " AND rgt<=" + ST.Right + " AND root=" + ST.RootID + @") UNION ALL (SELECT Count(*) AS Cnt FROM fahrtenbuch f 
                    JOIN strukturtyp s ON s.strukturtypid=f.KategorieID WHERE lft>=" + ST.Left + " AND rgt<=" + ST.Right + " AND root=" + ST.RootID + @") UNION ALL (SELECT Count(*) AS Cnt FROM schicht bk JOIN strukturtyp s 
                    ON s.strukturtypid=bk.strukturID WHERE lft>=" + ST.Left + " AND rgt<=" + ST.Right + " AND root=" + ST.RootID + @") UNION ALL (SELECT Count(*) AS Cnt FROM fahrzeug fz JOIN strukturtyp s ON s.strukturtypid=fz.KategorieID 
                    WHERE lft>=" + ST.Left + " AND rgt<=" + ST.Right + " AND root=" + ST.RootID + @") UNION ALL (SELECT Count(*) AS Cnt FROM poolressourcen prs JOIN strukturtyp s ON s.strukturtypid=prs.eResUntertyp
                    WHERE lft>=" + ST.Left + " AND rgt<=" + ST.Right + " AND root=" + ST.RootID + "))AS t " + "")) > 0)
                    dr = VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Die Struktur wird bereits verwendet.\r\n" +
                        "\nMöchten Sie sie trotzdem löschen."), Sprachtools.S_Hinweis, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2);
                switch (dr)
                {
                    // Cancel and No both leave the table untouched and report false.
                    case DialogResult.Cancel:
                        return false;
                    case DialogResult.No:
                        return false;
                    case DialogResult.Yes:
                        // Self-join delete: the bounds come from ST's row in the database, not
                        // from the ST instance, so older lft/rgt values held in ST don't affect
                        // which rows go.
                        user.Datenbankverbindung.nonquery(
                            "DELETE alle FROM strukturtyp this,strukturtyp alle WHERE alle.lft>=this.lft AND alle.rgt<=this.rgt AND this.strukturtypid="
                            + ST.ID.ToString() + " AND alle.root=" + ST.RootID.ToString());
                        return true;
                }

            }
            catch (ZephirConstraintException)
            {
                // A constraint failure during the count or the delete counts as not deleted.
                return false;
            }
            // Reached only for a dialog result other than Yes, No or Cancel.
            return true;
        }

        public void Rename(string Newlabel)
        {
            // A separator would split the label into extra segments in FullPath and ParsePath, so
            // it is refused; the message names only the first separator.
            if (Newlabel.IndexOfAny(StrukturTools.Separators) != -1)
                throw new ApplicationException(Sprachtools.Translate("Die Bezeichnung darf keines der folgenden Zeichen enthalten: {0}.", StrukturTools.Separators[0]));
            // Only the current language's text changes; other translations in the JSON are kept.
            zjBezeichnung.SetString(Newlabel);
            dbConn.UpdateValues("strukturtyp", "StrukturTypID=" + ID.ToString(), new Parameter("aBezeichnung", zjBezeichnung.JSON));
            Bezeichnung = Newlabel;
            // Every descendant's stored full path contains this label, so aFullSubPath is rebuilt
            // for the whole subtree.
            StrukturTools.UpdateFullPath(user, this);
        }

        public override string ToString()
        {
            // Current-language label, also returned by Name.
            return Bezeichnung;
        }

        public static List<Struktur> GetListe(User User, StrukturTyp StrukturTyp)
        {
            List<Struktur> returnVal = new List<Struktur>();
            // Pairs each node with every node of the same tree whose bounds contain its lft; that
            // count is the node's depth, 1 for the root. Grouping by lft gives one row per node,
            // in tree order.
            string SQL = "SELECT node1.StrukturTypID as ID,node1.aBezeichnung as Bez,COUNT(*) AS level,node1.rgt,node1.lft FROM strukturtyp AS node1, StrukturTyp AS node2 WHERE node1.root="
                    + ((int)StrukturTyp).ToString()
                    + " AND node2.root=" + ((int)StrukturTyp).ToString() + " AND node1.lft between node2.lft AND node2.rgt GROUP BY node1.lft";
            using (IDataReaderEx dr2 = User.Datenbankverbindung.getResultReaderEx(SQL))
            {
                IsoCode iso = User.Current.IsoCode;
                while (dr2.Read())
                {
                    // The label is cut down to the current language before being wrapped again, so
                    // other translations are dropped.
                    Struktur temp = new Struktur(dr2.GetInt32("ID"),
                        new ZJson(iso, dr2.GetString("Bez")).GetString());
                    temp.Left = dr2.GetInt16("lft");
                    temp.Right = dr2.GetInt16("rgt");
                    temp.Level = dr2.GetInt32("level");
                    returnVal.Add(temp);
                }
            }
            return returnVal;
        }

        public static List<Struktur> GetListe(User User, int Strukturtypid)
        {
            List<Struktur> returnVal = new List<Struktur>();
            // Same query as above without the bounds columns, so Left and Right stay 0 in the
            // result.
            string SQL = "SELECT node1.StrukturTypID as ID,node1.aBezeichnung as Bez,COUNT(*) AS level FROM StrukturTyp as node1, StrukturTyp as node2 WHERE node1.root=" + Strukturtypid.ToString()
                + " AND node2.root=" + Strukturtypid.ToString() + " AND node1.lft BETWEEN node2.lft AND node2.rgt GROUP BY node1.lft";
            using (IDataReaderEx dr2 = User.Datenbankverbindung.getResultReaderEx(SQL))
            {
                IsoCode iso = User.Current.IsoCode;
                while (dr2.Read())
                {
                    Struktur temp = new Struktur(dr2.GetInt32("ID"),
                        new ZJson(iso, dr2.GetString("Bez")).GetString());
                    temp.Level = dr2.GetInt32("Level");
                    returnVal.Add(temp);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Filters the full list in memory to one depth; for example, Level 2 gives the root's
        /// direct children.
        /// </summary>
        public static List<Struktur> GetListe(int Level, StrukturTyp Strukturtyp, User User)
        {
            List<Struktur> returnVal = new List<Struktur>();
            foreach (Struktur s in GetListe(User, Strukturtyp))
                if (s.Level == Level)
                    returnVal.Add(s);
            return returnVal;
        }

        /// <summary>
        /// Keeps the raw label JSON with every language, which ParsePath needs to match a segment
        /// against any translation.
        /// </summary>
        public static List<Struktur> GetListe_JSON(User User, int Strukturtypid)
        {
            List<Struktur> returnVal = new List<Struktur>();
            string SQL = "SELECT node1.StrukturTypID as ID,node1.aBezeichnung as Bez,COUNT(*) AS level FROM StrukturTyp as node1, StrukturTyp as node2 WHERE node1.root=" + Strukturtypid.ToString()
                + " AND node2.root=" + Strukturtypid.ToString() + " AND node1.lft BETWEEN node2.lft AND node2.rgt GROUP BY node1.lft";
            using (IDataReaderEx dr2 = User.Datenbankverbindung.getResultReaderEx(SQL))
            {
                IsoCode iso = User.Current.IsoCode;
                while (dr2.Read())
                {
                    Struktur temp = new Struktur(dr2.GetInt32("ID"),
                        dr2.GetString("Bez"));
                    temp.Level = dr2.GetInt32("Level");
                    returnVal.Add(temp);
                }
            }
            return returnVal;
        }
    }

    public static class StrukturTools
    {
        /// <summary>
        /// Builds a node's path by prepending each enclosing node's current-language label, one
        /// level at a time.
        /// </summary>
        public static string FullPath(User User, int PK, int StrukturTyp, bool ISRoot)
        {
            // ID 0 has no path.
            if (PK == 0)
                return "";
            // Unless ISRoot is set, asking for the tree's own root gives an empty path.
            if (!ISRoot)
                if (PK == StrukturTyp)
                    return "";
            IsoCode ISO = User.Current.IsoCode;
            Struktur Now = new Struktur(User, PK);
            string returnVal = Now.Bezeichnung;
            while (true)
            {
                // Of the rows whose bounds contain Now's, the one with the largest lft is the
                // direct parent; no row means Now is the top of the tree.
                IList parent = User.Datenbankverbindung.getSingleRow_Raw(
                    "SELECT StrukturTypID,aBezeichnung FROM strukturtyp WHERE lft<" + Now.Left + " AND rgt>" + Now.Right + " AND root=" + Now.RootID + " ORDER BY lft DESC LIMIT 1");
                if (parent != null)
                {
                    // Example: leaf B under A under root R builds A\B first, then R\A\B.
                    returnVal = new ZJson(ISO, parent[1].ToString()).GetString() + Separators[0].ToString() + returnVal;
                    Now = new Struktur(User, Convert.ToInt32(parent[0]));
                }
                else
                    break;
            }
            // Removes separators at either end, such as one left by an empty label.
            returnVal = returnVal.Trim(Separators);
            // When the walk ended at the given root, the text up to the first separator is cut
            // off, so R\A\B becomes A\B; with no separator IndexOfAny gives -1 and the whole
            // string stays.
            if (Now.ID == StrukturTyp)
            {
                ZJson s = new ZJson(Benutzerverwaltung.User.Current.IsoCode, returnVal);
                returnVal = returnVal.Substring(s.GetString().IndexOfAny(Separators) + 1);
            }
            return returnVal;
        }
        /// <summary>
        /// Path segment separator, a single backslash, shared by FullPath, ParsePath and Rename.
        /// </summary>
        public static readonly char[] Separators = new char[] { '\\' };

        public static string GetStrukturBezeichnung(StrukturTyp Typ)
        {
            return Typ.Bezeichnung;
        }

        public static StrukturTyp GetRootStrukturTyp(User User, int TypID)
        {
            DbConnection dbConn = User.Datenbankverbindung;
            string SQLCommand = "SELECT root FROM strukturtyp WHERE StrukturTypID=" + TypID.ToString();
            // Reads the node's root column as text and resolves the tree's type from it.
            return StrukturTyp.GetByID(int.Parse(dbConn.gettext(SQLCommand)));
        }

        public static string GetStrukturTypBezeichnung(Struktur Typ)
        {
            return Typ.ToString();
        }

        /// <summary>
        /// Sucht eine Struktur anhand deren Pfad
        /// </summary>
        /// <param name="Path">Bezeichnung innerhalb des Pfades (überspringbar)</param>
        /// <param name="StrukturTyp">Strukturtyp</param>
        public static int ParsePath(User User, string Path, int StrukturTyp)
        {
            try
            {
                // An empty path stands for the tree's root.
                if (Path == "")
                    return StrukturTyp;
                // First try: match the whole path against the stored aFullSubPath in any language.
                object erg = User.Datenbankverbindung.getScalar("SELECT StrukturTypID FROM strukturtyp WHERE aFullSubPath LIKE "
                    + DbTools.ValueToDBValue(ZJson.SubSearchString(null, Path)) + " AND root=" + StrukturTyp);
                if (erg != null)
                    return Convert.ToInt32(erg);
                // Fallback: for each segment i, collect the nodes at depth i+2 (one level below
                // the root per segment) whose label matches in any language.
                List<Struktur> liste = Struktur.GetListe_JSON(User, StrukturTyp);
                string[] lPath = Path.Trim(Separators).Split(Separators);
                SortedList<int, List<Struktur>> matches = new SortedList<int, List<Struktur>>();
                for (int i = 0; i < lPath.Length; i++)
                {
                    string txt = lPath[i];
                    foreach (Struktur s in liste)
                        if (s.Level == i + 2)
                            if (s.HatBezeichung(User.Current.IsoCode, txt))
                            {
                                List<Struktur> li;
                                if (!matches.TryGetValue(i, out li))
                                {
                                    li = new List<Struktur>();
                                    matches.Add(i, li);
                                }
                                li.Add(s);
                            }
                }
                // A segment without candidates leaves its key out; the catch below turns the bare
                // exception into an ArgumentException.
                if (matches.Count != lPath.Length)
                    throw new Exception();
                // Count equals the segment count only when keys 0 to n-1 are all present, so key
                // Count-1 is the last segment; a single candidate there decides the result.
                if (matches[matches.Count - 1].Count == 1)
                    return matches[matches.Count - 1][0].ID;

                // Both halves search the same tree, one with a current-language pattern and one
                // with an any-language pattern; the first row found is taken.
                string sql = @"SELECT * FROM (
SELECT StrukturTypID FROM strukturtyp WHERE root=" + StrukturTyp.ToString() + @" AND aBezeichnung LIKE ?
UNION
SELECT StrukturTypID FROM strukturtyp WHERE root=" + StrukturTyp.ToString() + @" AND aBezeichnung LIKE ?
) a LIMIT 1";
                ZJson z = new ZJson(User.Current.IsoCode);
                int n = 0;
                Struktur current;
                {
                    erg = User.Datenbankverbindung.getScalar(sql, new Parameter("aBezeichnung", ZJson.SubSearchString(User.Current.IsoCode, lPath[0])), new Parameter("aBezeichnung", ZJson.SubSearchString(null, lPath[0])));
                    // If the first segment matches nothing, the walk starts at the root with that
                    // segment still to resolve; a match uses up the first segment.
                    if (erg == null)
                    {
                        current = new Struktur(User, StrukturTyp);
                        n = 0;
                    }
                    else
                    {
                        current = new Struktur(User, Convert.ToInt32(erg));
                        n = 1;
                    }
                }
                while (n < lPath.Length)
                {
                    // Searches all descendants of current, not only its children, and takes the
                    // first one in tree order.
                    sql = "SELECT StrukturTypID FROM strukturtyp WHERE lft>" + current.Left + " AND rgt<" + current.Right + " AND (aBezeichnung LIKE ? OR aBezeichnung LIKE ?) AND root=" + StrukturTyp;
                    sql += " ORDER BY lft ASC LIMIT 1";
                    erg = User.Datenbankverbindung.getScalar(sql, new Parameter("aBezeichnung", ZJson.SubSearchString(User.Current.IsoCode, lPath[n])), new Parameter("aBezeichnung", ZJson.SubSearchString(null, lPath[n])));
                    // Convert.ToInt32 turns a null result into 0, and loading that ID then decides
                    // whether the walk fails.
                    current = new Struktur(User, Convert.ToInt32(erg));
                    n++;
                }
                return current.ID;
            }
            catch
            {
                // Any failure, including a missing match, ends in one not-found ArgumentException.
                throw new ArgumentException(Sprachtools.Translate("Die Struktur konnte nicht gefunden werden!"));
            }
        }

        public static bool UpdateFullPath(User User, Struktur Kat)
        {
            DbConnection dbconn = User.Datenbankverbindung;
            // All updates run in one isolated transaction, which the catch rolls back on the first
            // error.
            using (var trans = Transaction.Isolate(User.Datenbankverbindung))
            {
                try
                {
                    // For node {0}, chains up to seven ancestors, each strictly containing the
                    // previous and none with lft 1. CONCAT_WS skips the nulls, so Bez lists raw
                    // label JSONs ancestors first, the node last, separated by char 1; the longest
                    // Tag marks the deepest chain.
                    string sql = @"SELECT * FROM (
 SELECT CONCAT_WS(CHAR(92),k8.lft,k7.lft,k6.lft,k5.lft,k4.lft,k3.lft,k2.lft,k1.lft) AS Tag,
  CONCAT_WS(CHAR(1),k8.aBezeichnung,k7.aBezeichnung,k6.aBezeichnung,k5.aBezeichnung,k4.aBezeichnung,k3.aBezeichnung,k2.aBezeichnung,k1.aBezeichnung) AS Bez
 FROM strukturtyp k1
 LEFT JOIN strukturtyp k2 ON k1.root=k2.root AND k1.lft>k2.lft AND k1.rgt<k2.rgt AND k2.lft>1
 LEFT JOIN strukturtyp k3 ON k1.root=k3.root AND k2.lft>k3.lft AND k2.rgt<k3.rgt AND k3.lft>1
 LEFT JOIN strukturtyp k4 ON k1.root=k4.root AND k3.lft>k4.lft AND k3.rgt<k4.rgt AND k4.lft>1
 LEFT JOIN strukturtyp k5 ON k1.root=k5.root AND k4.lft>k5.lft AND k4.rgt<k5.rgt AND k5.lft>1
 LEFT JOIN strukturtyp k6 ON k1.root=k6.root AND k5.lft>k6.lft AND k5.rgt<k6.rgt AND k6.lft>1
 LEFT JOIN strukturtyp k7 ON k1.root=k7.root AND k6.lft>k7.lft AND k6.rgt<k7.rgt AND k7.lft>1
 LEFT JOIN strukturtyp k8 ON k1.root=k8.root AND k7.lft>k8.lft AND k7.rgt<k8.rgt AND k8.lft>1
 WHERE k1.StrukturTypID={0}
 ORDER BY k2.rgt DESC LIMIT 18446744073709551615) a
ORDER BY LENGTH(Tag) DESC
LIMIT 1";
                    const char tagSeparator = '\\';

                    IsoCode iso = User.Current.IsoCode;
                    // With Kat null every row of every tree is processed; otherwise only Kat's
                    // subtree.
                    ZephirDataTable zdt = new ZephirDataTable(dbconn, "SELECT StrukturTypID,aFullSubPath FROM strukturtyp" +
                        (Kat == null ? "" : " WHERE root=" + Kat.RootID + " AND lft>=" + Kat.Left + " AND rgt<=" + Kat.Right + ""));
                    zdt.First();
                    while (!zdt.EOF)
                    {
                        string KatID = zdt.GetString(0);
                        List<ZJson> ZJSONS = new List<ZJson>();
                        ZList<IsoCode> AllIsoCodes = new ZList<IsoCode>();
                        string curComposedOrigPath = dbconn.getSingleRow_Raw(string.Format(sql, KatID))[1].ToString();
                        // Rows whose stored value already equals the joined raw text are left as
                        // they are.
                        if (curComposedOrigPath != zdt.GetString(1))
                        {
                            // Each piece is one label's JSON; their language codes are gathered so
                            // every language found in any label gets its own path.
                            string[] sourceLang = curComposedOrigPath.Split(new char[] { '\u0001' });
                            curComposedOrigPath = "";
                            foreach (string text in sourceLang)
                            {
                                ZJson z = new ZJson(iso, text);
                                ZJSONS.Add(z);
                                AllIsoCodes.TryAddRange(z.IsoCodeKeys);
                                curComposedOrigPath += z.GetString() + tagSeparator;
                            }
                            ZJson z2 = new ZJson(iso);
                            foreach (IsoCode isoCode in AllIsoCodes)
                            {
                                curComposedOrigPath = "";
                                foreach (ZJson zJson in ZJSONS)
                                    curComposedOrigPath += (zJson.GetString(isoCode) ?? zJson.GetTempString()) + tagSeparator;
                                // Drops the trailing separator, so A\B\ becomes A\B.
                                z2.SetString(isoCode, curComposedOrigPath.TrimEnd(new char[] { tagSeparator }));
                            }
                            // Each doubled backslash in the quoted JSON becomes a single one
                            // before the update.
                            dbconn.nonquery("UPDATE strukturtyp SET aFullSubPath=" + DbTools.ValueToDBValue(z2.JSON).Replace("\\\\", "\\") + " WHERE StrukturTypID=" + KatID);
                        }
                        zdt.Next();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Errors are reported, the transaction is rolled back and false is returned
                    // instead of throwing.
                    VerweisManager.SendException(ex);
                    trans.Rollback();
                    return false;
                }
            }
        }
    }
}
