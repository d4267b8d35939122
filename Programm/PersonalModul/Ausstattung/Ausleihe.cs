/*
 * Represents one loan of an Ausstattung item, stored as a row of the ausleihe table, and keeps it
 * in step with both the database and the owning Ausstattung's Ausleihen list. The Ausstattung
 * constructor and the copy constructor insert a row straight away. The two ID constructors read an
 * existing row through Load with Loading set, so the setter calls inside Load leave the record
 * unmodified. Tracked setters report changes to a lazily created DatensatzHistory and set the
 * modified flag, and Save writes every column in one transaction before storing and dropping that
 * history. Delete removes the row and the list entry, and Discard does so only for a record still
 * marked new.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace PersonalModul.Ausstattung
{
    public class Ausleihe : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow
    {
        /// <summary>
        /// Only used when Load has to build the Ausstattung itself, on the User constructor path
        /// where ausstattung is still null.
        /// </summary>
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        private Ausstattung ausstattung;

        // Und zwar in History-Objekten...
        protected WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory history;

        /// <summary>
        /// Set by Delete; nothing in this class clears it again.
        /// </summary>
        private bool deleted;

        /// <summary>
        /// Set by SetModified unless Loading is true; cleared by Save, Discard and Delete.
        /// </summary>
        private bool modified;

        /// <summary>
        /// True after the inserting constructors and InsertNew; Save clears it, and Discard deletes
        /// the row while it is set.
        /// </summary>
        private bool isnew;

        /// <summary>
        /// Gibt an ob gerade geladen wird.
        /// </summary>
        private bool Loading;

        private decimal gesamtmenge;

        private decimal restmenge;

        private decimal verlust;

        private decimal defekt;

        private decimal rückgabe;

        private decimal ausgebucht;

        /// <summary>
        /// Raw stored ID; the ID property returns 0 for any value IsValidID rejects.
        /// </summary>
        private int ausleiheID;

        /// <summary>
        /// Resolved on every access, so each call uses whatever connection is Current at that
        /// moment.
        /// </summary>
        protected DatabaseLibrary.DbConnection dbConn => DatabaseLibrary.DbConnection.Current;

        /// <summary>
        /// Owner IDs: AktBesitzerTyp takes the first positive one in the order PersID, LeiharbID,
        /// LieferantID, KundenID, BenutzerID, while Save checks LeiharbID before PersID.
        /// </summary>
        public int AusstattungsID;

        public int PersID;

        public int LeiharbID;

        public int LieferantID;

        public int KundenID;

        public int BenutzerID;

        /// <summary>
        /// Kept by Save only for supplier and customer owners and written as null for every other
        /// owner type.
        /// </summary>
        public int AnspID;

        /// <summary>
        /// Owner numbers are looked up by Load from the owner's own table, and Load fills at most
        /// one of them.
        /// </summary>
        int persNummer;

        int leiharbNummer;

        string lieferantNummer;

        string kundenNummer;

        int benutzerNummer;

        string firmbez;

        string bemerkungen;

        string nachname;

        string vorname;

        DatabaseLibrary.ZephirDate dateAusleihe;

        DatabaseLibrary.ZephirDate dateRückgabefrist;

        DatabaseLibrary.ZephirDate dateRueckgabe;



        /// <summary>
        /// Erzeugt eine neue Ausleihe und legt sie in der Datenbank an.
        /// </summary>
        /// <param name="Ausstattung">Ausstattungsobjekt an das die Ausleihe gebunden wird.</param>
        public Ausleihe(Ausstattung Ausstattung)
        {
            // Loading is still false at this point, so the new record starts out modified.
            SetModified();
            // The duplicate check below runs while ausleiheID is still 0, so ID is 0 in that
            // comparison.
            this.ausstattung = Ausstattung;
            this.isnew = true;

            // Achtung, beim Erstellen eines neuen Ausstattungsobjektes werden Ausleihen die Ausstattung anzeigen angehängt.
            // In diesem Fall wird die Ausleihe auch angehängt.
            if (ausstattung.Ausleihen.ZuListe<Ausleihe>().Any(a => a.ID == this.ID) == false)
                ausstattung.Ausleihen.Add(this);

            // NextAvailableID picks the ID, and the row is inserted immediately with the
            // Ausstattung reference and empty remark and firm columns, so the record exists in the
            // database before any Save.
            ausleiheID = dbConn.NextAvailableID("Ausleihe", "AusleiheID");
            dbConn.nonquery(
                $"INSERT INTO ausleihe(AusleiheID,AusstattungsID,aBemerkungen,aFirm)" +
                $"VALUES({ID},{ausstattung.AusstattungsID},{"''"},{"''"})");

            // The first access to History creates the DatensatzHistory for this record.
            this.History.LogDatensatzErstellt();
        }

        /// <summary>
        /// Erzeug eine Kopie einer bestehenden Ausleihe, ohne die zu Grunde liegende Ausstattung zu duplizieren.
        /// </summary>
        /// <param name="Kopie"></param>
        /// <returns></returns>
        public Ausleihe(Ausleihe Kopie)
        {
            // History is disabled while the values are copied, so the tracked setters'
            // UpdateHistory calls hit a disabled history; the quantity setters still mark the copy
            // modified.
            this.History.Enabled = false;
            // Only the listed fields are carried over. LieferantID, KundenID, BenutzerID, AnspID,
            // the owner numbers and Rückgabe keep their defaults.
            this.PersID = Kopie.PersID;
            this.LeiharbID = Kopie.LeiharbID;
            this.vorname = Kopie.vorname;
            this.nachname = Kopie.nachname;
            this.Ausgebucht = Kopie.Ausgebucht;
            this.Verlust = Kopie.Verlust;
            this.Defekt = Kopie.Defekt;
            this.Restmenge = Kopie.Restmenge;
            this.Gesamtmenge = Kopie.Gesamtmenge;
            this.dateAusleihe = Kopie.dateAusleihe;
            this.dateRueckgabe = Kopie.dateRueckgabe;
            this.dateRückgabefrist = Kopie.dateRückgabefrist;
            this.bemerkungen = Kopie.Bemerkungen;
            this.firmbez = Kopie.Firmbez;
            // The copy gets its own new ID and row and keeps the Ausstattung of the original.
            this.ausstattung = Kopie.ausstattung;
            this.AusstattungsID = ausstattung.AusstattungsID;
            // InsertNew gives the copy a fresh ID and a row holding only that ID, and the UPDATE
            // then sets its AusstattungsID. All other columns wait for a later Save, and unlike
            // the other inserting constructor the copy is not added to ausstattung.Ausleihen.
            this.InsertNew();
            this.dbConn.nonquery("UPDATE ausleihe SET AusstattungsID=? WHERE AusleiheID=?", new DatabaseLibrary.Parameter("AusstattungsID", AusstattungsID), new DatabaseLibrary.Parameter("AusleiheID", ID));
            this.History.Enabled = true;
            // Logged once History is enabled again, with the source record passed as reference.
            this.History.LogDatensatzKopiert(Kopie);
        }

        /// <summary>
        /// Erzeugt eine Ausleihe, welche über den Benutzer erstellt wird.
        /// </summary>
        /// <param name="User">Benutzerobjekt zum Benutzer für den die Ausleihe gelten soll.</param>
        /// <param name="AusleiheID">ID der aktuellen Ausleihe.</param>
        public Ausleihe(WindowsControlLibrary.Benutzerverwaltung.User User, int AusleiheID)
        {
            // With Loading set, SetModified does nothing, so the setter calls inside Load leave
            // Modified false.
            this.Loading = true;
            this.History.Enabled = false;
            this.user = User;
            // ausstattung stays null on this path, so Load builds it from the loaded
            // AusstattungsID and this user.
            this.ausleiheID = AusleiheID;
            this.Load();
            this.History.Enabled = true;
            this.Loading = false;
        }


        public Ausleihe(Ausstattung Ausstattung, int AusleiheID)
        {
            this.Loading = true;
            this.History.Enabled = false;
            this.ausstattung = Ausstattung;
            // ID is already set here, so unlike the inserting constructor the check below compares
            // the real ID with the list entries.
            this.ausleiheID = AusleiheID;
            // Achtung beim Erstellen eines Ausstattungsobjektes wird die aktuell geladene Ausleihe automatisch angehängt!
            if( ausstattung.Ausleihen.ZuListe<Ausleihe>().Any(a => a.ID == ID) == false)
            ausstattung.Ausleihen.Add(this);
            this.Load();
            this.History.Enabled = true;
            this.Loading = false;
        }

        /// <summary>
        /// History-Hilfsobjekt.
        /// </summary>
        public WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory History => history ?? (history = new WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory(
                    WindowsControlLibrary.Änderungsverfolgung.HistoryModul.Ausleihe, this));

        /// <summary>
        /// Gibt AusleiheID zurück ( falls gesetzt ).
        /// </summary>
        public int ID
        {
            // Any value IsValidID rejects reads as 0, so SQL built from ID then targets
            // AusleiheID=0.
            get { return DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ausleiheID) ? ausleiheID : 0; }
            private set
            {
                // The private setter stores 0 for an invalid value and marks the record modified
                // either way.
                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(value))
                    ausleiheID = value;
                else
                    ausleiheID = 0;
                SetModified();
            }
        }
        /// <summary>
        /// Gibt das die Ausleihe zu Grunde liegende Ausstattungsobjekt zurück.
        /// </summary>
        public Ausstattung Ausstattung => ausstattung;


        /// <summary>
        /// Gibt eine Liste an Schlüsseln zurück, die dieser Ausleihe angehängt sind.
        /// </summary>
        public List<PersonalModul.Schlüsselverwaltung.Schlüssel> Schlüssel
        {
            get
            {
                //Hole zuerst Schlüssel, welche der Ausstattung zugehörig sind.
                var schlüssel = ausstattung.Schlüssel.ZuListe<PersonalModul.Schlüsselverwaltung.Schlüssel>();
                // Takes the Ausstattung's key list and keeps only the keys whose AusleiheID equals
                // this ID; ausstattung must be set.
                return schlüssel.FindAll(
                    s => s.AusleiheID == this.ID);
            }
        }

        /// <summary>
        /// Gibt die Gesamtmenge zurück.
        /// </summary>
        public decimal Gesamtmenge
        {
            get { return gesamtmenge; }
            set
            {
                // The history only hears about real changes, but SetModified runs on every
                // assignment, so assigning the same value still marks the record modified; the
                // other tracked setters work the same way.
                if (value != gesamtmenge)
                    UpdateHistory("Gesamtmenge", gesamtmenge, value);
                SetModified();
                gesamtmenge = value;
            }
        }
        /// <summary>
        /// Gibt die Personalnummer zurück ( nur wenn Ausstattung einem Mitarbeiter gehört ).
        /// </summary>
        public int PersNummer
        {
            // Plain accessors for the owner numbers: they log no history and set no modified flag.
            get { return persNummer; }
            set { persNummer = value; }
        }
        /// <summary>
        /// Gibt die Personalnummer des Fremdarbeiters zurück ( nur wenn Ausstattung einem Fremdarbeiter gehört ).
        /// </summary>
        public int LeiharbNummer
        {
            get { return leiharbNummer; }
            set { leiharbNummer = value; }
        }

        /// <summary>
        /// Gibt die Lieferantennummer zurück ( nur wenn Ausstattung dem Lieferanten gehört ).
        /// </summary>
        public string LieferantNummer
        {
            get { return lieferantNummer; }
            set { lieferantNummer = value; }
        }
      
        /// <summary>
        /// Gibt die Kundennummer zurück ( nur wenn Ausstattung dem Kunden gehört ).
        /// </summary>
        public string KundenNummer
        {
            get { return kundenNummer; }
            set { kundenNummer = value; }
        }
        /// <summary>
        /// Gibt die Benutzernummer zurück ( nur wenn Ausstattung dem Benutzer gehört ).
        /// </summary>
        public int BenutzerNummer
        {
            get { return benutzerNummer; }
            set { benutzerNummer = value; }
        }

        public string Besitzer
        {
            get
            {
                // Person, Fremdarbeiter and Benutzer owners show first and last name, joined by a
                // space only when both are non-empty, so a missing first name yields just the last
                // name. Supplier and customer owners show Firmbez, and with no owner the
                // translated fallback is returned.
                return this.AktBesitzerTyp switch
                {
                    "P" or
                    "FP" or
                    "B" => Vorname + (!string.IsNullOrEmpty(Vorname) && !string.IsNullOrEmpty(Nachname) ? " " : "") + Nachname,
                    "L" or
                    "K" => this.firmbez,
                    _ => "Nicht Definiert".Translate(),
                };
            }
        }

        public string Bemerkungen
        {
            get { return bemerkungen; }
            set
            {
                if (value != bemerkungen)
                    UpdateHistory("Bemerkungen", bemerkungen, value);
                SetModified();
                bemerkungen = value;
            }
        }

        public string Firmbez
        {
            get { return firmbez; }
            set
            {
                if (value != firmbez)
                    UpdateHistory("Firmenbezeichnung", firmbez, value);
                SetModified();
                firmbez = value;
            }
        }

        public string Vorname
        {
            get { return vorname; }
            set
            {
                if (value != vorname)
                    UpdateHistory("Vorname", vorname, value);
                SetModified();
                vorname = value;
            }
        }

        public string Nachname
        {
            get { return nachname; }
            set
            {
                if (value != nachname)
                    UpdateHistory("Nachname", nachname, value);

                SetModified();
                nachname = value;
            }
        }

        /// <summary>
        /// Bestimmt die von der Ausleihe betroffene Personalnummer.
        /// </summary>
        public string AusleiheNr
        {
            get
            {
                // Checks BenutzerNummer first, then PersNummer, LeiharbNummer, LieferantNummer and
                // KundenNummer, an order that differs from AktBesitzerTyp. Zero numbers and empty
                // strings count as unset, and with none set the result is an empty string.
                if (this.BenutzerNummer > 0)
                    return BenutzerNummer.ToString();
                else if (this.PersNummer > 0)
                    return PersNummer.ToString();
                else if (this.LeiharbNummer > 0)
                    return LeiharbNummer.ToString();
                else if (!string.IsNullOrEmpty(LieferantNummer))
                    return LieferantNummer;
                else if (!string.IsNullOrEmpty(KundenNummer))
                    return KundenNummer;
                else
                    return "";
            }
        }
        /// <summary>
        /// IDatensatz
        /// </summary>
        public bool Deleted
        {
            get { return deleted; }
        }
        /// <summary>
        /// IDatensatz
        /// </summary>
        public bool IsNew
        {
            get { return isnew; }
        }
        /// <summary>
        /// IDatensatz
        /// </summary>
        public bool Modified
        {
            get { return modified; }
        }

        public decimal Restmenge
        {
            get { return restmenge; }
            set
            {
                // The quantity setters mark the record modified but log no history.
                SetModified();
                restmenge = value;
            }
        }

        public decimal Verlust
        {
            get { return verlust; }
            set
            {
                SetModified();
                verlust = value;
            }
        }

        public decimal Defekt
        {
            get { return defekt; }
            set
            {
                SetModified();
                defekt = value;
            }
        }

        public decimal Rückgabe
        {
            get { return rückgabe; }
            set
            {
                SetModified();
                rückgabe = value;
            }
        }

        public decimal Ausgebucht
        {
            get { return ausgebucht; }
            set
            {
                SetModified();
                ausgebucht = value;
            }
        }

        /// <summary>
        /// Berechnet die für diese Ausleihe verfügbare Menge
        /// </summary>
        public decimal VerfügbareMenge
        {
            get
            {
                // Verlust and Defekt are not subtracted. Example: Gesamtmenge 10, Restmenge 3,
                // Rückgabe 2 and Ausgebucht 1 give 10 − 6 = 4.
                return this.Gesamtmenge - (this.Restmenge + Rückgabe + Ausgebucht);
            }
        }

        public bool Abgeschlossen
        {
            // True when nothing remains and Ausgebucht plus Rückgabe cover the whole Gesamtmenge,
            // for example 5 in total, 2 booked out, 3 returned and Restmenge 0. In that case Save
            // writes fpDefekt as 0.
            get { return Restmenge == 0 && Gesamtmenge - Ausgebucht - Rückgabe == 0; }
        }

        public DatabaseLibrary.ZephirDate DatumAusleihe
        {
            get { return dateAusleihe; }
            set
            {
                // The change test uses ZephirDate's != operator. Load assigns the date fields
                // directly, so it bypasses these setters.
                if (dateAusleihe != value)
                    UpdateHistory("Ausleihedatum", dateAusleihe, value);
                // The date setters mark Modified like the other setters.
                SetModified();
                dateAusleihe = value;
            }
        }
        public DatabaseLibrary.ZephirDate DatumRückgabe
        {
            get { return dateRueckgabe; }
            set
            {
                if (dateRueckgabe != value)
                    UpdateHistory("Rückgabedatum", dateRueckgabe, value);
                SetModified();
                dateRueckgabe = value;
            }
        }


        public DatabaseLibrary.ZephirDate DatumRückgabefrist
        {
            get { return dateRückgabefrist; }
            set
            {
                if (dateRückgabefrist != value)
                    UpdateHistory("Rückgabefrist", dateRückgabefrist, value);
                SetModified();
                dateRückgabefrist = value;
            }
        }

        public string Ausleihdatumstring
        {
            get
            {
                // Casting to object turns this into a reference null check that bypasses any ==
                // overload on ZephirDate.
                if ((object)dateAusleihe == null) return "";
                // A midnight time of day prints as 00:00:00, so a date without a time is shown
                // without hour and minute.
                if (dateAusleihe.Datum.TimeOfDay.ToString() != "00:00:00")
                    return dateAusleihe.Datum.ToString("dd.MM.yyyy HH:mm");
                else
                    return dateAusleihe.Datum.ToString("dd.MM.yyyy");
            }
        }

        public string Rückgabedatumstring
        {
            get
            {
                if ((object)dateRueckgabe == null) return "";
                // Unlike Ausleihdatumstring, this uses the current culture's default and short
                // date formats.
                if (dateRueckgabe.Datum.TimeOfDay.ToString() != "00:00:00")
                    return dateRueckgabe.Datum.ToString();
                else
                    return dateRueckgabe.Datum.ToShortDateString();
            }
        }

        public string AktBesitzerTyp
        {
            get
            {
                // The first positive ID decides. With none positive the type is an empty string,
                // which Besitzer maps to its fallback.
                if (PersID > 0) return "P";
                else if (LeiharbID > 0) return "FP";
                else if (LieferantID > 0) return "L";
                else if (KundenID > 0) return "K";
                else if (BenutzerID > 0) return "B";
                return "";
            }
        }

        public bool IsAnsprechpartner => AnspID > 0;

        /// <summary>
        /// IDatensatz
        /// </summary>
        public void Delete()
        {
            // Clears the flags first, then deletes the row, removes the record from the
            // Ausstattung's list and logs the deletion with AusleiheNr as label; ausstattung must
            // be set.
            modified = false;
            this.deleted = true;
            this.dbConn.nonquery("DELETE FROM ausleihe WHERE AusleiheID=" + this.ID.ToString());
            this.ausstattung.Ausleihen.Remove(this);
            this.History.LogDatensatzGelöscht(AusleiheNr);
        }
        /// <summary>
        /// Legt einen neuen Datensatz in der Datenbank an.
        /// </summary>
        public void InsertNew()
        {
            // Only the ID column is inserted, so every other column keeps its database default
            // until Save.
            dbConn.BeginTransaction_OBSOLETE();
            this.ausleiheID = dbConn.NextAvailableID("ausleihe", "AusleiheID");
            // The record is marked modified and new, so Discard would delete the row and Save
            // writes the remaining columns.
            this.modified = true;
            string sql = "INSERT INTO ausleihe(AusleiheID) VALUES(" + this.ID.ToString() + ")";
            this.dbConn.nonquery(sql);
            this.isnew = true;
            dbConn.Commit_OBSOLETE();
        }
        /// <summary>
        /// Lädt die Daten aus der Datenbank.
        /// </summary>
        public void Load()
        {
            // The constructors disable History as well; Load does it itself too and turns it back
            // on in finally, even when loading fails.
            this.History.Enabled = false;
            try
            {
                //Teil 1 : Lade den gesamten Datensatz der Ausleihe aus der Datenbank
                using (DatabaseLibrary.IDataReaderEx reader = this.dbConn.getResultReaderEx("SELECT * FROM ausleihe a WHERE a.AusleiheID=" + ID.ToString()))
                {
                    // A missing row is treated as an error; the catch below replaces it with the
                    // generic load error.
                    if (reader.Read() == false)
                        throw new System.ApplicationException("Keine Datensätze gefunden!\nBitte informieren Sie Ihren Systemadministrator.".Translate());

                    AusstattungsID = DatabaseLibrary.DbConnection.DBToInt(reader["AusstattungsID"]);
                    PersID = reader.GetNullsafeInt("PersID");
                    LeiharbID = reader.GetNullsafeInt("LeihArbID");
                    // Values go through the public setters, which call SetModified, so a direct
                    // Load call without Loading set marks the record modified.
                    Nachname = reader.GetString("aNachname");
                    Vorname = reader.GetString("aVorname");
                    Gesamtmenge = reader.GetDecimal("fpGesamtmenge");
                    Ausgebucht = reader.GetDecimal("fpAusgebucht");
                    Verlust = reader.GetDecimal("fpVerlust");
                    Defekt = reader.GetDecimal("fpDefekt");
                    Rückgabe = reader.GetDecimal("fpRueckgabe");
                    Restmenge = reader.GetDecimal("fpRestmenge");
                    Bemerkungen = reader.GetString("aBemerkungen");
                    // Dates are assigned to the fields directly, skipping the date setters and
                    // their history calls.
                    dateAusleihe = reader.GetZephirDate("dateAusleihe");
                    dateRueckgabe = reader.GetZephirDate("dateRueckgabe");
                    dateRückgabefrist = reader.GetZephirDate("dateRueckgabefrist");
                    Firmbez = reader.GetString("aFirm");
                    KundenID = reader.GetNullsafeInt("KundenID");
                    LieferantID = reader.GetNullsafeInt("LieferantenID");
                    BenutzerID = reader.GetNullsafeInt("BenutzerID");
                    AnspID = reader.GetNullsafeInt("AnspID");
                }

                // Only null on the User constructor path, where the Ausstattung is then built from
                // the loaded AusstattungsID.
                if (ausstattung == null)
                    ausstattung = new Ausstattung(user, AusstattungsID, false, false);

                //Suche nach der Personalnummer die zu Grunde liegt wenn Besitzer Personal ist
                if (PersID != 0)
                    PersNummer = int.Parse(this.dbConn.gettext("SELECT Nummer FROM personal WHERE PersID=" + PersID.ToString()));
                //Suche nach der Personalnummer die zu Grunde liegt wenn Besitzer Fremdarbeiter
                else if (LeiharbID != 0)
                    LeiharbNummer = int.Parse(this.dbConn.gettext("SELECT Nummer FROM leiharbeiter WHERE LeihArbID=" + LeiharbID.ToString()));
                //Suche ob Besitzer ein Lieferant ist und bestimmen entsprechender Nummer falls ja
                else if (LieferantID != 0)
                    LieferantNummer = this.dbConn.gettext($"SELECT Nummer FROM kunden WHERE KundenID={LieferantID}");
                //Suche ob Besitzer ein Kunde ist und bestimmen entsprechender Nummer falls ja
                else if (KundenID != 0)
                    KundenNummer = this.dbConn.gettext($"SELECT Nummer FROM kunden WHERE KundenID={KundenID}");
                //Suche ob Besitzer ein Benutzer ist und bestimmen der entsprechenden Nummer falls ja
                else if (BenutzerID != 0)
                    BenutzerNummer = int.Parse(this.dbConn.gettext($"SELECT aUsernummer FROM user WHERE UserID={BenutzerID}"));
            }
            catch (System.Exception)
            {
                // Every failure, whether a missing row or an int.Parse on a non-numeric number,
                // ends up as this ApplicationException carrying the ID, and the original exception
                // is not attached as an inner exception.
                throw new System.ApplicationException("Fehler beim Laden der Ausleihe #{0} aufgetreten.".Translate(ausleiheID));
            }
            finally
            {
                this.History.Enabled = true;
            }
        }
        /// <summary>
        /// IDatensatz
        /// </summary>
        public void Discard()
        {
            // Clears the flag first. A record still marked new is then removed from the database
            // and from its Ausstattung's list through Delete.
            this.modified = false;
            if (this.isnew)
                this.Delete();
        }
        /// <summary>
        /// IDatensatz
        /// </summary>
        public void Save()
        {
            try
            {
                // All columns are written by a single UpdateValues call inside this transaction.
                this.dbConn.BeginTransaction_OBSOLETE();

                // Names, remarks and firm are written as empty strings when null. fpDefekt is
                // written as 0 once Abgeschlossen is true, whatever Defekt holds.
                var Attribute = new List<DatabaseLibrary.Parameter>
                {
                    new DatabaseLibrary.Parameter("aNachname", Nachname ?? ""),
                    new DatabaseLibrary.Parameter("aVorname", Vorname ?? ""),
                    new DatabaseLibrary.Parameter("fpGesamtmenge", Gesamtmenge),
                    new DatabaseLibrary.Parameter("fpAusgebucht", Ausgebucht),
                    new DatabaseLibrary.Parameter("fpVerlust", Verlust),
                    new DatabaseLibrary.Parameter("fpDefekt", Abgeschlossen ? 0 : Defekt),
                    new DatabaseLibrary.Parameter("fpRestmenge", Restmenge),
                    new DatabaseLibrary.Parameter("dateAusleihe", dateAusleihe),
                    new DatabaseLibrary.Parameter("dateRueckgabe", dateRueckgabe),
                    new DatabaseLibrary.Parameter("dateRueckgabefrist", dateRückgabefrist),
                    new DatabaseLibrary.Parameter("aBemerkungen", Bemerkungen ?? ""),
                    new DatabaseLibrary.Parameter("aFirm", Firmbez ?? ""),
                    new DatabaseLibrary.Parameter("fpRueckgabe", Rückgabe)
                };

                // Only the first nonzero ID, checked in the order LeiharbID, PersID, LieferantID,
                // KundenID, BenutzerID, is written, and every other owner column is set to null.
                // If every ID is 0, no owner column is written and the stored values stay as they
                // are.
                if (LeiharbID != 0)
                {
                    Attribute.AddRange(new DatabaseLibrary.Parameter[]{
                        new DatabaseLibrary.Parameter("PersID", null),
                        new DatabaseLibrary.Parameter("LeihArbID", LeiharbID),
                        new DatabaseLibrary.Parameter("LieferantenID", null),
                        new DatabaseLibrary.Parameter("KundenID", null),
                        new DatabaseLibrary.Parameter("BenutzerID", null),
                        new DatabaseLibrary.Parameter("AnspID", null) });
                }
                else if (PersID != 0)
                {
                    Attribute.AddRange(new DatabaseLibrary.Parameter[]{
                        new DatabaseLibrary.Parameter("PersID", PersID),
                        new DatabaseLibrary.Parameter("LeihArbID", null),
                        new DatabaseLibrary.Parameter("LieferantenID", null),
                        new DatabaseLibrary.Parameter("KundenID", null),
                        new DatabaseLibrary.Parameter("BenutzerID", null),
                        new DatabaseLibrary.Parameter("AnspID", null) });
                }
                else if (LieferantID != 0)
                {
                    Attribute.AddRange(new DatabaseLibrary.Parameter[]{
                        new DatabaseLibrary.Parameter("PersID", null),
                        new DatabaseLibrary.Parameter("LeihArbID", null),
                        new DatabaseLibrary.Parameter("LieferantenID", LieferantID),
                        new DatabaseLibrary.Parameter("KundenID", null),
                        new DatabaseLibrary.Parameter("BenutzerID", null),
                        new DatabaseLibrary.Parameter("AnspID", AnspID > 0 ? AnspID : null) });
                }
                else if (KundenID != 0)
                {
                    Attribute.AddRange(new DatabaseLibrary.Parameter[]{
                        new DatabaseLibrary.Parameter("PersID", null),
                        new DatabaseLibrary.Parameter("LeihArbID", null),
                        new DatabaseLibrary.Parameter("LieferantenID", null),
                        new DatabaseLibrary.Parameter("KundenID", KundenID),
                        new DatabaseLibrary.Parameter("BenutzerID", null),
                        new DatabaseLibrary.Parameter("AnspID", AnspID > 0 ? AnspID : null) });
                }
                else if (BenutzerID != 0)
                {
                    Attribute.AddRange(new DatabaseLibrary.Parameter[]{
                        new DatabaseLibrary.Parameter("PersID", null),
                        new DatabaseLibrary.Parameter("LeihArbID", null),
                        new DatabaseLibrary.Parameter("LieferantenID", null),
                        new DatabaseLibrary.Parameter("KundenID", null),
                        new DatabaseLibrary.Parameter("BenutzerID", BenutzerID),
                        new DatabaseLibrary.Parameter("AnspID", null) });
                }

                // The WHERE clause is built from ID, so an invalid ID targets AusleiheID=0.
                this.dbConn.UpdateValues("ausleihe", "AusleiheID=" + this.ID.ToString(), Attribute.ToArray());

                dbConn.Commit_OBSOLETE();


                // The flags are reset only after the commit. History.Save then stores the
                // collected changes, and the reference is dropped so the next access starts a new
                // DatensatzHistory.
                this.isnew = false;
                this.modified = false;
                this.History.Save();
                this.history = null;
            }
            catch (System.Exception sx)
            {
                // Any failure rolls the transaction back before the exception is thrown again.
                dbConn.Rollback_OBSOLETE();
                throw sx;
            }
        }

        /// <summary>
        /// IDatensatz
        /// </summary>
        public void SetModified()
        {
            // While a loading constructor runs, the flag is left untouched.
            if (this.Loading)
                return;
            this.modified = true;
        }
       
        private void UpdateHistory(string Feld, object OldValue, object NewValue)
        {
            // Every tracked setter passes field name, old value and new value through here to
            // History.OnUpdateValue, which creates the history on first use.
            History.OnUpdateValue(Feld, OldValue, NewValue);
        }

        /// <summary>
        /// Überschreibe Standardfunktion um friendly Namen anzuzeigen
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string when no owner number is set.
            return this.AusleiheNr;
        }

        /// <summary>
        /// Vergleicht alle Felder miteinander.
        /// </summary>
        /// <param name="Ausleihe"></param>
        /// <returns></returns>
        public bool CompareAusleihe(Ausleihe Ausleihe)
        {
            // Compares the loan's content only: ID, owner IDs, AnspID and the Ausstattung are not
            // compared, and the dates use ZephirDate's == operator.
            return persNummer == Ausleihe.persNummer &&
                leiharbNummer == Ausleihe.leiharbNummer &&
                lieferantNummer == Ausleihe.lieferantNummer &&
                kundenNummer == Ausleihe.kundenNummer &&
                benutzerNummer == Ausleihe.benutzerNummer &&
                firmbez == Ausleihe.firmbez &&
                bemerkungen == Ausleihe.bemerkungen &&
                nachname == Ausleihe.nachname &&
                vorname == Ausleihe.vorname &&
                dateAusleihe == Ausleihe.dateAusleihe &&
                dateRückgabefrist == Ausleihe.dateRückgabefrist &&
                dateRueckgabe == Ausleihe.dateRueckgabe &&
                gesamtmenge == Ausleihe.gesamtmenge &&
                restmenge == Ausleihe.restmenge &&
                verlust == Ausleihe.verlust &&
                defekt == Ausleihe.defekt &&
                rückgabe == Ausleihe.rückgabe &&
                ausgebucht == Ausleihe.ausgebucht;
        }
    }
}
