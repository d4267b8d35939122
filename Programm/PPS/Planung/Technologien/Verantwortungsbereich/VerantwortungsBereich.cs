/*
 * Loads, edits, inserts and deletes one row of the verantwortungsbereich table, which ties an
 * activity, an assigned user and an organisational unit to a technology with a status. An instance
 * comes from the id constructor, which reads the row at once, or from one of two constructors that
 * create an unsaved record. The parameterless constructor leaves the connection null, so Save and
 * Delete on such an instance throw. Setters raise the modified flag only on a real change. Save
 * inserts or updates inside a transaction depending on isNew, and a deletion runs either directly
 * through Delete or, when marked via NotedDelete, through the next Save.
 */
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using PersonalModul.Unternehmensstruktur;
using PPS.Planung.Technologien.Verantwortungsbereich;

namespace PPS.Planung.Technologien.Verantwortungsbereich
{
    /// <summary>
    /// Die Klasse VerantwortungsBereich.
    /// </summary>
    public class VerantwortungsBereich
    {
        #region fields

        private string tätigkeit;
        private User bearbeiter;
        private Bereich unternehmensBereich;
        private StatusVerantwortungsBereich status;
        private int id;
        private int technologieID;
        /// <summary>
        /// Records how the row was created; both creating constructors set User, and Load reads it
        /// from the eArt column.
        /// </summary>
        private ArtAngelegtVerantwortungsBereich art;

        /// <summary>
        /// Copied from DbConnection.Current by the three constructors that take arguments; it stays
        /// null for the parameterless one, and Save and Delete check it before any database work.
        /// </summary>
        private DbConnection dbConn;
        /// <summary>
        /// Life-cycle flags: isNew until the first insert, modified after a real change through a
        /// setter, isDeleted once Delete has run, and notedDelete as a deletion request that Save
        /// carries out.
        /// </summary>
        private bool isNew;
        private bool modified;
        private bool isDeleted;
        private bool notedDelete;

        #endregion

        #region Properties

        /// <summary>
        /// Eigenschaft für den StatusVerantwortungsBereich des Verantwortungsbereiches.
        /// </summary>
        public StatusVerantwortungsBereich Status
        {
            get
            {
				return this.status;
            }
            set
            {
                // Null is rejected because Save writes status.ID; assigning the status already
                // held leaves modified as it was.
                if (value != null)
                {
                    if (value != this.status)
                    {
                        this.status = value;
                        this.modified = true;
                    }
                }
                else
                {
                    throw new ApplicationException(Sprachtools.Translate("Ein Status muss gesetzt sein. Die Zuweisung von null ist unzulässig."));
                }
            }
        }

        /// <summary>
        /// Eigenschaft für den Bearbeiter des Verantwortungsbereiches.
        /// </summary>
        public User Bearbeiter
        {
            get
            {
                return this.bearbeiter;
            }
            set
            {
                // Assigning the same User object leaves the record unmodified; null is accepted
                // here without a check.
                if (this.bearbeiter != value)
                {
                    this.bearbeiter = value;
                    this.modified = true;
                }
            }
        }

        /// <summary>
        /// Eigenschaft für den UnternehmensBereich des Verantwortungsbereiches.
        /// </summary>
        public Bereich UnternehmensBereich
        {
            get
            {
                return this.unternehmensBereich;
            }
            set
            {
                if (this.unternehmensBereich != value)
                {
                    this.unternehmensBereich = value;
                    this.modified = true;
                }
            }
        }        

        /// <summary>
        /// Eigenschaft für die Tätigkeit des Verantwortungsbereiches.
        /// </summary>
        public String Tätigkeit
        {
            get
            {
                return this.tätigkeit;
            }
            set
            {
                // Strings compare by content with !=, so setting equal text does not mark the
                // record modified.
                if (this.tätigkeit != value)
                {
                    this.tätigkeit = value;
                    this.modified = true;
                }
            }
        }

        /// <summary>
        /// Eigenschaft für die ID des Verantwortungsbereiches.
        /// </summary>
        public int ID
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// Eigenschaft für die TechnologieId-ID des zugeordneten Bereiches/Technologie.
        /// </summary>
        public int TechnologieID
        {
            get
            {
                return this.technologieID;
            }
            set
            {
                // Assigning the current value again does nothing, even when it is 0. A different
                // value must be positive: changing 5 to 0 throws, and a record that holds 0 keeps
                // it until a positive ID is set.
                if (value != this.technologieID)
                {
                    if (value > 0)
                    {
                        this.technologieID = value;
                        this.modified = true;
                    }
                    else
                    {
                        throw new ApplicationException(Sprachtools.Translate("Standarddatensatz darf nicht verwendet werden"));
                    }
                }
            }
        }

        /// <summary>
        /// Property für die Technologie zu einem Verantwortungsbereich.
        /// </summary>
        public Technologie Tech
        {
            get
            {
                // Each access constructs a new Technologie object from the ID; with no ID (0), the
                // result is null.
                if (this.technologieID != 0)
                {
                    return new Technologie(this.technologieID);
                }
                return null;
            }
        }

        /// <summary>
        /// Zeigt an ob der Datensatz eben noch neu angelegt und noch nicht in die Datenbank geschrieben wurde.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return this.isNew;
            }
        }

        /// <summary>
        /// Zeigt an ob der Datensatz verändert wurde und noch nicht in die Datenbank geschrieben wurde.
        /// </summary>
        public bool Modified
        {
            get
            {
                return this.modified;
            }
        }

        /// <summary>
        /// Zeigt an ob der Datensatz gelöscht wurde.
        /// </summary>
        public bool IsDeleted
        {
			get
            {
                return this.isDeleted;
            }
        }

		/// <summary>
		/// Façade für das Vormerken des/der Löschens des / der Verantwortungsbereiche.
		/// </summary>
        public bool NotedDelete
        {
            get
            {
                return this.notedDelete;
            }
            set
            {
                // Any assignment to a new record throws, even false, because Delete would refuse a
                // record that was never inserted.
                if (!this.isNew)
                {
                    this.notedDelete = value;
                }
                else
                {
                    throw new ApplicationException(Sprachtools.Translate("Einem noch nicht gespeicherten Verantwortungsbereich darf nicht zum löschen vorgemerkt werden."));
                }
            }
        }
        #endregion

        /// <summary>
        /// Table name used by Load, the insert and Delete; the update in Save names the table
        /// literally.
        /// </summary>
        private string dbtable = "verantwortungsbereich";

        /// <summary>
        /// Generischer Konstruktor (nötig z.B. für XmlSerializer).
        /// </summary>
        public VerantwortungsBereich()
        {
        }

        /// <summary>
        /// Öffnet einen bestehenden Verantwortungsbereich.
        /// </summary>
        /// <param name="id">
        /// Die id des zuöffnenden Verantwortungsbereiches.
        /// </param>
        public VerantwortungsBereich(int id)
        {
            this.dbConn= DbConnection.Current;
            // The id must be set before Load, which builds its query from it; if no row has this
            // id, Load throws and the constructor fails.
            this.id = id;

            this.Load();

            this.isNew = false;
        }

        /// <summary>
        /// Legt einen neuen Verantwortungsbereich an.
        /// </summary>
        /// <param name="tätigkeit">Tätigkeit des neuen Verantwortungsbereiches.</param>
        /// <param name="bearbeiter">Der Bearbeiter des neuen Verantwortungsbereiches.</param>
        /// <param name="unternehmensBereich">UnternehmensBereich des neuen Verantwortungsbereiches.</param>
        /// <param name="status">StatusVerantwortungsBereich des neuen Verantwortungsbereiches.</param>
        /// <param name="technologieID">ID des zugehörigen Bereiches.</param>
        public VerantwortungsBereich(string tätigkeit, User bearbeiter, Bereich unternehmensBereich, StatusVerantwortungsBereich status, int technologieID)
        {
            // technologieID is stored as given, without the positive check of the TechnologieID
            // setter, so a 0 here is caught only by Save.
            this.dbConn = DbConnection.Current;
            this.tätigkeit = tätigkeit;
            this.bearbeiter = bearbeiter;
            this.unternehmensBereich = unternehmensBereich;
            this.status = status;
            this.technologieID = technologieID;
            this.art = ArtAngelegtVerantwortungsBereich.User;
            this.isNew = true;
            // A new record starts unmodified; IsNew alone is what marks it for writing.
            this.modified = false;
        }

        /// <summary>
        /// Legt einen neuen Verantwortungsbereich an.
        /// </summary>
        /// <param name="tätigkeit">Tätigkeit des neuen Verantwortungsbereiches.</param>
        /// <param name="bearbeiter">Der Bearbeiter des neuen Verantwortungsbereiches.</param>
        /// <param name="unternehmensBereich">UnternehmensBereich des neuen Verantwortungsbereiches.</param>
        /// <param name="status">StatusVerantwortungsBereich des neuen Verantwortungsbereiches.</param>
        public VerantwortungsBereich(string tätigkeit, User bearbeiter, Bereich unternehmensBereich, StatusVerantwortungsBereich status)
        {
            // The record keeps technology ID 0 and must get a positive one through TechnologieID
            // before Save, which refuses 0.
            this.dbConn = DbConnection.Current;
            this.tätigkeit = tätigkeit;
            this.bearbeiter = bearbeiter;
            this.unternehmensBereich = unternehmensBereich;
            this.status = status;
            this.art = ArtAngelegtVerantwortungsBereich.User;
            this.isNew = true;
            this.modified = false;
        }


        /// <summary>
        /// Die Methode öffnet die Daten aus der Datenbank.
        /// </summary>
        private void Load()
        {
            try
            {
                // Selects all columns of the row with the stored id; only the first row read is
                // used.
                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT * FROM " + this.dbtable + " v where v.VerantwortBereichID=" + this.id.ToString()))
                {
                    if (reader.Read())
                    {
                        this.technologieID = reader.GetNullsafeInt("TechnologieID");

                        // A unit ID of 0 leaves unternehmensBereich null instead of building a
                        // Bereich.
                        int bereichID = reader.GetNullsafeInt("BereicheID");
                        if (bereichID != 0)
                        {
                            this.unternehmensBereich = new Bereich(bereichID);
                        }

                        this.tätigkeit = reader.GetString("aTaetigkeit");

                        this.status = StatusVerantwortungsBereich.GetByID(reader.GetInt32("eStatus"));
                        // The variable bereichID is reused here for the user ID; a value of 0
                        // leaves bearbeiter null.
                        bereichID = reader.GetNullsafeInt("BearbeiterID");
                        if (bereichID != 0)
                        {
                            this.bearbeiter = new User(bereichID);
                        }

                        // The stored number is cast directly to the enum, and a number with no
                        // named member still converts.
                        this.art = (ArtAngelegtVerantwortungsBereich)reader.GetInt32("eArt");

                        // The fields were written directly, bypassing the setters, so the loaded
                        // record starts unmodified.
                        this.modified = false;
                    }
                    else
                    {
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden. Es wurde kein Datensatz zu dieser ID in der Datenbank gefunden."));
                    }
                }
            }
            catch
            {
                // Rethrows unchanged with throw;, so the caller gets the original exception,
                // including the not-found message.
                throw;
            }
        }

        /// <summary>
        /// Die Methode schreibt die Daten in die Datenbank,
        /// wenn die Datensätze verändert und /oder modifiziert wurden.
        /// </summary>
        public void Save()
        {
            // A record marked for deletion is deleted and nothing else is written for it.
            if (this.notedDelete)
            {
                // notedDelete stays set after a successful delete, so a second Save reaches Delete
                // again, which then throws because isDeleted is true.
                this.Delete();
                return;
            }
            if (this.isDeleted)
            {
                throw new ApplicationException(Sprachtools.Translate("Ein bereit gelöschter Verantwortungsbereich kann nicht wieder gespeichert werden."));
            }
            // Checked here because the creating constructors do not validate the technology ID;
            // such a record cannot be stored until TechnologieID is given a positive value.
            if (this.technologieID == 0)
            {
                throw new ApplicationException(Sprachtools.Translate("Keine Technologie zugewiesen."));
            }
            if (this.status == null)
            {
                throw new ApplicationException(Sprachtools.Translate("Verantwortungsbereich hat keinen Status."));
            }


            // The parameterless constructor leaves dbConn null, and such an instance stops here.
            if (this.dbConn == null)
            {
                throw new ApplicationException(Sprachtools.Translate(("Keine DB_Verbindung!")));
            }
            try
            {
                // The insert or update and the reset of modified run in one transaction that is
                // rolled back on any exception.
                this.dbConn.BeginTransaction_OBSOLETE();
                if (this.isNew)
                {
                    Parameter[] varNamen = new Parameter[]
                    {
                        new Parameter("BearbeiterID", this.bearbeiter),
                        new Parameter("TechnologieID", this.technologieID),
                        new Parameter("BereicheID", this.unternehmensBereich),
                        new Parameter("eArt", (int)this.art),
                        new Parameter("aTaetigkeit", this.tätigkeit),
                        new Parameter("eStatus", this.status.ID)
                    };
                    // The key returned by the insert becomes this record's id, so later Save calls
                    // take the update branch and Delete can find the row.
                    id = dbConn.InsertValues_ID(dbtable, varNamen);
                    this.isNew = false;
                }
                else
                {
                    Parameter[] varNamen = new Parameter[]
                    {
                        new Parameter("BearbeiterID", this.bearbeiter),
                        new Parameter("TechnologieID", this.technologieID),
                        new Parameter("BereicheID", this.unternehmensBereich),
                        new Parameter("eArt", (int)this.art),
                        new Parameter("aTaetigkeit", this.tätigkeit),
                        new Parameter("eStatus", this.status.ID)
                    };
                    // Writes the same column set as the insert, matched on the record's id; every
                    // column is written whether it changed or not.
                    dbConn.UpdateValues("verantwortungsbereich", "verantwortBereichId =" + this.id.ToString(), varNamen);
                }
                this.modified = false;
                this.dbConn.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                this.dbConn.Rollback_OBSOLETE();
                // The new exception carries only the message text; the original exception and its
                // stack trace are not attached.
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Die Methode löscht den Verantwortungsbereich.
        /// </summary>
        public void Delete()
        {
            // A record that was never inserted has no row to delete, so the request is refused
            // before any database access.
            if (this.isNew)
            {
                throw new ApplicationException(Sprachtools.Translate("Der Datensatz kann nicht gelöscht werden da er nicht in der Datenbank gespeichert ist."));
            }
            // A repeated Delete ends here, for example a second Save while NotedDelete is still
            // set.
            if (this.isDeleted)
            {
                throw new ApplicationException(Sprachtools.Translate("Der Datensatz wurde bereits gelöscht."));
            }

            if (this.dbConn == null)
            {
                throw new ApplicationException(Sprachtools.Translate(("Keine DB_Verbindung!")));
            }
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                // Verantwortungsbereich aus der Datenbank löschen.
                this.dbConn.nonquery("delete from " + this.dbtable + " where verantwortBereichId =" + this.id.ToString());

                // Set inside the transaction; any failure rolls the transaction back.
                this.isDeleted = true;
                this.dbConn.Commit_OBSOLETE();
            }
            catch (Exception appEx)
            {
                this.dbConn.Rollback_OBSOLETE();
                // The format placeholder receives the original message, so the cause text is kept
                // in the translated exception.
                throw new ApplicationException(Sprachtools.Translate("Die Zuordnung konnte nicht gelöscht werden!{0}", appEx.Message));
            }
        }
    }
}
