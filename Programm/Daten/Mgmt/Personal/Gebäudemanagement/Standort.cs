/*
 * Persists lock permissions (Schließberechtigung) and sites (Standort) as rows in the tables
 * schliessberechtigungen and standorte through the shared DbConnection.Current. Each object's life
 * runs the same way: a constructor allocates an ID and inserts a nearly blank row, then setters
 * change fields in memory, and Save writes them back with an UPDATE. Discard removes the row again
 * while the object is still new. A Standort owns one permission row that points back at it through
 * AnlagenID and AnlagenTyp. It creates that row in its constructor, saves it after its own row,
 * and deletes it together with itself.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WindowsControlLibrary.Globalization;

namespace Daten.Mgmt.Personal.Gebäudemanagement
{
    /// <summary>
    /// A permission is tied to exactly one lockable object (site, building, area, room or door),
    /// identified by the pair SchließanlagenTyp plus SchließanlagenID; text fields live in memory
    /// until Save.
    /// </summary>
    public class Schließberechtigung : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Resolved on every access, so each database call uses whatever connection is current at
        /// that moment.
        /// </summary>
        protected DbConnection dbConn
        {
            get { return DbConnection.Current; }
        }

        int berechtigungsID;
        int schließanlagenID;
        int gruppenID;
        SchließanlagenTyp schließanlagenTyp;
        string bezeichnung;
        string kennzeichen;

        /// <summary>
        /// dirty is set by SetModified and cleared by Save, Discard and Delete; isNew stays true
        /// until the first successful Save, and Discard uses it to decide whether the row must be
        /// removed.
        /// </summary>
        bool dirty;
        bool deleted;
        bool isNew;

        /// <summary>
        /// Inserts a row immediately, so a database row exists before any text is set; the row's
        /// type is chosen from the runtime type of the argument, and an argument of none of the
        /// five types leaves the type at its default and the AnlagenID at 0.
        /// </summary>
        public Schließberechtigung(object schließanlage)
        {
            SetModified();
            isNew = true;

            if (schließanlage is Standort)
            {
                schließanlagenTyp = SchließanlagenTyp.Standort;
                schließanlagenID = (schließanlage as Standort).ID;
            }
            else if (schließanlage is Gebäude)
            {
                schließanlagenTyp = SchließanlagenTyp.Gebäude;
                schließanlagenID = (schließanlage as Gebäude).ID;
            }
            else if (schließanlage is Gebäudebereich)
            {
                schließanlagenTyp = SchließanlagenTyp.Gebäudebereich;
                schließanlagenID = (schließanlage as Gebäudebereich).ID;
            }
            else if (schließanlage is Raum)
            {
                schließanlagenTyp = SchließanlagenTyp.Raum;
                schließanlagenID = (schließanlage as Raum).ID;
            }
            else if (schließanlage is Tür)
            {
                schließanlagenTyp = SchließanlagenTyp.Tür;
                schließanlagenID = (schließanlage as Tür).ID;
            }

            // The ID is reserved before the insert because the insert must carry it and the ID
            // getter depends on it.
            berechtigungsID = dbConn.NextAvailableID("schliessberechtigungen", "BerechtigungsID");

            // bLeer is written as IsEmpty, which is always true here because kennzeichen and
            // bezeichnung are still null.
            dbConn.InsertValues("schliessberechtigungen",
                new Parameter("BerechtigungsID", berechtigungsID),
                new Parameter("aKennzeichen", ""),
                new Parameter("AnlagenID", schließanlagenID),
                new Parameter("AnlagenTyp", schließanlagenTyp),
                new Parameter("bLeer", IsEmpty));
        }        

        /// <summary>
        /// Unlike the one-argument constructor, this one does not mark the object modified; with
        /// isEmpty false nothing is set and no row is inserted, leaving ID 0.
        /// </summary>
        public Schließberechtigung(object schließanlage, bool isEmpty)
        {
            if (isEmpty)
            {
                isNew = true;

                if (schließanlage is Standort)
                {
                    schließanlagenTyp = SchließanlagenTyp.Standort;
                    schließanlagenID = (schließanlage as Standort).ID;
                }
                else if (schließanlage is Gebäude)
                {
                    schließanlagenTyp = SchließanlagenTyp.Gebäude;
                    schließanlagenID = (schließanlage as Gebäude).ID;
                }
                else if (schließanlage is Gebäudebereich)
                {
                    schließanlagenTyp = SchließanlagenTyp.Gebäudebereich;
                    schließanlagenID = (schließanlage as Gebäudebereich).ID;
                }
                else if (schließanlage is Raum)
                {
                    schließanlagenTyp = SchließanlagenTyp.Raum;
                    schließanlagenID = (schließanlage as Raum).ID;
                }
                else if (schließanlage is Tür)
                {
                    schließanlagenTyp = SchließanlagenTyp.Tür;
                    schließanlagenID = (schließanlage as Tür).ID;
                }

                berechtigungsID = dbConn.NextAvailableID("schliessberechtigungen", "BerechtigungsID");

                dbConn.InsertValues("schliessberechtigungen",
                    new Parameter("BerechtigungsID", berechtigungsID),
                    new Parameter("aKennzeichen", ""),
                    new Parameter("AnlagenID", schließanlagenID),
                    new Parameter("AnlagenTyp", schließanlagenTyp),
                    new Parameter("bLeer", isEmpty));
            }
        }

        /// <summary>
        /// Sets the ID before Load because Load's query filters on ID.
        /// </summary>
        public Schließberechtigung(int ID)
        {
            this.berechtigungsID = ID;
            Load();
        }

        /// <summary>
        /// Builds a shell that holds only the ID and reads nothing from the database, so text, type
        /// and AnlagenID keep their defaults.
        /// </summary>
        public Schließberechtigung(int ID, bool isEmpty)
        {
            if (isEmpty)
                this.berechtigungsID = ID;
        }
        
        /// <summary>
        /// Yields 0 whenever DatensatzToolkit.IsValidID rejects the stored value, and every query
        /// in this class is built from this getter.
        /// </summary>
        public int ID
        {
            get
            {
                if (DatensatzToolkit.IsValidID(this.berechtigungsID)) { return this.berechtigungsID; }
                return 0;
            }
        }

        public int SchließanlagenID
        {
            get { return schließanlagenID; }
            set { schließanlagenID = value; }
        }

        public int GruppenID
        {
            get { return gruppenID; }
            set { gruppenID = value; }
        }

        public SchließanlagenTyp SchließanlagenTyp
        {
            get { return schließanlagenTyp; }
            private set { schließanlagenTyp = value; }
        }

        /// <summary>
        /// The setter only clears; assigning false changes nothing.
        /// </summary>
        public bool IsEmpty
        {
            // A single space counts as no Kennzeichen, matching the " " that Save writes for a
            // null Kennzeichen. For example, Kennzeichen " " with Bezeichnung null is empty, but
            // Kennzeichen " " with Bezeichnung "Tor" is not.
            get { return (string.IsNullOrEmpty(kennzeichen) | kennzeichen == " ") & string.IsNullOrEmpty(bezeichnung); }
            set
            {
                if (value)
                {
                    this.bezeichnung = String.Empty;
                    this.kennzeichen = String.Empty;
                }
            }
        }

        /// <summary>
        /// Constructs a new object, and so reads it again, on every access; when the ID is 0 or the
        /// type is unknown it returns an empty string instead, so callers must check the returned
        /// type.
        /// </summary>
        public object Schließanlage
        {
            get
            {
                if (berechtigungsID > 0)
                {
                    switch (this.schließanlagenTyp)
                    {
                        case SchließanlagenTyp.Standort:
                            return new Standort(schließanlagenID);
                        case SchließanlagenTyp.Gebäude:
                            return new Gebäude(schließanlagenID, false);
                        case SchließanlagenTyp.Gebäudebereich:
                            return new Gebäudebereich(schließanlagenID, false);
                        case SchließanlagenTyp.Raum:
                            return new Raum(schließanlagenID, false);
                        case SchließanlagenTyp.Tür:
                            return new Tür(schließanlagenID, false);
                        default:
                            return "";
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Each case reads Schließanlage, which builds a fresh object, so every call costs one
        /// construction of the target object.
        /// </summary>
        public string SchlienßanlageKennzeichen
        {
            get
            {
                if (berechtigungsID > 0)
                {
                    switch (this.schließanlagenTyp)
                    {
                        case SchließanlagenTyp.Standort:
                            return (Schließanlage as Standort).Kennzeichen;
                        case SchließanlagenTyp.Gebäude:
                            return (Schließanlage as Gebäude).Kennzeichen;
                        case SchließanlagenTyp.Gebäudebereich:
                            return (Schließanlage as Gebäudebereich).Kennzeichen;
                        case SchließanlagenTyp.Raum:
                            return (Schließanlage as Raum).Kennzeichen;
                        case SchließanlagenTyp.Tür:
                            return (Schließanlage as Tür).Kennzeichen;
                        default:
                            return "";
                    }
                }
                return "";
            }
        }

        public string Kennzeichen
        {
            get { return kennzeichen; }
            set { kennzeichen = value; }
        }
        
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }
        
        public string DataString
        {
            get
            {
                // For example, ID 5, Kennzeichen "K1" and Bezeichnung "Haupttür" give "5 - K1 -
                // Haupttür".
                return string.Format("{0} - {1} - {2}", this.ID,this.kennzeichen, this.bezeichnung);
            }
        }

        /// <summary>
        /// Gives "K1 • Haupttür", or just "K1" when there is no Bezeichnung.
        /// </summary>
        public string BerechtigungsString
        {
            get
            {
                var str = kennzeichen;
                if (!String.IsNullOrEmpty(bezeichnung))
                    str += " • " + bezeichnung;
                return str;
            }
        }

        public bool Modified
        {
            get { return this.dirty; }
        }

        public bool IsNew
        {
            get { return isNew; }
        }

        public bool Deleted
        {
            get { return deleted; }
        }

        /// <summary>
        /// When no row matches, Read returns false and all fields keep their current values,
        /// without an exception.
        /// </summary>
        public void Load()
        {
            try
            {
                using (IDataReaderEx r = dbConn.getResultReaderEx(string.Format("SELECT * FROM schliessberechtigungen WHERE BerechtigungsID={0}", this.ID)))
                {
                    if (r.Read())
                    {
                        kennzeichen = r.GetString("aKennzeichen");
                        bezeichnung = r.GetString("aBezeichnung");
                        schließanlagenID = r.GetNullsafeInt("AnlagenID");
                        schließanlagenTyp = (SchließanlagenTyp)r.GetNullsafeInt("AnlagenTyp");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while reading, including a bad AnlagenTyp value, reaches the caller
                // as this translated message only.
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden der Schließberechtigung aufgetreten"));
            }
        }

        /// <summary>
        /// Empty permissions are never updated, so their row keeps the blank values from the
        /// constructor's insert.
        /// </summary>
        public void Save()
        {
            if (this.IsEmpty)
                return;

            try
            {
                // A null Kennzeichen is stored as a single space. Because empty objects returned
                // above, the bLeer written below is always false.
                dbConn.UpdateValues("schliessberechtigungen", string.Format("BerechtigungsID={0}", this.ID),
                    new Parameter("aKennzeichen", kennzeichen ?? " "),
                    new Parameter("aBezeichnung", bezeichnung),
                    new Parameter("AnlagenID",  schließanlagenID),
                    new Parameter("AnlagenTyp", schließanlagenTyp),
                    new Parameter("bLeer", IsEmpty)
                    );

                isNew = false;
                dirty = false;
            }
            catch (Exception e)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Schließberechtigung aufgetreten"));
            }
        }

        /// <summary>
        /// A permission that was never saved has its row deleted, so creating one and discarding it
        /// leaves nothing behind.
        /// </summary>
        public void Discard()
        {
            dirty = false;
            if (isNew)
                Delete();
        }

        /// <summary>
        /// The flags are set before the query runs, so Deleted is already true even if the DELETE
        /// then fails.
        /// </summary>
        public void Delete()
        {
            try
            {
                dirty = false;
                deleted = true;
                dbConn.nonquery(string.Format("DELETE FROM schliessberechtigungen WHERE BerechtigungsID={0}", this.ID));
            }
            catch (Exception e)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen der Schließberechtigung aufgetreten"));
            }
        }

        /// <summary>
        /// Takes the other permission's text but not its target object or ID, so the copy still
        /// belongs to this permission's own lockable object.
        /// </summary>
        public void Copy(Schließberechtigung kopie)
        {
            bezeichnung = kopie.bezeichnung;
            kennzeichen = kopie.kennzeichen;

            // A Kennzeichen of 90 characters or more, or a null one, is cleared instead of being
            // suffixed.
            if (kennzeichen != null && kennzeichen.Length < 90)
            {
                // The translated suffix is added only when no row already has the resulting
                // Kennzeichen. For example, "K1" becomes "K1 - Kopie" if that value is free, and
                // "" otherwise. Single quotes are doubled to keep the SQL literal intact.
                if (dbConn.getScalar("SELECT aKennzeichen FROM schliessberechtigungen WHERE aKennzeichen='" + (kennzeichen + Sprachtools.Translate(" - Kopie")).Replace("'", "''") + "'") == null)
                    kennzeichen += Sprachtools.Translate(" - Kopie");
                else kennzeichen = "";
            }
            else kennzeichen = "";
        }

        public void SetModified()
        {
            this.dirty = true;
        }

        /// <summary>
        /// A plain cast with no range check; out-of-range numbers fall through to the default
        /// branch of GetAnlagenstring.
        /// </summary>
        public static SchließanlagenTyp GetStatusByID(int ID)
        {
            return (SchließanlagenTyp)ID;
        }

        public static string GetAnlagenstring(SchließanlagenTyp typ)
        {
            switch (typ)
            {
                case SchließanlagenTyp.Standort:
                    return Sprachtools.Translate("Standort");
                case SchließanlagenTyp.Gebäude:
                    return Sprachtools.Translate("Gebäude");
                case SchließanlagenTyp.Gebäudebereich:
                    return Sprachtools.Translate("Gebäudebereich");
                case SchließanlagenTyp.Raum:
                    return Sprachtools.Translate("Raum");
                case SchließanlagenTyp.Tür:
                    return Sprachtools.Translate("Tür");
                default:
                    return Sprachtools.Translate("Unbekannter Schließanlagentyp");
            }
        }

        /// <summary>
        /// Reads the assignment table schliessungen_zuo and builds one Schließung for each row,
        /// using the first column cast to int.
        /// </summary>
        public List<Schließung> GetZugeordneteGruppen()
        {
            List<Schließung> gruppen = new List<Schließung>();
            foreach (System.Collections.IList gruppe in dbConn.getmore(
                String.Format("SELECT GruppenID FROM schliessungen_zuo WHERE BerechtigungsID={0}", ID)))
            {
                gruppen.Add(new Schließung((int)gruppe[0]));
            }
            return gruppen;
        }
        
        /// <summary>
        /// A non-blank Kennzeichen makes the Kennzeichen the lookup key and ignores ID; a null,
        /// empty or single-space Kennzeichen checks by ID.
        /// </summary>
        public static bool BerechitungExistiert(int ID, string kennzeichen = null)
        {
            if (string.IsNullOrEmpty(kennzeichen) || kennzeichen == " ")
                return DbConnection.Current.getScalar(
                    string.Format("SELECT BerechtigungsID FROM schliessberechtigungen WHERE BerechtigungsID={0}", ID)) != null;
            else return DbConnection.Current.getScalar("SELECT BerechtigungsID FROM schliessberechtigungen WHERE aKennzeichen='" + kennzeichen.Replace("'", "''") + "'") != null;
        }
    }

    /// <summary>
    /// A site row that also owns the permission row describing access to the site itself.
    /// </summary>
    public class Standort : IDatensatz, IDatabaseRow
    {
        protected DbConnection dbConn
        {
            get { return DbConnection.Current; }
        }

        int standortID;
        /// <summary>
        /// Nullable, because Save writes null to the database in place of 0.
        /// </summary>
        int? berechtigungsID;
        Schließberechtigung schließberechtigung;
        Stammdaten.Orte.Ort ort;
        string bezeichnung;
        string kennzeichen;

        bool dirty;
        bool deleted;
        bool isNew;

        /// <summary>
        /// Delete refuses to run while this list is not empty.
        /// </summary>
        List<Gebäude> gebäude = new List<Gebäude>();

        /// <summary>
        /// Calling with zero arguments or one bool argument binds here, because C# prefers the
        /// overload that needs no defaulted parameter.
        /// </summary>
        public Standort(bool CreateWithoutRights = false)
        {
            SetModified();
            isNew = true;

            // The site ID must exist before the permission is created, because
            // Schließberechtigung(this) reads this.ID as its AnlagenID.
            standortID = dbConn.NextAvailableID("standorte", "StandortID");
            // Goes through the property setter. At this point isEmpty is true, since no text or
            // Ort has been set, so the setter keeps only an ID shell of the new permission.
            BerechtigungsID = new Schließberechtigung(this).ID;

            dbConn.InsertValues("standorte",
                new Parameter("StandortID", standortID),
                new Parameter("aKennzeichen", ""),
                new Parameter("BerechtigungsID", BerechtigungsID));
        }

        /// <summary>
        /// With isEmpty true, both rows are inserted flagged as blank and the object is not marked
        /// modified. Otherwise CreateWithoutRights decides whether a permission row is created at
        /// all.
        /// </summary>
        public Standort(bool isEmpty, bool CreateWithoutRights = false)
        {
            if (isEmpty)
            {
                isNew = true;

                standortID = dbConn.NextAvailableID("standorte", "StandortID");
                BerechtigungsID = new Schließberechtigung(this, true).ID;

                dbConn.InsertValues("standorte",
                    new Parameter("StandortID", standortID),
                    new Parameter("aKennzeichen", ""),
                    new Parameter("bLeer", isEmpty),
                    new Parameter("BerechtigungsID", BerechtigungsID));
            }
            else
            {
                SetModified();
                isNew = true;

                standortID = dbConn.NextAvailableID("standorte", "StandortID");
                // Assigning 0 stores 0 and skips building a permission object, so
                // Schließberechtigung stays null.
                BerechtigungsID = CreateWithoutRights ? 0 : new Schließberechtigung(this).ID;

                dbConn.InsertValues("standorte",
                    new Parameter("StandortID", standortID),
                    new Parameter("aKennzeichen", ""),
                    new Parameter("BerechtigungsID", BerechtigungsID));
            }            
        }

        /// <summary>
        /// A missing row is not an error here: fields stay null and no permission is attached.
        /// </summary>
        public Standort(int standortID)
        {
            this.standortID = standortID;

            if (StandortExistiert(standortID))
                Load();
        }

        /// <summary>
        /// Builds an unloaded shell that holds only the ID, and only when isEmpty is true.
        /// </summary>
        public Standort(int standortID, bool isEmpty)
        {
            if (isEmpty)
                this.standortID = standortID;
        }
        
        public int ID
        {
            get
            {
                if (DatensatzToolkit.IsValidID(this.standortID)) { return this.standortID; }
                return 0;
            }
        }

        /// <summary>
        /// The getter turns any ID rejected by DatensatzToolkit.IsValidID, including null, into 0.
        /// </summary>
        public int? BerechtigungsID
        {
            get
            {
                if (DatensatzToolkit.IsValidID(this.berechtigungsID)) { return this.berechtigungsID; }
                return 0;
            }
            set
            {
                berechtigungsID = value;

                // Null and values of 0 or less compare false, so they leave any previously
                // attached permission object in place.
                if (berechtigungsID > 0)
                {
                    // A site with text or an Ort loads the full permission from the database; a
                    // blank site gets only an ID shell, with no query.
                    if (!isEmpty)
                        schließberechtigung = new Schließberechtigung(berechtigungsID.Value);
                    else schließberechtigung = new Schließberechtigung(berechtigungsID.Value, true);
                }
            }
        }

        public Stammdaten.Orte.Ort Ort
        {
            get { return ort; }
            set { ort = value; }
        }

        public string Kennzeichen
        {
            get { return kennzeichen; }
            set { kennzeichen = value; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        /// <summary>
        /// The setter keeps berechtigungsID in step with the assigned object's ID.
        /// </summary>
        public Schließberechtigung Schließberechtigung
        {
            get { return schließberechtigung; }
            set
            {
                schließberechtigung = value;
                berechtigungsID = value.ID;
            }
        }

        /// <summary>
        /// Unlike a permission, a site also needs no Ort to count as empty.
        /// </summary>
        public bool isEmpty
        {
            get { return (string.IsNullOrEmpty(kennzeichen) | kennzeichen == " ") & string.IsNullOrEmpty(bezeichnung) & ort == null; }
        }
        
        public string DataString
        {
            get
            {
                // The leading "1 - " is a fixed literal. For example, ID 7, Kennzeichen "S1" and
                // Bezeichnung "Nord" give "1 - 7 - S1 - Nord".
                return string.Format("1 - {0} - {1} - {2}", this.ID,this.kennzeichen, this.bezeichnung);
            }
        }
        
        /// <summary>
        /// Gives "S1 • Nord", or just "S1" when there is no Bezeichnung.
        /// </summary>
        public string StandortString
        {
            get
            {
                var str = kennzeichen;
                if (!String.IsNullOrEmpty(bezeichnung))
                    str += " • " + bezeichnung;
                return str;
            }
        }

        public string Anlagentyp
        {
            get { return Sprachtools.Translate("Standort"); }
        }

        public bool Modified
        {
            get { return this.dirty; }
        }

        public bool IsNew
        {
            get { return isNew; }
        }

        public bool Deleted
        {
            get { return deleted; }
        }

        public List<Gebäude> Gebäude
        {
            get { return gebäude; }
        }

        public int Gebäudeanzahl
        {
            get { return gebäude.Count; }
        }

        public void Load()
        {
            try
            {
                using (IDataReaderEx r = dbConn.getResultReaderEx(string.Format("SELECT * FROM standorte WHERE StandortID={0}", this.ID)))
                {
                    if (r.Read())
                    {
                        try
                        {
                            // A null OrtID makes .Value throw, and the catch below then leaves ort
                            // null; a failing Ort constructor ends the same way.
                            if (r.GetNullableInt("OrtID").Value > 0)
                                ort = new Stammdaten.Orte.Ort(r.GetNullableInt("OrtID").Value);
                        }
                        catch
                        {
                            ort = null;
                        }
                        kennzeichen = r.GetString("aKennzeichen");
                        bezeichnung = r.GetString("aBezeichnung");
                        // Assigned last, after the text and Ort are loaded, so the setter's
                        // isEmpty check sees the loaded values when it decides between a full load
                        // and a shell.
                        BerechtigungsID = r.GetNullableInt("BerechtigungsID") ?? 0;
                    }
                }
            }
            catch (Exception e)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden des Standortes aufgetreten"));
            }
        }

        /// <summary>
        /// Unlike the permission's Save, this runs even for an empty site and records that state in
        /// bLeer. A missing Ort is written as 0 and a BerechtigungsID of 0 as null.
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.UpdateValues("standorte", string.Format("StandortID={0}", this.ID),
                    new Parameter("aKennzeichen", kennzeichen ?? " "),
                    new Parameter("aBezeichnung", bezeichnung),
                    new Parameter("OrtID", ort == null ? 0 : ort.ID),
                    new Parameter("bLeer", isEmpty),
                    new Parameter("BerechtigungsID", berechtigungsID == 0 ? null : berechtigungsID)
                    );

                // The site row is written first. The permission's own Save then skips it when its
                // text is empty.
                if (schließberechtigung != null && schließberechtigung.ID > 0)
                    Schließberechtigung.Save();

                isNew = false;
                dirty = false;
            }
            catch (Exception e)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Standortes aufgetreten"), e);
            }
        }

        /// <summary>
        /// For a new site, Delete already deletes the permission, which makes Deleted true, so the
        /// second step only runs for sites that were saved before.
        /// </summary>
        public void Discard()
        {
            dirty = false;
            if (isNew)
                Delete();

            if (Schließberechtigung != null && !Schließberechtigung.Deleted)
                Schließberechtigung.Discard();
        }

        /// <summary>
        /// The building check throws inside the try, so callers receive the general deletion
        /// message from the catch rather than the building message.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (Gebäudeanzahl != 0)
                    throw new ApplicationException(Sprachtools.Translate("Standort kann nicht gelöscht werden, da noch Gebäude vorhaden sind!"));
                
                dirty = false;
                deleted = true;

                dbConn.nonquery(string.Format("DELETE FROM standorte WHERE StandortID={0}", this.ID));

                // Without a live permission object, the fallback removes rows whose AnlagenID is
                // this site's ID and whose AnlagenTyp is 0.
                if (Schließberechtigung != null && !Schließberechtigung.Deleted)                
                    Schließberechtigung.Delete();
                else dbConn.nonquery(string.Format("DELETE FROM schliessberechtigungen WHERE AnlagenID={0} AND AnlagenTyp=0", this.ID));
            }
            catch (Exception e)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des Standortes aufgetreten"));
            }
        }

        /// <summary>
        /// Copies the site's text and Ort, applying the same " - Kopie" rule, the 90-character
        /// limit and the uniqueness check as the permission's Copy.
        /// </summary>
        public void Copy(Standort kopie)
        {
            kennzeichen = kopie.kennzeichen;
            bezeichnung = kopie.bezeichnung;

            if (kennzeichen != null && kennzeichen.Length < 90)
            {
                if (dbConn.getScalar("SELECT aKennzeichen FROM standorte WHERE aKennzeichen='" + (kennzeichen + Sprachtools.Translate(" - Kopie")).Replace("'", "''") + "'") == null)
                    kennzeichen += Sprachtools.Translate(" - Kopie");
                else kennzeichen = "";
            }
            else kennzeichen = "";

            // Copies the reference, so both sites share one Ort object.
            ort = kopie.ort;

            // The permission text is copied only when both sites have a permission object;
            // otherwise this site's permission stays unchanged.
            if (kopie.Schließberechtigung != null && Schließberechtigung != null)
                Schließberechtigung.Copy(kopie.Schließberechtigung);
        }

        public void SetModified()
        {
            this.dirty = true;
        }

        /// <summary>
        /// When a usable Kennzeichen is given, it replaces ID as the lookup key; null, empty or a
        /// single space fall back to the ID.
        /// </summary>
        public static bool StandortExistiert(int ID, string kennzeichen = null)
        {
            if (string.IsNullOrEmpty(kennzeichen) || kennzeichen == " ")
                return DbConnection.Current.getScalar(
                    string.Format("SELECT StandortID FROM standorte WHERE StandortID={0}", ID)) != null;
            else return DbConnection.Current.getScalar("SELECT StandortID FROM standorte WHERE aKennzeichen='" + kennzeichen.Replace("'", "''") + "'") != null;
        }
    }
}
