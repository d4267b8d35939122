/*
 * Represents one area of a building as a row of the gebaeudebereiche table, with an optional
 * parent area, an attached Schließberechtigung and an in-memory list of rooms. The constructors
 * that create an area insert a placeholder row at once and add the object to its building's
 * Gebäudebereiche list, while the descriptive fields reach the table only through Save. The
 * loading constructors read a row by ID through Load or LoadLightly. Discard removes a row that
 * was inserted but never saved, and Delete removes the row, its Schließberechtigung, the building
 * when it is left empty and then the sub-areas stored under it.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;

#endregion

namespace Daten.Mgmt.Personal.Gebäudemanagement
{
    public class Gebäudebereich : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Only holds rooms added by callers; neither Load nor LoadLightly fills it, so Raumanzahl
        /// and the Delete guard see just these entries.
        /// </summary>
        private readonly List<Raum> räume = new List<Raum>();
        private Schließberechtigung schließberechtigung;
        /// <summary>
        /// Raw permission ID as stored; the BerechtigungsID getter maps an invalid value to 0 and
        /// Save writes 0 as NULL.
        /// </summary>
        private int? berechtigungsID;
        private string bereichTyp;
        private string bezeichnung;
        private bool deleted;
        private bool dirty;
        private int gebäudebereichID;
        /// <summary>
        /// The parent is kept twice, as an ID and as an optional cached object; OberBereichID
        /// prefers the ID and falls back to the object.
        /// </summary>
        private int oberGebäudebereichID;
        private Gebäudebereich oberGebäudebereich;
        private string kennzeichen;
        private Gebäude gebäude;
        /// <summary>
        /// Read on every access, so each call uses whatever DbConnection.Current is at that moment.
        /// </summary>
        protected DbConnection dbConn { get { return DbConnection.Current; } }
        private bool isNew;

        /// <summary>
        ///     Konstruktor für einen neuen Gebäudebereich
        /// </summary>
        public Gebäudebereich(Gebäude gebäude)
        {
            // The object counts as new and modified because its row is inserted below; Discard
            // will therefore delete that row if Save is never called.
            SetModified();
            this.isNew = true;
            this.gebäude = gebäude;
            // At this point the ID is still 0; it is assigned on the next line.
            this.gebäude.Gebäudebereiche.Add(this);

            gebäudebereichID = dbConn.NextAvailableID("gebaeudebereiche", "GebaeudebereichID");
            // The permission is created only after the ID is set, and the BerechtigungsID setter
            // then replaces it with an instance built from the returned ID. At this moment all
            // text fields are null, so isEmpty is true and the setter takes its empty branch.
            BerechtigungsID = new Schließberechtigung(this).ID;

            // Inserts a placeholder row holding only keys and a single-space Kennzeichen; the
            // remaining columns are written later by Save.
            dbConn.InsertValues(
                "gebaeudebereiche",
                new Parameter("GebaeudeID", this.gebäude.ID),
                new Parameter("GebaeudebereichID", gebäudebereichID),
                new Parameter("aKennzeichen", " "),
                new Parameter("BerechtigungsID", BerechtigungsID));
        }

        public Gebäudebereich(Gebäude gebäude, bool isEmpty)
        {
            // When isEmpty is false nothing is initialised, so the object has no building and its
            // ID is 0.
            if (isEmpty)
            {
                this.isNew = true;
                this.gebäude = gebäude;
                this.gebäude.Gebäudebereiche.Add(this);

                // Unlike the other creating constructors this one does not call SetModified, so
                // Modified stays false while IsNew is true.
                gebäudebereichID = dbConn.NextAvailableID("gebaeudebereiche", "GebaeudebereichID");
                BerechtigungsID = new Schließberechtigung(this, true).ID;

                // The row is marked with bLeer set to true and an empty Kennzeichen instead of a
                // single space.
                dbConn.InsertValues(
                    "gebaeudebereiche",
                    new Parameter("GebaeudeID", this.gebäude.ID),
                    new Parameter("aKennzeichen", ""),
                    new Parameter("GebaeudebereichID", gebäudebereichID),
                    new Parameter("bLeer", true),
                    new Parameter("BerechtigungsID", BerechtigungsID));
            }
        }

        public Gebäudebereich(Gebäude gebäude, Gebäudebereich gbereich)
        {
            SetModified();
            this.isNew = true;
            this.gebäude = gebäude;
            this.gebäude.Gebäudebereiche.Add(this);
            // The parent is set before the insert because its ID is written into the OberbereichID
            // column below.
            Oberbereich = gbereich;

            gebäudebereichID = dbConn.NextAvailableID("gebaeudebereiche", "GebaeudebereichID");
            BerechtigungsID = new Schließberechtigung(this).ID;

            dbConn.InsertValues(
                "gebaeudebereiche",
                new Parameter("GebaeudeID", this.gebäude.ID),
                new Parameter("GebaeudebereichID", gebäudebereichID),
                new Parameter("aKennzeichen", ""),
                new Parameter("BerechtigungsID", BerechtigungsID),
                new Parameter("OberbereichID", Oberbereich.ID));
        }

        public Gebäudebereich(int gbereichID, bool ohneOberbereich = false)
        {
            this.gebäudebereichID = gbereichID;
            // The light path loads without an existence check and without resolving the building;
            // LoadLightly leaves the fields unset if the row is missing.
            if (ohneOberbereich)
            {
                LoadLightly();
            }
            else
            {
                // A missing ID is not reported; the object keeps the ID but all other fields stay
                // empty.
                if (GebäudebereichExistiert(gbereichID))
                {
                    Load();
                }
            }
        }

        public Gebäudebereich(int gbereichID, bool isEmpty, bool ohneOberbereich = false)
        {
            if (isEmpty)
            {
                this.gebäudebereichID = gbereichID;
                // The flag only decides whether the building is resolved; no other column of the
                // row is read here.
                if (!ohneOberbereich)
                {
                    // A NULL result becomes building ID 0 through ToNullsafeInt.
                    this.gebäude =
                        new Gebäude(
                            dbConn.getScalar(
                                $"SELECT GebaeudeID FROM gebaeudebereiche where GebaeudebereichID={this.gebäudebereichID}").ToNullsafeInt(
                                    0), false);
                    this.gebäude.Gebäudebereiche.Add(this);
                }
            }
        }

        public int ID
        {
            get
            {
                // Any ID that fails IsValidID is reported as 0, which the SQL statements in this
                // class then use.
                if (gebäudebereichID.IsValidID())
                {
                    return gebäudebereichID;
                }
                return 0;
            }
        }

        public int? BerechtigungsID
        {
            get
            {
                if (berechtigungsID.IsValidID())
                {
                    return berechtigungsID;
                }
                return 0;
            }
            set
            {
                // The raw value is stored even when it is null or not positive; in that case no
                // permission object is built and the previous one is kept.
                berechtigungsID = value;

                if (berechtigungsID > 0)
                {
                    // The choice depends on isEmpty, which is computed from Kennzeichen,
                    // Bezeichnung and BereichTyp, so those fields must already be set for the
                    // right branch to be taken; Load assigns them first for this reason.
                    if (!isEmpty)
                    {
                        schließberechtigung = new Schließberechtigung((int)berechtigungsID);
                    }
                    else
                    {
                        schließberechtigung = new Schließberechtigung((int)berechtigungsID, true);
                    }
                }
            }
        }

        public Gebäudebereich Oberbereich
        {
            get
            {
                // Without a cached object each call builds a new instance from
                // oberGebäudebereichID, which checks the database and loads that row if it exists.
                if (oberGebäudebereich != null)
                {
                    return oberGebäudebereich;
                }
                return new Gebäudebereich(oberGebäudebereichID);
            }
            set
            {
                if (value == null)
                {
                    oberGebäudebereichID = 0;
                    oberGebäudebereich = null;
                    return;
                }
                oberGebäudebereichID = value.ID;
                oberGebäudebereich = value;
            }
        }

        public int OberBereichID
        {
            get
            {
                // Example: with oberGebäudebereichID 0 and a cached parent whose ID is 7, the
                // result is 7; with neither, 0.
                if (oberGebäudebereichID <= 0)
                {
                    if (oberGebäudebereich == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return oberGebäudebereich.ID;
                    }
                }
                return oberGebäudebereichID;
            }
            set
            {
                // Only the ID changes; a parent object cached earlier is still returned by
                // Oberbereich.
                oberGebäudebereichID = value;
            }
        }

        public bool hasOberBereich
        {
            get
            {
                // When the ID field is not positive, the Oberbereich getter is used, which may
                // build a fresh instance and query the database.
                return oberGebäudebereichID > 0 || Oberbereich.ID > 0;
            }
        }

        public bool hasUnterBereiche
        {
            get
            {
                // Runs a COUNT query on every access; the children are not cached.
                return dbConn.getScalar($"SELECT COUNT(*) FROM gebaeudebereiche WHERE OberbereichID={ID}").ToNullsafeInt(0)
                       > 0;
            }
        }

        /// <summary>
        /// Diese Property gibt true zurück, wenn der Bereich keinen Oberbereich, 
        /// aber Unterbereiche hat.
        /// </summary>
        public bool isOberbereich
        {
            get
            {
                return !this.hasOberBereich && this.hasUnterBereiche;
            }
        }

        /// <summary>
        /// Diese Property gibt true zurück, wenn der Bereich einen Oberbereich hat.
        /// </summary>
        public bool isUnterbereich
        {
            get
            {
                return this.hasOberBereich;
            }
        }

        public string BereichTyp
        {
            get
            {
                if (bereichTyp != null)
                {
                    // The stored value is passed with the current user's IsoCode to ZJson and its
                    // GetString result is returned, while isEmpty and Save use the raw stored
                    // value.
                    return (new ZJson(User.Current.IsoCode, bereichTyp).GetString());
                }
                return "";
            }
            set
            {
                bereichTyp = value;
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
                bezeichnung = value;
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
                kennzeichen = value;
            }
        }

        public Schließberechtigung Schließberechtigung
        {
            get
            {
                return schließberechtigung;
            }
            set
            {
                schließberechtigung = value;
                // The ID is copied from the assigned object, so a null value cannot be assigned
                // here.
                berechtigungsID = value.ID;
            }
        }

        public bool isEmpty
        {
            get
            {
                // kennzeichen muss null, leer oder " " sein
                // Bezeichnung muss null oder leer sein
                // BereichTyp muss null oder leer sein
                return ((string.IsNullOrEmpty(kennzeichen) | kennzeichen == " ") &
                (string.IsNullOrEmpty(bezeichnung) & string.IsNullOrEmpty(bereichTyp)));
            }
        }

        public Gebäude Gebäude
        {
            get
            {
                return gebäude;
            }
            set
            {
                gebäude = value;
                // The match is made by ID, so an entry with the same ID already in the list
                // prevents this object from being added.
                if (gebäude.Gebäudebereiche.Where(gb => gb.ID == ID).Count() == 0)
                {
                    gebäude.Gebäudebereiche.Add(this);
                }
            }
        }

        public string DataString
        {
            get
            {
                // Example: ID 12, Kennzeichen "A" and Bezeichnung "Nord" give "3 - 12 - A - Nord".
                return $"3 - {ID} - {kennzeichen} - {bezeichnung}";
            }
        }

        public string GebäudebereichString
        {
            get
            {
                // Example: "A" and "Nord" give "A • Nord"; with an empty Bezeichnung the result is
                // just "A".
                string string1 = kennzeichen;
                if (!string.IsNullOrEmpty(bezeichnung))
                {
                    string1 += " • " + bezeichnung;
                }
                return string1;
            }
        }

        /// <summary>
        /// Returns the translated label for a sub-area when a parent exists, otherwise the one for
        /// a building area.
        /// </summary>
        public string Anlagentyp => !isUnterbereich ? Sprachtools.Translate("Gebäudebereich") : Sprachtools.Translate("Unterbereich");

        public bool Modified
        {
            get
            {
                return dirty;
            }
        }

        public bool IsNew
        {
            get
            {
                return isNew;
            }
        }

        public bool Deleted
        {
            get
            {
                return deleted;
            }
        }

        public List<Raum> Räume
        {
            get
            {
                return räume;
            }
        }

        /// <summary>
        ///     Gibt die Anzahl der Räume des Gebäudebereichs zurück
        /// </summary>
        public int Raumanzahl => räume.Count;

        /// <summary>
        ///     Lädt die Eigenschaften des Gebäudebereichs aus der Datenbank
        /// </summary>
        public void Load()
        {
            try
            {
                // ID is used instead of the field, so an invalid ID queries for 0.
                using (var reader = dbConn.getResultReaderEx($"SELECT * FROM gebaeudebereiche WHERE GebaeudebereichID={ID}"))
                {
                    // This exception is caught by the handler below and replaced with the generic
                    // loading error, so callers never see this message.
                    if (!reader.Read())
                    {
                        throw new ZephirRecordNotFoundException(Sprachtools.Translate("Keine Datensätze gefunden!"));
                    }
                    bezeichnung = reader.GetString("aBezeichnung");
                    kennzeichen = reader.GetString("aKennzeichen");
                    bereichTyp = reader.GetString("aBereicheTyp");
                    // A new Gebäude instance is built on each load rather than reusing an existing
                    // one.
                    gebäude = new Gebäude(reader.GetNullsafeInt("GebaeudeID"), false);
                    OberBereichID = reader.GetNullsafeInt("OberbereichID");
                    // Read last so that the BerechtigungsID setter sees the loaded text fields
                    // when it chooses which kind of permission to build.
                    BerechtigungsID = reader.GetNullableInt("BerechtigungsID");
                    if ((gebäude != null) && (!gebäude.Gebäudebereiche.Contains(this)))
                    {
                        gebäude.Gebäudebereiche.Add(this);
                    }
                }
            }
            catch (Exception)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden des Gebäudebereichs aufgetreten"));
            }
        }

        /// <summary>
        ///     Lädt die Eigenschaften des Gebäudebereichs aus der Datenbank
        /// </summary>
        public void LoadLightly()
        {
            try
            {
                using (
                    var reader =
                        dbConn.getResultReaderEx($"SELECT * FROM gebaeudebereiche WHERE GebaeudebereichID={ID}"))
                {
                    // A missing row is ignored, unlike in Load; the building is never resolved on
                    // this path.
                    if (reader.Read())
                    {
                        bezeichnung = reader.GetString("aBezeichnung");
                        kennzeichen = reader.GetString("aKennzeichen");
                        bereichTyp = reader.GetString("aBereicheTyp");
                        OberBereichID = reader.GetNullsafeInt("OberbereichID");
                        BerechtigungsID = reader.GetNullableInt("BerechtigungsID");
                    }
                }
            }
            catch (Exception)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden des Gebäudebereichs aufgetreten"));
            }
        }

        /// <summary>
        ///     Speichert den Gebäudebereich
        /// </summary>
        public void Save()
        {
            try
            {
                // Null text fields are written as a single space for Kennzeichen and an empty
                // string for BereichTyp, a permission ID of 0 becomes NULL, and a missing building
                // becomes 0.
                dbConn.UpdateValues(
                    "gebaeudebereiche",
                    $"GebaeudebereichID={ID}",
                    new Parameter("aKennzeichen", kennzeichen ?? " "),
                    new Parameter("aBezeichnung", bezeichnung),
                    new Parameter("aBereicheTyp", bereichTyp ?? ""),
                    new Parameter("bLeer", isEmpty),
                    new Parameter("BerechtigungsID", berechtigungsID == 0 ? null : berechtigungsID),
                    new Parameter("GebaeudeID", Gebäude != null ? Gebäude.ID : 0),
                    new Parameter("OberbereichID", OberBereichID));
                // The permission is saved only after the row update and only when it has a
                // positive ID.
                if (this.Schließberechtigung != null && this.Schließberechtigung.ID > 0)
                {
                    Schließberechtigung.Save();
                }
                // The flags are reset only when both writes succeed; any failure leaves them
                // unchanged and is rethrown with the original exception as inner exception.
                isNew = false;
                dirty = false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Gebäudebereichs aufgetreten"), ex);
            }
        }

        /// <summary>
        ///     Macht alle Änderungen seit dem letzten speichern rückgängig
        /// </summary>
        public void Discard()
        {
            // In-memory field values are not restored; only the flag is cleared.
            dirty = false;
            if (isNew)
            {
                // A row inserted by a creating constructor and never saved is removed here, which
                // also deletes the permission; the check below then skips it if it reports
                // Deleted.
                Delete();
            }
            if ((Schließberechtigung != null) && (!Schließberechtigung.Deleted))
            {
                Schließberechtigung.Discard();
            }
        }

        /// <summary>
        ///     Löscht den Gebäudebereich aus der Datenbank
        /// </summary>
        public void Delete()
        {
            try
            {
                // Prüfen, ob noch Räume vorhanden sind
                if (Raumanzahl != 0)
                {
                    throw new ApplicationException(Sprachtools
                        .Translate("Gebäudebereich kann nicht gelöscht werden, da noch Räume vorhanden sind!"));
                }
                dirty = false;
                deleted = true;
                // The row is removed before the permission, the building and the children, so a
                // failure in a later step leaves the earlier deletions in place.
                dbConn.nonquery($"DELETE FROM gebaeudebereiche WHERE GebaeudebereichID={ID}");
                if (gebäude != null)
                {
                    gebäude.Gebäudebereiche.Remove(this);
                }
                if ((Schließberechtigung != null) && (!Schließberechtigung.Deleted))
                {
                    Schließberechtigung.Delete();
                }
                else
                {
                    // Without a loaded permission object, the matching permission rows are removed
                    // directly by AnlagenID and AnlagenTyp.
                    dbConn.nonquery($"DELETE FROM schliessberechtigungen WHERE AnlagenID={ID} AND AnlagenTyp=2");
                }
                // The building is removed only when it is empty itself and this was its last area.
                if ((deleted) && (gebäude != null) && (gebäude.isEmpty) && gebäude.Gebäudebereicheanzahl == 0)
                {
                    gebäude.Delete();
                }
                // Alle Unterbereiche auch löschen
                if(this.hasUnterBereiche)
                {
                    // The child IDs are read from the database before each child is deleted; each
                    // child's Delete repeats this step, so the whole subtree below this area is
                    // removed depth first. A freshly loaded child has no rooms in memory, so its
                    // rooms are read first and its room guard sees them.
                    foreach (var bereichID in dbConn.getmore($"SELECT GebaeudebereichID FROM gebaeudebereiche WHERE OberbereichID={this.ID}"))
                    {
                        // The child is loaded through the full constructor, which checks the row
                        // and resolves its building.
                        var unterbereich = new Gebäudebereich((int)bereichID[0]);
                        // The query uses a positional placeholder bound by the Parameter.
                        foreach (var raumID in dbConn.getmore("SELECT RaumID FROM raeume WHERE GebaeudebereichID=?", new Parameter("GebaeudebereichID", unterbereich.ID)))
                            unterbereich.Räume.Add(new Raum((int)raumID[0], true, true));
                        unterbereich.Delete();
                    }
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des Gebäudebereichs aufgetreten"));
            }
        }

        /// <summary>
        ///     Kopiert die Eigenschaften des Übergebenen Gebäudebereichs
        /// </summary>
        /// <param name="kopie">Gebäudebereich der als Kopiervorlage dient</param>
        public void Copy(Gebäudebereich kopie)
        {
            // The fields are read straight from the other instance; no flag is set and nothing is
            // written to the database.
            kennzeichen = kopie.kennzeichen;
            bezeichnung = kopie.bezeichnung;
            // Example: "A1" becomes "A1 - Kopie" if no row has that Kennzeichen yet; if one
            // exists, if Kennzeichen is null or if it has 90 or more characters, the result is "".
            // Single quotes are doubled for the SQL literal.
            if (kennzeichen != null && kennzeichen.Length < 90 &&
                dbConn.getScalar(
                    "SELECT aKennzeichen FROM gebaeudebereiche WHERE aKennzeichen='" +
                    (kennzeichen + Sprachtools.Translate(" - Kopie")).Replace("'", "''") + "'")
                == null)
            {
                kennzeichen += Sprachtools.Translate(" - Kopie");
            }
            else
            {
                kennzeichen = "";
            }
            // The raw stored value is copied, not the translated text returned by BereichTyp.
            bereichTyp = kopie.bereichTyp;

            // Schließberechtigung
            if (kopie.Schließberechtigung != null)
            {
                // The template's permission is copied into this area's own permission object,
                // which must already exist.
                Schließberechtigung.Copy(kopie.Schließberechtigung);
            }
        }

        public void SetModified()
        {
            dirty = true;
        }

        /// <summary>
        /// Prüft, ob ein Gebäudebereich in der Datenbank vorhanden ist
        /// </summary>
        /// <param name="ID">Die zu prüfende ID</param>
        /// <param name="kennzeichen">das zu prüfende kennzeichen - bei der Auswahl per Kennzeichen</param>
        /// <returns>True, wenn der Gebäudebereich per ID oder Kennzeichen gefunden wurde, ansonsten false.</returns>
        public static bool GebäudebereichExistiert(int ID, string kennzeichen = null)
        {
            // An empty or single-space Kennzeichen selects the lookup by ID; any other Kennzeichen
            // is looked up alone and the ID is ignored.
            if (string.IsNullOrEmpty(kennzeichen) || kennzeichen==" ")
            {
                return
DbConnection.Current.getScalar($"SELECT GebaeudebereichID FROM gebaeudebereiche WHERE GebaeudebereichID={ID}") != null;
            }
            // Single quotes are doubled so the value stays inside the SQL string literal.
            return
DbConnection.Current.getScalar($"SELECT GebaeudebereichID FROM gebaeudebereiche WHERE aKennzeichen='{kennzeichen.Replace("'", "''")}'") != null;
        }
    }
}
