/*
 * Stores inventory selection settings through the user's database connection.
 * ZuordnungLagerselektionsvorlage keeps one warehouse and area, with their labels, for a selection
 * template in zuordnunglagerselektionvorlage. ZuordnungSelektionsvorgabe keeps a selection
 * criterion per inventory in zuordnungselektionsvorgabe. Through Lagerliste it also keeps a list
 * of ZuordnungLagerselektion children that go to zuordnunglagerselektion. The constructors that
 * take an ID load the row at once. Insert, Update and the Delete methods each wrap their SQL in
 * begin/commit and roll back and rethrow on failure. Insert reads back the generated key so that
 * children can be linked to it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Daten;

using DatabaseLibrary;

using WaWi.Artikel.Inventur;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Serials;

using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

using Daten.Wawi.Artikel.Artikelstamm;

namespace Daten.Wawi.Artikel.Inventur
{
    /// <summary>
    /// Auslagerungstabelle für Zuordnung der Lager einer einzelnen Lagerselektionsvorgabe.
    /// </summary>
    public class ZuordnungLagerselektionsvorlage
    {
        //Objekt Variablen
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        /// <summary>
        /// Taken from the user at construction; every insert, load and delete of an instance runs
        /// through this connection and its transaction calls.
        /// </summary>
        private DbConnection dbConn;

        private int lagerID;
        private int lagerBereichID;
        /// <summary>
        /// Key of the row in zuordnunglagerselektionvorlage; Insert sets it from the generated ID
        /// and Load selects by it.
        /// </summary>
        private int lagerSelektionsVorlageID;
        /// <summary>
        /// ID of the parent selection template, written as SelektionsvorlageID on insert; Load does
        /// not read it back from the row.
        /// </summary>
        private int zuordnungvorlageID;

        private string lagerBezeichnung;
        private string lagerBereichBezeichnung;

        /// <summary>
        /// Initialisiert ein neue Instanz deren Datenbankverbindung aus dem User-Objekt entnommen wird.
        /// </summary>
        /// <param name="User"></param>
        public ZuordnungLagerselektionsvorlage(User User)
        {
            this.user = User;
            this.dbConn = this.user.Datenbankverbindung;
        }

        /// <summary>
        /// Initialisiert ein neue Instanz und lädt die Daten aus der Datenbank.
        /// </summary>
        /// <param name="User">User; Datenbankverbindung.</param>
        /// <param name="ZuordID">ID der zugehörigen Selektionsvorlage.</param>
        /// <param name="Zuordnunglagerid">ID der auszulesenden Lagerzuordnung.</param>
        public ZuordnungLagerselektionsvorlage(User User, int ZuordID, int Zuordnunglagerid)
            : this(User)
        {
            // Load builds its query from lagerSelektionsVorlageID, so both IDs must be assigned
            // before it runs.
            this.user = User;
            this.dbConn = user.Datenbankverbindung;
            this.zuordnungvorlageID = ZuordID;
            this.lagerSelektionsVorlageID = Zuordnunglagerid;
            this.Load();
        }

        public int LagerBereichID
        {
            get { return lagerBereichID; }
            set
            {
                lagerBereichID = value;
            }
        }

        public int LagerID
        {
            get { return lagerID; }
            set
            {
                lagerID = value;
            }
        }

        public int LagerSelektionsVorlageID
        {
            get { return lagerSelektionsVorlageID; }
            set
            {
                lagerSelektionsVorlageID = value;
            }
        }

        public int ZuordnungvorlageID
        {
            get { return zuordnungvorlageID; }
            set
            {
                zuordnungvorlageID = value;
            }
        }

        public string LagerBereichBezeichnung
        {
            get { return lagerBereichBezeichnung; }
            set
            {
                // A null assigned here becomes an empty string; a label that is never assigned
                // stays null.
                lagerBereichBezeichnung = value ?? "";
            }
        }
        public string LagerBezeichnung
        {
            get { return lagerBezeichnung; }
            set
            {
                lagerBezeichnung = value ?? "";
            }
        }



        /// <summary>
        /// Lagerzuordnung anlegen
        /// </summary>
        public void Insert()
        {
            try
            {
                // The insert runs in its own transaction; on any exception it is rolled back and
                // the exception is rethrown to the caller.
                dbConn.BeginTransaction_OBSOLETE();
                // InsertValues_ID returns the new row's key, which replaces
                // lagerSelektionsVorlageID so the instance now refers to the stored row. The area
                // ID passes through DbConnection.NullsafeInt, and Load reads that column back with
                // 0 as its default.
                lagerSelektionsVorlageID = dbConn.InsertValues_ID("zuordnunglagerselektionvorlage",
                    new Parameter("SelektionsvorlageID", zuordnungvorlageID),
                    new Parameter("LagerID", lagerID),
                    new Parameter("aLagerBez", lagerBezeichnung),
                    new Parameter("LagerbereichID", DbConnection.NullsafeInt(lagerBereichID)),
                    new Parameter("aLagerBereichBez", lagerBereichBezeichnung));
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }
        /// <summary>
        /// Daten aus der Datenbank holen
        /// </summary>
        private void Load()
        {
            try
            {
                // Selects by the row key; the Parameter array is empty because the ID is written
                // into the SQL text.
                using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM " +
                    "zuordnunglagerselektionvorlage WHERE " +
                    "LagerselektionsVorlageID=" + lagerSelektionsVorlageID, new Parameter[] { }))
                {
                    // If several rows match, the last one read wins; if none match, the fields
                    // keep their previous values and no error is raised.
                    while (reader.Read())
                    {
                        lagerID = reader.GetInt32("LagerID");
                        lagerBezeichnung = reader.GetString("aLagerBez");
                        lagerBereichID = reader.GetNullsafeInt("LagerBereichID", 0);
                        lagerBereichBezeichnung = reader.GetString("aLagerBereichBez");
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one from the reader, is replaced by an
                // ApplicationException with a translated message naming the key; the original
                // exception is not attached.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Zuordnunglagerselektionsvorgabe #{0} aufgetreten.", lagerSelektionsVorlageID));
            }
        }
        /// <summary>
        /// Lagerzuordnung löschen
        /// </summary>
        /// <param name="User">User</param>
        /// <param name="ID">ID</param>
        public static void Delete(User User, int ID)
        {
            // Static, so a row can be removed by its key without loading it first; it uses the
            // given user's connection and the same begin/commit/rollback pattern as Insert.
            DbConnection dbConn = User.Datenbankverbindung;

            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("DELETE FROM zuordnunglagerselektionvorlage WHERE LagerSelektionsVorlageID=" + ID, new Parameter[] { });
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

    }

    /// <summary>
    /// Zuordnung einer Selektionsvorgabe zu einer Inventur.
    /// </summary>
    public class ZuordnungSelektionsvorgabe: IZuordnungSelektion
    {
        //Objekt Variablen

        private WindowsControlLibrary.Benutzerverwaltung.User user;
        private DatabaseLibrary.DbConnection dbConn;

        /// <summary>
        /// Kind of selection; it defaults to Artikelnummer and is stored as its integer value in
        /// eArt.
        /// </summary>
        public WaWi.Artikel.Inventur.SelektionsArt vorgArt = WaWi.Artikel.Inventur.SelektionsArt.Artikelnummer;

        public WaWi.Artikel.Inventur.SeleketionsVerknüpfung vorgVerknuepfung;

        /// <summary>
        /// Working variable reused for each child built in the copying constructor and in Load; the
        /// children themselves are kept in lagerliste.
        /// </summary>
        private ZuordnungLagerselektion lagerzuordnung;

        /// <summary>
        /// When true, the copying constructor builds no per-warehouse children, Load reads none,
        /// and Update leaves none stored after its delete.
        /// </summary>
        public bool alleLager;

        /// <summary>
        /// Numeric range bounds, stored as fpVon and fpBis next to the text bounds VonString and
        /// BisString, which go to aVon and aBis.
        /// </summary>
        public decimal BisInt;
        public decimal VonInt;

        public int InventurID;
        public int zuordnungsID;
        public string BisString;
        public string lager;
        public string VonString;


        /// <summary>
        /// Starts empty, so Load and the copying constructor can append without a null check. The
        /// setter can replace it even with null, and Insert and Update then skip the children.
        /// </summary>
        private System.Collections.Generic.List<ZuordnungLagerselektion> lagerliste = new System.Collections.Generic.List<ZuordnungLagerselektion>();

        /// <summary>
        /// Initialisiert ein neue Instanz deren Datenbankverbindung aus dem User-Objekt entnommen wird.
        /// </summary>
        /// <param name="User"></param>
        public ZuordnungSelektionsvorgabe(User User)
        {
            this.user = User;
            this.dbConn = this.user.Datenbankverbindung;
        }

        /// <summary>
        /// Initialisiert ein neue Instanz und lädt die Daten aus der Datenbank.
        /// </summary>
        /// <param name="User">User; Datenbankverbindung.</param>
        /// <param name="ZuordID">ID der auszulesenden Zuordnung.</param>
        public ZuordnungSelektionsvorgabe(User User, int ZuordID)
        {
            this.user = User;
            // The key must be set before Load, which selects the row by ZuordnungsID.
            this.ZuordnungsID = ZuordID;
            this.dbConn = user.Datenbankverbindung;
            this.Load();
        }

        /// <summary>
        /// Initialisiert ein neue Instanz und lädt die Daten aus der Klasse selektionsVorgabe.
        /// </summary>
        /// <param name="User">User; Datenbankverbindung.</param>
        /// <param name="SV">StandardSelektionsvorgabe</param>
        /// <param name="InventurID">ID der zugehörigen Inventur</param>
        public ZuordnungSelektionsvorgabe(User User, SelektionsVorgabe SV, int InventurID)
        {
            // Copies the selection settings from the template; zuordnungsID keeps its default 0
            // until Insert stores the row.
            vorgArt = SV.vorgArt;
            VonString = SV.NameVon;
            BisString = SV.NameBis;
            VonInt = SV.VonID;
            BisInt = SV.BisID;
            vorgVerknuepfung = SV.vorgVerknuepfung;
            alleLager = SV.AlleLager;
            this.InventurID = InventurID;

            this.user = User;
            this.dbConn = user.Datenbankverbindung;

            if (!alleLager)
            {
                // Each warehouse entry of the template becomes a new child carrying only the
                // warehouse and area IDs and labels; its ZuordnungID is filled in later by Insert
                // or Update.
                foreach (var lagZu in SV.Lagerliste)
                {
                    lagerzuordnung = new ZuordnungLagerselektion(this.user);
                    lagerzuordnung.LagerID = lagZu.LagerID;
                    lagerzuordnung.LagerBezeichnung = lagZu.LagerBezeichnung;
                    lagerzuordnung.LagerBereichID = lagZu.LagerBereichID;
                    lagerzuordnung.LagerBereichBezeichnung = lagZu.LagerBereichBezeichnung;

                    this.Lagerliste.Add(lagerzuordnung);
                }
            }

        }

        public System.Collections.Generic.List<ZuordnungLagerselektion> Lagerliste
        {
            get { return lagerliste; }
            set { lagerliste = value; }

        }

        public int ZuordnungsID
        {
            get { return zuordnungsID; }
            set
            {
                zuordnungsID = value;
            }
        }

        /// <summary>
        /// Zuordnung anlegen
        /// </summary>
        public void Insert()
        {
            try
            {
                // The parent row and its children are written after this begin and before the one
                // commit; a failure rolls back and rethrows.
                dbConn.BeginTransaction_OBSOLETE();
                // The generated key is stored in ZuordnungsID first, because each child is given
                // it as ZuordnungID before its own Insert is called.
                ZuordnungsID = dbConn.InsertValues_ID("zuordnungselektionsvorgabe",
                    new Parameter("InventurID", InventurID),
                    new Parameter("eArt", (int)vorgArt),
                    new Parameter("aVon", VonString),
                    new Parameter("aBis", BisString),
                    new Parameter("eVerknuepfung", (int)vorgVerknuepfung),
                    new Parameter("fpVon", VonInt),
                    new Parameter("fpBis", BisInt),
                    new Parameter("bAlleLager", alleLager));

                if (this.lagerliste != null)
                {
                    if (this.lagerliste.Count != 0)
                    {
                        foreach (var zg in this.lagerliste)
                        {
                            zg.ZuordnungID = this.zuordnungsID;
                            zg.Insert();
                        }
                    }
                }

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }
        /// <summary>
        /// Daten aus der Datenbank holen
        /// </summary>
        private void Load()
        {
            try
            {
                using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM " +
                    "zuordnungselektionsvorgabe WHERE " +
                    "ZuordnungID=" + ZuordnungsID, new Parameter[] { }))
                {
                    // A missing row throws at once; the catch below turns this and any other
                    // failure into the same translated ApplicationException.
                    if (!reader.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Zuordnungselektionsvorgabe #{0} aufgetreten.", this.ZuordnungsID));
                    }
                    else
                    {
                        // eArt is mapped through GenericEnumWrapper, while eVerknuepfung is cast
                        // straight to its enum.
                        vorgArt = GenericEnumWrapper<SelektionsArt>.GetByID(reader.GetInt32("eArt"));
                        VonString = reader.GetString("aVon");
                        BisString = reader.GetString("aBis");
                        VonInt = reader.GetDecimal("fpVon");
                        BisInt = reader.GetDecimal("fpBis");
                        vorgVerknuepfung = (SeleketionsVerknüpfung)reader.GetInt32("eVerknuepfung");
                        InventurID = reader.GetInt32("InventurID");
                        alleLager = reader.GetBoolean("bAlleLager");
                    }
                }

                // Children are read only when not all warehouses are selected. Each is built from
                // its LagerSelektionsID through the three-argument ZuordnungLagerselektion
                // constructor and appended to lagerliste.
                if (!alleLager)
                {
                    using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM " +
                    "zuordnunglagerselektion WHERE " +
                    "ZuordnungID=" + ZuordnungsID, new Parameter[] { }))
                    {
                        while (reader.Read())
                        {
                            lagerzuordnung = new ZuordnungLagerselektion(user, this.ZuordnungsID, reader.GetInt32("LagerSelektionsID"));
                            this.lagerliste.Add(lagerzuordnung);
                        }
                    }
                }
            }
            catch
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Zuordnungselektionsvorgabe #{0} aufgetreten.", this.ZuordnungsID));
            }



        }


        public void Update()
        {
            try
            {
                // Nothing is written and no transaction is begun when the key is -1.
                if (zuordnungsID != -1)
                {
                    dbConn.BeginTransaction_OBSOLETE();

                    // InventurID is not part of the update, so the assignment stays with its
                    // inventory.
                    dbConn.UpdateValues("zuordnungselektionsvorgabe", "ZuordnungId=" + ZuordnungsID,
                        new Parameter("eArt", (int)vorgArt),
                        new Parameter("aVon", VonString),
                        new Parameter("aBis", BisString),
                        new Parameter("eVerknuepfung", (int)vorgVerknuepfung),
                        new Parameter("fpVon", VonInt),
                        new Parameter("fpBis", BisInt),
                        new Parameter("bAlleLager", alleLager));

                    // Stored children are deleted and then rewritten from lagerliste, so after the
                    // commit the table matches the list. With alleLager set, only the delete runs
                    // and no children remain.
                    dbConn.nonquery("DELETE FROM zuordnunglagerselektion WHERE ZuordnungID=" + zuordnungsID);

                    if (!alleLager)
                    {
                        if (lagerliste != null)
                        {
                            if (lagerliste.Count != 0)
                            {
                                if (this.lagerliste != null)
                                {
                                    if (this.lagerliste.Count != 0)
                                    {
                                        foreach (var zg in this.lagerliste)
                                        {
                                            zg.ZuordnungID = this.zuordnungsID;
                                            zg.Insert();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    dbConn.Commit_OBSOLETE();
                }
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }
        /// <summary>
        /// Zutordnung löschen
        /// </summary>
        /// <param name="User">User</param>
        /// <param name="ID">ID</param>
        public static void DeleteZuordnung(User User, int ID)
        {
            // Removes every assignment row that has the given InventurID, so ID here is an
            // inventory key, not an assignment key.
            DbConnection dbConn = User.Datenbankverbindung;

            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("DELETE FROM Zuordnungselektionsvorgabe WHERE InventurID=" + ID, new Parameter[] { });
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        public static void DeleteZuordnungEinzeln(User User, int ID)
        {
            // Removes a single assignment row by its ZuordnungID, using the same
            // begin/commit/rollback pattern.
            DbConnection dbConn = User.Datenbankverbindung;

            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("DELETE FROM Zuordnungselektionsvorgabe WHERE ZuordnungID=" + ID, new Parameter[] { });
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        public void DeleteZuordnungEinzeln(User User,int ID, bool Frominterface)
        {
            // Instance form that forwards to the static method with the same user and ID; the
            // Frominterface flag is not used.
            DeleteZuordnungEinzeln(User,ID);
        }
    }

}
