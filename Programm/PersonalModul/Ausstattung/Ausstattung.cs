/*
 * Represents one equipment record from the Ausstattung table together with its loans and keys,
 * which are kept in two untyped lists. A new or copied instance inserts a placeholder row at once,
 * so it has a database ID before anything is saved. The ID constructor instead reads the row and
 * the related loans and keys while Loading is set and history is off. Property setters record
 * changes in the DatensatzHistory and mark the record modified. Save writes changed children and
 * then the row in one transaction before saving the history; Delete removes the row, then each
 * child, then logs the deletion.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Änderungsverfolgung;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using PersonalModul.Schlüsselverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace PersonalModul.Ausstattung
{
    /// <summary>
    /// Klasse die ein Ausstattungsobjekt abbildet
    /// </summary>
    public class Ausstattung : IDatensatz
    {
        #region Privat
        /// <summary>
        /// Der Benutzer von dem aus auf die Ausstattungsdaten zugegriffen wird
        /// </summary>
        private User user;

        public readonly DbConnection dbConn;
        protected WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory history;
        private bool deleted = false;

        /// <summary>
        /// Loans and keys of this equipment; Lagermenge, Totalmenge, Save, Delete and
        /// CompareAusstattung work only on what these lists hold.
        /// </summary>
        public IList Ausleihen;
        public IList Schlüssel;

        /// <summary>
        /// Set by InsertNew and cleared by Save and Delete; Discard deletes the row only while this
        /// is true.
        /// </summary>
        private bool isnew = false;
        private bool modified = false;
        /// <summary>
        /// True only while the ID constructor runs, so that SetModified ignores the property
        /// setters used during loading.
        /// </summary>
        private bool Loading;
        private int ausstattungsID;

        public string beschreibung;
        public string bezeichnung;
        public string inventarnummer;
        public string kennzeichen;
        private ZephirDate dateKauf;
        public Ausstattungstyp typ;
        /// <summary>
        /// Defaults to 1; Save stores it only for types other than Schlüssel, which store the key
        /// count instead.
        /// </summary>
        public decimal Gesamtmenge = 1;
        #endregion
        #region Konstruktoren

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="Ausstattung"/>-Klasse die die Ausstattung des angegebenen Benutzers repräsentiert
        /// </summary>
        /// <param name="User">Der Benutzer dem die Ausstattung aktuell zugewiesen wird</param>
        public Ausstattung(User User, Ausstattungstyp austyp)
        {
            user = User;
            // dbConn comes from the user, so user must be assigned before InsertNew runs.
            dbConn = user.Datenbankverbindung;
            typ = austyp;

            // die Id wird in der Ausstattungsform im Control benötigt
            InsertNew();

            this.Ausleihen = new ArrayList();
            this.Schlüssel = new ArrayList();

            History.LogDatensatzErstellt();
        }

        public Ausstattung(Ausstattung Kopie)
        {
            this.History.Enabled = false;

            // Only dbConn, the data fields and the type are taken from Kopie; the copy gets its
            // own ID from InsertNew and starts with empty loan and key lists.
            dbConn = Kopie.dbConn;

            // Unlike the lines below, this goes through the property, so it also calls SetModified
            // and, because Loading is false, marks the copy modified.
            this.Inventarnummer = Kopie.Inventarnummer;
            this.kennzeichen = Kopie.Kennzeichen;
            this.bezeichnung = Kopie.Bezeichnung;
            this.beschreibung = Kopie.Beschreibung;
            this.Gesamtmenge = Kopie.Gesamtmenge;
            this.dateKauf = Kopie.dateKauf;
            this.typ = Kopie.typ;

            InsertNew();

            this.Ausleihen = new ArrayList();
            this.Schlüssel = new ArrayList();
            // History is re-enabled only after all fields are set, just before LogDatensatzKopiert
            // records the copy against Kopie.
            this.History.Enabled = true;
            this.History.LogDatensatzKopiert(Kopie, true);
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="Ausstattung"/>-Klasse
        /// </summary>
        /// <param name="ID">Die ID der Ausstattung</param>
        /// 
        public Ausstattung(User User, int ID, bool AusgebuchteSchlüsselLaden = false, bool AbgeschlosseneAusleihenLaden = false)
        {
            // Both flags must be set before the property setters below run; the finally block
            // resets them even if loading fails.
            Loading = true;
            this.History.Enabled = false;

            user = User;
            dbConn = user.Datenbankverbindung;

            ausstattungsID = ID;

            try
            {
                using (IDataReaderEx dr = dbConn.getResultReaderEx("select * from Ausstattung where AusstattungID= " + this.AusstattungsID))
                {
                    if (!dr.Read())
                    {
                        throw new System.ApplicationException(Sprachtools.Translate("Keine Datensätze gefunden!\nBitte informieren Sie Ihren Systemadministrator."));
                    }

                    // Text columns that hold DBNull are read as null.
                    this.Inventarnummer = dr["aInventarnummer"] as string;
                    this.Kennzeichen = dr["aSeriennummer"] as string;
                    this.Bezeichnung = dr["aBezeichnung"] as string;
                    this.Beschreibung = dr["aBeschreibung"] as string;
                    // A DBNull or non-decimal value here throws, and the catch below turns that
                    // into the generic loading error.
                    this.Gesamtmenge = (decimal)(dr["fpGesamtmenge"]);
                    this.dateKauf = dr.GetZephirDate("dateKauf");
                    this.typ = (Ausstattungstyp)(dr["AusstattungTyp"]);
                }

                this.Ausleihen = new ArrayList();
                foreach (IList Atz in dbConn.getmore(
                    "SELECT AusleiheID, (fpGesamtmenge - (fpAusgebucht - fpRueckgabe) + fpRestmenge) FROM ausleihe WHERE AusstattungsID=" + this.ausstattungsID))
                {
                    // Loans whose remaining value converts to 0 are skipped unless
                    // AbgeschlosseneAusleihenLaden is set; the new Ausleihe receives this
                    // instance, and its return value is not kept here.
                    if (Convert.ToInt32(Atz[1]) != 0 || AbgeschlosseneAusleihenLaden)
                        new Ausleihe(this, Int32.Parse(Atz[0].ToString()));
                }

                this.Schlüssel = new ArrayList();
                foreach (IList Stz in dbConn.getmore(string.Format("SELECT SchluesselID, Status FROM schluessel WHERE AusstattungID={0}", ID)))
                {
                    // Keys with status value 2 are skipped unless AusgebuchteSchlüsselLaden is
                    // set.
                    if (Convert.ToInt32(Stz[1]) != 2 || AusgebuchteSchlüsselLaden)
                        new Schlüsselverwaltung.Schlüssel(this.user, this, Int32.Parse(Stz[0].ToString()));
                }
            }
            catch (Exception)
            {
                // Every failure, including the missing-row exception above, reaches the caller
                // only as this message with the ID; the inner exception is not attached.
                throw new System.ApplicationException(Sprachtools.Translate("Fehler beim Laden der Ausstattung #{0} aufgetreten.", this.ausstattungsID));
            }
            finally
            {
                this.History.Enabled = true;
                Loading = false;
            }

        }
        #endregion

        #region IDatensatz Member
        public WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory History
        {
            get
            {
                // Created lazily on first use; Save sets the field to null, so the next access
                // starts a fresh history.
                if (history == null)
                    history = new WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory(HistoryModul.Ausstattung, this);
                return history;
            }
        }
        public bool Deleted
        {
            get
            {
                return deleted;
            }
        }

        /// <summary>
        /// Always true, so this record never reports itself as read-only.
        /// </summary>
        public bool Editiermodus
        {
            get { return true; }
        }

        public bool IsNew
        {
            get { return isnew; }
        }

        public bool Modified
        {
            get { return modified; }
        }

        public string Inventarnummer
        {
            get
            {
                return inventarnummer;
            }
            set
            {
                // History is written only for a real change, but SetModified runs on every
                // assignment, so setting the same value still marks the record modified outside
                // loading.
                if (value != inventarnummer)
                    UpdateHistory("Inventarnummer", inventarnummer, value);
                SetModified();
                inventarnummer = value;
            }
        }
        public string Kennzeichen
        {
            get
            {
                return kennzeichen;
            }
            set
            {
                if (value != kennzeichen)
                    UpdateHistory("Kennzeichen", kennzeichen, value);
                SetModified();
                kennzeichen = value;
            }
        }
        public string Bezeichnung
        {
            get
            {
                return bezeichnung;
            }
            set
            {
                if (value != bezeichnung)
                    UpdateHistory("Bezeichnung", bezeichnung, value);
                SetModified();
                bezeichnung = value;
            }
        }

        public string Beschreibung
        {
            get
            {
                return beschreibung;
            }
            set
            {
                if (value != beschreibung)
                    UpdateHistory("Beschreibung", beschreibung, value);
                SetModified();
                beschreibung = value;
            }
        }
        public ZephirDate DateKauf
        {
            get { return this.dateKauf; }
            set
            {
                if (this.dateKauf != value)
                    UpdateHistory("Einkaufsdatum", dateKauf, value);
                this.SetModified();
                this.dateKauf = value;
            }
        }

        public decimal Lagermenge
        {
            get
            {
                // For Bestandteile the result is Gesamtmenge minus each positive Restmenge:
                // Gesamtmenge 10 with loans of Restmenge 3, 0 and 2 gives 10 - 3 - 2 = 5.
                if (this.typ == Ausstattungstyp.Bestandteile)
                {
                    decimal retval = this.Gesamtmenge;

                    foreach (Ausleihe a in this.Ausleihen)
                    {
                        if (a.Restmenge > 0)
                            retval -= a.Restmenge;
                    }
                    return retval;
                }
                else
                {
                    decimal retval = 0;

                    foreach (object o in this.Schlüssel)
                    {
                        if (((Schlüsselverwaltung.Schlüssel)o).Status == Schlüsselstatus.Ausgeliehen)
                            retval++;
                    }

                    // For other types it counts usable keys minus lent keys: 6 keys with 1
                    // Ausgebucht and 2 Ausgeliehen gives (6 - 1) - 2 = 3.
                    return this.NutzbareSchlüsselmenge - retval;
                }
            }

        }

        /// <summary>
        /// liefert die Gesamtzahl der Schlüssel dieser Ausstattung (abzüglich ausgebuchter Schlüs)
        /// </summary>
        /// <returns>Anzahl aller Schlüssel</returns>
        public decimal Totalmenge
        {
            // Counts keys in the list whose status is not Ausgebucht; Save stores this as
            // fpGesamtmenge for the Schlüssel type.
            get { return Schlüssel.ZuListe<Schlüssel>().Where(s => s.Status != Schlüsselstatus.Ausgebucht).Count(); }
        }

        /// <summary>
        /// liefert die Anzahl der nutzbaren Schlüssel (abzüglich ausgebuchter Schlüs)
        /// </summary>
        /// <returns>Anzahl aller nutzbaren Schlüssel</returns>
        public decimal NutzbareSchlüsselmenge
        {
            // Reaches the same count as Totalmenge by subtracting the Ausgebucht keys from the
            // list size.
            get { return Schlüssel.Count - Schlüssel.ZuListe<Schlüssel>().Where(sl => sl.Status == Schlüsselstatus.Ausgebucht).Count(); }
        }

        /// <summary>
        /// Die ID der Ausstattung
        /// </summary>
        public int AusstattungsID
        {
            get { return ausstattungsID; }
        }

        /// <summary>
        /// Same value as AusstattungsID.
        /// </summary>
        public int ID
        {
            get { return ausstattungsID; }
        }

        #endregion

        /// <summary>
        /// Überprüft ob die Inventarnummer bereits einem anderen Ausstattungsobjekt zugewiesen ist
        /// </summary>
        /// <param name="AktNummer">Die zu überprüfende Inventarnummer</param>
        /// <returns>true wenn die Inventarnummer noch Frei ist</returns>
        public bool CheckInventarnummer(string AktNummer)
        {
            bool retVal = false;
            // A null number is searched as an empty string, single quotes are doubled, and only
            // equipment of the same type is checked.
            IList Result = dbConn.getSingleColumn("select AusstattungID from Ausstattung where aInventarnummer='" + (AktNummer ?? string.Empty).Replace("'", "''") + "' AND AusstattungTyp = " + (int)this.typ );
            if (Result.Count == 0)
                return true;

            // Any row with another ID makes the number taken; rows with only this ID keep it free,
            // e.g. own ID 7 with result 7 gives true, with 7 and 9 gives false.
            foreach (string S in Result)
            {
                if (ausstattungsID != Int32.Parse(S))
                    return false;
                retVal = true;
            }

            return retVal;
        }

        public void Delete()
        {
            // The row is deleted first and outside any transaction, before the children.
            dbConn.nonquery("delete from Ausstattung where AusstattungID=" + AusstattungsID.ToString());
            isnew = false;
            deleted = true;
            modified = false;

            // Both loops end only if each child's Delete removes it from this list; index 0 is
            // taken each time because the list shrinks.
            while (Schlüssel.Count > 0)
                (Schlüssel[0] as Schlüssel).Delete();

            while (Ausleihen.Count > 0)
                (Ausleihen[0] as Ausleihe).Delete();

            // Logged with the inventory number because the row itself is already gone.
            this.History.LogDatensatzGelöscht(this.inventarnummer);

        }
        public void InsertNew()
        {
            dbConn.BeginTransaction_OBSOLETE();
            // The ID is fetched and inserted inside one transaction.
            this.ausstattungsID = dbConn.NextAvailableID("Ausstattung", "AusstattungID");


            // ausstattung muss von Anfang an modified sein, sonst gibt es unvollständige Datensätze und Null-Zeiger-Exceptions    
            modified = true;

            // The placeholder row gets an empty description and type 0; the real values, including
            // typ, are written by Save.
            string query = String.Format("insert into Ausstattung(AusstattungID, aBeschreibung, AusstattungTyp ) values( {0}, '', {1})", AusstattungsID, 0);
            dbConn.nonquery(query);
            isnew = true;
            dbConn.Commit_OBSOLETE();
        }

        public void Discard()
        {
            // A record still new has only its placeholder row, so discarding removes it; for a
            // saved record the in-memory values are not reverted.
            if (isnew)
                Delete();
            modified = false;
        }

        public void Save()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // Children are saved first and inside the same transaction, so a failure in any of
                // them rolls back the whole save.
                foreach (Ausleihe a in Ausleihen.ZuListe<Ausleihe>().Where(a => a.Modified || a.IsNew))
                {
                    a.Save();
                }

                foreach (Schlüsselverwaltung.Schlüssel s in Schlüssel.ZuListe<Schlüssel>().Where(s => s.Modified || s.IsNew))
                {
                    s.Save();
                }
                dbConn.UpdateValues("Ausstattung", "AusstattungID=" + AusstattungsID.ToString(),
                    new Parameter("aInventarnummer", inventarnummer),
                    new Parameter("aSeriennummer", kennzeichen),
                    new Parameter("aBezeichnung", bezeichnung),
                    new Parameter("aBeschreibung", beschreibung),
                    new Parameter("fpGesamtmenge", (this.typ == Ausstattungstyp.Schlüssel)? Totalmenge: Gesamtmenge),
                    new Parameter("dateKauf", dateKauf),
                    new Parameter("AusstattungTyp", (int)typ));

                dbConn.Commit_OBSOLETE();

                // History is saved only after the commit, and the status flags are cleared only
                // once everything succeeded.
                History.Save();
                history = null;
                isnew = false;
                modified = false;
            }
            catch(Exception e)
            {
                // The rollback undoes the children as well as the row before the exception is
                // rethrown.
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }

        /// <summary>
        /// Setzt den Datensatz als modifiziert
        /// </summary>
        public void SetModified()
        {
            // wir benötigen das nur bei Änderungen aus der GUI und dort senden wir bereits die History
            if (Loading) return;

            modified = true;
        }
        /// <summary>
        /// Aktualisiert das referenzierte Schlüsselobjekt
        /// </summary>
        /// <param name="schlüssel">das zu aktualisierende Schlüsselobjekt</param>
        public void UpdateSchlüssel(Schlüssel schlüssel)
        {
            // Replaces the first entry with the same ID; if no entry matches, the list is left
            // unchanged and the key is not added.
            for (int i = 0; i < Schlüssel.Count; i++)
            {
                if (((Schlüssel)Schlüssel[i]).ID == schlüssel.ID)
                {
                    Schlüssel[i] = schlüssel;
                    break;
                }
            }
        }

        private void UpdateHistory(string Feld, object OldValue, object NewValue)
        {
            History.OnUpdateValue(Feld, OldValue, NewValue);
        }


        /// <summary>
        /// Gibt einen Ausstattungstypen anhand der ID zurück
        /// </summary>
        /// <param name="ID">ID des Ausstattungstyps</param>
        /// <returns></returns>
        public Ausstattungstyp GetAusstattungstypByID(int ID)
        {
            // Any int is accepted, including values without a named member.
            return (Ausstattungstyp)ID;
        }

        public override string ToString()
        {
            // Returns null when no inventory number is set.
            return inventarnummer;
        }

        public bool CompareAusstattung(Ausstattung Ausstattung)
        {
            // Compares field values and not the ID; both lists must have the same length and
            // order, with elements matched through their own Equals.
            return
                this.inventarnummer == Ausstattung.inventarnummer
                && this.kennzeichen == Ausstattung.kennzeichen
                && this.bezeichnung == Ausstattung.bezeichnung
                && this.beschreibung == Ausstattung.beschreibung
                && this.Gesamtmenge == Ausstattung.Gesamtmenge
                && this.dateKauf == Ausstattung.dateKauf
                && this.typ == Ausstattung.typ
                && this.Schlüssel.Cast<Schlüssel>().SequenceEqual(Ausstattung.Schlüssel.Cast<Schlüssel>())
                && this.Ausleihen.Cast<Ausleihe>().SequenceEqual(Ausstattung.Ausleihen.Cast<Ausleihe>());
        }

    }
}
