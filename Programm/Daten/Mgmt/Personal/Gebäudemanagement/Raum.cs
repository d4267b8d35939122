/*
 * Maps one row of the raeume table to an object that holds the room's identifier, label fields,
 * owning Gebäudebereich, its Schließberechtigung and a list of Tür objects, and tracks whether it
 * is new, modified or deleted. The area-based constructors insert a row at once, allocating the
 * next RaumID and creating a Schließberechtigung first. The ID-based constructors read an existing
 * row, either fully through Load, which also attaches the Gebäudebereich, or through LoadLightly,
 * which leaves the area unset. Save writes the fields back and then saves the permission. Delete
 * refuses while doors are attached, removes the row and permission, and may delete an area left
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using WindowsControlLibrary.Globalization;

using Parameter = DatabaseLibrary.Parameter;
using DatabaseLibrary.Base;
using DatabaseLibrary;

namespace Daten.Mgmt.Personal.Gebäudemanagement
{
    #region Raum

    public class Raum : IDatensatz, IDatabaseRow
    {
        private int raumID;
        /// <summary>
        /// Null when the column is NULL; the getter reports 0 for any value
        /// DatensatzToolkit.IsValidID rejects.
        /// </summary>
        private int? berechtigungsID;
        /// <summary>
        /// Kept in step with berechtigungsID by both the BerechtigungsID and Schließberechtigung
        /// setters.
        /// </summary>
        private Schließberechtigung schließberechtigung;
        private string bezeichnung;
        private string kennzeichen;
        private Gebäudebereich gbereich;
        /// <summary>
        /// Set by SetModified and cleared by Save, Discard and Delete; isNew is set only by the
        /// area-based and raw-ID empty-room constructors and cleared by Save.
        /// </summary>
        private bool dirty;
        private bool deleted;
        private bool isNew;

        /// <summary>
        /// Resolved on every access, so each call uses whatever connection is current at that
        /// moment.
        /// </summary>
        protected DatabaseLibrary.DbConnection dbConn
        {
            get { return DbConnection.Current; }
        }

        /// <summary>
        /// Delete uses the count of this list to refuse deletion while doors are still attached.
        /// </summary>
        private List<Tür> türen = new List<Tür>();

        /// <summary>
        /// Creates a new room and writes it to the database at once, so the row exists before any
        /// Save.
        /// </summary>
        public Raum(Gebäudebereich gbereich)
        {
            this.SetModified();

            this.isNew = true;

            this.gbereich = gbereich;

            // Registers the room in the area's list before the ID is allocated; the list holds the
            // reference, so the later ID is visible through it.
            this.gbereich.Räume.Add(this);

            this.raumID = this.dbConn.NextAvailableID("raeume", "RaumID");
            // Kennzeichen and Bezeichnung are still null here, so isEmpty is true and the
            // BerechtigungsID setter replaces the constructed permission with one loaded through
            // the two-argument overload for the returned ID.
            this.BerechtigungsID = new Schließberechtigung(this).ID;

            // Only the ID, area, an empty aKennzeichen and the permission are inserted;
            // Bezeichnung reaches the row only on Save.
            dbConn.InsertValues("raeume", new Parameter("RaumID", this.raumID),
                                          new Parameter("GebaeudebereichID", this.gbereich.ID),
                                          new Parameter("aKennzeichen", ""),
                                          new Parameter("BerechtigungsID", this.BerechtigungsID));
        }

        /// <summary>
        /// Neuen leeren Raum anlegen und sofort mit einer neuen raumID in der Datenbank eintragen
        /// </summary>
        public Raum(Gebäudebereich gbereich, bool isEmpty)
        {
            // With isEmpty false nothing is initialized: no row is inserted, raumID stays 0 and
            // the area stays null. Unlike the other area-based constructor, this one does not mark
            // the room modified.
            if (isEmpty)
            {
                this.isNew = true;

                this.gbereich = gbereich;

                this.gbereich.Räume.Add(this);

                this.raumID = this.dbConn.NextAvailableID("raeume", "RaumID");
                this.BerechtigungsID = new Schließberechtigung(this, true).ID;

                dbConn.InsertValues("raeume", new Parameter("RaumID", this.raumID),
                                              new Parameter("aKennzeichen", ""),
                                              new Parameter("GebaeudebereichID", this.gbereich.ID),
                                              new Parameter("bLeer", true),
                                              new Parameter("BerechtigungsID", this.BerechtigungsID));
            }
        }

        /// <param name="raumID">Die ID des Raumes.</param>
        public Raum(int raumID, bool ohneOberbereich = false)
        {
            // A missing row does not throw here: RaumExistiert guards Load, so only the ID is set.
            // With ohneOberbereich true, LoadLightly runs and the area stays null.
            this.raumID = raumID;

            if (ohneOberbereich)
            {
                LoadLightly();

                return;
            }

            if (RaumExistiert(raumID))
            {
                this.Load();
            }
        }

        /// <summary>
        /// Konstruktor für leere Räume.
        /// </summary>
        /// <param name="raumID">Die ID des Raumes.</param>
        /// <param name="isEmpty">Soll der Raum leer sein?</param>
        public Raum(int raumID, bool isEmpty, bool ohneOberbereich = false)
        {
            // A call with only two arguments binds to the previous constructor, because C# prefers
            // the overload that needs no default value, so this one is reached only with three
            // arguments. With isEmpty false nothing is set, not even the ID.
            if (isEmpty)
            {
                this.raumID = raumID;

                if (!ohneOberbereich)
                {
                    // Only the area ID is read from the row; the labels and BerechtigungsID stay
                    // unset. A NULL or missing value becomes area 0.
                    Gebäudebereich = new Gebäudebereich(DbTools.ToNullsafeInt
                        (dbConn.getScalar("SELECT GebaeudebereichID FROM raeume where RaumID=" + this.raumID), 0),
                        false);
                    if (!Gebäudebereich.Räume.Contains(this))
                        Gebäudebereich.Räume.Add(this);
                }
            }
        }

        /// <summary>
        /// Die ID des Raumes.
        /// </summary>
        public int ID
        {
            get { return DatensatzToolkit.IsValidID(this.raumID) ? this.raumID : 0; }
        }

        /// <summary>
        /// Die Berechtigungs-ID des Raumes in der Tabelle Schliessberechtigungen.
        /// </summary>
        public int? BerechtigungsID
        {
            get { return DatensatzToolkit.IsValidID(berechtigungsID) ? berechtigungsID : 0; }
            set
            {
                this.berechtigungsID = value;
                // A null or non-positive value is stored, but the previously held permission
                // object is kept.
                if (value > 0)
                {
                    // isEmpty depends on the labels at the moment of assignment, so Load reads
                    // aBezeichnung and aKennzeichen before BerechtigungsID; a labelled room gets
                    // the one-argument overload.
                    if (!isEmpty)
                        this.schließberechtigung = new Schließberechtigung(this.berechtigungsID.Value);
                    else
                        this.schließberechtigung = new Schließberechtigung(this.berechtigungsID.Value, true);
                }
            }
        }

        /// <summary>
        /// Die Bezeichnung des Raumes
        /// </summary>
        public string Bezeichnung
        {
            get { return this.bezeichnung; }
            set { this.bezeichnung = value; }
        }

        /// <summary>
        /// Das Kennzeichen des Raumes
        /// </summary>
        public string Kennzeichen
        {
            get { return this.kennzeichen; }

            set { this.kennzeichen = value; }
        }

        public Schließberechtigung Schließberechtigung
        {
            get { return schließberechtigung; }
            set
            {
                schließberechtigung = value;
                // Requires a non-null value, because its ID is read immediately.
                berechtigungsID = value.ID;
            }
        }

        public bool isEmpty
        {
            get
            {
                // The non-short-circuit operators evaluate both sides. A single space counts as
                // empty because Save writes " " for a null Kennzeichen. Example: Kennzeichen " "
                // with a null Bezeichnung gives true, while Kennzeichen "A1" gives false.
                return (String.IsNullOrEmpty(this.kennzeichen) | this.kennzeichen == " ") & String.IsNullOrEmpty(this.bezeichnung);
            }
        }

        public Gebäudebereich Gebäudebereich
        {
            get { return gbereich; }
            set
            {
                gbereich = value;

                // Membership is tested by ID, not by reference. Example: a room whose ID is still
                // 0 is not added if another room in the area also reports 0.
                if (Gebäudebereich.Räume.Where(r => r.ID == this.ID).Count() == 0)
                {
                    gbereich.Räume.Add(this);
                }
            }
        }

        public string DataString
        {
            // Example: ID 12, Kennzeichen "R1" and Bezeichnung "Lager" give "4 - 12  - R1 -
            // Lager".
            get { return "4 - " + this.ID + "  - " + this.kennzeichen + " - " + bezeichnung; }
        }

        public string RaumString
        {
            get
            {
                // Concatenating onto a null Kennzeichen still works, so Bezeichnung "Lager" alone
                // gives " • Lager"; with both null the result is null.
                var kennzeichenbezeichnung = kennzeichen;

                if (!String.IsNullOrEmpty(this.bezeichnung))
                {
                    kennzeichenbezeichnung += " • " + this.bezeichnung;
                }

                return kennzeichenbezeichnung;
            }
        }

        public string Anlagentyp
        {
            get { return Sprachtools.Translate("Raum"); }
        }

        public bool Modified
        {
            get { return this.dirty; }
        }

        public bool IsNew
        {
            get { return this.isNew; }
        }

        public bool Deleted
        {
            get { return this.deleted; }
        }

        public List<Tür> Türen
        {
            get { return türen; }
            set { türen = value; }
        }

        public int Türanzahl
        {
            get { return türen.Count; }
        }


        /// <summary>
        /// Any failure, including the missing-row exception thrown inside, is replaced by a generic
        /// translated load error, so callers cannot tell the two cases apart.
        /// </summary>
        public void Load()
        {
            try
            {
                using (IDataReaderEx dr = this.dbConn.getResultReaderEx("SELECT * FROM raeume WHERE RaumID=" + this.ID))
                {
                    if (!dr.Read()) throw new ZephirRecordNotFoundException(Sprachtools.Translate("Keine Datensätze gefunden!"));

                    this.bezeichnung = dr.GetString("aBezeichnung");
                    this.kennzeichen = dr.GetString("aKennzeichen");

                    // Assigning through the property runs its ID-based membership check; NULL maps
                    // to area 0.
                    Gebäudebereich = new Gebäudebereich(dr.GetNullsafeInt("GebaeudeBereichID", 0), false);

                    this.BerechtigungsID = dr.GetNullableInt("BerechtigungsID");

                    if (this.Gebäudebereich != null && !this.Gebäudebereich.Räume.Contains(this))
                        this.Gebäudebereich.Räume.Add(this);
                }
            }
            catch (Exception)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden des Raumes aufgetreten"));
            }
        }

        /// <summary>
        /// Reads only the labels and the permission. A missing row is silently ignored, and the
        /// area is never touched.
        /// </summary>
        public void LoadLightly()
        {

            try
            {
                using (IDataReaderEx dr = this.dbConn.getResultReaderEx("SELECT * FROM raeume WHERE RaumID=" + this.ID))
                {
                    if (dr.Read())
                    {
                        this.bezeichnung = dr.GetString("aBezeichnung");
                        this.kennzeichen = dr.GetString("aKennzeichen");

                        this.BerechtigungsID = dr.GetNullableInt("BerechtigungsID");
                    }

                }
            }
            catch (Exception)
            {
                throw new ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Laden des Raumes aufgetreten"));
            }
        }

        public void Save()
        {
            try
            {
                // A null Kennzeichen is stored as " ", BerechtigungsID 0 as NULL and a missing
                // area as 0; bLeer is recomputed from isEmpty on every save.
                this.dbConn.UpdateValues("raeume", "RaumID=" + this.ID,
                                         new Parameter("aKennzeichen", this.kennzeichen ?? " "),
                                         new Parameter("aBezeichnung", this.bezeichnung),
                                         new Parameter("bLeer", this.isEmpty),
                                         new Parameter("BerechtigungsID", this.berechtigungsID == 0 ? null : this.berechtigungsID),
                                         new Parameter("GebaeudebereichID", this.Gebäudebereich?.ID ?? 0));

                // Only a permission with a positive ID is saved. The flags below are cleared only
                // after both writes succeed, and any error is wrapped with the original as inner
                // exception.
                if (schließberechtigung != null && schließberechtigung.ID > 0)
                    this.Schließberechtigung.Save();

                this.isNew = false;
                this.dirty = false;
            }
            catch (Exception e)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Raumes aufgetreten"), e);
            }
        }

        public void Discard()
        {
            this.dirty = false;

            // Only rooms created by this instance and not yet saved are removed from the database;
            // Delete can throw here if doors are attached.
            if (isNew)
                this.Delete();

            if (this.Schließberechtigung != null && !this.Schließberechtigung.Deleted)
                this.Schließberechtigung.Discard();
        }

        public void Delete()
        {
            try
            {
                // Thrown inside the try, so callers receive the generic deletion message from the
                // catch instead of this text.
                if (Türanzahl != 0)
                {
                    throw new ApplicationException(Sprachtools.Translate("Raum kann nicht gelöscht werden, da noch Türen vorhanden sind!"));
                }

                // The flags are set before the DELETE runs, so a failing statement leaves the
                // object marked as deleted.
                this.dirty = false;
                this.deleted = true;
                this.dbConn.nonquery("DELETE FROM raeume WHERE RaumID=" + this.ID);

                if (Gebäudebereich != null)
                    this.Gebäudebereich.Räume.Remove(this);

                // Without a live permission object, matching rows are removed directly by
                // AnlagenID and AnlagenTyp.
                if (Schließberechtigung != null && !this.Schließberechtigung.Deleted)
                    this.Schließberechtigung.Delete();
                else
                    this.dbConn.nonquery("DELETE FROM schliessberechtigungen WHERE AnlagenID=" + this.ID + " AND AnlagenTyp=3");

                // The owning area is deleted only when it has no labels and no rooms remain after
                // this removal.
                if (deleted && Gebäudebereich != null && Gebäudebereich.isEmpty && Gebäudebereich.Raumanzahl == 0)
                    Gebäudebereich.Delete();
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen des Raumes aufgetreten"));
            }
        }

        /// <summary>
        /// Copies the labels from another room into this one and copies the permission into this
        /// room's own.
        /// </summary>
        public void Copy(Raum kopie)
        {
            this.bezeichnung = kopie.bezeichnung;
            this.kennzeichen = kopie.Kennzeichen;

            // The suffixed Kennzeichen is used only if the original is under 90 characters and no
            // row already has it. Example: "R1" becomes "R1 - Kopie" unless that value exists, in
            // which case, or when the source Kennzeichen is null, it becomes "".
            if (kennzeichen != null && kennzeichen.Length < 90 && this.dbConn.getScalar("SELECT aKennzeichen FROM raeume WHERE aKennzeichen=@Kennzeichen",
                    new Parameter("@Kennzeichen", kennzeichen + Sprachtools.Translate(" - Kopie"))) == null)
            {
                kennzeichen = kennzeichen + Sprachtools.Translate(" - Kopie");
            }
            else
            {
                kennzeichen = "";
            }

            if (kopie.Schließberechtigung != null)
                this.Schließberechtigung.Copy(kopie.Schließberechtigung);
        }

        public void SetModified()
        {
            this.dirty = true;
        }

        /// <summary>
        /// With no Kennzeichen, or a single space, the lookup is by ID; otherwise it is by
        /// Kennzeichen alone and the ID is ignored.
        /// </summary>
        public static bool RaumExistiert(int ID, string kennzeichen = null)
        {
            if (String.IsNullOrEmpty(kennzeichen) || kennzeichen == " ")
                return DbConnection.Current.getScalar("SELECT RaumID FROM raeume WHERE RaumID=" + ID) != null;
            else
                return DbConnection.Current.getScalar("SELECT RaumID FROM raeume WHERE aKennzeichen=@Kennzeichen", new Parameter("@Kennzeichen", kennzeichen)) != null;
        }
    }

    #endregion
}
