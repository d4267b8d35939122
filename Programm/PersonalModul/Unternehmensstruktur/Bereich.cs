/*
 * Represents an organisational area as one node of a nested-set tree in the bereiche table, where
 * each row's lft/rgt pair encloses the pairs of all its descendants. Loading by ID reads the row,
 * works out the node's depth and creates a row lock, and Save writes every column back inside a
 * transaction. AddChild makes room by shifting the lft/rgt values to its right by 2, inserts a new
 * row, and then turns the current instance into that new child. Verschieben moves a node by
 * re-inserting it and each of its descendants under their parents. Static helpers gather areas,
 * active staff or workplaces, either for one area or for a whole subtree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Daten;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.AnschriftControls;
using DatabaseLibrary.JSON;
using DatabaseLibrary;

namespace PersonalModul.Unternehmensstruktur
{
    public class Bereich : IBereich
    {
        /// <summary>
        /// FullPath puts its first element between a parent name and a child name.
        /// </summary>
        public static readonly char[] Separators = { '\\' };
        //Attribute
        private IWerkbereich werkbereich;
        private int bereichID;
        private int werkbereichID;
        private string vaterknotenname;
        /// <summary>
        /// Public and written directly; Save stores it through NullsafeInt, and AddChild resets it
        /// to 0 for a new child.
        /// </summary>
        public int leiterID;
        /// <summary>
        /// Save stores values of 0 or below as 0.
        /// </summary>
        public int typID;
        private int anschriftID;
        private int währungID;
        private decimal energieTarif;
        private string email;
        private string web;
        private bool eigeneAnschrift;
        private Anschrift anschrift;
        private DbConnection dbConn;
        private DataRowLocker rowlocker;
        private ZJson jsonBezeichnung;
        private ZJson jsonBemerkung;
        private NiederlassungsTyp niederlassungstyp;
        /// <summary>
        /// Only AddChild sets this, so only instances that were just inserted count as new, for
        /// Discard and Delete.
        /// </summary>
        private bool isNew;
        private bool isDeleted;
        private bool isModified;
        private bool gesperrt;
        /// <summary>
        /// Cache for the Niederlassung getter, filled on first use and never cleared.
        /// </summary>
        private Bereich niederlassung;
        private Bereich hauptniederlassung;
        /// <summary>
        /// The nested-set bounds as loaded; ancestor, subtree and insert logic all compare these
        /// in-memory values, so they can drift from the table once other rows are moved.
        /// </summary>
        private int left, right;
        private int level;

        //Konstruktor
        private Bereich()
        {
            // Starts both texts as empty multilingual values for the current user's language, so
            // the property setters work before any row is loaded.
            IsoCode iso = User.Current.IsoCode;
            jsonBezeichnung = new ZJson(iso);
            jsonBemerkung = new ZJson(iso);
        }

        /// <summary>
        /// Needs an existing row: Load throws an ApplicationException when the ID is not found.
        /// </summary>
        public Bereich(int BereichID)
            : this()
        {
            dbConn = DbConnection.Current;
            bereichID = BereichID;
            Load();
        }

        /// <summary>
        /// Leaves dbConn and rowlocker unset and loads nothing, so only the in-memory properties
        /// can be used on such an instance.
        /// </summary>
        public Bereich(int id, string bezeichnung)
            : this()
        {
            bereichID = id;
            Bezeichnung = bezeichnung;
            isModified = true;
        }
        //Eigenschaften
        public string Bezeichnung
        {
            get { return jsonBezeichnung.ToString(); }
            set { jsonBezeichnung.SetString(value); }
        }

        public string Bemerkung
        {
            get { return jsonBemerkung.ToString(); }
            set { jsonBemerkung.SetString(value); }
        }

        public int BereichID
        {
            get { return bereichID; }
            set { bereichID = value; }
        }

        public Anschrift Anschrift
        {
            get
            {
                // Loads the address lazily, only when an ID is valid, and caches it.
                if (anschrift == null && DatensatzToolkit.IsValidID(anschriftID))
                    anschrift = new Anschrift(anschriftID, null);
                return anschrift;
            }
            set
            {
                anschrift = value;
                // A null address, or one without a valid ID, stores 0, and Save writes that
                // through NullsafeInt.
                if (value == null || !DatensatzToolkit.IsValidID(value.ID))
                {
                    anschriftID = 0;
                    return;
                }
                anschriftID = value.ID;
            }
        }

        public Bereich Hauptniederlassung
        {
            get
            {
                // A head office is its own head office; any other area takes the first row in the
                // table marked as head office, whatever tree it sits in.
                if (Niederlassungstyp == NiederlassungsTyp.Hauptniederlassung)
                    return this;
                if (hauptniederlassung == null)
                {
                    // Result is cached; if no row is found or its ID is invalid, the getter
                    // returns null and queries again on the next call.
                    var temp = dbConn.getSingleColumn("SELECT BereicheID FROM bereiche WHERE eNiederlassungstyp=" + NiederlassungsTyp.Hauptniederlassung.ID);
                    if (temp != null && temp.Count > 0)
                    {
                        int i = Convert.ToInt32(temp[0]);
                        if (DatensatzToolkit.IsValidID(i))
                            hauptniederlassung = new Bereich(i);
                    }
                }
                return hauptniederlassung;
            }
        }

        public Bereich Niederlassung
        {
            get
            {
                // An area that is itself a branch of either kind counts as its own branch.
                if (Niederlassungstyp != NiederlassungsTyp.KeineNiederlassung)
                    return this;
                if (niederlassung == null)
                {
                    // node1 runs over the strict ancestors of this area that are branches; ORDER
                    // BY lft DESC LIMIT 1 picks the deepest, that is the nearest such ancestor.
                    // Null when there is none.
                    string sqlStmt = "SELECT node1.BereicheID FROM bereiche node1 JOIN bereiche node2 ON node1.lft<node2.lft AND node1.rgt>node2.rgt AND node2.BereicheID= "
                        + bereichID + " WHERE node1.eNiederlassungstyp=" + NiederlassungsTyp.Unterniederlassung.ID + " OR node1.eNiederlassungstyp=" +
                        NiederlassungsTyp.Hauptniederlassung.ID + " ORDER BY node1.lft DESC LIMIT 1";

                    var temp = dbConn.getScalar(sqlStmt);
                    if (temp != null)
                    {
                        int i = Convert.ToInt32(temp);
                        if (DatensatzToolkit.IsValidID(i))
                            niederlassung = new Bereich(i);
                    }
                }
                return niederlassung;
            }
        }

        public bool IstNiederlassung
        {
            get { return Niederlassungstyp != NiederlassungsTyp.KeineNiederlassung; }
        }


        public bool Editiermodus
        {
            get { return rowlocker.Editiermodus; }
        }

        public int ID
        {
            get { return bereichID; }
        }

        public int WerkbereichID
        {
            get { return werkbereichID; }
            set { werkbereichID = value; }
        }

        public int WährungID
        {
            get { return währungID; }
            set { währungID = value; }
        }

        public int AnschriftID
        {
            get { return anschriftID; }
            set { anschriftID = value; }
        }

        public decimal EnergieTarif
        {
            get { return energieTarif; }
            set { energieTarif = value; }
        }

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        public string Web
        {
            get { return web; }
            set { web = value; }
        }

        public NiederlassungsTyp Niederlassungstyp
        {
            get { return niederlassungstyp; }
            set { niederlassungstyp = value; }
        }

        public bool EigeneAnschrift
        {
            get { return eigeneAnschrift; }
            set { eigeneAnschrift = value; }
        }

        public bool Gesperrt
        {
            get { return gesperrt; }
            set { gesperrt = value; }
        }

        public IWerkbereich Werkbereich
        {
            get
            {
                // An ID of 0 means no plant area, and any cached object is then ignored.
                if (werkbereichID == 0)
                    return null;
                if (werkbereich == null)
                    werkbereich = (IWerkbereich)ObjectSupport.ObjectLoader(Dlls.Daten_Pps, "PPS.Organisationseinheiten.Werkbereich", werkbereichID);
                return werkbereich;
            }
            set { werkbereich = value; }
        }

        public string Vaterknotenname
        {
            get
            {
                // Re-queried on every read. Returns the raw aBez of the nearest strict ancestor
                // without decoding it through ZJson, or "" at the top of the tree.
                string sql = "SELECT aBez FROM bereiche WHERE lft<(SELECT lft FROM bereiche WHERE BereicheID="
                    + bereichID + ") AND rgt>(SELECT rgt FROM bereiche WHERE BereicheID=" + bereichID + ") ORDER BY lft DESC LIMIT 1";
                object o = dbConn.getScalar(sql);
                vaterknotenname = (o == null) ? "" : o.ToString();
                return vaterknotenname;
            }
        }

        public IList BereichTypen
        {
            get
            {
                // Runs a new query on each access.
                return GetBereichTypen();
            }
        }

        public bool IsNew
        {
            get
            {
                return isNew;
            }
        }

        public bool Modified
        {
            get { return isModified; }
        }

        public bool IsDeleted
        {
            get { return isDeleted; }
        }

        /// <summary>
        /// Hierarchielevel im "Root Baum"
        /// </summary>
        public int Level
        {
            get { return level; }
        }

        public int Right
        {
            get { return right; }
        }

        public int Left
        {
            get { return left; }
        }
        //Methoden
        private void Load()
        {
            // Reads the row again and overwrites every loaded field; QueryEditmode depends on this
            // to start editing from the current database state.
            using (DataReaderEx r = dbConn.getResultReaderEx("SELECT * FROM bereiche WHERE BereicheID=" + ID))
            {
                if (!r.Read())
                    throw new ApplicationException(Sprachtools.Translate("Der Bereich konnte nicht gefunden werden"));
                IsoCode iso = User.Current.IsoCode;
                right = r.GetInt32("rgt");
                left = r.GetInt32("lft");
                typID = r.GetInt32("typID");
                jsonBezeichnung = new ZJson(iso, r.GetString("aBez"));
                jsonBemerkung = new ZJson(iso, r.GetString("aBemerkung"));
                WerkbereichID = r.GetNullsafeInt("WerkbereichID", 0);
                leiterID = r.GetNullsafeInt("LeiterID", 0);
                gesperrt = r.GetBoolean("bDefault");
                WährungID = r.GetInt32("WaehrungID");
                AnschriftID = r.GetNullsafeInt("AnschriftID", 0);
                EnergieTarif = r.GetDecimal("fpEnergietarif");
                Email = r.GetString("aEmail");
                Web = r.GetString("aWeb");
                EigeneAnschrift = r.GetBoolean("bEigeneAnschrift");
                Niederlassungstyp = NiederlassungsTyp.GetByID(r.GetInt32("eNiederlassungstyp"));
            }
            if (ID == 0)
                level = 0;
            else
            {
                // Counts the ancestors of this node including itself, looking only at rows with
                // root=0. For example, a node under two ancestors counts 3 and gets level 2. No
                // result gives level 0.
                string sqlStmt = "SELECT COUNT(*) AS level FROM bereiche AS node1, bereiche AS node2 WHERE node1.root=0 AND node2.root=0 AND node1.lft BETWEEN node2.lft AND node2.rgt AND node1.bereicheID="
                    + ID + " GROUP BY node1.lft";

                object o = dbConn.getScalar(sqlStmt);
                level = o == null ? 0 : Convert.ToInt32(o) - 1;
            }
            // Recreated on every load, so the lock refers to the current ID.
            rowlocker = CreateDataRowLocker();
        }
        /// <summary>
        /// Writes only WerkbereichID in its own transaction; every other field stays as it is in
        /// the database.
        /// </summary>
        public void update()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                Parameter[] param = new Parameter[]{
					new Parameter("WerkbereichID", DbConnection.NullsafeInt(werkbereichID)),
				};
                dbConn.UpdateValues("bereiche", "bereicheID=" + bereichID, param);
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Speichert den Bereich in der Datenbank.
        /// </summary>
        public void Save()
        {
            try
            {
				dbConn.BeginTransaction_OBSOLETE();
                // Area 0 sends a "Standardbereich" message through VerweisManager, but the save
                // still goes ahead.
                if (ID == 0)
                    VerweisManager.SendMessage(Sprachtools.Translate("Standardbereich"));
                // Writes the in-memory lft/rgt values too; Verschieben uses this to move a row to
                // new bounds.
                dbConn.UpdateValues("bereiche", "bereicheID=" + bereichID, new Parameter[]{
                    new Parameter("aBez",jsonBezeichnung.JSON),
                    new Parameter("aBemerkung",jsonBemerkung.JSON),
                    new Parameter("typID", typID > 0 ? typID : 0),
                    new Parameter("leiterID", DbConnection.NullsafeInt(leiterID)),
                    new Parameter("WaehrungID",WährungID),
                    new Parameter("AnschriftID",DbConnection.NullsafeInt(AnschriftID)),
                    new Parameter("bEigeneAnschrift",EigeneAnschrift),
                    new Parameter("eNiederlassungstyp",Niederlassungstyp.ID),
                    new Parameter("fpEnergietarif",EnergieTarif),
                    new Parameter("aEmail",Email),
                    new Parameter("aWeb",Web),
                    new Parameter("WerkbereichID", DbConnection.NullsafeInt(werkbereichID)),
                    new Parameter("lft",left),
                    new Parameter("rgt",right),
                    new Parameter("bDefault",gesperrt)
                });
                // Reading Anschrift may load the address first; it is saved in the same
                // transaction, so a failure there rolls back the area update as well.
                if (Anschrift != null)
                    Anschrift.Save();
                dbConn.Commit_OBSOLETE();
                // The flags are cleared only after a successful commit.
                isModified = false;
                isNew = false;
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        public void Delete()
        {
            // bDefault is read into gesperrt and protects the row from deletion.
            if (gesperrt)
                throw new ApplicationException(Sprachtools.Translate("Der Bereich kann nicht gelöscht werden, da er geschützt ist."));
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("DELETE FROM Bereiche WHERE BereicheID=" + bereichID);
                dbConn.Commit_OBSOLETE();
                // A branch office that AddChild gave its own copied address loses that address
                // too, and only after the row delete has been committed.
                if (Niederlassungstyp == NiederlassungsTyp.Unterniederlassung && IsNew && EigeneAnschrift)
                    Anschrift.AnschriftLöschen(AnschriftID);
                isDeleted = true;
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                // Any failure, whether from the delete or from the address removal, is reported as
                // "already in use", and the original exception is dropped.
                throw new ApplicationException(Sprachtools.Translate("Der Bereich kann nicht gelöscht werden, da er bereits verwendet wird."));
            }
        }

        public void Discard()
        {
            // A node created by AddChild already exists in the table, so discarding it deletes the
            // row; otherwise only the lock is released.
            if (isNew)
            {
                Delete();
                return;
            }
            LeaveEditmode();
            isModified = false;
        }

        public void Rename(string newlabel)
        {
            if (bereichID == 0)
                VerweisManager.SendMessage(Sprachtools.Translate("Standardbereich"));
            Bezeichnung = newlabel;
            // Writes the name at once, outside any transaction, but still marks the object
            // modified so that a later Save writes the remaining fields.
            dbConn.UpdateValues("bereiche", "BereicheID=" + bereichID, new Parameter("aBez", jsonBezeichnung.JSON));
            isModified = true;
        }

        public override string ToString()
        {
            return "Bezeichnung: " + Bezeichnung + "\nBemerkung: " + Bemerkung + "\nID: " + bereichID + "\nTyp: " + typID +
                "\nLeiter: " + leiterID + "\nModified: " + Modified;
        }

        #region Editiermodus

        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(User.Current, "Bereiche", "BereicheID", ID);
        }

        /// <summary>
        /// Returns false when the lock is not granted. On success the row is reloaded, and a lock
        /// held by someone else is turned into a message that names that user.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                if (rowlocker.QueryEditmode())
                {
                    Load();
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException efe)
            {
                throw new ApplicationException(Sprachtools.Translate("Der Bereich kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird", efe.User.VollName));
            }
        }

        public void LeaveEditmode()
        {
            rowlocker.LeaveEditmode();
        }

        #endregion

        #region Für Anzeige vorbereitete Methoden
        public void SetModified()
        {
            isModified = true;
        }

        public string GetBereichTypByID(int typID)
        {
            // Decodes the stored name into the current user's language; throws if the type ID does
            // not exist.
            using (DataReaderEx reader = dbConn.getResultReaderEx("SELECT aBezeichnung FROM bereicheTyp WHERE bereicheTypID = " + typID))
            {
                if (!reader.Read())
                    throw new ApplicationException(Sprachtools.Translate("Der BereichTyp konnte nicht gefunden werden"));
                var json = new ZJson(User.Current.IsoCode, reader.GetString("aBezeichnung"));
                return json.GetString();
            }
        }
        #endregion

        #region Traversierung

        public void AddChild(string name, int typ, int WährungID, decimal Energtarif, bool EigeneAnschrift, NiederlassungsTyp NiederTyp, Anschrift Anschrift, bool Verschiebung, string Email, string Web)
        {
            // Transaktionen eröffnen
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // Es wird ein Knoten erzeugt. Um den nötigen "Platz" für einen neuen Knoten zu haben
                // werden alle links und rechts weiter rechts im Baum um 2 erhöht.
                dbConn.nonquery("UPDATE bereiche SET lft=lft+2 WHERE lft>?", new Parameter("rgt", right));
                // Uses >= so that the parent's own rgt also grows and ends up enclosing the new
                // child.
                dbConn.nonquery("UPDATE bereiche SET rgt=rgt+2 WHERE rgt>=?", new Parameter("rgt", right));

                werkbereichID = 0;
                gesperrt = false;
                this.WährungID = WährungID;
                this.EnergieTarif = Energtarif;
                this.EigeneAnschrift = EigeneAnschrift;
                this.Email = Email;
                this.Web = Web;
                Niederlassungstyp = NiederTyp;
                // When moving, the new node either keeps the given address or takes the address of
                // the branch found through Niederlassung, which is evaluated while bereichID still
                // holds the parent's ID.
                if (Verschiebung)
                {
                    if (EigeneAnschrift) AnschriftID = Anschrift.ID; else AnschriftID = Niederlassung.Anschrift.ID;
                }
                else if (Niederlassungstyp == NiederlassungsTyp.Unterniederlassung)
                    this.Anschrift = new Anschrift(Anschrift, true);
                else
                    AnschriftID = Anschrift.ID;
                Bezeichnung = name;
                Bemerkung = "";
                //Neuen Knoten einfügen
                int newid = dbConn.InsertValues_ID("bereiche", new Parameter("aBez", jsonBezeichnung.JSON),
                    new Parameter("aBemerkung", jsonBezeichnung.JSON),
                    new Parameter("lft", right),
                    new Parameter("rgt", right + 1),
                    new Parameter("WerkbereichID", DbConnection.NullsafeInt(werkbereichID)),
                    new Parameter("TypID", typ),
                    new Parameter("bDefault", gesperrt),
                    new Parameter("WaehrungID", this.WährungID),
                    new Parameter("AnschriftID", DbConnection.NullsafeInt(AnschriftID)),
                    new Parameter("bEigeneAnschrift", this.EigeneAnschrift),
                    new Parameter("eNiederlassungstyp", Niederlassungstyp.ID),
                    new Parameter("fpEnergietarif", EnergieTarif),
                    new Parameter("aEmail", this.Email),
                    new Parameter("aWeb", this.Web));
                // A returned ID of 0 only sends a "Standard" message through VerweisManager;
                // processing then goes on with ID 0.
                if (newid == 0)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Standard"));
                }
                // From here on this instance stands for the new child: it takes the new ID, the
                // old rgt as its lft, and a level one deeper, while the parent's state is no
                // longer held anywhere.
                bereichID = newid;
                leiterID = 0;
                left = right;
                right = right + 1;
                typID = typ;
                level++;
                // The lock is built for the new ID but not acquired, and isNew makes Discard
                // delete the inserted row.
                rowlocker = CreateDataRowLocker();
                dbConn.Commit_OBSOLETE();
                isModified = true;
                isNew = true;
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Testet ob der Bereich ein Kind von b ist
        /// </summary>
        /// <param name="b">Bereich der als Vater gewertet wird</param>
        /// <returns>true wenn es sich um ein Kind handelt</returns>
        public bool IsChildVon(Bereich b)
        {
            // The range is inclusive, so a node counts as a child of itself; b's in-memory bounds
            // are used. A null result is treated as not a child.
            var l = DbConnection.Current.getSingleColumn_Int32("SELECT BereicheID FROM bereiche WHERE lft BETWEEN " + b.left.ToString() + " AND " + b.right.ToString());
            return l != null && l.Contains(bereichID);
        }

        /// <summary>
        /// Liefert die erste Parentebene des Bereichs
        /// </summary>
        public Bereich GetParent()
        {
            // Area 0 and any node without an ancestor return themselves, so callers cannot tell
            // "no parent" from a real parent by null.
            if (bereichID == 0)
                return this;

            string SQLstmt = "SELECT node1.bereicheID " +
                      "FROM bereiche node1, bereiche node2 " +
                      "WHERE node1.lft<node2.lft AND node1.rgt>node2.rgt " +
                      "and node2.bereicheID=" + bereichID +
                      " ORDER BY node1.lft DESC LIMIT 1";
            object node = dbConn.getScalar(SQLstmt);
            if (node != null)
            {
                return new Bereich(Convert.ToInt32(node));
            }
            return this;
        }

        public static List<Bereich> GetListe()
        {
            List<Bereich> bereiche = new List<Bereich>();
            // Level here counts the node itself with no root filter, so a top node gets 1, unlike
            // Load, which subtracts 1. Each row then triggers a full Load through the constructor,
            // and area 0 is left out.
            string sqlStmt = "SELECT node1.BereicheID AS ID, node1.aBez AS Bez, COUNT(*) AS level FROM bereiche AS node1, bereiche AS node2 WHERE node1.lft BETWEEN node2.lft AND node2.rgt AND node1.BereicheID>0 GROUP BY node1.lft";

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sqlStmt))
            {
                while (reader.Read())
                {
                    Bereich b = new Bereich(reader.GetInt32("ID"));
                    b.level = reader.GetInt32("level");
                    bereiche.Add(b);
                }
            }

            return bereiche;
        }

        public static IList GetPersonalListe(int bereichID)
        {
            IList l = new ArrayList();
            // Only employees still marked active are returned, each loaded as its own Mitarbeiter.
            string sqlStmt = "SELECT PersID FROM personal WHERE BereichID=" + bereichID + " AND bMitarbeiterNochAktiv=1";

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sqlStmt))
            {
                while (reader.Read())
                {
                    Mitarbeiter m = new Mitarbeiter(reader.GetInt32("PersID"), false, true);
                    l.Add(m);
                }
            }
            return l;
        }

        public static IList GetPersonalListeAll(int bereichID)
        {
            Bereich root = new Bereich(bereichID);
            IList l = new ArrayList();
            foreach (Bereich b in GetListe())
            {
                // Inclusive bounds, so the root area's own staff are included. Every area is
                // loaded through GetListe just to test its bounds.
                if (b.left >= root.left && b.right <= root.right)
                    foreach (Mitarbeiter m in Bereich.GetPersonalListe(b.BereichID))
                        l.Add(m);
            }
            return l;
        }

        public static IList GetArbeitsplätzeListe(int bereichID)
        {
            IList l = new ArrayList();
            // Unlike the staff list, there is no active filter here.
            string sqlStmt = "SELECT ArbeitsplatzID FROM arbeitsplaetze WHERE BereicheID = " + bereichID;

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sqlStmt))
            {
                while (reader.Read())
                {
                    Arbeitsplatz.Arbeitsplatz a = new Arbeitsplatz.Arbeitsplatz(reader.GetInt32("ArbeitsplatzID"));
                    l.Add(a);
                }
            }
            return l;
        }

        public static IList GetArbeitsplätzeListeAll(int bereichID)
        {
            Bereich root = new Bereich(bereichID);
            IList l = new ArrayList();
            foreach (Bereich b in GetListe())
            {
                // Same subtree test as GetPersonalListeAll, including the root itself.
                if (b.left >= root.left && b.right <= root.right)
                    foreach (Arbeitsplatz.Arbeitsplatz a in Bereich.GetArbeitsplätzeListe(b.BereichID))
                        l.Add(a);
            }
            return l;
        }

        public static bool Verschieben(Bereich old, Bereich ziel)
        {
            try
            {
                // Because IsChildVon is inclusive, moving a node onto itself or into its own
                // subtree is refused.
                if (ziel.IsChildVon(old))
                    return false;

                // Die Kinder bekommen andere Vaterknoten um nicht Mitverschoben zu werden
                string SqlStmt = "SELECT node2.bereicheID AS child " +
                               "FROM Bereiche AS node1, Bereiche AS node2 " +
                               "WHERE node1.lft<node2.lft AND node1.rgt>node2.rgt " +
                               "AND node2.bereicheID IN (SELECT bereicheID from bereiche WHERE lft BETWEEN "
                               + (old.left + 1).ToString() + " AND " + old.right.ToString() + ") GROUP BY node2.bereicheID ORDER BY node2.lft";
                IList l = DbConnection.Current.getSingleColumn(SqlStmt);
                IList parents = new ArrayList();
                // Parent IDs are captured before anything moves. IDs stay the same during the
                // move, so reloading them later finds the parents at their new positions.
                foreach (string s in l)
                    parents.Add(new Bereich(int.Parse(s)).GetParent().BereichID);

                // Der alte Knoten wird verschoben
                Bereich temp = new Bereich(ziel.BereichID);
                // Inserts a placeholder under the target only to reserve lft/rgt space there;
                // after the call temp is the placeholder, not the target.
                temp.AddChild(old.Bezeichnung, old.typID, old.WährungID, old.EnergieTarif, old.EigeneAnschrift, old.Niederlassungstyp, old.Anschrift, !(old.Niederlassung.ID == ziel.Niederlassung.ID), old.Email, old.Web);
                // Links-Rechts-Werte werden vom AddChild-Knoten übernommen.
                old.left = temp.left; old.right = temp.right;
                // When the branch changes, old takes the address assigned to the placeholder, and
                // temp's own-address flag is cleared so that temp.Delete does not remove that
                // address.
                if (old.Niederlassung.ID != ziel.Niederlassung.ID) { old.AnschriftID = temp.AnschriftID; temp.EigeneAnschrift = false; }
                old.Save();

                //Der davor erzeugte Knoten wird entfernt
                temp.Delete();

                // Each descendant is re-inserted in the same way under its recorded parent, which
                // by then has already been moved when it lies inside the moved subtree.
                for (int i = 0; i < l.Count; i++)
                {
                    old = new Bereich(int.Parse(((string)l[i])));
                    temp = new Bereich((int)parents[i]);
                    temp.AddChild(old.Bezeichnung, old.typID, old.WährungID, old.EnergieTarif, old.EigeneAnschrift, old.Niederlassungstyp, old.Anschrift, !(old.Niederlassung.ID == ziel.Niederlassung.ID), old.Email, old.Web);
                    // Links-Rechts-Werte werden vom AddChild-Knoten übernommen.
                    old.left = temp.left;
                    old.right = temp.right;
                    if (old.Niederlassung.ID != ziel.Niederlassung.ID) { old.AnschriftID = temp.AnschriftID; temp.EigeneAnschrift = false; }
                    old.Save();
                    temp.Delete();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any error is shown to the user and reported as false; the transactions of steps
                // already finished are not undone.
                VerweisManager.SendException(ex, null, Sprachtools.S_Achtung);
                return false;
            }
        }

        private static IList GetBereichTypen()
        {
            IList typen = new ArrayList();
            // Returns the raw stored names without ZJson decoding, and leaves out type IDs of 0
            // and below.
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT aBezeichnung FROM bereichetyp WHERE BereicheTypID>0"))
            {
                while (reader.Read())
                {
                    typen.Add(reader.GetString("aBezeichnung"));
                }
            }
            return typen;
        }

        public static string FullPath(int pk)
        {
            // Area 0 has no path.
            if (pk == 0)
                return "";

            Bereich b = new Bereich(pk);
            string path = b.Bezeichnung;
            // Only the nearest ancestor is added, so the path has at most two parts, for example
            // "Produktion\Montage".
            IList parent = DbConnection.Current.getSingleRow_Raw("SELECT aBez FROM bereiche WHERE lft<" + b.left + " AND rgt>" + b.right + " ORDER BY lft DESC LIMIT 1");
            if (parent != null)
                path = new ZJson(User.Current.IsoCode, parent[0].ToString()).GetString() + Separators[0] + path;

            return path;
        }
        #endregion
    }
}
