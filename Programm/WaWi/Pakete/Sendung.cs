/*
 * Keeps one shipment as a row of table "sendung" and holds its fields in memory. The parameterless
 * constructor inserts the row at once, together with its transport service and editor, and
 * requests edit mode. The ID constructor loads an existing row instead. Setters log the old and
 * new value to the history before assigning. Save writes every field in one transaction, persists
 * the running number when it still applies, and then saves the history. Discard deletes a row that
 * was never saved and releases the lock. Package data is read live from table pakete by SendungID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using Logistik;
using Logistik.Transportdienste;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.LaufendeNummern;

using WindowsControlLibrary.SpecialControls.Einheiten;

using WindowsControlLibrary.Globalization;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Misc;


namespace WaWi.Pakete
{
    /// <summary>
    /// One shipment, backed by the row of "sendung" whose SendungID equals ID; the fields are a
    /// working copy that Save writes back.
    /// </summary>
    public class Sendung : ILockableDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Summed weight, which GesamtGewicht rebuilds on every read.
        /// </summary>
        WertEinheit gesamtGewicht;

        /// <summary>
        /// Number source set only by the parameterless constructor, so a loaded shipment never
        /// saves a running number.
        /// </summary>
        FreieLaufendeNummer laufNummer;

        /// <summary>
        /// Edit lock for this row; it is created in both constructors, by Load only when the row
        /// exists.
        /// </summary>
        DataRowLocker rowLocker;

        DbConnection dbConn;
        User user;

        DatensatzHistory history;

        ZephirDate erstelltAm;
        ZephirDate übergebenAm;

        private Transportdienst transportdienst;
        private User bearbeiter;

        bool importiert;
        /// <summary>
        /// True only for a record created by the parameterless constructor until its first Save;
        /// Discard uses it to decide whether to delete the row.
        /// </summary>
        bool isNew;
        bool modified;
        bool versendet;
        int sendeId;
        int sendeNummer;
        string bemerkung;

        /// <summary>
        /// Erzeugt einen neuen Datensatz Sendung
        /// </summary>
        public Sendung()
        {
            // Creation is logged first, then logging is switched off so that the default
            // assignments below add no entries; the finally block switches it back on.
            History.LogDatensatzErstellt();
            History.Enabled = false;

            user = User.Current;
            dbConn = this.user.Datenbankverbindung;

            isNew = true;
            modified = true;
            bearbeiter = User.Current;

            // The initial shipment number is the next free value of column SendeNummer in table
            // Sendung.
            laufNummer = new FreieLaufendeNummer("Sendenummer", "Sendung", "SendeNummer");
            sendeNummer = (int)laufNummer.Nummer;

            // Creation keeps today's date at midnight, while handover takes the current time.
            erstelltAm = DateTime.Today;
            übergebenAm = DateTime.Now;

            bemerkung = "";
            // Starting weight is zero in unit 19, the same unit GesamtGewicht falls back to.
            gesamtGewicht = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(19));

            transportdienst = LogistikEinrichtung.StandardTransportDienst();

            versendet = false;
            importiert = false;

            try
            {
                // Insert and lock request share one transaction, so a failure in either rolls back
                // the inserted row.
                dbConn.BeginTransaction_OBSOLETE();

                // Only transport service and editor go in now; the other defaults reach the row
                // when Save runs. The returned key becomes ID, which ErzeugeDataRowLocker needs,
                // so this step must come first.
                this.sendeId = 
                    this.dbConn.InsertValues_ID("sendung", 
                    new Parameter("TransportDienstID" ,  this.transportdienst.ID),
                    new Parameter("BearbeiterID", this.bearbeiter.ID)
                    );;

                rowLocker = ErzeugeDataRowLocker();
                rowLocker.QueryEditmode();

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                // Any failure is rethrown as ApplicationException carrying only the original
                // message.
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                History.Enabled = true;
            }
        }

        /// <summary>
        /// Läd eine vorhandene Sendung
        /// </summary>
        public Sendung(int ID)
        {
            // Takes DbConnection.Current, whereas the parameterless constructor takes the user's
            // connection.
            this.user = User.Current;
            dbConn = DbConnection.Current;

            // If no row matches, Load returns early and the fields keep their defaults, with ID 0.
            Load(ID);
        }

        #region Eigenschaften

        /// <summary>
        /// Sendungsverlauf
        /// </summary>
        public DatensatzHistory History
        {
            get
            {
                // Created on first use, which lets the constructor log before any other field is
                // set.
                if (history == null)
                {
                    history = new DatensatzHistory(HistoryModul.Geschäftspartner, this);
                }
                return history;
            }
        }

        /// <summary>
        /// verantwortlicher Mitarbeiter
        /// </summary>
        public User Bearbeiter
        {
            get
            {
                return bearbeiter;
            }
            set
            {
                bearbeiter = value;
            }
        }

        public Transportdienst TransportDienst
        {
            get
            {
                return transportdienst;
            }
            set
            {
                // Both the current and the new service are read for their Bezeichnung, so neither
                // may be null here.
                History.OnUpdateValue(Sprachtools.Translate("Transportdienst ", new object[] { }), transportdienst.Bezeichnung, value.Bezeichnung);
                transportdienst = value;
            }
        }

        public ZephirDate ErstelltAm
        {
            get
            {
                return erstelltAm;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("dateErstellt", new object[] { }), erstelltAm, value);
                erstelltAm = value;
            }

        }

        public ZephirDate ÜbergebenAm
        {
            get
            {
                return übergebenAm;
            }
            set
            {
                // The log gets the short time strings of the old and new value.
                History.OnUpdateValue(Sprachtools.Translate("Übergeben am", new object[] { }), übergebenAm.Datum.ToShortTimeString(), value.Datum.ToShortTimeString());
                übergebenAm = value;
            }
        }

        /// <summary>
        /// die Gesamtsumme der Gewichte aller Pakete
        /// </summary>
        public WertEinheit GesamtGewicht
        {
            get
            {
                // Reset on each read, so the sum always reflects the packages stored right now.
                gesamtGewicht = null;

                foreach (Pakete p in getPakete())
                {
                    gesamtGewicht += p.Gewicht;
                }

                // With no packages the loop never runs and the result is zero in unit 19 rather
                // than null.
                if (gesamtGewicht == null)
                {
                    gesamtGewicht = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(19));
                }

                return gesamtGewicht;
            }
        }

        public bool Editiermodus
        {
            get
            {
                // Edit state lives in the row lock, not in this object.
                return rowLocker.Editiermodus;
            }
        }

        public bool Importiert
        {
            get
            {
                return importiert;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Importiert", new object[] { }), importiert.ToString(), value.ToString());
                importiert = value;
            }
        }

        [ZephirNonSerialisable()]
        public bool IsNew
        {
            get
            {
                return isNew;
            }
        }

        [ZephirNonSerialisable()]
        public bool Modified
        {
            get
            {
                return modified;
            }
        }


        public bool Versendet
        {
            get
            {
                return versendet;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Versandt", new object[] { }), versendet.ToString(), value.ToString());
                versendet = value;
            }
        }

        /// <summary>
        /// Gibt für diese Sendung die Anzahl der zugehörigen Pakete zurück.
        /// </summary>
        public int AnzahlPakete
        {
            get
            {
                // Runs a new count query over Pakete on every read.
                return Convert.ToInt32(dbConn.gettext("select count(SendungID) from Pakete where SendungID= " + this.ID.ToString()));
            }
        }

        public int ID
        {
            get
            {
                return sendeId;
            }
        }

        public int SendeNummer
        {

            get
            {
                return sendeNummer;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Sendenummer", new object[] { }), sendeNummer, value);
                sendeNummer = value;
            }
        }
        public string Bemerkung
        {
            get
            {
                return bemerkung;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Bemerkung", new object[] { }), bemerkung, value);
                bemerkung = value;
            }
        }

        #endregion

        public void Delete()
        {
            try
            {
                // History is removed before the transaction opens, so a rollback of the row
                // deletion does not restore it.
                History.Delete();
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.DeleteRow("sendung", "SendungID=" + ID.ToString());
                dbConn.Commit_OBSOLETE();
            }
            catch (ZephirDuplicateEntryException ex)
            {
                // Duplicate-entry errors are rolled back and rethrown as ApplicationException; all
                // other errors are rolled back and rethrown unchanged.
                dbConn.Rollback_OBSOLETE();
                throw new System.ApplicationException(ex.Message);
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }
        private DataRowLocker ErzeugeDataRowLocker()
        {
            // The lock is keyed by table Sendung, column SendungID and the current ID, so ID must
            // already be set.
            return new DataRowLocker(User.Current, "Sendung", "SendungID", ID);
        }

        /// <summary>
        /// Gibt eine Liste aller dieser Sendung zugehörigen Pakete zurück.
        /// </summary>
        /// <returns>Liste der Pakete</returns>
        public List<Pakete> getPakete()
        {
            List<Pakete> l = new List<Pakete>();

            // One query gets the package keys, then each package is loaded on its own; no matches
            // give an empty list.
            foreach (object PKey in dbConn.getSingleColumn_Raw("SELECT PaketID FROM pakete WHERE SendungID=" + this.ID.ToString()))
            {
                l.Add(Pakete.Load(Convert.ToInt32(PKey)));
            }

            return l;
        }

        public void LeaveEditmode()
        {
            rowLocker.LeaveEditmode();
        }
        private void Load(int ID)
        {
            // History is switched off while fields are read and switched back on once all are set.
            History.Enabled = false;

            ZephirDataTable dt = new ZephirDataTable(
                    dbConn,
                    "sendung",
                    "SELECT * FROM sendung WHERE SendungID=" + ID.ToString(),
                    null,
                    new string[] { "SendungId" });
            // No row: nothing is assigned and no row lock is created.
            if (dt.RowCount == 0)
            {
                return;
            }

            this.bemerkung = dt.GetString("aBemerkung");
            this.sendeNummer = dt.GetInt32("SendeNummer");
            this.transportdienst = new Transportdienst(dt.GetInt32("TransportdienstID"));
            this.erstelltAm = dt.GetDateTime("dateErstelltAm");
            this.übergebenAm = dt.GetDateTime("dateUebergebenAm");
            this.sendeId = dt.GetInt32("SendungId");
            this.bearbeiter = new User(dt.GetInt32("BearbeiterID"), false);
            this.versendet = dt.GetBoolean("bVersendet");
            this.importiert = dt.GetBoolean("bImportiert");
            // Loading creates the lock but does not request edit mode; callers do that through
            // QueryEditmode.
            rowLocker = ErzeugeDataRowLocker();

            History.Enabled = true;
        }

        /// <summary>
        /// fordert die exklusiven Schreibrechte an
        /// </summary>
        /// <returns>erteilt/abgelehnt</returns>
        public bool QueryEditmode()
        {
            try
            {
                // When the lock is granted, the row is reloaded so edits start from the stored
                // values and not from what was read before locking.
                if (rowLocker.QueryEditmode())
                {
                    Load(ID);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (WindowsControlLibrary.Base.EditmodeFailedException ex)
            {
                // Refusal by exception becomes a translated message naming the user who holds the
                // lock.
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Sendung kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.", ex.User.VollName));
            }
        }

        public void Discard()
        {
            // A record that was never saved loses the row its constructor inserted.
            if (this.isNew)
            {
                Delete();
            }

            modified = false;
            rowLocker.LeaveEditmode();
        }

        public void Save()
        {
            // Lets finally roll back only while the transaction is still open, meaning when commit
            // was not reached.
            bool transaktionOffen = false;
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                transaktionOffen = true;

                // Every column is written for this row, whether it changed or not.
                this.dbConn.UpdateValues(
                    "sendung",
                    "SendungID= " + this.sendeId.ToString(), 
                    
                    new Parameter("aBemerkung", this.bemerkung), 
                    new Parameter("SendeNummer", this.sendeNummer),
                    new Parameter("TransportdienstID", this.transportdienst.ID),
                    new Parameter("dateErstelltAm", this.erstelltAm),
                    new Parameter("dateUebergebenAm", this.übergebenAm), 
                    new Parameter("BearbeiterID" , this.bearbeiter.ID),
                    new Parameter("bVersendet" , this.versendet),
                    new Parameter("bImportiert" , this.importiert)
                    );

                // The row lock is told of the change inside the same transaction, before commit.
                rowLocker.Modify();
                dbConn.Commit_OBSOLETE();
                transaktionOffen = false;

                // Example: number 1005 was drawn at creation; if SendeNummer is still 1005 the
                // running number is saved, if the user changed it to 2000 it is not.
                if (laufNummer != null && laufNummer.Nummer == sendeNummer)
                {
                    laufNummer.Save();
                }

                // Flags and history are updated only after commit; if History.Save throws, the row
                // stays committed because the flag is already false.
                isNew = false;
                modified = false;
                History.Save();
            }
            catch (ZephirIllegalOperationException ex)
            {
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                if (transaktionOffen)
                {
                    dbConn.Rollback_OBSOLETE();
                }
            }
        }

        public void SetModified()
        {
            // The property setters never set this flag, so callers must call this to mark a
            // change.
            modified = true;
        }

        public override string ToString()
        {
            // Display text is the shipment number, for example "1005".
            return this.sendeNummer.ToString();
        }
    }
}
