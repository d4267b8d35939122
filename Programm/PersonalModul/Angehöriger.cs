using System;
using DatabaseLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace PersonalModul
{
    /// <summary>
    /// Angehöriger des Mitarbeiters
    /// </summary>
    public class Angehöriger
    {
        /// <summary>
        /// Anschrift des Angehörigen
        /// </summary>
        public Anschrift anschrift;
        /// <summary>
        /// Status des Angehörigen
        /// </summary>
        public string Status;
        /// <summary>
        /// Nachname des Angehörigen
        /// </summary>
        public string Nachname;
        /// <summary>
        /// Vorname des Angehörigen
        /// </summary>
        public string Vorname;
        /// <summary>
        /// Telefon des Angehörigen
        /// </summary>
        public string Telefon;
        /// <summary>
        /// Email des Angehörigen
        /// </summary>
        public string Email;
        /// <summary>
        /// Anmerkungen des Angehörigen
        /// </summary>
        public string Anmerkungen;
        /// <summary>
        /// Geburtsdatum des Angehörigen
        /// </summary>
        public ZephirDate Geburtstag;

        /// <summary>
        /// Zugres auf den User
        /// </summary>
        public User user;
        /// <summary>
        /// Das Personalobjekt, zu dem der Angehörige gehört
        /// </summary>
        private Mitarbeiter personal;

        private bool deleted;
        /// <summary>
        /// Every database call goes through the current user's connection. user is public and, if
        /// replaced, redirects later calls.
        /// </summary>
        protected DbConnection dbConn
        {
            get
            {
                return user.Datenbankverbindung;
            }
        }
        private bool isnew;
        /// <summary>
        /// überprüft ob der Angehörige neu ist
        /// </summary>
        public bool IsNew
        {
            get
            {
                return isnew;
            }
        }
        /// <summary>
        /// Der Anhängige wurde gelöscht
        /// </summary>
        public bool Deleted
        {
            get
            {
                return deleted;
            }
        }
        private bool modified;
        /// <summary>
        /// Der Angehörige wurde geändert
        /// </summary>
        public bool Modified
        {
            get
            {
                return modified;
            }
        }
        private int angehörigeID;
        /// <summary>
        /// Die ID des Angehörigen
        /// </summary>
        public int AngehörigID
        {
            get
            {
                return angehörigeID;
            }
        }

        /// <summary>
        /// Lade Angehörigen des Personals
        /// </summary>
        public Angehöriger(Mitarbeiter Personal, int ID)
        {
            personal = Personal;
            user = User.Current;
            angehörigeID = ID;
            try
            {
                int AnschriftID;
                using (var rd = dbConn.getResultReaderEx("select * from Angehoerige a where a.AngehoerID= " + AngehörigID.ToString()))
                {
                    if (!rd.Read())
                        throw new ApplicationException(Sprachtools.Translate("Keine Datensätze gefunden!\nBitte informieren Sie Ihren Systemadministrator."));
                    Status = rd["aStatus"] as string;
                    Nachname = rd["aNachname"] as string;
                    Vorname = rd["aVorname"] as string;
                    AnschriftID = DbConnection.DBToInt(rd["AnschriftID"]);
                    Telefon = rd["aTelefon"] as string;
                    Email = rd["aEmail"] as string;
                    Geburtstag = rd.GetZephirDate("dateGebDat");
                    Anmerkungen = rd["aAnmerkungen"] as string;
                }
                anschrift = new Anschrift(AnschriftID);
                // A loaded record is still flagged new and modified until Save clears both flags.
                isnew = true;
                modified = true;
            }
            catch (Exception)
            {
                // The original exception is discarded, so only the ID reaches the caller.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden des/der Angehörigen #{0}\" aufgetreten.", AngehörigID));
            }
        }
        /// <summary>
        /// Erstellt einen neuen Angehörigen unbefüllt
        /// </summary>
        public Angehöriger(Mitarbeiter Personal)
        {
            personal = Personal;
            user = User.Current;
            anschrift = new Anschrift(true);
            InsertNew();
        }
        /// <summary>
        /// Erstellt einen Neuen Angehörigen anhand eines anderen Angehörigen
        /// </summary>
        public Angehöriger(Mitarbeiter Personal, Angehöriger Angehöriger)
        {
            isnew = true;
            personal = Personal;
            user = User.Current;
            Anmerkungen = Angehöriger.Anmerkungen;
            // The address is copied as a new address rather than shared, so saving one relative
            // does not change the other.
            anschrift = new Anschrift(Angehöriger.anschrift, true);
            Email = Angehöriger.Email;
            Geburtstag = Angehöriger.Geburtstag;
            Nachname = Angehöriger.Nachname;
            Status = Angehöriger.Status;
            Telefon = Angehöriger.Telefon;
            Vorname = Angehöriger.Vorname;
            InsertNew();
        }

        /// <summary>
        /// Löscht den Angehörigen
        /// </summary>
        public void Delete()
        {
            // Only the Angehoerige row is deleted. The address row is left in place.
            dbConn.nonquery("delete from Angehoerige where AngehoerID=" + angehörigeID.ToString());
            isnew = false;
            deleted = true;
        }

        /// <summary>
        /// Fügt den Angehörigen in die Datenbank ein
        /// </summary>
        public void InsertNew()
        {
            dbConn.BeginTransaction_OBSOLETE();
            // The ID is taken as the next free one inside the transaction opened above. The insert
            // has only the ID, PersID and AnschriftID; the other fields are written later by Save.
            angehörigeID = dbConn.NextAvailableID("Angehoerige", "AngehoerID");
            modified = true;
            string comm = "insert into Angehoerige(AngehoerID,PersID,AnschriftID) values(" + angehörigeID.ToString() + "," + personal.ID.ToString() + "," + anschrift.ID.ToString() + ")";
            dbConn.nonquery(comm);
            isnew = true;
            dbConn.Commit_OBSOLETE();
        }

        /// <summary>
        /// Speichert die Änderungen
        /// </summary>
        public void Save()
        {
            // The address is saved first, so its row is up to date before the relative's fields
            // are written.
            anschrift.Save();
            dbConn.UpdateValues("Angehoerige",
                "AngehoerID=" + AngehörigID.ToString(),
                new Parameter("aStatus", Status),
                new Parameter("aNachname", Nachname),
                new Parameter("aVorname", Vorname),
                new Parameter("aTelefon", Telefon),
                new Parameter("aEmail", Email),
                new Parameter("aAnmerkungen", Anmerkungen),
                new Parameter("dateGebDat", Geburtstag)
                );
            isnew = false;
            modified = false;
        }
    }
}
