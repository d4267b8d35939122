/*
 * Turns material withdrawal proposals in the entnahmevorschlag table into objects and back. Each
 * proposal ties an article variant, a storage place, a production order position and a material
 * assignment to a quantity, and optionally to a stock reservation. The public constructor inserts
 * its row at once. Load and the static readers fill objects from existing rows. Save writes back
 * only the quantity and the reservation, and Delete or Discard remove the row. Two static methods
 * work as a pair: InArchiviertenEintragUmwandeln moves every proposal and open stock movement of
 * an order position into the archive tables, and EintragAusArchivWiederherstellen recreates them
 * as live rows. Each database change runs inside a transaction that is rolled back on error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;

namespace PPS.Fertigungsaufträge.Disposition.Programmgesteuert
{
    public class Entnahmevorschlag : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Connection taken from DbConnection.Current when the object is built; every query of the
        /// instance goes through it.
        /// </summary>
        private DbConnection dbConn;

        /// <summary>
        /// This quantity and zuEntnehmendeMenge are only held in memory; no method in this class
        /// reads them from or writes them to the database.
        /// </summary>
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit bereitsEntnommeneMenge;
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit menge;
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit zuEntnehmendeMenge;

        /// <summary>
        /// isNew marks an object whose row was created by this instance and not yet saved. Discard
        /// relies on it to choose between reloading and deleting.
        /// </summary>
        private bool isModified;
        private bool isNew;

        private int entnahmeID;
        private int fapID;
        private int lagerPlatzID;
        private int matPosID;
        /// <summary>
        /// A value of 0 means no reservation; Load and the static readers map a NULL ReservID to 0,
        /// and Save refuses to write while it is 0.
        /// </summary>
        private int reservID;
        private int varID;

        /// <summary>
        /// Used only by the static readers, which fill the fields directly and so skip the extra
        /// query that Load would run.
        /// </summary>
        private Entnahmevorschlag() { }

        /// <summary>
        /// Konstruktor, um einen Eintrag der Datenbank in ein Objekt der Klasse Entnahmevorschlag
        /// umzuwandeln.
        /// </summary>
        /// <param name="EntnahmeID">Die ID des Eintrages in der Datenbank</param>
        public Entnahmevorschlag(int EntnahmeID)
        {
            dbConn = DbConnection.Current;

            entnahmeID = EntnahmeID;

            // Throws ZephirRecordNotFoundException when no row has this ID, so a constructed
            // object always reflects an existing row.
            Load();
        }

        /// <summary>
        /// Konstruktor, um ein neues Objekt der Klasse Entnahmevorschlag anzulegen,
        /// welches in die Datenbank eingetragen wird.
        /// </summary>
        /// <param name="VarID">Die ID des verwendeten Artikels</param>
        /// <param name="LagerPlatzID">Die ID des Lagerplatzes, auf dem der verwendete Artikel liegt</param>
        /// <param name="FapID">Die ID des Fertigungsauftrages, auf dem dieser Materialverbrauch verbucht wird</param>
        /// <param name="Menge">Die Menge, die durch diesen Eintrag entnommen werden soll</param>
        /// <param name="MatPosID">Die ID des Materialbedarfs</param>
        public Entnahmevorschlag(int VarID, int LagerPlatzID, int FapID, WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit Menge, int MatPosID)
        {
            dbConn = DbConnection.Current;

            // The row already exists after the insert below, but the object still counts as new
            // and unsaved, so Discard before Save deletes the row again.
            this.isNew = true;
            this.isModified = true;

            varID = VarID;
            lagerPlatzID = LagerPlatzID;
            fapID = FapID;
            matPosID = MatPosID;
            menge = Menge;

            // The row is written immediately and its generated key becomes entnahmeID. ReservID is
            // not part of the insert, so the row has no reservation until ReservID is set and Save
            // succeeds.
            entnahmeID = dbConn.InsertValues_ID
            (
                "entnahmevorschlag",
                new Parameter("VarID", varID),
                new Parameter("LagerplatzID", lagerPlatzID),
                new Parameter("FapID", fapID),
                new WindowsControlLibrary.SpecialControls.Einheiten.WertParameter("fpMenge", menge),
                new WindowsControlLibrary.SpecialControls.Einheiten.EinheitParameter("fpMengeWE", menge),
                new Parameter("MatPosID", matPosID)
            );
        }

        #region Eigenschaften

        /// <summary>
        /// Die Menge, die in diesem Vorschlag bereits entnommen wurde (noch nicht implementiert)
        /// </summary>
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit BereitsEntnommeneMenge
        {
            get { return this.bereitsEntnommeneMenge; }
            set { this.bereitsEntnommeneMenge = value; }
        }

        /// <summary>
        /// Die Menge die in diesem Eintrag (von der Vorschlagsmenge an) entnommen werden würde
        /// </summary>
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit Menge
        {
            get { return this.menge; }
            set { this.menge = value; }
        }

        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit ZuEntnehmendeMenge
        {
            get { return this.zuEntnehmendeMenge; }
            set { this.zuEntnehmendeMenge = value; }
        }

        /// <summary>
        /// Cache for BenötigtBis; it can also be set from outside to avoid the database lookup.
        /// </summary>
        public DateTime? BenötigtBis_NONDB
        { get; set; }

        public DateTime? BenötigtBis
        {
            get
            {
                // Looked up lazily and only once. With no cached value and a reservation set, the
                // due date comes from the reservation's lagerplanung row. With reservID 0, or when
                // the lookup fails or finds nothing, the result stays null and the next call tries
                // again.
                if (!BenötigtBis_NONDB.HasValue && reservID != 0)
                {
                    try
                    {
                        var res = dbConn.getScalar("SELECT dateTermin FROM lagerplanung WHERE LagerplanungID=" + reservID);
                        if (res != null)
                            BenötigtBis_NONDB = Convert.ToDateTime(res);
                    }
                    catch
                    {
                        // Workaround :/ nicht ändern mehr.
                    }
                }
                // A value assigned directly to BenötigtBis_NONDB takes precedence over the
                // reservation's date.
                return BenötigtBis_NONDB;
            }
        }
        /// <summary>
        /// Aussage, ob dieser Eintrag ein neu erstellter ist
        /// </summary>
        public bool IsNew
        {
            get { return this.isNew; }
        }

        /// <summary>
        /// Aussage, ob an diesem Eintrag Änderungen vorgenommen und noch nicht gespeichert wurden
        /// </summary>
        public bool Modified
        {
            get { return this.isModified; }
        }

        /// <summary>
        /// Die ID der Materialentnahme und somit des Eintrages in der Datenbank
        /// </summary>
        public int EntnahmeID
        {
            get { return this.entnahmeID; }
        }

        /// <summary>
        /// Die ID des Fertigungsauftrages, auf dem dieser Materialverbrauch verbucht werden soll
        /// </summary>
        public int FapID
        {
            get { return this.fapID; }
        }

        /// <summary>
        /// Die ID der Materialentnahme und somit des Eintrages in der Datenbank
        /// </summary>
        public int ID
        {
            get { return this.entnahmeID; }
        }

        /// <summary>
        /// Die ID des Lagerplatzes, auf dem der entsprechende Artikel liegt
        /// </summary>
        public int LagerPlatzID
        {
            get { return this.lagerPlatzID; }
            set { this.lagerPlatzID = value; }
        }

        /// <summary>
        /// Die ID des Materialbedarfs, der durch dieses Objekt gesetzt wird
        /// </summary>
        public int MatPosID
        {
            get { return this.matPosID; }
        }

        /// <summary>
        /// Die ID der Lagerplanung, auf deren Reservierung sich der Materialentnahmevorschlag bezieht
        /// </summary>
        public int ReservID
        {
            get { return this.reservID; }
            set { this.reservID = value; }
        }

        /// <summary>
        /// Die ID des verwendeten Artikels
        /// </summary>
        public int VarID
        {
            get { return this.varID; }
        }
        #endregion

        /// <summary>
        /// Removes only the proposal row; a linked lagerplanung reservation is left in place (see
        /// DeleteMitLagerplanung). Any database error is rolled back and rethrown as a translated
        /// ApplicationException.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                dbConn.DeleteRow(
                    "entnahmevorschlag",
                    "EntnahmeVorschlagID=" + entnahmeID);

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();

                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate(
                    "Fehler beim Löschen eines Materialentnahmevorschlages: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Removes the proposal together with its reservation in one transaction, so either both
        /// rows go or neither does.
        /// </summary>
        public void DeleteMitLagerplanung()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // Without a reservation (reservID 0) only the proposal row is deleted.
                if (reservID > 0)
                {
                    dbConn.DeleteRow(
                        "lagerplanung", "LagerplanungID=" + reservID);

                    // Runs right after the reservation row is gone and inside the same
                    // transaction, so the variant's stock planning is recalculated without that
                    // reservation.
                    WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung.Update_Lagervariante_Basisartikel(varID);
                }

                dbConn.DeleteRow(
                    "entnahmevorschlag",
                    "EntnahmeVorschlagID=" + entnahmeID);

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();

                throw new ApplicationException(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate(
                    "Fehler beim Löschen eines Materialentnahmevorschlages: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Finds the material or assembly position of TechPos whose assignment ID equals MatPosID.
        /// Material positions are searched first, and the first match wins. Returns null when
        /// neither collection contains it, for example when MatPosID is 0.
        /// </summary>
        public MatZuordnungBase GetMatBgPos(TechnologiePosition TechPos)
        {
            foreach (MaterialPosition mp in TechPos.MaterialCollection)
            {
                if (mp.MatZuOrdnungID == this.MatPosID)
                    return mp;
            }

            foreach (BaugruppenPosition bp in TechPos.BaugruppenCollection)
            {
                if (bp.MatZuOrdnungID == this.MatPosID)
                    return bp;
            }

            return null;
        }

        #region Laden Speichern

        /// <summary>
        /// Läd einen Eintrag aus der Datenbank in das Objekt
        /// </summary>
        private void Load()
        {
            // Reads by EntnahmeVorschlagID only. The unit column is selected so that
            // WE.GetWertEinheit can build the quantity from the reader.
            string sqlString = "SELECT VarID,LagerPlatzID,FAPID,fpMenge,fpMengeWE,MatPosID,ReservID FROM entnahmevorschlag WHERE EntnahmeVorschlagID="
                + entnahmeID;

            using (IDataReaderEx myReader = dbConn.getResultReaderEx(sqlString))
            {
                if (!myReader.Read())
                {
                    throw new ZephirRecordNotFoundException(
                        WindowsControlLibrary.Globalization.Sprachtools.Translate(
                        "Der Materialentnahmevorschlag konnte nicht gefunden werden."));
                }

                this.varID = myReader.GetInt32("VarID");
                this.fapID = myReader.GetInt32("FAPID");
                this.menge = WindowsControlLibrary.Misc.WE.GetWertEinheit(myReader, "fpMenge");
                // ReservID and MatPosID may be NULL in the table and become 0. VarID, FAPID and
                // LagerPlatzID are read as plain integers.
                this.reservID = myReader.GetNullsafeInt("ReservID", 0);
                this.matPosID = myReader.GetNullsafeInt("MatPosID", 0);
                this.lagerPlatzID = myReader.GetInt32("LagerPlatzID");
            }
        }

        #endregion

        #region Datenbankaktionen

        /// <summary>
        /// Methode verwirft alle am Objekt getätigten Änderungen, insofern diese noch nicht in die
        /// Datenbank übernommen wurden
        /// </summary>
        public void Discard()
        {
            // For a loaded object the fields are reset from the database. For a new object the row
            // inserted by the constructor is deleted, so nothing remains.
            isModified = false;

            if (!isNew)
                Load();
            else
                Delete();
        }

        /// <summary>
        /// Speichert die Daten des Objektes in die Datenbank
        /// </summary>
        public void Save()
        {
            // Save needs a reservation. With reservID 0, the thrown exception goes straight to the
            // catch block, so the caller receives an ApplicationException instead of a stored row.
            try
            {
                if (reservID == 0)
                {
                    throw new Exception("");
                }

                dbConn.BeginTransaction_OBSOLETE();

                // Only the quantity, its unit and the reservation ID are written. A changed
                // LagerPlatzID, and the in-memory quantities BereitsEntnommeneMenge and
                // ZuEntnehmendeMenge, are not stored.
                dbConn.UpdateValues("EntnahmeVorschlag",
                    "EntnahmeVorschlagID=" + entnahmeID,
                    new WindowsControlLibrary.SpecialControls.Einheiten.WertParameter("fpMenge", Menge),
                    new WindowsControlLibrary.SpecialControls.Einheiten.EinheitParameter("fpMengeWE", Menge),
                    new Parameter("reservID", reservID)
                );

                dbConn.Commit_OBSOLETE();

                // The flags are cleared only after the commit, so a failed save leaves the object
                // marked as modified.
                this.isModified = false;
                this.isNew = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();

                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Speichern eines Materialentnahmevorschlages: {0}", ex.Message));
            }
        }
        #endregion

        /// <summary>
        /// Setzt das Modifikationsflag auf true
        /// </summary>
        public void SetModified()
        {
            isModified = true;
        }

        /// <summary>
        /// Recreates live proposals and stock movements of order position Fap from the archive
        /// tables, all in one transaction. Returns false instead of throwing when any step fails,
        /// after rolling everything back. Restored proposals are linked to assignment TmpzID.
        /// </summary>
        public static bool EintragAusArchivWiederherstellen(FertigungsauftragPosition Fap, int TmpzID, bool IsTechnologie, WindowsControlLibrary.SpecialControls.Einheiten.Einheit Einheit)
        {
            DbConnection Conn = DbConnection.Current;
            Conn.BeginTransaction_OBSOLETE();
            try
            {
                string SQLSelect;
                // For a technology, archived rows are matched through the variant whose article
                // number equals the technology number that owns TmpzID. Otherwise the archived
                // variant must be the variant of TmpzID itself.
                if (IsTechnologie)
                    SQLSelect = "SELECT * FROM (entnahmevorschlagarchiv e, techposmatzuordnung tpmz) JOIN varianten v ON v.Variantenid=e.VarID JOIN technologie t ON v.aArtikelnummer=t.aTechnologienummer AND tpmz.TechnologieID=t.TechnologieID WHERE e.FapID=" + Fap.ID + " AND tpmz.TechposmatzuordnungID=" + TmpzID;
                else
                    SQLSelect = "SELECT * FROM entnahmevorschlagarchiv e JOIN techposmatzuordnung tpmz ON e.VarID=tpmz.VariantenID AND tpmz.TechposmatzuordnungID=" + TmpzID + " WHERE e.FapID=" + Fap.ID;

                // Maps each archive ID to the ID of the live proposal created from it, so restored
                // movements can be relinked. If the query returns the same archive ID twice, Add
                // throws and the whole restore rolls back and returns false.
                Dictionary<int, int> evaIDs = new Dictionary<int, int>();
                using (IDataReaderEx myReader = Conn.getResultReaderEx(SQLSelect))
                {
                    while (myReader.Read())
                    {
                        WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit uebereinstimmung = WindowsControlLibrary.Misc.WE.GetWertEinheit(myReader, "fpMenge");
                        // If the stored unit is missing or belongs to another category than
                        // Einheit, the bare number is reused with Einheit. For example, a stored
                        // 12 in a mass unit becomes 12 in Einheit when Einheit counts pieces; no
                        // conversion takes place.
                        if (uebereinstimmung == null || uebereinstimmung.AktEinheit.Kategorie != Einheit.Kategorie)
                            uebereinstimmung = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(myReader.GetDecimal("fpMenge"), Einheit);
                        // The public constructor inserts the live row immediately, inside the open
                        // transaction.
                        Entnahmevorschlag ev = new Entnahmevorschlag(myReader.GetInt32("VarID"), myReader.GetInt32("LagerplatzID"), Fap.ID, uebereinstimmung, TmpzID);
                        evaIDs.Add(myReader.GetInt32("EntnahmevorschlagArchivID"), ev.ID);
                    }
                }

                List<int> ZuoArchivIDs = new List<int>();
                // Archived movements with bDurchgefuehrt 3 are neither restored nor deleted.
                using (IDataReaderEx myReader = Conn.getResultReaderEx("SELECT * FROM entnahmeeinlagerungzuoarchiv e WHERE bDurchgefuehrt<>3 AND e.PositionID=" + Fap.ID))
                {
                    while (myReader.Read())
                    {
                        WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit uebereinstimmung = WindowsControlLibrary.Misc.WE.GetWertEinheit(myReader, "fpMenge");
                        if (uebereinstimmung == null || uebereinstimmung.AktEinheit.Kategorie != Einheit.Kategorie)
                            uebereinstimmung = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(myReader.GetDecimal("fpMenge"), Einheit);
                        EntnahmeEinlagerungZuo EntnahmeEinlagerung = new EntnahmeEinlagerungZuo(Fap, Fap.AuftragID, myReader.GetInt32("lagerPlatzID"), uebereinstimmung, myReader.GetNullsafeInt("MaterialentnahmescheinID", 0));
                        // Movements without an archived proposal are restored without a proposal
                        // link.
                        if (!myReader.IsDBNull("EntnahmevorschlagArchivID"))
                        {
                            // A movement whose archived proposal was not restored in this call is
                            // not saved here, and its archive row is kept.
                            if (!evaIDs.ContainsKey(myReader.GetInt32("EntnahmevorschlagArchivID")))
                                continue;
                            EntnahmeEinlagerung.EntnahmeVorschlagID = evaIDs[myReader.GetInt32("EntnahmevorschlagArchivID")];
                        }
                        EntnahmeEinlagerung.WurdeDurchgeführt = myReader.GetBoolean("bDurchgefuehrt");
                        EntnahmeEinlagerung.IstEntnahme = myReader.GetBoolean("bEntnahme");
                        EntnahmeEinlagerung.Serial = myReader.GetString("aSeriennummer");
                        EntnahmeEinlagerung.Charge = myReader.GetString("aChargennummer");
                        EntnahmeEinlagerung.Zeichnungsnummer = myReader.GetString("aZeichnungsnummer");
                        EntnahmeEinlagerung.GebindeID = myReader.GetNullsafeInt("GebindeID", 0);
                        EntnahmeEinlagerung.Bearbeiter = myReader.GetString("aBearbeiter");
                        if (!myReader.IsDBNull("LagerEinzelobjektID"))
                            EntnahmeEinlagerung.LagerEinzelobjektID = myReader.GetInt32("LagerEinzelobjektID");
                        if (!myReader.IsDBNull("dateHerstellung"))
                            EntnahmeEinlagerung.HerstellungsDatum = new ZephirDate(myReader.GetDateTime("dateHerstellung"));
                        if (!myReader.IsDBNull("dateMHD"))
                            EntnahmeEinlagerung.MHD = new ZephirDate(myReader.GetDateTime("dateMHD"));
                        if (!myReader.IsDBNull("dateEintrag"))
                            EntnahmeEinlagerung.Eintrag = new ZephirDate(myReader.GetDateTime("dateEintrag"));
                        // The archive ID is collected only after the save, so only movements
                        // actually restored are removed from the archive below.
                        EntnahmeEinlagerung.Save();
                        ZuoArchivIDs.Add(myReader.GetInt32("ZuoArchivID"));
                    }
                }

                if (ZuoArchivIDs.Count > 0)
                {
                    // Both deletes run only for non-empty lists, because an empty IN () list would
                    // be invalid SQL.
                    string SQLZuoArchivDelete = "DELETE FROM entnahmeeinlagerungzuoarchiv WHERE zuoArchivID IN (" + string.Join(",", ZuoArchivIDs) + ")";
                    Conn.nonquery(SQLZuoArchivDelete);
                }
                if (evaIDs.Count > 0)
                {
                    string SQLEVADelete = "DELETE FROM entnahmevorschlagarchiv WHERE EntnahmevorschlagArchivID IN (" + string.Join(",", evaIDs.Keys) + ")";
                    Conn.nonquery(SQLEVADelete);
                }
                // Committing last means that any failing insert, save or delete leaves both live
                // and archive tables as they were.
                Conn.Commit_OBSOLETE();
            }
            catch
            {
                Conn.Rollback_OBSOLETE();
                return false;
            }
            return true;
        }

        /// <summary>
        /// WhereCondition is appended after AND as raw SQL, so callers must pass a complete
        /// condition. Null, empty or whitespace-only conditions return all rows with a non-zero
        /// quantity.
        /// </summary>
        internal static List<Entnahmevorschlag> GetEntnahmevorschläge(string WhereCondition)
        {
            List<Entnahmevorschlag> retList = new List<Entnahmevorschlag>();

            // Rows with quantity 0 are left out; GetEntnahmevorschlägeAuchNull includes them.
            string sqlString = "SELECT EntnahmeVorschlagID,VarID,LagerPlatzID,FapID,fpMenge,fpMengeWE,MatPosID,ReservID FROM entnahmevorschlag WHERE fpMenge<>0";
            if (!string.IsNullOrEmpty(WhereCondition))
            {
                WhereCondition = WhereCondition.Trim();
                if (WhereCondition.Length > 0)
                    sqlString += " AND " + WhereCondition;
            }

            using (IDataReaderEx myReader = DbConnection.Current.getResultReaderEx(sqlString))
            {
                while (myReader.Read())
                {
                    // Objects built here are neither new nor modified, and their
                    // BereitsEntnommeneMenge and ZuEntnehmendeMenge stay null.
                    Entnahmevorschlag newEln = new Entnahmevorschlag();

                    newEln.entnahmeID = myReader.GetInt32("EntnahmeVorschlagID");
                    newEln.dbConn = DbConnection.Current;

                    newEln.varID = myReader.GetInt32("VarID");
                    newEln.fapID = myReader.GetInt32("FapID");

                    newEln.menge = WindowsControlLibrary.Misc.WE.GetWertEinheit(myReader, "fpMenge");

                    newEln.reservID = myReader.GetNullsafeInt("ReservID", 0);

                    newEln.matPosID = myReader.GetNullsafeInt("MatPosID", 0);

                    newEln.lagerPlatzID = myReader.GetInt32("LagerplatzID");

                    retList.Add(newEln);
                }
            }

            return retList;
        }

        /// <summary>
        /// Same as GetEntnahmevorschläge, except that rows with quantity 0 are also returned.
        /// </summary>
        internal static List<Entnahmevorschlag> GetEntnahmevorschlägeAuchNull(string WhereCondition)
        {
            List<Entnahmevorschlag> retList = new List<Entnahmevorschlag>();

            // The condition admits every row with a non-NULL fpMenge, including 0; rows whose
            // fpMenge is NULL still drop out.
            string sqlString = "SELECT EntnahmeVorschlagID,VarID,LagerPlatzID,FapID,fpMenge,fpMengeWE,MatPosID,ReservID FROM entnahmevorschlag WHERE (fpMenge<>0 OR fpMenge = 0)";
            if (!string.IsNullOrEmpty(WhereCondition))
            {
                WhereCondition = WhereCondition.Trim();
                if (WhereCondition.Length > 0)
                    sqlString += " AND " + WhereCondition;
            }

            using (IDataReaderEx myReader = DbConnection.Current.getResultReaderEx(sqlString))
            {
                while (myReader.Read())
                {
                    Entnahmevorschlag newEln = new Entnahmevorschlag();

                    newEln.entnahmeID = myReader.GetInt32("EntnahmeVorschlagID");
                    newEln.dbConn = DbConnection.Current;

                    newEln.varID = myReader.GetInt32("VarID");
                    newEln.fapID = myReader.GetInt32("FapID");

                    newEln.menge = WindowsControlLibrary.Misc.WE.GetWertEinheit(myReader, "fpMenge");

                    newEln.reservID = myReader.GetNullsafeInt("ReservID", 0);

                    newEln.matPosID = myReader.GetNullsafeInt("MatPosID", 0);

                    newEln.lagerPlatzID = myReader.GetInt32("LagerplatzID");

                    retList.Add(newEln);
                }
            }

            return retList;
        }

        /// <summary>
        /// Moves every proposal and every movement of order position FapID whose bDurchgefuehrt is
        /// not 3 from the live tables into the archive tables, then deletes the live rows, all in
        /// one transaction. Returns false after rollback on any error, true otherwise, even when
        /// there was nothing to archive.
        /// </summary>
        public static bool InArchiviertenEintragUmwandeln(int FapID)
        {
            bool vorschlagsArchivUsed = false;
            bool zuoArchivUsed = false;
            DbConnection dbConn = DbConnection.Current;
            dbConn.BeginTransaction_OBSOLETE();
            try
            {
                //bereits archivierte Vorschläge übernehmen
                using (IDataReaderEx myReader = dbConn.getResultReaderEx(
                    "SELECT COALESCE(t.aArtikelbezeichnung,'') AS aArtikelbezeichnung,e.* FROM entnahmevorschlag e " +
                    "LEFT JOIN techposmatzuordnung t ON e.MatPosID=t.TechposmatzuordnungID WHERE e.FapID=" + FapID))
                {
                    while (myReader.Read())
                    {
                        // Each archived proposal keeps its live ID in EntnahmeVorschlagID. The
                        // following movement query relies on that column to find the archive row.
                        // The article description comes from the material assignment, or is empty
                        // when no assignment matches.
                        dbConn.InsertValues_ID("entnahmevorschlagarchiv",
                            new Parameter("EntnahmeVorschlagID", myReader.GetInt32("EntnahmeVorschlagID")),
                            new Parameter("VarID", myReader.GetInt32("VarID")),
                            new Parameter("LagerplatzID", myReader.GetInt32("LagerplatzID")),
                            new Parameter("FapID", FapID),
                            new Parameter("fpMenge", myReader.GetDecimal("fpMenge")),
                            new Parameter("fpMengeWE", DbConnection.NullsafeInt(myReader.GetNullsafeInt("fpMengeWE", 0))),
                            new Parameter("aBezeichnung", myReader.GetString("aArtikelbezeichnung"))
                            );
                        vorschlagsArchivUsed = true;
                    }
                }

                //Bewegungen übernehmen
                string selSQL = "SELECT e.*,eva.entnahmevorschlagarchivID AS evaArchivID FROM entnahmeeinlagerungzuo e "
                    + "JOIN entnahmeVorschlagArchiv eva ON eva.EntnahmeVorschlagID=e.EntnahmeVorschlagID "
                    + "WHERE bDurchgefuehrt<>3 AND e.PositionID=" + FapID.ToString()
                    + " UNION SELECT e.*,NULL AS evaArchivID FROM entnahmeeinlagerungzuo e WHERE bDurchgefuehrt<>3 AND e.PositionID="
                    + FapID.ToString() + " AND e.EntnahmeVorschlagID IS NULL";
                // The first branch links each movement to the archive row of its proposal. The
                // second branch takes movements without a proposal and leaves their archive link
                // empty.
                using (IDataReaderEx myReader = dbConn.getResultReaderEx(selSQL))
                {
                    while (myReader.Read())
                    {
                        // NULL dates are passed as null parameters instead of being read, because
                        // reading a NULL date would fail.
                        Parameter dateEintrag = myReader.IsDBNull("dateEintrag") ? new Parameter("dateEintrag", null) : new Parameter("dateEintrag", myReader.GetDateTime("dateEintrag"));
                        Parameter dateHerstellung = myReader.IsDBNull("dateHerstellung") ? new Parameter("dateHerstellung", null) : new Parameter("dateHerstellung", myReader.GetDateTime("dateHerstellung"));

                        // Bei korrekter ID darf eigentlich keine LifetimeID mehr nötig sein, da das drumherumliegende Objekt im zuo-Objekt
                        // noch existiert und auch die ID stimmt...
                        dbConn.InsertValues_ID("entnahmeeinlagerungzuoarchiv",
                            new Parameter("PositionID", FapID),
                            new Parameter("MaterialentnahmescheinID", DbConnection.NullsafeInt(myReader.GetNullsafeInt("MaterialentnahmescheinID", 0))),
                            new Parameter("bEntnahme", myReader.GetBoolean("bEntnahme")),
                            new Parameter("bDurchgefuehrt", myReader.GetBoolean("bDurchgefuehrt")),
                            new Parameter("aSeriennummer", myReader.GetString("aSeriennummer")),
                            new Parameter("aChargennummer", myReader.GetString("aChargennummer")),
                            new Parameter("aZeichnungsnummer", myReader.GetString("aZeichnungsnummer")),
                            new Parameter("fpMenge", myReader.GetDecimal("fpMenge")),
                            new Parameter("fpMengeWE", DbConnection.NullsafeInt(myReader.GetNullsafeInt("fpMengeWE", 0))),
                            dateEintrag,
                            dateHerstellung,
                            new Parameter("dateMHD", myReader.GetZephirDate("dateMHD")),
                            new Parameter("EntnahmeVorschlagArchivID", DbConnection.NullsafeInt(myReader.GetNullsafeInt("evaArchivID", 0))),
                            new Parameter("LagerplatzID", myReader.GetInt32("LagerplatzID")),
                            new Parameter("aBearbeiter", myReader.GetString("aBearbeiter")),
                            new Parameter("LagerEinzelobjektID", DbConnection.NullsafeInt(myReader.GetNullsafeInt("LagerEinzelobjektID", 0))),
                            new Parameter("GebindeID", DbConnection.NullsafeInt(myReader.GetNullsafeInt("GebindeID", 0)))
                            );
                        zuoArchivUsed = true;
                    }
                }


                // Deletion is keyed on FapID alone; every proposal of the item was archived above,
                // so the live rows are deleted as soon as at least one proposal was archived.
                if (vorschlagsArchivUsed)
                    dbConn.DeleteMultipleRows("entnahmevorschlag", "FapID=" + FapID);
                // Movements are deleted only when at least one was archived; like the proposals,
                // they are deleted for the whole order position.
                if (zuoArchivUsed)
                {
                    dbConn.DeleteMultipleRows("entnahmeeinlagerungzuo", "PositionID=" + FapID);
                }


                dbConn.Commit_OBSOLETE();
                return true;
            }
            catch (Exception) //ausnahmsweise abfangen
            {
                // Any failure undoes both the archive inserts and the deletes, so the position's
                // data is never left half-moved.
                dbConn.Rollback_OBSOLETE();
                return false;
            }
        }
    }
}
