/*
 * Represents one row of the kategorien table, a nested-set tree in which each node has lft/rgt
 * bounds and a root column holding the ID of its KategorieTyp's top node. Every subtree query
 * selects rows with the same root whose bounds lie inside a node's bounds. Instances come either
 * from the ID constructor, which reads the row at once, or from the static list loaders, which
 * fill fields straight from an open reader. AddChild, Delete and Rename write to the table, and
 * AddChild and Rename then have KategorieTools.UpdateSubPath recompute stored paths. Shopware
 * fields are read only when the Shopware 6 module flag is set.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Daten._Interfaces.Wawi;
using Daten.WebShop;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;


namespace WindowsControlLibrary.KategorienControls
{
    public class Kategorie : IDatenbankZeile, IShopware
    {
        /// <summary>
        /// Filled by ShopwareHelper.LoadShopwareFields while loading and written back by
        /// SaveShopwareFields.
        /// </summary>
        public Guid? ShopwareId { get; set; }
        public string ShopwareJson { get; set; }
        public DateTime? ShopwareTsUTC { get; set; }

        /// <summary>
        /// Translated once when the type is first used, so these labels keep the language active at
        /// that moment.
        /// </summary>
        public static string NeueGruppe = Sprachtools.Translate("Neue Gruppe");
        public static string NeuerStamm = Sprachtools.Translate("Neuer Stamm");
        public static string NeuerBereich = Sprachtools.Translate("Neuer Bereich");
        public static string NeuePosition = Sprachtools.Translate("Neue Position");
        public static string NeueKategorie = Sprachtools.Translate("Neue Kategorie");
        public static string NeueRessource = Sprachtools.Translate("Neue Ressource");

        /// <summary>
        /// Captured at construction; instance methods use this connection, while Delete and the
        /// static methods read DbConnection.Current at call time.
        /// </summary>
        private readonly DbConnection dbConn = DbConnection.Current;

        /// <summary>
        /// Multilingual name parsed from aBez for the current user's language; Bezeichnung reads
        /// and writes through it.
        /// </summary>
        private ZJson zjBezeichnung;
        private string subPath;

        /// <summary>
        /// Used by the static loaders, which set fields from a reader that is already open instead
        /// of querying once per row.
        /// </summary>
        private Kategorie() { }

        public Kategorie(int ID)
        {
            this.ID = ID;
            this.Load();
        }

        /// <summary>
        /// A tree's top node is the row whose ID equals its root value, which is the KategorieTyp
        /// ID.
        /// </summary>
        public bool IsRoot { get { return (this.ID == this.KategorieTyp.ID); } }
        public int ID { get; private set; }
        public int Left { get; private set; }
        /// <summary>
        /// Depth with the top node at 1; only the static Load list assigns it, so other
        /// construction paths leave it 0.
        /// </summary>
        public int Level { get; private set; }
        public int Right { get; private set; }
        public KategorieTyp KategorieTyp { get; private set; }
        public string Bezeichnung { get { return this.zjBezeichnung.GetString(); } set { this.zjBezeichnung.SetString(value); } }
        /// <summary>
        /// Computed lazily from ancestor names via FullPath and cached; the setter replaces the
        /// cache. A top node yields an empty path, so it is recomputed on every read.
        /// </summary>
        public string SubPath
        {
            get
            {
                if (string.IsNullOrEmpty(this.subPath))
                    this.subPath = KategorieTools.FullPath(this.ID, this.KategorieTyp);
                return this.subPath;
            }
            set
            {
                this.subPath = value;
            }
        }

        private void Load()
        {
            using (var rdr = this.dbConn.getResultReaderEx
                (" SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " * FROM kategorien WHERE KategorienID=" + this.ID.ToString())
            )
            {

                if (!rdr.Read())
                    throw new ApplicationException(Sprachtools.Translate("Die Kategorie (ID:{0}) konnte nicht gefunden werden!", this.ID));

                this.Left = rdr.GetInt32("lft");
                this.KategorieTyp = KategorieTyp.GetByID(rdr.GetInt32("root"));
                this.Right = rdr.GetInt32("rgt");
                this.zjBezeichnung = new ZJson(User.Current.IsoCode, rdr.GetString("aBez"));
                if (ShopwareHelper.ShopwareV6_Modul_aktiv)
                    ShopwareHelper.LoadShopwareFields(this, rdr);
            }
        }

        /// <summary>
        /// Returns descendants at every depth, not only direct children: all rows of the same root
        /// whose bounds lie strictly inside this node's bounds, each loaded by ID.
        /// </summary>
        public IEnumerable<Kategorie> GetChildren()
        {
            var result = new List<Kategorie>();

            var statement = "SELECT KategorienID FROM kategorien WHERE root = ? AND lft > ? AND rgt < ?";
            using (var rdr = this.dbConn.getResultReaderEx
                (statement,
                new Parameter("root", this.KategorieTyp),
                new Parameter("lft", this.Left),
                new Parameter("rgt", this.Right)
            ))
            {
                while (rdr.Read()) 
                {
                    var child = new Kategorie(rdr.GetInt32("KategorienID"));
                    child.Load();
                    result.Add(child);
                }
                return result;
            }
        }
        /// <summary>
        /// Appends the new node as the last child by opening a two-slot gap at this node's rgt.
        /// Example: this node has lft=1, rgt=6; rows with lft&gt;6 move up by 2, rows with
        /// rgt&gt;=6 (this node too) move up by 2 so this node ends at rgt=8, and the child is
        /// inserted with lft=6, rgt=7.
        /// </summary>
        public Kategorie AddChild(string Name, int? LieferantID = null)
        {
            using (var transaction = Transaction.Wrap(this.dbConn))
            {
                try
                {
                    // Rereads lft/rgt so the gap opens at the current database bounds rather than
                    // at values read earlier.
                    this.Load();

                    this.dbConn.nonquery("UPDATE kategorien SET lft=lft+2 WHERE root=? AND lft>?",
                        new Parameter("root", this.KategorieTyp),
                        new Parameter("rgt", this.Right)
                    );
                    this.dbConn.nonquery("UPDATE kategorien SET rgt=rgt+2 WHERE root=? AND rgt>=?",
                        new Parameter("root", this.KategorieTyp),
                        new Parameter("rgt", this.Right)
                    );

                    // The new row fills the gap with the old rgt value and the next integer; the
                    // returned ID is reloaded through the constructor.
                    var item = new Kategorie(this.dbConn.InsertValues_ID("kategorien",
                        new Parameter("aBez", new ZJson(Name, User.Current.IsoCode).JSON),
                        new Parameter("root", this.KategorieTyp),
                        new Parameter("lft", this.Right),
                        new Parameter("rgt", this.Right + 1),
                        new Parameter("LieferantID", LieferantID)
                    ));
                    KategorieTools.UpdateSubPath(item);
                    return item;
                }
                catch
                {
                    // Rolls back the bound shifts together with the insert so the tree's bounds
                    // stay consistent, then rethrows.
                    transaction.Rollback();
                    throw;
                }
            }
        }
        /// <summary>
        /// Deletes this node and its whole subtree. References from the listed tables to any
        /// category in the subtree are summed first; if there are any, deletion proceeds only when
        /// the user answers Yes, otherwise false is returned.
        /// </summary>
        public bool Delete()
        {
            // One counting query per referencing table and column, joined to kategorien and
            // limited to this node's root and bounds.
            Func<string,string,string> getSql = (string fkTable, string fkColumn) =>
                " SELECT COUNT(*) AS Anzahl FROM "+ fkTable + " t JOIN kategorien k ON k.KategorienID=t."+ fkColumn +
                string.Format(" WHERE lft>= {0}", this.Left) +
                string.Format(" AND rgt<={0}", this.Right) +
                string.Format(" AND root={0}", this.KategorieTyp.ID)
            ;

            var count = Convert.ToInt32(DbConnection.Current.getScalar(
                "SELECT SUM(Anzahl) FROM(" + string.Join(" UNION ALL ",
                    getSql("ansprechpartnerkategorienzuordnung", "KategorienID"),
                    getSql("arbeitsgang", "UntertypID"),
                    getSql("arbeitsgang", "StrukturID"),
                    getSql("arbeitskraft", "UntertypID"),
                    getSql("ArtikelKategorienzuordnung", "KategorienID"),
                    getSql("aufgaben", "KategorienID"),
                    getSql("fahrtenbuch", "KategorieID"),
                    getSql("fahrzeug", "KategorieID"),
                    getSql("formulare", "FormularGrpID"),
                    getSql("kunden", "TourID"),
                    getSql("kundenkategorienzuordnung", "KategorienID"),
                    getSql("LieferantenartikelKategorienZuordnung", "KategorienID"),
                    getSql("lieferantenartikelstamm", "WarengruppenID"),
                    getSql("maschine", "UntertypID"),
                    getSql("PersonalKategorienZuordnung", "KategorienID"),
                    getSql("poolressourcen", "eResUntertyp"),
                    getSql("rabatte", "ArtikelKategorieID"),
                    getSql("rabatte", "KundenKategorieID"),
                    getSql("ressourcenheader", "TypID"),
                    getSql("schicht", "StrukturID"),
                    getSql("StaffeldefinitionKategorienZuordnung", "KategorienID"),
                    getSql("stuecklisten", "GruppeID"),
                    getSql("stuecklistenkategorienzuordnung", "KategorienID"),
                    getSql("werkzeug", "UntertypID")
                ) + ") AS u"));
            if (count > 0 && Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Die {0} wird bereits an {1} Stellen verwendet. Möchten Sie sie trotzdem löschen."
                , this.KategorieTyp.Bezeichnung
                , count), null, Daten.MessageType.Question, Daten.MessageOptions.NoYesCancel)
                    != Daten.MessageOption.Yes)
                return false;

            // Removes every row inside the bounds in one statement; no other row's lft/rgt is
            // changed here.
            DbConnection.Current.nonquery("DELETE FROM kategorien" +
                string.Format(" WHERE lft>={0}", this.Left) +
                string.Format(" AND rgt<={0}", this.Right) +
                string.Format(" AND root={0}", this.KategorieTyp.ID));
            return true;
        }
        /// <summary>
        /// True when both share a KategorieTyp and this node's bounds lie within the other's, so a
        /// node counts as under itself; null gives false.
        /// </summary>
        public bool IstGleichOderUnterKategorieVon(Kategorie Kategorie)
        {
            if (Kategorie == null)
                return false;
            return (this.KategorieTyp == Kategorie.KategorieTyp) && (this.Left >= Kategorie.Left) && (this.Right <= Kategorie.Right);
        }
        /// <summary>
        /// Names are joined with '/' by FullPath and split on '/' by UpdateSubPath, so a name
        /// containing it would break the path segments.
        /// </summary>
        public void Rename(string NeueBezeichnung)
        {
            if (NeueBezeichnung.Contains('/'))
                throw new ApplicationException(Sprachtools.Translate("Die Bezeichnung darf nicht das Trennzeichen '{0}' enthalten.", KategorieTools.PATH_SEPARATOR));

            this.zjBezeichnung.SetString(NeueBezeichnung);
            // Only aBez is written; UpdateSubPath then recomputes stored paths for this node and
            // its descendants, since they include this name.
            this.dbConn.UpdateValues("kategorien", "KategorienID=" + this.ID.ToString()
                , new Parameter("aBez", this.zjBezeichnung.JSON));
            KategorieTools.UpdateSubPath(this);
            this.Bezeichnung = NeueBezeichnung;
        }
        public void SaveShopwareFields()
        {
            var p = new ParameterArray();
            if (ShopwareHelper.ShopwareV6_Modul_aktiv)
                ShopwareHelper.AppendFields4Shopware(this, ref p);
            dbConn.UpdateValues("kategorien",
                String.Format("KategorienID={0}", ID),
                (Parameter[])p
            );
        }
        public override string ToString() { return this.Bezeichnung; }

        /// <summary>
        /// Loads one whole tree in a single query and fills Level. The self-join pairs each node
        /// with every node whose bounds enclose its lft, itself included, so COUNT(*) is its depth:
        /// the top node counts 1, a direct child 2. HAVING keeps nodes with the given LieferantID,
        /// or nodes without one when null.
        /// </summary>
        public static List<Kategorie> Load(KategorieTyp Typ, int? LieferantID = null)
        {
            var result = new List<Kategorie>();

            var statement = "SELECT node1.*" +
                ", COUNT(*) AS level" +
                " FROM kategorien node1" +
                " JOIN kategorien node2 ON node1.lft BETWEEN node2.lft AND node2.rgt" +
                " WHERE node1.root=" + Typ.ID.ToString() +
                " AND node2.root=" + Typ.ID.ToString() +
                " GROUP BY node1.lft" +
                " HAVING " + (LieferantID == null ? "node1.LieferantID IS NULL" : $"node1.LieferantID={LieferantID}");

            using (var rdr = DbConnection.Current.getResultReaderEx(statement))
            {
                var isoCode = User.Current.IsoCode;
                while (rdr.Read())
                {
                    var item = new Kategorie()
                    {
                        ID = rdr.GetInt32("kategorienID"),
                        Left = rdr.GetInt32("lft"),
                        KategorieTyp = KategorieTyp.GetByID(rdr.GetInt32("root")),
                        Right = rdr.GetInt32("rgt"),
                        Level = rdr.GetInt32("level"),
                        zjBezeichnung = new ZJson(isoCode, rdr.GetString("aBez"))
                    };
                    if (ShopwareHelper.ShopwareV6_Modul_aktiv)
                        ShopwareHelper.LoadShopwareFields(item, rdr);
                    result.Add(item);
                }
            }

            return result;
        }
        /// <summary>
        /// Finds categories whose name path, split on backslashes, matches Pfad. Candidates are
        /// rows whose aBez matches the last segment, lowercased; for each one the query returns
        /// itself and its ancestors, excluding top nodes, ordered from the outermost down.
        /// </summary>
        public static List<int> GetListeIDs(string Pfad, KategorieTyp Typ)
        {
            var result = new List<int>();
            var pfad
                = Pfad.Split('\\');
            if (pfad.Length > 0)
            {
                var subpfadJSON = new ZJson(User.Current.IsoCode, pfad[pfad.Length - 1].ToLower()); // letzter Pathname

                var statement = "SELECT k1.KategorienID,k2.aBez FROM kategorien k1 JOIN kategorien k2 ON k1.root=k2.root AND k2.lft<=k1.lft AND k2.rgt>=k1.rgt AND k2.kategorienid<>k2.root" +
                    " WHERE k1.aBez LIKE ?" +
                    (Typ.ID > 0 ? " AND k1.root=" + Typ.ID.ToString() : "") +
                    " ORDER BY k1.kategorienid,k2.lft";
                using (var rdr = DbConnection.Current.getResultReaderEx(statement,
                    new Parameter("aBez", string.IsNullOrWhiteSpace(subpfadJSON.JSON) ? "" : subpfadJSON.JSON)))
                {
                    // katId is the candidate being read, level the next segment index, fehler
                    // whether a name mismatched or the chain ran longer than the path.
                    var katId = 0;
                    var level = 0;
                    var fehler = false;
                    while (rdr.Read())
                    {
                        // A new ID means the previous candidate is complete; it is accepted only
                        // with no mismatch and exactly one row per segment. Example: path A\B with
                        // B below A below the top node gives rows A, B, so level reaches 2 and B
                        // is added.
                        if (rdr.GetInt32("KategorienID") != katId)
                        {
                            if ((katId != 0) && (!fehler) && (level == pfad.Length))
                                result.Add(katId);
                            katId = rdr.GetInt32("KategorienID");
                            level = 0;
                            fehler = false;
                        }
                        if ((level >= pfad.Length)
                            || (pfad[level] != new ZJson(User.Current.IsoCode, rdr.GetString("aBez")).GetString())
                        )
                            fehler = true;
                        level++;
                    }
                    // The last candidate has no following ID change, so it is checked here.
                    if ((katId != 0) && (!fehler) && (level == pfad.Length))
                    {
                        result.Add(katId);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Loads the categories assigned to the given records through an assignment table that has
        /// a KategorienID column; a category assigned to several listed records appears once per
        /// assignment. Level is not filled.
        /// </summary>
        internal static List<Kategorie> LoadListe(IEnumerable<int> DatensatzIDs, string ZuordnungsTable, string ZuordnungsIdColumn)
        {
            var result = new List<Kategorie>();
            using (var rdr = DbConnection.Current.getResultReaderEx
                ("SELECT kg.* FROM kategorien kg," + ZuordnungsTable + " z" +
                " WHERE z." + ZuordnungsIdColumn + " IN(" + String.Join(",", DatensatzIDs) + ") AND kg.KategorienID=z.KategorienID"))
            {
                var iso = User.Current.IsoCode;
                while (rdr.Read())
                {
                    var item = new Kategorie()
                    {
                        ID = rdr.GetInt32("kategorienID"),
                        Left = rdr.GetInt32("lft"),
                        KategorieTyp = KategorieTyp.GetByID(rdr.GetInt32("root")),
                        Right = rdr.GetInt32("rgt"),
                        zjBezeichnung = new ZJson(iso, rdr.GetString("aBez"))
                    };
                    if (ShopwareHelper.ShopwareV6_Modul_aktiv)
                        ShopwareHelper.LoadShopwareFields(item, rdr);
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
