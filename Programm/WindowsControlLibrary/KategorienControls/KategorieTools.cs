/*
 * Path helpers for the kategorien nested-set trees: FullPath walks from a node up to its tree top
 * to build a display path, ParsePath resolves a '/'-separated path to a category ID, and
 * UpdateSubPath recomputes the stored multilingual aFullSubPath for one subtree or the whole
 * table. Kategorie.SubPath, AddChild and Rename call into these, and all queries use
 * DbConnection.Current.
 */
using DatabaseLibrary;
using System;
using System.Linq;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.KategorienControls
{
    public static class KategorieTools
    {
        public const char PATH_SEPARATOR = '/';

        public static string FullPath(int KategorieID, KategorieTyp Typ)
        {
            return FullPath(KategorieID, Typ, '/');
        }
        /// <summary>
        /// Prepends each node's name, then moves to its parent, the enclosing node of the same root
        /// with the greatest lft, until the tree top or a node without a parent is reached; the top
        /// node's name is left out. Example: top R, child A, grandchild B gives B/, then A/B/, then
        /// R stops the loop and trimming yields A/B. ID 0 returns an empty string.
        /// </summary>
        public static string FullPath(int KategorieID, KategorieTyp Typ, char NewPathSeparator)
        {
            if (KategorieID == 0)
                return "";
            var result = string.Empty;
            var kategorie = new Kategorie(KategorieID);
            var sep = NewPathSeparator;
            while (kategorie.ID != Typ.ID)
            {
                result = kategorie.Bezeichnung + sep + result;
                var parentId = DbTools.ToNullableInt(DbConnection.Current.getScalar("SELECT KategorienID FROM kategorien" +
                    " WHERE root=" + kategorie.KategorieTyp.ID.ToString() +
                    " AND lft<" + kategorie.Left.ToString() +
                    " AND rgt>" + kategorie.Right.ToString() +
                    " ORDER BY lft DESC LIMIT 1"));
                if (parentId == null)
                    break;
                kategorie = new Kategorie(parentId.Value);
            }
            return result.Trim(new char[] { sep });
        }
        /// <summary>
        /// An empty path gives Typ's top node. The first segment is tried as a top node with the
        /// same LieferantID condition; on a match the walk starts there and consumes it, otherwise
        /// it starts at Typ's top node. Each further segment selects, among all descendants of the
        /// current node at any depth, the one with the lowest lft whose aBez contains it.
        /// </summary>
        public static int ParsePath(string Path, KategorieTyp Typ, int? LieferantID)
        {
            try
            {
                if (string.IsNullOrEmpty(Path))
                    return Typ.ID;

                var user = new ZJson(User.Current.IsoCode);
                var path = Path.Trim(new char[] { '/' }).Split('/');
                var index = 0;
                var statement = " SELECT KategorienID FROM kategorien WHERE KategorienID = root AND aBez LIKE ? AND LieferantID " +
                    (LieferantID == null ? "IS NULL" : "=" + LieferantID.ToString());
                // The escaped segment is wrapped in quotes and % so it matches a quoted string
                // anywhere in the stored JSON text.
                var root = DbTools.ToNullableInt(DbConnection.Current.getScalar(statement, new Parameter("aBez", "%\"" + DbTools.Escape(path[index]) + "\"%")));
                Kategorie kategorie;
                if (root == null)
                    kategorie = new Kategorie(Typ.ID);
                else
                {
                    kategorie = new Kategorie(root ?? 0);
                    index++;
                }
                while (index < path.Length)
                {
                    statement = "SELECT KategorienID FROM kategorien WHERE root=" + (root ?? Typ.ID).ToString() +
                        " AND lft>" + kategorie.Left.ToString() + " AND rgt<" + kategorie.Right.ToString() + " AND aBez LIKE ?" +
                        " AND LieferantID " + (LieferantID == null ? "IS NULL" : "=" + LieferantID.ToString()) + " ORDER BY lft ASC LIMIT 1";
                    // With no match getScalar gives null, which Convert.ToInt32 turns into 0; any
                    // exception raised while loading is replaced by the ArgumentException below.
                    kategorie = new Kategorie(Convert.ToInt32(DbConnection.Current.getScalar(statement, new Parameter("aBez", "%\"" + DbTools.Escape(path[index]) + "\"%"))));
                    index++;
                }
                return kategorie.ID;
            }
            catch
            {
                throw new ArgumentException(Sprachtools.Translate("Die Kategorie konnte nicht gefunden werden."));
            }
        }
        /// <summary>
        /// Recomputes aFullSubPath for the given node and its subtree, or for every row when
        /// Kategorie is null. Per row, a query joins the node with up to seven ancestors, skipping
        /// rows with lft 1 or less, and joins their raw aBez values with the separator; the outer
        /// ORDER BY keeps the row with the longest lft chain string.
        /// </summary>
        public static bool UpdateSubPath(Kategorie Kategorie)
        {
            using (var t = Transaction.Isolate(DbConnection.Current))
            {
                try
                {
                    var msg = "SELECT * FROM (\n"
                            + " SELECT CONCAT_WS('/',k8.lft,k7.lft,k6.lft,k5.lft,k4.lft,k3.lft,k2.lft,k1.lft) AS Tag,\n"
                            + string.Format("  CONCAT_WS('{0}',k8.aBez,k7.aBez,k6.aBez,k5.aBez,k4.aBez,k3.aBez,k2.aBez,k1.aBez) AS Bez\n", KategorieTools.PATH_SEPARATOR)
                            + " FROM kategorien k1\n"
                            + " LEFT JOIN kategorien k2 ON k1.root=k2.root AND k1.lft>k2.lft AND k1.rgt<k2.rgt AND k2.lft>1\n"
                            + " LEFT JOIN kategorien k3 ON k1.root=k3.root AND k2.lft>k3.lft AND k2.rgt<k3.rgt AND k3.lft>1\n"
                            + " LEFT JOIN kategorien k4 ON k1.root=k4.root AND k3.lft>k4.lft AND k3.rgt<k4.rgt AND k4.lft>1\n"
                            + " LEFT JOIN kategorien k5 ON k1.root=k5.root AND k4.lft>k5.lft AND k4.rgt<k5.rgt AND k5.lft>1\n"
                            + " LEFT JOIN kategorien k6 ON k1.root=k6.root AND k5.lft>k6.lft AND k5.rgt<k6.rgt AND k6.lft>1\n"
                            + " LEFT JOIN kategorien k7 ON k1.root=k7.root AND k6.lft>k7.lft AND k6.rgt<k7.rgt AND k7.lft>1\n"
                            + " LEFT JOIN kategorien k8 ON k1.root=k8.root AND k7.lft>k8.lft AND k7.rgt<k8.rgt AND k8.lft>1\n"
                            + " WHERE k1.KategorienID={0}\n"
                            + " ORDER BY k2.rgt DESC LIMIT 18446744073709551615) a\n"
                            + "ORDER BY LENGTH(Tag) DESC\n"
                            + "LIMIT 1";
                    var isoCode = User.Current.IsoCode;

                    var rows = new ZephirDataTable(DbConnection.Current, "SELECT KategorienID,aFullSubPath FROM kategorien" +
                        (Kategorie == null ? "" : $" WHERE root={Kategorie.KategorieTyp.ID}" +
                        $" AND lft>={Kategorie.Left}" +
                        $" AND rgt<={Kategorie.Right}"));
                    rows.First();
                    while (!rows.EOF)
                    {
                        var id = rows.GetString(0);
                        var parentNames = new System.Collections.Generic.List<ZJson>();
                        var langKeys = new ZList<IsoCode>();

                        // Column 1 is Bez, the joined raw names, compared with the stored path so
                        // that unchanged rows are skipped.
                        var wert = DbConnection.Current.getSingleRow_Raw(String.Format(msg, id))[1].ToString();

                        if (wert != rows.GetString(1))
                        {
                            // Each piece is parsed as a multilingual name, and the union of their
                            // language keys decides which languages the new path gets.
                            var values = wert.Split('/');
                            wert = "";
                            foreach (var item in values)
                            {
                                var good = new ZJson(isoCode, item);
                                parentNames.Add(good);
                                langKeys.TryAddRange(good.IsoCodeKeys);
                                wert += (good.GetString()) + "/";
                            }

                            // For each collected language the path is rebuilt from every
                            // ancestor's name in that language, falling back to GetTempString when
                            // a name lacks it.
                            var backup = new ZJson(isoCode);
                            foreach (var lang in langKeys)
                            {
                                wert = "";
                                foreach (var pn in parentNames)
                                {
                                    wert += (pn.GetString(lang) ?? pn.GetTempString()) + "/";
                                }
                                wert = wert.TrimEnd('/');
                                backup.SetString(lang, wert);
                            }
                            DbConnection.Current.nonquery("UPDATE kategorien SET aFullSubPath=" +
                                DbTools.ValueToDBValue(backup.JSON) +
                                " WHERE KategorienID=" + id);
                        }
                        rows.Next();
                    }
                    return true;
                }
                catch (Exception exc)
                {
                    // Reports the exception and rolls back; false tells the caller the paths were
                    // not updated.
                    Daten.VerweisManager.SendeAusnahme(exc);
                    t.Rollback();
                    return false;
                }
            }
        }
    }
}
