using System;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base.Helper;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;
using DatabaseLibrary.Base;

namespace PersonalModul.Schlüsselverwaltung
{
    /// <summary>
    /// Einrichtungsobjekt welches einen Satz Einrichtungsdaten für das Schlüsselverwaltungsmodul repräsentiert
    /// </summary>
    public class ManagementEinrichtung : IDatensatz, ILockableDatensatz
    {
        #region Felder

        /// <summary>
        /// die statische Instanz
        /// </summary>
        private static ManagementEinrichtung einrichtung;

        /// <summary>
        /// Datenbankverbindung
        /// </summary>
        private DbConnection dbConn;

        /// <summary>
        /// Benutzer mit dem die Schlüsselverwaltungsdaten bearbeitet werden
        /// </summary>
        private User user;

        /// <summary>
        /// Das DataRowLocker-Objekt
        /// </summary>
        private DataRowLocker rowVersionInfo;

        /// <summary>
        /// Modifizierungsstatus
        /// </summary>
        private bool modified;

        /// <summary>
        /// Die Standardausleihmenge
        /// </summary>
        private int standardAusleihmenge;

        /// <summary>
        /// Die ID des Standardschlüsseltyps
        /// </summary>
        private int standartSchlüsseltypID;

        /// <summary>
        /// Nodefärbung im Baum
        /// </summary>
        private bool farbigeNodes;

        /// <summary>
        /// Nutze die Berechtigungswarnung
        /// </summary>
        private bool berechtigungsWarnung;

        /// <summary>
        /// Nutze die automatischen Berechtigungen
        /// </summary>
        private bool automatischeBerechtigungen;
        #endregion


        #region Konstruktoren
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ManagementEinrichtung"/>-Klasse
        /// </summary>
        private ManagementEinrichtung()
        {
            // Without a logged-in user, the instance stays empty: no connection, no lock and no
            // data. GetEinrichtung does not keep such an instance, so a later call builds a new one.
            this.user = User.Current;
            if (User.Current == null) return;
            dbConn = this.user.Datenbankverbindung;
            this.rowVersionInfo = this.CreateRowVersionInfo();
            this.Load();
        }
        #endregion

        #region IDatensatz-Implemtierung

        /// <summary>
        /// Primärschlüssel
        /// </summary>
        public int ID { get { return 1; } }

        /// <summary>
        /// Löschstatus
        /// </summary>
        public bool Deleted
        {
            get { return false; }
        }

        /// <summary>
        /// Bearbeitungsstatus
        /// </summary>
        public bool Editiermodus
        {
            // Throws if the constructor returned early, because rowVersionInfo is then null.
            get { return this.rowVersionInfo.Editiermodus; }
        }

        /// <summary>
        /// Neuerstellungsstatus
        /// </summary>
        public bool IsNew
        {
            get { return false; }
        }

        /// <summary>
        /// Modifizierungsstatus
        /// </summary>
        public bool Modified
        {
            get { return this.modified; }
        }
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Gibt an ob doppelte Ausstattungen farbig dargestellt werden.
        /// </summary>
        public bool FarbigeNodes
        {
            // These setters do not call SetModified. The caller has to set the flag itself.
            get { return this.farbigeNodes; }
            set { this.farbigeNodes = value; }
        }

        /// <summary>
        /// Gibt an ob bei der Berechtigungsvergabe gewarnt wird
        /// </summary>
        public bool Berechtigungswarnung
        {
            get { return this.berechtigungsWarnung; }
            set { this.berechtigungsWarnung = value; }
        }

        /// <summary>
        /// Gibt an ob automatisch Berechtigungen geändert werden
        /// </summary>
        public bool AutomatischeBerechtigungen
        {
            get { return this.automatischeBerechtigungen; }
            set { this.automatischeBerechtigungen = value; }
        }

        /// <summary>
        /// Die Standardausleihmenge
        /// </summary>
        public int StandardAusleihmenge
        {
            get { return this.standardAusleihmenge; }
            set { this.standardAusleihmenge = value; }
        }

        /// <summary>
        /// die ID des Standardschlüsseltypen
        /// </summary>
        public int StandartSchlüsseltypID
        {
            get { return this.standartSchlüsseltypID; }
            set { this.standartSchlüsseltypID = value; }
        }
        #endregion

        #region Methoden

        /// <summary>
        /// Erstellt das DataRowLocker-Objekt
        /// </summary>
        /// <returns>das DataRowLocker-Objekt</returns>
        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(this.user, "managementeinrichtung", "ManagementEinrichtungID", this.ID);
        }

        /// <summary>
        /// Löscht das Einrichtungsobjekt
        /// </summary>
        public void Delete()
        {
            // The shared settings row must never be deleted.
            throw new ZephirIllegalOperationException();
        }

        /// <summary>
        /// Verlässt den Editiermodus des Einrichtungsobjektes
        /// </summary>
        public void LeaveEditmode()
        {
            this.rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// Lädt das Einrichtungsobjekt
        /// </summary>
        private void Load()
        {
            using (IDataReaderEx Result = dbConn.getResultReaderEx("SELECT * FROM managementeinrichtung where ManagementEinrichtungID=" + this.ID))
            {
                if (!Result.Read())
                    throw new System.ApplicationException(Sprachtools.Translate("Der Datensatz der Managementeinrichtung konnte nicht gefunden werden"));

                this.farbigeNodes = Result.GetBoolean("bDuplikateFarbig");
                this.berechtigungsWarnung = Result.GetBoolean("bBerechtigungsWarnung");
                this.automatischeBerechtigungen = Result.GetBoolean("bAutomatischeBerechtigungen");
                this.standardAusleihmenge = Result.GetInt32("DefaultAusleihmenge");
                this.standartSchlüsseltypID = Result.GetInt32("DefaultSchluesseltyp");
                // Turns exceptions back on for the shared connection after reading. This affects
                // every other user of that connection.
                dbConn.EnableExceptions();
            }
        }

        /// <summary>
        /// Wechselt in den Editiermodus und überprüft dabei ggf andere Editierinstanzen
        /// </summary>
        /// <returns>true bei erfolgreichen Wechsel in den Editiermodus</returns>
        /// <exception cref="ApplicationException">wenn das Datenbankobjekt von einem anderen Benutzer im Editiermodus geöffnet ist</exception>
        public bool QueryEditmode()
        {
            try
            {
                // After the lock is taken, the data is read again so that edits start from the
                // latest saved values.
                if (this.rowVersionInfo.QueryEditmode())
                {
                    this.Load();
                    return true;
                }
                else
                    return false;
            }
            catch (EditmodeFailedException e)
            {
                throw new System.ApplicationException(Sprachtools.Translate("Die Einrichtung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", e.User.VollName));
            }
        }

        /// <summary>
        /// verwirft die letzte Änderung am Einrichtungsobjekt
        /// </summary>
        public void Discard()
        {
            // Only the flag is cleared. The values in memory stay as they are; call Reload to read
            // the stored state again.
            this.modified = false;
        }

        /// <summary>
        /// Läd das Einrichtungsobjekt neu
        /// </summary>
        public void Reload()
        {
            this.Load();
        }

        /// <summary>
        /// Speichert das Einrichtungsobjekt
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.UpdateValues("managementeinrichtung", "ManagementEinrichtungID=" + this.ID,
                    new Parameter("bDuplikateFarbig", this.farbigeNodes),
                    new Parameter("bBerechtigungsWarnung", this.berechtigungsWarnung),
                    new Parameter("bAutomatischeBerechtigungen", this.automatischeBerechtigungen),
                    new Parameter("DefaultAusleihmenge", this.standardAusleihmenge),
                    new Parameter("DefaultSchluesseltyp", this.standartSchlüsseltypID));
                // The row version is updated in the same transaction, so other instances can see
                // that the row has changed.
                this.rowVersionInfo.Modify();
                dbConn.Commit_OBSOLETE();
                this.modified = false;
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                // Rethrowing with throw e resets the stack trace.
                throw e;
            }
        }

        /// <summary>
        /// Setzt die Modifizierung des Einrichtungsobjektes
        /// </summary>
        public void SetModified()
        {
            this.modified = true;
        }

        /// <summary>
        /// Liefert eine Instanz des <see cref="ManagementEinrichtung"/>-Objektes
        /// </summary>
        /// <returns></returns>
        public static ManagementEinrichtung GetEinrichtung()
        {
            // A lazy singleton with no locking, so two threads could each build an instance. It is
            // created with whatever user is current on first access.
            if (einrichtung == null || einrichtung.user == null)
                einrichtung = new ManagementEinrichtung();
            return einrichtung;
        }
        #endregion
    }
}
