/*
 * Represents one building row of the gebaeude table and keeps it in step with its Standort, its
 * Schließberechtigung and an in-memory list of Gebäudebereich children. The creating constructors
 * reserve an ID and insert a placeholder row at once, so the record exists in the database before
 * Save writes the real field values. The loading constructors read an existing row either fully,
 * which also builds the Standort, or lightly without it. The dirty, isNew and deleted flags feed
 * the IDatensatz properties: Save clears them, Discard deletes a still-new row, and Delete refuses
 * while areas remain and may then delete an emptied Standort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DatabaseLibrary.Base;
using System.Data;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace Daten.Mgmt.Personal.Gebäudemanagement
{
    public class Gebäude : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Resolved on every access, so each query uses whichever connection is current at the time
        /// of the call.
        /// </summary>
        protected DbConnection dbConn { get { return DbConnection.Current; } }

        private int gebäudeID;
        /// <summary>
        /// Nullable because the BerechtigungsID column may hold NULL; Save writes a value of 0 back
        /// as NULL.
        /// </summary>
        private int? berechtigungsID;

        private Schließberechtigung schließberechtigung;
        private String bezeichnung;
        private String kennzeichen;
        private String straße;
        private Standort standort;

        /// <summary>
        /// Delete checks the count of this list, so areas must be removed from it before the
        /// building can be deleted.
        /// </summary>
        private List<Gebäudebereich> gebäudebereiche = new List<Gebäudebereich>();

        private bool dirty;
        private bool deleted;
        private bool isNew;

        #region Construktors

        /// <summary>
        /// The ID is assigned before the Schließberechtigung is built from this building, so the
        /// building already carries its ID when it is passed in. SetModified marks the object dirty
        /// even though only the placeholder row has been written.
        /// </summary>
        public Gebäude(Standort standort)
        {
            SetModified();
            isNew = true;

            this.standort = standort;
            this.standort.Gebäude.Add(this);

            this.gebäudeID = dbConn.NextAvailableID("gebaeude", "GebaeudeID");

            this.BerechtigungsID = new Schließberechtigung(this).ID;

            // Only the key, the location, an empty aKennzeichen and the permission ID are inserted
            // here; the other columns are filled by a later Save.
            dbConn.InsertValues("gebaeude",
                                    new Parameter("GebaeudeID", gebäudeID),
                                    new Parameter("StandortID", this.standort.ID),
                                    new Parameter("aKennzeichen", ""),
                                    new Parameter("BerechtigungsID", this.BerechtigungsID)
                                    );
        }

        /// <summary>
        /// The isEmpty parameter hides the isEmpty property inside this constructor.
        /// </summary>
        public Gebäude(Standort standort, bool isEmpty, bool CreateWithoutRights = false)
        {
            // An empty building is not marked modified, so Modified stays false, and its row is
            // inserted with bLeer set to true.
            if (isEmpty)
            {
                isNew = true;

                this.standort = standort;
                this.standort.Gebäude.Add(this);

                this.gebäudeID = dbConn.NextAvailableID("gebaeude", "GebaeudeID");

                this.BerechtigungsID = new Schließberechtigung(this, true).ID;

                dbConn.InsertValues("gebaeude",
                                        new Parameter("GebaeudeID", gebäudeID),
                                        new Parameter("aKennzeichen", ""),
                                        new Parameter("StandortID", this.standort.ID),
                                        new Parameter("bLeer", true),
                                        new Parameter("BerechtigungsID", this.BerechtigungsID)
                                    );


                return;
            }
            else
            {

                SetModified();

                isNew = true;

                this.standort = standort;
                this.standort.Gebäude.Add(this);

                this.gebäudeID = dbConn.NextAvailableID("gebaeude", "GebaeudeID");

                // With CreateWithoutRights the ID becomes 0, the setter creates no
                // Schließberechtigung because 0 is not above 0, and Save later stores NULL.
                this.BerechtigungsID = CreateWithoutRights ? 0 : new Schließberechtigung(this).ID;

                dbConn.InsertValues("gebaeude",
                                        new Parameter("GebaeudeID", gebäudeID),
                                        new Parameter("StandortID", this.standort.ID),
                                        new Parameter("aKennzeichen", ""),
                                        new Parameter("BerechtigungsID", this.BerechtigungsID)
                                    );

            }
        }

        /// <summary>
        /// With ohneOberbereich only the row's own fields are read and no Standort is built.
        /// Otherwise Load runs only if the row exists, so an unknown ID leaves the fields null and
        /// throws nothing.
        /// </summary>
        public Gebäude(int gebäudeID, bool ohneOberbereich = false)
        {
            this.gebäudeID = gebäudeID;

            if (ohneOberbereich)
            {
                LoadLightly();
            }
            else
            {
                if (GebäudeExistiert(gebäudeID))
                {
                    Load();
                }
            }
        }

        /// <summary>
        /// With isEmpty true only the ID is set; unless ohneOberbereich is given, a Standort is
        /// built from the row's StandortID, with 0 when that column is null. No other column is
        /// read.
        /// </summary>
        public Gebäude(int gebäudeID, bool isEmpty, bool ohneOberbereich = false)
        {
            if (isEmpty)
            {
                this.gebäudeID = gebäudeID;
                if (!ohneOberbereich)
                {
                    standort = new Standort(dbConn.getScalar(String.Format("SELECT StandortID FROM gebaeude where GebaeudeID={0}", this.gebäudeID)).ToNullsafeInt(0));
                    standort.Gebäude.Add(this);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Falls back to 0 whenever IsValidID rejects the stored ID.
        /// </summary>
        public int ID { get { if (gebäudeID.IsValidID()) return gebäudeID; else return 0; } }

        public int? BerechtigungsID {
            get
            {
                if (berechtigungsID.IsValidID()) return berechtigungsID;
                else return 0;
            }
            set
            {
                berechtigungsID = value;

                // A null or non-positive value is stored but leaves the current
                // schließberechtigung object unchanged, because null > 0 is false for a nullable
                // int.
                if (value > 0){
                    // isEmpty is computed from the current fields. In Load this runs after the
                    // strings are read, so a row with only blank texts gets the empty variant of
                    // Schließberechtigung.
                    if (!isEmpty)
                        schließberechtigung = new Schließberechtigung(berechtigungsID.Value);
                    else
                        schließberechtigung = new Schließberechtigung(berechtigungsID.Value, true);
                }
            }
        }

        public String Bezeichnung { get { return bezeichnung; } set { bezeichnung = value; } }
        public String Kennzeichen { get { return kennzeichen; } set { kennzeichen = value; } }
        public String Straße { get { return straße; } set { straße = value; } }

        /// <summary>
        /// Keeps berechtigungsID in step with the given object, but bypasses the BerechtigungsID
        /// setter, so no second object is loaded.
        /// </summary>
        public Schließberechtigung Schließberechtigung { get { return schließberechtigung; } set { schließberechtigung = value; berechtigungsID = value.ID; } }

        /// <summary>
        /// A single space counts as an empty Kennzeichen because Save writes " " for a null one.
        /// For example, " ", null and "" give true, but Bezeichnung "Lager" gives false. The
        /// non-short-circuit | and &amp; always evaluate every operand.
        /// </summary>
        public bool isEmpty { get { return ((String.IsNullOrEmpty(kennzeichen) | kennzeichen == " ") & String.IsNullOrEmpty(bezeichnung) & String.IsNullOrEmpty(straße)); } }

        public Standort Standort
        {
            get { return standort; }
            set 
            {
                standort = value; 
                // Membership is checked by ID rather than by reference, so a location that already
                // lists a building with the same ID does not get a second entry.
                if ((from g in standort.Gebäude where g.ID == this.ID select g).Count() == 0){
                    standort.Gebäude.Add(this);
                }
            }
        }

        public string DataString
        {
            // For example, ID 5, Kennzeichen "B1" and Bezeichnung "Lager" produce "2 - 5 - B1 -
            // Lager".
            get { return String.Format("2 - {0} - {1} - {2}", ID, kennzeichen, bezeichnung); }
        }

        public String GebäudeString
        {
            get
            {
                // For example, "B1" with Bezeichnung "Lager" gives "B1 • Lager"; without a
                // Bezeichnung it gives "B1" alone.
                String anlage = kennzeichen;
                if (!String.IsNullOrEmpty(bezeichnung))
                {
                    anlage = anlage + " • " + bezeichnung;
                }
                return anlage;
            }
        }

        public String Anlagentyp { get { return Sprachtools.Translate("Gebäude"); } }

        #endregion

        #region IDatensatz Implementiert

        public bool Modified { get { return dirty; } }
        public bool IsNew { get { return isNew; } }
        public bool Deleted { get { return deleted; } }


        #endregion

        #region Laden - Speichern - Löschen

        /// <summary>
        /// Any failure inside, including a missing row, is rethrown as the same record-not-found
        /// exception with a translated message.
        /// </summary>
        public void Load() {

            try
            {
                using (IDataReaderEx reader = dbConn.getResultReaderEx(String.Format("SELECT * FROM gebaeude WHERE GebaeudeID={0}", ID)))
                {
                    if (!reader.Read()) throw new ZephirRecordNotFoundException(Sprachtools.Translate("Keine Datensätze gefunden!"));

                    bezeichnung = reader.GetString("aBezeichnung");
                    kennzeichen = reader.GetString("aKennzeichen");
                    straße = reader.GetString("aStrasse");

                    // A fresh Standort object is built on every load, so the building is added to
                    // that new object's list rather than to one held elsewhere.
                    standort = new Standort(reader.GetNullsafeInt("StandortID"));

                    // Assigned through the property after the text fields, so the setter loads the
                    // matching Schließberechtigung.
                    BerechtigungsID = reader.GetNullableInt("BerechtigungsID");

                    if (standort != null){
                        if(!standort.Gebäude.Contains(this))
                            standort.Gebäude.Add(this);
                    }
                }
            }
            catch (Exception) 
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden des Gebäudes aufgetreten"));
            }
        }

        /// <summary>
        /// If no row is found, the fields simply stay as they were and no exception is thrown. The
        /// Standort is never touched.
        /// </summary>
        public void LoadLightly()
        {
            try
            {
                using (IDataReaderEx reader = dbConn.getResultReaderEx(String.Format("SELECT * FROM gebaeude WHERE GebaeudeID={0}", ID)))
                {
                    if (reader.Read()){
                        bezeichnung = reader.GetString("aBezeichnung");
                        kennzeichen = reader.GetString("aKennzeichen");
                        straße = reader.GetString("aStrasse");
                        BerechtigungsID = reader.GetNullableInt("BerechtigungsID");
                        
                    }
                }
            }
            catch (Exception)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden des Gebäudes aufgetreten"));
            }
        }

        /// <summary>
        /// A null Kennzeichen is written as " ", which isEmpty still treats as empty. A permission
        /// ID of 0 becomes NULL, and a missing Standort is written as 0. bLeer is recomputed from
        /// the current fields on every save.
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.UpdateValues("gebaeude",
                                        String.Format("GebaeudeID={0}", ID),
                                        new Parameter("aKennzeichen", kennzeichen ?? " "),
                                        new Parameter("aBezeichnung", bezeichnung),
                                        new Parameter("aStrasse", straße),
                                        new Parameter("bLeer", isEmpty),
                                        new Parameter("BerechtigungsID", (berechtigungsID == 0 ? null : berechtigungsID)),
                                        new Parameter("StandortID", (this.Standort != null ? this.Standort.ID : 0))
                                    );


                // The permission is saved only when one was loaded with a positive ID, after the
                // building row has been updated.
                if (schließberechtigung != null && schließberechtigung.ID > 0)
                {
                    this.Schließberechtigung.Save();
                }

                // The flags are reset only after both writes succeed; on failure they keep their
                // values and the error is wrapped with a translated message.
                isNew = false;
                dirty = false;
            }
            catch (Exception e)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Gebäudes aufgetreten"), e);
            }

        }

        /// <summary>
        /// A building that was never saved is deleted outright, which throws if it still has areas.
        /// After a successful Delete, the permission is already marked deleted, so the Discard
        /// below is skipped.
        /// </summary>
        public void Discard()
        {
            dirty = false;
            if (isNew) Delete();

            if (this.Schließberechtigung != null && !this.Schließberechtigung.Deleted)
            {
                this.Schließberechtigung.Discard();
            }
        }

        public void Delete()
        {
            try
            {
                {
                    // Counts only the in-memory list, not rows in the database.
                    if (Gebäudebereicheanzahl != 0)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Gebäude kann nicht gelöscht werden, da noch Gebäudebereiche vorhanden sind!"));
                    }
                }
                
                // The flags are set before the DELETE runs, so they stay set even if a later step
                // throws.
                dirty = false;
                deleted = true;

                dbConn.nonquery(string.Format("DELETE FROM gebaeude WHERE GebaeudeID={0}", ID));

                if (standort != null)
                {
                    standort.Gebäude.Remove(this);
                }

                //Schließberechtigung endlich löschen
                if (this.Schließberechtigung != null && !this.Schließberechtigung.Deleted)
                {
                    // A loaded permission deletes itself. Without one, the matching rows are
                    // removed from schliessberechtigungen by this building's ID.
                    this.Schließberechtigung.Delete();
                }
                else
                {
                    dbConn.nonquery(string.Format("DELETE FROM schliessberechtigungen WHERE AnlagenID={0} AND AnlagenTyp=1", ID));
                }

                // deleted was set above and nothing clears it in between, so this block always
                // runs once the row is gone.
                if (deleted)
                {
                    if (standort != null)
                    {
                        // The location is deleted only when it has no data of its own and this
                        // removal left it without buildings.
                        if (standort.isEmpty && standort.Gebäudeanzahl == 0)
                        {
                            standort.Delete();
                        }
                    }
                }

                
            }
            catch (Exception)
            {
                // Every exception, including the message about remaining areas, is replaced by
                // this generic translated message.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des Gebäudes aufgetreten"));
            }
        }

        /// <summary>
        /// creates a independent copy of a given Gebäude 
        /// </summary>
        /// <param name="kopie">Gebäude to copy</param>
        public void Copy(Gebäude kopie)
        {
            // The suffix is added only when the Kennzeichen is under 90 characters and no row
            // already has the suffixed value. For example, "B1" becomes "B1 - Kopie" if that value
            // is free; otherwise, or when the Kennzeichen is null, it becomes "". Quotes are
            // doubled before the value is placed in the SQL string.
            kennzeichen = kopie.kennzeichen;
            bezeichnung = kopie.bezeichnung;
            if (kennzeichen != null && kennzeichen.Length < 90
                && dbConn.getScalar("SELECT aKennzeichen FROM gebaeude WHERE aKennzeichen='" + (kennzeichen + Sprachtools.Translate(" - Kopie")).Replace("'", "''") + "'") == null)
            {
                kennzeichen = kennzeichen + Sprachtools.Translate(" - Kopie");
            }
            else
            {
                kennzeichen = "";
            }
            straße = kopie.straße;

            //Berechtigung kopieren
            if (kopie.Schließberechtigung != null && this.Schließberechtigung != null)
            {
                // The permission is copied only when both buildings already hold one; no new
                // permission is created here.
                this.Schließberechtigung.Copy(kopie.Schließberechtigung);
            }
            
        }
        
        public void SetModified()
        {
            dirty = true;
        }

        /// <summary>
        /// Gibt an, ob das ausgewählte Gebäude existiert.
        /// </summary>
        /// <param name="kennzeichen">Kennzeichen des Gebäudes</param>
        /// <returns>Existiert es oder nicht</returns>
        public static bool GebäudeExistiert(int ID, String kennzeichen = null)
        {
            bool exists = false;
            // A blank or single-space Kennzeichen checks by ID. Otherwise only the Kennzeichen is
            // matched and the ID argument is ignored.
            if (String.IsNullOrEmpty(kennzeichen) || kennzeichen == " ")
                exists = (DbConnection.Current.getScalar(String.Format("SELECT GebaeudeID FROM gebaeude WHERE GebaeudeID={0}", ID)) != null);
            else
                exists = (DbConnection.Current.getScalar("SELECT GebaeudeID FROM gebaeude WHERE aKennzeichen='" + kennzeichen.Replace("'", "''") + "'") != null);
            return exists;
        }
        #endregion

        #region Gebäudebereiche

        /// <summary>
        /// Returns the live list, so callers that change it directly affect the check in Delete.
        /// </summary>
        public List<Gebäudebereich> Gebäudebereiche
        {
            get { return gebäudebereiche; }
        }

        public int Gebäudebereicheanzahl { get { return gebäudebereiche.Count; } }
        #endregion
    }
}
