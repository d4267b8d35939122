/*
 * Represents one package row in the "pakete" table that belongs to a shipment. The public
 * constructor inserts the row at once, creates a row locker and takes the edit lock, which reloads
 * the instance through the static Load. The private constructor is used only by Load. Save writes
 * every column back in one transaction, and Discard deletes a package that was never saved. The
 * shipment, the document, the employee and the address are loaded only when first read, from their
 * stored IDs. Callers are expected to go through QueryEditmode, edit, then Save or Discard, and
 * finally LeaveEditmode.
 */
using System;
using System.Text;
using DatabaseLibrary;

namespace WaWi.Pakete
{
    /// <summary>
    /// Edit locking works through rowLocker, keyed on the "pakete" row ID; every instance that Load
    /// or the public constructor returns has a locker.
    /// </summary>
    public class Pakete : DatabaseLibrary.Base.ILockableDatensatz
    {
        #region private Felder
        /// <summary>
        /// This is the current user taken at construction or load: its connection becomes dbConn,
        /// and Save writes its ID as BearbeiterID.
        /// </summary>
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        /// <summary>
        /// This field is only filled from BearbeiterID in Load and by the constructor. Save does
        /// not write it, so assigning Bearbeiter changes nothing in the database.
        /// </summary>
        private WindowsControlLibrary.Benutzerverwaltung.User bearbeiter;
        /// <summary>
        /// packer is loaded as soon as a package is loaded, while pers is loaded lazily from persID
        /// by the Mitarbeiter property.
        /// </summary>
        private PersonalModul.Mitarbeiter packer;
        private PersonalModul.Mitarbeiter pers;
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit gewicht;
        private WindowsControlLibrary.AnschriftControls.Anschrift anschrift;
        private DbConnection dbConn;
        private Logistik.Transportdienste.Transportart transportart;
        private Sendung sendung;
        private WindowsControlLibrary.Base.Helper.DataRowLocker rowLocker;
        /// <summary>
        /// laufNummer is only set by the public constructor. It stays null on packages created
        /// through Load, so Save never commits a running number for them.
        /// </summary>
        private WindowsControlLibrary.LaufendeNummern.FreieLaufendeNummer laufNummer;
        private WaWi.Belege.Interfaces.IBeleg mybeleg;

        /// <summary>
        /// isNew is true from the public constructor until the first successful Save. While it is
        /// true, Discard deletes the row and Save skips the change-history entry.
        /// </summary>
        private bool isNew = false;
        private bool modified = false;
        private bool versendet = false;
        private int anschriftID = 0;
        private int belegId = 0;
        private int nummer = 0;
        private int paketID = 0;
        private int odbcID = 0;
        private int persID = 0;
        private int sendungId = 0;
        private string empfänger;
        private string paketNr;
        private string status;
        private string bemerkung = "";
        private string name = "";
        private string telefonnummer = "";


        #endregion

        #region Properties
        public WaWi.Belege.Interfaces.IBeleg Beleg
        {
            get
            {
                // The document is cached after the first read. Changing BelegID afterwards does
                // not clear mybeleg, so this getter keeps returning the old document.
                if (mybeleg == null && belegId != 0)
                    mybeleg = WaWi.Belege.Base.BelegController.BelegLaden(belegId, false);
                return mybeleg;
            }
            set
            {
                // The setter keeps the ID and the cached object in step, and null resets the ID to
                // 0, which Save writes through NullsafeInt.
                belegId = value == null ? 0 : value.ID;
                mybeleg = value;
            }
        }
        public PersonalModul.Mitarbeiter Mitarbeiter
        {
            get
            {
                // As with Beleg, the employee is cached, and a later MitarbeiterID assignment does
                // not refresh it.
                if (pers == null && persID != 0)
                    pers = new PersonalModul.Mitarbeiter(persID, false, true);
                return pers;
            }
            set
            {
                persID = value == null ? 0 : value.ID;
                pers = value;
            }
        }
        public WindowsControlLibrary.AnschriftControls.Anschrift Anschrift
        {
            get
            {
                // The address is cached once loaded, and setting AnschriftID later leaves this
                // cached object unchanged.
                if (anschrift == null && anschriftID != 0)
                    anschrift = new WindowsControlLibrary.AnschriftControls.Anschrift(anschriftID, null);
                return anschrift;
            }
            set
            {
                anschriftID = value == null ? 0 : value.ID;
                anschrift = value;
            }
        }
        public WindowsControlLibrary.Benutzerverwaltung.User Bearbeiter
        {
            get { return bearbeiter; }
            set { bearbeiter = value; }
        }
        public PersonalModul.Mitarbeiter Packer
        {
            get { return packer; }
            set { packer = value; }
        }
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit Gewicht
        {
            get { return gewicht; }
            set { gewicht = value; }
        }
        public Logistik.Transportdienste.Transportart TransportArt
        {
            get { return transportart; }
            set { transportart = value; }
        }
        /// <summary>
        /// This property is read-only and cached, so a change to SendungId after the first read
        /// does not switch the shipment used for history entries.
        /// </summary>
        public Sendung Sendung
        {
            get
            {
                if (sendung == null && sendungId != 0)
                    sendung = new Sendung(sendungId);
                return sendung;
            }
        }

        /// <summary>
        /// This reads through rowLocker without a null check; Load and the public constructor both
        /// set the locker.
        /// </summary>
        public bool Editiermodus { get { return rowLocker.Editiermodus; } }

        [DatabaseLibrary.Misc.ZephirNonSerialisable]
        public bool IsNew { get { return isNew; } }

        [DatabaseLibrary.Misc.ZephirNonSerialisable]
        public bool Modified { get { return modified; } }

        public bool Versendet
        {
            get { return versendet; }
            set { versendet = value; }
        }
        public int AnschriftID
        {
            get { return anschriftID; }
            set { anschriftID = value; }
        }
        public int BelegID
        {
            get { return belegId; }
            set { belegId = value; }
        }
        public int ID { get { return paketID; } }
        public int MitarbeiterID
        {
            get { return persID; }
            set { persID = value; }
        }
        public int Nummer
        {
            get { return nummer; }
            set { nummer = value; }
        }
        public int OdbcID
        {
            get { return odbcID; }
            set { odbcID = value; }
        }
        public int SendungId
        {
            get { return sendungId; }
            set { sendungId = value; }
        }

        public string Bemerkung
        {
            get { return bemerkung; }
            set { bemerkung = value; }
        }
        public string Empfänger
        {
            get { return empfänger; }
            set { empfänger = value; }
        }
        public string GetBelegNummer
        {
            get
            {
                // Joins the purchase document table, so only packages linked to a purchase
                // document return a number.
                String Abfrage = "SELECT b.BelegNummer FROM einkaufbeleg b LEFT JOIN Pakete p ON p.BelegID=b.BelegID WHERE p.PaketID=" + paketID.ToString() + " AND p.BelegID=" + belegId.ToString() + "";
                // This runs a database query on every read of the property.
                return dbConn.gettext(Abfrage);
            }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string PaketNummer
        {
            get { return paketNr; }
            set { paketNr = value; }
        }
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        public string TelefonNummer
        {
            get { return telefonnummer; }
            set { telefonnummer = value; }
        }
        #endregion

        #region Konstruktor
        /// <summary>
        /// Only Load uses this constructor; Load then fills user, dbConn, every stored column and
        /// the locker.
        /// </summary>
        private Pakete() { }
        /// <summary>
        /// Creates the package row right away inside a transaction and locks it, so the new package
        /// exists in the database before any fields are edited.
        /// </summary>
        public Pakete(int SendeID)
        {
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            bearbeiter = user;
            // All database work of this instance goes through the current user's connection, not a
            // separately opened one.
            dbConn = user.Datenbankverbindung;
            isNew = true;
            modified = true;
            paketNr = "";
            telefonnummer = "";
            // The number is reserved for the "Nummer" column of "Pakete".
            laufNummer = new WindowsControlLibrary.LaufendeNummern.FreieLaufendeNummer("Paketnummer", "Pakete", "Nummer");
            // The running number is only reserved here; it is saved in Save, and only if Nummer
            // still equals it.
            nummer = (int)laufNummer.Nummer;
            // Weight starts at 0 in the unit with ID 19; Load uses the same default for an empty
            // weight column.
            gewicht = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(0, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(19));
            // The transport type and the packer start from the logistics defaults and are written
            // into the new row.
            transportart = Logistik.LogistikEinrichtung.StandardTransportArt();
            packer = Logistik.LogistikEinrichtung.StandardPacker();
            sendungId = SendeID;
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // paketID is still 0 when it is passed here, and the ID returned by the insert
                // replaces it.
                paketID = dbConn.InsertValues_ID("pakete",
                    new Parameter("PaketID", paketID),
                    new Parameter("SendungID", SendeID),
                    new Parameter("BearbeiterID", user.ID),
                    new Parameter("PackerID", packer.ID),
                    new Parameter("TransportartID", transportart.ID),
                    new Parameter("aBemerkung", bemerkung),
                    new Parameter("aTelefon", telefonnummer)
                    );
                // The locker needs the row ID, so it can only be created after the insert.
                rowLocker = ErzeugeDataRowLocker();
                // Taking the edit lock also runs Load, which overwrites the defaults set above
                // with the just-inserted row.
                QueryEditmode();
                // The insert and the lock are committed together.
                dbConn.Commit_OBSOLETE();
                // History is written after the commit, so a failure there is caught below and
                // rolls back an already committed transaction.
                Sendung.History.LogPositionHinzugefügt("Paket", Nummer.ToString(), true);
            }
            catch (Exception e)
            {
                // Any failure inside the try block, including an edit lock held by another user,
                // rolls back and surfaces as an ApplicationException.
                dbConn.Rollback_OBSOLETE();
                // Only the message is kept; the original exception type and stack trace are lost.
                throw new ApplicationException(e.Message);
            }
        }

        #endregion

        #region Public Methoden
        /// <summary>
        /// After deletion paketID and isNew are left unchanged. Only ZephirDuplicateEntryException
        /// is caught and rolled back here; other exception types pass through this method.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // Only the package row is removed here; the lock held by rowLocker is released
                // separately, as Discard does afterwards.
                dbConn.DeleteRow("pakete", $"PaketID={ID.ToString()}");
                dbConn.Commit_OBSOLETE();
                // The history entry goes to the shipment, which is loaded lazily from SendungId
                // before this line runs.
                Sendung.History.LogPositionGelöscht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Paket"), Nummer.ToString(), true);
            }
            catch (DatabaseLibrary.ZephirDuplicateEntryException ee)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(ee.Message);
            }
        }
        private WindowsControlLibrary.Base.Helper.DataRowLocker ErzeugeDataRowLocker()
        {
            // The lock is tied to the current ID, so a locker created while ID is 0 would refer to
            // no row.
            return new WindowsControlLibrary.Base.Helper.DataRowLocker(WindowsControlLibrary.Benutzerverwaltung.User.Current, "pakete", "PaketID", ID);
        }
        public void LeaveEditmode()
        {
            // Unlike Packplan.LeaveEditmode, this has no null check on rowLocker.
            rowLocker.LeaveEditmode();
        }
        public bool QueryEditmode()
        {
            try
            {
                // A false result means the lock was not granted without an exception. If another
                // user holds the lock, the library exception is turned into a translated message
                // naming that user.
                if (rowLocker.QueryEditmode())
                {
                    // Reloading into this instance on success means editing starts from the stored
                    // row, and any unsaved in-memory changes are overwritten. The return value of
                    // Load is ignored, so a missing row leaves the current fields in place.
                    Load(ID, this);
                    return true;
                }
                return false;
            }
            catch (WindowsControlLibrary.Base.EditmodeFailedException ee)
            {
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Das Paket kann nicht bearbeitet werden, da es bereits von {0} bearbeitet wird.", ee.User.VollName));
            }
        }
        public void Discard()
        {
            // A package that was never saved is deleted on discard, because the constructor
            // already inserted its row.
            if (isNew)
                Delete();
            // The flag is cleared even when Delete threw, but only if that exception was one
            // Delete itself catches and rethrows. Otherwise execution never reaches this line.
            modified = false;
            // Unlike Packplan.LeaveEditmode, rowLocker is assumed non-null here.
            rowLocker.LeaveEditmode();
        }
        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // Every column is written on each Save, whether or not it changed.
                dbConn.UpdateValues("pakete", $"PaketID={ID.ToString()}",
                    new Parameter("SendungID", sendungId),
                    new Parameter("BelegID", DbConnection.NullsafeInt(belegId)),
                    new Parameter("PersID", DbConnection.NullsafeInt(persID)),
                    new Parameter("AnschriftID", DbConnection.NullsafeInt(anschriftID)),
                    new Parameter("PackerId", packer.ID),
                    new Parameter("aGewicht", gewicht == null ? "0,000 kg" : gewicht.ToString("N3")),
                    new Parameter("aPaketNummer", paketNr),
                    new Parameter("BearbeiterID", user.ID),
                    new Parameter("TransportartID", TransportArt.ID),
                    new Parameter("aStatus", status ?? ""),
                    new Parameter("aBemerkung", bemerkung),
                    new Parameter("aTelefon", telefonnummer),
                    new Parameter("aName", name),
                    new Parameter("aEmpfaenger", empfänger),
                    new Parameter("bVersendet", versendet),
                    new Parameter("Nummer", nummer),
                    new Parameter("ODBCID", DbConnection.NullsafeInt(odbcID)));
                // The lock row is marked as modified inside the same transaction as the update.
                rowLocker.Modify();
                dbConn.Commit_OBSOLETE();
                // The running number is committed only when the package kept the reserved number,
                // so a manually changed number does not use it up.
                if (laufNummer != null && laufNummer.Nummer == nummer)
                    laufNummer.Save();
                // Change history is written only for existing packages; the constructor already
                // logged the addition.
                if (!isNew)
                    Sendung.History.LogPositionGeändert(WindowsControlLibrary.Globalization.Sprachtools.Translate("Paket"), Nummer.ToString(), true);
                // Both flags are reset only after the commit and history steps succeed; after a
                // failure the package stays new and modified.
                isNew = false;
                modified = false;
            }
            catch (DatabaseLibrary.Base.ZephirIllegalOperationException e)
            {
                // This exception type is wrapped so that only its message reaches the caller. All
                // other exceptions are rethrown after the rollback.
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(e.Message);
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                // Rethrowing with "throw e" resets the stack trace to this line.
                throw e;
            }
        }
        public void SetModified()
        {
            modified = true;
        }
        #endregion

        #region Statische Methoden
        /// <summary>
        /// Returns null when the row does not exist; the loaded package is not new and not
        /// modified. A given package is filled in place and keeps its row locker.
        /// </summary>
        public static Pakete Load(int PaketId, Pakete paket = null)
        {
            // Load never touches isNew or modified. A fresh instance therefore has both false,
            // while the constructor's own instance keeps both true after this reload.
            paket = paket ?? new Pakete();
            paket.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            paket.dbConn = paket.user.Datenbankverbindung;
            // The table is opened with PaketID as its key column.
            ZephirDataTable ZDT = new ZephirDataTable(paket.dbConn, "pakete", "SELECT * FROM pakete WHERE PaketID=" + PaketId.ToString(),
                        null, new string[] { "PaketID" });

            if (ZDT.RowCount == 0)
                // Der Datensatz existiert nicht
                return null;

            paket.paketID = ZDT.GetInt32("PaketID");
            paket.paketNr = ZDT.GetString("aPaketNummer");
            paket.sendungId = ZDT.GetInt32("SendungID");
            // A NULL weight column is not covered by the empty-string check and goes to Parse.
            string val = ZDT.GetString("aGewicht");
            // An empty weight text falls back to 0 in the unit with ID 19 instead of parsing.
            paket.gewicht = "" == val ?
                new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(0, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(19))
                : WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit.Parse(ZDT.GetString("aGewicht"));
            // Nullable foreign keys are read as 0 when NULL; Save writes 0 back through
            // NullsafeInt.
            paket.odbcID = ZDT.GetNullsafeInt("ODBCID", 0);
            paket.belegId = ZDT.GetNullsafeInt("BelegID", 0);
            paket.persID = ZDT.GetNullsafeInt("PersID", 0);
            paket.anschriftID = ZDT.GetNullsafeInt("AnschriftID", 0);
            // The packer, the editor and the transport type are loaded immediately, while the
            // document, the employee and the address are loaded only through their property
            // getters.
            paket.packer = new PersonalModul.Mitarbeiter(ZDT.GetInt32("PackerID"), false, true);
            paket.bearbeiter = new WindowsControlLibrary.Benutzerverwaltung.User(ZDT.GetInt32("BearbeiterID"), false);
            paket.transportart = Logistik.Transportdienste.Transportart.GetByID(ZDT.GetInt32("TransportartID"));
            paket.status = ZDT.GetString("aStatus");
            paket.bemerkung = ZDT.GetString("aBemerkung");
            paket.telefonnummer = ZDT.GetString("aTelefon");
            paket.name = ZDT.GetString("aName");
            paket.empfänger = ZDT.GetString("aEmpfaenger");
            paket.nummer = ZDT.GetInt32("Nummer");
            paket.versendet = ZDT.GetBoolean("bVersendet");
            // An instance passed in keeps its existing locker, so an edit lock already taken
            // through it stays attached.
            paket.rowLocker = paket.rowLocker ?? paket.ErzeugeDataRowLocker();
            return paket;
        }

        #endregion
    }
}
