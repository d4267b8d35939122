using System;
using System.Data;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace WindowsControlLibrary.FinanzamtControls
{
    /// <summary>
    /// Tax office record bound to the current user's connection, with row locking through
    /// DataRowLocker.
    /// </summary>
    public class Finanzamt : ILockableDatensatz
    {
        #region Membervariablen

        User user;
        DbConnection dbconn;
        bool modified, isnew, deleted;

        Int32 id;
        String bufa_nr, bezeichnung, ergänzung, strasse, fax, web, telefon, postfach, email, plz, ort, kontoNr, iban, bankBez, blz, bic;
        Boolean system;

        DataRowLocker rowVersionInfo;
        #endregion



        #region Eigenschaften

        /// <summary>
        /// Ruft die ID für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public int FinanzamtID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Ruft die BufaNr für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Bufa_nr
        {
            get { return bufa_nr; }
            set { bufa_nr = value; }
        }

        /// <summary>
        /// Ruft die Bezeichnung für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        /// <summary>
        /// Ruft die Ergänzung für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Ergänzung
        {
            get { return ergänzung; }
            set { ergänzung = value; }
        }

        /// <summary>
        /// Ruft die Straße für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Strasse
        {
            get { return strasse; }
            set { strasse = value; }
        }

        /// <summary>
        /// Ruft den Ort für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Ort
        {
            get { return ort; }
            set { ort = value; }
        }

        /// <summary>
        /// Ruft die Telefonnummer für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Telefon
        {
            get { return telefon; }
            set { telefon = value; }
        }

        /// <summary>
        /// Ruft die PLZ für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string PLZ
        {
            get { return plz; }
            set { plz = value; }
        }

        /// <summary>
        /// Ruft die Postfach für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Postfach
        {
            get { return postfach; }
            set { postfach = value; }
        }

        /// <summary>
        /// Ruft den E-Mail-Adresse für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// Ruft den URL für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Web
        {
            get { return web; }
            set { web = value; }
        }

        /// <summary>
        /// Ruft die Faxnummer für das Finanzamt ab oder legt diese fest.
        /// </summary>
        public string Fax
        {
            get { return fax; }
            set { fax = value; }
        }

        /// <summary>
        /// Ruft ab ob es sich um ein System-Finanzamt handelt oder legt diesen fest.
        /// </summary>
        public Boolean System
        {
            get { return system; }
            set { system = value; }
        }


        /// <summary>
        /// Ruft die KontoNr für das Finanzamt ab oder legt diesen fest.
        /// </summary>
        public string KontoNr
        {
            get { return kontoNr; }
            set { kontoNr = value; }
        }


        /// <summary>
        /// Ruft die IBAN für das Finanzamt ab oder legt diesen fest.
        /// </summary>
        public string Iban
        {
            get { return iban; }
            set { iban = value; }
        }


        /// <summary>
        /// Ruft die Bank-Name für das Finanzamt ab oder legt diesen fest.
        /// </summary>
        public string BankBez
        {
            get { return bankBez; }
            set { bankBez = value; }
        }


        /// <summary>
        /// Ruft die BLZ für das Finanzamt ab oder legt diesen fest.
        /// </summary>
        public string Blz
        {
            get { return blz; }
            set { blz = value; }
        }

        /// <summary>
        /// Ruft den BIC für das Finanzamt ab oder legt diesen fest.
        /// </summary>
        public string Bic
        {
            get { return bic; }
            set { bic = value; }
        }

        #endregion



        #region Konstruktoren

        /// <summary>
        /// Creating an instance inserts an empty row right away, commits it, and then takes the
        /// edit lock, so a new tax office exists in the table before anything is saved.
        /// </summary>
        public Finanzamt()
        {
            this.user = User.Current;
            this.dbconn = user.Datenbankverbindung;
            this.isnew = true;
            modified = true;
            try
            {
                dbconn.BeginTransaction();
                // The ID comes from the insert, and it must be set before the locker is built,
                // because the locker is created with ID.
                FinanzamtID = dbconn.InsertValues_ID("finanzaemter");
                dbconn.Commit();
                rowVersionInfo = CreateRowVersionInfo();
                // The return value is ignored, so a refused lock does not stop construction; the
                // loaded values then replace the defaults of the empty row.
                QueryEditmode();
            }
            catch (Exception e)
            {
                // Only the original message is kept; the inner exception and stack are dropped.
                dbconn.Rollback();
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Erstellt eine instanz aus der Tabelle anhand der ID
        /// </summary>
        /// <param name="id"></param>
        public Finanzamt(int id)
        {
            this.user = User.Current;
            this.dbconn = user.Datenbankverbindung;
            this.id = id;

            // Throws ZephirRecordNotFoundException when no row has this ID; the locker is created
            // only after a successful load.
            Load(id);
            rowVersionInfo = CreateRowVersionInfo();
        }

        #endregion


        #region Laden

        /// <summary>
        /// Lädt alle Felder des Finanzamts passend zur übergebenen ID von der Datenbank herunter.
        /// </summary>
        /// <param name="id"></param>
        private void Load(int id)
        {
            // The ID is concatenated into the SQL; it is an int, so only a number can appear
            // there.
            using (IDataReaderEx reader = user.Datenbankverbindung.getResultReaderEx("SELECT * FROM finanzaemter WHERE FinanzamtID=" + id))
            {
                if (!reader.Read())
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Das Finanzamt wurde nicht gefunden."));

                bezeichnung = reader.GetString("finanzamtsname");
                bufa_nr = reader.GetString("Bufa_Nr");
                ergänzung = reader.GetString("Ergaenzung_FAName");
                telefon = reader.GetString("Telefon");
                plz = reader.GetString("PLZ");
                ort = reader.GetString("Ort");
                strasse = reader.GetString("Strasse");
                postfach = reader.GetString("Postfach_Nr");
                fax = reader.GetString("FAX");
                web = reader.GetString("URL");
                email = reader.GetString("EMAIL_Adresse");
                iban = reader.GetString("IBAN_1");
                bankBez = reader.GetString("Bankbezeichnung_1");
                kontoNr = reader.GetString("Kontonummer_1");
                bic = reader.GetString("BIC_1");
                blz = reader.GetString("BLZ_1");
                // The LandID column is written on save but never read back here.
                system = reader.GetBoolean("bSystem");
            }
        }
        #endregion



        #region RowVersion

        DataRowLocker CreateRowVersionInfo()
        {
            // Both factory methods build the same locker for table finanzaemter, keyed by
            // finanzamtID.
            return new DataRowLocker(user, "finanzaemter", "finanzamtID", ID);
        }

        DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(user, "finanzaemter", "finanzamtID", ID);

        }
        #endregion


       



        #region IDatenbankZeilen

        /// <summary>
        /// ruft dieses Finanzamt auf den Bearbeitungsmodus ab.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                // Values are reloaded only after the lock is granted, so the edit begins from the
                // stored state, and any unsaved property changes are overwritten.
                if (rowVersionInfo.QueryEditmode())
                {
                    Load(this.ID);
                    return true;
                }
                else
                    return false;
            }
            catch (EditmodeFailedException e)
            {
                // Only a lock held by another user is turned into a message; other exceptions
                // propagate unchanged.
                throw new ApplicationException(Sprachtools.Translate("Das Finanzamt kann nicht bearbeitet werden, da es bereits von {0} berabeitet wird.", e.User.VollName));
            }
        }


        /// <summary>
        /// Verlässt den Bearbeitungsmodus für diesen Datensatz.
        /// </summary>
        public void LeaveEditmode()
        {
            rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// Gibt an, ob der Editiermodus für dieses Finanzamt aktiv ist.
        /// </summary>
        public bool Editiermodus
        {
            get { return rowVersionInfo.Editiermodus; }
        }

        /// <summary>
        /// Speichert den aktuellen Datensatz
        /// </summary>
        public void Save()
        {
            try
            {
                dbconn.BeginTransaction();
                // Every field is written, including the current tenant's LandID, so saving moves
                // the record to Mandant.Current.LandID. Ergaenzung_FAName appears twice in the
                // list.
                dbconn.UpdateValues("finanzaemter", "finanzamtid=" + FinanzamtID, new Parameter("Bufa_Nr", Bufa_nr), 
                                                                                                     new Parameter("LandID", Mandant.Current.LandID),
                                                                                                     new Parameter("Ergaenzung_FAName", Ergänzung),
                                                                                                     new Parameter("Finanzamtsname", Bezeichnung),
                                                                                                     new Parameter("Ergaenzung_FAName", Ergänzung),
                                                                                                     new Parameter("Strasse", strasse),
                                                                                                     new Parameter("Postfach_Nr", postfach),
                                                                                                     new Parameter("PLZ", plz),
                                                                                                     new Parameter("Ort", ort),
                                                                                                     new Parameter("Telefon", telefon),
                                                                                                     new Parameter("FAX", fax),
                                                                                                     new Parameter("EMAIL_Adresse", email),
                                                                                                     new Parameter("URL", web),
                                                                                                     new Parameter("BLZ_1", blz),
                                                                                                     new Parameter("Kontonummer_1", kontoNr),
                                                                                                     new Parameter("Bankbezeichnung_1", bankBez),
                                                                                                     new Parameter("IBAN_1", iban),
                                                                                                     new Parameter("BIC_1", bic),
                                                                                                     new Parameter("bSystem", system));
                dbconn.Commit();
                isnew = false;
                modified = false;
            }
            catch (Exception)
            {
                // Any failure rolls back, and the original exception is replaced by a generic
                // message.
                dbconn.Rollback();
                throw new ApplicationException(Sprachtools.Translate("Beim Speichern ist ein Fehler aufgetreten. Bitte versuchen Sie es noch einmal."));
            }
        }

        /// <summary>
        /// dient zum Löschen eines Finanzamtes.
        /// </summary>
        public void Delete()
        {
            // The lock is requested before deleting, but the result is ignored, so deletion also
            // proceeds when the lock is refused.
            QueryEditmode();
            try
            {
                dbconn.BeginTransaction();
                // The lock is not released after deletion.
                dbconn.DeleteRow("finanzaemter", "FinanzamtID=" + ID);
                dbconn.Commit();
                deleted = true;
                modified = false;
            }
            catch (Exception)
            {
                dbconn.Rollback();
                throw new ApplicationException(Sprachtools.Translate("Dieses Finanzamt konnte nicht gelöscht werden."));
            }
        }

        /// <summary>
        /// Verwirft alle Änderungen der aktuellen Instanz.
        /// </summary>
        public void Discard()
        {
            // A new instance already has a committed row from the constructor, so discarding it
            // has to delete that row. For an existing record, nothing is reloaded.
            if (isnew)
                Delete();

            modified = false;
        }

        /// <summary>
        /// Setzt den Wert für Modifiziert auf true.
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Gibt an, ob der aktuelle Eintrag verändert wurde.
        /// </summary>
        public bool Modified
        {
            get { return modified; }
        }

        /// <summary>
        /// Gibt an, ob es sich um einen neuen Eintrag handelt.
        /// </summary>
        public bool IsNew
        {
            get { return isnew; }
        }

        /// <summary>
        /// Gibt an, ob dieser Eintrag gelöscht wurde.
        /// </summary>
        public bool Deleted
        {
            get { return deleted; }
        }

        /// <summary>
        /// Ruft die ID des Datensatzes ab.
        /// </summary>
        public int ID
        {
            get { return id; }
        }
        #endregion
    }
}
